using System;
namespace CALSANOR.Render3D
{
	using System.Windows.Forms;
	using System.Drawing;
	using System.IO;
	using System.Reflection;

	public class Render : Control
	{
		IEntity entity;
		Lighting lighting;
		IRenderer renderer;

		/// <summary>
		/// Loads the renderer plug-in from the assembly at rendererPath and views the origin from behind and above.
		/// </summary>
		public Render(string rendererPath, string rendererClassName)
		{
			InitializeComponent();

			// The path may be written with Windows separators
			Assembly rendererAssembly = Assembly.LoadFrom(rendererPath.Replace('\\', Path.DirectorySeparatorChar));
			// If the class isn't found or isn't an IRenderer this is null; painting then falls
			// back to the base control and resizing is skipped.
			renderer = rendererAssembly.CreateInstance(rendererClassName) as IRenderer;

			projection = new Matrix3D();
			lighting = new Lighting();
			light = lighting.Add(new Vertex(-20, 30, -20));
			eye = new Vector(0, 5, -6);
			target = new Vector(0, 0, 0);
			worldUp = new Vector(0, 1, 0);
		}

		protected override void Dispose( bool disposing )
		{
			// This also disposes the bitmap the renderer last returned.
			base.Dispose( disposing );
			if (renderer is IDisposable)
				(renderer as IDisposable).Dispose();
		}
		 
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Do nothing to save flicker
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if ((entity != null) && (renderer != null))
			{
				var view = new Matrix3D();
				view.Camera(ref eye, ref target, ref worldUp);

				// The bitmap belongs to the renderer and is not disposed here.
				Bitmap bitmap = renderer.Render(entity as IRenderNode, lighting, view, projection, this.ClientRectangle);

				e.Graphics.DrawImage(bitmap, 0, 0);
			}
			else
				base.OnPaint(e);
		}

		protected override void OnResize(EventArgs e)
		{
			if (renderer != null)
			{
				// Integer halves: a width of 401 gives 200. A zero width makes the aspect infinite
				// or NaN.
				float w = this.ClientRectangle.Width / 2;
				float h = this.ClientRectangle.Height / 2;
				
				// Reset first, because Project multiplies into the existing matrix. Until the
				// first resize, the projection is the identity.
				projection.Reset();
				projection.Project((float)(Math.PI / 4), h / w, -10, 1000);
			}
		}

		// Pass mouse and key events on to the entity's event handler
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (eventHandler != null)
				eventHandler.OnMouseMove(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (eventHandler != null)
				eventHandler.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (eventHandler != null)
				eventHandler.OnMouseUp(e);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (eventHandler != null)
				eventHandler.OnKeyDown(e);
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (eventHandler != null)
				eventHandler.OnKeyUp(e);
		}
		// The arrow keys steer the entity rather than move the focus
		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData == Keys.Up) || (keyData == Keys.Down) || (keyData == Keys.Left) || (keyData == Keys.Right)
				|| base.IsInputKey(keyData);
		}

		private IUserEventHandler eventHandler;
		/// <summary>
		/// The handler is looked up once, on assignment; handlers added to the entity later are not
		/// seen.
		/// </summary>
		public IEntity Entity
		{
			get { return entity; }
			set
			{
				entity = value;
				if (entity != null)
					eventHandler = entity.EventHandler;
				else eventHandler = null;
			}
		}

		Matrix3D projection, pan;
		/// <summary>
		/// Changes take effect on the next paint.
		/// </summary>
		public Vector eye, target, worldUp;
		public Lighting.Light light;
	}
}
