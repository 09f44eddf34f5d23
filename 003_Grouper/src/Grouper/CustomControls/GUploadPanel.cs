/*
 * Shows the logged-in user's uploads in a GList, one row per UserUpload, which is stored as that
 * row's Tag, across the eleven columns of the Columns enum. On login the panel takes the user's
 * uploads from the SharingManager and adds each one through AddUpload, then subscribes to start,
 * update and close events. Those events can arrive on another thread, so each handler re-posts
 * itself with BeginInvoke before its *Internal method touches the list. Uploads with no Item are
 * held in distributedUploadItems so they can be shown or hidden when ShowDistributedUploads
 * changes. The panel is also the list's progress-bar renderer and sort comparer, and it drives the
 * view-mode cycle and the thumbnail size slider.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper;
using Grouper.WebClientUtils;
using Grouper.Network;
using Grouper.Sharing;
using BriraRex.Core;

using BriraRex.Forms;
namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GUploadPanel.
	/// </summary>
	public class GUploadPanel : GenericPanel, GIDrawSubItems, GICompare
	{
		#region DESIGNER containers
		/// <summary>
		/// Each row's Tag is its UserUpload; FindTag and RemoveTag rely on that to map an upload to
		/// its row.
		/// </summary>
		private Grouper.CustomControls.GList list;
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Definitions
		/// <summary>
		/// The member order sets both the order in which columns are created and every SubItems
		/// index used below; __LAST is the column count (11), so reordering members moves data into
		/// different columns.
		/// </summary>
		private enum Columns
		{
			FileName,
			Status,
			Progress,
			Rate,
			ETA,
			Uploaded,
			Size,
			Started,
			Completed,
			User,
			Group,

			__LAST
		};
		/// <summary>
		/// kSMALL_SIZE is the row height applied on login; kPROFILE_SIZE is the pixel edge of large
		/// system icons and profile pictures.
		/// </summary>
		protected const int kSMALL_SIZE = 18;
		protected const int kPROFILE_SIZE = 32;

		/// <summary>
		/// Provider slots for GImageIndex: kSILP points into the details providers, where silp is
		/// the only one added; kLILP, kLFIP and kPILP are 0, 1 and 2, matching the order in which
		/// SetItemImage adds lilp, lfip and pilp to the thumbnail providers.
		/// </summary>
		protected const int kSILP = 0;
		protected const int kLILP = 0;
		protected const int kLFIP = 1;
		protected const int kPILP = 2;

		/// <summary>
		/// Pixel height of the progress bar drawn along the bottom of a thumbnail.
		/// </summary>
		protected const int kPROGRESS = 8;

		#endregion

		#region Singleton variables
		private Brush sbProgressNonLAN = new SolidBrush(UIPalette.Singleton.ItemText);
		private Brush sbProgressLAN = new SolidBrush(UIPalette.Singleton.OrangeSelection);
		private Pen bpProgress = new Pen(UIPalette.Singleton.ItemText, 1);
		#endregion

		#region Protected and private variables
		/// <summary>
		/// Kept after login so the same collection's events can be unsubscribed on logout.
		/// </summary>
		private Grouper.Sharing.UserUploads _uploads;

		private GUIElement openElement;
		private GUIElement browseElement;
		private GUIElement clearCompletedElement;
		private GUIElement guiSwitchView;
		/// <summary>
		/// Maps its 0..1 value onto list.ImageSize in the range 60..200.
		/// </summary>
		private SliderControl sc;

		/// <summary>
		/// The four image providers start null and are created the first time SetItemImage runs.
		/// </summary>
		protected SysImageListProvider silp;
		protected LocalFileImageProvider lfip;
		protected SysImageListProvider lilp;
		protected ProfileImageProvider pilp;

		/// <summary>
		/// Every upload without an Item that has been seen, whether or not it is currently shown as
		/// a row.
		/// </summary>
		private ArrayList distributedUploadItems;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public GUploadPanel():base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			GToolBarItem viewButton = new GToolBarItem();
			viewButton.ButtonImageID = "ButtonsView.png";
			viewButton.Element = guiSwitchView;
			this.toolbar.AddItem(viewButton);

			this.distributedUploadItems = new ArrayList();
			this.sc = new SliderControl();
			this.sc.Text = "Slider";
			this.sc.Size = new Size(105, 13);
			// The slider is visible only in thumbnail mode; OnListViewModeChanged keeps this in
			// step afterwards.
			this.sc.Visible = this.list.ViewMode == GList.ViewModes.Thumbnail;
			SetSliderFromImageSize();
			this.sc.ValueChanged += new SliderControl.OnValueChanged(this.sc_ValueChanged);
			this.list.OnViewModeChanged += new GList.GList_ViewModeChanged(OnListViewModeChanged);
			GToolBarItem miscSliderToolBarItem = new GToolBarItem();
			miscSliderToolBarItem.Control = sc;
			this.toolbar.AddItem(miscSliderToolBarItem);
			// Init runs after the slider exists because the replayed login handler calls
			// SetSliderFromImageSize.
			Init();
		}

		protected void Init()
		{
			// Columns must exist before any upload is added, since AddUpload writes sub-items by
			// Columns index.
			SetDefaultColumns();
			this.list.GridStyle = GList.GridStyles.Vertical;

			// In the designer no App instance events are hooked and no uploads are loaded.
			if (this.DesignMode == true)
				return;

			App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
			App.AppInstance.UserProfileChanged += new App.UserProfileChangedHandler(AppInstance_UserProfileChanged);
			App.AppInstance.GroupProfileChanged += new App.GroupProfileChangedHandler(AppInstance_GroupProfileChanged);
			App.AppInstance.UserSettingsChanged += new Grouper.Sharing.UserSettings.UserSettingsChangedDelegate(AppInstance_UserSettingsChanged);

			// When a user is already logged in, a synthetic login event loads that user's uploads
			// right away.
			User user = App.AppInstance.CurrentUser;
			if (user != null)
			{
				// update the object
				this.AppInstance_LocalUserLoginEvent(null, new App.LocalUserLoginEventArgs(user, true, false));
			}

			// Sets the initial Enabled state of Open and Browse Folder from the (empty) selection.
			OnListSelectionChanged();
		}

		/// <summary>
		/// Creates the list columns
		/// </summary>
		protected void SetDefaultColumns()
		{
			// Registers this panel as renderer so GList calls DrawGListSubItem and
			// GListSubItemWidth.
			this.list.SubItemRenderer = this;
			using (this.list.GetUpdateContext())
			{
				for (int i = 0; i < (int)Columns.__LAST; i++)
				{
					Columns c = (Columns)i;
					string name = c.ToString();
					// Defaults are width 70, right-aligned, min width 32 unless overridden; for
					// example Progress ends as width 72 and min 72, and GListSubItemWidth reports
					// that 72 back.
					int width = 70;
					int minWidth = -1;
					bool alignRight = true;
					switch (c)
					{
					case Columns.FileName:
						name = "Name";
						width = 150;
						alignRight = false;
						break;
					case Columns.Status:
						alignRight = false;
						break;
					case Columns.Progress:
						width = 72;
						minWidth = 72;
						break;
					case Columns.Rate:
						width = 72;
						break;
					case Columns.Size:
						width = 66;
						break;
					case Columns.Started:
					case Columns.Completed:
						width = 94;
						break;
					case Columns.User:
						width = 67;
						minWidth = 67;
						alignRight = false;
						break;
					case Columns.Group:
						width = 89;
						minWidth = 89;
						alignRight = false;
						break;
					}

					GColumn col = new GColumn(name);
					col.Width = width;
					if (minWidth != -1)
						col.MinWidth = minWidth;
					else
						col.MinWidth = 32;
					col.TextAlignment = alignRight ? StringAlignment.Far : StringAlignment.Near;
					this.list.Columns.Add(col);
				}
				// These three columns show the large thumbnail-mode images set in SetItemImage.
				this.list.Columns[(int)Columns.FileName].LargeImages = true;
				this.list.Columns[(int)Columns.Group].LargeImages = true;
				this.list.Columns[(int)Columns.User].LargeImages = true;
			}
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Removes all completed uploads from the list
		/// </summary>
		public void ClearCompleted()
		{
			// Removes completed rows first, then drops completed uploads from the held distributed
			// set so re-enabling ShowDistributedUploads cannot bring them back.
			foreach (UserUpload ul in this.list.Tags)
			{
				if (ul != null)
					if (ul.IsCompleted)
						this.list.RemoveTag(ul);
			}

			// Iterates a copy so entries can be removed from distributedUploadItems during the
			// loop.
			foreach (UserUpload ul in new ArrayList(this.distributedUploadItems))
			{
				if (ul != null)
					if (ul.IsCompleted)
						this.distributedUploadItems.Remove(ul);
			}
			// The Clear Completed command stays enabled only while rows remain.
			clearCompletedElement.Enabled = (this.list.Items.Count > 0);
		}

		#region Upload handling
		/// <summary>
		/// Add or modify an item to show upload progress details
		/// </summary>
		/// <param name="ul">The UserUpload object</param>
		protected void AddUpload(UserUpload ul)
		{
			// Uploads with an Item are always shown; uploads without one are remembered and shown
			// only if the user setting allows. An existing row is refreshed in place, so repeated
			// calls never duplicate a row.
			bool bShowUpload = true;
			if (ul.Item == null)
			{
				// hold all the "distributed" uploads so that we can show/hide them based on user's setting
				if (this.distributedUploadItems.Contains(ul) == false)
					this.distributedUploadItems.Add(ul);
				bShowUpload = App.AppInstance.CurrentUserSetting.ShowDistributedUploads;
			}

			GItem i = this.list.FindTag(ul);
			if (bShowUpload)
			{
				using (this.list.GetUpdateContext())
				{
					// A row is created only when FindTag found none; otherwise the existing one is
					// updated.
					if (i == null)
					{
						// We are adding the first item, enable the clear button
						if (this.list.Items.Count == 0)
						{
							// First row in an empty list turns the Clear Completed command on.
							clearCompletedElement.Enabled = true;
						}

						i = new GItem(ul.Name, ul);
						this.list.Items.Add(i);
					}

					// Refreshes icons before the text columns; Started is set here but not in
					// UploadUpdateInternal.
					this.SetItemImage(i);
					i.SubItems[(int)Columns.Progress].Text = ul.ProgressString;
					i.SubItems[(int)Columns.Status].Text = ul.Status;
					i.SubItems[(int)Columns.Uploaded].Text = ul.UploadedString;
					i.SubItems[(int)Columns.Rate].Text = ul.KBpsString;
					i.SubItems[(int)Columns.ETA].Text = ul.ETAString;
					i.SubItems[(int)Columns.Size].Text = ul.LengthString;
					i.SubItems[(int)Columns.Started].Text = ul.DateStartedString;
					i.SubItems[(int)Columns.Completed].Text = ul.DateCompletedString;
					// User and Group cells are left as they were when the upload has no user or
					// group.
					if (ul.User != null)
						i.SubItems[(int)Columns.User].Text = ul.User.Nickname;
					if (ul.Group != null)
						i.SubItems[(int)Columns.Group].Text = ul.Group.Name;
				}
			}
		}

		protected void SetItemImage(GItem item)
		{
			using (this.list.GetUpdateContext())
			{
				// The item's Tag is expected to be the UserUpload added in AddUpload.
				UserUpload ul = item.Tag as UserUpload;

				// Create the icon image providers when there is at least one upload.
				if (this.silp == null)
				{
					// Providers are created once; each later call reuses them.
					silp = new SysImageListProvider();
					silp.ImageListSize = SysImageListSize.smallIcons;
					silp.IconSize = new Size(16, 16);
					this.list.DetailsModeImageProviders.Add(silp);
				}

				if (this.lilp == null)
				{
					lilp = new SysImageListProvider();
					lilp.ImageListSize = SysImageListSize.largeIcons;
					lilp.IconSize = new Size(kPROFILE_SIZE, kPROFILE_SIZE);
					this.list.ThumbnailModeImageProviders.Add(lilp);
				}

				if (this.lfip == null)
				{
					lfip = new LocalFileImageProvider();
					lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(this.lfip_OnImageReady);
					this.list.ThumbnailModeImageProviders.Add(lfip);
				}
				if (this.pilp == null)
				{
					pilp = new ProfileImageProvider();
					pilp.DisplaySize = new Size(kPROFILE_SIZE, kPROFILE_SIZE);
					pilp.OnGroupImageChanged += new ProfileImageProvider.GroupImageChangedDelegate(this.pilp_OnGroupImageChanged);
					pilp.OnUserImageChanged += new ProfileImageProvider.UserImageChangedDelegate(this.pilp_OnUserImageChanged);
					list.ThumbnailModeImageProviders.Add(pilp);
				}

				// The local path drives both system icon lookups and the generated file thumbnail.
				string path = ul.LocalPath;
				// Details mode shows the small system icon. Thumbnail mode starts with the large
				// system icon, swapped for lfip's image when Add returns an index other than -1.
				item.SubItems[(int)Columns.FileName].DetailsModeImageIndexes[0] = new GImageIndex(kSILP, this.silp.IconIndex(path, false));
				item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLILP, this.lilp.IconIndex(path, true));
				// The item is passed as the key that lfip_OnImageReady receives back once the
				// thumbnail is built.
				int index = this.lfip.Add(path, item);
				if (index != -1)
					item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, index);
				// Profile images are appended to the Group and User cells' thumbnail image lists,
				// all from provider slot kPILP.
				if (ul.Group != null)
					item.SubItems[(int)Columns.Group].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, this.pilp.AddGroup(ul.Group)));
				if (ul.User != null)
					item.SubItems[(int)Columns.User].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, this.pilp.AddUser(ul.User)));
			}
		}

		/// <summary>
		/// Re-posts to the UI thread when needed, then installs the finished thumbnail only if its
		/// item is still in the list; rows may have been cleared or removed while the image was
		/// being built.
		/// </summary>
		private void lfip_OnImageReady(int index, object key)
		{
			if (this.InvokeRequired)
			{
				LocalFileImageProvider.ImageReadyDelegate d = new LocalFileImageProvider.ImageReadyDelegate(this.lfip_OnImageReady);
				this.BeginInvoke(d, new object[]{index, key});
				return;
			}

			GItem item = key as GItem;
			if (this.list.Items.Contains(item) == true)
				item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, index);
		}
		#endregion		

		#region Network
		/// <summary>
		/// Convenience path to our SharingManager object
		/// </summary>
		public SharingManager SharingManager
		{
			get
			{
				return BriraRex.Core.App.AppInstance.SharingManager;
			}
		}
		#endregion		

		#region Event Handlers
		/// <summary>
		/// Runs for both login and logout; both start by emptying the rows and the held distributed
		/// uploads.
		/// </summary>
		private void AppInstance_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{
			this.list.Clear();
			this.distributedUploadItems.Clear();

			if (args.Login == false)
			{
				// Unregister from the upload events and save the list state
				if (this._uploads != null)
				{
					// Removing a newly built delegate works because delegate equality compares
					// target and method.
					this._uploads.UploadUpdateEvent -= new UserUploads.UploadEventHandler(_uploads_UploadUpdateEvent);
					this._uploads.UploadCloseEvent -= new UserUploads.UploadEventHandler(_uploads_UploadCloseEvent);
					this._uploads.UploadStartEvent -= new UserUploads.UploadEventHandler(_uploads_UploadStartEvent);
				}
				if (args.User != null)
				{
					// The column and view state is saved into the logging-out user's settings,
					// looked up by that user.
					UserSettings us = this.SharingManager.HostSettings.GetUserSettings(args.User);
					if (us != null)
					{
						us.UploadsStateString = this.list.GetStateString();
					}
				}

				return;
			}

			// Start logic for a login event
			this._uploads = this.SharingManager.GetUploads(args.User);
			// Iterates a new Set built from the uploads rather than the uploads collection itself.
			foreach (UserUpload u in new Set(this._uploads.Uploads))
			{
				this.AddUpload(u);
			}
			clearCompletedElement.Enabled = (this.list.Items.Count > 0);

			// register for upload events
			this._uploads.UploadUpdateEvent += new UserUploads.UploadEventHandler(this._uploads_UploadUpdateEvent);
			this._uploads.UploadCloseEvent += new UserUploads.UploadEventHandler(this._uploads_UploadCloseEvent);
			this._uploads.UploadStartEvent += new UserUploads.UploadEventHandler(this._uploads_UploadStartEvent);

			// Rows use kSMALL_SIZE (18) rather than the designer's 19.
			list.ItemHeight = kSMALL_SIZE;

			// inflate user settings
			this.list.Gallery = false;
			this.list.LargeDetails = true;
			// Restores the saved column and view state, which may change ImageSize, so the slider
			// is resynced afterwards.
			this.list.SetStateString(App.AppInstance.CurrentUserSetting.UploadsStateString, true);

			SetSliderFromImageSize();
		}

		/// <summary>
		/// Same marshalling pattern as the close and start handlers: re-post to the UI thread, then
		/// run the internal method there.
		/// </summary>
		private void _uploads_UploadUpdateEvent(UserUpload ul)
		{
			if (this.InvokeRequired)
			{
				UploadDelegate d = new UploadDelegate(this.UploadUpdateInternal);
				this.BeginInvoke(d, new object[]{ul});
				return;
			}

			this.UploadUpdateInternal(ul);
		}

		/// <summary>
		/// An update for an upload that has no row may mean its start event was missed, so the
		/// upload is started here unless it is a held distributed upload or already completed.
		/// Errors while refreshing the cells are swallowed.
		/// </summary>
		protected void UploadUpdateInternal(UserUpload ul)
		{
			if (this.IsDisposed == true)
				return;

			// when we get an update, we will add it to the list
			// since this tells us that we may have missed the start event,
			// we need to verify if this one has completed.
			GItem i = this.list.FindTag(ul);
			// Example: an upload with an Item, not completed and without a row goes through
			// UploadStartedInternal and then gets its row.
			if (i == null && this.distributedUploadItems.Contains(ul) == false && ul.IsCompleted == false)
			{
				this.UploadStartedInternal(ul);
				i = this.list.FindTag(ul);
			}

			if (i != null)
			{
				try
				{
					using (this.list.GetUpdateContext())
					{
						i.SubItems[(int)Columns.Progress].Text = ul.ProgressString;
						i.SubItems[(int)Columns.Status].Text = ul.Status;
						i.SubItems[(int)Columns.Uploaded].Text = ul.UploadedString;
						i.SubItems[(int)Columns.Rate].Text = ul.KBpsString;
						i.SubItems[(int)Columns.ETA].Text = ul.ETAString;
						i.SubItems[(int)Columns.Size].Text = ul.LengthString;
						i.SubItems[(int)Columns.Completed].Text = ul.DateCompletedString;
						if (ul.User != null)
							i.SubItems[(int)Columns.User].Text = ul.User.Nickname;
						if (ul.Group != null)
							i.SubItems[(int)Columns.Group].Text = ul.Group.Name;
					}
				}
				catch {}
			}
		}

		protected void _uploads_UploadCloseEvent(UserUpload ul)
		{
			if (this.InvokeRequired)
			{
				UploadDelegate d = new UploadDelegate(this.UploadClosedInternal);
				this.BeginInvoke(d, new object[]{ul});
				return;
			}
			UploadClosedInternal(ul);
		}

		/// <summary>
		/// Only rows that already exist are touched; Rate and ETA are blanked because the transfer
		/// has ended.
		/// </summary>
		protected void UploadClosedInternal(UserUpload ul)
		{
			if (this.IsDisposed == true)
				return;

			GItem i = this.list.FindTag(ul);
			if (i == null)
				return;

			using (this.list.GetUpdateContext())
			{
				i.SubItems[(int)Columns.Progress].Text = ul.ProgressString;
				i.SubItems[(int)Columns.Status].Text = ul.Status;
				i.SubItems[(int)Columns.Uploaded].Text = ul.UploadedString;
				i.SubItems[(int)Columns.Rate].Text = "";
				i.SubItems[(int)Columns.ETA].Text = "";
			}
		}

		protected void _uploads_UploadStartEvent(UserUpload ul)
		{
			if (this.InvokeRequired)
			{
				UploadDelegate d = new UploadDelegate(this.UploadStartedInternal);
				this.BeginInvoke(d, new object[]{ul});
				return;
			}
			UploadStartedInternal(ul);
		}

		/// <summary>
		/// Owner is the Item's owner; with no Item it is the current user if a UserDownload exists,
		/// otherwise null. The upload is added only when that owner is the same User object as the
		/// current user, so an upload with no Item and no UserDownload is ignored.
		/// </summary>
		protected void UploadStartedInternal(UserUpload ul)
		{
			if (this.IsDisposed == true)
				return;

			User currentUser = (ul.Item != null) ? ul.Item.Owner : (ul.UserDownload != null) ? App.AppInstance.CurrentUser : null;
			if (ul == null || currentUser == null || App.AppInstance == null || App.AppInstance.CurrentUser == null || currentUser != App.AppInstance.CurrentUser)
				return;

			this.AddUpload(ul);
		}

		/// <summary>
		/// Rows whose upload refers to this exact User object get the new nickname.
		/// </summary>
		private void AppInstance_UserProfileChanged(object sender, User user, System.Xml.XmlDocument docChanges)
		{
			using (this.list.GetUpdateContext())
			{
				foreach (GItem i in this.list.Items)
				{
					UserUpload ul = i.Tag as UserUpload;
					if (ul != null && ul.User == user)
						i.SubItems[(int)Columns.User].Text = user.Nickname;
				}
			}
		}

		/// <summary>
		/// Same as the user handler, keyed on the Group object and its Name.
		/// </summary>
		private void AppInstance_GroupProfileChanged(object sender, Grouper.Network.Group group, System.Xml.XmlDocument docChanges)
		{
			using (this.list.GetUpdateContext())
			{
				foreach (GItem i in this.list.Items)
				{
					UserUpload ul = i.Tag as UserUpload;
					if (ul != null && ul.Group == group)
						i.SubItems[(int)Columns.Group].Text = group.Name;
				}
			}
		}
		#endregion		

		#region Component Designer code
		/// <summary>
		/// Builds the list and command elements and wires list and element events; SubItemRenderer
		/// starts null and is set in SetDefaultColumns. The initial ImageSize 75 gives a slider
		/// value of (75-60)/140, about 0.107.
		/// </summary>
		private void InitializeComponent()
		{
			this.list = new GList();
			this.openElement = new GUIElement();
			this.browseElement = new GUIElement();
			this.clearCompletedElement = new GUIElement();
			this.guiSwitchView = new GUIElement();
			this.SuspendLayout();
			// 
			// toolbar
			// 
			this.toolbar.Location = new System.Drawing.Point(91, 0);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(245, 28);
			// 
			// list
			// 
			this.list.AllowColumnReorder = true;
			this.list.AllowContextMenu = true;
			this.list.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.list.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.list.ComboSelect = false;
			this.list.CustomComparer = null;
			this.list.DrawSubItemImageMoreDetails = false;
			this.list.EnableInsertCursor = false;
			this.list.Gallery = false;
			this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Vertical;
			this.list.HeaderHeight = 19;
			this.list.ImageSize = 75;
			this.list.InsertCursorId = -1;
			this.list.ItemHeight = 19;
			this.list.KeepOne = false;
			this.list.LargeDetails = false;
			this.list.Location = new System.Drawing.Point(0, 19);
			this.list.MultiSelect = true;
			this.list.Name = "list";
			this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
			this.list.ShowColumnHeaders = true;
			this.list.ShowSelection = false;
			this.list.Size = new System.Drawing.Size(336, 285);
			this.list.SortColumn = -1;
			this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.Up;
			this.list.SubItemRenderer = null;
			this.list.TabIndex = 0;
			this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			this.list.OnAfterPaintThumbnail += new Grouper.CustomControls.GList.GList_AfterPaintThumbnail(this.OnAfterPaintThumbnails);
			this.list.OnAddContextMenuItems += new Grouper.CustomControls.GList.GList_AddContextMenuItems(this.OnAddContextMenuItems);
			this.list.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.OnListSelectionChanged);
			this.list.ToolTipEvent += new Grouper.CustomControls.GList.GList_ToolTipDelegate(this.OnToolTipEvent);
			this.list.ActivateItems += new Grouper.CustomControls.GList.GList_ActivationDelegate(OnActivateItems);

			// 
			// openElement
			// 
			this.openElement.Description = null;
			this.openElement.DrawOnlyTextRegionIcon = false;
			this.openElement.ImageBorder = 0;
			this.openElement.Region = null;
			this.openElement.RollOver = false;
			this.openElement.Shortcut = System.Windows.Forms.Shortcut.None;
			this.openElement.Tag = null;
			this.openElement.Text = "&Open";
			this.openElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.openElement.TooltipText = "Open/Launch the selected files";
			this.openElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.DoOpen);
			// 
			// browseElement
			// 
			this.browseElement.Description = null;
			this.browseElement.DrawOnlyTextRegionIcon = false;
			this.browseElement.ImageBorder = 0;
			this.browseElement.Region = null;
			this.browseElement.RollOver = false;
			this.browseElement.Shortcut = System.Windows.Forms.Shortcut.None;
			this.browseElement.Tag = null;
			this.browseElement.Text = "&Browse Folder";
			this.browseElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.browseElement.TooltipText = "Display the folder where the file is located";
			this.browseElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.DoBrowseFolder);
			// 
			// clearCompletedElement
			// 
			this.clearCompletedElement.Description = null;
			this.clearCompletedElement.DrawOnlyTextRegionIcon = false;
			this.clearCompletedElement.ImageBorder = 0;
			this.clearCompletedElement.Region = null;
			this.clearCompletedElement.RollOver = false;
			this.clearCompletedElement.Shortcut = System.Windows.Forms.Shortcut.None;
			this.clearCompletedElement.Tag = null;
			this.clearCompletedElement.Text = "&Clear Completed";
			this.clearCompletedElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.clearCompletedElement.TooltipText = "Clear completed uploads from the list.";
			this.clearCompletedElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnClearCompleted);
			// 
			// guiSwitchView
			// 
			this.guiSwitchView.Description = null;
			this.guiSwitchView.DrawOnlyTextRegionIcon = false;
			this.guiSwitchView.ImageBorder = 0;
			this.guiSwitchView.Region = null;
			this.guiSwitchView.RollOver = false;
			this.guiSwitchView.Shortcut = System.Windows.Forms.Shortcut.None;
			this.guiSwitchView.Tag = null;
			this.guiSwitchView.Text = "Switch View";
			this.guiSwitchView.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiSwitchView.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnViewModeClicked);
			// 
			// GUploadPanel
			// 
			this.Controls.Add(this.list);
			this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "GUploadPanel";
			this.Size = new System.Drawing.Size(336, 304);
			this.Controls.SetChildIndex(this.list, 0);
			this.Controls.SetChildIndex(this.toolbar, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region GIDrawSubItems Members
		/// <summary>
		///  Called by GList before drawing an item subitem
		/// </summary>
		/// <param name="list">Calling GList reference</param>
		/// <param name="itemIndex">Context item index</param>
		/// <param name="subItemIndex">Context subitem index</param>
		/// <param name="e">Calling paint event args</param>
		/// <param name="r">The subitem rectangle</param>
		/// <param name="inList">True if in inside GList client rectangle</param>
		/// <returns>True if the subitem was drawn by this routine</returns>
		public bool DrawGListSubItem(GList list, int itemIndex, int subItemIndex, PaintEventArgs e, Rectangle r, bool inList)
		{
			// Only the Progress column is custom-drawn; returning false lets GList draw the text.
			// While uploading, the bar is inset 6 px on each side and 10 px tall, centred
			// vertically: r = (0,0,72,18) gives (6,4,60,10).
			if (subItemIndex != (int)Columns.Progress)
				return false;

			UserUpload ul = this.list.Items[itemIndex].Tag as UserUpload;

			// if still uploading, draw the progress bar
			if (ul.IsUploading == true)
			{
				int percent = ul.PercentDone;

				Rectangle progr = new Rectangle(r.Left + 6, (r.Top + (r.Height / 2)) - 5, r.Width - 12, 10);
				GShareBrowser.PaintProgress(e, percent, progr, ul.ConnectionType);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Get the required subitem width of the specifid subitem
		/// </summary>
		/// <param name="list">Calling GList object</param>
		/// <param name="itemIndex">The context item index</param>
		/// <param name="subItemIndex">The context subitem index</param>
		/// <returns>The required pixel width</returns>
		public int GListSubItemWidth(GList list, int itemIndex, int subItemIndex)
		{
			// -1 for other columns; Progress reports its MinWidth so it never narrows below the
			// bar.
			if (subItemIndex != (int)Columns.Progress)
				return -1;
			return this.list.Columns[(int)Columns.Progress].MinWidth;
		}
		#endregion
		#region Image Size Slider Code
		private void OnSliderValueChanged(float v)
		{
			// Maps v in 0..1 to an image size of 60..200 by truncation; v = 0.5 gives 130.
			list.ImageSize = 60 + (int)(140 * v);
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Handler for the size changed event
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			// The list fills the panel below the kNAV_HEIGHT strip.
			if (this.list != null)
				this.list.Bounds = new Rectangle(0, this.kNAV_HEIGHT, this.ClientRectangle.Width, this.ClientRectangle.Height - this.kNAV_HEIGHT);
			base.OnSizeChanged (e);
		}

		private void DoOpen(object	sender, System.EventArgs e)
		{
			// Selections over 10 items need confirmation; only uploads that have an Item are
			// activated.
			if (this.list.SelectedTags.Count > 10)
			{
				DialogResult ret = EWM.MessageBox("You are about to open more than 10 files.\nAre you sure you want to continue ?", "Activation Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (ret != DialogResult.Yes)
				{
					return;
				}
			}
			foreach (UserUpload ul in this.list.SelectedTags)
			{
				if (ul != null)
				{
					IBrowseItem b = ul.Item;
					if (b != null)
						b.Activate(null, null, true, false);
				}
			}
		}
		private void OnListSelectionChanged()
		{
			// Open needs at least one selected row, Browse Folder exactly one.
			this.openElement.Enabled = (this.list.SelectedItems.Count > 0);
			this.browseElement.Enabled = (this.list.SelectedItems.Count == 1);
		}
		private void DoBrowseFolder(object sender, EventArgs e)
		{
			if (this.list.SelectedItems.Count != 1)
				return;

			// Only uploads whose Item is a SharedFile with a parent folder can be browsed.
			UserUpload ul = (this.list.SelectedItems[0] as GItem).Tag as UserUpload;
			SharedFile f = ul.Item as SharedFile;
			if (f != null && f.ParentFolder != null)
			{
				// show file
				App.AppInstance.PrimaryWindow.BrowseFolder(f.ParentFolder);
			}
		}
		/// <summary>
		/// Each click advances one step in a cycle: Details with LargeDetails off, then Details
		/// with it on, then Thumbnail without Gallery, then Thumbnail with Gallery, then back to
		/// the first state.
		/// </summary>
		private void OnViewModeClicked(object sender, EventArgs e)
		{
			using (this.list.GetUpdateContext())
			{
				if (this.list.ViewMode == GList.ViewModes.Details)
				{
					if (this.list.LargeDetails == false)
					{
						// last state switch from large thumbnails to details so go to small thumbnails:
						this.list.LargeDetails = true;
					}
					else
					{
						// last state was small thumbnails, go to large thumbnails:
						this.list.Gallery = false;
						this.list.ViewMode = GList.ViewModes.Thumbnail;
					}
				}
				else
				{
					// last state was some form of thumbnail: switch to gallery:
					if (this.list.Gallery == false)
					{
						this.list.Gallery = true;
					}
					else
					{
						// last state was gallery: switch to details:
						this.list.LargeDetails = false;
						this.list.ViewMode = GList.ViewModes.Details;
					}
				}
			}
		}
		private void OnClearCompleted(object sender, EventArgs e)
		{
			this.ClearCompleted();
		}
		private void OnAddContextMenuItems(ContextMenu m)
		{
			// Refreshes the Clear Completed state before the menu items are built from the
			// elements.
			this.clearCompletedElement.Enabled = (this.list.Items.Count > 0);

			
			m.MenuItems.Add("-");
			m.MenuItems.Add(this.openElement.GetMenuItem());
			m.MenuItems.Add(this.browseElement.GetMenuItem());

			m.MenuItems.Add("-");
			m.MenuItems.Add(this.clearCompletedElement.GetMenuItem());

		}
		private BriraRex.Forms.ToolTipInfo OnToolTipEvent(int item, int column)
		{
			BriraRex.Forms.ToolTipInfo ret = new BriraRex.Forms.ToolTipInfo();
			// Every item and column gets the same footer-only tooltip.
			ret.Footer = "Right-click for more options.";
			return ret;
		}
		private void OnAfterPaintThumbnails(GList list, int itemIndex, PaintEventArgs e, Rectangle r)
		{
			if (this.IsDisposed == true)
				return;

			UserUpload ul = list.Items[itemIndex].Tag as UserUpload;
			if (ul != null && ul.IsUploading == true)
			{
				// The bar sits kTINSET_LR in from each side, kPROGRESS (8) px tall, 1 px above the
				// thumbnail's bottom edge.
				Rectangle progr = new Rectangle(r.X + this.list.kTINSET_LR, (r.Bottom - kPROGRESS - 1) , r.Width - this.list.kTINSET_LR * 2, kPROGRESS);
				GShareBrowser.PaintProgress(e, ul.PercentDone, progr, ul.ConnectionType);
			}
		}

		private void OnActivateItems()
		{
			// double-click will cause the launch code execution
			this.DoOpen(null, System.EventArgs.Empty);
		}
		#endregion	

		#region GICompare
		/// <summary>
		/// Three-way helpers returning -1, 0 or 1; in the double version a NaN fails both tests and
		/// so compares equal.
		/// </summary>
		private static int Compare(int i1, int i2)
		{
			if (i1 < i2)
			{
				return -1;
			}
			if (i1 > i2)
			{
				return 1;
			}
			return 0;
		}
		private static int Compare(long i1, long i2)
		{
			if (i1 < i2)
			{
				return -1;
			}
			if (i1 > i2)
			{
				return 1;
			}
			return 0;
		}
		private static int Compare(double i1, double i2)
		{
			if (i1 < i2)
			{
				return -1;
			}
			if (i1 > i2)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Columns without a case (Status, ETA, Uploaded) compare equal and so do not order rows.
		/// File names compare case-insensitively, while nicknames and group names use a
		/// case-sensitive compare. A missing User or Group sorts after a present one.
		/// </summary>
		public int CompareGItems(GList list, GItem g1, GItem g2, int column)
		{
			UserUpload u1 = g1.Tag as UserUpload;
			UserUpload u2 = g2.Tag as UserUpload;
			if (u1 == null || u2 == null)
				return 0;

			Columns c = (Columns)column;
			switch (c)
			{
				// strings
			case Columns.FileName:
				return String.Compare(u1.Name, u2.Name, true);

				// floats 
			case Columns.Progress:
				return Compare(u1.PercentDone, u2.PercentDone);
			case Columns.Rate:
				return Compare(u1.KBps, u2.KBps);

				// longs
			case Columns.Size:
				return Compare(u1.Length, u2.Length);

				// dates
			case Columns.Started:
				return System.DateTime.Compare(u1.DateStarted, u2.DateStarted);
			case Columns.Completed:
				return System.DateTime.Compare(u1.DateCompleted, u2.DateCompleted);

			case Columns.User:
				if (u1.User == null)
				{
					if (u2.User == null)
						return 0;
					return 1;
				}
				if (u2.User == null)
					return -1;
				return String.Compare(u1.User.Nickname, u2.User.Nickname);
			case Columns.Group:
				if (u1.Group == null)
				{
					if (u2.Group == null)
						return 0;
					return 1;
				}
				if (u2.Group == null)
					return -1;
				return String.Compare(u1.Group.Name, u2.Group.Name);
			}
			return 0;
		}

		#endregion
	

		/// <summary>
		/// Profile pictures are drawn straight from the provider, so a repaint is forced, only in
		/// details mode.
		/// </summary>
		private void pilp_OnGroupImageChanged(Group g)
		{
			if (this.InvokeRequired)
			{
				ProfileImageProvider.GroupImageChangedDelegate d = new ProfileImageProvider.GroupImageChangedDelegate(this.pilp_OnGroupImageChanged);
				this.BeginInvoke(d, new object[]{g});
				return;
			}
			if (this.list.ViewMode == GList.ViewModes.Details)
				this.list.Invalidate();
		}

		private void pilp_OnUserImageChanged(User u)
		{
			if (this.InvokeRequired)
			{
				ProfileImageProvider.UserImageChangedDelegate d = new ProfileImageProvider.UserImageChangedDelegate(this.pilp_OnUserImageChanged);
				this.BeginInvoke(d, new object[]{u});
				return;
			}
			if (this.list.ViewMode == GList.ViewModes.Details)
				this.list.Invalidate();
		}

		/// <summary>
		/// Signature used to BeginInvoke the *Internal upload methods on the UI thread.
		/// </summary>
		protected delegate void UploadDelegate(UserUpload ul);

		#region Image Size Slider Code
		/// <summary>
		/// Inverse of the slider mapping: ImageSize 75 gives 15/140, about 0.107, and 200 gives 1.
		/// </summary>
		protected void SetSliderFromImageSize()
		{
			float rng = list.ImageSize - 60;
			this.sc.SliderValue = rng / 140.0f;
		}

		private void sc_ValueChanged(float v)
		{
			// Rounding keeps the round trip exact: 140 times 15/140 is 15, so ImageSize returns to
			// 75.
			list.ImageSize = 60 + (int)System.Math.Round(140 * v);
			list.Update();
		}

		private void OnListViewModeChanged(GList.ViewModes m)
		{
			this.sc.Visible = this.list.ViewMode == GList.ViewModes.Thumbnail;
		}
		#endregion
		#region User Setting Changes
		/// <summary>
		/// Shows or hides every held distributed upload after the setting changes. AddUpload finds
		/// each one already held, so the collection being iterated is not modified; rows that
		/// already exist are refreshed rather than duplicated.
		/// </summary>
		private void AppInstance_UserSettingsChanged()
		{
			if (this.IsDisposed == true)
				return;

			bool isAdding = BriraRex.Core.App.AppInstance.CurrentUserSetting.ShowDistributedUploads;
			using (this.list.GetUpdateContext())
			{
				if (isAdding == true)
				{
					foreach (UserUpload ul in this.distributedUploadItems)
					{
						this.AddUpload(ul);
					}
				}
				else
				{
					foreach (UserUpload ul in this.distributedUploadItems)
					{
						this.list.RemoveTag(ul);
					}
				}
			}
		}
		#endregion

	}
}
