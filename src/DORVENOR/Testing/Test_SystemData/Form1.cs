using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using CALSANOR.Render3D;

namespace PocketRenderDemo
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private CALSANOR.Render3D.Render render;
		private System.Windows.Forms.Timer animationTimer;
		private System.Windows.Forms.MainMenu mainMenu1;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Set up rendering
			//
			render = new CALSANOR.Render3D.Render(@"..\ScanLineRender\ScanLineRender.dll", "CALSANOR.Render3D.ScanLineRender.Renderer");
			// Sized once from the client area; later form resizes do not reach the renderer.
			render.Size= new Size (this.ClientSize.Width, this.ClientSize.Height);
			this.Controls.Add(render);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Add a simple 3D object
			RenderData ro = new RenderData();
			// The name is scoped by GetType()'s namespace, so GoodGuy.xml must be embedded under
			// PocketRenderDemo.
			Stream s = Assembly.GetExecutingAssembly().
				GetManifestResourceStream(GetType(), "GoodGuy.xml");

			XmlReader r = new XmlTextReader(s);
			ro.ReadXml(r);
			r.Close();
			s.Close();

			render.Entity = ro.CreateEntity();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.animationTimer = new System.Windows.Forms.Timer();
			// 
			// animationTimer
			// 
			this.animationTimer.Enabled = true;
			this.animationTimer.Tick += new System.EventHandler(this.animationTimer_Tick);
			// 
			// Form1
			// 
			this.Menu = this.mainMenu1;
			this.Text = "Form1";

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[MTAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void animationTimer_Tick(object sender, System.EventArgs e)
		{
			// A null Entity fails this test, so ticks do nothing until OnLoad sets one; entities
			// without ITickHandler are never redrawn here.
			if (render.Entity is ITickHandler)
			{
				((ITickHandler)render.Entity).Tick();
				// Repaint only after Tick has advanced the entity.
				render.Invalidate();
			}
		}
	}
}
