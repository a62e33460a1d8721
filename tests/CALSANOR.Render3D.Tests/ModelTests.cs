/*
 * Tests model building. RenderData reads vertices and primitives from XML into an Entity, and a
 * primitive with no colour element comes out black. CalculateVertexNormals replaces stale normals
 * with the normalised sum of the adjacent face normals and gives the same result when called
 * again. Faces whose indices have no vertices tesselate to nothing. User reports unmapped keys as
 * unhandled, while arrow keys drive a slide and bank that dies away after release.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CALSANOR.Render3D;
using Xunit;

namespace CALSANOR.Render3D.Tests
{
	public class ModelTests
	{
		[Fact]
		public void RenderDataReadsVerticesAndColouredPrimitivesIntoAnEntity()
		{
			// -65536 is the ARGB value that Color.Red gives. The second primitive has only two
			// indices and no colour element.
			const string xml = "<RenderData>"
				+ "<Vertex><x>0</x><y>1</y><z>2</z></Vertex><Vertex><x>3</x><y>4</y><z>5</z></Vertex>"
				+ "<Vertex><x>-1</x><y>0.5</y><z>0</z></Vertex>"
				+ "<Primitive><colour>-65536</colour><Index>0</Index><Index>1</Index><Index>2</Index></Primitive>"
				+ "<Primitive><Index>2</Index><Index>0</Index></Primitive>"
				+ "</RenderData>";
			var data = new RenderData();
			data.ReadXml(new XmlTextReader(new StringReader(xml)));
			Entity entity = data.CreateEntity();

			Assert.Equal(3, entity.Vertices.Length);
			Matrix3DTests.AssertVector(-1, 0.5f, 0, entity.Vertices[2].vector);
			Assert.Equal(new[] { 0, 1, 2 }, entity[0].Indices);
			Assert.Equal(Color.Red.ToArgb(), entity[0].Colour.ToArgb());
			Assert.Equal(new[] { 2, 0 }, entity[1].Indices);
			Assert.Equal(Color.Black.ToArgb(), entity[1].Colour.ToArgb());
		}

		[Fact]
		public void VertexNormalsAreTheUnitSumOfTheFaceNormalsAroundThem()
		{
			// A corner cut from a cube at the origin, its faces wound clockwise from outside; the normals start stale
			var shape = new PrimitiveCollection();
			// Vertex 0 is the origin and vertex i is the unit point on axis i - 1; each starts
			// with the stale normal (0, 7, 0).
			for (int i = 0; i < 4; i++)
				shape.vertices.Add(new Vertex(i == 1 ? 1 : 0, i == 2 ? 1 : 0, i == 3 ? 1 : 0, 0, 7, 0, 0, 0));
			foreach (int[] face in new[] { new[] { 0, 2, 1 }, new[] { 0, 3, 2 }, new[] { 0, 1, 3 }, new[] { 1, 2, 3 } })
				shape.primitives.Add(new Primitive(face, Color.White));

			// Vertex 0 touches the three faces in the coordinate planes, whose outward normals are
			// -x, -y and -z. Their sum (-1, -1, -1), normalised, gives -1/sqrt(3), about -0.5774,
			// per component.
			float corner = -1 / (float)Math.Sqrt(3);
			// A second call must give the same normal, so earlier results must not build up.
			for (int call = 0; call < 2; call++)
			{
				shape.CalculateVertexNormals();
				Matrix3DTests.AssertVector(corner, corner, corner, shape.Vertices[0].normal);
			}

			// Faces with no vertices yet give no triangles
			var bare = new PrimitiveCollection();
			bare.primitives.Add(new Primitive(new[] { 0, 1, 2 }, Color.White));
			Assert.Empty(bare.Tesselate());
		}

		[Fact]
		public void LeftSlidesAndRollsTheShipUntilLetGoAndUnmappedKeysAreNotHandled()
		{
			var user = new User();
			IUserEventHandler handler = user.EventHandler;
			// A key with no mapping returns false, so the caller may pass it on.
			Assert.False(handler.OnKeyDown(new KeyEventArgs(Keys.A)));
			Assert.True(handler.OnKeyDown(new KeyEventArgs(Keys.Left)));
			for (int i = 0; i < 5; i++)
				user.Tick();
			Assert.True(user.WorldPosition.x < 0);
			var rightWing = new Vector(1, 0, 0);
			// The rotation turns the unit right wing upward, which shows a left bank.
			user.rotate.TransformVector(ref rightWing);
			Assert.True(rightWing.y > 0);	// banked to the left

			// Let go while Shift is down: the slide dies away
			Assert.True(handler.OnKeyUp(new KeyEventArgs(Keys.Left | Keys.Shift)));
			for (int i = 0; i < 60; i++)
				user.Tick();
			// After 60 ticks the sideways inertia has almost vanished.
			Assert.True(Math.Abs(user.Inertia.x) < 0.01f);
		}
	}
}
