using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CALSANOR.Render3D;
using PocketRenderDemo;
using Xunit;

namespace CALSANOR.Render3D.Tests
{
	/// <summary>
	/// The demo's own window, opened as its Main opens it.  These need a display: xvfb-run where there is none.
	/// </summary>
	public class DemoTests
	{
		[Fact]
		public void ShowsTheShipInLitFacesWithItsUndersideCulled()
		{
			using (Form1 form = Open())
			{
				Render render = form.Controls[0] as Render;
				var bitmap = new Bitmap(render.Width, render.Height);
				render.DrawToBitmap(bitmap, render.ClientRectangle);
				var colours = new SortedSet<int>();
				for (int x = 0; x < bitmap.Width; x++)
					for (int y = 0; y < bitmap.Height; y++)
						colours.Add(bitmap.GetPixel(x, y).ToArgb());

				// The background; the blue top lit more on the left, where the light is; the orange engine's two halves
				var expected = new[] { Color.Black, Color.FromArgb(98, 147, 245), Color.FromArgb(69, 103, 172),
					Color.FromArgb(255, 146, 0), Color.FromArgb(255, 141, 0) };
				Assert.Equal(expected.Select(colour => colour.ToArgb()).OrderBy(argb => argb), colours);
			}
		}

		static Form1 Open()
		{
			var form = new Form1();
			form.Show();
			Application.DoEvents();
			return form;
		}
	}
}
