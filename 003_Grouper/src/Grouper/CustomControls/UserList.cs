using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Grouper.Sharing;
using BriraRex.Forms;

namespace Grouper.CustomControls {
    // ----------------------------------------------------------------------
    /// <summary>
    /// List of users.
    /// </summary>
    // ----------------------------------------------------------------------
    public class UserList : UIBaseControl {
		// Vertical Scrollbar
		private GScroll vScroll;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// ----------------------------------------------------------------------
		// ----------------------------------------------------------------------
		public UserList() {
			// Not selectable, so the list never takes focus itself.
			SetStyle(ControlStyles.Selectable, false);
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			// Painting only in WM_PAINT plus double buffering avoids flicker; OnPaintBackground is
			// empty because OnPaint fills the damaged area itself.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
        }

		// ----------------------------------------------------------------------
		/// <summary>
		/// background
		/// </summary>
		/// <param name="pevent"></param>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
		}

		// ----------------------------------------------------------------------
		/// <summary>
		/// paint
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e) {
			using (Brush b = new SolidBrush(this.BackColor)) {
				// Fills only the clip rectangle, not the whole control.
				e.Graphics.FillRectangle(b, e.ClipRectangle);
			}
			// Width-1 and Height-1 keep the one-pixel border inside the client area.
			e.Graphics.DrawRectangle(Pens.Black, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.vScroll = new GScroll();
			this.SuspendLayout();
			// 
			// vScroll
			// 
			this.vScroll.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right));
			this.vScroll.LargeChange = 10;
			this.vScroll.Location = new System.Drawing.Point(132, 1);
			this.vScroll.Maximum = 100;
			this.vScroll.Minimum = 0;
			this.vScroll.Name = "vScroll";
			this.vScroll.Orient = GScroll.Orientation.Vertical;
			this.vScroll.Size = new System.Drawing.Size(17, 148);
			this.vScroll.SmallChange = 1;
			this.vScroll.TabIndex = 0;
			this.vScroll.Value = 0;
			// 
			// UserList
			// 
			this.Controls.Add(this.vScroll);
			this.Name = "UserList";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
