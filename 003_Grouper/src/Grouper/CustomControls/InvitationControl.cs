using System;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// An invitation to a group on the billboard: who invites to which group, the group's
	/// picture, and Accept, Decline and More (the details dialog) answering through the
	/// invites manager.
	/// </summary>
	public class InvitationControl : UIBaseControl
	{
		private InvitesManager invitesManager;
		private InviteInfo inviteInfo;
		private TextRegion details;
		private BitmapButton acceptButton;
		private BitmapButton declineButton;
		private TextRegion moreLink;
		private GroupImageSelector groupImage;

		public InvitationControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The parameterless constructor runs first and builds the child controls, so details and
		/// groupImage already exist when they are filled here.
		/// </summary>
		public InvitationControl(InvitesManager im, InviteInfo info) : this()
		{
			invitesManager = im;
			inviteInfo = info;
			details.Text = string.Format("{0} invites you to join the group {1}.", info.SenderDispName, info.GroupName);
			// The selector is emptied so that the group's picture is its only item, and index 0
			// below selects that item.
			groupImage.ClearItems();
			groupImage.AddProfileImage(ProfileImage.Create(info.GroupImageType, info.idGroup, info.GroupProfilePath), null);
			groupImage.SelectedIndex = 0;
		}

		public InviteInfo InviteInfo
		{
			get { return inviteInfo; }
		}

		private void OnAccept(object sender, EventArgs e)
		{
			// Both fields stay null when the control is built with the parameterless constructor,
			// so the buttons and the link then do nothing.
			if (invitesManager != null && inviteInfo != null)
				invitesManager.Respond(inviteInfo, true);
		}

		private void OnDecline(object sender, EventArgs e)
		{
			if (invitesManager != null && inviteInfo != null)
				invitesManager.Respond(inviteInfo, false);
		}

		private void OnMore(object sender, EventArgs e)
		{
			if (invitesManager != null && inviteInfo != null)
				invitesManager.ShowInviteDetails(inviteInfo);
		}

		private void InitializeComponent()
		{
			this.groupImage = new GroupImageSelector();
			this.details = new TextRegion();
			this.acceptButton = new BitmapButton();
			this.declineButton = new BitmapButton();
			this.moreLink = new TextRegion();
			this.SuspendLayout();
			//
			// groupImage
			//
			this.groupImage.AllowBrowse = false;
			this.groupImage.AllowSelection = false;
			this.groupImage.BackColor = Color.Transparent;
			this.groupImage.ImageSize = new Size(50, 50);
			this.groupImage.Location = new Point(6, 6);
			this.groupImage.Size = new Size(50, 50);
			//
			// details
			//
			this.details.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.details.BackColor = Color.Transparent;
			this.details.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
			this.details.HAlign = StringAlignment.Near;
			this.details.VAlign = StringAlignment.Near;
			this.details.Location = new Point(62, 6);
			this.details.Size = new Size(200, 50);
			//
			// acceptButton
			//
			this.acceptButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.acceptButton.BackColor = Color.Transparent;
			this.acceptButton.Text = "&Accept";
			this.acceptButton.Location = new Point(110, 66);
			this.acceptButton.Size = new Size(75, 25);
			this.acceptButton.UserClicked += new EventHandler(OnAccept);
			//
			// declineButton
			//
			this.declineButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.declineButton.BackColor = Color.Transparent;
			this.declineButton.Text = "&Decline";
			this.declineButton.Location = new Point(190, 66);
			this.declineButton.Size = new Size(75, 25);
			this.declineButton.UserClicked += new EventHandler(OnDecline);
			//
			// moreLink
			//
			this.moreLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.moreLink.BackColor = Color.Transparent;
			this.moreLink.RollOver = true;
			this.moreLink.Text = "More...";
			this.moreLink.Location = new Point(6, 70);
			this.moreLink.Size = new Size(80, 18);
			this.moreLink.UserClicked += new EventHandler(OnMore);
			//
			// InvitationControl
			//
			this.Controls.Add(this.groupImage);
			this.Controls.Add(this.details);
			this.Controls.Add(this.acceptButton);
			this.Controls.Add(this.declineButton);
			this.Controls.Add(this.moreLink);
			this.Name = "InvitationControl";
			this.Size = new Size(270, 96);
			this.ResumeLayout(false);
		}
	}
}
