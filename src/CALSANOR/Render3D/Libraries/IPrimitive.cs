/*
 * A primitive described by one colour and an array of integer indices.
 */
using System.Drawing;

namespace CALSANOR.Render3D
{
    public interface IPrimitive
    {
        Color Colour { get; }
        int[] Indices { get; }
    }
}
