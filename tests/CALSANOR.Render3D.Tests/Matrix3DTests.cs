/*
 * Tests Matrix3D and the entity transform chain. An entity's vertices are rotated before they are
 * translated, and then they take their parent's transform. A camera matrix maps its target onto
 * the view axis at the target's distance from the eye. Projection setup throws for bad parameters,
 * and a matrix survives an XML round trip unchanged.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using CALSANOR.Render3D;
using Xunit;

namespace CALSANOR.Render3D.Tests
{
	public class Matrix3DTests
	{
		[Fact]
		public void EntityTurnsInPlaceThenMovesThenTakesItsParentsTransform()
		{
			var entity = new Entity();
			entity.vertices.Add(new Vertex(1, 0, 0));
			entity.translate.Translate(5, 0, 0);
			entity.rotate.RotateY((float)Math.PI / 2);
			IPrimitiveCollection rendered = new PrimitiveCollection();
			(entity as IEntity).Render(rendered, null);
			// (1, 0, 0) turned a quarter about Y becomes (0, 0, -1), then moves by 5 along x to
			// (5, 0, -1).
			AssertVector(5, 0, -1, rendered.Vertices[0].vector);

			var parent = new Entity();
			parent.children.Add(entity);
			parent.rotate.RotateY((float)Math.PI / 2);
			// The parent's same quarter turn sends x to -z and z to x, so (5, 0, -1) becomes (-1,
			// 0, -5).
			AssertVector(-1, 0, -5, (parent as IRenderNode).PrimitiveCollection.Vertices[0].vector);
		}

		[Fact]
		public void CameraPutsItsTargetOnTheViewAxis()
		{
			Vector eye = new Vector(0, 3, -4), target = new Vector(1, 1, 1), up = new Vector(0, 1, 0);
			var view = new Matrix3D();
			view.Camera(ref eye, ref target, ref up);
			view.TransformVector(ref target);
			// The target is (1, -2, 5) from the eye, so it lands at depth sqrt(30) with x and y at
			// zero.
			AssertVector(0, 0, (float)Math.Sqrt(1 + 4 + 25), target);
		}

		[Fact]
		public void ProjectionRejectsImpossibleViews()
		{
			var matrix = new Matrix3D();
			// Messages are matched by substring, so rewording the exception texts breaks these
			// assertions.
			Assert.Contains("too close", Assert.Throws<ArgumentException>(() => matrix.Project(1, 1, 5, 5.001f)).Message);
			Assert.Contains("too narrow", Assert.Throws<ArgumentException>(() => matrix.Project(0.001f, 1, 1, 100)).Message);
			Assert.Contains("too small", Assert.Throws<ArgumentException>(() => matrix.Projection(0, 10, 1, 100)).Message);
		}

		[Fact]
		public void XmlFormReadsBackTheSameValues()
		{
			var matrix = new Matrix3D();
			matrix.RotateX(0.5f);
			matrix.Translate(1, 2, 3);
			var serializer = new XmlSerializer(typeof(Matrix3D));
			var writer = new StringWriter();
			serializer.Serialize(writer, matrix);
			// The serialized text must carry the class's XML namespace.
			Assert.Contains("http://www.render3d.example/Matrix3D", writer.ToString());

			var copy = serializer.Deserialize(new StringReader(writer.ToString())) as Matrix3D;
			// Values are compared exactly, so the round trip must not lose any float precision.
			Assert.Equal(matrix.FlatValues, copy.FlatValues);
		}

		internal static void AssertVector(float x, float y, float z, Vector actual)
		{
			// Both values are rounded to four decimal places before comparing, which absorbs float
			// error from the trigonometry.
			Assert.Equal(x, actual.x, 4);
			Assert.Equal(y, actual.y, 4);
			Assert.Equal(z, actual.z, 4);
		}
	}
}
