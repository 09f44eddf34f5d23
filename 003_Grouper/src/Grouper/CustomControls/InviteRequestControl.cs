/*
 * A card for a single invite request, where another member asks the user to invite someone into a
 * group. The two-argument constructor stores the invites manager and the request, fills in the
 * text and the group image, and may relabel the decline button. Each button and link passes the
 * stored request to the manager, along with the chosen response or a request for details.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.Web.Services.Protocols;

using Grouper.GroovieLib;
using BriraRex.Core;



namespace Grouper.CustomControls
{
	public class InviteRequestControl : UIBaseControl
	{
		protected TextRegion _txtDetails;
		protected BitmapButton declineButton;
		protected BitmapButton acceptButton;

		/// <summary>
		/// Set only by the two-argument constructor.
		/// </summary>
		protected BriraRex.Core.InviteRequestInfo _requestInfo;

		private GrouperBox	gb;
		private BitmapPanel profilePanel;
		protected GroupImageSelector groupImageSelector;
		private TextRegion moreLink;
		#region Public Properties
		public BriraRex.Core.InviteRequestInfo RequestInfo
		{
			get
			{
				return _requestInfo;
			}
		}
		#endregion // Public Properties

		protected System.ComponentModel.Container components = null;

		protected BriraRex.Core.InvitesManager _invitesManager;

		public InviteRequestControl()
		{
			// UserPaint is turned on before the child controls are built.
			SetStyle(ControlStyles.UserPaint, true);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Chaining to this() builds the child controls first, because the lines below write to
		/// _txtDetails, groupImageSelector and declineButton.
		/// </summary>
		public InviteRequestControl(BriraRex.Core.InvitesManager im, BriraRex.Core.InviteRequestInfo info) : this()
		{
			_invitesManager = im;
			_requestInfo = info;
			
			
			_txtDetails.Text = string.Format ("{0} is requesting you to invite {1} to the group, {2}.",
				info.SenderDispName, info.InviteeEmail, info.GroupName);

			groupImageSelector.ConfigureFor (App.AppInstance.ConnManager.GetGroup(info.idGroup));
			// Users who are not the group's creator see "Abstain" instead of "Decline".
			if (!App.AppInstance.CurrentUser.IsCreatorOf (App.AppInstance.ConnManager.GetGroup(info.idGroup))) {
				this.declineButton.Text = "Abstain";
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._txtDetails = new TextRegion();
			this.declineButton = new BitmapButton();
			this.acceptButton = new BitmapButton();
			this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
			this.gb = new GrouperBox();
			this.moreLink = new TextRegion();
			this.profilePanel = new BitmapPanel();
			this.gb.SuspendLayout();
			this.profilePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _txtDetails
			// 
			this._txtDetails.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this._txtDetails.BackColor = System.Drawing.Color.Transparent;
			this._txtDetails.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._txtDetails.ForeColor = System.Drawing.SystemColors.ControlText;
			this._txtDetails.HAlign = System.Drawing.StringAlignment.Near;
			this._txtDetails.HoverFont = null;
			this._txtDetails.ImageBorder = 2;
			this._txtDetails.ImageSize = new System.Drawing.Size(0, 0);
			this._txtDetails.Location = new System.Drawing.Point(70, 14);
			this._txtDetails.Name = "_txtDetails";
			this._txtDetails.Size = new System.Drawing.Size(284, 99);
			this._txtDetails.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this._txtDetails.TabIndex = 1;
			this._txtDetails.Text = "";
			this._txtDetails.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this._txtDetails.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this._txtDetails.TextColorHover = System.Drawing.Color.Red;
			this._txtDetails.VAlign = System.Drawing.StringAlignment.Near;
			this._txtDetails.UserClicked += new EventHandler (_txtDetails_Click);
			// 
			// declineButton
			// 
			this.declineButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.declineButton.BackColor = System.Drawing.Color.Transparent;
			this.declineButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.declineButton.Location = new System.Drawing.Point(278, 122);
			this.declineButton.Name = "declineButton";
			this.declineButton.Size = new System.Drawing.Size(78, 28);
			this.declineButton.TabIndex = 4;
			this.declineButton.Text = "&Decline";
			this.declineButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.declineButton.UserClicked += new EventHandler (_txtReject_Click);
			// 
			// acceptButton
			// 
			this.acceptButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.acceptButton.BackColor = System.Drawing.Color.Transparent;
			this.acceptButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.acceptButton.Location = new System.Drawing.Point(198, 122);
			this.acceptButton.Name = "acceptButton";
			this.acceptButton.Size = new System.Drawing.Size(78, 28);
			this.acceptButton.TabIndex = 3;
			this.acceptButton.Text = "&Invite";
			this.acceptButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.acceptButton.UserClicked += new EventHandler (_txtAccept_Click);
			// 
			// groupImageSelector
			// 
			this.groupImageSelector.AllowBrowse = false;
			this.groupImageSelector.AllowSelection = false;
			this.groupImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
			this.groupImageSelector.Location = new System.Drawing.Point(6, 6);
			this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
			this.groupImageSelector.Name = "groupImageSelector";
			this.groupImageSelector.SelectedIndex = -1;
			this.groupImageSelector.Size = new System.Drawing.Size(50, 50);
			this.groupImageSelector.TabIndex = 12;
			this.groupImageSelector.Text = "";
			// 
			// gb
			// 
			this.gb.Controls.Add(this.moreLink);
			this.gb.Controls.Add(this.profilePanel);
			this.gb.Controls.Add(this._txtDetails);
			this.gb.Controls.Add(this.acceptButton);
			this.gb.Controls.Add(this.declineButton);
			this.gb.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gb.Location = new System.Drawing.Point(0, 0);
			this.gb.Name = "gb";
			this.gb.Size = new System.Drawing.Size(363, 155);
			this.gb.TabIndex = 0;
			this.gb.Text = "";
			// 
			// moreLink
			// 
			this.moreLink.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.moreLink.BackColor = System.Drawing.Color.Transparent;
			this.moreLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.moreLink.ForeColor = System.Drawing.SystemColors.ControlText;
			this.moreLink.HAlign = System.Drawing.StringAlignment.Near;
			this.moreLink.HoverFont = null;
			this.moreLink.ImageBorder = 2;
			this.moreLink.ImageSize = new System.Drawing.Size(0, 0);
			this.moreLink.Location = new System.Drawing.Point(6, 133);
			this.moreLink.Name = "moreLink";
			this.moreLink.Size = new System.Drawing.Size(118, 17);
			this.moreLink.StringTrimming = System.Drawing.StringTrimming.EllipsisWord;
			this.moreLink.TabIndex = 2;
			this.moreLink.Text = "&More Information ...";
			this.moreLink.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.moreLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.moreLink.TextColorHover = System.Drawing.Color.Red;
			this.moreLink.VAlign = System.Drawing.StringAlignment.Near;
			this.moreLink.Click += new EventHandler (_txtDetails_Click);
			// 
			// profilePanel
			// 
			this.profilePanel.BackColor = System.Drawing.Color.Transparent;
			this.profilePanel.Controls.Add(this.groupImageSelector);
			this.profilePanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.profilePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.profilePanel.Location = new System.Drawing.Point(3, 9);
			this.profilePanel.Name = "profilePanel";
			this.profilePanel.PictureID = "UserProfileWindow.png";
			this.profilePanel.RedrawOnFocusChange = false;
			this.profilePanel.Size = new System.Drawing.Size(62, 62);
			this.profilePanel.TabIndex = 13;
			this.profilePanel.TabStop = false;
			this.profilePanel.Text = "";
			// 
			// InviteRequestControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.gb);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "InviteRequestControl";
			this.Size = new System.Drawing.Size(363, 155);
			this.gb.ResumeLayout(false);
			this.profilePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion // Component Designer generated code

		// Event Handlers
		private void _txtReject_Click(object sender, EventArgs e)
		{
			// The response is chosen by the button's label, so this string must match the one the
			// constructor sets.
			if (declineButton.Text != "Abstain")
				_invitesManager.RequestRespond(_requestInfo, Grouper.Network.UsersService.RequestResponse.Reject);
			else
                _invitesManager.RequestRespond(_requestInfo, Grouper.Network.UsersService.RequestResponse.AbstainGroupCreate);
		}

		private void _txtAccept_Click(object sender, EventArgs e)
		{
			_invitesManager.RequestRespond(_requestInfo, Grouper.Network.UsersService.RequestResponse.Accept);
		}
		/// <summary>
		/// This handler serves both the details text and the More Information link.
		/// </summary>
		private void _txtDetails_Click (object sender, EventArgs e) {
			_invitesManager.ShowRequestDetails (_requestInfo);
		}
		private void _userImage_Click(object sender, EventArgs e)
		{
			_invitesManager.ShowRequestDetails (_requestInfo);
		}
	}
}
