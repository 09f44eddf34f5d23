/*
 * Hosts one gamma slider that runs from 100 to 5000, starts at 1000 and has a tick every 250.
 * gammaTrack is public so the owning tool reads its Value and hooks its events; the label stays
 * private.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Picture
{
	/// <summary>
	/// Panel of the gamma correction tool: one slider, whose ValueChanged the tool hooks to redraw the preview.
	/// </summary>
	public class GammaControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.TrackBar gammaTrack;
		private System.Windows.Forms.Label gammaTrackLabel;
		private System.ComponentModel.Container components = null;

		public GammaControl()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.gammaTrackLabel = new System.Windows.Forms.Label();
			this.gammaTrack = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.gammaTrack)).BeginInit();
			this.SuspendLayout();
			// 
			// gammaTrackLabel
			// 
			this.gammaTrackLabel.Location = new System.Drawing.Point(8, 8);
			this.gammaTrackLabel.Name = "gammaTrackLabel";
			this.gammaTrackLabel.Size = new System.Drawing.Size(120, 16);
			this.gammaTrackLabel.TabIndex = 0;
			this.gammaTrackLabel.Text = "Gamma";
			// 
			// gammaTrack
			// 
			this.gammaTrack.Location = new System.Drawing.Point(8, 28);
			this.gammaTrack.Minimum = 100;
			this.gammaTrack.Maximum = 5000;
			this.gammaTrack.Value = 1000;
			this.gammaTrack.TickFrequency = 250;
			this.gammaTrack.Name = "gammaTrack";
			this.gammaTrack.Size = new System.Drawing.Size(120, 45);
			this.gammaTrack.TabIndex = 1;
			// 
			// GammaControl
			// 
			this.Controls.Add(this.gammaTrackLabel);
			this.Controls.Add(this.gammaTrack);
			this.Name = "GammaControl";
			this.Size = new System.Drawing.Size(136, 80);
			((System.ComponentModel.ISupportInitialize)(this.gammaTrack)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
