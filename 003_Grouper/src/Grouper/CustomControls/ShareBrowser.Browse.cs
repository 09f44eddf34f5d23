/*
 * Manages what the share browser shows: it switches between the item list and a lazily created
 * group-members panel, fills the list from the current folder's children, and keeps every row's
 * text columns and status, favorite, description and new-item icons current. Browse is the entry
 * point; it saves the outgoing folder's view state, starts a refresh and calls UpdateFolder, which
 * adds and removes rows and stamps icons. Browse-manager callbacks and image-provider callbacks
 * can arrive on other threads, so UpdateFolder, AddItemFor and the image-ready handlers re-post
 * themselves to the UI thread first. The busy indicator follows folder refreshes through SetBusy,
 * and UnshareItems removes selected items from their owning shared containers.
 */
namespace Grouper.CustomControls {
	using System;
	using System.Collections;
	using System.IO;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	using BriraRex.Core;
	using BriraRex.Utils;
	using BriraRex.Forms;
	using BriraRex.Browsing;
	using BriraRex.Glog;

	using Grouper.Network;

	using Grouper.Sharing;


	using Grouper.CustomControls;

	public partial class ShareBrowser : PrimaryPanel, GICompare, GIDrawSubItems {
		/// <summary>
		/// Caches one large-icon index per file extension, so each extension is resolved through
		/// largeIcons only once; a name with no extension is cached under the empty extension.
		/// </summary>
		protected GImageIndex GetLargeTypeIcon(string s) {
			string ext = Path.GetExtension(s);
			GImageIndex lii = mapLargeIcons[ext] as GImageIndex;
			if (lii != null)
				return lii;
			lii = new GImageIndex(kLARGE_ICON_PROVIDER, largeIcons.IconIndex(ext));
			mapLargeIcons[ext] = lii;
			return lii;
		}

		/// <summary>
		/// Stars come in two forms: in details mode, column 1 holds five star slots, and the first
		/// FavoriteRank of them are bright. For example, rank 3 gives bright, bright, bright, dull,
		/// dull. In thumbnail mode, a single image shows the rank level. Dull stars are drawn only
		/// for the current user's own items that can hold a favorite; otherwise they stay null and
		/// the slot is blank.
		/// </summary>
		protected void SetFavoriteImage(GItemBrowser gitem) {
			GImageIndex giiRank = null;
			int nRank = gitem.GrouperItem.FavoriteRank;
			GImageIndex giiStarBright = kSTAR_BRIGHT_INDEX;
			GImageIndex giiStarDull = null;
			if (gitem.GrouperItem.CanHaveFavorite && gitem.GrouperItem.Owner == App.AppInstance.CurrentUser)
				giiStarDull = kSTAR_DULL_INDEX;

			switch (gitem.GrouperItem.FavoriteRank) {
				case 1: giiRank = kSTAR_LEVEL_1; break;
				case 2: giiRank = kSTAR_LEVEL_2; break;
				case 3: giiRank = kSTAR_LEVEL_3; break;
				case 4: giiRank = kSTAR_LEVEL_4; break;
				case 5: giiRank = kSTAR_LEVEL_5; break;
				// Rank 0 or any value outside 1 to 5 shows the dull star, or nothing if
				// giiStarDull is null.
				default: giiRank = giiStarDull; break;
			}

			for (int i = 0; i < 5; i++)
				gitem.SubItems[1].DetailsModeImageIndexes[kSTAR_D+i] = (nRank > i) ? giiStarBright : giiStarDull;

			gitem.SubItems[0].ThumbnailsModeImageIndexes[kSTAR_T] = giiRank;
		}
        /// <summary>
        /// Owners who can add a description see a dull icon when it is empty and a bright one when
        /// it has text. For everyone else, the icon appears only when a description with text
        /// exists.
        /// </summary>
        protected void SetDescriptionImage(GItemBrowser gitem) {
            GImageIndex giiDescr = null;
            if (gitem.GrouperItem.CanHaveDescription && gitem.GrouperItem.Owner == App.AppInstance.CurrentUser) {
                if (gitem.GrouperItem.HasProperty(ItemProperties.Description) && gitem.GrouperItem.Description.Length > 0)
                    giiDescr = kDESC_BRIGHT_INDEX;
                else
                    giiDescr = kDESC_DULL_INDEX;
            }
            else {
                if(gitem.GrouperItem.HasProperty(ItemProperties.Description) && gitem.GrouperItem.Description.Length > 0)
					giiDescr = kDESC_BRIGHT_INDEX;
            }

            gitem.SubItems[GetColumnFor(ItemProperties.Description)].DetailsModeImageIndexes[kDESC_D] = giiDescr;
            gitem.SubItems[0].ThumbnailsModeImageIndexes[kDESC_T] = giiDescr;
        }

		/// <summary>
		/// The new-item marker is never shown on the current user's own items; for those, both
		/// slots are reset to null whatever isNew says.
		/// </summary>
		protected void SetNewImage(GItemBrowser gitem, bool isNew) {
			GImageIndex giiNew = null;
            if (gitem.GrouperItem.Owner != App.AppInstance.CurrentUser)
                giiNew = isNew ? kNEW_INDEX : null;
            gitem.SubItems[0].DetailsModeImageIndexes[kNEW_D] = giiNew;
            gitem.SubItems[0].ThumbnailsModeImageIndexes[kNEW_T] = giiNew;
		}

		/// <summary>
		/// Requests a preview image the first time a file row is painted outside tile mode; folders
		/// get none. An index of -1 means the image is not ready yet, and the provider reports it
		/// later through its OnImageReady callback.
		/// </summary>
		private void OnItemFirstPaint(GItem item, GList.ViewModes mode) {
			if (mode == GList.ViewModes.Tile)
				return;

			GItemBrowser gitem = (GItemBrowser)item;

			if (gitem.IsFolder != 0)
				return;

			if (gitem.GrouperItem is SharedItem) {
				string strPath = (gitem.GrouperItem as SharedFile).LocalPath;
				int index = lfip.Add(strPath, gitem);
				if (index != -1)
					gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_LOCAL_PROVIDER, index);
			}
			else if (gitem.GrouperItem is RemoteFile) {
				// A remote file that has already been downloaded to disk is previewed from the
				// local copy; otherwise the remote provider fetches an image keyed by the item's
				// ID.
				UserDownload ud = _downloads == null ? null : _downloads.GetDownload((Grouper.Network.ItemID)gitem.GrouperItem.ID);
				if (ud != null && ud.LocalFileExists) {
					string strPath = ud.LocalPath;
					int index = lfip.Add(strPath, gitem);
					if (index != -1)
						gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_LOCAL_PROVIDER, index);
				}
				else {
					int index = rfip.Add((Grouper.Network.ItemID)gitem.GrouperItem.ID, gitem.GrouperItem.Name, gitem);
					if (index != -1)
						gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_REMOTE_PROVIDER, index);
				}
			}
		}

		/// <summary>
		/// Providers call this from worker threads, so it re-posts itself to the UI thread. The
		/// Contains check drops images for rows that were cleared by a later browse.
		/// </summary>
		void rfip_OnImageReady(int index, GItem gitem) {
			if (this.InvokeRequired) {
				SharedFileImageProvider.ImageReadyDelegate d = new SharedFileImageProvider.ImageReadyDelegate(rfip_OnImageReady);
				this.BeginInvoke(d, new object[] { index, gitem });
				return;
			}

			if (list.Items.Contains(gitem))
				gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_REMOTE_PROVIDER, index);
		}

		void lfip_OnImageReady(int index, object item) {
			GItem gitem = item as GItem;
			if (this.InvokeRequired) {
				LocalFileImageProvider.ImageReadyDelegate d = new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
				this.BeginInvoke(d, new object[] { index, gitem });
				return;
			}

			if (list.Items.Contains(gitem))
				gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_D] = new GImageIndex(kLARGE_LOCAL_PROVIDER, index);
		}

		/// <summary>
		/// While busy, the path label is shortened so it ends where the busy control begins; when
		/// idle, it spans the path panel minus a 6-pixel margin on each side.
		/// </summary>
		public void SetBusy(bool busy) {
			if (busy) { 
				busyControl.Visible = true;
				lblPath.SetBounds(6, lblPath.Top, busyControl.Left - 6, lblPath.Height);
			} else {
				busyControl.Visible = false;
				lblPath.SetBounds(6, lblPath.Top, pathPanel.Width - 12, lblPath.Height);
			}

			busyControl.Busy = busy;

			// Raised on every call, even when the busy state has not changed.
			if (de != null)
				de(this, busy);
		}

		private OnBusyChanged de;

		/// <summary>
		/// The synchronized accessors lock on this instance, so subscribers can be added or removed
		/// from any thread.
		/// </summary>
		public event OnBusyChanged BusyChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { de += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { de -= value; }
		}



		/// <summary>
		/// Stays null until a GroupMembers folder is first browsed with the glog shown.
		/// </summary>
		public GroupMembersControl GroupMembersPanel {
			get {
				return groupMembersPanel;
			}
		}

		/// <summary>
		/// Creates the panel only once, hidden, and routes its glog viewer's selection, reply,
		/// new-thread and modify events to this browser's handlers.
		/// </summary>
		private void LazyCreateGroupMembersPanel() {
			if (groupMembersPanel == null) {
				groupMembersPanel = new GroupMembersControl();
				groupMembersPanel.Visible = false;
				groupMembersPanel.Anchor = AnchorStyles.Left|AnchorStyles.Bottom|AnchorStyles.Right|AnchorStyles.Top;
				groupMembersPanel.glogViewer.OnSelectItem += new GlogViewer.SelectDelegate(this.GlogSelectionChanged);
				groupMembersPanel.glogViewer.ReplySelection += new EventHandler(this.glogReplyClick);
				groupMembersPanel.glogViewer.OnNewThread += new EventHandler(this.glogNewEntryClick);
				groupMembersPanel.glogViewer.OnModifyThread += new EventHandler(this.glogModifyClick);
				Controls.Add(groupMembersPanel);
			}
		}

		public void Browse(IBrowseFolder folder) {
			if (folder != null) {
				// Only a folder that is actually being left is told to stop browsing; re-browsing
				// the same folder keeps it active.
				if (CurrentFolder != null && folder != CurrentFolder) CurrentFolder.OnStopBrowsing();

				// Add the last folder to the history
				if (addHistory) {
					// The history entry records the outgoing folder with the glog flag it was
					// shown with, which is why lastShowGlog is updated only after this step.
					BrowseHistoryFolder bhf = new BrowseHistoryFolder(CurrentFolder, lastShowGlog);
					this.browseHistory.AddHistory(bhf);
				}
			}
			lastShowGlog = showGlog;

			if (folder == null && groupMembersPanel != null)
				groupMembersPanel.SetGroup(null);

			// The outgoing folder's list state is saved to the cache before CurrentFolder changes;
			// afterwards there would be no way to tie it to that folder.
			FolderState curFolderState = FolderStateCache.Singleton.AddFolder(CurrentFolder, list);
			if (curFolderState != null)
				curFolderState.DateReferenced = DateTime.UtcNow;

			// A refresh is started only when the folder changes, so browsing the same folder again
			// reuses its loaded children.
			if(folder != CurrentFolder) {
				CurrentFolder = folder;

				_dateBrowsed = DateTime.UtcNow;

				BeginRefresh();
			}

			// Glog mode shows the group-members panel in place of the list and returns early, so
			// no folder-browse statistic is counted and the list is not refilled.
			if (folder is GroupMembers && showGlog) {
				LazyCreateGroupMembersPanel();

				groupMembersPanel.SetGroup(folder.Group);
				inGlogMode = true;

				Rectangle r = GetBrowseArea();
				groupMembersPanel.SetBounds(r.X, r.Y, r.Width, r.Height);

				groupMembersPanel.BringToFront();
				groupMembersPanel.Visible = true;
				list.Visible = false;

				SetLabelPath(folder.ToString());

				UpdateMenuItems();
				ConfigureButtons(ButtonMode.Glog);
				return;
			}

			App.AppInstance.HostSettings.Stats.IncrFoldersBrowsed();

			if (_buttonMode == ButtonMode.Glog)
				ConfigureButtons(ButtonMode.Regular);

			if (!list.Visible) {
				inGlogMode = false;

				Rectangle r = GetBrowseArea();
				list.SetBounds(r.X, r.Y, r.Width, r.Height);

				list.BringToFront();
				list.Visible = true;
				if (this.groupMembersPanel != null)
					this.groupMembersPanel.Visible = false;
			}

			// Clearing the list and the ID map together keeps _mapItemIDs matching the rows that
			// are on screen.
			list.Clear();
			_mapItemIDs.Clear();

			if (folder == null) {
				SetLabelPath("");
				btnUp.Enabled = false;

				UpdateColumnVisibilities();

				return;
			}

			// A folder seen before gets its saved view mode and image size back, and the size
			// slider is synced to it; a first visit starts from a fresh state.
			FolderState fs = FolderStateCache.Singleton.GetFolderState(folder);
			if (fs == null) {
				fs = new FolderState(list);
			} else if (!inGlogMode) {
				using (list.GetUpdateContext()) {
					list.SetStateString(fs.StateString, true);	// the saved state holds the image size and view mode
				}
				SetSliderFromImageSize();
			}

			// The folder's previous DateReferenced is passed as the last-browsed time, so items
			// dated after the last visit are marked new; it is then moved to now for the next
			// visit.
			UpdateFolder(folder, true, fs.DateReferenced);

			fs.DateReferenced = DateTime.UtcNow;

			// For a membership folder, Up works only when a handler is attached to
			// BrowseUpFromMembershipEvent; other folders need a parent.
			if (folder is IBrowseMembership)
				btnUp.Enabled = BrowseUpFromMembershipEvent != null;
			else
				btnUp.Enabled = folder.ParentFolder != null;

			UpdateMenuItems();
		}

		/// <summary>
		/// Keeps the panel, the list and the search control's width on the same browse rectangle;
		/// the search control keeps its own top and height.
		/// </summary>
		public void UpdateViewAreaSize() {
			Rectangle r = GetBrowseArea();
			if (groupMembersPanel != null)
				groupMembersPanel.SetBounds(r.X, r.Y, r.Width, r.Height);
			if (list != null)
				list.SetBounds(r.X, r.Y, r.Width, r.Height);
			searchControl.SetBounds(r.X, searchControl.Top, r.Width, searchControl.Height);
		}

		/// <summary>
		/// Example: with Width 800, Height 600, a 150-wide left menu, a 30-high search bar and web
		/// search hidden, the result is (151, 67, 648, 532), which leaves a 1-pixel border on the
		/// left, right and bottom.
		/// </summary>
		protected Rectangle GetBrowseArea() {
			int left = 0;
			if (LeftMenuActive)
				left = contextMenuPanel.Width;

			int top = 37;
			int height = Height; 

			if (searchControl.Visible)
				top += searchControl.Height;

			if (webSearch.Visible)
				height -= webSearch.Height;

			return new Rectangle(1 + left, top, Width - left - 2, height - top - 1);
		}

		private void OnSelectionChange() {
			UpdateMenuItems();
			if (OnBrowserSelectionChanged != null) OnBrowserSelectionChanged();
        }

		private void GlogSelectionChanged(GlogItem gi) {
			OnSelectionChange();
		}

		public ArrayList GetSelectedItems() {
			return list.SelectedTags;
		}

		/// <summary>
		/// Returns true only when a non-folder, non-stream item activates successfully. Folders,
		/// music and Live365 streams are handled here and always return false.
		/// </summary>
		public bool ActivateItem(IBrowseItem item, bool fAlwaysShowTransfers, string strPath) {
			if (item is IBrowseFolder) {
				App.AppInstance.Commands.ShowPrimaryWindowCommand(true);

				IBrowseFolder folder = (IBrowseFolder)item;

				// When this is the primary window's own browser, navigation goes through the
				// window; any other instance browses itself directly.
				if ((object)this == App.AppInstance.PrimaryWindow.View.ShareBrowser)
					App.AppInstance.PrimaryWindow.BrowseFolder(folder);
				else
					this.Browse(folder);
			}
			else if (item is IMusicItem) {
				GMediaPlayer.MediaPlayer.AddMusicItem(item as IMusicItem, true, true, true);
			} else if (item is SharedLive365StreamFile) {
				App.AppInstance.PrimaryWindow.BrowseToLive365("http://portal.example/live365/index.aspx?" + ((SharedLive365StreamFile)item).Command + "&homepage="+((SharedLive365StreamFile)item).Homepage +
					"&name=" + ((SharedLive365StreamFile)item).Live365Title);
			} else if (item is RemoteLive365Stream) {
				App.AppInstance.PrimaryWindow.BrowseToLive365("http://portal.example/live365/index.aspx?" + ((RemoteLive365Stream)item).Command + "&homepage="+((RemoteLive365Stream)item).Homepage +
					"&name=" + ((RemoteLive365Stream)item).Live365Title);
			} else {
				// After a successful activation, the downloads view is opened if the caller asks
				// for it or the user's transfers setting is on.
				bool fOk = item.Activate(strPath, null, true, false);

				if (fOk) {
					if (fAlwaysShowTransfers || (App.AppInstance.CurrentUser != null && App.AppInstance.CurrentUserSetting.TransfersSwitch))
						App.AppInstance.PrimaryWindow.BrowseDownloads();
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// The query is ORed with IsFolderQuery, so folders always pass the filter and stay
		/// navigable. Setting the filter re-runs the update only when filtering is on for the
		/// current user.
		/// </summary>
		public ISearchQuery Filter {
			set {
				if (value == null) {
					this._filter = null;
				} else {
					OrQuery orq = new OrQuery();
					orq.Add(new IsFolderQuery());
					orq.Add(value);
					this._filter = orq;
				}

				if (App.AppInstance.CurrentUser == null || !App.AppInstance.CurrentUserSetting.FilterItems)
					return;

				BrowseMgr_UpdateFolderEvent(CurrentFolder, false);
			}
		}

		/// <summary>
		/// Returns the stored filter only while a user is signed in and item filtering is enabled;
		/// otherwise rows are not filtered.
		/// </summary>
		private ISearchQuery MyFilter {
			get {
				if (App.AppInstance.CurrentUser == null || !App.AppInstance.CurrentUserSetting.FilterItems)
					return null;
				return this._filter;
			}
		}

		private void btnUp_UserClicked(object sender, EventArgs e) {
			if (CurrentFolder == null)
				return;

			if (CurrentFolder is IBrowseMembership && BrowseUpFromMembershipEvent != null) {
				BrowseUpFromMembershipEvent((IBrowseMembership)CurrentFolder);
				return;
			}

			if (CurrentFolder.ParentFolder == null)
				return;

			Browse(CurrentFolder.ParentFolder);
		}

		/// <summary>
		/// Handles folder updates from the browse manager. It reads the last-visit time of the
		/// folder currently shown and then moves it to now, so items are marked new against the
		/// previous visit. UpdateFolder ignores the call when folder is not the one on screen.
		/// </summary>
		void BrowseMgr_UpdateFolderEvent(IBrowseFolder folder, bool fSort) {
			if (this.DesignMode)
				return;

			// must get before UpdateFolder
			DateTime lastBrowsedTime = DateTime.MinValue;
			FolderState fsOld = null;
			if (CurrentFolder != null) {
				fsOld = FolderStateCache.Singleton.GetFolderState(CurrentFolder);
				if (fsOld != null) lastBrowsedTime = fsOld.DateReferenced;
			}

			UpdateFolder(folder, fSort, lastBrowsedTime);

			if (fsOld != null) fsOld.DateReferenced = DateTime.UtcNow;
		}


		/// <summary>
		/// Updates the list from the folder's current children on the UI thread. Sorting is paused
		/// while rows are added or removed. The finally block stamps the new, favorite and
		/// description icons on every remaining row even if the update throws.
		/// </summary>
		private void UpdateFolder(IBrowseFolder folder, bool fSort, DateTime lastBrowsed) {
			if (this.InvokeRequired) {
				UpdateFolderHandler d = new UpdateFolderHandler(UpdateFolder);
				this.BeginInvoke(d, new object[] { folder, fSort, lastBrowsed });
				return;
			}

			if (folder != CurrentFolder)
				return;

			using (list.GetUpdateContext()) {
				using (list.GetSortContext(fSort)) {		// pause sorting for add/remove

					ISearchQuery fq = this.MyFilter;

					try {
						// remove items or add them

						if (list.Items.Count != 0) {
							// Iterates over a copy because Remove changes list.Items. A row is
							// dropped if its item is no longer a child or no longer passes the
							// filter.
							foreach(GItem gitem in new ArrayList(list.Items)) {
								IBrowseItem ibi = gitem.Tag as IBrowseItem;
								if (ibi == null) continue;
								
								if (!folder.HasChild((Grouper.Network.ItemLID)ibi.ID) || (fq != null && !fq.Matches(ibi)))
									Remove(gitem);
							}
						}

						if (CurrentFolder != null) {
							lock (CurrentFolder) {
								RemoteFolder rbf = CurrentFolder as RemoteFolder;

								foreach (IBrowseItem child in CurrentFolder.Children) {
									GItemBrowser gitem = (GItemBrowser)list.FindTag(child);
									if (gitem == null) {
										if (fq == null || fq.Matches(child))
											AddItemFor(child);
									} else {
										// Rows of a remote folder are refreshed only for children
										// modified since the folder was last updated; rows of
										// shared folders are always refreshed.
										if (rbf != null) {
											if (child.DateModified >= rbf.DateUpdated)
												UpdateFields(gitem);
										} else {
											if (CurrentFolder is SharedItem)
												UpdateFields(gitem);
										}
									}
								}
							}
						}
						UpdateColumnVisibilities();

					} finally {
						foreach (GItemBrowser gitem in new ArrayList(list.Items)) {
							
							// Determine if the observed item is new based on whether its dates are greater than the lastBrowsed time
							bool isNew = false;
							IBrowseItem currentItem = gitem.GrouperItem;
							if (currentItem != null) {

								// These kinds never get a new-item marker; isNew stays false for
								// them.
								if (folder is SearchResults || currentItem is RemoteMembership || currentItem is Membership || currentItem is Glog || currentItem is GroupProxy){
									// currently do not handle new icons for search results, memberships, glogs, or group proxies
								} else {

									bool createdNew = false;
									bool modifiedNew = false;
									bool sharedNew = false;

									if (currentItem.HasProperty(ItemProperties.DateCreated)) {
										DateTime currentItemDateCreated;
										try {
											// A date that throws when read counts as
											// DateTime.MaxValue, which DateTimeGreater always
											// treats as new.
											currentItemDateCreated = currentItem.DateCreated;
										} catch {
											currentItemDateCreated = DateTime.MaxValue;
										}
										createdNew = DateTimeGreater(lastBrowsed, currentItemDateCreated);
									}

									if (currentItem.HasProperty(ItemProperties.DateModified)) {
										DateTime currentItemDateModified;
										try {
											currentItemDateModified = currentItem.DateModified;
										} catch {
											currentItemDateModified = DateTime.MaxValue;
										}
										modifiedNew = DateTimeGreater(lastBrowsed, currentItemDateModified);
									}

									if (currentItem.HasProperty(ItemProperties.DateShared)) {
										DateTime currentItemDateShared;
										try {
											currentItemDateShared = currentItem.DateShared;
										} catch {
											currentItemDateShared = DateTime.MaxValue;
										}
										sharedNew = DateTimeGreater(lastBrowsed, currentItemDateShared);
									}

									// If any of the dates are greater than lastBrowsed, the item is new
									if (createdNew || modifiedNew || sharedNew){
										isNew = true;
									}

								}

							} // End if currentItem is not null

							SetNewImage(gitem, isNew);
							SetFavoriteImage(gitem);
							SetDescriptionImage(gitem);
						}
					}

					string strPath = "";
					int c = -1;
					if (folder != null) {
						strPath = folder.ToString();
						c = list.Items.Count;
					}

					SetLabelPath(strPath, c, fq != null);
				}
			}
		}

		// Attempts to determine if dt1 was created before dt2
		protected bool DateTimeGreater(DateTime dt1, DateTime dt2){
			
			// If creating a new DateTime value results in an exception, we know the
			// value of dt2 already.
			try {
				// The item date counts as new if it is later than five minutes before dt1. With
				// dt1 at 10:00, a date of 9:57 gives 10:02 > 10:00, which is new, while 9:50 gives
				// 9:55, which is not. If dt2 is too close to MaxValue to add minutes, the
				// comparison is done by subtracting from dt1 instead.
				return dt2.AddMinutes(5) > dt1;
			} catch {
				return dt1.AddMinutes(-5) <= dt2;
			}
		}

		/// <summary>
		/// Removes the row and its ID-map entry together, the inverse of AddItemFor.
		/// </summary>
		private void Remove(GItem glvi) {
			list.Items.Remove(glvi);
			IBrowseItem ibi = glvi.Tag as IBrowseItem;
			if (ibi != null) _mapItemIDs.Remove((Grouper.Network.ItemID)ibi.ID);
		}

		/// <summary>
		/// Uses a blocking Invoke, so the row and its map entry exist by the time a call from
		/// another thread returns.
		/// </summary>
		public void AddItemFor(IBrowseItem child) {
			if (this.InvokeRequired) {
				AddItemForHandler aifh = new AddItemForHandler(AddItemFor);
				this.Invoke(aifh, new object[] { child });
				return;
			}

			// glog content is not shown in the list
			if (child is Glog || child is GlogEntry || child is GlogModCount || child is RemoteGlog || child is RemoteGlogEntry)
				return;

			GItemBrowser gitem = new GItemBrowser();
			gitem.Text = child.Name;
			// Tag and GrouperItem point to the same item, so FindTag can locate the row from a
			// browse item.
			gitem.Tag = gitem.GrouperItem = child;
			gitem.IsFolder = (child is IBrowseFolder) ? 1 : 0;

			UpdateFields(gitem);

			list.Items.Add(gitem);
			_mapItemIDs[(Grouper.Network.ItemID)child.ID] = gitem;
		}


		// NOTE: main thread
		private void UpdateFields(GItemBrowser gitem) {
			if (gitem == null)
				return;

			IBrowseItem item = gitem.GrouperItem;
			if (item == null)
				return;

			// Fills each column for the property IDs 0 to 26 that the item has. A property that
			// fails to format shows the fallback text. Column 1 is skipped because it holds the
			// favorite star images.
			for (int i = 0; i < 27; i++) {
				ItemProperties ip = (ItemProperties)i;

				if (item.HasProperty(ip)) {

					string s = "Bad Property";			// fallback

					try { s = item.FormatProperty(ip); } catch { }

					int c = GetColumnFor(i);
						
					if (c != 1)
						gitem.SubItems[c].Text = s;

				} else if (ip == ItemProperties.Description) { // silly, have to use set the field to null
					gitem.SubItems[GetColumnFor(i)].Text = null;
				}
			}

			// Local status is shown for the user's own shared items and for group proxies owned on
			// this host. Any other item is remote unless a download exists, in which case the
			// download status is shown and the icon reflects whether the download is complete.
			if (item is Grouper.Sharing.SharedItem ||
				(item is BriraRex.Browsing.GroupProxy && ((BriraRex.Browsing.GroupProxy)item).Owner.Host == App.ConnectionMgr.Host )) {
				gitem.SubItems[8].Text = __strLocal;
                gitem.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kLOCAL_INDEX;
                gitem.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kLOCAL_INDEX;
			} else {
				string sStatus = __strRemote;

                gitem.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kREMOTE_INDEX;
                gitem.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kREMOTE_INDEX;

				if (_downloads != null) {
					UserDownload ud = _downloads.GetDownload((Grouper.Network.ItemID)item.ID);
					if (ud != null) {
						sStatus = ud.Status;
						if (ud.IsCompleted) {
                            gitem.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kLOCAL_INDEX;
                            gitem.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kLOCAL_INDEX;
                        }
                        else
                        {
                            gitem.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kDOWNLOAD_INDEX;
                            gitem.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kDOWNLOAD_INDEX;
                        }
					}
				}

				gitem.SubItems[8].Text = sStatus;
			}

			if (item.Owner != null)
				gitem.SubItems[9].Text = item.Owner.Nickname;

			if (item.Group != null)
				gitem.SubItems[__iColGroup].Text = item.Group.Name;

			// Only files get an extension in column 4; a folder's column 4 is left as it is.
			if (!(item is IBrowseFolder)) {
				string s = FileImagesManager.ImagesManager.GetExtension(item.Name);
				if (s != null) gitem.SubItems[4].Text = s;
			}
		        
			string strPath = item.SharedPath;
			if (strPath != null) gitem.SubItems[__iColPath].Text = strPath;

			SetItemImage(gitem);
		}


		void BrowseMgr_FolderModifiedEvent(RemoteFolder folder) {
			if (folder != CurrentFolder)
				return;

			BeginRefresh();
		}

		/// <summary>
		/// The folder's BeginRefresh returns false when the refresh is not done yet, which shows
		/// the busy state until the refresh-complete event clears it.
		/// </summary>
		private void BeginRefresh() {
			bool busy = false;
			if (CurrentFolder != null)
				busy = !CurrentFolder.BeginRefresh();
			SetBusy(busy);
		}

		void BrowseMgr_RefreshStartingEvent(IBrowseFolder folder) {
			if (folder != CurrentFolder)
				return;

			SetBusy(true);
		}

		void BrowseMgr_RefreshCompleteEvent(IBrowseFolder folder) {
			if (folder != CurrentFolder)
				return;

			SetBusy(false);
		}

		public void UnshareSelection() {
			UnshareItems(list.SelectedTags);
		}

		/// <summary>
		/// Every item must sit in a writable container owned by the current user. One failure shows
		/// a warning and aborts before anything is removed.
		/// </summary>
		public void UnshareItems(ICollection rgItems) {
			using (list.GetUpdateContext()) {
				if (rgItems.Count == 0) {
					EWM.ShowWarning("Please select the files or folders you no longer wish to share.", "Invalid Selection");
				} else {

					// Items are grouped by parent container, so each container gets one
					// RemoveChildren call.
					Hashtable ht = new Hashtable();

					foreach (IBrowseItem ibi in (ICollection)rgItems) {
						ContainerItem ci = ibi.ParentFolder as ContainerItem;
						if (ci != null && ci.IsWriteable && ((SharedItem)ci).Owner == App.AppInstance.CurrentUser) {
							ArrayList al = (ArrayList)ht[ci];
							if (al == null)
								ht[ci] = al = new ArrayList();
							al.Add(ibi);
						} else {
							EWM.ShowWarning("This is not one of your shared folders! You cannot remove these files.", "Invalid Selection");
							return;
						}
					}

					int c = 0;
					foreach (DictionaryEntry de in ht) {
						ContainerItem ci = (ContainerItem)de.Key;
						ArrayList al = (ArrayList)de.Value;
						// A container whose removal throws is skipped and its items are not
						// counted. For example, 3 items in one folder and 2 in a failing folder
						// add 3 to the statistic.
						try {
							ci.RemoveChildren(al);
							c += al.Count;
						} catch {
						}
					}

					if (c != 0)
						App.AppInstance.HostSettings.Stats.IncrNewUnsharedItems(c);
				}
			}
		}

		/// <summary>
		/// If the folder on screen, or one of its ancestors, was removed, the view moves to the
		/// removed folder's parent. Otherwise only the matching rows are removed.
		/// </summary>
		void BrowseMgr_ItemsRemovedEvent(ICollection rgItemsRemoved) {
			if (rgItemsRemoved == null)
				return;

			if (CurrentFolder == null)
				return;

			IBrowseFolder remain = CurrentFolder;
			foreach (IBrowseItem ibi in (ICollection)rgItemsRemoved) {
				IBrowseFolder folder = ibi as IBrowseFolder;
			
				if (folder != null) {
					if (folder == remain || remain.IsDescendantOf(folder))
						remain = folder.ParentFolder;
				}
			}

			if (remain != CurrentFolder) {
				Browse(remain);
				return;
			}

			foreach (IBrowseItem ibi in (ICollection)rgItemsRemoved) {
				GItem glvi = list.FindTag(ibi);

				if (glvi != null)
					Remove(glvi);
			}
		}


		/// <summary>
		/// Returns true only after raising OnPreActivateItems. When no handler is attached, or the
		/// selection is a single folder, it returns false without raising the event.
		/// </summary>
		protected bool FirePreActivation() {
			if (OnPreActivateItems != null) {
				if(list.SelectedItems.Count == 1 && ((GItem) list.SelectedItems[0]).Tag is IBrowseFolder) {
					return false;
				}
				OnPreActivateItems(this, EventArgs.Empty);
				return true;
			}
			return false;
		}

		/// <summary>
		/// List activation is handled the same way as the open command.
		/// </summary>
		protected void OnActivateListItems() {
			openClick(this, EventArgs.Empty);
		}
	}
}
