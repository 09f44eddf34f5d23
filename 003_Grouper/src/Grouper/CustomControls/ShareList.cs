/*
 * Shows a set of browse items in a GList with Name and Owner columns, under a PrimaryPanel caption
 * that holds buttons for switching view mode and for selecting all or none, plus a slider that
 * sets thumbnail size. The constructor builds the child controls, adds the columns, syncs the
 * toolbar to the view mode, hooks list events and registers image providers with the list, in that
 * order. Each added item is given a type, folder or online-state icon and an owner profile
 * picture. In thumbnail mode, real thumbnails are requested only when an item is first painted.
 * Provider callbacks are moved onto the UI thread and applied only if the item is still in the
 * list.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Grouper.Network;
using Grouper.Sharing;
using BriraRex.Browsing;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	public class ShareList : PrimaryPanel
	{
		// columns by index
		const int kNAME = 0;
		/// <summary>
		/// These column indexes must match the order in which the constructor adds the columns.
		/// </summary>
		const int kOWNER = 1;

		#region GUI

		private BitmapButton selectNoneButton;
		private BitmapPanel sep2;
		private BitmapButton selectAllButton;
		private BitmapButton browserModeButton;
		private SliderControl sliderControl;

		private System.ComponentModel.Container components = null;
		public GList list;
		#endregion


		#region Image Management

		// local image providers
		protected SysImageListProvider smallIcons;
		protected SysImageListProvider largeIcons;
		protected ResourceImageProvider rip;
		protected SharedFileImageProvider rfip;
		protected LocalFileImageProvider lfip;
		/// <summary>
		/// Providers are added to the list's per-mode provider collections; the indexes returned by
		/// those adds are stored in the k..._PROVIDER fields and paired with an image index in each
		/// GImageIndex.
		/// </summary>
		protected ProfileImageProvider pilp;

		// custom indexes for image providers
		protected int kSMALL_ICON_PROVIDER;
		protected int kLARGE_ICON_PROVIDER;
		protected int kSMALL_RES_PROVIDER;
		protected int kLARGE_RES_PROVIDER;
		protected int kLARGE_LOCAL_PROVIDER;
		protected int kLARGE_REMOTE_PROVIDER;
		protected int kPROFILE_PROVIDER;

		protected GImageIndex kLOCAL_SMALL_INDEX;
		protected GImageIndex kLOCAL_LARGE_INDEX;
		protected GImageIndex kREMOTE_SMALL_INDEX;
		protected GImageIndex kREMOTE_LARGE_INDEX;
		protected GImageIndex kREMOTE_OFFLINE_SMALL_INDEX;
		protected GImageIndex kREMOTE_OFFLINE_LARGE_INDEX;

		#endregion


		#region GImage Indexes (by name)

		// columns
		protected int kICON_D = 0;
		/// <summary>
		/// Names ending in _D are slots in a subitem's details-mode image index array; names ending
		/// in _T are slots in its thumbnail-mode array.
		/// </summary>
		protected int kICON_T = 0;

		protected int kSTATUS_D = 0;
		protected int kSTATUS_T = 1;

		protected int kNEW_D = 1;
		protected int kNEW_T = 2;

		protected int kSTAR_D = 0;
		protected int kSTAR_T = 3;

		protected int kDESC_D = 0;
		protected int kDESC_T = 4;

		// img providers
		protected int kPROFILE_D = 0;

		#endregion

		#region Image management structures

		/// <summary>
		/// Caches one profile image index per User and per Group, so each one is added to the
		/// profile provider only once.
		/// </summary>
		protected Hashtable userHash = new Hashtable();
		protected Hashtable groupHash = new Hashtable();

		// HashTable from file extension to ImageIndex
		protected Hashtable mapSmallIcons = new Hashtable();
		/// <summary>
		/// Keyed by the extension string exactly as Path.GetExtension returns it, so ".JPG" and
		/// ".jpg" are separate entries.
		/// </summary>
		protected Hashtable mapLargeIcons = new Hashtable();

		#endregion



		public ShareList()
		{
			// The designer layout must exist first, because everything below uses list,
			// sliderControl and browserModeButton.
			InitializeComponent();

			// can't set up anything at this point if in designer
			if (DesignMode)
				return;

			// add columns
			list.Columns.Add(new GColumn("Name", 200, StringAlignment.Near));
			list.Columns.Add(new GColumn("Owner", 200, StringAlignment.Near));

			// set columns to display large icons (only in thumbnail mode)
			list.Columns[kNAME].LargeImages = true;
			list.Columns[kOWNER].LargeImages = true;

			// init ctrls
			SetView();

			// wire up list events
			list.OnViewModeChanged += new GList.GList_ViewModeChanged(list_OnViewModeChanged);
			list.OnItemFirstPaint += new GList.GList_ItemFirstPaint(OnItemFirstPaint);

			// init slider value
			SetSliderFromImageSize();

			// init image management
			InitializeImageManagement();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public void AddItems(ICollection icolBrowseItem)
		{
			GItemBrowser gitem;
			foreach (IBrowseItem item in icolBrowseItem)
			{
				gitem = new GItemBrowser();
				gitem.Text = item.Name;
				gitem.Tag = gitem.GrouperItem = item;
				gitem.IsFolder = (item is IBrowseFolder) ? 1 : 0;
				// The owner goes in column 1, so each item needs a non-null Owner.
				gitem.SubItems[kOWNER].Text = item.Owner.Nickname;

				// set image
				SetItemImage(gitem);

				list.Items.Add(gitem);
			}
		}

	    public void AddItem(IBrowseItem item)
	    {
	        GItemBrowser gitem = new GItemBrowser();
	        gitem.Text = item.Name;
	        gitem.Tag = gitem.GrouperItem = item;
	        gitem.IsFolder = (item is IBrowseFolder) ? 1 : 0;
	        gitem.SubItems[kOWNER].Text = item.Owner.Nickname;

	        // set image
	        SetItemImage(gitem);

	        list.Items.Add(gitem);
	    }

		public void RemoveSelected()
		{
			// make local copy of all selected items
			ArrayList selectedItems = new ArrayList(list.SelectedItems);

			// remove each item from browser
			foreach (GItem item in selectedItems)
				list.Items.Remove(item);
		}

		#region Slider Logic


		protected void SetSliderFromImageSize()
		{
			// Maps an ImageSize in the range 60 to 200 onto a slider value from 0 to 1; the
			// designer's 75 gives 15 / 140, about 0.107.
			float fCurrent = (float)(list.ImageSize - 60);
			sliderControl.SliderValue = fCurrent / 140.0f;
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.selectNoneButton = new BitmapButton();
            this.sep2 = new BitmapPanel();
            this.selectAllButton = new BitmapButton();
            this.browserModeButton = new BitmapButton();
            this.sliderControl = new SliderControl();
            this.list = new GList();
            this.SuspendLayout();
            // 
            // selectNoneButton
            // 
            this.selectNoneButton.BackColor = System.Drawing.Color.Transparent;
            this.selectNoneButton.Location = new System.Drawing.Point(51, 3);
            this.selectNoneButton.Name = "selectNoneButton";
            this.selectNoneButton.PictureID = "DbtnUnSelectAll.png";
            this.selectNoneButton.Size = new System.Drawing.Size(14, 14);
            this.selectNoneButton.TabIndex = 33;
            this.selectNoneButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.selectNoneButton.TooltipText = "Clear Selections";
            this.selectNoneButton.UserClicked += new System.EventHandler(this.OnSelectNone);
            // 
            // sep2
            // 
            this.sep2.BackColor = System.Drawing.Color.Transparent;
            this.sep2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
            this.sep2.Location = new System.Drawing.Point(28, 4);
            this.sep2.Name = "sep2";
            this.sep2.PictureID = "DbtnTransDiv.png";
            this.sep2.Size = new System.Drawing.Size(2, 13);
            this.sep2.TabIndex = 32;
            // 
            // selectAllButton
            // 
            this.selectAllButton.BackColor = System.Drawing.Color.Transparent;
            this.selectAllButton.Location = new System.Drawing.Point(35, 3);
            this.selectAllButton.Name = "selectAllButton";
            this.selectAllButton.PictureID = "DbtnAll.png";
            this.selectAllButton.Size = new System.Drawing.Size(14, 14);
            this.selectAllButton.TabIndex = 31;
            this.selectAllButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.selectAllButton.TooltipText = "Select All";
            this.selectAllButton.UserClicked += new System.EventHandler(this.OnSelectAll);
            // 
            // browserModeButton
            // 
            this.browserModeButton.BackColor = System.Drawing.Color.Transparent;
            this.browserModeButton.Location = new System.Drawing.Point(11, 3);
            this.browserModeButton.Name = "browserModeButton";
            this.browserModeButton.PictureID = "DbtnListview.png";
            this.browserModeButton.Size = new System.Drawing.Size(14, 14);
            this.browserModeButton.TabIndex = 30;
            this.browserModeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.browserModeButton.TooltipText = "";
            this.browserModeButton.UserClicked += new System.EventHandler(this.OnViewModeClicked);
            // 
            // sliderControl
            // 
            this.sliderControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.sliderControl.BackColor = System.Drawing.Color.Transparent;
            this.sliderControl.Location = new System.Drawing.Point(149, 3);
            this.sliderControl.Name = "sliderControl";
            this.sliderControl.Size = new System.Drawing.Size(113, 13);
            this.sliderControl.SliderValue = 0.5F;
            this.sliderControl.TabIndex = 34;
            this.sliderControl.TooltipText = "Slide to increase and decrease thumbnail size in share browser";
            this.sliderControl.ValueChanged += new Grouper.CustomControls.SliderControl.OnValueChanged(this.OnSliderMoved);
            // 
            // list
            // 
            this.list.AllowColumnReorder = true;
            this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.list.CustomComparer = null;
            this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Both;
            this.list.HeaderHeight = 20;
            this.list.ImageSize = 75;
            this.list.ItemHeight = 35;
            this.list.KeepOne = false;
            this.list.Location = new System.Drawing.Point(0, 19);
            this.list.MultiSelect = true;
            this.list.Name = "list";
            this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
            this.list.ShowColumnHeaders = true;
            this.list.Size = new System.Drawing.Size(264, 118);
            this.list.SortColumn = -1;
            this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
            this.list.SubItemRenderer = null;
            this.list.TabIndex = 35;
            this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
            // 
            // ShareList
            // 
            this.Controls.Add(this.list);
            this.Controls.Add(this.sliderControl);
            this.Controls.Add(this.selectNoneButton);
            this.Controls.Add(this.sep2);
            this.Controls.Add(this.selectAllButton);
            this.Controls.Add(this.browserModeButton);
            this.Name = "ShareList";
            this.Size = new System.Drawing.Size(264, 138);
            this.ResumeLayout(false);

        }
        #endregion

		#region BrowserMode methods
        
        private void OnViewModeClicked(object sender, EventArgs e)
        {
            // Only the mode is flipped here; the toolbar is updated by SetView through the list's
            // OnViewModeChanged handler.
            if (list.ViewMode == GList.ViewModes.Details)
                list.ViewMode = GList.ViewModes.Thumbnail;
            else
                list.ViewMode = GList.ViewModes.Details;
        }

		protected void SetView()
		{
			switch (list.ViewMode)
			{
				case GList.ViewModes.Details: // list mode
					// The button shows the mode it will switch to. The slider is shown only in
					// thumbnail mode, since it sets thumbnail size; a mode other than these two
					// leaves the toolbar as it is.
					browserModeButton.PictureID = "DbtnIconview.png";
					browserModeButton.TooltipText = "Show shared files in thumbnail mode";
					sliderControl.Visible = false;
					break;
				case GList.ViewModes.Thumbnail: // icon mode
					browserModeButton.PictureID = "DbtnListview.png";
					browserModeButton.TooltipText = "Show shared files in details mode";
					sliderControl.Visible = true;
					break;
			}
		}

		private void OnSliderMoved(float v)
		{
			// This is the inverse of SetSliderFromImageSize: v = 0.5 gives 60 + 70 = 130, and v =
			// 0.107 gives 60 + round(15.0) = 75.
			list.ImageSize = 60 + (int)Math.Round(140.0f * v);
		    list.Update();
		}

		#endregion


		#region Selection methods

		private void OnSelectAll(object sender, EventArgs e)
		{
			list.SelectAll();
		}

		private void OnSelectNone(object sender, EventArgs e)
		{
			list.ClearSelections();
		}

		#endregion


		#region Image management

		protected void InitializeImageManagement()
		{
			// system image lists
			smallIcons = new SysImageListProvider();
			smallIcons.IconSize = new Size(16, 16);
			smallIcons.ImageListSize = SysImageListSize.smallIcons;
			largeIcons = new SysImageListProvider();
			largeIcons.IconSize = new Size(32, 32);
			largeIcons.ImageListSize = SysImageListSize.largeIcons;

			// resource images
			rip = new ResourceImageProvider();

            // local images
            lfip = new LocalFileImageProvider();
            lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);

            // remote file image provider
            rfip = new SharedFileImageProvider();
            rfip.OnImageReady += new SharedFileImageProvider.ImageReadyDelegate(rfip_OnImageReady);
			
			// profile image provider
			pilp = new ProfileImageProvider();
			pilp.OnUserImageChanged +=new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged);

			// add providers to GList
			kSMALL_ICON_PROVIDER = list.DetailsModeImageProviders.Add(smallIcons);
			kLARGE_ICON_PROVIDER = list.ThumbnailModeImageProviders.Add(largeIcons);
			kSMALL_RES_PROVIDER = list.DetailsModeImageProviders.Add(rip);
			kLARGE_RES_PROVIDER = list.ThumbnailModeImageProviders.Add(rip);
            kLARGE_LOCAL_PROVIDER = list.ThumbnailModeImageProviders.Add(lfip);
            kLARGE_REMOTE_PROVIDER = list.ThumbnailModeImageProviders.Add(rfip);
			kPROFILE_PROVIDER = list.ThumbnailModeImageProviders.Add(pilp);


			// resource image indexes
			kLOCAL_SMALL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnLocal16.png"));
			kLOCAL_LARGE_INDEX = new GImageIndex(kLARGE_RES_PROVIDER, rip.Add("EbtnLocal32.png"));
			kREMOTE_SMALL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnRemote16.png"));
			kREMOTE_LARGE_INDEX = new GImageIndex(kLARGE_RES_PROVIDER, rip.Add("EbtnRemote32.png"));
			kREMOTE_OFFLINE_SMALL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnRemoteFolder16Off.png"));
			kREMOTE_OFFLINE_LARGE_INDEX = new GImageIndex(kLARGE_RES_PROVIDER, rip.Add("EbtnRemote32Offline.png"));
		}

		private void pilp_OnUserImageChanged(User u)
		{
			// The provider can call back from another thread, so the call is re-posted to the UI
			// thread before the list is touched.
			if (this.InvokeRequired)
			{
				ProfileImageProvider.UserImageChangedDelegate d = new ProfileImageProvider.UserImageChangedDelegate( pilp_OnUserImageChanged );
				this.BeginInvoke( d, new object[] { u } );
				return;
			}
			// The whole list is repainted because any number of items may show this user's
			// picture.
			list.Invalidate();
		}

		private void SetItemImage(GItemBrowser gitem)
		{
			// if folder item
			if (gitem.IsFolder == 1)
			{
				// if container item (don't have share/user/group info)
				if (gitem.GrouperItem is ContainerItem)
				{
					gitem.SubItems[kNAME].DetailsModeImageIndexes[kICON_D] = kLOCAL_SMALL_INDEX;
					gitem.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = kLOCAL_LARGE_INDEX;
				}
					// if remote folder item (have share/user/group info)
				else
				{
					// A remote folder gets no icon here when its owner or group is null; otherwise
					// the icon depends on whether the owner's host is online in that group.
					User user = gitem.GrouperItem.Owner;
					Group group = gitem.GrouperItem.Group;
					if (user != null && group != null)
					{
						if (user.Host.IsOnlineIn(group))
						{
							gitem.SubItems[kNAME].DetailsModeImageIndexes[kICON_D] = kREMOTE_SMALL_INDEX;
							gitem.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = kREMOTE_LARGE_INDEX;
						}
						else
						{
							gitem.SubItems[kNAME].DetailsModeImageIndexes[kICON_D] = kREMOTE_OFFLINE_SMALL_INDEX;
							gitem.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = kREMOTE_OFFLINE_LARGE_INDEX;
						}

					}
				}
			}
				// if file item
			else
			{
				// determine small icon
				if (gitem.SubItems[kNAME].DetailsModeImageIndexes[kICON_D] == null)
					gitem.SubItems[kNAME].DetailsModeImageIndexes[kICON_D] = GetSmallTypeIcon(gitem.GrouperItem.Name);

				// determine large icon
				if (gitem.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] == null)
					gitem.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = GetLargeTypeIcon(gitem.GrouperItem.Name);
			}

			// always set the owner profile image for thumbnail mode
			gitem.SubItems[kOWNER].ThumbnailsModeImageIndexes[kPROFILE_D] = GetUserIndex(gitem.GrouperItem.Owner);
		}

		/// <summary>
		/// A user seen for the first time is added to the profile provider; later calls return the
		/// cached index from userHash.
		/// </summary>
		protected GImageIndex GetUserIndex(User u)
		{
			GImageIndex gi = userHash[u] as GImageIndex;
			if (gi == null)
			{
				gi = new GImageIndex(kPROFILE_PROVIDER, pilp.AddUser(u));
				userHash[u] = gi;
			}
			return gi;
		}

		protected GImageIndex GetGroupIndex(Group g)
		{
			GImageIndex gi = groupHash[g] as GImageIndex;
			if (gi == null)
			{
				gi = new GImageIndex(kPROFILE_PROVIDER, pilp.AddGroup(g));
				groupHash[g] = gi;
			}
			return gi;
		}



        protected GImageIndex GetSmallTypeIcon(string s)
		{
            // cache by extension
            string extension = Path.GetExtension(s);
            // Files that share an extension share one cached index, so "a.jpg" and "b.jpg" both
            // resolve to the ".jpg" entry.
            GImageIndex gi = mapSmallIcons[extension] as GImageIndex;
			if (gi != null)
				return gi;


            // The cache miss goes to the system image list, using the extension as the lookup key.
            gi = new GImageIndex(kSMALL_ICON_PROVIDER, smallIcons.IconIndex(extension));
            mapSmallIcons[extension] = gi;
			return gi;
		}

		protected GImageIndex GetLargeTypeIcon(string s)
		{
            //get the extension
            string extension = Path.GetExtension(s);
			GImageIndex gi = mapLargeIcons[extension] as GImageIndex;
			if (gi != null)
				return gi;

            //pass the file extension to IconIndex (SysImageListProvider)
            gi = new GImageIndex(kLARGE_ICON_PROVIDER, largeIcons.IconIndex(extension));
            mapLargeIcons[extension] = gi;
			return gi;
		}




		// first item paint event
        private void OnItemFirstPaint(GItem gitem, GList.ViewModes mode)
		{
			// don't bother if we're in details mode, all thumbnails will be created offscreen
			if (mode == GList.ViewModes.Details)
				return;

            // Folders keep the icons set by SetItemImage.
            GItemBrowser gib = gitem as GItemBrowser;
            if ( gib.IsFolder == 1 )                    // don't do anything with folders
                return;

			// if shared item
            if (gib.GrouperItem is SharedItem)
			{
                string sLocalPath = (gib.GrouperItem as SharedFile).LocalPath;
				// When Add returns -1, the generic type icon stays; otherwise the local provider's
				// slot replaces it at once, and lfip_OnImageReady may set it again when the image
				// is ready.
				int index = lfip.Add(sLocalPath, gib );
                if (index != -1)
                            gib.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_LOCAL_PROVIDER, index);
			}
				// if remote file item
			else if (gib.GrouperItem is RemoteFile)
			{
				// check for already downloaded file
				UserDownload ud = Client.Core.App.AppInstance.SharingManager.GetDownloads(Client.Core.App.AppInstance.CurrentUser).GetDownload(gib.GrouperItem.ID);
				if (ud != null && ud.LocalFileExists)
				{
                    string sLocalPath = ud.LocalPath;
					int index = lfip.Add(sLocalPath, gib);
                    if (index != -1)
                            gib.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_LOCAL_PROVIDER, index);
				}
				else // not in local dir - try to get from host
				{
                    // Otherwise the remote provider is asked for the image by the item's ID and
                    // name, and its slot is used if one is returned.
                    int index = rfip.Add(gib.GrouperItem.ID, gib.GrouperItem.Name, gib);
                    if (index != -1)
                            gib.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_REMOTE_PROVIDER, index);
				}
			}
		}

		// remote file image ready event
        private void rfip_OnImageReady(int index, GItem gitem)
        {
            // Re-posted to the UI thread with the same arguments, because the item and list must
            // only be changed there.
            if (this.InvokeRequired)
            {
                SharedFileImageProvider.ImageReadyDelegate d = new SharedFileImageProvider.ImageReadyDelegate(rfip_OnImageReady);
                this.BeginInvoke(d, new Object[] { index, gitem });
                return;
            }

            //only set the icon if the gitem is still there (ie, user didn't leave the group or something while the thumbnail loads)
            if (list.Items.Contains(gitem))
                gitem.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_REMOTE_PROVIDER, index);
        }

		// local file image ready
		private void lfip_OnImageReady(int index, object key)
		{
            // The key is the GItemBrowser that OnItemFirstPaint passed to lfip.Add.
            GItem gitem;
            if (this.InvokeRequired)
            {
                LocalFileImageProvider.ImageReadyDelegate d = new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
                this.BeginInvoke(d, new Object[] { index, key });
                return;
            }


            //set the image to the cached image
            gitem = key as GItem;

            //only set the image if the gitem is still there (ie, user didn't leave the group or something while the thumbnail loads)
            if (list.Items.Contains(gitem))
                gitem.SubItems[kNAME].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_LOCAL_PROVIDER, index);
		}

		/// <summary>
		/// Keeps the mode button image, tooltip and slider visibility in step with the list's
		/// current view mode.
		/// </summary>
		private void list_OnViewModeChanged(GList.ViewModes m)
		{
			SetView();
		}

		#endregion
	}
}
