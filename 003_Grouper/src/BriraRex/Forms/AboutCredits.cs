/*
 * Shows a fixed 449 by 386 dialog with an About page and a Credits page, picked by two bitmap
 * buttons that act as tabs. Each tab handler presses its own button and releases the other, swaps
 * the panel background, shows or hides the version text, moves the Close button and repaints. The
 * window shape comes from a rounded-corner clip region.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms {
	/// <summary>
	/// Summary description for AboutCredits.
	/// </summary>
	public class AboutCredits : GForm {
		private BitmapPanel bitmapPanel;
		private BitmapButton aboutButton;
		private BitmapButton closeButton;
		private BitmapButton creditButton;
        private TextRegion _rgnVersion;
        private System.Windows.Forms.LinkLabel linkLabel1;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The dialog opens on the About page, so the About button is pressed to match the initial
		/// aboutbox.png background.
		/// </summary>
		public AboutCredits() {
			BriraRex.Core.App.FixFPU();

			InitializeComponent();
			aboutButton.ForceDown = true;
		}
		/// <summary>
		/// Replaces the designer placeholder text of the version region with the app's short
		/// version.
		/// </summary>
		public AboutCredits(BriraRex.Core.App app) : this() {
			_rgnVersion.Text = app.ShortVersion;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		
		/// <summary>
		/// Returns the whole client rectangle as the caption area.
		/// </summary>
		protected override NonClient GetNonClient() {
			NonClient nc = new NonClient();
			nc.caption = ClientRectangle;
			return nc;
		}

		/// <summary>
		/// Builds a rounded rectangle with corner radius r; each corner arc has a bounding box of
		/// 2r, so for the 449 by 386 client area the top-right arc starts at x 423 and the bottom
		/// arcs at y 360. Any exception yields null instead of a region.
		/// </summary>
		protected override Region GetClipRegion() {
			try {			
				int r = 13;
				int nRight = ClientRectangle.Width;
				int nBottom = ClientRectangle.Height;
				Region rgn = null;
				using (System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath()) {
					p.AddArc(0, 0, r * 2, r * 2, 180, 90);							// Top Left 
					p.AddLine(r, 0, nRight - r, 0);
					p.AddArc(nRight - r * 2, 0, r * 2, r * 2, 270, 90);				// Top Right

					p.AddLine(nRight, r, nRight, nBottom - r);

					p.AddArc(nRight - r * 2, nBottom - r * 2, r * 2, r * 2, 0, 90);	// Bottom Right
					p.AddLine(nRight - r, nBottom, r, nBottom);
					p.AddArc(0, nBottom - r * 2, r * 2, r * 2, 90, 90);				// Bottom Left

					p.AddLine(0, nBottom - r, 0, r);

					p.CloseFigure();
					rgn = new Region(p);
				}
				return rgn;
			}
			catch (Exception) {return null;}
			
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.bitmapPanel = new Grouper.CustomControls.BitmapPanel();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.creditButton = new Grouper.CustomControls.BitmapButton();
			this.aboutButton = new Grouper.CustomControls.BitmapButton();
			this.closeButton = new Grouper.CustomControls.BitmapButton();
			this._rgnVersion = new Grouper.CustomControls.TextRegion();
			this.bitmapPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// bitmapPanel
			// 
			this.bitmapPanel.Controls.Add(this.linkLabel1);
			this.bitmapPanel.Controls.Add(this.creditButton);
			this.bitmapPanel.Controls.Add(this.aboutButton);
			this.bitmapPanel.Controls.Add(this.closeButton);
			this.bitmapPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bitmapPanel.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.bitmapPanel.HtPassThrough = true;
			this.bitmapPanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
			this.bitmapPanel.Location = new System.Drawing.Point(0, 0);
			this.bitmapPanel.Name = "bitmapPanel";
			this.bitmapPanel.PictureID = "aboutbox.png";
			this.bitmapPanel.Size = new System.Drawing.Size(449, 386);
			this.bitmapPanel.TabIndex = 0;
			// 
			// linkLabel1
			// 
			this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.linkLabel1.Location = new System.Drawing.Point(28, 51);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(103, 14);
			this.linkLabel1.TabIndex = 3;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "More Information";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnGoHome);
			// 
			// creditButton
			// 
			this.creditButton.Location = new System.Drawing.Point(93, 20);
			this.creditButton.Name = "creditButton";
			this.creditButton.PictureID = "Creditsbtn.png";
			this.creditButton.Size = new System.Drawing.Size(78, 23);
			this.creditButton.TabIndex = 2;
			this.creditButton.UserClicked += new System.EventHandler(this.OnCreditsClicked);
			// 
			// aboutButton
			// 
			this.aboutButton.BackColor = System.Drawing.Color.Transparent;
			this.aboutButton.Location = new System.Drawing.Point(18, 20);
			this.aboutButton.Name = "aboutButton";
			this.aboutButton.PictureID = "ABbtn.png";
			this.aboutButton.TabIndex = 1;
			this.aboutButton.UserClicked += new System.EventHandler(this.OnAboutClicked);
			// 
			// closeButton
			// 
			this.closeButton.BackColor = System.Drawing.Color.Transparent;
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.closeButton.ForeColor = System.Drawing.Color.Black;
			this.closeButton.Location = new System.Drawing.Point(189, 293);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(70, 28);
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "&Close";
			this.closeButton.Text = "&Close";
			// 
			// _rgnVersion
			// 
			this._rgnVersion.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(225)), ((System.Byte)(225)), ((System.Byte)(225)));
			this._rgnVersion.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._rgnVersion.Location = new System.Drawing.Point(39, 185);
			this._rgnVersion.Name = "_rgnVersion";
			this._rgnVersion.RollOver = false;
			this._rgnVersion.Size = new System.Drawing.Size(371, 18);
			this._rgnVersion.TabIndex = 2;
			this._rgnVersion.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this._rgnVersion.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this._rgnVersion.Text = "Test Text";
			// 
			// AboutCredits
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(449, 386);
			this.ControlBox = false;
			this.Controls.Add(this._rgnVersion);
			this.Controls.Add(this.bitmapPanel);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(449, 386);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(449, 386);
			this.CancelButton = this.closeButton;
			this.Name = "AboutCredits";
			this.CancelButton = closeButton;
			this.Resizable = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Grouper";
			this.bitmapPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Keeping the two ForceDown values opposite makes the buttons behave as a pair of tabs.
		/// </summary>
		private void OnAboutClicked(object sender, System.EventArgs e) {
			aboutButton.ForceDown = true;
			creditButton.ForceDown = !aboutButton.ForceDown;
			bitmapPanel.PictureID = "aboutbox.png";
            _rgnVersion.Visible = true;
			closeButton.Location = new Point(189, 293);
			this.Refresh();
		}

		private void OnCreditsClicked(object sender, System.EventArgs e) {
			creditButton.ForceDown = true;
			aboutButton.ForceDown = !creditButton.ForceDown;
			bitmapPanel.PictureID = "CreditBckgnd.png";
            _rgnVersion.Visible = false;
			// On the Credits page the Close button sits 20 pixels lower than at its About position
			// of 189, 293.
			closeButton.Location = new Point(189, 313);
			this.Refresh();
		}

        private void OnGoHome(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Any failure to open the site is ignored, so the dialog stays open.
                System.Diagnostics.Process.Start(App.AppInstance.PublicSiteURL + "about/");
            }
            catch { }
        }

	}
}
