/*
 * Yes/Not Now dialog that asks the user to start sharing files with a new group; callers show it
 * through RunDialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace BriraRex.Forms
{
	public class ImageQuery : Grouper.CustomControls.GButtonDialog
	{
		private System.Windows.Forms.Label messageLabel;
		private Grouper.CustomControls.BitmapPanel imagePanel;
		private Grouper.CustomControls.GrouperBox grouperBox1;


		public ImageQuery () : base()
		{
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			
			// The OK button is relabelled Yes, and the right button becomes Not Now.
			EnableOK("&Yes");
			EnableButton(Buttons.Right, "&Not Now");

		}

		/// <summary>
		/// Shows the question over the top window; Yes (OK) means the user wants to share now.
		/// </summary>
		public static DialogResult RunDialog()
		{
			using (ImageQuery q = new ImageQuery())
			{
				// OK maps to Yes; Not Now, closing the window or any other result maps to No. The
				// using block disposes the form afterward.
				return Grouper.CustomControls.UIUtility.Singleton.ShowDialogSmart(q) == DialogResult.OK ? DialogResult.Yes : DialogResult.No;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.imagePanel = new Grouper.CustomControls.BitmapPanel();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			this.messageLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left           | System.Windows.Forms.AnchorStyles.Right))   ;
			this.messageLabel.BackColor = System.Drawing.Color.Transparent;
			this.messageLabel.Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (System.Byte)0);
			this.messageLabel.Location = new System.Drawing.Point(15, 21);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(350, 38);
			this.messageLabel.TabIndex = 258;
			this.messageLabel.Text = "Now would be a great time to start sharing files with your new group. Click yes " +
				"to pick files that you want to share !";
			// 
			// imagePanel
			// 
			this.imagePanel.BackColor = System.Drawing.Color.Transparent;
			this.imagePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.imagePanel.Location = new System.Drawing.Point(88, 64);
			this.imagePanel.Name = "imagePanel";
			this.imagePanel.PictureID = "DialogShareGraphic.png";
			this.imagePanel.RedrawOnFocusChange = false;
			this.imagePanel.Size = new System.Drawing.Size(205, 80);
			this.imagePanel.TabIndex = 259;
			this.imagePanel.TabStop = false;
			this.imagePanel.Text = "";
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.imagePanel);
			this.grouperBox1.Controls.Add(this.messageLabel);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, (System.Byte)0);
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(376, 148);
			this.grouperBox1.TabIndex = 1005;
			this.grouperBox1.Text = "";
			// 
			// ImageQuery
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.ClientSize = new System.Drawing.Size(400, 208);
			this.Controls.Add(this.grouperBox1);
			this.Name = "ImageQuery";
			this.Resizable = false;
			this.Text = "New Group";
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		
	}
}
