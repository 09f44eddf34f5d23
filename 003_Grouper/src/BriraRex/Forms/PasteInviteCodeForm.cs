/*
 * Collects an invite code and, when the dialog is closed with OK, submits it to the application's
 * server message manager. The Paste button reads text from the clipboard, parses it as a GUID and
 * writes it into the text box as 32 hex digits without hyphens. Text typed by hand goes into the
 * same box without that check. On an OK close, a null result from the manager keeps the dialog
 * open.
 */
namespace BriraRex.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using BriraRex.Forms;


	/// <summary>
	/// Dialog for pasting an invite code.
	/// </summary>
	public class PasteInviteCodeForm : Grouper.CustomControls.GButtonDialog
	{
		#region Designer Stuff

		private Grouper.CustomControls.GrouperBox grouperBox1;
		private System.Windows.Forms.TextBox txtBoxCode;
		private System.Windows.Forms.Label label3;
		private Grouper.CustomControls.BitmapButton pasteButton;
		private Grouper.CustomControls.BitmapPanel iconPanel;
		private Grouper.CustomControls.TextRegion tr4;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Constructor and Destructor

		/// <summary>
		/// Constructor - Loads and initialized Components.
		/// </summary>
		public PasteInviteCodeForm()
		{
			InitializeComponent();
			this.EnableOK("&Get Invite");
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.txtBoxCode = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pasteButton = new Grouper.CustomControls.BitmapButton();
			this.iconPanel = new Grouper.CustomControls.BitmapPanel();
			this.tr4 = new Grouper.CustomControls.TextRegion();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.txtBoxCode);
			this.grouperBox1.Controls.Add(this.label3);
			this.grouperBox1.Controls.Add(this.pasteButton);
			this.grouperBox1.Controls.Add(this.iconPanel);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(12, 63);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(424, 95);
			this.grouperBox1.TabIndex = 269;
			this.grouperBox1.Text = "Invite Verification";
			// 
			// txtBoxCode
			// 
			this.txtBoxCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBoxCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtBoxCode.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.txtBoxCode.ForeColor = System.Drawing.Color.Black;
			this.txtBoxCode.Location = new System.Drawing.Point(41, 53);
			this.txtBoxCode.MaxLength = 100;
			this.txtBoxCode.Name = "txtBoxCode";
			this.txtBoxCode.Size = new System.Drawing.Size(295, 21);
			this.txtBoxCode.TabIndex = 0;
			this.txtBoxCode.Text = "";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.label3.Location = new System.Drawing.Point(16, 34);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(67, 17);
			this.label3.TabIndex = 6;
			this.label3.Text = "Invite Code";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pasteButton
			// 
			this.pasteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pasteButton.BackColor = System.Drawing.Color.Transparent;
			this.pasteButton.CapInset = ((System.Byte)(2));
			this.pasteButton.Font = new System.Drawing.Font("Arial", 13.33F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.pasteButton.ForceDown = false;
			this.pasteButton.Location = new System.Drawing.Point(344, 53);
			this.pasteButton.Name = "pasteButton";
			this.pasteButton.Size = new System.Drawing.Size(67, 21);
			this.pasteButton.TabIndex = 250;
			this.pasteButton.Text = "&Paste";
			this.pasteButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.pasteButton.TooltipText = "Paste an email verification code copied from an email message";
			this.pasteButton.Click += new System.EventHandler(this.pasteButton_Click);
			// 
			// iconPanel
			// 
			this.iconPanel.BackColor = System.Drawing.Color.Transparent;
			this.iconPanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.iconPanel.Location = new System.Drawing.Point(18, 55);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.PictureID = "Key1.png";
			this.iconPanel.RedrawOnFocusChange = false;
			this.iconPanel.Size = new System.Drawing.Size(18, 18);
			this.iconPanel.TabIndex = 264;
			this.iconPanel.Text = "bitmapPanel1";
			// 
			// tr4
			// 
			this.tr4.BackColor = System.Drawing.Color.Transparent;
			this.tr4.Dock = System.Windows.Forms.DockStyle.Top;
			this.tr4.Enabled = false;
			this.tr4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.tr4.HAlign = System.Drawing.StringAlignment.Near;
			this.tr4.HoverFont = null;
			this.tr4.ImageBorder = 2;
			this.tr4.ImageSize = new System.Drawing.Size(0, 0);
			this.tr4.Location = new System.Drawing.Point(12, 12);
			this.tr4.Name = "tr4";
			this.tr4.Size = new System.Drawing.Size(424, 51);
			this.tr4.StringTrimming = System.Drawing.StringTrimming.None;
			this.tr4.TabIndex = 268;
			this.tr4.Text = "Please copy the invite code from the invitation email you have received, paste it" +
				" in the \'Invite Code\' text box below and click on \'Get Invite\'.";
			this.tr4.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.tr4.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// PasteInviteCodeForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 206);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.tr4);
			this.Name = "PasteInviteCodeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "You're Invited!";
			this.Controls.SetChildIndex(this.tr4, 0);
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void pasteButton_Click(object sender, System.EventArgs e)
		{
			IDataObject iData = null;
			try
			{
				// Clipboard access can throw, for example when another process holds the
				// clipboard, so any failure is treated as having nothing to paste.
				iData = Clipboard.GetDataObject();
			}
			catch
			{
				iData = null;
			}

			bool pasted = false;
			if((iData != null) && iData.GetDataPresent(DataFormats.Text))
			{
				try
				{
					// The Guid constructor accepts hyphenated, braced or bare forms, and "N"
					// normalizes them: "{0f8fad5b-d9cb-469f-a165-70867728950e}" becomes
					// "0f8fad5bd9cb469fa16570867728950e". Text that is not a GUID throws, and the
					// catch leaves pasted false.
					Guid inviteID = new Guid((string) iData.GetData(DataFormats.Text));
					this.txtBoxCode.Text = inviteID.ToString("N");
					pasted = true;
				}
				catch
				{
					pasted = false;
				}
			}

			if (!pasted)
			{
				Grouper.CustomControls.EWM.MessageBox("Please copy a valid Invite Code and try again", "Invalid Invite Code", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}	

		}
		#endregion

		protected override void OnClosing(CancelEventArgs e)
		{
			// The base handlers run first, and a close they have already cancelled is not
			// submitted.
			base.OnClosing(e);

			if( e.Cancel )
				return;

			if (this.DialogResult == DialogResult.OK)
			{
				// The box text is sent as is, so hand-typed codes reach the manager without the
				// GUID check that Paste applies.
				BriraRex.Core.ServerMsg serverMsg = BriraRex.Core.App.AppInstance.ServerMsgsManager.AddServerMsg("t=" + this.txtBoxCode.Text, Guid.Empty);

				if (serverMsg == null)
				{
					Grouper.CustomControls.EWM.MessageBox(
						"The code you have pasted is invalid. Please try pasting the code again or use a different one.",
						"Invalid Pasted Code",
						MessageBoxButtons.OK, 
						MessageBoxIcon.Information);
					// Cancelling the close keeps the dialog open so the user can paste another
					// code.
					e.Cancel = true;
				}
			}
		}
	}
}
