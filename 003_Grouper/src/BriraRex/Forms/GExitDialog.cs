/*
 * Asks the user to confirm exiting, with a sign-off link as the other choice. The dialog's result
 * tells the two apart: the OK button is relabeled Exit, and the link returns Retry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IWshRuntimeLibrary;

using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms {
    /// <summary>Exit dialog box</summary>
    public class GExitDialog : GButtonDialog {        
        /// <summary>groupBox container</summary>
        GrouperBox grouperBox1;
		/// <summary>Exit dialog label</summary>
		Label label1;
        /// <summary>exiting image</summary>
        BitmapPanel bitmapPanel1;
        private System.Windows.Forms.LinkLabel _signOffLabel;

        /// <summary>
        /// Constructor
        /// </summary>
        public GExitDialog() {
            App.FixFPU();
            InitializeComponent();
            Resizable = false;
            // The ampersand makes Alt+X the button's access key.
            EnableOK("E&xit");
        }
        private void InitializeComponent() 
		{
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.label1 = new System.Windows.Forms.Label();
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this._signOffLabel = new System.Windows.Forms.LinkLabel();
            this.grouperBox1.SuspendLayout();
            this.SuspendLayout();
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add(this.label1);
            this.grouperBox1.Controls.Add(this.bitmapPanel1);
            this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.grouperBox1.Location = new System.Drawing.Point(12, 12);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(448, 188);
            this.grouperBox1.TabIndex = 1004;
            this.grouperBox1.TabStop = false;
            this.grouperBox1.Text = "Are you sure you want to exit Grouper ?";
            this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label1.Location = new System.Drawing.Point(128, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(304, 141);
            this.label1.TabIndex = 2;
            this.label1.Text = "If you exit Grouper  then your group members will not be able to access your shared files.\n\nInstead, click the \"Sign Off From Grouper\" link below giving your friends access to your shared files.\n\nTo continue exiting, click the \"Exit\" button below.";
            this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel1.Enabled = false;
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel1.Location = new System.Drawing.Point(14, 31);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.PictureID = "GroupIntrinsic_07.png";
            this.bitmapPanel1.RedrawOnFocusChange = false;
            this.bitmapPanel1.Size = new System.Drawing.Size(100, 100);
            this.bitmapPanel1.TabIndex = 2;
            this.bitmapPanel1.Text = "";
            this._signOffLabel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._signOffLabel.AutoSize = true;
            this._signOffLabel.BackColor = System.Drawing.Color.Transparent;
            this._signOffLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this._signOffLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this._signOffLabel.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(2)), ((System.Byte)(58)), ((System.Byte)(217)));
            this._signOffLabel.Location = new System.Drawing.Point(22, 213);
            this._signOffLabel.Name = "_signOffLabel";
            this._signOffLabel.Size = new System.Drawing.Size(130, 17);
            this._signOffLabel.TabIndex = 1005;
            this._signOffLabel.TabStop = true;
            this._signOffLabel.Text = "Sign Off From Grouper";
            this._signOffLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._signOffLabel_LinkClicked);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(472, 248);
            this.Controls.Add(this.grouperBox1);
            this.Controls.Add(this._signOffLabel);
            this.Name = "GExitDialog";
            this.Resizable = false;
            this.Text = "Exit Grouper?";
            this.Controls.SetChildIndex(this._signOffLabel, 0);
            this.Controls.SetChildIndex(this.grouperBox1, 0);
            this.grouperBox1.ResumeLayout(false);
            this.ResumeLayout(false);
		}

        private void _signOffLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it, so the caller
            // receives Retry as the sign-off choice.
            this.DialogResult = DialogResult.Retry;
        }
	}
}
