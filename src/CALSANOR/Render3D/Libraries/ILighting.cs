/*
 * Contract for deriving a vertex's colour from a base colour; the vertex is passed by reference.
 */
using System.Drawing;

namespace CALSANOR.Render3D
{
    public interface ILighting
    {
        Color VertexColour( ref Vertex vertex, Color baseColour );
    }
}
