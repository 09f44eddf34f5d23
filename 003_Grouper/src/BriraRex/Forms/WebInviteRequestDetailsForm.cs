/*
 * Fills a request dialog from one WebInviteRequestInfo and turns the user's choice into a
 * DialogResult plus two read-only properties. The constructor builds the text and, through the
 * shared connection manager, checks whether the current user created the group. The caller reads
 * MoreInfoRequested and MoreInfo only after getting Yes back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network;

namespace BriraRex.Forms
{
	/// <summary>
	/// A request, made on the web site by someone outside Grouper, to be invited to one of the
	/// user's groups. Invite closes with Yes; Ask for more info closes with Yes too, with
	/// MoreInfoRequested set and the question in MoreInfo; Decline (Abstain for a member who is
	/// not the creator) closes with No.
	/// </summary>
	public class WebInviteRequestDetailsForm : GDialog
	{
		private InvitesManager _im;
		private WebInviteRequestInfo _info;
		/// <summary>
		/// Stays false until OnMoreInfo accepts a question, and OnInvite clears it again, so a Yes
		/// from Invite never reports a question.
		/// </summary>
		private bool _fMoreInfo = false;

		private Label requestText;
		private Label messageLabel;
		private TextBox senderMessage;
		private Label questionLabel;
		private TextBox moreInfoText;
		private Button inviteButton;
		private Button moreInfoButton;
		private Button declineButton;

		public WebInviteRequestDetailsForm(InvitesManager im, WebInviteRequestInfo info)
		{
			_im = im;
			_info = info;
			InitializeComponent();

			// A name "N" with email "e" shows as "N (e)"; a null or empty name shows the email
			// alone.
			string strWho = info.InviteeName != null && info.InviteeName.Length > 0
				? info.InviteeName + " (" + info.InviteeEmail + ")" : info.InviteeEmail;
			requestText.Text = strWho + " asks to be invited to your group, \"" + info.GroupName + "\".\r\n"
				+ "Click Invite to send the invitation, or ask for more information first.";
			senderMessage.Text = info.Message != null && info.Message.Length > 0 ? info.Message : "[ No Message ]";

			// If the group is not found (null), the button keeps "&Decline"; only a known group
			// that the current user did not create gets "&Abstain".
			Group group = App.AppInstance.ConnManager.GetGroup(info.idGroup);
			if (group != null && !App.AppInstance.CurrentUser.IsCreatorOf(group))
				declineButton.Text = "&Abstain";
		}

		/// <summary>
		/// True when the user asked the requester for more information instead of inviting.
		/// </summary>
		public bool MoreInfoRequested
		{
			get { return _fMoreInfo; }
		}

		/// <summary>
		/// The question sent back to the requester.
		/// </summary>
		public string MoreInfo
		{
			// Reads the text box live rather than a stored copy, so it holds whatever was typed
			// even when the user pressed Invite.
			get { return moreInfoText.Text; }
		}

		private void InitializeComponent()
		{
			this.requestText = new Label();
			this.messageLabel = new Label();
			this.senderMessage = new TextBox();
			this.questionLabel = new Label();
			this.moreInfoText = new TextBox();
			this.inviteButton = new Button();
			this.moreInfoButton = new Button();
			this.declineButton = new Button();
			this.SuspendLayout();

			this.requestText.Location = new Point(12, 40);
			this.requestText.Size = new Size(396, 44);

			this.messageLabel.Location = new Point(12, 90);
			this.messageLabel.Size = new Size(396, 16);
			this.messageLabel.Text = "Message:";

			this.senderMessage.Location = new Point(12, 108);
			this.senderMessage.Size = new Size(396, 60);
			this.senderMessage.Multiline = true;
			this.senderMessage.ReadOnly = true;

			this.questionLabel.Location = new Point(12, 176);
			this.questionLabel.Size = new Size(396, 16);
			this.questionLabel.Text = "Your question (for more information):";

			this.moreInfoText.Location = new Point(12, 194);
			this.moreInfoText.Size = new Size(396, 48);
			this.moreInfoText.Multiline = true;

			this.inviteButton.Location = new Point(12, 252);
			this.inviteButton.Size = new Size(120, 26);
			this.inviteButton.Text = "&Invite";
			this.inviteButton.Click += new EventHandler(OnInvite);

			this.moreInfoButton.Location = new Point(150, 252);
			this.moreInfoButton.Size = new Size(120, 26);
			this.moreInfoButton.Text = "Ask for &more info";
			this.moreInfoButton.Click += new EventHandler(OnMoreInfo);

			this.declineButton.Location = new Point(288, 252);
			this.declineButton.Size = new Size(120, 26);
			this.declineButton.Text = "&Decline";
			this.declineButton.Click += new EventHandler(OnDecline);

			this.ClientSize = new Size(420, 290);
			this.Controls.Add(this.requestText);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.senderMessage);
			this.Controls.Add(this.questionLabel);
			this.Controls.Add(this.moreInfoText);
			this.Controls.Add(this.inviteButton);
			this.Controls.Add(this.moreInfoButton);
			this.Controls.Add(this.declineButton);
			this.Text = "Invitation Request";
			this.ResumeLayout(false);
		}

		private void OnInvite(object sender, EventArgs e)
		{
			_fMoreInfo = false;
			this.DialogResult = DialogResult.Yes;
		}

		private void OnMoreInfo(object sender, EventArgs e)
		{
			// A question of only spaces counts as empty: a warning shows, focus returns to the
			// box, and no DialogResult is set.
			if (moreInfoText.Text.Trim().Length == 0)
			{
				EWM.ShowWarning("Please type the question you want to ask.", "Invitation Request");
				moreInfoText.Focus();
				return;
			}
			_fMoreInfo = true;
			this.DialogResult = DialogResult.Yes;
		}

		private void OnDecline(object sender, EventArgs e)
		{
			// Decline and Abstain share this handler, so the result alone does not tell the caller
			// which label was shown.
			this.DialogResult = DialogResult.No;
		}
	}
}
