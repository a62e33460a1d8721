/*
 * Contract for an enumerable collection of primitives with a vertex pool, flattened index list and
 * tesselation into triangles.
 */
using System.Collections.Generic;

namespace CALSANOR.Render3D
{
    public interface IPrimitiveCollection : System.Collections.IEnumerable
    {
        void Add( IPrimitive primitive );
        int AddVertices( Vertex[] vertices );
        void ClearVertices();
        int Count { get; }
        IPrimitive this[ int index ] { get; }
        Vertex[] Vertices { get; }
        IPrimitive[] Primitives { get; }
        int[] Indices { get; }
        Tesselator.Triangle[] Tesselate();
    }
}
