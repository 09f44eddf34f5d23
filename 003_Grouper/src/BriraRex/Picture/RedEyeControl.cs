/*
 * Shows a hint asking for one eye to be selected, above an Apply button that starts disabled.
 * applyButton is public so the tool can enable it and hook Click; this control handles no clicks
 * itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Picture
{
	/// <summary>
	/// Panel of the red eye tool: a hint and the Apply button, enabled by the tool while a selection
	/// is drawn on the picture.
	/// </summary>
	public class RedEyeControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.Label hintLabel;
		private System.ComponentModel.Container components = null;

		public RedEyeControl()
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
			this.hintLabel = new System.Windows.Forms.Label();
			this.applyButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// hintLabel
			// 
			this.hintLabel.Location = new System.Drawing.Point(8, 8);
			this.hintLabel.Name = "hintLabel";
			this.hintLabel.Size = new System.Drawing.Size(120, 48);
			this.hintLabel.TabIndex = 0;
			this.hintLabel.Text = "Select one eye on the picture, then press Apply.";
			// 
			// applyButton
			// 
			this.applyButton.Enabled = false;
			this.applyButton.Location = new System.Drawing.Point(8, 60);
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = new System.Drawing.Size(120, 23);
			this.applyButton.TabIndex = 1;
			this.applyButton.Text = "Apply";
			// 
			// RedEyeControl
			// 
			this.Controls.Add(this.hintLabel);
			this.Controls.Add(this.applyButton);
			this.Name = "RedEyeControl";
			this.Size = new System.Drawing.Size(136, 92);
			this.ResumeLayout(false);
		}
	}
}
