/*
 * Declares a parameterless tick callback interface and a parameterless movement delegate.
 */
namespace CALSANOR.Render3D
{
    public interface ITickHandler
    {
        void Tick();
    }

    public delegate void MovementHandler();
}
