/*
 * Shows one pending invite request in a fixed-size dialog: who sent it, whom they want invited,
 * their message, and the target group's name, description and picture, looked up through the
 * application's connection manager. Invite returns DialogResult.Yes (also on Enter), and Decline
 * returns No (also on Escape), so the caller reads the user's choice from the dialog result.
 */
namespace BriraRex.Forms
{
	#region BEGIN: Using

	using System;

	using Grouper.Network;
	using BriraRex.Core;
	using Grouper.CustomControls;

	#endregion END: Using


	/**
	 * BEGIN: InviteRequestDetailsForm
	 * 
	 * @package	BriraRex.Forms
	 */
	public class InviteRequestDetailsForm : GDialog
	{
		#region BEGIN: Constructor/Destructor

		/**
		 * InviteRequestDetailsForm
		 */

		public InviteRequestDetailsForm()
		{
			InitializeComponent();

			// Skips runtime setup while the form is hosted in the Forms designer.
			if (DesignMode)
				return;

			Resizable = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor so every control exists before it is filled
		/// below.
		/// </summary>
		public InviteRequestDetailsForm(InvitesManager im, InviteRequestInfo info) :
			this()
		{
			_im = im;
			_info = info;

			Group group = App.AppInstance.ConnManager.GetGroup(info.idGroup);

			// The group may be unknown locally; its name, description and picture then stay blank.
			if (group != null)
			{
				groupName.Text = group.Name;
				groupDescription.Text = group.Description;

				groupImageSelector.ConfigureFor(group);

				// Only the group's creator sees "Decline"; the button still returns
				// DialogResult.No under either label.
				if (!App.AppInstance.CurrentUser.IsCreatorOf(group))
					declineButton.Text = "&Abstain";
			}

			// A null or empty message shows the bracketed placeholder instead.
			if (info.Message != null && info.Message.Length > 0)
			{
				senderMessage.Text = info.Message;
			}
			else
			{
				senderMessage.Text = "[ No Message ]";
			}

			string text;

			// Uses the group name carried in the request, so this text is complete even when the
			// group lookup above failed.
			text = info.SenderDispName + " is requesting that you invite " + info.InviteeEmail +
				" to your group, \"" + info.GroupName + '\"';
			text += "\r\nClick Invite to approve this request.";
			senderInfo.Text = text;

			User sender = App.AppInstance.ConnManager.GetUser(info.SenderId);

			// An unknown sender leaves the picture unconfigured.
			if (sender != null)
			{
				userImageSelector.ConfigureFor(sender);
			}
		}

		#endregion END: Constructor/Destructor

		#region BEGIN: IDisposable Methods

		/**
		 * Dispose method.
		 * <P>
		 * Throw out the trash.
		 *
		 * @param	disposing
		 */

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#endregion END: IDisposable Methods

		#region BEGIN: Windows Form Designer generated code
		/**
		 * This method is required for Windows Forms designer support.
		 * <P>
		 * Do not change the method contents inside the source code editor.
		 * The Forms designer might need to use it.
		 */

		private void InitializeComponent()
		{
			this.groupInfoBox = new GrouperBox();
			this.groupName = new TextRegion();
			this.grouperBox2 = new GrouperBox();
			this.groupDescription = new TextRegion();
			this.bitmapPanel1 = new BitmapPanel();
			this.groupImageSelector = new GroupImageSelector();
			this.senderBox = new GrouperBox();
			this.userProfilePanel = new BitmapPanel();
			this.userImageSelector = new UserImageSelector();
			this.senderInfo = new TextRegion();
			this.grouperBox1 = new GrouperBox();
			this.senderMessage = new TextRegion();
			this.declineButton = new BitmapButton();
			this.inviteButton = new BitmapButton();
			this.groupInfoBox.SuspendLayout();
			this.grouperBox2.SuspendLayout();
			this.bitmapPanel1.SuspendLayout();
			this.senderBox.SuspendLayout();
			this.userProfilePanel.SuspendLayout();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupInfoBox
			// 
			this.groupInfoBox.BackColor = System.Drawing.Color.Transparent;
			this.groupInfoBox.Controls.Add(this.groupName);
			this.groupInfoBox.Controls.Add(this.grouperBox2);
			this.groupInfoBox.Controls.Add(this.bitmapPanel1);
			this.groupInfoBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.groupInfoBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.groupInfoBox.Location = new System.Drawing.Point(13, 210);
			this.groupInfoBox.Name = "groupInfoBox";
			this.groupInfoBox.Size = new System.Drawing.Size(423, 138);
			this.groupInfoBox.TabIndex = 259;
			this.groupInfoBox.TabStop = false;
			this.groupInfoBox.Text = "Group Information";
			// 
			// groupName
			// 
			this.groupName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top	| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupName.BackColor = System.Drawing.Color.Transparent;
			this.groupName.Enabled = false;
			this.groupName.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.groupName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupName.HAlign = System.Drawing.StringAlignment.Near;
			this.groupName.HoverFont = null;
			this.groupName.ImageBorder = 2;
			this.groupName.ImageSize = new System.Drawing.Size(0, 0);
			this.groupName.Location = new System.Drawing.Point(82, 25);
			this.groupName.Name = "groupName";
			this.groupName.RollOver = false;
			this.groupName.Size = new System.Drawing.Size(326, 17);
			this.groupName.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.groupName.TabIndex = 20;
			this.groupName.TabStop = false;
			this.groupName.Text = "";
			this.groupName.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.groupName.TextColorHover = System.Drawing.Color.Red;
			this.groupName.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// grouperBox2
			// 
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.groupDescription);
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.grouperBox2.Location = new System.Drawing.Point(83, 42);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(326, 87);
			this.grouperBox2.TabIndex = 19;
			this.grouperBox2.Text = "";
			// 
			// groupDescription
			// 
			this.groupDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top	| System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupDescription.BackColor = System.Drawing.Color.Transparent;
			this.groupDescription.Enabled = false;
			this.groupDescription.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.groupDescription.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupDescription.HAlign = System.Drawing.StringAlignment.Near;
			this.groupDescription.HoverFont = null;
			this.groupDescription.ImageBorder = 2;
			this.groupDescription.ImageSize = new System.Drawing.Size(0, 0);
			this.groupDescription.Location = new System.Drawing.Point(4, 11);
			this.groupDescription.Name = "groupDescription";
			this.groupDescription.RollOver = false;
			this.groupDescription.Size = new System.Drawing.Size(316, 74);
			this.groupDescription.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.groupDescription.TabIndex = 3;
			this.groupDescription.Text = "";
			this.groupDescription.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.groupDescription.TextColorHover = System.Drawing.Color.Red;
			this.groupDescription.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.Controls.Add(this.groupImageSelector);
			this.bitmapPanel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.bitmapPanel1.ImageMode = BitmapPanel.ImageModes.Centered;
			this.bitmapPanel1.Location = new System.Drawing.Point(15, 26);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "UserProfileWindow.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(62, 62);
			this.bitmapPanel1.TabIndex = 18;
			this.bitmapPanel1.TabStop = false;
			this.bitmapPanel1.Text = "";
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
			this.groupImageSelector.TabIndex = 10;
			this.groupImageSelector.TabStop = false;
			this.groupImageSelector.Text = "";
			// 
			// senderBox
			// 
			this.senderBox.BackColor = System.Drawing.Color.Transparent;
			this.senderBox.Controls.Add(this.userProfilePanel);
			this.senderBox.Controls.Add(this.senderInfo);
			this.senderBox.Controls.Add(this.grouperBox1);
			this.senderBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.senderBox.Location = new System.Drawing.Point(13, 9);
			this.senderBox.Name = "senderBox";
			this.senderBox.Size = new System.Drawing.Size(423, 195);
			this.senderBox.TabIndex = 258;
			this.senderBox.TabStop = false;
			this.senderBox.Text = "Sender Information";
			// 
			// userProfilePanel
			// 
			this.userProfilePanel.BackColor = System.Drawing.Color.Transparent;
			this.userProfilePanel.Controls.Add(this.userImageSelector);
			this.userProfilePanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.userProfilePanel.ImageMode = BitmapPanel.ImageModes.Centered;
			this.userProfilePanel.Location = new System.Drawing.Point(15, 29);
			this.userProfilePanel.Name = "userProfilePanel";
			this.userProfilePanel.PictureID = "UserProfileWindow.png";
			this.userProfilePanel.RedrawOnFocusChange = false;
			this.userProfilePanel.Size = new System.Drawing.Size(62, 62);
			this.userProfilePanel.TabIndex = 17;
			this.userProfilePanel.TabStop = false;
			this.userProfilePanel.Text = "";
			// 
			// userImageSelector
			// 
			this.userImageSelector.AllowBrowse = false;
			this.userImageSelector.AllowSelection = false;
			this.userImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.userImageSelector.ImageSize = new System.Drawing.Size(100, 100);
			this.userImageSelector.Location = new System.Drawing.Point(6, 6);
			this.userImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
			this.userImageSelector.Name = "userImageSelector";
			this.userImageSelector.SelectedIndex = -1;
			this.userImageSelector.Size = new System.Drawing.Size(50, 50);
			this.userImageSelector.TabIndex = 11;
			this.userImageSelector.Text = "";
			// 
			// senderInfo
			// 
			this.senderInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom	| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.senderInfo.BackColor = System.Drawing.Color.Transparent;
			this.senderInfo.Enabled = false;
			this.senderInfo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.senderInfo.ForeColor = System.Drawing.SystemColors.ControlText;
			this.senderInfo.HAlign = System.Drawing.StringAlignment.Near;
			this.senderInfo.HoverFont = null;
			this.senderInfo.ImageBorder = 2;
			this.senderInfo.ImageSize = new System.Drawing.Size(0, 0);
			this.senderInfo.Location = new System.Drawing.Point(15, 146);
			this.senderInfo.Name = "senderInfo";
			this.senderInfo.RollOver = false;
			this.senderInfo.Size = new System.Drawing.Size(392, 46);
			this.senderInfo.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.senderInfo.TabIndex = 16;
			this.senderInfo.Text = "";
			this.senderInfo.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.senderInfo.TextColorHover = System.Drawing.Color.Red;
			this.senderInfo.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top	| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.senderMessage);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.grouperBox1.Location = new System.Drawing.Point(83, 24);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(326, 112);
			this.grouperBox1.TabIndex = 15;
			this.grouperBox1.Text = "";
			// 
			// senderMessage
			// 
			this.senderMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top	| System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.senderMessage.BackColor = System.Drawing.Color.Transparent;
			this.senderMessage.Enabled = false;
			this.senderMessage.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.senderMessage.ForeColor = System.Drawing.SystemColors.ControlText;
			this.senderMessage.HAlign = System.Drawing.StringAlignment.Near;
			this.senderMessage.HoverFont = null;
			this.senderMessage.ImageBorder = 2;
			this.senderMessage.ImageSize = new System.Drawing.Size(0, 0);
			this.senderMessage.Location = new System.Drawing.Point(4, 11);
			this.senderMessage.Name = "senderMessage";
			this.senderMessage.RollOver = false;
			this.senderMessage.Size = new System.Drawing.Size(316, 98);
			this.senderMessage.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.senderMessage.TabIndex = 2;
			this.senderMessage.Text = "";
			this.senderMessage.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.senderMessage.TextColorHover = System.Drawing.Color.Red;
			this.senderMessage.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// declineButton
			// 
			this.declineButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.declineButton.CapInset = 2;
			this.declineButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.declineButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.declineButton.ForceDown = false;
			this.declineButton.Location = new System.Drawing.Point(358, 352);
			this.declineButton.Name = "declineButton";
			this.declineButton.Size = new System.Drawing.Size(79, 27);
			this.declineButton.TabIndex = 1;
			this.declineButton.Text = "&Decline";
			this.declineButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// inviteButton
			// 
			this.inviteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.inviteButton.CapInset = 2;
			this.inviteButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.inviteButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.inviteButton.ForceDown = false;
			this.inviteButton.Location = new System.Drawing.Point(276, 352);
			this.inviteButton.Name = "inviteButton";
			this.inviteButton.Size = new System.Drawing.Size(79, 27);
			this.inviteButton.TabIndex = 0;
			this.inviteButton.Text = "&Invite";
			this.inviteButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			//
			// InviteRequestDetailsForm
			// 
			this.AcceptButton = this.inviteButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.declineButton;
			this.ClientSize = new System.Drawing.Size(450, 383);
			this.Controls.Add(this.declineButton);
			this.Controls.Add(this.inviteButton);
			this.Controls.Add(this.groupInfoBox);
			this.Controls.Add(this.senderBox);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "InviteRequestDetailsForm";
			this.Text = "Invite Request Details";
			this.groupInfoBox.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.bitmapPanel1.ResumeLayout(false);
			this.senderBox.ResumeLayout(false);
			this.userProfilePanel.ResumeLayout(false);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion END: Windows Form Designer generated code

		#region BEGIN: Member Variables

		/** The container for components. */
		private System.ComponentModel.IContainer	components			= null;

		private InviteRequestInfo	_info;

		private GrouperBox groupInfoBox;
		private GroupImageSelector groupImageSelector;

		private GrouperBox senderBox;
		private GrouperBox grouperBox1;

		private UserImageSelector userImageSelector;
		private TextRegion senderMessage;
		private BitmapPanel userProfilePanel;
		private TextRegion senderInfo;
		private BitmapPanel bitmapPanel1;
		private GrouperBox grouperBox2;
		private TextRegion groupDescription;
		private BitmapButton inviteButton;
		private BitmapButton declineButton;
		private TextRegion groupName;

		private InvitesManager	_im;

		#endregion	BEGIN: Member Variables
	}
	/** END: InviteRequestDetailsForm */
}
/** END NAMESPACE:	BriraRex.Forms  */
