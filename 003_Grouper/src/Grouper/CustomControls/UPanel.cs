/*
 * Shows the logged-in user's uploads in a sortable list that has a details view and a thumbnail
 * view, plus a toolbar and a context menu. On login it fetches that user's upload collection and
 * adds one row per visible upload, tagged with the upload object. It then subscribes to the
 * collection's start, update and close events and restores the saved list layout. On logout it
 * unsubscribes and stores the layout in the user's settings. Upload and image events may arrive
 * off the UI thread, so they are re-posted with BeginInvoke before they touch the list. The panel
 * is also the list's sub-item renderer, which draws progress bars, and its custom comparer for
 * sorting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Grouper.CustomControls
{
	public class UPanel : PrimaryPanel, GIDrawSubItems, GICompare
	{
#region member variables
		private System.ComponentModel.IContainer components = null;
		private GList list;
		private SliderControl sliderControl;
		private BitmapPanel bitmapPanel2;
		private BitmapButton viewModeButton;
		private BitmapButton browseButton;
		private BitmapPanel bitmapPanel1;
		private BitmapButton clearCompletedButton;
		private BitmapButton openButton;
		/// <summary>
		/// Each GUIElement carries one command's text, tooltip and click handler. Init attaches it
		/// to a toolbar button and OnAddContextMenuItems turns it into a menu item, so the panel
		/// enables a command by setting the element's Enabled, never the button's.
		/// </summary>
		private GUIElement openElement;
		private GUIElement browseElement;

		private GUIElement clearCompletedElement;
		private GUIElement smallLargeElement;
		/// <summary>
		/// Selects kSMALL_SIZE or kLARGE_SIZE rows in SetItemHeight. Init sets it to false, and
		/// each login recomputes it from the restored ItemHeight.
		/// </summary>
		protected bool smallMode = true;

		protected const int kSMALL_SIZE = 20;
		protected const int kLARGE_SIZE = 35;

		protected SysImageListProvider silp;
		protected LocalFileImageProvider lfip;

		protected SysImageListProvider lilp;

		/// <summary>
		/// These indexes must match the order in which SetItemImage adds providers. silp is index 0
		/// of DetailsModeImageProviders, while lilp, lfip and pilp are indexes 0, 1 and 2 of
		/// ThumbnailModeImageProviders, which is why kSILP and kLILP share the value 0.
		/// </summary>
		protected const int kSILP = 0;
		protected const int kLILP = 0;
		protected const int kLFIP = 1;

		protected ProfileImageProvider pilp;
		protected const int kPILP = 2;
		protected const int kPROFILE_SIZE = 33;

		/// <summary>
		/// Pixel height of the progress bar painted along the bottom of each thumbnail.
		/// </summary>
		protected const int kPROGRESS = 8;

		/// <summary>
		/// Set on each login; its events are detached again on logout.
		/// </summary>
		private Grouper.Sharing.UserUploads _uploads;

		private System.Drawing.Brush sbProgressNonLAN = new SolidBrush(UIPalette.Singleton.ItemText);
		private System.Drawing.Brush sbProgressLAN = new SolidBrush(UIPalette.Singleton.OrangeSelection);
		private Pen bpProgress = new Pen(UIPalette.Singleton.ItemText, 1f);
#endregion
		/// <summary>
		/// InitializeComponent must run first because Init uses list, the buttons and the elements
		/// it creates.
		/// </summary>
		public UPanel()
		{
			InitializeComponent();
			Init();
		}

		protected void Init()
		{
			SetDefaultColumns();

			// smallMode is set to false before SetItemHeight, so rows start 35 pixels high.
			list.GridStyle = GList.GridStyles.Vertical;

			smallMode = false;
			SetItemHeight();

			// In the designer, stop before any application-wide events are wired or the current
			// user is read.
			if (DesignMode)
				return;

			openElement.AddControl(openButton);
			browseElement.AddControl(browseButton);
			clearCompletedElement.AddControl(clearCompletedButton);

			BriraRex.Core.App.AppInstance.LocalUserLoginEvent += new BriraRex.Core.App.LocalUserLoginEventHandler(this.AppInstance_LocalUserLoginEvent);
			BriraRex.Core.App.AppInstance.UserProfileChanged += new BriraRex.Core.App.UserProfileChangedHandler(this.AppInstance_UserProfileChanged);
			BriraRex.Core.App.AppInstance.GroupProfileChanged += new BriraRex.Core.App.GroupProfileChangedHandler(this.AppInstance_GroupProfileChanged);

			Grouper.Network.User u = BriraRex.Core.App.AppInstance.CurrentUser;
			// If a user is already logged in when the panel is built, replay a login so the list
			// fills at once instead of waiting for the next login event.
			if (u != null)
				AppInstance_LocalUserLoginEvent(null, new BriraRex.Core.App.LocalUserLoginEventArgs(u, true, false));

			// Run the handlers once by hand so slider visibility, command states, image size and
			// the view button match the starting state.
			sliderControl.Visible = list.ViewMode == GList.ViewModes.Thumbnail;
			OnListSelectionChanged();
			OnSliderValueChanged(sliderControl.SliderValue);
			OnListViewModeChanged(list.ViewMode);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Each value is the column's index in list.Columns and in every item's SubItems, because
		/// SetDefaultColumns adds one column per value starting at 0: FileName is 0, Group is 10
		/// and __LAST is 11. Reordering the values moves texts into different columns.
		/// </summary>
		private enum Columns
		{
			FileName = 0,
			Status = Columns.FileName+1,
			Progress = Columns.Status+1,
			Rate = Columns.Progress+1,
			ETA = Columns.Rate+1,
			Uploaded = Columns.ETA+1,			
			Size = Columns.Uploaded+1,
			Started = Columns.Size+1,
			Completed = Columns.Started+1,
			User = Columns.Completed+1,
			Group = Columns.User+1,
			__LAST = Columns.Group+1,
		}

		/// <summary>
		/// The header text defaults to the enum name, the width to 70, the minimum width to 32 and
		/// the alignment to centered, and the switch overrides these per column. For example,
		/// Progress gets width 72 and MinWidth 72, which GListSubItemWidth later reports. It also
		/// registers the panel as renderer so DrawGListSubItem is called.
		/// </summary>
		protected void SetDefaultColumns()
		{
			list.SubItemRenderer = this;

			// The column changes are grouped in one update context that ends when the using block
			// disposes it.
			using (list.GetUpdateContext())
			{
				for (int i=0; i<(int)Columns.__LAST; i++)
				{
					Columns col = (Columns)i;
					string text = col.ToString();
					int width = 70;
					// -1 means no override; the column then gets a minimum width of 32 below.
					int minwidth = -1;
					bool center = true;

					switch (col)
					{
						case Columns.FileName:
							text = "Name";
							width = 150;
							center = false;
							break;
					
						case Columns.Status:
							center = false;
							break;

						case Columns.Progress:
							width = 72;
							minwidth = width;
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
							minwidth = width;
							center = false;
							break;

						case Columns.Group:
							width = 89;
							minwidth = width;
							center = false;
							break;
					}

					GColumn c = new GColumn(text);
					c.Width = width;
					if (minwidth != -1)
						c.MinWidth = minwidth;
					else
						c.MinWidth = 32;
					
					c.TextAlignment = center ? System.Drawing.StringAlignment.Center : System.Drawing.StringAlignment.Near;

					list.Columns.Add(c);
				}

				// SetItemHeight indexes the FileName, Group and User columns, so it must run after
				// they are added.
				SetItemHeight();
			}
		}

		/// <summary>
		/// Rows are 20 pixels high in small mode and 35 otherwise. The three columns that show
		/// images switch to large images only when the mode is not small.
		/// </summary>
		protected void SetItemHeight()
		{
			using (list.GetUpdateContext())
			{
				list.ItemHeight = (smallMode ? kSMALL_SIZE : kLARGE_SIZE);
				list.Columns[(int)Columns.FileName].LargeImages = !smallMode;
				list.Columns[(int)Columns.Group].LargeImages = !smallMode;
				list.Columns[(int)Columns.User].LargeImages = !smallMode;
			}
		}



		/// <summary>
		/// Serves both as add and as refresh. An upload already in the list is found by its tag and
		/// rewritten, so a repeated start event does not create a duplicate row. Uploads hidden by
		/// Clear Completed are skipped.
		/// </summary>
		protected void AddUpload(Grouper.Sharing.UserUpload ul)
		{
			if (ul.Visible == false)
				return;

			GItem gitem = list.FindTag(ul);

			using (list.GetUpdateContext())
			{
				if (gitem == null)
				{
					// Adding to an empty list is the moment Clear Completed becomes usable. The
					// other paths recompute the state from the item count.
					if (list.Items.Count == 0)
						clearCompletedElement.Enabled = true;

					// The upload object is the row's tag. FindTag, RemoveTag, sorting and every
					// handler use it to map a row back to its upload.
					gitem = new GItem(ul.Item.Name, ul);
					list.Items.Add(gitem);
				}

				SetItemImage(gitem);

				gitem.SubItems[(int)Columns.Progress].Text = ul.ProgressString;
				gitem.SubItems[(int)Columns.Status].Text = ul.Status;
				gitem.SubItems[(int)Columns.Uploaded].Text = ul.UploadedString;
				gitem.SubItems[(int)Columns.Rate].Text = ul.KBpsString;
				gitem.SubItems[(int)Columns.ETA].Text = ul.ETAString;
				gitem.SubItems[(int)Columns.Size].Text = ul.LengthString;
				gitem.SubItems[(int)Columns.Started].Text = ul.DateStartedString;
				gitem.SubItems[(int)Columns.Completed].Text = ul.DateCompletedString;
				// Peer uploads show the peer's nickname; every other upload shows a fixed website
				// label.
				gitem.SubItems[(int)Columns.User].Text = (ul is Grouper.Sharing.UserP2PUpload) ? (ul as Grouper.Sharing.UserP2PUpload).User.Nickname : "Grouper Website";
				gitem.SubItems[(int)Columns.Group].Text = ul.Group.Name;
			}
		}

		/// <summary>
		/// On first use it creates the four image providers and adds them in the order the
		/// k-constants expect. It gives the name column a small system icon for details view and a
		/// large system icon for thumbnails. The large icon is replaced by a local file preview
		/// once lfip has one. Group and user profile images come from pilp, and a user image is
		/// added only for peer uploads.
		/// </summary>
		protected void SetItemImage(GItem item)
		{
			using (list.GetUpdateContext())
			{
				Grouper.Sharing.UserUpload ul = item.Tag as Grouper.Sharing.UserUpload;

				if (silp == null)
				{
					silp = new SysImageListProvider();
					silp.ImageListSize = SysImageListSize.smallIcons;
					silp.IconSize = new System.Drawing.Size(16,16);
					list.DetailsModeImageProviders.Add(silp);
				}

				if (lilp == null)
				{
					lilp = new SysImageListProvider();
					lilp.ImageListSize = SysImageListSize.largeIcons;
					lilp.IconSize = new System.Drawing.Size(32, 32);
					list.ThumbnailModeImageProviders.Add(lilp);
				}

				if (lfip == null)
				{
					lfip = new LocalFileImageProvider();
					// Subscribed once, when the provider is created, so preview images that finish
					// later still reach their rows.
					lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
					list.ThumbnailModeImageProviders.Add(lfip);
				}

				if (pilp == null)
				{
					pilp = new ProfileImageProvider();
					pilp.DisplaySize = new System.Drawing.Size(kPROFILE_SIZE, kPROFILE_SIZE);
					pilp.OnGroupImageChanged += new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged);
					pilp.OnUserImageChanged +=new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged);
					list.ThumbnailModeImageProviders.Add(pilp);
				}

				string path = (ul.Item as Grouper.Sharing.SharedFile).LocalPath;
				item.SubItems[(int)Columns.FileName].DetailsModeImageIndexes[0] = new GImageIndex(kSILP, silp.IconIndex(path, false));
				item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLILP, lilp.IconIndex(path, true));

				// -1 means no preview is ready yet. The large system icon then stays until
				// lfip_OnImageReady supplies the index.
				int index = lfip.Add(path, item);
				if (index != -1)
					item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, index);

				item.SubItems[(int)Columns.Group].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, pilp.AddGroup(ul.Group)));

				if (ul is Grouper.Sharing.UserP2PUpload)
					item.SubItems[(int)Columns.User].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, pilp.AddUser((ul as Grouper.Sharing.UserP2PUpload).User)));
			}
		}

		/// <summary>
		/// When called on a worker thread it re-posts itself to the UI thread with the same
		/// arguments and returns. The row may have been removed in the meantime by Clear Completed
		/// or a logout, so it updates only rows still in the list.
		/// </summary>
		private void lfip_OnImageReady(int index, object item)
		{
			GItem gitem = item as GItem;
			if (InvokeRequired)
			{
				object[] args = {index, gitem};
				BeginInvoke(new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady), args);
				return;
			}

			if (list.Items.Contains(gitem))
				gitem.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, index);
		}

		public Grouper.Sharing.SharingManager SharingManager
		{
			get { return BriraRex.Core.App.AppInstance.SharingManager; }
		}

		/// <summary>
		/// The list is emptied on both login and logout. Logout detaches the previous collection's
		/// handlers and saves the list layout string into that user's settings. Login fills the
		/// list before subscribing, then restores the layout.
		/// </summary>
		private void AppInstance_LocalUserLoginEvent(object sender, BriraRex.Core.App.LocalUserLoginEventArgs args)
		{
			list.Clear();

			if (args.Login == false)
			{
				if (_uploads != null)
				{
					_uploads.UploadUpdateEvent -= new Grouper.Sharing.UserUploads.UploadEventHandler(this._uploads_UploadUpdateEvent);
					_uploads.UploadCloseEvent -= new Grouper.Sharing.UserUploads.UploadEventHandler(this._uploads_UploadCloseEvent);
					_uploads.UploadStartEvent -= new Grouper.Sharing.UserUploads.UploadEventHandler(this._uploads_UploadStartEvent);
				}

				if (args.User != null)
				{
					Grouper.Sharing.UserSettings us = SharingManager.HostSettings.GetUserSettings(args.User);
					if (us != null)
						us.UploadsStateString = list.GetStateString();
				}
			}
			else
			{
				_uploads = SharingManager.GetUploads(args.User);

				foreach (Grouper.Sharing.UserUpload ul in new Grouper.WebClientUtils.Set(_uploads.Uploads))
					AddUpload(ul);

				// Recomputed here because AddUpload enables the command only when the first row is
				// added.
				clearCompletedElement.Enabled = (list.Items.Count>0);

				_uploads.UploadUpdateEvent += new Grouper.Sharing.UserUploads.UploadEventHandler(this._uploads_UploadUpdateEvent);
				_uploads.UploadCloseEvent += new Grouper.Sharing.UserUploads.UploadEventHandler(this._uploads_UploadCloseEvent);
				_uploads.UploadStartEvent += new Grouper.Sharing.UserUploads.UploadEventHandler(this._uploads_UploadStartEvent);

				list.SetStateString(BriraRex.Core.App.AppInstance.CurrentUserSetting.UploadsStateString, true);

				// A restored height of 20 keeps small mode. Any other height, such as the designer
				// default of 19, turns small mode off, and SetItemHeight then forces 35.
				smallMode = (list.ItemHeight == kSMALL_SIZE);
				SetItemHeight();
			}
		}

		/// <summary>
		/// Signature used to post upload events to the UI thread.
		/// </summary>
		protected delegate void UploadDelegate(Grouper.Sharing.UserUpload ul);

		/// <summary>
		/// Marshals to the UI thread before touching the list.
		/// </summary>
		private void _uploads_UploadUpdateEvent(Grouper.Sharing.UserUpload ul)
		{
			if (InvokeRequired)
			{
				object[] args = {ul};
				BeginInvoke(new UploadDelegate(UploadUpdateInternal), args);
			}
			else
				UploadUpdateInternal(ul);
		}

		protected void UploadUpdateInternal(Grouper.Sharing.UserUpload ul)
		{
			// this can be called before the item is added to the list, so, 
			// if we call list.FindTag() and it's not found, we don't execute 
			// the rest of the function...and we let it drop because the update 
			// will happen later on
			GItem gitem = list.FindTag(ul);
			if (gitem == null)
				return;

			// Any exception while the texts are set is ignored; the next update event rewrites the
			// same columns.
			try
			{
				using (list.GetUpdateContext())
				{
					gitem.SubItems[(int)Columns.Progress].Text = ul.ProgressString;
					gitem.SubItems[(int)Columns.Status].Text = ul.Status;
					gitem.SubItems[(int)Columns.Uploaded].Text = ul.UploadedString;
					gitem.SubItems[(int)Columns.Completed].Text = ul.DateCompletedString;
					gitem.SubItems[(int)Columns.Rate].Text = ul.KBpsString;
					gitem.SubItems[(int)Columns.ETA].Text = ul.ETAString;
				}
			}
			catch
			{
			}
		}

		protected void _uploads_UploadCloseEvent(Grouper.Sharing.UserUpload ul)
		{
			if (InvokeRequired)
			{
				object[] args = {ul};
				BeginInvoke(new UploadDelegate(UploadClosedInternal), args);
			}
			else
				UploadClosedInternal(ul);
		}

		/// <summary>
		/// Writes the final progress, status and amount, and blanks rate and ETA because nothing is
		/// transferring any more. Uploads without a row are ignored.
		/// </summary>
		protected void UploadClosedInternal(Grouper.Sharing.UserUpload ul)
		{
			GItem gitem = list.FindTag(ul);
			if (gitem == null)
				return;

			using (list.GetUpdateContext())
			{
				gitem.SubItems[(int)Columns.Progress].Text = ul.ProgressString;
				gitem.SubItems[(int)Columns.Status].Text = ul.Status;
				gitem.SubItems[(int)Columns.Uploaded].Text = ul.UploadedString;
				gitem.SubItems[(int)Columns.Rate].Text = "";
				gitem.SubItems[(int)Columns.ETA].Text = "";
			}
		}

		protected void _uploads_UploadStartEvent(Grouper.Sharing.UserUpload ul)
		{
			if (InvokeRequired)
			{
				object[] args = {ul};
				BeginInvoke(new UploadDelegate(UploadStartedInternal), args);
			}
			else
				UploadStartedInternal(ul);
		}

		/// <summary>
		/// AddUpload adds the row, or refreshes it if the upload is already listed.
		/// </summary>
		protected void UploadStartedInternal(Grouper.Sharing.UserUpload ul)
		{
			AddUpload(ul);
		}

		/// <summary>
		/// Only peer-upload rows whose user is the changed user get the new nickname. Rows showing
		/// the website label are untouched.
		/// </summary>
		private void AppInstance_UserProfileChanged(object sender, Grouper.Network.User user, XmlDocument docChanges)
		{
			using (list.GetUpdateContext())
			{
				foreach (GItem item in list.Items)
				{
					Grouper.Sharing.UserP2PUpload ul = item.Tag as Grouper.Sharing.UserP2PUpload;

					if (ul != null && ul.User == user)
					{
						item.SubItems[(int)Columns.User].Text = user.Nickname;
					}
				}
			}
		}

		/// <summary>
		/// Rewrites the Group column of each row whose upload belongs to the changed group.
		/// </summary>
		private void AppInstance_GroupProfileChanged(object sender, Grouper.Network.Group group, XmlDocument docChanges)
		{
			using (list.GetUpdateContext())
			{
				foreach (GItem item in list.Items)
				{
					Grouper.Sharing.UserUpload ul = item.Tag as Grouper.Sharing.UserUpload;

					if (ul != null && ul.Group == group)
					{
						item.SubItems[(int)Columns.Group].Text = group.Name;
					}
				}
			}
		}



		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.list = new Grouper.CustomControls.GList();
			this.sliderControl = new SliderControl();
			this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
			this.viewModeButton = new Grouper.CustomControls.BitmapButton();
			this.browseButton = new Grouper.CustomControls.BitmapButton();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.clearCompletedButton = new Grouper.CustomControls.BitmapButton();
			this.openButton = new Grouper.CustomControls.BitmapButton();
			this.openElement = new Grouper.CustomControls.GUIElement();
			this.browseElement = new Grouper.CustomControls.GUIElement();
			this.clearCompletedElement = new Grouper.CustomControls.GUIElement();
			this.smallLargeElement = new Grouper.CustomControls.GUIElement();
			this.SuspendLayout();
			// 
			// list
			// 
			this.list.AllowColumnReorder = true;
			this.list.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.list.CustomComparer = this;
			this.list.DrawSubItemImageMoreDetails = false;
			this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Vertical;
			this.list.HeaderHeight = 19;
			this.list.ImageSize = 75;
			this.list.ItemHeight = 19;
			this.list.KeepOne = false;
			this.list.Location = new System.Drawing.Point(0, 19);
			this.list.MultiSelect = true;
			this.list.Name = "list";
			this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
			this.list.ShowColumnHeaders = true;
			this.list.Size = new System.Drawing.Size(288, 199);
			this.list.SortColumn = -1;
			this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.Up;
			this.list.SubItemRenderer = null;
			this.list.TabIndex = 0;
			this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			this.list.OnAfterPaintThumbnail += new Grouper.CustomControls.GList.GList_AfterPaintThumbnail(this.OnAfterPaintThumbnails);
			this.list.OnViewModeChanged += new Grouper.CustomControls.GList.GList_ViewModeChanged(this.OnListViewModeChanged);
			this.list.OnAddContextMenuItems += new Grouper.CustomControls.GList.GList_AddContextMenuItems(this.OnAddContextMenuItems);
			this.list.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.OnListSelectionChanged);
			this.list.ToolTipEvent += new Grouper.CustomControls.GList.GList_ToolTipDelegate(this.OnToolTipEvent);
			this.list.ActivateItems += new GList.GList_ActivationDelegate(this.OnActivateItems);
			// 
			// sliderControl
			// 
			this.sliderControl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.sliderControl.BackColor = System.Drawing.Color.Transparent;
			this.sliderControl.Location = new System.Drawing.Point(175, 3);
			this.sliderControl.Name = "sliderControl";
			this.sliderControl.Size = new System.Drawing.Size(113, 13);
			this.sliderControl.SliderValue = 0F;
			this.sliderControl.SmallSlider = false;
			this.sliderControl.TabIndex = 25;
			this.sliderControl.TooltipText = "Slide to increase and decrease thumbnail";
			this.sliderControl.ValueChanged += new Grouper.CustomControls.SliderControl.OnValueChanged(this.OnSliderValueChanged);
			// 
			// bitmapPanel2
			// 
			this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
			this.bitmapPanel2.Location = new System.Drawing.Point(62, 3);
			this.bitmapPanel2.Name = "bitmapPanel2";
			this.bitmapPanel2.PictureID = "DbtnTransDiv.png";
			this.bitmapPanel2.Size = new System.Drawing.Size(2, 13);
			this.bitmapPanel2.TabIndex = 31;
			// 
			// viewModeButton
			// 
			this.viewModeButton.BackColor = System.Drawing.Color.Transparent;
			this.viewModeButton.ForceDown = false;
			this.viewModeButton.Location = new System.Drawing.Point(68, 3);
			this.viewModeButton.Name = "viewModeButton";
			this.viewModeButton.PictureID = "DbtnListview.png";
			this.viewModeButton.Size = new System.Drawing.Size(14, 14);
			this.viewModeButton.TabIndex = 30;
			this.viewModeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.viewModeButton.UserClicked += new System.EventHandler(this.OnViewModeClicked);
			// 
			// browseButton
			// 
			this.browseButton.BackColor = System.Drawing.Color.Transparent;
			this.browseButton.Enabled = false;
			this.browseButton.ForceDown = false;
			this.browseButton.Location = new System.Drawing.Point(22, 3);
			this.browseButton.Name = "browseButton";
			this.browseButton.PictureID = "DbtnTransBrowse.png";
			this.browseButton.Size = new System.Drawing.Size(14, 14);
			this.browseButton.TabIndex = 29;
			this.browseButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
			this.bitmapPanel1.Location = new System.Drawing.Point(40, 3);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "DbtnTransDiv.png";
			this.bitmapPanel1.Size = new System.Drawing.Size(2, 13);
			this.bitmapPanel1.TabIndex = 28;
			// 
			// clearCompletedButton
			// 
			this.clearCompletedButton.BackColor = System.Drawing.Color.Transparent;
			this.clearCompletedButton.Enabled = false;
			this.clearCompletedButton.ForceDown = false;
			this.clearCompletedButton.Location = new System.Drawing.Point(46, 3);
			this.clearCompletedButton.Name = "clearCompletedButton";
			this.clearCompletedButton.PictureID = "DbtnTransClearAll.png";
			this.clearCompletedButton.Size = new System.Drawing.Size(14, 14);
			this.clearCompletedButton.TabIndex = 27;
			this.clearCompletedButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// openButton
			// 
			this.openButton.BackColor = System.Drawing.Color.Transparent;
			this.openButton.Enabled = false;
			this.openButton.ForceDown = false;
			this.openButton.Location = new System.Drawing.Point(4, 3);
			this.openButton.Name = "openButton";
			this.openButton.PictureID = "DbtnTransOpen.png";
			this.openButton.Size = new System.Drawing.Size(14, 14);
			this.openButton.TabIndex = 26;
			this.openButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// openElement
			// 
			this.openElement.Description = null;
			this.openElement.DrawOnlyTextRegionIcon = false;
			this.openElement.ImageBorder = 0;
			this.openElement.IsTextBitmapped = false;
			this.openElement.Region = null;
			this.openElement.RollOver = false;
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
			this.browseElement.IsTextBitmapped = false;
			this.browseElement.Region = null;
			this.browseElement.RollOver = false;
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
			this.clearCompletedElement.IsTextBitmapped = false;
			this.clearCompletedElement.Region = null;
			this.clearCompletedElement.RollOver = false;
			this.clearCompletedElement.Tag = null;
			this.clearCompletedElement.Text = "&Clear Completed";
			this.clearCompletedElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.clearCompletedElement.TooltipText = "Clear completed uploads from the list.";
			this.clearCompletedElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnClearCompleted);
			// 
			// smallLargeElement
			// 
			this.smallLargeElement.Description = null;
			this.smallLargeElement.DrawOnlyTextRegionIcon = false;
			this.smallLargeElement.ImageBorder = 0;
			this.smallLargeElement.IsTextBitmapped = false;
			this.smallLargeElement.Region = null;
			this.smallLargeElement.RollOver = false;
			this.smallLargeElement.Tag = null;
			this.smallLargeElement.Text = null;
			this.smallLargeElement.TextRegionSize = new System.Drawing.Size(0, 0);
			this.smallLargeElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnSmallLargeClicked);
			// 
			// UPanel
			// 
			this.Controls.Add(this.bitmapPanel2);
			this.Controls.Add(this.viewModeButton);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.bitmapPanel1);
			this.Controls.Add(this.clearCompletedButton);
			this.Controls.Add(this.openButton);
			this.Controls.Add(this.sliderControl);
			this.Controls.Add(this.list);
			this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "UPanel";
			this.Size = new System.Drawing.Size(288, 218);
			this.ResumeLayout(false);
		}
		#endregion

		#region GList
		/// <summary>
		/// Called by the list for every cell. It returns true only after it has painted a Progress
		/// cell for an upload in progress; false lets the list draw the cell text instead. The bar
		/// is inset 6 pixels on each side and is 10 pixels high, centered vertically. For r =
		/// (0,0,72,35) the bar is (6,12,60,10).
		/// </summary>
		public bool DrawGListSubItem(GList list, int itemIndex, int subItemIndex, System.Windows.Forms.PaintEventArgs e, System.Drawing.Rectangle r, bool inList)
		{
			if (subItemIndex != (int)Columns.Progress)
				return false;

			Grouper.Sharing.UserUpload u = this.list.Items[itemIndex].Tag as Grouper.Sharing.UserUpload;

			if (u.IsUploading)
			{
				int percent = u.PercentDone;
				Rectangle pr = new Rectangle(r.Left + 6, r.Top + r.Height/2 - 5, r.Width - 12, 10);
				ShareBrowser.PaintProgress(e, percent, pr, u.ConnectionType == Grouper.Network.ConnectionTypes.LAN);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only the Progress column reports a width, its MinWidth of 72; every other column gets
		/// -1.
		/// </summary>
		public int GListSubItemWidth(GList list, int itemIndex, int subItemIndex)
		{
			if (subItemIndex != (int)Columns.Progress)
				return -1;

			return this.list.Columns[(int)Columns.Progress].MinWidth;
		}

		/// <summary>
		/// The slider shows only in thumbnail view. The button shows the icon and tooltip of the
		/// view it would switch to.
		/// </summary>
		private void OnListViewModeChanged(GList.ViewModes m)
		{
			sliderControl.Visible = (m == GList.ViewModes.Thumbnail);

			switch (list.ViewMode)
			{
				case GList.ViewModes.Details:
					viewModeButton.PictureID = "DbtnIconview.png";
					viewModeButton.TooltipText = "Show uploaded files in thumbnail mode";
					break;

				case GList.ViewModes.Thumbnail:
					viewModeButton.PictureID = "DbtnListview.png";
					viewModeButton.TooltipText = "Show uploaded files in details mode";
					break;
			}
		}
		#endregion

		/// <summary>
		/// Maps the slider value to the thumbnail size: 0 gives 75, 0.5 gives 75 + 62 = 137, and 1
		/// gives 200.
		/// </summary>
		private void OnSliderValueChanged(float v)
		{
			list.ImageSize = 75 + (int)(125 * v);
		}

		#region ContextMenu
		/// <summary>
		/// Activates the item behind each selected upload; null tags are skipped.
		/// </summary>
		private void DoOpen(object sender, System.EventArgs e)
		{
			foreach (Grouper.Sharing.UserUpload u in list.SelectedTags)
			{
				if (u != null)
				{
					Grouper.Sharing.IBrowseItem item = u.Item;
					item.Activate(null, null, true, false);
				}
			}
		}

		/// <summary>
		/// Open needs at least one selected row; Browse needs exactly one.
		/// </summary>
		private void OnListSelectionChanged()
		{
			openElement.Enabled = (list.SelectedItems.Count>0);
			browseElement.Enabled = (list.SelectedItems.Count==1);
		}

		/// <summary>
		/// Opens the parent folder of the single selected upload in the main window. Nothing
		/// happens if the item is not a shared file or has no parent folder.
		/// </summary>
		private void DoBrowseFolder(object sender, System.EventArgs e)
		{
			if (list.SelectedItems.Count != 1)
				return;

			Grouper.Sharing.UserUpload u = (list.SelectedItems[0] as GItem).Tag as Grouper.Sharing.UserUpload;
			Grouper.Sharing.SharedFile sf = u.Item as Grouper.Sharing.SharedFile;
			if (sf != null && sf.ParentFolder != null)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.BrowseFolder(sf.ParentFolder);
			}
		}

		private void OnViewModeClicked(object sender, System.EventArgs e)
		{
			list.ViewMode = (list.ViewMode == GList.ViewModes.Thumbnail) ? GList.ViewModes.Details : GList.ViewModes.Thumbnail;
		}

		/// <summary>
		/// Marks each completed upload invisible before removing its row, so a later AddUpload from
		/// a login or start event skips it and does not bring it back.
		/// </summary>
		private void OnClearCompleted(object sender, System.EventArgs e)
		{
			foreach (Grouper.Sharing.UserUpload u in list.Tags)
			{
				if (u != null)
				{
					if (u.IsCompleted)
					{
						u.Visible = false;
						list.RemoveTag(u);
					}
				}
			}

			clearCompletedElement.Enabled = (list.Items.Count>0);
		}

		/// <summary>
		/// Builds the menu as a separator and then, in details view only, a size toggle labeled
		/// with the size it switches to, followed by Open, Browse and Clear Completed.
		/// </summary>
		private void OnAddContextMenuItems(System.Windows.Forms.ContextMenu m)
		{
			clearCompletedElement.Enabled = (list.Items.Count>0);

			m.MenuItems.Add("-");

			if (list.ViewMode == GList.ViewModes.Details)
			{
				smallLargeElement.Text = smallMode ? "Large Images" : "Small Images";
				m.MenuItems.Add(smallLargeElement.GetMenuItem());

				m.MenuItems.Add("-");
			}

			m.MenuItems.Add(openElement.GetMenuItem());
			m.MenuItems.Add(browseElement.GetMenuItem());
			m.MenuItems.Add("-");
			m.MenuItems.Add(clearCompletedElement.GetMenuItem());
		}

		/// <summary>
		/// Flips the row size and applies it at once.
		/// </summary>
		private void OnSmallLargeClicked(object sender, System.EventArgs e)
		{
			smallMode = !smallMode;
			SetItemHeight();
		}

		/// <summary>
		/// A right-click on the panel itself opens the list's context menu at the click point.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				list.RunMainContextMenu(this, new System.Drawing.Point(e.X, e.Y));
			}
		}
		#endregion

		/// <summary>
		/// The three overloads return -1, 0 or 1. For the double version, NaN compares equal to any
		/// value, because both tests fail.
		/// </summary>
		private static int Compare(int i1, int i2)
		{
			if (i1 < i2)
				return -1;
			else if (i1 > i2)
				return 1;

			return 0;
		}

		private static int Compare(long i1, long i2)
		{
			if (i1 < i2)
				return -1;
			else if (i1 > i2)
				return 1;

			return 0;
		}

		private static int Compare(double i1, double i2)
		{
			if (i1 < i2)
				return -1;
			else if (i1 > i2)
				return 1;

			return 0;
		}

		/// <summary>
		/// Sorts on the raw values rather than the shown strings, so sizes and rates order by
		/// number. Names compare case-insensitively, while user and group names compare
		/// case-sensitively. Status, Uploaded and ETA are not handled and return 0, as do rows
		/// without an upload tag.
		/// </summary>
		public int CompareGItems(GList list, GItem g1, GItem g2, int column)
		{
			Grouper.Sharing.UserUpload u1 = g1.Tag as Grouper.Sharing.UserUpload;
			Grouper.Sharing.UserUpload u2 = g2.Tag as Grouper.Sharing.UserUpload;
			if (u1 == null || u2 == null)
				return 0;

			switch ((Columns)column)
			{
				case Columns.FileName:
					return String.Compare(u1.Item.Name, u2.Item.Name, true);

				case Columns.Progress:
					return Compare(u1.PercentDone, u2.PercentDone);

				case Columns.Rate:
					return Compare(u1.KBps, u2.KBps);

				case Columns.Size:
					return Compare(u1.Length, u2.Length);

				case Columns.Started:
					return DateTime.Compare(u1.DateStarted, u2.DateStarted);

				case Columns.Completed:
					return DateTime.Compare(u1.DateCompleted, u2.DateCompleted);

				case Columns.User:
					String s1 = (u1 is Grouper.Sharing.UserP2PUpload) ? (u1 as Grouper.Sharing.UserP2PUpload).User.Nickname : "Grouper Website";
					String s2 = (u2 is Grouper.Sharing.UserP2PUpload) ? (u2 as Grouper.Sharing.UserP2PUpload).User.Nickname : "Grouper Website";

					return String.Compare(s1, s2);

				case Columns.Group:
					return String.Compare(u1.Group.Name, u2.Group.Name);
			}

			return 0;
		}

		#region Various handlers
		/// <summary>
		/// Marshals to the UI thread and redraws the list only in details view.
		/// </summary>
		private void pilp_OnGroupImageChanged(Grouper.Network.Group g)
		{
			if (InvokeRequired)
			{
				object[] args = {g};
				BeginInvoke(new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged), args);
				return;
			}

			if (list.ViewMode == GList.ViewModes.Details)
				list.Invalidate();
		}

		/// <summary>
		/// Same pattern as pilp_OnGroupImageChanged, for user images.
		/// </summary>
		private void pilp_OnUserImageChanged(Grouper.Network.User u)
		{
			if (InvokeRequired)
			{
				object[] args = {u};
				BeginInvoke(new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged), args);
				return;
			}

			if (list.ViewMode == GList.ViewModes.Details)
				list.Invalidate();
		}

		/// <summary>
		/// Every cell gets the same footer; the item and column arguments are not used.
		/// </summary>
		private BriraRex.Forms.ToolTipInfo OnToolTipEvent(int item, int column)
		{
			BriraRex.Forms.ToolTipInfo ret = new BriraRex.Forms.ToolTipInfo();

			ret.Footer = "Right-click for more options.";

			return ret;
		}

		/// <summary>
		/// Draws an 8-pixel bar 1 pixel above the bottom edge, inset 6 pixels on each side. For r =
		/// (10,20,100,120), the bottom is 140 and the bar is (16,131,88,8).
		/// </summary>
		private void OnAfterPaintThumbnails(GList list, int itemIndex, System.Windows.Forms.PaintEventArgs e, System.Drawing.Rectangle r)
		{
			Grouper.Sharing.UserUpload u = list.Items[itemIndex].Tag as Grouper.Sharing.UserUpload;

			if (u != null && u.IsUploading)
			{
				Rectangle pr = new Rectangle(r.X + 6, r.Bottom - kPROGRESS - 1, r.Width-12, kPROGRESS);
				ShareBrowser.PaintProgress(e, u.PercentDone, pr, u.ConnectionType == Grouper.Network.ConnectionTypes.LAN);
			}
		}

		/// <summary>
		/// Asks for confirmation only when more than 10 rows are selected, so exactly 10 opens
		/// without a prompt. Any answer other than Yes cancels the whole activation.
		/// </summary>
		private void OnActivateItems()
		{
			if (list.SelectedTags.Count > 10)
			{
				DialogResult r = EWM.MessageBox(	"You are about to open more than 10 files.\nAre you sure you want to continue ?",
					"Activation Confirmation",
					MessageBoxButtons.YesNo, 
					MessageBoxIcon.Question);

				if (r != DialogResult.Yes)
					return;
			}

			foreach (Grouper.Sharing.UserUpload item in list.SelectedTags)
				BriraRex.Core.App.AppInstance.PrimaryWindow.View.ShareBrowser.ActivateItem(item.Item, false, null);
		}
		#endregion
	}

}
