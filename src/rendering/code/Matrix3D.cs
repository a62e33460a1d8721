/*
 * Holds a 4x4 float matrix used with row vectors: a point is multiplied on the left, and row 3
 * holds the translation that GetTransformedVector adds as a constant term. Static builders return
 * fresh arrays for rotations, translation and scaling. Instance helpers build projection and
 * look-at arrays. Each public mutator replaces values with the result of Multiply applied to the
 * current values and the new array, so a series of calls composes in call order. The transform
 * methods then apply the result to vectors and vertices. FlatValues exposes the 16 values in
 * row-major order for XML serialisation.
 */
using System;
using System.Xml.Serialization;

namespace CALSANOR.Render3D
{
	[XmlRoot("Matrix3D", Namespace="http://www.render3d.example/Matrix3D", IsNullable=false)]
	public partial class Matrix3D
	{
		/// <summary>
		/// Both return clones, so a caller can edit the result without changing the shared static
		/// tables.
		/// </summary>
		protected internal static float[,] Identity() { return (identity.Clone() as float[,]); }
		protected internal static float[,] Zero() { return (zero.Clone() as float[,]); }
		/// <summary>
		/// For a row vector, (0,1,0) maps to (0,cos,sin). At π/2 the y axis turns onto z.
		/// </summary>
		protected internal static float[,] XRotate(float radians)
		{
			float sin = (float)Math.Sin(radians), cos = (float)Math.Cos(radians);
			float[,] rotation = new float[4,4];
			{
				rotation[0, 0] = 1;
				rotation[1, 1] = cos;
				rotation[1, 2] = sin;
				rotation[2, 1] = -sin;
				rotation[2, 2] = cos;
				rotation[3, 3] = 1;
			}
			return rotation;
		}
		/// <summary>
		/// (1,0,0) maps to (cos,0,-sin), so at π/2 the x axis turns onto -z.
		/// </summary>
		protected internal static float[,] YRotate(float radians)
		{
			float sin = (float)Math.Sin(radians), cos = (float)Math.Cos(radians);
			float[,] rotation = new float[4,4];
			{
				rotation[0, 0] = cos;
				rotation[0, 2] = -sin;
				rotation[1, 1] = 1;
				rotation[2, 0] = sin;
				rotation[2, 2] = cos;
				rotation[3, 3] = 1;
			}
			return rotation;
		}
		/// <summary>
		/// (1,0,0) maps to (cos,sin,0), so at π/2 the x axis turns onto y.
		/// </summary>
		protected internal static float[,] ZRotate(float radians)
		{
			float sin = (float)Math.Sin(radians), cos = (float)Math.Cos(radians);
			float[,] rotation = new float[4,4];
			{
				rotation[0, 0] = cos;
				rotation[0, 1] = sin;
				rotation[1, 0] = -sin;
				rotation[1, 1] = cos;
				rotation[2, 2] = 1;
				rotation[3, 3] = 1;
			}
			return rotation;
		}
		/// <summary>
		/// The offsets go in row 3 because GetTransformedVector adds values[3,*] to every point.
		/// Example: Translation(1,2,3) moves (0,0,0) to (1,2,3).
		/// </summary>
		protected internal static float[,] Translation(float x, float y, float z)
		{
			var result = Identity();
			result[3, 0] = x;
			result[3, 1] = y;
			result[3, 2] = z;
			return result;
		}

		/// <summary>
		/// Scaling(2,1,1) doubles x and leaves y and z as they are.
		/// </summary>
		protected internal static float[,] Scaling(float x, float y, float z)
		{
			var result = new float[4, 4];
			result[0, 0] = x;
			result[1, 1] = y;
			result[2, 2] = z;
			result[3, 3] = 1;
			return result;
		}
		protected internal float[,] Multiply(float[,] mult)
		{
			return Multiply(ref values, mult);
		}
		/// <summary>
		/// Both scales are cot(fov/2), and x is also multiplied by aspect. For fov π/4 that is
		/// about 2.414. Element [2,3]=1 copies the input z into w, which
		/// TransformAndHomogeniseVertices divides by. Render's OnResize passes near -10 and far
		/// 1000, giving f2 = 1000/1010/1000 ≈ 0.00099. It throws if the planes are within 0.01 of
		/// each other or if sin(fov/2) is under 0.01.
		/// </summary>
		protected internal float[,] Projection(float fov, float aspect, float near, float far)
		{
			if (Math.Abs(far - near) < 0.01f)
				throw new ArgumentException("Near and far planes too close together");
			float sinFov = (float)Math.Sin(fov / 2);
			if (Math.Abs(sinFov) < 0.01)
				throw new ArgumentException("Field of view too narrow");
			float cosFov = (float)Math.Cos(fov / 2);

			float width = (aspect * cosFov) / sinFov;
			float height = (1 * cosFov) / sinFov;
			float f2 = far / (far - near) / 1000;

			float[,] projection = new float[4, 4];
			{
				projection[0, 0] = width;
				projection[1, 1] = height;
				projection[2, 2] = f2;
				projection[2, 3] = 1;
				projection[3, 2] = -f2 * near;
			}

			return projection;
		}
		/// <summary>
		/// Scales by 2*near over the pixel size. Example: near 1 and width 200 give an x scale of
		/// 0.01. The z and w terms are set up the same way as the field-of-view overload, without
		/// the /1000.
		/// </summary>
		protected internal float[,] Projection(int width, int height, float near, float far)
		{
			if (Math.Abs(far - near) < 0.01f)
				throw new ArgumentException("Near and far planes too close together");
			if ((width < 1) || (height < 1))
				throw new ArgumentException("Projection dimensions too small");

			float nearx2= 2 * near;
			float viewWidth = nearx2 / width;
			float viewHeight = nearx2 / height;
			float f2 = far / (far - near);

			float[,] projection = new float[4, 4];
			{
				projection[0, 0] = viewWidth;
				projection[1, 1] = viewHeight;
				projection[2, 2] = f2;
				projection[2, 3] = 1;
				projection[3, 2] = -f2 * near;
			}
			return projection;
		}
		/// <summary>
		/// right = normalise(worldUp × direction) and up = direction × right. Columns 0..2 hold
		/// right, up and direction, so a transformed point reads as its coordinates along those
		/// axes. Row 3 subtracts the eye's own coordinates, so the eye maps to the origin.
		/// </summary>
		protected internal float[,] View(ref Vector eye, ref Vector at, ref Vector worldUp)
		{
			Vector viewDirection = Vector.Normalise(at - eye), viewRight, viewUp;
			viewRight = Vector.Normalise( Vector.CrossProduct(ref worldUp, ref viewDirection) );
			viewUp = Vector.CrossProduct(ref viewDirection, ref viewRight);

			var viewMatrix = new float[4, 4];
			viewMatrix[0, 0] = viewRight.x;
			viewMatrix[0, 1] = viewUp.x;
			viewMatrix[0, 2] = viewDirection.x;
			viewMatrix[1, 0] = viewRight.y;
			viewMatrix[1, 1] = viewUp.y;
			viewMatrix[1, 2] = viewDirection.y;
			viewMatrix[2, 0] = viewRight.z;
			viewMatrix[2, 1] = viewUp.z;
			viewMatrix[2, 2] = viewDirection.z;
			viewMatrix[3, 0] = -Vector.DotProduct(ref viewRight, ref eye);
			viewMatrix[3, 1] = -Vector.DotProduct(ref viewUp, ref eye);
			viewMatrix[3, 2] = -Vector.DotProduct(ref viewDirection, ref eye);
			viewMatrix[3, 3] = 1;
			return viewMatrix;
		}

		/// <summary>
		/// Each of these changes this matrix in place; Reset drops everything composed so far and
		/// returns to identity.
		/// </summary>
		public void RotateX(float radians) { values = this.Multiply(Matrix3D.XRotate(radians)); }
		public void RotateY(float radians) { values = this.Multiply(Matrix3D.YRotate(radians)); }
		public void RotateZ(float radians) { values = this.Multiply(Matrix3D.ZRotate(radians)); }
		public void Translate(float x, float y, float z) { values = this.Multiply(Matrix3D.Translation(x, y, z)); }
		public void Scale(float x, float y, float z) { values = this.Multiply(Matrix3D.Scaling(x, y, z)); }
		public void Project(float fov, float aspect, float near, float far)
			{ values = this.Multiply(Projection(fov, aspect, near, far)); }
		public void Camera(ref Vector from, ref Vector at, ref Vector worldUp)
			{ values = this.Multiply(View(ref from, ref at, ref worldUp)); }
		public void MultiplyBy(Matrix3D matrix) { values = this.Multiply(matrix.values); }
		public void Reset() { values = Matrix3D.Identity(); }

		private static float[,] zero = new float[4, 4];
		private static float[,] identity = {
			{ 1f, 0f, 0f, 0f },
			{ 0f, 1f, 0f, 0f },
			{ 0f, 0f, 1f, 0f },
			{ 0f, 0f, 0f, 1f }};
		float[,] values;

		public Matrix3D() { values = Matrix3D.Identity(); }
		public Matrix3D(Matrix3D matrix) : this(matrix.values) {}
		/// <summary>
		/// Clones the array so that the new matrix never shares storage with its source.
		/// </summary>
		protected internal Matrix3D(float[,] values) { this.values = values.Clone() as float[,]; }
		public Matrix3D Clone() { return new Matrix3D(this); }
		public Matrix3D Multiply(Matrix3D matrix) { return new Matrix3D(this.Multiply(matrix.values)); }

		/// <summary>
		/// Treats the vector as (x,y,z,1) and ignores column 3. HomogeneousW computes that dropped
		/// fourth column separately.
		/// </summary>
		protected internal Vector GetTransformedVector(ref Vector vector)
		{
			Vector result;
			result.x = vector.x * values[0, 0] + vector.y * values[1, 0] + vector.z * values[2, 0] + values[3, 0];
			result.y = vector.x * values[0, 1] + vector.y * values[1, 1] + vector.z * values[2, 1] + values[3, 1];
			result.z = vector.x * values[0, 2] + vector.y * values[1, 2] + vector.z * values[2, 2] + values[3, 2];
			return result;
		}

		protected internal float HomogeneousW(ref Vector vector)
		{
			return vector.x * values[0, 3] + vector.y * values[1, 3] + vector.z * values[2, 3] + values[3, 3];
		}

		public void TransformVector(ref Vector vector) { vector = this.GetTransformedVector(ref vector); }
		public void TransformVector(ref Vector vector, float divisor)
		{
			vector = this.GetTransformedVector(ref vector) / divisor;
		}

		public void TransformVertices(ref Vertex[] vertices)
		{
			for (int i = 0; i < vertices.Length; i++)
				vertices[i].vector = this.GetTransformedVector(ref vertices[i].vector);
		}

		/// <summary>
		/// Divides each transformed point by its w. With the projection above, w equals the input
		/// z, so a point twice as far away lands half as far from the centre.
		/// </summary>
		public void TransformAndHomogeniseVertices(ref Vertex[] vertices)
		{
			for (int i = 0; i < vertices.Length; i++)
				vertices[i].vector = this.GetTransformedVector(ref vertices[i].vector) / this.HomogeneousW(ref vertices[i].vector);
		}

		/// <summary>
		/// Row-major order: the element at [i,j] is at index i*4+j, so the x translation [3,0] is
		/// element 12. The setter writes into the existing array and reads 16 elements from the
		/// value.
		/// </summary>
		[XmlArray("values"), XmlArrayItemAttribute(typeof(float))]
		public float[] FlatValues
		{
			get
			{
				float[] output = new float[16];
				int index = 0;
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++)
						output[index++] = values[i, j];
				return output;
			}
			set
			{
				int index = 0;
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++)
						values[i, j] = value[index++];
			}
		}

		/// <summary>
		/// The getter returns the live array, so edits to it change this matrix; the setter stores
		/// a copy.
		/// </summary>
		internal float[,] Values
		{
			get
			{
				return values;
			}
			set
			{
				values = value.Clone() as float[,];
			}
		}
	}
}
