/*
 * Contract for receiving mouse move, button and key events, each handler returning a bool.
 */
using System.Windows.Forms;

namespace CALSANOR.Render3D
{
    public interface IUserEventHandler
    {
        bool OnMouseMove( MouseEventArgs e );
        bool OnKeyDown( KeyEventArgs e );
        bool OnKeyUp( KeyEventArgs e );
        bool OnMouseDown( MouseEventArgs e );
        bool OnMouseUp( MouseEventArgs e );
    }
}
