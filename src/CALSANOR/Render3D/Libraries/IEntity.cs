/*
 * Contract for a scene entity that renders primitives under a transform and handles user input.
 */
using System;
using System.Windows.Forms;

namespace CALSANOR.Render3D
{
    public interface IEntity
    {
        void Render( IPrimitiveCollection primitives, Matrix3D transform );
        Vector WorldPosition { get; }
        IUserEventHandler EventHandler { get; }
    }
}
