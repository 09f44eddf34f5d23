using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms
{
	/// <summary>
	/// Summary description for ResizeFaker.
	/// </summary>
	public class ResizeFaker : System.Windows.Forms.Form
	{
		private const	int			WM_SYSCOMMAND			= 0x112;
		private	const	int			kW					 	= 3;
		private const	int			SPI_GETDRAGFULLWINDOWS	= 38;
		private	const	int			SC_MINIMIZE				= 0xF020;
		private	const	int			SC_MAXIMIZE				= 0xF030;
		private	const	int			SC_RESTORE				= 0xF120;

		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, int msg, int w, int l);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern int SystemParametersInfo(int uAction, int uParam, ref bool lpvParam, int fuWinIni);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Form	fakee;
		private bool						wasClosed = false;

		public ResizeFaker()
		{
			// Reset the FPU state before the form is built.
			App.FixFPU();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();			
		}

		public ResizeFaker(Form mothership, IntPtr command)
		{

			try
			{
				// Set up the windows form elements for display
				//
				InitializeComponent();

				// Remember who we're faking for
				//
				fakee		 = mothership;

				// set the bounds of our faker to match the app we're representing
				//
				this.MaximumSize = fakee.MaximumSize;
				// Limits are copied before Size so the outline is clamped exactly like the main
				// window.
				this.MinimumSize = fakee.MinimumSize;
				this.Location	 = fakee.Location;
				this.Size		 = fakee.Size;
        
				// show ourselves
				//
				base.Show();
            
				// send the message to make us do the faked action
				//
				SendMessage(this.Handle, WM_SYSCOMMAND, (int)command, 0);
            
				// Hide
				//
				this.Close();
			}
			catch (Exception)
			{
				this.Close();
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			try
			{
				// Close can be reached from the constructor, its catch and OnDeactivate, so the
				// bounds are copied back only once.
				if (wasClosed == false)
				{
					wasClosed = true;

					base.OnClosed (e);

					// If fakee was never set, the throw is swallowed and the main window keeps its
					// bounds.
					fakee.SetBounds(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.All);
				}
			}
			catch (Exception)
			{
			}
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// AutoScale
			//
			base.AutoScale				 = false;

			// 
			// AutoScaleBaseSize
			//
			base.AutoScaleBaseSize		 = new System.Drawing.Size(5, 13);

			// 
			// BackColor
			//
			base.BackColor				 = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));

			// 
			// ClientSize
			//
			this.ClientSize				 = new System.Drawing.Size(360, 272);

			// 
			// Form
			//
			this.FormBorderStyle		 = System.Windows.Forms.FormBorderStyle.None;
			this.Name					 = "ResizeFaker";
			this.ShowInTaskbar			 = false;
			this.StartPosition			 = System.Windows.Forms.FormStartPosition.Manual;
			this.Text					 = "ResizeFaker";
			this.TopMost				 = true;
		}
		#endregion

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize (e);

			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddRectangle(new Rectangle(0, 0, this.Width, this.Height));
				// The inner rectangle cuts a hole, leaving a kW-wide frame; 360x272 gives an inner
				// 354x266 at (3,3).
				path.AddRectangle(new Rectangle(kW, kW, this.Width - (2 * kW), this.Height -  (2 * kW)));
				
				this.Region = new Region(path);

				Update();
			}
		}

		protected override void OnDeactivate(System.EventArgs e)
		{
			base.OnDeactivate (e);

			// automatically close
			//
			this.Close();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
		}

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.FillRectangle(UIPalette.Singleton.SelectionBrush, 0, 0, this.Width, kW);
			e.Graphics.FillRectangle(UIPalette.Singleton.SelectionBrush, 0, 0, kW, this.Height);
			e.Graphics.FillRectangle(UIPalette.Singleton.SelectionBrush, 0, this.Height - kW, this.Width, kW);
			e.Graphics.FillRectangle(UIPalette.Singleton.SelectionBrush, this.Width - kW, 0, kW, this.Height);

		}

		/// <summary>
		/// Returns true when the command is handled here and must not reach the default handler.
		/// While maximized, the sizing range 0xF001–0xF008 and 0xF012 are swallowed; otherwise only
		/// sizing, and only with full-window dragging on, goes to the outline.
		/// </summary>
		public static bool Process_WM_SYSCOMMAND(ref Message m, Form f)
		{
			if (f.WindowState == FormWindowState.Maximized)
			{
				//
				// Sizing and moving are ignored while maximized
				//
				if	(	((int)m.WParam >= 0xF001 && (int)m.WParam <= 0xF008) ||
					(int)m.WParam == 0xF012										)
				{
					return true;
				}
			}

			//
			// resize ??
			//
			if ((int)m.WParam >= 0xF001 && (int)m.WParam <= 0xF008)
			{
				bool	b = true;

				SystemParametersInfo(SPI_GETDRAGFULLWINDOWS, 0, ref b, 0);

				if (b)
				{
					// The constructor performs the whole resize, so the instance is not kept.
					new ResizeFaker(f, m.WParam);
					m.Result = new IntPtr(0);
					return true;   
				}
			}

			return false;
		}
	}
}
