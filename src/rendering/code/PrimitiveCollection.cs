/*
 * Holds one shared vertex list and a list of primitives that refer to those vertices by index.
 * AddVertices appends and returns the starting offset; Entity.Render adds that offset to each
 * primitive's local indices. Tesselate turns every primitive into fan triangles.
 * CalculateVertexNormals uses those triangles to give each vertex the normalised sum of the
 * normals of the faces touching it. Vertices sit in the ArrayList as boxed structs, so each change
 * reads a copy, edits it and writes it back.
 */
using System;
using System.Collections;

namespace CALSANOR.Render3D
{
	public class PrimitiveCollection : IPrimitiveCollection, IEnumerable
	{
		public ArrayList vertices = new ArrayList();
		public ArrayList primitives = new ArrayList();
		public PrimitiveCollection() {}

		#region IPrimitiveCollection Methods

		void IPrimitiveCollection.Add(IPrimitive primitive)
		{
			primitives.Add(primitive);
		}
		/// <summary>
		/// Example: with 5 vertices held, adding 3 returns 5, and the new vertices have indices 5,
		/// 6 and 7.
		/// </summary>
		int IPrimitiveCollection.AddVertices(Vertex[] vertices)
		{
			int index = this.vertices.Count;
			this.vertices.AddRange(vertices);
			return index;
		}
		void IPrimitiveCollection.ClearVertices()
		{
			vertices.Clear();
		}

		#endregion

		public Vertex[] Vertices
		{
			get { return vertices.ToArray(typeof(Vertex)) as Vertex[]; }
		}
		public IPrimitive[] Primitives
		{
			get { return primitives.ToArray(typeof(IPrimitive)) as IPrimitive[]; }
		}
		public IPrimitive this[int index]
		{
			get { return primitives[index] as IPrimitive; }
		}
		/// <summary>
		/// Concatenates every primitive's indices in primitive order. Two sizing passes let the
		/// result be allocated once.
		/// </summary>
		public int[] Indices
		{
			get
			{
				var indexArrays = new ArrayList();
				int totalLength = 0;
				for (int i = 0; i < primitives.Count; i++)
				{
					var indices = (primitives[i] as IPrimitive).Indices;
					indexArrays.Add(indices);
					totalLength += indices.Length;
				}
				var allIndices = new int[totalLength];
				int destinationIndex = 0;
				for (int i = 0; i < indexArrays.Count; i++)
				{
					int[] indices = indexArrays[i] as int[];
					Array.Copy(indices, 0, allIndices, destinationIndex, indices.Length);
					destinationIndex += indices.Length;
				}
				return allIndices;
			}
		}
		public int Count
		{
			get { return primitives.Count; }
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return primitives.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// With no vertices the loop is skipped, each slot stays null and the ?? below turns it
		/// into an empty array, so the result is empty.
		/// </summary>
		public Tesselator.Triangle[] Tesselate()
		{
			var triangleList = new Tesselator.Triangle[primitives.Count][];
			Vertex[] vertices = Vertices;
			int totalLength = 0;
			if (vertices.Length > 0)
				for (int i = 0; i < primitives.Count; i++)
				{
					var primitive = (IPrimitive)primitives[i];
					triangleList[i] = Tesselator.Tesselate(primitive.Indices, primitive.Colour);
					totalLength += triangleList[i].Length;
				}
			var triangles = new Tesselator.Triangle[totalLength];
			int copyIndex = 0;
			for (int i = 0; i < triangleList.Length; i++)
			{
				Tesselator.Triangle[] result = triangleList[i] ?? new Tesselator.Triangle[0];
				Array.Copy(result, 0, triangles, copyIndex, result.Length);
				copyIndex += result.Length;
			}

			return triangles;
		}

		#region Normal Calculations

		/// <summary>
		/// The normal is added rather than set, so a vertex shared by several faces collects their
		/// sum.
		/// </summary>
		protected internal void AdjustVertexNormal(int index, ref Vector normal)
		{
			var vertex = (Vertex)vertices[index];
			vertex.normal = vertex.normal + normal;
			vertices[index] = vertex;
		}

		/// <summary>
		/// Normals are first zeroed in both the array copy and the list. Face normals are computed
		/// from the positions in vertexArray. Example: a vertex on faces with normals (0,0,1) and
		/// (1,0,0) ends up with about (0.707,0,0.707). Degenerate triangles add zero.
		/// </summary>
		public void CalculateVertexNormals(Tesselator.Triangle[] triangles)
		{
			// Reset normals
			Vertex[] vertexArray = Vertices;
			for (int i = 0; i < vertexArray.Length; i++)
			{
				vertexArray[i].normal.Reset();
				vertices[i] = vertexArray[i];
			}

			for (int i=0; i < triangles.Length; i++)
			{
				Tesselator.Triangle triangle = triangles[i];
				triangle.Normalise(ref vertexArray);
				// Adjust the vertex normals by the surface normal
				AdjustVertexNormal(triangle.i1, ref triangle.normal);
				AdjustVertexNormal(triangle.i2, ref triangle.normal);
				AdjustVertexNormal(triangle.i3, ref triangle.normal);
			}

			// Scale the sums to unit length
			for (int i = 0; i < vertices.Count; i++)
			{
				var vertex = (Vertex)vertices[i];
				vertex.normal = Vector.Normalise(vertex.normal);
				vertices[i] = vertex;
			}
		}

		public void CalculateVertexNormals()
		{
			this.CalculateVertexNormals( Tesselate() );
		}

		#endregion
	}
}
