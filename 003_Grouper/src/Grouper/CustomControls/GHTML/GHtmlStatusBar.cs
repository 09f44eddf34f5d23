/*
 * Paints a flat colored strip with one-pixel edge lines and holds two text regions: a fixed
 * "Status" label on the left and a region whose text is read and written through Status. LockState
 * only stores a flag; nothing in this class draws it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Grouper.CustomControls.GHTML
{
	/// <summary>
	/// Status bar shown beneath the embedded browser.
	/// </summary>
	public class GHtmlStatusBar : UIBaseControl {
		/// <summary>
		/// statusRegion carries the Status text, and tr3 is the fixed label beside it.
		/// </summary>
		private TextRegion statusRegion;
		private TextRegion tr3;
		protected bool lockState = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Opaque, user-painted and double-buffered, so OnPaint alone covers every pixel and a
		/// resize redraws the whole bar.
		/// </summary>
		public GHtmlStatusBar() {
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, true);

			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region flat paint
		private Color kFLAT = Color.FromArgb(94, 121, 226);
		private Color kTOP_EDGE = Color.FromArgb(175, 191, 250); 
		private Color kRIGHT_EDGE = Color.FromArgb(56, 72, 135);
		private Color kBOTTOM_EDGE = Color.FromArgb(107, 133, 131);
		private Color kLEFT_EDGE = Color.FromArgb(106, 132, 230);

		/// <summary>
		/// Left empty because OnPaint fills the full rectangle, so painting the background as well
		/// would be redundant.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
		}

		protected override void OnPaint(PaintEventArgs e) {
			using(SolidBrush b = new SolidBrush(kFLAT)) {
				e.Graphics.FillRectangle(b, 0, 0, Width, Height);
			}

			using(Pen top = new Pen(kTOP_EDGE)) {
				// The lines sit at Width-1 and Height-1, so the right and bottom edges land on the
				// last visible pixel column and row.
				e.Graphics.DrawLine(top, 0, 0, Width-1, 0);
			}

			using(Pen right = new Pen(kRIGHT_EDGE)) {
				e.Graphics.DrawLine(right, Width-1, 0, Width-1, Height-1);
			}

			using(Pen bottom = new Pen(kBOTTOM_EDGE)) {
				e.Graphics.DrawLine(bottom, 0, Height-1, Width-1, Height-1);
			}

			using(Pen left = new Pen(kLEFT_EDGE)) {
              	e.Graphics.DrawLine(left, 0, 0, 0, Height-1);
			}
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.statusRegion = new Grouper.CustomControls.TextRegion();
            this.tr3 = new Grouper.CustomControls.TextRegion();
            this.SuspendLayout();
            // 
            // statusRegion
            // 
            this.statusRegion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.statusRegion.BackColor = System.Drawing.Color.Transparent;
            this.statusRegion.Enabled = false;
            this.statusRegion.HAlign = System.Drawing.StringAlignment.Near;
            this.statusRegion.HoverFont = null;
            this.statusRegion.ImageBorder = 2;
            this.statusRegion.ImageSize = new System.Drawing.Size(0, 0);
            this.statusRegion.Location = new System.Drawing.Point(50, 3);
            this.statusRegion.Name = "statusRegion";
            this.statusRegion.Size = new System.Drawing.Size(465, 14);
            this.statusRegion.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.statusRegion.TabIndex = 15;
            this.statusRegion.TextColor = System.Drawing.Color.White;
            this.statusRegion.TextColorDisabled = System.Drawing.Color.White;
            // 
            // tr3
            // 
            this.tr3.BackColor = System.Drawing.Color.Transparent;
            this.tr3.Enabled = false;
            this.tr3.HAlign = System.Drawing.StringAlignment.Far;
            this.tr3.HoverFont = null;
            this.tr3.ImageBorder = 2;
            this.tr3.ImageSize = new System.Drawing.Size(0, 0);
            this.tr3.Location = new System.Drawing.Point(0, 3);
            this.tr3.Name = "tr3";
            this.tr3.Size = new System.Drawing.Size(40, 14);
            this.tr3.StringTrimming = System.Drawing.StringTrimming.Character;
            this.tr3.TabIndex = 14;
            this.tr3.TextColor = System.Drawing.Color.White;
            this.tr3.TextColorDisabled = System.Drawing.Color.White;
            this.tr3.Text = "Status";
            // 
            // GHtmlStatusBar
            // 
            this.Controls.Add(this.statusRegion);
            this.Controls.Add(this.tr3);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "GHtmlStatusBar";
            this.Size = new System.Drawing.Size(521, 20);
            this.ResumeLayout(false);

		}
		#endregion

		public string Status {
            get { return statusRegion.Text; }
			set { statusRegion.Text = value; }
		}

		/// <summary>
		/// Only stored; setting it does not repaint.
		/// </summary>
		public bool LockState {
			get { return lockState; }
			set { lockState = value; }
		}
	}
}
