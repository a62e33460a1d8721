/*
 * Tests the scan-line Renderer on a 100 by 100 bitmap viewed from (0, 0, -10) toward the origin,
 * and also tests Lighting and weak child references. Triangle builds a one-primitive entity at a
 * chosen depth, and Draw renders a node with default Lighting. The tests check depth ordering
 * across parent and child, rear-face culling by winding, the ambient and lit colour rules, that
 * Transform leaves the original lights alone, and that a WeakReference child resolves to its
 * target.
 */
using System;
using System.Drawing;
using CALSANOR.Render3D;
using CALSANOR.Render3D.ScanLineRender;
using Xunit;

namespace CALSANOR.Render3D.Tests
{
	public class RendererTests
	{
		static readonly int background = Color.Black.ToArgb();

		[Fact]
		public void DrawsTheNearerFaceOfAnEntityTreeOverTheFartherOne()
		{
			// With ambient light alone each component is halved
			int darkRed = Color.FromArgb(128, 0, 0).ToArgb();
			// Running the tree both ways shows the nearer face wins by depth sorting, whichever
			// node holds the other.
			foreach (bool nearIsParent in new[] { true, false })
			{
				Entity near = Triangle(-2, Color.Red, false), far = Triangle(2, Color.Lime, false);
				Entity parent = nearIsParent ? near : far;
				parent.children.Add(nearIsParent ? far : near);
				Bitmap bitmap = Draw(parent);
				// The centre pixel lies inside both triangles and must show the near red at half
				// strength, 128.
				Assert.Equal(darkRed, bitmap.GetPixel(50, 50).ToArgb());
				// The corner lies outside the triangles, so it keeps the background colour.
				Assert.Equal(background, bitmap.GetPixel(0, 0).ToArgb());
			}
		}

		[Fact]
		public void CullsARearFace()
		{
			// Reversed winding makes the only face a rear face, so the centre stays background.
			Assert.Equal(background, Draw(Triangle(0, Color.Red, true)).GetPixel(50, 50).ToArgb());
		}

		[Fact]
		public void LightingGivesAmbientAloneUnlitAndBrighterClampedColoursLit()
		{
			var lighting = new Lighting();
			lighting.Add(new Vertex(0, 0, -10));
			Vertex away = new Vertex(0, 0, 0, 0, 0, 1, 0, 0), facing = new Vertex(0, 0, 0, 0, 0, -1, 0, 0);
			Color colour = Color.FromArgb(200, 100, 0);
			// The normal points away from the light at z = -10, so only ambient applies: (200,
			// 100, 0) halves to (100, 50, 0).
			Assert.Equal(Color.FromArgb(100, 50, 0).ToArgb(), lighting.VertexColour(ref away, colour).ToArgb());
			// Facing the light gives 1.5 times each component: 300 for red clamps to 255, and
			// green becomes 150.
			Assert.Equal(Color.FromArgb(255, 150, 0).ToArgb(), lighting.VertexColour(ref facing, colour).ToArgb());

			// Transforming gives moved copies and leaves the set's own lights in place
			var move = new Matrix3D();
			move.Translate(0, 0, 5);
			// Repeated calls must each give (0, 0, -10) moved by 5, that is (0, 0, -5), so
			// Transform must not move the stored lights.
			for (int call = 0; call < 2; call++)
				Matrix3DTests.AssertVector(0, 0, -5, lighting.Transform(move).Lights[0].position.vector);
			Matrix3DTests.AssertVector(0, 0, -10, lighting.Lights[0].position.vector);
		}

		[Fact]
		public void AWeakChildStandsForItsTargetInTheNodeTreeAndForEvents()
		{
			Entity parent = Triangle(2, Color.Lime, false);
			var user = new User();
			parent.children.Add(new WeakReference(user));
			// Children yields the target itself, not the WeakReference.
			Assert.Same(user, Assert.Single((parent as IRenderNode).Children));
			Assert.Same(user, parent.EventHandler);
			// Keeps the user reachable until the asserts finish, so the weak reference cannot be
			// collected under them.
			GC.KeepAlive(user);
		}

		// A triangle across the view axis at depth z, wound clockwise as the camera sees it unless reversed
		static Entity Triangle(float z, Color colour, bool reversed)
		{
			var entity = new Entity();
			// The centre of the view, (0, 0), lies inside the triangle (-1, 1), (1, 1), (0, -1).
			entity.vertices.AddRange(new[] { new Vertex(-1, 1, z), new Vertex(1, 1, z), new Vertex(0, -1, z) });
			entity.primitives.Add(new Primitive(reversed ? new[] { 2, 1, 0 } : new[] { 0, 1, 2 }, colour));
			return entity;
		}

		// Seen from (0, 0, -10) along +z, in ambient light, on a 100 x 100 bitmap
		static Bitmap Draw(IRenderNode node)
		{
			Vector eye = new Vector(0, 0, -10), target = new Vector(), up = new Vector(0, 1, 0);
			var view = new Matrix3D();
			view.Camera(ref eye, ref target, ref up);
			var projection = new Matrix3D();
			projection.Project((float)(Math.PI / 4), 1, -10, 1000);
			// Each draw uses a new Renderer, so no bitmap is shared between results.
			return new Renderer().Render(node, new Lighting(), view, projection, new Rectangle(0, 0, 100, 100));
		}
	}
}
