/*
 * Handles the share browser's context-menu commands (open, download, download-to, play, open-with,
 * glog, comment, unshare), its preset searches, and live download-progress updates on the rows.
 * The item commands read the selected tags of the list control. Each command either starts
 * transfers through ActivateItem or Activate, sends music items to GMediaPlayer, or starts a
 * search scoped to a folder, user or group. Download events may arrive off the UI thread and are
 * marshalled back before they touch the rows, which they find through _mapItemIDs. SetDownloads
 * must attach the current user's download collection at login for those updates to flow.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BriraRex.Browsing;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.Sharing;
using Grouper.Sharing.Utils;

using Grouper;


namespace Grouper.CustomControls
{

	/////////////////////////////////////////////////////////////////////

	public partial class ShareBrowser : PrimaryPanel, GICompare, GIDrawSubItems
	{

		//////////////////////////////////////////////////////////////////////////////////////////

		#region Context Menu Actions
		private void openClick(object sender, System.EventArgs e)
		{

			// A true result from FirePreActivation cancels the whole command before any
			// confirmation or transfer.
			if (FirePreActivation()) return;

			// Selections of more than 10 items need explicit confirmation, so 11 selected files
			// prompt and exactly 10 do not.
			if (list.SelectedTags.Count > 10)
			{
				DialogResult result = EWM.MessageBox("You are about to open, download or stream more than 10 files.\nAre you sure you want to continue ?", "Activation Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result != DialogResult.Yes) return;
			}
			bool transfersShown = false;
			ArrayList idListTransfered = new ArrayList();
			// The download panel's update context batches its refreshes while many transfers are
			// queued in the loop.
			using(App.AppInstance.PrimaryWindow.View.DownloadPanel.GetUpdateContext())
			{
				Cursor old = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					ArrayList toPlay = new ArrayList();
					foreach (IBrowseItem sf in this.list.SelectedTags)
					{
						// Music items are collected and handed to the player in one call instead
						// of being activated one at a time.
						if (sf is IMusicItem)
						{
							toPlay.Add(sf);
							continue;
						}
						idListTransfered.Add(sf.ID);
						// transfersShown is OR-accumulated, so a single activation that returns
						// true is enough to switch to the downloads view afterwards.
						transfersShown |= ActivateItem(sf, false, null);
					}
					if (toPlay.Count > 0)
					{
						GMediaPlayer.MediaPlayer.AddMusicItems(toPlay, true, true, true);
					}
				}
				finally
				{
					// The cursor is restored in finally, so an exception from an activation does
					// not leave the wait cursor showing.
					Cursor.Current = old;
				}
			}
			// Switching to the downloads view also depends on the user's TransfersSwitch setting;
			// the collected IDs tell that view which transfers to show.
			if(transfersShown && App.AppInstance.CurrentUserSetting.TransfersSwitch)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.BrowseDownloads(idListTransfered);
			}
		}

		/// <summary>
		/// Downloads the selection: a lone selected folder becomes a folder-scoped download search,
		/// and any other selection activates each downloadable item in place.
		/// </summary>
		private void downloadClick(object sender, System.EventArgs e)
		{
			if (FirePreActivation()) return;

			if (list.SelectedTags.Count > 10)
			{
				DialogResult result = EWM.MessageBox("You are about to open, download or stream more than 10 files.\nAre you sure you want to continue ?", "Activation Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result != DialogResult.Yes) return;
			}

			using(list.GetUpdateContext())
			{
				bool transfersShown = false;

				ArrayList idListTransfered = new ArrayList();

				using(App.AppInstance.PrimaryWindow.View.DownloadPanel.GetUpdateContext())
				{
					Cursor old = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
					try
					{
						bool searched = false;

						// A folder is not activated directly; an empty AndQuery scoped to the
						// folder's owner, group and the folder itself starts a Download-type
						// search instead.
						if (this.list.SelectedTags.Count == 1 && this.list.SelectedTags[0] is IBrowseFolder)
						{
							AndQuery andQuery = new AndQuery();
							IBrowseFolder browseFolder = (list.SelectedTags[0] as IBrowseFolder);
							BriraRex.Core.Search.StartSearch(andQuery, SearchResultTypes.Download,
								null, browseFolder.Owner, browseFolder.Group, (list.SelectedTags[0] as IBrowseFolder), null, null);

							searched = true;
						}

						if (!searched)
						{
							foreach (IBrowseItem item in this.list.SelectedTags)
							{
								// Items whose Downloadable is false are skipped silently, so a
								// mixed selection downloads only the eligible files.
								if (item.Downloadable)
								{
									idListTransfered.Add(item.ID);
									transfersShown |= ActivateItem(item, false, null);
								}
							}
						}
					}
					finally
					{
						Cursor.Current = old;
					}
				}
				if(transfersShown && App.AppInstance.CurrentUserSetting.TransfersSwitch)
				{
					App.AppInstance.PrimaryWindow.BrowseDownloads(idListTransfered);
				}
			}
		}
		/// <summary>
		/// Like downloadClick, but asks where to save. A lone folder gets a folder picker and a
		/// scoped search; one file gets a save dialog; several files get a folder picker.
		/// </summary>
		private void downloadToClick(object sender, System.EventArgs e)
		{
			if (FirePreActivation()) return;

			if (list.SelectedTags.Count > 10)
			{
				DialogResult result = EWM.MessageBox("You are about to open, download or stream more than 10 files.\nAre you sure you want to continue ?", "Activation Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result != DialogResult.Yes) return;
			}


			ArrayList idListTransfered = new ArrayList();
			bool transfersShown = false;

			Cursor old = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				bool searched = false;
				if (this.list.SelectedTags.Count == 1)
				{
					

					IBrowseFolder browseFolder = list.SelectedTags[0] as IBrowseFolder;
					if (browseFolder != null)
					{

						FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
						folderBrowser.ShowNewFolderButton = true;
						folderBrowser.SelectedPath = App.AppInstance.CurrentUserSetting.DefaultDownloadToFolder;
						folderBrowser.Description = "Choose the location where you would like to download these files.";

						// The chosen path becomes the new DefaultDownloadToFolder before the
						// search starts, so later dialogs open there. If the user cancels,
						// searched stays false and the per-item path below runs.
						if (folderBrowser.ShowDialog(this) == DialogResult.OK)
						{
							App.AppInstance.CurrentUserSetting.DefaultDownloadToFolder = folderBrowser.SelectedPath;
							AndQuery andQuery = new AndQuery();
							SharePanel.SearchUsingCurrentMembership(andQuery, folderBrowser.SelectedPath, SearchResultTypes.Download, browseFolder, this);
							searched = true;
						}
					}
				}

				if (!searched)
				{
					// This local ArrayList named list hides the list field inside the block;
					// this.list still refers to the control, and the bare list means the filtered
					// downloadable items.
					ArrayList list = new ArrayList();
					foreach (IBrowseItem item in this.list.SelectedTags)
					{
						if (item.Downloadable)
						{
							list.Add(item);
						}
					}

					if (list.Count > 0)
					{
						if (list.Count == 1)
						{
							IBrowseItem item = (IBrowseItem)list[0];

							SaveFileDialog saveFileDialog = new SaveFileDialog();
							saveFileDialog.CheckPathExists = true;
							// The file name and extension come from the remote item's name, so the
							// dialog offers the same file name as the default.
							saveFileDialog.DefaultExt = System.IO.Path.GetExtension(item.Name);
							saveFileDialog.FileName = System.IO.Path.GetFileName(item.Name);
							saveFileDialog.InitialDirectory = App.AppInstance.CurrentUserSetting.DefaultDownloadToFolder;
							saveFileDialog.OverwritePrompt = true;
							saveFileDialog.RestoreDirectory = true;
							saveFileDialog.DefaultExt = System.IO.Path.GetExtension(item.Name);

							if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
							{
								string path = saveFileDialog.FileName;
								string folder = System.IO.Path.GetDirectoryName(path);
								App.AppInstance.CurrentUserSetting.DefaultDownloadToFolder = folder;
								// An existing file at the chosen path is deleted before the
								// transfer starts. Any error while deleting is ignored, and the
								// activation still runs.
								if (System.IO.File.Exists(path))
								{
									try
									{
										System.IO.File.Delete(path);
									}
									catch (Exception)
									{
									}
								}

								// A single file is activated directly with the chosen folder and
								// full path, so its ID is not added to idListTransfered.
								transfersShown |= item.Activate(folder, path, true, false);
							}
						}
						else
						{
							FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
							folderBrowser.ShowNewFolderButton = true;
							folderBrowser.SelectedPath = App.AppInstance.CurrentUserSetting.DefaultDownloadToFolder;
							folderBrowser.Description = "Choose the location where you would like to download these files.";
							if (folderBrowser.ShowDialog(this) == DialogResult.OK)
							{
								// The folder is passed to ActivateItem for every item, so all
								// files land in the same chosen directory.
								using(this.list.GetUpdateContext())
								{
									App.AppInstance.CurrentUserSetting.DefaultDownloadToFolder = folderBrowser.SelectedPath;
									foreach (IBrowseItem item in list)
									{
										idListTransfered.Add(item.ID);
										transfersShown |= ActivateItem(item, false, folderBrowser.SelectedPath);
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				Cursor.Current = old;
			}
			if(transfersShown && App.AppInstance.CurrentUserSetting.TransfersSwitch)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.BrowseDownloads(idListTransfered);
			}
		}
		/// <summary>
		/// Plays the selection: music items are queued in the player, and each selected folder
		/// starts its own Listen search using the user's "Audio" media-type query.
		/// </summary>
		private void playClick(object sender, System.EventArgs e)
		{
			ArrayList idListTransfered = new ArrayList();
			ArrayList toPlay = new ArrayList();
			foreach (IBrowseItem sf in this.list.SelectedTags)
			{
				if (sf is IMusicItem)
				{
					toPlay.Add(sf);
				}
				// This is not an else-if, so an item that is both a music item and a folder would
				// be queued and also searched.
				if (sf is IBrowseFolder)
				{
					IBrowseFolder bf = sf as IBrowseFolder;
					ISearchQuery query = BriraRex.Core.App.AppInstance.CurrentUserSetting.MediaTypes.GetType("Audio").Query;
					BriraRex.Core.Search.StartSearch(query, SearchResultTypes.Listen, null, bf.Owner, bf.Group, bf, null, null);
				}
			}
			if (toPlay.Count > 0)
			{
				GMediaPlayer.MediaPlayer.AddMusicItems(toPlay, true, true, true);
			}
		}

		/// <summary>
		/// Activating a row in the list (for example by double-click) runs the same path as the
		/// Open menu command.
		/// </summary>
		private void list_Activation(object sender, System.EventArgs e)
		{
			openClick(sender, e);
		}

		private void unshareClick(object sender, System.EventArgs e)
		{
			UnshareSelection();
		}

		/// <summary>
		/// Open With works only when exactly one item is selected; folders and music items are
		/// ignored.
		/// </summary>
		private void openWithClick(object sender, System.EventArgs e)
		{
			System.Collections.ICollection items = this.list.SelectedTags;
			if (items.Count == 1)
			{
				foreach (IBrowseItem item in items)
				{
					if (item is IBrowseFolder)
						continue;

					if (item is IMusicItem)
						continue;

					string path;
					RemoteFile rf = item as RemoteFile;
					if (rf != null)
					{
						// For a remote file, the local path comes from its download record, and
						// the command ends quietly if that file is not on disk yet.
						UserDownload download = this._downloads.GetDownload((ItemID)rf.ID);
						if (!download.LocalFileExists)
							return;

						path = download.LocalPath;
					}
					else
					{
						SharedFile sharedFile = item as SharedFile;
						if (sharedFile != null)
						{
							path = sharedFile.LocalPath;
						}
						else
							return;
					}

					// Only a RemoteFile or a SharedFile reaches this point, since every other item
					// type returns earlier.
					BriraRex.Core.App.AppInstance.Commands.OpenWith(path);
				}
			}
		}

		private void glogClick(object sender, System.EventArgs e)
		{
			// All selected items must share one group. group is set from the first item, and any
			// later item from another group resets it to null and stops the scan.
			Grouper.Network.Group group = null;
			foreach (IBrowseItem item in this.list.SelectedTags)
			{
				if (group == null)
				{
					group = item.Group;
				}
				else
				{
					Grouper.Network.Group g = item.Group;
					if (group != g)
					{
						group = null;
						break;
					}
				}
			}
			// With no rows selected, the glog goes to the panel's own _group.
			if (this.list.SelectedItems.Count == 0)
			{
				group = this._group;
			}
			if (group == null)
			{
				EWM.MessageBox("Can't glog files that are shared in different groups", "Can't Glog", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			using (GlogPoster poster = new GlogPoster())
			{
				poster.Group = group;
				poster.AddFiles(this.list.SelectedTags);

				if (UIUtility.Singleton.ShowDialogSmart(poster) == DialogResult.OK)
				{
					// The members panel is created on demand before it is told about the new glog
					// thread.
					LazyCreateGroupMembersPanel();
					this.groupMembersPanel.SetGroup(group);
					this.groupMembersPanel.FireNewGlogThreadCreated(poster.GetGlogItem());
				}
			}
		}

		private void commentClick(object sender, System.EventArgs e)
		{
			IBrowseItem item = this.list.SelectedTag as IBrowseItem;
			if (item != null)
			{
				// Items owned by someone else are not editable, so a single foreign item opens the
				// read-only comment view instead.
				if (item.Owner != App.AppInstance.CurrentUser)
				{
					readCommentClick(null, System.EventArgs.Empty);
					return;
				}
			}

			string description = "";
			// single stays true only while every selected item is in the same group as the first.
			bool single = true;
			Grouper.Network.Group group = null;
			ICollection list = this.list.SelectedTags;
			foreach (IBrowseItem sf in list)
			{
				if (group != null)
				{
					single &= (group == sf.Group);
				}
				if (group == null)
				{
					group = sf.Group;
				}
				if (sf is SharedItem)
				{
					// The dialog is prefilled with a comment only if all SharedItems agree:
					// comments "a","a" give "a", while "a","b" reset it to empty and stop the
					// scan.
					if (description != "")
					{

						if (description != (sf as SharedItem).Comment)
						{
							description = "";
							break;
						}
					}
					else
					{
						description = (sf as SharedItem).Comment;
					}
				}
			}

			using(CommentEdit commentDialog = new CommentEdit(description, single))
			{
				if (UIUtility.Singleton.ShowDialogSmart(commentDialog) == DialogResult.OK)
				{
					foreach (IBrowseItem sf in list)
					{
						if (sf is SharedItem)
						{
							(sf as SharedItem).Comment = commentDialog.Comment;
						}
					}
					this.contextMenuPanel.BeginUpdate();
					// The Read Comment entry is enabled and shown exactly when the dialog returned
					// a non-null comment.
					this.guiReadComment.Enabled = this.guiReadComment.Visible = !(commentDialog.Comment == null);
					this.contextMenuPanel.EndUpdate();

					if (commentDialog.Glog)
					{
						LazyCreateGroupMembersPanel();
						this.groupMembersPanel.SetGroup(group);
						this.groupMembersPanel.FireNewGlogThreadCreated(commentDialog.GetGlogItem(this.list.SelectedTags));
					}
				}
			}
			// The Description column is refreshed for every selected row even if the dialog was
			// cancelled, re-reading each item's current description.
			using(this.list.GetUpdateContext())
			{
				int nDescriptionColumn = GetColumnFor(ItemProperties.Description);
				foreach (GItemBrowser gItem in this.list.SelectedItems)
				{
					if (gItem != null)
					{
						gItem.SubItems[nDescriptionColumn].Text = gItem.GrouperItem.Description;
						SetDescriptionImage(gItem);
					}
				}
			}
		}
		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////

		#region Query Actions

		private void favoriteSearchClick(object sender, System.EventArgs e)
		{
			// A preset search needs a user or a group to scope it; otherwise the click does
			// nothing.
			if (this.IsSearchValid)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.ShowBrowser();
				// The favourite-files query is built with a limit argument of 5000; the title
				// passed next is used for the results view.
				FavoriteQuery favoriteQuery = new FavoriteQuery(5000);
				SharePanel.SearchUsingCurrentMembership(favoriteQuery, "Favorite Files", SearchResultTypes.Browse, null, this);
			}
		}

		private void descriptionSearchClick(object sender, System.EventArgs e)
		{
			if (this.IsSearchValid)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.ShowBrowser();
				DescriptionQuery descriptionQuery = new DescriptionQuery();
				SharePanel.SearchUsingCurrentMembership(descriptionQuery, "Files with Descriptions", SearchResultTypes.Browse, null, this);
			}
		}

		private void recentSearchClick(object sender, System.EventArgs e)
		{
			if (this.IsSearchValid)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.ShowBrowser();
				// Defaults to 7 days when no app instance or user settings exist; otherwise the
				// user's FreshShareTime in days sets the window.
				int freshShareTime = 7;
				if (BriraRex.Core.App.AppInstance != null && BriraRex.Core.App.AppInstance.CurrentUserSetting != null)
					freshShareTime = BriraRex.Core.App.AppInstance.CurrentUserSetting.FreshShareTime;
				RecentlySharedQuery recentlyShared = new RecentlySharedQuery(TimeSpan.FromDays((double) freshShareTime));
				SharePanel.SearchUsingCurrentMembership(recentlyShared, "Recently Shared Files", SearchResultTypes.Browse, null, this);
			}
		}

		private void popularSearchClick(object sender, System.EventArgs e)
		{
			if (this.IsSearchValid)
			{
				BriraRex.Core.App.AppInstance.PrimaryWindow.ShowBrowser();
				IsPopularQuery popularQuery = new IsPopularQuery();
				SharePanel.SearchUsingCurrentMembership(popularQuery, "Most Popular Files", SearchResultTypes.Browse, null, this);
			}
		}

		#endregion

		/// <summary>
		/// True when the browser currently targets a user or a group. The preset query commands use
		/// it as their guard.
		/// </summary>
		private bool IsSearchValid
		{
			get
			{
				return (this._user != null) || (this._group != null);
			}
		}

		/// <summary>
		/// Maps the slider position linearly onto image size: v=0 gives 75, v=1 gives 200, and
		/// v=0.5 gives 75+Round(62.5)=137, because Math.Round rounds half to even.
		/// </summary>
		private void OnSliderMoved(float v)
		{
			this.list.ImageSize = 75 + (int) Math.Round((125f * v));
			this.list.Update();
		}

		//////////////////////////////////////////////////////////////////////////////////////////


		#region Downloads

		private void _downloads_DownloadBytesEvent(UserDownload dl)
		{

			// Download events can be raised on another thread. The handler re-posts itself with
			// BeginInvoke and returns, so the row updates below run only on the UI thread.
			if (base.InvokeRequired)
			{
				Grouper.Sharing.UserDownloads.DownloadEventHandler method = new Grouper.Sharing.UserDownloads.DownloadEventHandler(this._downloads_DownloadBytesEvent);
				this.BeginInvoke(method, new object[] { dl });
				return;
			}

			// Downloads for files not shown in this browser have no entry in _mapItemIDs and are
			// ignored.
			GItemBrowser item = (GItemBrowser)this._mapItemIDs[dl.FileID];
			if (item == null)
			{
				return;
			}
			item.IsLAN = dl.ConnectionType == Grouper.Network.ConnectionTypes.LAN;
			item.ProgressValue = dl.PercentDone;
			// Sub-item 8 is the download status column; during transfer it shows the percent text.
			item.SubItems[8].Text = dl.PercentDoneString;
		}

		/// <summary>
		/// On a status change, the row's progress and status text are updated, and the status icons
		/// switch between local (completed) and downloading.
		/// </summary>
		private void _downloads_DownloadStatusChangedEvent(UserDownload dl)
		{
			if (base.InvokeRequired)
			{
				Grouper.Sharing.UserDownloads.DownloadEventHandler method = new Grouper.Sharing.UserDownloads.DownloadEventHandler(this._downloads_DownloadStatusChangedEvent);
				this.BeginInvoke(method, new object[] { dl });
				return;
			}

			GItemBrowser item = (GItemBrowser)this._mapItemIDs[dl.FileID];
			if (item == null)
			{
				return;
			}
			item.IsLAN = dl.ConnectionType == Grouper.Network.ConnectionTypes.LAN;
			item.ProgressValue = dl.PercentDone;
			item.SubItems[8].Text = dl.Status;
			if (dl.IsCompleted)
			{
				item.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kLOCAL_INDEX;
				item.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kLOCAL_INDEX;
				string path = dl.LocalPath;
				// The completed file's local path is added through lfip.Add; a return value of -1
				// leaves the existing thumbnail icon unchanged.
				int num = lfip.Add(path, item);
				if (num != -1)
				{
					item.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = new GImageIndex(kLARGE_LOCAL_PROVIDER, num);
				}
			}
			else
			{
				item.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kDOWNLOAD_INDEX;
				item.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kDOWNLOAD_INDEX;
			}
			// Menu items are refreshed because a completed download changes which commands apply
			// to the row.
			UpdateMenuItems();
		}

		/// <summary>
		/// A newly added download marks its row with the downloading icon in both details and
		/// thumbnail modes.
		/// </summary>
		private void _downloads_DownloadAddedEvent(UserDownload dl)
		{
			if (base.InvokeRequired)
			{
				Grouper.Sharing.UserDownloads.DownloadEventHandler method = new Grouper.Sharing.UserDownloads.DownloadEventHandler(this._downloads_DownloadAddedEvent);
				this.BeginInvoke(method, new object[] { dl });
				return;
			}

			GItemBrowser item = (GItemBrowser)this._mapItemIDs[dl.FileID];
			if (item == null)
			{
				return;
			}
			item.IsLAN = dl.ConnectionType == Grouper.Network.ConnectionTypes.LAN;
			item.ProgressValue = dl.PercentDone;
			item.SubItems[8].Text = dl.Status;
			item.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kDOWNLOAD_INDEX;
			item.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kDOWNLOAD_INDEX;

		}

		/// <summary>
		/// When a download is removed, its progress bar is reset. A completed download keeps the
		/// local icon; any other goes back to the remote status text and icon.
		/// </summary>
		private void _downloads_DownloadRemovedEvent(UserDownload dl)
		{
			if (base.InvokeRequired)
			{
				Grouper.Sharing.UserDownloads.DownloadEventHandler method = new Grouper.Sharing.UserDownloads.DownloadEventHandler(this._downloads_DownloadRemovedEvent);
				this.BeginInvoke(method, new object[] { dl });
				return;
			}

			GItemBrowser item = (GItemBrowser)this._mapItemIDs[dl.FileID];
			if (item == null)
			{
				return;
			}
			item.ProgressValue = 0;
			if (dl.IsCompleted)
			{
				item.SubItems[8].Text = dl.Status;
				item.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kLOCAL_INDEX;
				item.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kLOCAL_INDEX;
				return;
			}
			item.SubItems[8].Text = __strRemote;
			item.SubItems[8].DetailsModeImageIndexes[kSTATUS_D] = kREMOTE_INDEX;
			item.SubItems[0].ThumbnailsModeImageIndexes[kSTATUS_T] = kREMOTE_INDEX;
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////

		private void AppInstance_LocalUserLoginEvent(object sender, BriraRex.Core.App.LocalUserLoginEventArgs args)
		{
			// Browse history is cleared on every login change. A logout or null user clears the
			// view, and for a known user it saves the list's column state into that user's host
			// settings first.
			browseHistory.Reset();
			if (args.User == null || (!args.Login))
			{
				Browse(null);
				if (args.User != null)
				{
					if (BriraRex.Core.App.AppInstance != null)
					{
						if (BriraRex.Core.App.AppInstance.SharingManager != null)
						{

							UserSettings us = BriraRex.Core.App.AppInstance.SharingManager.HostSettings.GetUserSettings(args.User);
							if (us != null)
							{
								us.BrowserStateString = this.list.GetStateString();
							}
						}
					}
				}
				this.list.Clear();
				return;
			}
			// On login, the view attaches to the user's download collection so the progress
			// handlers above begin receiving events.
			UserDownloads downloads = BriraRex.Core.App.SharingMgr.GetDownloads(args.User);
			SetDownloads(downloads);

			using(this.list.GetUpdateContext())
			{
				// ItemHeight is set before the saved state is applied. SetAutoDetailsLevel then
				// picks small or large images from whatever height the restored state leaves.
				this.list.ItemHeight = 9;
				this.list.SetStateString(BriraRex.Core.App.AppInstance.CurrentUserSetting.BrowserStateString, true);
				SetAutoDetailsLevel();
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////

		private void SetDownloads(UserDownloads downloads)
		{
			// Handlers are detached from the previous collection before switching, so its events
			// stop updating this view. Removal works because delegates to the same method and
			// target compare equal.
			if (_downloads != null)
			{
				_downloads.DownloadBytesEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadBytesEvent);
				_downloads.DownloadStatusChangedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadStatusChangedEvent);
				_downloads.DownloadAddedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadAddedEvent);
				_downloads.DownloadRemovedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadRemovedEvent);
			}
     
			_downloads = downloads;

			if (_downloads != null)
			{
				_downloads.DownloadBytesEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadBytesEvent);
				_downloads.DownloadStatusChangedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadStatusChangedEvent);
				_downloads.DownloadAddedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadAddedEvent);
				_downloads.DownloadRemovedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadRemovedEvent);
			}
		}


		//////////////////////////////////////////////////////////////////////////////////////////

		protected void SetDetailsLevel(bool less)
		{
			// The row height and large-image mode are switched together for columns 0, 9 and the
			// group column, so icons match the row size.
			using (this.list.GetUpdateContext())
			{
				if (less)
				{
					this.list.ItemHeight = (kSMALL_SIZE);
					this.list.Columns[0].LargeImages = false;
					this.list.Columns[9].LargeImages = false;
					this.list.Columns[__iColGroup].LargeImages = false;
				}
				else
				{
					this.list.ItemHeight = kLARGE_SIZE;
					this.list.Columns[0].LargeImages = true;
					this.list.Columns[9].LargeImages = true;
					this.list.Columns[__iColGroup].LargeImages = true;
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////

		protected void SetAutoDetailsLevel()
		{
			// Treats any height at or below kSMALL_SIZE as the compact layout and anything larger
			// as the detailed one.
			SetDetailsLevel(this.list.ItemHeight <= kSMALL_SIZE);
		}

		//////////////////////////////////////////////////////////////////////////////////////////

		private void OnItemDrag(object sender, ItemDragEventArgs e)
		{
			// The dragged item is offered for copy, move or scroll effects; the drop target
			// decides which one applies.
			DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
		}

		/// <summary>
		/// Delete unshares the selection only inside a folder owned by the current user, and only
		/// after confirmation; elsewhere the key does nothing.
		/// </summary>
		private void OnItemsDelete(object sender, System.EventArgs e)
		{
			if (this.CurrentFolder != null && this.CurrentFolder.Owner == BriraRex.Core.App.AppInstance.CurrentUser)
			{
				if 
				( 
					EWM.MessageBox
					(
						"Are you sure you want to unshare these files?", 
						"Confirm Unshare", 
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Question
					) == DialogResult.Yes
				) 
				{
					UnshareSelection();
					UpdateMenuItems();
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////////////////////

		#region IGICompare implementation

		/// <summary>
		/// Compares two items for sorting the ShareBrowser.
		/// </summary>
		/// <param name="i1">Item 1 to compare.</param>
		/// <param name="i2">Item 2 to compare.</param>
		/// <param name="column">Column that is being sorted.</param>
		/// <returns>Positive if i1 greater, 0 if i1 equals i2, negative if i1 less than i2.</returns>
		public int CompareGItems(GList list, GItem i1, GItem i2, int column)
		{
			// Rows without a tag compare equal, so their relative order is left to the list.
			if (i1.Tag == null || i2.Tag == null)
				return 0;

			GItemBrowser gI1 = (GItemBrowser)i1;
			GItemBrowser gI2 = (GItemBrowser)i2;

			// IsFolder is subtracted as a number: when i1's value is greater, the result is
			// negative and i1 sorts earlier, so that kind stays ahead of the other regardless of
			// column.
			int compare = gI2.IsFolder - gI1.IsFolder;
			if (compare != 0)
				return compare;

			GColumn gColumn = this.list.Columns[column];

			// Columns tagged with an ItemProperties value compare through the item itself. Columns
			// tagged with an int are dispatched by column index, and text columns compare their
			// display text ignoring case.
			if (gColumn.Tag is ItemProperties)
			{
				ItemProperties property = (ItemProperties)gColumn.Tag;
				compare = gI1.GrouperItem.CompareProperty(gI2.GrouperItem, property);
			}
			else if (gColumn.Tag is int)
			{
				int colIndex = column; 
				switch(colIndex)
				{
					case 10: // Group
					case 4: // Owner
					case 8: // Downloading
					case 9: // Downloaded
					case 11:
						compare = string.Compare(i1.SubItems[column].Text, i2.SubItems[column].Text, true);
						break;
					case 1: // Downloads
						compare = gI1.GrouperItem.CompareProperty(gI2.GrouperItem, ItemProperties.Downloads);
						break;
					case 3: // Relevance
						compare = gI1.GrouperItem.CompareProperty(gI2.GrouperItem, ItemProperties.Downloads);
						break;
					case 2: // Description
						compare = gI1.GrouperItem.CompareProperty(gI2.GrouperItem, ItemProperties.Description);
						break;
				}
			}

			// Ties on the chosen column fall back to a case-sensitive comparison of item names,
			// which gives the sort a stable secondary order.
			if (compare == 0)
			{
				compare = String.Compare(gI1.GrouperItem.Name, gI2.GrouperItem.Name);
			}

			return compare;
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////////////////

		private void SetLabelPath(string location)
		{
			// Shows the location alone, without the bracketed count or filter note.
			SetLabelPath(location, -1, false);
		}

		/// <summary>
		/// Builds the path label. With count 3 and filtered true, it appends a colour marker and "
		/// [3 items, filtered]". Count 1 or 0 gives "item" without an s, and count -1 with no
		/// filter shows the bare location.
		/// </summary>
		private void SetLabelPath(string location, int count, bool filtered)
		{
			this.tt.SetToolTip(this.lblPath, location);
			string text = location;
			if (((count != -1) || filtered))
			{
				string uifString = text;
				text = uifString + UIUtility.FormattedString.SetColor(Color.FromArgb(208, 0x70, 0)) + " [";
				if (count != -1)
				{
					string text2 = text + count.ToString() + " item";
					if (count > 1)
					{
						text = text2 + 's';
					}
					else
					{
						text = text2;
					}
				}
				if (filtered)
				{
					text = text + ", filtered";
				}
				text = text + ']';
			}
			this.lblPath.Text = text;
		}
	}
}
