/*
 * Error dialog shown when the program cannot reach the network, offering Retry, Cancel and a link
 * to a help dialog.
 */
using System;
using System.Timers;
using System.Drawing;
using System.Windows.Forms;

using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Sharing;
using Grouper.Network;

namespace BriraRex.Forms
{
	public class ConnectionForm : GButtonDialog
	{
		private System.Windows.Forms.Label label2;
		private BitmapPanel iconPanel;
		private GrouperBox grouperBox1;

		private LinkLabel advancedLabel;

		public ConnectionForm() 
		{
			App.FixFPU();

			InitializeComponent();

			Icon = App.AppInstance.Icon;

			// Retry is the accept button, so Enter chooses it.
			AcceptButton = EnableButton(Buttons.Middle, "&Retry", DialogResult.Retry);
		}


		

		private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.iconPanel = new Grouper.CustomControls.BitmapPanel();
			this.advancedLabel = new System.Windows.Forms.LinkLabel();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.label2.Location = new System.Drawing.Point(76, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(308, 175);
			this.label2.TabIndex = 259;
			this.label2.Text = "Please make sure your computer is connected to the Internet and that your firewal" +
				"l is not silently blocking Grouper from accessing the Internet before continuing." +
				"\r\n\r\nClick \'Retry\' to try again, or \'Cancel\' to close Grouper.";
			// 
			// iconPanel
			// 
			this.iconPanel.BackColor = System.Drawing.Color.Transparent;
			this.iconPanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.iconPanel.Location = new System.Drawing.Point(22, 32);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.PictureID = "UbtnNotConnected.png";
			this.iconPanel.RedrawOnFocusChange = false;
			this.iconPanel.Size = new System.Drawing.Size(40, 40);
			this.iconPanel.TabIndex = 261;
			this.iconPanel.Text = "";
			// 
			// advancedLabel
			// 
			this.advancedLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.advancedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.advancedLabel.AutoSize = true;
			this.advancedLabel.BackColor = System.Drawing.Color.Transparent;
			this.advancedLabel.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.advancedLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.advancedLabel.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.advancedLabel.Location = new System.Drawing.Point(16, 251);
			this.advancedLabel.Name = "advancedLabel";
			this.advancedLabel.Size = new System.Drawing.Size(148, 17);
			this.advancedLabel.TabIndex = 286;
			this.advancedLabel.TabStop = true;
			this.advancedLabel.Text = "Help me fix this problem";
			this.advancedLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.advancedLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.advancedLabel_LinkClicked);
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.iconPanel);
			this.grouperBox1.Controls.Add(this.label2);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(397, 222);
			this.grouperBox1.TabIndex = 1005;
			this.grouperBox1.Text = "Grouper Could Not Connect to the Internet";
			// 
			// ConnectionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(421, 282);
			this.Controls.Add(this.advancedLabel);
			this.Controls.Add(this.grouperBox1);
			this.Name = "ConnectionForm";
			this.Text = "Internet Connection Failure";
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.Controls.SetChildIndex(this.advancedLabel, 0);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void advancedLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Shows the help dialog and disposes it once it closes.
			using(ConnectionHelp frm = new ConnectionHelp())
			{
				UIUtility.Singleton.ShowDialogSmart(frm);
			}
		}
	}
}
