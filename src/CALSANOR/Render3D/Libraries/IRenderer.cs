/*
 * Contract for rendering a node tree with lighting, view and projection into a bitmap.
 */
using System.Drawing;

namespace CALSANOR.Render3D
{
    public interface IRenderer
    {
        Bitmap Render( IRenderNode rootNode, ILighting lighting, Matrix3D view,
                        Matrix3D projection, Rectangle rect );
    }
}
