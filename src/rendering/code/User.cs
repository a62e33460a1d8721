/*
 * Makes an entity that arrow keys and horizontal mouse moves steer. Key down adds the key's
 * MovementHandler to a multicast delegate, and key up removes it. Each Tick invokes the held
 * movements, which add thrust to inertia along the current heading. Move then translates by
 * inertia, rebuilds rotate from the accumulated yaw and the current roll, and takes 10% off
 * inertia, yaw and roll.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;

namespace CALSANOR.Render3D
{
	[XmlRootAttribute("user", Namespace="http://www.render3d.example/Render3D/User")]
	public class User : Entity, IUserEventHandler
	{
		/// <summary>
		/// Roll is limited to ±π/4 and yaw to ±π/32 per tick.
		/// </summary>
		private static float rollMax = (float)Math.PI / 4;
		private static float yawMax = rollMax / 8;
		private const float thrust = 0.05f;
		private const float dampRatio = 0.1f;
		
		public User() : base()
		{
			controlMap[Keys.Up] = new MovementHandler(Forward);
			controlMap[Keys.Down] = new MovementHandler(Reverse);
			controlMap[Keys.Left] = new MovementHandler(Left);
			controlMap[Keys.Right] = new MovementHandler(Right);
		}

		MovementHandler movement;
		Hashtable controlMap = new Hashtable();

		Vector inertia = new Vector();
		public Vector Inertia { get { return inertia; } }
		float roll = 0, yaw = 0;
		Matrix3D yawMatrix = new Matrix3D();

		/// <summary>
		/// Turns the thrust into the current heading; y is dropped, so inertia.y stays as it is.
		/// </summary>
		private void Accelerate(float x, float y, float z)
		{
			var differences = new Vertex[] { new Vertex(x, y, z) };
			rotate.TransformVertices(ref differences);
			inertia.x += differences[0].x;
			inertia.z += differences[0].z;
		}

		private void Roll(float radians)
		{
			roll = Math.Min(Math.Max(-rollMax, roll - radians), rollMax);
		}

		private void Rotate(float radians)
		{
			yaw = Math.Min(Math.Max(-yawMax, yaw + radians), yawMax);
		}

		/// <summary>
		/// Roll moves 8 times as far as yaw. Example: 0.01 gives roll −0.08 and yaw +0.01, each
		/// then clamped.
		/// </summary>
		private void Turn(float radians)
		{
			Roll(radians * 8);
			Rotate(radians);
		}

		/// <summary>
		/// yawMatrix is never reset, so each tick's yaw adds to the heading. Damp example: inertia
		/// 0.05 becomes 0.045 after one tick.
		/// </summary>
		protected void Move()
		{
			translate.Translate(inertia.x, inertia.y, inertia.z);
			Damp(ref inertia.x, dampRatio);
			Damp(ref inertia.y, dampRatio);
			Damp(ref inertia.z, dampRatio);

			yawMatrix.RotateY(yaw);
			rotate.Reset();
			rotate.MultiplyBy(yawMatrix);
			rotate.RotateZ(roll);
			Damp(ref yaw, dampRatio);
			Damp(ref roll, dampRatio);
		}

		public override void Tick()
		{
			if (movement != null)
				movement();	// Invoke delegated events

			Move();
		
			base.Tick();
		}
		#region Movements
		private void Forward() { Accelerate(0, 0, thrust); }
		private void Reverse() { Accelerate(0, 0, -thrust); }
		private void Left() { Accelerate(-thrust, 0, 0); Roll(-dampRatio); }
		private void Right() { Accelerate(thrust, 0, 0); Roll(dampRatio); }

		#endregion

		#region IUserEventHandler Members
		int lastX = 0;
		bool IUserEventHandler.OnMouseMove(MouseEventArgs e)
		{
			// Example: 100 pixels to the right turns by 0.05.
			Turn(((e.X - lastX) / 2000f));
			lastX = e.X;
			return true; // handled
		}
		bool IUserEventHandler.OnMouseDown(MouseEventArgs e)
		{
			return true; // handled
		}
		bool IUserEventHandler.OnMouseUp(MouseEventArgs e)
		{
			return true; // handled
		}
		bool IUserEventHandler.OnKeyDown(KeyEventArgs e)
		{
			// KeyData includes modifiers, so Shift+Up matches no entry and starts no movement.
			if (controlMap.ContainsKey(e.KeyData))
			{
				// Remove then insert so no duplicates if 2 new keys are pressed
				movement -= (controlMap[e.KeyData] as MovementHandler);
				movement += (controlMap[e.KeyData] as MovementHandler);
				return true;
			}
			return false;
		}
		bool IUserEventHandler.OnKeyUp(KeyEventArgs e)
		{
			// A modifier pressed meanwhile must not keep the movement going
			if (controlMap.ContainsKey(e.KeyCode))
			{
				movement -= (controlMap[e.KeyCode] as MovementHandler);
				return true;
			}
			return false;
		}

		#endregion
	}
}
