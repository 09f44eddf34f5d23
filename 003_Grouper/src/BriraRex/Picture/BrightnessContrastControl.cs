/*
 * Hosts one brightness slider that runs from -100 to 100, starts at the neutral 0 and has a tick
 * every 10. The slider field is public so the owning tool can read Value and hook its events,
 * while the label stays private.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Picture
{
	/// <summary>
	/// Panel of the brightness and contrast tool: one slider, whose ValueChanged the tool hooks to redraw the preview.
	/// </summary>
	public class BrightnessContrastControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.TrackBar brightTrack;
		private System.Windows.Forms.Label brightTrackLabel;
		private System.ComponentModel.Container components = null;

		public BrightnessContrastControl()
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
			this.brightTrackLabel = new System.Windows.Forms.Label();
			this.brightTrack = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.brightTrack)).BeginInit();
			this.SuspendLayout();
			// 
			// brightTrackLabel
			// 
			this.brightTrackLabel.Location = new System.Drawing.Point(8, 8);
			this.brightTrackLabel.Name = "brightTrackLabel";
			this.brightTrackLabel.Size = new System.Drawing.Size(120, 16);
			this.brightTrackLabel.TabIndex = 0;
			this.brightTrackLabel.Text = "Brightness";
			// 
			// brightTrack
			// 
			this.brightTrack.Location = new System.Drawing.Point(8, 28);
			this.brightTrack.Minimum = -100;
			this.brightTrack.Maximum = 100;
			this.brightTrack.Value = 0;
			this.brightTrack.TickFrequency = 10;
			this.brightTrack.Name = "brightTrack";
			this.brightTrack.Size = new System.Drawing.Size(120, 45);
			this.brightTrack.TabIndex = 1;
			// 
			// BrightnessContrastControl
			// 
			this.Controls.Add(this.brightTrackLabel);
			this.Controls.Add(this.brightTrack);
			this.Name = "BrightnessContrastControl";
			this.Size = new System.Drawing.Size(136, 80);
			((System.ComponentModel.ISupportInitialize)(this.brightTrack)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
