/*
 * A render-tree node with a settable transformation, child nodes, primitives and an untyped,
 * settable state object.
 */
namespace CALSANOR.Render3D
{
    public interface IRenderNode
    {
        Matrix3D Transformation { get; set; }
        IRenderNode[] Children { get; }
        object RenderState { get; set; }
        IPrimitiveCollection PrimitiveCollection { get; }
    }
}
