/*
 * Stores one primitive's vertex indices, copied on construction, and its colour, which defaults to
 * black; ARGB exposes the colour as a packed integer for storage.
 */
using System.Drawing;

namespace CALSANOR.Render3D
{
	public class Primitive : IPrimitive
	{
		public int[] indices;

		public Primitive() {}
		public Primitive(int[] indices, Color colour)
		{
			this.indices = indices.Clone() as int[];
			this.colour = colour;
		}
		#region IPrimitive Members

		private Color colour = Color.Black;
		Color IPrimitive.Colour { get { return colour; } }
		public int ARGB
		{
			get { return colour.ToArgb(); }
			set
			{
				colour = Color.FromArgb(value);
			}
		}
		int[] IPrimitive.Indices { get { return indices; } }

		#endregion
	}
}
