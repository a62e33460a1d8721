using System;
using System.Drawing;

namespace CALSANOR.Render3D.ScanLineRender
{
	/// <summary>
	/// Renders the primitives of a node and its children to a bitmap: each triangle is lit in world space,
	/// projected onto the bitmap, dropped if it faces away and filled with its lit colour, furthest first.
	/// </summary>
	public class Renderer : IRenderer, IDisposable
	{
		private Bitmap bitmap = null;		// Reused while the size stays the same
		private static readonly Color background = Color.Black;

		public Renderer() {}

		#region IRenderer Members

		public Bitmap Render(IRenderNode rootNode, ILighting lighting, Matrix3D view, Matrix3D projection, Rectangle rect)
		{
			// The returned bitmap belongs to this renderer and is drawn over by the next call; a
			// size change disposes it and makes a new one.
			if ((bitmap == null) || (bitmap.Size != rect.Size))
			{
				Dispose();
				bitmap = new Bitmap(rect.Width, rect.Height);
			}

			// The node's and its children's primitives, in world space
			IPrimitiveCollection primitives = rootNode.PrimitiveCollection;
			Tesselator.Triangle[] triangles = primitives.Tesselate();
			Vertex[] worldVertices = primitives.Vertices;

			// Transform copies of the vertices into view space, then onto the bitmap (y up on screen)
			var viewVertices = worldVertices.Clone() as Vertex[];
			view.TransformVertices(ref viewVertices);
			// The world vertices stay untransformed for lighting, and the view vertices stay
			// unprojected for depth sorting.
			var screenVertices = viewVertices.Clone() as Vertex[];
			projection.TransformAndHomogeniseVertices(ref screenVertices);
			for (int i = 0; i < screenVertices.Length; i++)
			{
				// Maps -1..1 onto the bitmap with y flipped: on a 200 by 100 bitmap, (0.5, 0.5)
				// lands at (150, 25).
				screenVertices[i].x = (screenVertices[i].x + 1) * rect.Width / 2;
				screenVertices[i].y = (1 - screenVertices[i].y) * rect.Height / 2;
			}

			// Culling works on bitmap positions, so it must follow the mapping above.
			Tesselator.Triangle[] frontTriangles = Tesselator.CullRearFaces(ref triangles, ref screenVertices);
			Tesselator.Triangle[] litTriangles = Tesselator.Light(ref frontTriangles, ref worldVertices, ref lighting, false);
			// Only the triangles that survive culling are lit and sorted.
			Tesselator.DepthSort(ref litTriangles, ref viewVertices);

			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(background);
				// No depth buffer: each fill paints over the ones before it, so the sort order
				// alone decides what is visible.
				foreach (Tesselator.Triangle triangle in litTriangles)
					using (var brush = new SolidBrush(triangle.colour))
						graphics.FillPolygon(brush, new PointF[] {
							ScreenPoint(ref screenVertices[triangle.i1]),
							ScreenPoint(ref screenVertices[triangle.i2]),
							ScreenPoint(ref screenVertices[triangle.i3]) });
			}
			return bitmap;
		}

		#endregion

		private static PointF ScreenPoint(ref Vertex vertex)
		{
			return new PointF(vertex.x, vertex.y);
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (bitmap != null)
				bitmap.Dispose();
			bitmap = null;
		}

		#endregion
	}
}
