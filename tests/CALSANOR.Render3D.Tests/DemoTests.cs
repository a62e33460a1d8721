using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CALSANOR.Render3D;
using PocketRenderDemo;
using Xunit;

namespace CALSANOR.Render3D.Tests
{
	/// <summary>
	/// The demo's own window, opened as its Main opens it.  These need a display: xvfb-run where there is none.
	/// </summary>
	public class DemoTests
	{
		/// <summary>
		/// Windows message numbers for key down, key up and mouse move.
		/// </summary>
		const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_MOUSEMOVE = 0x200;

		[Fact]
		public void ShowsTheShipInLitFacesWithItsUndersideCulled()
		{
			using (Form1 form = Open())
			{
				Render render = form.Controls[0] as Render;
				var bitmap = new Bitmap(render.Width, render.Height);
				render.DrawToBitmap(bitmap, render.ClientRectangle);
				var colours = new SortedSet<int>();
				// Only distinct colours are kept; any colour outside the five, edge blends
				// included, fails the test.
				for (int x = 0; x < bitmap.Width; x++)
					for (int y = 0; y < bitmap.Height; y++)
						colours.Add(bitmap.GetPixel(x, y).ToArgb());

				// The background; the blue top lit more on the left, where the light is; the orange engine's two halves
				var expected = new[] { Color.Black, Color.FromArgb(98, 147, 245), Color.FromArgb(69, 103, 172),
					Color.FromArgb(255, 146, 0), Color.FromArgb(255, 141, 0) };
				Assert.Equal(expected.Select(colour => colour.ToArgb()).OrderBy(argb => argb), colours);
			}
		}

		[Fact]
		public void ArrowKeysPushTheShipOnTheTimerUntilReleased()
		{
			using (Form1 form = Open())
			{
				Render render = form.Controls[0] as Render;
				Send(render, WM_KEYDOWN, (IntPtr)Keys.Up, IntPtr.Zero);
				// Pumps the message loop for a second instead of calling Tick directly.
				var until = DateTime.Now.AddSeconds(1);
				while (DateTime.Now < until)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
				Assert.True(render.Entity.WorldPosition.z > 0.2f);	// away from the camera

				Send(render, WM_KEYUP, (IntPtr)Keys.Up, IntPtr.Zero);
				// Each position is read before the next tick; damping should make every step
				// shorter than the one before.
				var steps = new float[3];
				for (int i = 0; i < steps.Length; i++)
				{
					steps[i] = render.Entity.WorldPosition.z;
					(render.Entity as ITickHandler).Tick();
				}
				Assert.True(steps[2] - steps[1] < steps[1] - steps[0]);
			}
		}

		[Fact]
		public void MouseTurnsTheShip()
		{
			using (Form1 form = Open())
			{
				Render render = form.Controls[0] as Render;
				// The low word of lParam is x, so this moves the mouse to (200, 0) through the
				// control's own handling.
				Send(render, WM_MOUSEMOVE, IntPtr.Zero, (IntPtr)200);	// to x = 200
				// Calls the handler directly, not through a key message.
				render.Entity.EventHandler.OnKeyDown(new KeyEventArgs(Keys.Up));
				for (int i = 0; i < 5; i++)
					(render.Entity as ITickHandler).Tick();
				Assert.True(render.Entity.WorldPosition.x > 0);	// headed right of straight ahead
			}
		}

		static Form1 Open()
		{
			var form = new Form1();
			// Show creates the window, and DoEvents handles its first layout and paint.
			form.Show();
			Application.DoEvents();
			return form;
		}

		// As the message loop hands on a message: the control may let the form take it first
		static void Send(Control control, int message, IntPtr wParam, IntPtr lParam)
		{
			Message m = Message.Create(control.Handle, message, wParam, lParam);
			if (!control.PreProcessMessage(ref m))
				control.WindowTarget.OnMessage(ref m);
		}
	}
}
