/*
 * Splits polygons into triangles, filters them by 2D winding, shades them and sorts them by depth.
 * Light calls CullRearFaces when it is asked to, then gives each kept triangle one flat colour.
 * DepthSort orders the triangles in place through TriangleDepthCompare.
 */
using System;
using System.Collections;
using System.Drawing;

namespace CALSANOR.Render3D
{
	public class Tesselator
	{
		public struct Triangle
		{
			public int i1, i2, i3;	// Vertice index
			public Vector normal;
			public Color colour;

			/// <summary>
			/// The normal is (v2−v1)×(v3−v1), normalised; collinear or repeated points give a zero
			/// normal.
			/// </summary>
			public void Normalise(ref Vertex[] vertices)
			{
				Vector tNorm
					= Vector.CrossProduct(vertices[i2].vector - vertices[i1].vector, vertices[i3].vector - vertices[i1].vector);
				if ((0 != tNorm.x) || (0 != tNorm.y)|| (0 != tNorm.z))
					this.normal = Vector.Normalise(ref tNorm);
				else
					this.normal.x = this.normal.y = this.normal.z = 0;
			}
		}

		public Tesselator() {}

		/// <summary>
		/// Builds a fan from the first index. Example: [a,b,c,d,e] gives (a,b,c), (a,c,d) and
		/// (a,d,e). One index gives a point, (a,a,a); two give a line, (a,b,b). The index array
		/// needs at least one element, since the default case sizes the array at length − 2.
		/// </summary>
		public static Triangle[] Tesselate(int[] indices, Color colour)
		{
			Triangle[] triangles;
			switch (indices.Length)
			{
				case 1:
					triangles = new Triangle[1];
					triangles[0].i1 = indices[0];
					triangles[0].i2 = indices[0];
					triangles[0].i3 = indices[0];
					triangles[0].colour = colour;
					break;
				case 2:
					triangles = new Triangle[1];
					triangles[0].i1 = indices[0];
					triangles[0].i2 = indices[1];
					triangles[0].i3 = indices[1];
					triangles[0].colour = colour;
					break;
				default:
					triangles = new Triangle[indices.Length - 2];
					for (int i = 2, j = 0; i < indices.Length; i++, j++)
					{
						triangles[j].i1 = indices[0];
						triangles[j].i2 = indices[i - 1];
						triangles[j].i3 = indices[i];
						triangles[j].colour = colour;
					}
					break;
			}
			return triangles;
		}

		/// <summary>
		/// Returns the triangles whose i2 equals i3, or whose 2D cross product u1*v2 − v1*u2 is
		/// above −0.1, using the x and y of the vertices as given. Example: i1=(0,1), i2=(0,0),
		/// i3=(1,0) gives 1 and is returned; swapping i1 and i3 gives −1 and is left out.
		/// </summary>
		public static Triangle[] CullRearFaces(ref Triangle[] triangles, ref Vertex[] vertices)
		{
			// This method uses the most common vertex clockwise/anticlockwise method
			var indices = new int[triangles.Length];
			int numIndices = 0;
			for (int i = 0; i < triangles.Length; i++)
			{
				Triangle triangle = triangles[i];
				bool cull = (triangle.i2 == triangle.i3);
				if (!cull)
				{
					float u1 = vertices[triangle.i3].x - vertices[triangle.i2].x;
					float u2 = vertices[triangle.i1].x - vertices[triangle.i2].x;
					float v1 = vertices[triangle.i3].y - vertices[triangle.i2].y;
					float v2 = vertices[triangle.i1].y - vertices[triangle.i2].y;
					cull = (u1 * v2 - v1 * u2) > -0.1;
				}
				if (cull)
					indices[numIndices++] = i;
			}
			// Make a new array without the culled items in
			var trisToDraw = new Triangle[numIndices];
			for (int i = 0; i < numIndices; i++)
				trisToDraw[i] = triangles[indices[i]];
			return trisToDraw;
		}

		/// <summary>
		/// When nothing is culled the array is cloned, so the caller's triangles keep their
		/// colours. The colour comes from the first vertex's position and the face normal, giving
		/// one flat colour per triangle.
		/// </summary>
		public static Triangle[] Light(ref Triangle[] triangles, ref Vertex[] vertices, ref ILighting lighting, bool cullRearFaces)
		{
			// Deal with rear faces if applicable
			var litTriangles = cullRearFaces ? Tesselator.CullRearFaces(ref triangles, ref vertices) // Remove rear faces
											: (triangles.Clone() as Triangle[]);

			for (int i=0; i < litTriangles.Length; i++)
			{
				litTriangles[i].Normalise(ref vertices);
				Vertex v = vertices[litTriangles[i].i1];
				v.normal = litTriangles[i].normal;
				litTriangles[i].colour = lighting.VertexColour(ref v, litTriangles[i].colour);
			}

			return litTriangles;
		}

		/// <summary>
		/// FurthestZ is the smallest z of the three vertices. Compare puts y before x, so a
		/// triangle with smallest z 5 sorts ahead of one with 2.
		/// </summary>
		public class TriangleDepthCompare : IComparer
		{
			private Vertex[] vertices;
			public TriangleDepthCompare(Vertex[] vertices) { this.vertices = vertices; }
			private float FurthestZ(Triangle triangle)
			{
				return	Math.Min(Math.Min(vertices[triangle.i1].z, vertices[triangle.i2].z), vertices[triangle.i3].z);
			}
			public int Compare(Object x, Object y)
			{
				return FurthestZ((Triangle)y).CompareTo(FurthestZ((Triangle)x));
			}
		}

		public static void DepthSort(ref Triangle[] triangles, ref Vertex[] vertices)
		{
			// Z sort triangles
			Array.Sort(triangles, 0, triangles.Length, new TriangleDepthCompare(vertices));
		}
	}
}
