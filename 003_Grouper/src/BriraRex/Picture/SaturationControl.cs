/*
 * A small panel holding a caption label above one slider that runs from 0 to 200, starts at 100
 * and has a tick every 10; the slider is public so owning code can read it and hook its changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Picture
{
	/// <summary>
	/// Panel of the saturation tool: one slider, whose ValueChanged the tool hooks to redraw the preview.
	/// </summary>
	public class SaturationControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.TrackBar saturationTrack;
		private System.Windows.Forms.Label saturationTrackLabel;
		/// <summary>
		/// Holds no components here and stays null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SaturationControl()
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
			this.saturationTrackLabel = new System.Windows.Forms.Label();
			this.saturationTrack = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.saturationTrack)).BeginInit();
			this.SuspendLayout();
			// 
			// saturationTrackLabel
			// 
			this.saturationTrackLabel.Location = new System.Drawing.Point(8, 8);
			this.saturationTrackLabel.Name = "saturationTrackLabel";
			this.saturationTrackLabel.Size = new System.Drawing.Size(120, 16);
			this.saturationTrackLabel.TabIndex = 0;
			this.saturationTrackLabel.Text = "Saturation";
			// 
			// saturationTrack
			// 
			this.saturationTrack.Location = new System.Drawing.Point(8, 28);
			this.saturationTrack.Minimum = 0;
			this.saturationTrack.Maximum = 200;
			this.saturationTrack.Value = 100;
			this.saturationTrack.TickFrequency = 10;
			this.saturationTrack.Name = "saturationTrack";
			this.saturationTrack.Size = new System.Drawing.Size(120, 45);
			this.saturationTrack.TabIndex = 1;
			// 
			// SaturationControl
			// 
			this.Controls.Add(this.saturationTrackLabel);
			this.Controls.Add(this.saturationTrack);
			this.Name = "SaturationControl";
			this.Size = new System.Drawing.Size(136, 80);
			((System.ComponentModel.ISupportInitialize)(this.saturationTrack)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
