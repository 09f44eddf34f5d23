/*
 * Dialog that shows a ready-made HTML snippet linking to a group's public page with its picture,
 * and copies the snippet to the clipboard on request. The group constructor builds the snippet
 * after the default constructor has set up the controls and the OK button.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace BriraRex.Forms
{
	public class GroupListingHtmlForm : Grouper.CustomControls.GButtonDialog
	{
		private Grouper.CustomControls.GroupImageSelector groupImageSelector;
		private Grouper.CustomControls.GrouperBox senderBox;
		private Grouper.CustomControls.BitmapPanel bitmapPanel1;
		private System.Windows.Forms.Label lblQuestion;
		private Grouper.CustomControls.BitmapButton btnCopy;
		private System.Windows.Forms.TextBox tboxHtml;
		public GroupListingHtmlForm()
		{
			InitializeComponent();
			if(DesignMode)
			{
				return;
			}
			EnableOK();
		}
		public GroupListingHtmlForm(Grouper.Network.Group group) : this()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The site URL and the group paths are joined by plain concatenation, so any slash
			// between them must come from one of the parts.
			sb.Append("<a href=\"");
			sb.Append(BriraRex.Core.App.AppInstance.PublicSiteURL);
			sb.Append(group.PublicUrl);
			sb.Append("\" target=\"_blank\"><img border=0 width=100 height=100 src=\"");
			sb.Append(BriraRex.Core.App.AppInstance.PublicSiteURL);
			sb.Append(group.ImageUrl);
			sb.Append("\"><br>Request to get invited to my Grouper group</a>");
			this.tboxHtml.Text = sb.ToString();
		}
		#region Web Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
			this.senderBox = new Grouper.CustomControls.GrouperBox();
			this.btnCopy = new Grouper.CustomControls.BitmapButton();
			this.tboxHtml = new System.Windows.Forms.TextBox();
			this.lblQuestion = new System.Windows.Forms.Label();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.senderBox.SuspendLayout();
			this.SuspendLayout();
			this.groupImageSelector.AllowBrowse = false;
			this.groupImageSelector.AllowSelection = false;
			this.groupImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
			this.groupImageSelector.Location = new System.Drawing.Point(11, 24);
			this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
			this.groupImageSelector.Name = "groupImageSelector";
			this.groupImageSelector.SelectedIndex = -1;
			this.groupImageSelector.Size = new System.Drawing.Size(100, 100);
			this.groupImageSelector.TabIndex = 10;
			this.groupImageSelector.Text = "";
			this.senderBox.BackColor = System.Drawing.Color.Transparent;
			this.senderBox.Controls.Add(this.btnCopy);
			this.senderBox.Controls.Add(this.tboxHtml);
			this.senderBox.Controls.Add(this.lblQuestion);
			this.senderBox.Controls.Add(this.bitmapPanel1);
			this.senderBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.senderBox.ForeColor = System.Drawing.Color.Black;
			this.senderBox.Location = new System.Drawing.Point(18, 7);
			this.senderBox.Name = "senderBox";
			this.senderBox.Size = new System.Drawing.Size(521, 200);
			this.senderBox.TabIndex = 258;
			this.senderBox.Text = "Open Invite Html";
			this.btnCopy.BackColor = System.Drawing.Color.Transparent;
			this.btnCopy.CapInset = 2;
			this.btnCopy.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.btnCopy.ForceDown = false;
			this.btnCopy.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.btnCopy.Location = new System.Drawing.Point(426, 163);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(81, 25);
			this.btnCopy.TabIndex = 20;
			this.btnCopy.Text = "C&opy";
			this.btnCopy.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.btnCopy.UserClicked += new System.EventHandler(this.btnCopy_UserClicked);
			this.tboxHtml.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.tboxHtml.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tboxHtml.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.tboxHtml.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.tboxHtml.Location = new System.Drawing.Point(126, 71);
			this.tboxHtml.Multiline = true;
			this.tboxHtml.Name = "tboxHtml";
			this.tboxHtml.ReadOnly = true;
			this.tboxHtml.Size = new System.Drawing.Size(381, 84);
			this.tboxHtml.TabIndex = 19;
			this.tboxHtml.Text = "";
			this.lblQuestion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblQuestion.BackColor = System.Drawing.Color.Transparent;
			this.lblQuestion.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblQuestion.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.lblQuestion.Location = new System.Drawing.Point(126, 25);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Size = new System.Drawing.Size(384, 45);
			this.lblQuestion.TabIndex = 18;
			this.lblQuestion.Text = "Add this html code to your weblog or website to allow people to ask to get invite" +
				"d to your group over the web.";
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.ForeColor = System.Drawing.Color.Black;
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.TopLeft;
			this.bitmapPanel1.Location = new System.Drawing.Point(13, 27);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "DialogBtnWebInviteRequest.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(100, 100);
			this.bitmapPanel1.TabIndex = 16;
			this.bitmapPanel1.Text = "";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(560, 254);
			this.Controls.Add(this.senderBox);
			this.Name = "GroupListingHtmlForm";
			this.Resizable = false;
			this.Text = "Grouper Invitation Code";
			this.Controls.SetChildIndex(this.senderBox, 0);
			this.senderBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnCopy_UserClicked(object sender, System.EventArgs e)
		{
			try
			{
				// Clipboard failures are ignored. The read-only text box still lets the user
				// select the text and copy it by hand.
				Clipboard.SetDataObject(this.tboxHtml.Text);
			}
			catch(Exception)
			{
			}
		}
	}
}
