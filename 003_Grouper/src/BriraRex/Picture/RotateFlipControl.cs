/*
 * Stacks four buttons 28 pixels apart, in tab order rotate right, rotate left, flip horizontal,
 * flip vertical. All four fields are public and none gets a handler here, so every action comes
 * from code that hooks their Click events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Picture
{
	/// <summary>
	/// Panel of the rotate/flip tool: turn right, turn left, flip across, flip up-down. The tool
	/// (RotateFlipTool) hooks the buttons' Click events.
	/// </summary>
	public class RotateFlipControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.Button rightButton;
		public System.Windows.Forms.Button leftButton;
		public System.Windows.Forms.Button flipXButton;
		public System.Windows.Forms.Button flipYButton;
		private System.ComponentModel.Container components = null;

		public RotateFlipControl()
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
			this.rightButton = new System.Windows.Forms.Button();
			this.leftButton = new System.Windows.Forms.Button();
			this.flipXButton = new System.Windows.Forms.Button();
			this.flipYButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// rightButton
			// 
			this.rightButton.Location = new System.Drawing.Point(8, 8);
			this.rightButton.Name = "rightButton";
			this.rightButton.Size = new System.Drawing.Size(120, 23);
			this.rightButton.TabIndex = 0;
			this.rightButton.Text = "Rotate Right";
			// 
			// leftButton
			// 
			this.leftButton.Location = new System.Drawing.Point(8, 36);
			this.leftButton.Name = "leftButton";
			this.leftButton.Size = new System.Drawing.Size(120, 23);
			this.leftButton.TabIndex = 1;
			this.leftButton.Text = "Rotate Left";
			// 
			// flipXButton
			// 
			this.flipXButton.Location = new System.Drawing.Point(8, 64);
			this.flipXButton.Name = "flipXButton";
			this.flipXButton.Size = new System.Drawing.Size(120, 23);
			this.flipXButton.TabIndex = 2;
			this.flipXButton.Text = "Flip Horizontal";
			// 
			// flipYButton
			// 
			this.flipYButton.Location = new System.Drawing.Point(8, 92);
			this.flipYButton.Name = "flipYButton";
			this.flipYButton.Size = new System.Drawing.Size(120, 23);
			this.flipYButton.TabIndex = 3;
			this.flipYButton.Text = "Flip Vertical";
			// 
			// RotateFlipControl
			// 
			this.Controls.Add(this.rightButton);
			this.Controls.Add(this.leftButton);
			this.Controls.Add(this.flipXButton);
			this.Controls.Add(this.flipYButton);
			this.Name = "RotateFlipControl";
			this.Size = new System.Drawing.Size(136, 124);
			this.ResumeLayout(false);
		}
	}
}
