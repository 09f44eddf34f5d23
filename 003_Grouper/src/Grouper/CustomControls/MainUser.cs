/*
 * Shows the signed-in user's header strip: a profile picture, a nickname, a chat status and a
 * three-button toolbar, drawn over a skin built from left, center and right zones. The constructor
 * builds the child elements, fills the chat status menu and the toolbar, loads the skin zones, and
 * subscribes to the App instance's login and profile change events. Login events fill or clear the
 * labels and the picture, and profile change events refresh them for the current user. Clicks are
 * passed on to App.AppInstance.Commands, and picking a chat state also relabels the status label
 * at once.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Collections;
using System.Xml;

using Grouper.Sharing;
using Grouper.Network;

using BriraRex.Core;

namespace Grouper.CustomControls {
	public class MainUser : Grouper.CustomControls.UIBaseControl {
		public UserImageSelector userImageSelector;
		private Grouper.CustomControls.TextRegion nickNameTextRegion;
		private Grouper.CustomControls.TextRegion chatStatusRegion;
		private GUIElement guiInvite;
		private GUIElement guiProfile;
		private GUIElement guiChatStatus;

		private System.Windows.Forms.ContextMenu chatMenu;
		private GUIElement guiChatAvailable;
		private GUIElement guiChatAway;
		private GUIElement guiCreateGroovie;
		private GUIElement guiSharePublic;
		private GUIElement guiSharePrivate;
		private GToolBar toolbar;

		/// <summary>
		/// Both are filled by reference in Zone.ReadZones during construction. OnPaint looks up the
		/// zones named LeftSide, RightSide and Center in this list and cuts them from this bitmap.
		/// </summary>
		protected ArrayList zones;
		protected Bitmap skin;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MainUser() {
			// ResizeRedraw makes a resize repaint the whole control, so the stretched center zone
			// is redrawn at the new width and not just in the newly exposed strip.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
 
			// This must come first, because the block below uses the fields that
			// InitializeComponent creates.
			InitializeComponent();

			// set up text colors to match the skin
			if (!DesignMode) {
				// All four colors are the same, so the text does not change color when hovered or
				// disabled.
				nickNameTextRegion.TextColor = chatStatusRegion.TextColor = nickNameTextRegion.TextColorHover = chatStatusRegion.TextColorHover = UIPalette.Singleton.kDARK_BACKGROUND;
				nickNameTextRegion.TextColorDisabled = chatStatusRegion.TextColorDisabled = UIPalette.Singleton.kDARK_BACKGROUND;

				// The nickname and status labels are attached to guiProfile and guiChatStatus,
				// whose ElementClicked handlers open the profile editor and the chat menu.
				guiProfile.AddControl(nickNameTextRegion);
				guiChatStatus.AddControl(chatStatusRegion);

				guiChatAvailable.Text = UserSettings.FormatUserIMStatus(UserIMStatus.Available);
				// The Tag carries the status that OnChatStateElementClicked casts back, so each
				// chat item must keep a UserIMStatus Tag.
				guiChatAvailable.Tag = UserIMStatus.Available;
				guiChatAway.Text = UserSettings.FormatUserIMStatus(UserIMStatus.Away);
				guiChatAway.Tag = UserIMStatus.Away;
				chatMenu.MenuItems.Add(guiChatAvailable.GetMenuItem());
				chatMenu.MenuItems.Add(guiChatAway.GetMenuItem());
			}
			
			// The returned flag is not used afterwards; OnPaint instead tests skin for null before
			// drawing.
			bool success = Zone.ReadZones("MainWindowUserSearchArea.xml", ref this.zones, ref this.skin);

			// The buttons are added in this order, each paired with its skin image file.
			toolbar.AddItem(new GToolBarItem(guiCreateGroovie, "MainWindowNavButton01.png"));
			toolbar.AddItem(new GToolBarItem(guiSharePublic, "MainWindowNavButton02.png"));
			toolbar.AddItem(new GToolBarItem(guiSharePrivate, "MainWindowNavButton03.png"));

			if (!DesignMode) {
				// These handlers are attached but never detached in Dispose, so the App instance
				// keeps this control alive.
				App.AppInstance.LocalUserLoginEvent  += new BriraRex.Core.App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
				App.AppInstance.UserProfileChanged += new BriraRex.Core.App.UserProfileChangedHandler(AppInstance_UserProfileChanged);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The skin zones in OnPaint cover the whole client area, so the background is not erased,
		/// which avoids flicker under double buffering.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent) {
			// do nothing
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			// An empty clip rectangle leaves nothing to draw, so painting is skipped.
			if (e.ClipRectangle.Width <= 0 || e.ClipRectangle.Height < 0) return;

			// With no skin bitmap loaded the control paints nothing, and the empty background
			// override leaves whatever was there before.
			if (this.skin != null) {
				// All three zones are used without a null test, so the zone file must define each
				// of these names.
				Zone leftSkin=Zone.FindZone(this.zones,"LeftSide");
				Zone rightSkin=Zone.FindZone(this.zones,"RightSide");
				Zone centerSkin=Zone.FindZone(this.zones,"Center");

				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				e.Graphics.InterpolationMode= System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				// SourceCopy overwrites the pixels instead of blending them, and no background has
				// been drawn beneath, so each zone must cover its full area.
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;

				// Left
				Zone.DrawZone(e.Graphics, this.skin, leftSkin, new Rectangle(0, 0, leftSkin.Bounds.Width, ClientRectangle.Height));

				// Center
				Zone.DrawZone(e.Graphics, this.skin, centerSkin, new Rectangle(leftSkin.Bounds.Width, 0, ClientRectangle.Width - leftSkin.Bounds.Width - rightSkin.Bounds.Width, ClientRectangle.Height));

				// Right
				Zone.DrawZone(e.Graphics, this.skin, rightSkin, new Rectangle(ClientRectangle.Width - rightSkin.Bounds.Width, 0, rightSkin.Bounds.Width, ClientRectangle.Height));
				// SourceOver again: a transparent child's fill, painted after this, would wipe the skin (see ProfileImageProvider).
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			}
		}

		#region Control [CodeGeneration="Component Designer"]
		private void InitializeComponent() {
			this.userImageSelector = new UserImageSelector();
			this.nickNameTextRegion = new Grouper.CustomControls.TextRegion();
			this.chatStatusRegion = new Grouper.CustomControls.TextRegion();
			this.toolbar = new Grouper.CustomControls.GToolBar();
			this.guiInvite = new GUIElement();
			this.guiProfile = new GUIElement();
			this.guiChatStatus = new GUIElement();
			this.chatMenu = new System.Windows.Forms.ContextMenu();
			this.guiChatAvailable = new GUIElement();
			this.guiChatAway = new GUIElement();
			this.guiCreateGroovie = new GUIElement();
			this.guiSharePublic = new GUIElement();
			this.guiSharePrivate = new GUIElement();
			this.SuspendLayout();
			// 
			// userImageSelector
			// 
			this.userImageSelector.AllowBrowse = true;
			this.userImageSelector.AllowSelection = true;
			this.userImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.userImageSelector.ImageSize = new System.Drawing.Size(100, 100);
			this.userImageSelector.Location = new System.Drawing.Point(7, 7);
			this.userImageSelector.MenuItemSize = new System.Drawing.Size(60, 60);
			this.userImageSelector.Name = "userImageSelector";
			this.userImageSelector.SelectedIndex = -1;
			this.userImageSelector.Size = new System.Drawing.Size(50, 50);
			this.userImageSelector.TabIndex = 33;
			this.userImageSelector.Text = "";
			this.userImageSelector.TooltipText = "This is your current profile picture. Click to change.";
			this.userImageSelector.Visible = false;
			this.userImageSelector.OnSelectionChanged += new Grouper.CustomControls.ImageSelector.SelectionChanged(this.OnUserImageChanged);
			// 
			// nickNameTextRegion
			// 
			this.nickNameTextRegion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.nickNameTextRegion.BackColor = System.Drawing.Color.Transparent;
			this.nickNameTextRegion.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.nickNameTextRegion.HAlign = System.Drawing.StringAlignment.Near;
			this.nickNameTextRegion.HoverFont = null;
			this.nickNameTextRegion.ImageBorder = 2;
			this.nickNameTextRegion.ImageSize = new System.Drawing.Size(0, 0);
			this.nickNameTextRegion.Location = new System.Drawing.Point(69, 3);
			this.nickNameTextRegion.Name = "nickNameTextRegion";
			this.nickNameTextRegion.Size = new System.Drawing.Size(254, 17);
			this.nickNameTextRegion.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.nickNameTextRegion.TabIndex = 36;
			this.nickNameTextRegion.Text = "";
			this.nickNameTextRegion.TextColor = System.Drawing.Color.Black;
			this.nickNameTextRegion.TextColorDisabled = System.Drawing.Color.LightGray;
			this.nickNameTextRegion.TextColorHover = System.Drawing.Color.White;
			// 
			// chatStatusRegion
			// 
			this.chatStatusRegion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.chatStatusRegion.BackColor = System.Drawing.Color.Transparent;
			this.chatStatusRegion.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.chatStatusRegion.HAlign = System.Drawing.StringAlignment.Near;
			this.chatStatusRegion.HoverFont = null;
			this.chatStatusRegion.ImageBorder = 2;
			this.chatStatusRegion.ImageSize = new System.Drawing.Size(0, 0);
			this.chatStatusRegion.Location = new System.Drawing.Point(69, 24);
			this.chatStatusRegion.Name = "chatStatusRegion";
			this.chatStatusRegion.Size = new System.Drawing.Size(254, 15);
			this.chatStatusRegion.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.chatStatusRegion.TabIndex = 43;
			this.chatStatusRegion.Text = "Available";
			this.chatStatusRegion.TextColor = System.Drawing.Color.Black;
			this.chatStatusRegion.TextColorDisabled = System.Drawing.Color.LightGray;
			this.chatStatusRegion.TextColorHover = System.Drawing.Color.White;
			this.chatStatusRegion.TooltipText = "This is current chat status. Click to change.";
			// 
			// toolbar
			// 
			this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.toolbar.BackColor = System.Drawing.Color.Transparent;
			this.toolbar.Location = new System.Drawing.Point(69, 47);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(254, 43);
			this.toolbar.TabIndex = 44;
			this.toolbar.Text = "uiToolBar1";
			// 
			// guiInvite
			// 
			this.guiInvite.Description = null;
			this.guiInvite.DrawOnlyTextRegionIcon = false;
			this.guiInvite.ImageBorder = 0;
			this.guiInvite.Region = null;
			this.guiInvite.RollOver = false;
			this.guiInvite.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiInvite.Tag = null;
			this.guiInvite.Text = "&Invite";
			this.guiInvite.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiInvite.ElementClicked += new GUIElement.ClickDelegate(this.guiInvite_ElementClicked);
			// 
			// guiProfile
			// 
			this.guiProfile.Description = "Change your user profile";
			this.guiProfile.DrawOnlyTextRegionIcon = false;
			this.guiProfile.ImageBorder = 0;
			this.guiProfile.Region = null;
			this.guiProfile.RollOver = false;
			this.guiProfile.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiProfile.Tag = null;
			this.guiProfile.Text = null;
			this.guiProfile.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiProfile.ElementClicked += new GUIElement.ClickDelegate(this.OnProfileLinkClicked);
			// 
			// guiChatStatus
			// 
			this.guiChatStatus.Description = "Set your chat availability";
			this.guiChatStatus.DrawOnlyTextRegionIcon = false;
			this.guiChatStatus.ImageBorder = 0;
			this.guiChatStatus.Region = null;
			this.guiChatStatus.RollOver = false;
			this.guiChatStatus.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiChatStatus.Tag = null;
			this.guiChatStatus.Text = null;
			this.guiChatStatus.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiChatStatus.ElementClicked += new GUIElement.ClickDelegate(this.OnChatStatusLinkClicked);
			// 
			// chatMenu
			// 
			this.chatMenu.Popup += new System.EventHandler(this.OnPopupChatMenu);
			// 
			// guiChatAvailable
			// 
			this.guiChatAvailable.Description = null;
			this.guiChatAvailable.DrawOnlyTextRegionIcon = false;
			this.guiChatAvailable.ImageBorder = 0;
			this.guiChatAvailable.Region = null;
			this.guiChatAvailable.RollOver = false;
			this.guiChatAvailable.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiChatAvailable.Tag = null;
			this.guiChatAvailable.Text = null;
			this.guiChatAvailable.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiChatAvailable.ElementClicked += new GUIElement.ClickDelegate(this.OnChatStateElementClicked);
			// 
			// guiChatAway
			// 
			this.guiChatAway.Description = null;
			this.guiChatAway.DrawOnlyTextRegionIcon = false;
			this.guiChatAway.ImageBorder = 0;
			this.guiChatAway.Region = null;
			this.guiChatAway.RollOver = false;
			this.guiChatAway.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiChatAway.Tag = null;
			this.guiChatAway.Text = null;
			this.guiChatAway.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiChatAway.ElementClicked += new GUIElement.ClickDelegate(this.OnChatStateElementClicked);
			// 
			// guiCreateGroovie
			// 
			this.guiCreateGroovie.Description = null;
			this.guiCreateGroovie.DrawOnlyTextRegionIcon = false;
			this.guiCreateGroovie.ImageBorder = 0;
			this.guiCreateGroovie.Region = null;
			this.guiCreateGroovie.RollOver = false;
			this.guiCreateGroovie.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiCreateGroovie.Tag = null;
			this.guiCreateGroovie.Text = "Create a Groovie";
			this.guiCreateGroovie.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiCreateGroovie.TooltipText = "Create a Groovie Movie";
			this.guiCreateGroovie.ElementClicked += new GUIElement.ClickDelegate(this.OnGreateGroovie);
			// 
			// guiSharePublic
			// 
			this.guiSharePublic.Description = null;
			this.guiSharePublic.DrawOnlyTextRegionIcon = false;
			this.guiSharePublic.ImageBorder = 0;
			this.guiSharePublic.Region = null;
			this.guiSharePublic.RollOver = false;
			this.guiSharePublic.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiSharePublic.Tag = null;
			this.guiSharePublic.Text = "Share Files Publicly";
			this.guiSharePublic.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiSharePublic.TooltipText = "Share your media publicly on priteren.com ";
			this.guiSharePublic.ElementClicked += new GUIElement.ClickDelegate(this.OnSharePublic);
			// 
			// guiSharePrivate
			// 
			this.guiSharePrivate.Description = null;
			this.guiSharePrivate.DrawOnlyTextRegionIcon = false;
			this.guiSharePrivate.ImageBorder = 0;
			this.guiSharePrivate.Region = null;
			this.guiSharePrivate.RollOver = false;
			this.guiSharePrivate.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiSharePrivate.Tag = null;
			this.guiSharePrivate.Text = "Share Privately";
			this.guiSharePrivate.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiSharePrivate.TooltipText = "Share your media in your private groups.";
			this.guiSharePrivate.ElementClicked += new GUIElement.ClickDelegate(this.OnSharePrivate);
			// 
			// MainUser
			// 
			this.Controls.Add(this.toolbar);
			this.Controls.Add(this.chatStatusRegion);
			this.Controls.Add(this.nickNameTextRegion);
			this.Controls.Add(this.userImageSelector);
			this.Font = new System.Drawing.Font("Arial", 10.66F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "MainUser";
			this.Size = new System.Drawing.Size(328, 96);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnProfileLinkClicked(object sender, EventArgs e) 
		{
			App.AppInstance.Commands.EditMyProfileCommand();
		}

		private void OnUserImageChanged(ImageSelector sender) 
		{
			// Each time the selection changes, the chosen image is saved for the current user
			// together with the stored password hash.
			userImageSelector.PersistImage(App.AppInstance.CurrentUser, App.AppInstance.CurrUserPwordHash);
		}

		private void AppInstance_LocalUserLoginEvent(object sender, BriraRex.Core.App.LocalUserLoginEventArgs args)
		{
			// On logout the text and tooltips are cleared and the picture is hidden, so no data
			// from the last user stays visible.
			if (args.Login == false) {
				// The chained assignment sets the nickname, the status and the nickname tooltip to
				// empty in one step.
				this.nickNameTextRegion.Text = this.chatStatusRegion.Text = this.nickNameTextRegion.TooltipText = String.Empty;
				this.userImageSelector.Visible = false;
				return;
			}

			nickNameTextRegion.Text = args.User.Nickname;
			// The tooltip takes the email from CurrentUserSetting, not from the event arguments.
			nickNameTextRegion.TooltipText = App.AppInstance.CurrentUserSetting.Email;

			UserSettings us = null;
			if (App.AppInstance != null && App.AppInstance.SharingManager != null) {
				// The IM status is read from the sharing manager's settings for the user who just
				// logged in.
				us = App.AppInstance.SharingManager.GetUserSettings(args.User.ID);
			}
			// If no settings are found, the status text keeps its previous value, which starts as
			// "Available".
			if (us != null) {
				chatStatusRegion.Text = UserSettings.FormatUserIMStatus(us.IMStatus);
			}
			// The picture is set up for the new user before it is made visible, so the old user's
			// image is not shown.
			this.userImageSelector.ConfigureFor(args.User);
			this.userImageSelector.Visible = true;
		}

		private void OnChatStatusLinkClicked(object sender, EventArgs e) 
		{			
			// The menu opens directly below the status label, at a point given in this control's
			// coordinates.
			this.chatMenu.Show(this, new System.Drawing.Point(this.chatStatusRegion.Left, this.chatStatusRegion.Bottom));
		}

		private void guiInvite_ElementClicked(object sender, EventArgs e) {
			App.AppInstance.Commands.InviteCommand();
		}

		private void OnChatStateElementClicked(object sender, EventArgs e) {
			GUIElement element = sender as GUIElement;
			// The Tag is unboxed to the status that is passed to SetChatAvailability.
			UserIMStatus status = (UserIMStatus) element.Tag;
			App.AppInstance.Commands.SetChatAvailability(status);
			// The label is updated right away rather than waiting for a settings change event.
			chatStatusRegion.Text = UserSettings.FormatUserIMStatus(status);
		}

		private void OnPopupChatMenu(object sender, EventArgs e) 
		{
			// Both checks are cleared first, so the marks match the current status each time the
			// menu opens. Since the status is tested as flags, both items can be checked at once.
			guiChatAvailable.Checked = guiChatAway.Checked = false;
			if (App.AppInstance != null && App.AppInstance.CurrentUserSetting != null) {
				UserIMStatus status = App.AppInstance.CurrentUserSetting.IMStatus;
				// Each item is checked when its flag is present in the current status, so a status
				// that has both flags checks both items.
				if ((status & UserIMStatus.Available) != UserIMStatus.Unknown) {
					guiChatAvailable.Checked = true;
				}
				if ((status & UserIMStatus.Away) != UserIMStatus.Unknown) {
					guiChatAway.Checked = true;
				}
			}
		}

		private void OnGreateGroovie(object sender, EventArgs e)
		{
			// A null list means the editor starts with no files.
			App.AppInstance.Commands.CreateVideoEditorCommand((ArrayList)null);
		}

		private void OnSharePublic(object sender, EventArgs e)
		{
			// Both share commands are given null, so no files are chosen beforehand.
			App.AppInstance.Commands.ShareFilesPublicCommand(null);
		}

		private void OnSharePrivate(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ShareFilesPrivateCommand(null);
		}

		private void AppInstance_UserProfileChanged(object sender, User user, XmlDocument docChanges) 
		{
			// Profile changes for other users are ignored.
			if (user == App.AppInstance.CurrentUser) {
				// Values are read from CurrentUser and CurrentUserSetting, and are refreshed only
				// when the changed user passes the test above.
				this.nickNameTextRegion.Text = App.AppInstance.CurrentUser.Nickname;
				this.nickNameTextRegion.TooltipText = App.AppInstance.CurrentUserSetting.Email;
				// the picture too, when Edit my Profile chose another
				this.userImageSelector.ConfigureFor(user);
			}
		}
	}
}
