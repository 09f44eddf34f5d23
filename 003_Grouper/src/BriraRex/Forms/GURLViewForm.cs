/*
 * Shows a link in a read-only text box inside a dialog built on GButtonDialog, with OK enabled and
 * a Copy button that copies the text to the clipboard.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.ComponentModel;
using Grouper.CustomControls;
using Grouper.Network;

namespace BriraRex.Forms
{
	/// <summary>
	/// Summary description for GURLViewForm.
	/// </summary>
	public class GURLViewForm : GButtonDialog
	{
		#region Variables


		protected Grouper.Network.Group group;

		private System.Windows.Forms.TextBox gurlBox;

		private Grouper.CustomControls.BitmapButton copyButton;
		private Label label1;
		private GrouperBox grouperBox1;
		#endregion


		#region Initialization

		public GURLViewForm() : base ()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.EnableOK();
		}


		public GURLViewForm(string gurl) : this()
		{
			// Runs after the parameterless constructor has built the controls, so gurlBox already
			// exists here.
			this.gurlBox.Text = gurl;
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gurlBox = new System.Windows.Forms.TextBox();
			this.copyButton = new Grouper.CustomControls.BitmapButton();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.label1 = new System.Windows.Forms.Label();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gurlBox
			// 
			this.gurlBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.gurlBox.BackColor = System.Drawing.Color.White;
			this.gurlBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.gurlBox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.gurlBox.ForeColor = System.Drawing.Color.Black;
			this.gurlBox.Location = new System.Drawing.Point(7, 17);
			this.gurlBox.MaxLength = 256;
			this.gurlBox.Name = "gurlBox";
			this.gurlBox.ReadOnly = true;
			this.gurlBox.Size = new System.Drawing.Size(424, 21);
			this.gurlBox.TabIndex = 0;
			this.gurlBox.Text = "";
			// 
			// copyButton
			// 
			this.copyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.copyButton.BackColor = System.Drawing.Color.Transparent;
			this.copyButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.copyButton.Location = new System.Drawing.Point(439, 16);
			this.copyButton.Name = "copyButton";
			this.copyButton.Size = new System.Drawing.Size(88, 26);
			this.copyButton.TabIndex = 0;
			this.copyButton.Text = "Copy";
			this.copyButton.TextColorDisabled = System.Drawing.Color.FromArgb(105, 105, 105);
			this.copyButton.Click += new System.EventHandler(this.OnCopyClick);
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.gurlBox);
			this.grouperBox1.Controls.Add(this.copyButton);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Location = new System.Drawing.Point(12, 48);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(538, 48);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(538, 36);
			this.label1.TabIndex = 258;
			this.label1.Text = "Pasting this link in an email or on the web will allow Grouper users direct acces" +
				"s to the content.";
			// 
			// GURLViewForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(562, 144);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.label1);
			this.MaximumSize = new System.Drawing.Size(WM_GROUPER_ACTIVATE_GDIALOG, 768);
			this.MinimumSize = new System.Drawing.Size(574, 241);
			this.Name = "GURLViewForm";
			this.Text = "Grouper URL";
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion


		#region Event Handlers

		private void OnCopyClick(object sender, System.EventArgs e)
		{
			try
			{
				// Passing true keeps the data on the clipboard after the application exits;
				// exceptions from the clipboard are swallowed, so a failed copy is silent.
				Clipboard.SetDataObject(this.gurlBox.Text, true);
			}
			catch
			{
			}
		}

		#endregion
	}
}
