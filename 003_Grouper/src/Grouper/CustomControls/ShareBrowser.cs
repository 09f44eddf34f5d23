/*
 * Runs the sharing browser's list: it picks which columns, toolbar buttons and context-menu items
 * are shown and enabled, accepts files, folders, URLs and tree nodes dropped onto the list, and
 * assigns icons and profile images to list items. UpdateMenuItems is the hub that most state
 * changes lead back to: setting CurrentFolder or selecting the tab re-runs it, and it reads the
 * selection, the glog mode flag and the download list. File and URL drops are recorded in fields
 * (droppedUrl, droppedLive365Url, droppedFiles) and a WM_GROUPERDROP message is posted to the
 * control itself, so the sharing work runs later in WndProc. Tree-node drops are shared directly
 * from the drop handler. Every sharing path ends in ShareFiles, which only accepts a writeable
 * SharedFolder owned by the current user. InitializeImageManagement must run before SetItemImage
 * or the index getters, because they use the provider indexes and image indexes it stores.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;

using BriraRex.Browsing;	// for BrowseManager
using BriraRex.Forms;			// for popup forms
using BriraRex.Core;			// for App global
using Grouper.Network;				// for User
using Grouper.Sharing;			// for IBrowseItem



namespace Grouper.CustomControls {
  /// <summary>
  /// ShareBrowser is a 1-stop-shopping, fully functional browser/sharing control
  /// that is not much more than an app shell.
  /// </summary>
  public partial class ShareBrowser : PrimaryPanel, GICompare, GIDrawSubItems {

    #region Event Handling
    /// <summary>
    /// Shows or hides a list column; column 0 is never touched, so the first column stays visible
    /// whatever is passed.
    /// </summary>
    public void EnableColumn(int iCol, bool fShow) {
      if (iCol == 0)
        return;
      list.Columns[iCol].Enabled = fShow;
    }

    /// <summary>
    /// Enables a column only when at least one listed item can carry that property, and disables it
    /// otherwise; items whose Tag is not an IBrowseItem are ignored.
    /// </summary>
    private void UpdateColumnVisibilities() {
      // One flag per ItemProperties value, set to true by the first item that supports the
      // property; with an empty list every flag stays false and every mapped column except the
      // type column is disabled.
      bool[] prop = new bool[(int)ItemProperties.__COUNT];
      IBrowseItem i;
      int c;
      ItemProperties prop_id;
      foreach (GItem gi in list.Items) {
        i = gi.Tag as IBrowseItem;
        if (i == null) continue;
        for (c = 0; c < (int)ItemProperties.__COUNT; c++) {
          // Once some item has turned a property on, later items need not be checked for it.
          if (prop[c])
            continue;
          prop_id = (ItemProperties)c;
          switch (prop_id) {
            // Favorite and Description are decided by what the item can hold rather than by
            // whether it holds a value now, so the column appears even when no item has a favorite
            // or a comment yet.
            case ItemProperties.Favorite:		// special cases
              if (i.CanHaveFavorite)
                prop[c] = true;
              break;
            case ItemProperties.Description:
              if (i.CanHaveDescription)
                prop[c] = true;
              break;
            default:
              if (i.HasProperty(prop_id))
                prop[c] = true;
              break;
          }
        }
      }
      for (c = 0; c < (int)ItemProperties.__COUNT; c++) {
        int iCol = GetColumnFor(c);
        // The type column is left as it is whatever the flags say.
        if (iCol != __iColType)
          EnableColumn(iCol, prop[c]);
      }
    }

    /// <summary>
    /// Get the column for the given itemproperty
    /// </summary>
    private int GetColumnFor(ItemProperties prop) {
      // The map value is cast to int, so each property must have an entry in _mapPropToColumn.
      return (int)_mapPropToColumn[prop];
    }

    /// <summary>
    /// Get the column for the given itemproperty
    /// </summary>
    private int GetColumnFor(int prop) {
      return (int)_mapPropToColumn[(ItemProperties)prop];
    }

    /// <summary>
    /// A folder icon depends on whether its owner's host is online in its group (see SetItemImage),
    /// so a login or logout redraws every folder item's icon; other items keep theirs.
    /// </summary>
    private void App_UserStatusChangedEvent(object sender, User user, Group group, bool fLogin) {
      IBrowseItem ibi;
      foreach (GItemBrowser oItem in list.Items) {
        ibi = (IBrowseItem)oItem.Tag;
        if (ibi is IBrowseFolder)
          SetItemImage(oItem);
      }
    }

    /// <summary>
    /// Switches between details and thumbnail views; any other view mode also goes to details.
    /// </summary>
    private void OnBrowserModeClicked(object sender, EventArgs e) {
      GList.ViewModes NewViewMode;
      NewViewMode = (list.ViewMode == GList.ViewModes.Details)
        ? GList.ViewModes.Thumbnail
        : GList.ViewModes.Details;
      list.ViewMode = NewViewMode;
    }

    /// <summary>
    /// Updates the visiblity and enabledness of the various toolbar menu items.
    /// </summary>
    private void UpdateMenuItems() {
      contextMenuPanel.BeginUpdate();
      // The control's own Visible flag serves as the foreground test; while it is false, nearly
      // every action below is disabled or hidden.
      bool comAppInForeground = Visible;
      // In glog mode the selection is treated as empty, so every selection-driven item below acts
      // as if nothing is selected.
      int cSelected = inGlogMode ? 0 : list.SelectedItems.Count;
      bool fSelected = (cSelected != 0);
      // The current folder counts as owned only when it exists, is writeable and belongs to the
      // current user; this is the same test the drag and drop handlers and ShareFiles use.
      bool fOwned = (CurrentFolder != null) && CurrentFolder.IsWriteable && (CurrentFolder.Owner == App.AppInstance.CurrentUser);
      bool fFolder = false, fRemoteFile = false, fLocalFile = false, fDirectory = false;
      bool fFavorite = true;
      bool fCanFav = false;
      bool fCanComment = false;
      // The flags that start from fSelected are ANDed over the selection, so they stay true only
      // if every selected item passes; the flags ANDed with |= start false and become true if any
      // item passes.
      bool fMutable = fSelected;
      bool fIsOne = (cSelected == 1);
      bool fAllItems = fSelected;
      bool fSharedItem = false;
      if (fSelected) {
        foreach (IBrowseItem ibi in list.SelectedTags) {
          // Any GroupProxy in the selection turns off glogging.
          fAllItems &= !(ibi is GroupProxy);
          fMutable &= (ibi.Owner == App.AppInstance.CurrentUser);
          // fIsOne ends true only for a single selected item that has a description; it drives the
          // read-comment item.
          fIsOne &= ibi.HasProperty(ItemProperties.Description);
          fFavorite &= (ibi.FavoriteRank > 0);
          fCanFav |= ibi.CanHaveFavorite;
          fCanComment |= ibi.CanHaveDescription;
          if (ibi is IBrowseFolder) {
            fFolder = true;
            if (ibi is RemoteFolder)
              fRemoteFile = true;
          }
          // Music items and both stream types set fFolder, which is what enables Play, so Play
          // covers folders as well as these items.
          if (ibi is IMusicItem || ibi is RemoteLive365Stream || ibi is SharedLive365StreamFile)
            fFolder = true;
          else if (ibi is SharedItem) {
            if (ibi is SharedFile)
              fSharedItem = true;
          }
          else if (ibi is RemoteFile) {
            // For a remote file, a completed download makes it openable and browsable as shared, a
            // missing download record makes it downloadable, and a download still in progress
            // enables neither.
            if (!(ibi is RemoteFolder)) {
              UserDownload download =	_downloads == null ? null : _downloads.GetDownload(ibi.ID);
              if (download != null) {
                if (download.IsCompleted) {
                  fLocalFile = true;
                  fSharedItem = true;
                }
              } else {
                fRemoteFile = true;
              }
            }
            else
              fLocalFile = true;
          }
        }
      }
      // fDirectory is only worked out for a single selection; with several items selected, Open
      // depends on fLocalFile alone.
      if (cSelected == 1) {
        fDirectory = (list.SelectedTags[0] as IBrowseFolder != null);
      }

      guiPlay.Enabled = guiPlay.Visible = fFolder && comAppInForeground;
      guiOpen.Enabled = guiOpen.Visible = ((fLocalFile || fDirectory) && comAppInForeground);
      guiDownload.Enabled = guiDownload.Visible = (fRemoteFile && comAppInForeground);
      // Download To always follows Download, so it needs a remote file that has no download
      // record.
      guiDownloadTo.Enabled = guiDownloadTo.Visible = guiDownload.Enabled;
      guiOpenWith.Enabled = guiOpenWith.Visible = ((fLocalFile && !fDirectory) && cSelected == 1 && comAppInForeground);
      guiFavorite.Enabled = (fMutable && fCanFav) && comAppInForeground;
      guiRecentShares.Visible = true;
      guiSearchFavorite.Visible = true;
      guiSearchDescription.Visible = true;
      guiPopular.Visible = true;
      // Browse also needs the parent to be a SharePanel whose GroupsFirst is set.
      guiBrowse.Enabled = IsSearchValid && _group != null && Parent is SharePanel && ((this.Parent as SharePanel).GroupsFirst);
      guiSearchDescription.Enabled = guiSearchFavorite.Enabled = guiRecentShares.Enabled = guiPopular.Enabled = IsSearchValid;
      guiRandomMusic.Enabled = guiFavoriteMusic.Enabled = guiPopularMusic.Enabled = guiRecentMusic.Enabled = IsSearchValid;
      guiBrowseTo.Visible = guiBrowseTo.Enabled = (cSelected == 1 && CurrentFolder is SearchResults);
      guiBrowseToFolder.Enabled = guiBrowseToFolder.Visible = ((cSelected == 1) && fSharedItem);
      guiGlogThis.Visible = inGlogMode ? false : comAppInForeground;
      guiGlogThis.Enabled = fAllItems && comAppInForeground;
      guiSendLink.Visible = true;
      guiMiniMailLink.Visible = true;
      guiSendLink.Enabled = VerifyCanIMLink() && !inGlogMode && comAppInForeground;
      guiMiniMailLink.Enabled = VerifyCanMiniMailLink() && !inGlogMode && comAppInForeground;
      // When the control is not visible, glog-explore stays enabled as long as a group is set;
      // when it is visible, glog mode must be off and the search valid.
      guiGlogExplore.Enabled = ((!comAppInForeground || !inGlogMode && IsSearchValid) && _group != null);
      guiGlogExplore.Visible = !comAppInForeground || !inGlogMode;
      guiGlogReply.Visible = inGlogMode ? comAppInForeground : false;
      guiGlogModify.Visible = inGlogMode ? comAppInForeground : false;
      guiGlogNewEntry.Visible = inGlogMode ? comAppInForeground : false;
      guiGlogDelete.Visible = inGlogMode ? comAppInForeground : false;
      guiGlogNewEntry.Enabled = comAppInForeground;
      guiGlogReply.Enabled = (groupMembersPanel == null || (groupMembersPanel.SelectedGlogItem == null)) ? false : comAppInForeground;
      // Modify and Delete need a selected glog entry written by the current user; Reply needs only
      // a selected entry.
      guiGlogModify.Enabled = guiGlogDelete.Enabled = ((groupMembersPanel == null) || (groupMembersPanel.SelectedGlogItem == null || (groupMembersPanel.SelectedGlogItem.user != App.AppInstance.CurrentUser))) ? false : comAppInForeground;
      guiComment.Enabled = guiComment.Visible = (fMutable && fCanComment) && comAppInForeground;
      guiReadComment.Enabled = guiReadComment.Visible = fIsOne && comAppInForeground;
      // Pasting a shortcut is only offered on an owned folder with nothing selected and with
      // something pasteable returned by Paste365Shortcut.
      guiPasteShortcut.Enabled = guiPasteShortcut.Visible = ((fOwned && !fSelected && Paste365Shortcut() != null && comAppInForeground));
      guiUnshare.Enabled = guiUnshare.Visible = fMutable && comAppInForeground;

      guiUpload.Enabled = false;
      // Upload needs exactly one selected SharedFile owned by the current user that is a video,
      // has not been uploaded before, and is shorter than 209715200; the same length limit is used
      // by the video share counters.
      guiUpload.Enabled = cSelected == 1 && list.SelectedTag != null &&
              list.SelectedTag is SharedFile && fMutable != false &&
              UIUtility.Singleton.IsVideoFile(((SharedFile)(list.SelectedTag)).Name) &&
              !(App.AppInstance.CurrentUserSetting.Uploads.HasBeenUploaded((list.SelectedTag as SharedFile))) &&
              (list.SelectedTag as SharedFile).Length < 209715200;


      // Updates made between BeginUpdate and EndUpdate take effect together; Invalidate then
      // repaints the panel.
      contextMenuPanel.EndUpdate();
      contextMenuPanel.Invalidate();
    }

    /// <summary>
    /// Set the display mode for the repertoire tree
    /// </summary>
    public GList.ViewModes ViewMode {
      set { list.ViewMode = value; }
    }

    public bool Multiselect {
      set { list.MultiSelect = value; }
    }

    /// <summary>
    /// Configure the buttons according to the passed mode
    /// </summary>
    /// <param name="mode">New button configuration, one defined in ShareBrowser.ButtonMode</param>
    public void ConfigureButtons(ButtonMode mode) {
      // The chosen mode is kept in _buttonMode; each case sets visibility and layout for its own
      // set of buttons.
      _buttonMode = mode;
      switch (mode) {
        // Glog mode keeps only the history buttons; the up and view-mode buttons are moved back to
        // their regular positions even though they are hidden.
        case ButtonMode.Glog:
          backButton.Visible = forwardButton.Visible = backListButton.Visible = forwardListButton.Visible = true;
          sep1.Visible = btnUp.Visible = browserModeButton.Visible = sep2.Visible = selectAllButton.Visible = selectNoneButton.Visible = sliderControl.Visible = false;
          browserModeButton.Location = new System.Drawing.Point(87, 3);
          btnUp.Location = new System.Drawing.Point(69, 3);
          break;

        // Minimal mode hides navigation and selection buttons, moves the view-mode and up buttons
        // to the far left, and sets the image size to 75.
        case ButtonMode.Minimal:
          backButton.Visible = forwardButton.Visible = backListButton.Visible = forwardListButton.Visible = backButton.Visible = forwardButton.Visible = backListButton.Visible = forwardListButton.Visible = sep1.Visible = sep1.Visible = btnUp.Visible = sep2.Visible = selectAllButton.Visible = selectNoneButton.Visible = false;
          btnUp.Visible = browserModeButton.Visible = true;
          browserModeButton.Location = new System.Drawing.Point(3, 3);
          btnUp.Location = new System.Drawing.Point(21, 3);
          // The size slider only makes sense in thumbnail view, so it is shown only then.
          sliderControl.Visible = (list.ViewMode == GList.ViewModes.Thumbnail);
          list.ImageSize = 75;
          break;

        case ButtonMode.Regular:
          backButton.Visible = forwardButton.Visible = backListButton.Visible = forwardListButton.Visible = sep1.Visible = btnUp.Visible = browserModeButton.Visible = sep2.Visible = selectAllButton.Visible = selectNoneButton.Visible = true;
          sliderControl.Visible = (list.ViewMode == GList.ViewModes.Thumbnail);
          browserModeButton.Location = new System.Drawing.Point(87, 3);
          btnUp.Location = new System.Drawing.Point(69, 3);
          break;
      }
    }

    /// <summary>
    /// Maps the image size onto a slider fraction with (size - 75) / 125; for example 75 gives 0,
    /// 200 gives 1 and 137.5 gives 0.5.
    /// </summary>
    protected void SetSliderFromImageSize() {
      float val = (float)list.ImageSize - 75.0f;
      sliderControl.SliderValue = val / 125.0f;
    }

    /// <summary>
    /// The share panel this browser sits in; the browser's searches and member lists go through it.
    /// </summary>
    private SharePanel SharePanel {
      // Null when the control sits in any other kind of parent.
      get { return Parent as SharePanel; }
    }

    private void OnTabSelected() {
      UpdateMenuItems();
    }


    #endregion

    /// <summary>
    /// True when any format on the drag data is named "UniformResourceLocator"; any error while
    /// reading formats counts as no URL.
    /// </summary>
    static bool ContainsURL(System.Windows.Forms.DragEventArgs e) {
      try {
        string[] rgstrFormats = e.Data.GetFormats();
        if (rgstrFormats != null) {
          foreach (string str in rgstrFormats) {
            if (str == "UniformResourceLocator") return true;
          }
        }
        return false;
      } catch {
        return false;
      }
    }

    /// <summary>
    /// Reads the dragged text and tests it as a station URL; any error reading the data counts as
    /// not a station.
    /// </summary>
    private static bool IsLive365Station(System.Windows.Forms.DragEventArgs e) {
      try {
        string URL = e.Data.GetData(System.Windows.Forms.DataFormats.Text) as string;
	      return IsLive365Station(URL);
      } catch {
        return false;
      }
    }

	  /// <summary>
	  /// Only text starting with "javascript:" is parsed; it counts as a station when
	  /// GetStationTitle gives back a mount. A null URL throws inside the try and returns false.
	  /// </summary>
	  private static bool IsLive365Station(string URL) {
      try {
        string mount = null;
				if (URL.StartsWith("javascript:")) {
					string extra;
					Grouper.URLSharer.Live365URLSharer.GetStationTitle(URL, out mount, out extra);
				}
        return mount != null;
      } catch {
        return false;
      }
    }

    /// <summary>
    /// Uses the same owned, writeable folder test as the drop handler, so the cursor never offers a
    /// drop that OnDragDropListView would ignore.
    /// </summary>
    private void OnDragOverListView(object sender, System.Windows.Forms.DragEventArgs e) {
      // allow copy only to the owned shared folder
      if (CurrentFolder == null || !CurrentFolder.IsWriteable || CurrentFolder.Owner != App.AppInstance.CurrentUser) {
        e.Effect = System.Windows.Forms.DragDropEffects.None;
        return;
      }

      // URLs, Explorer file drops and tree nodes are the three kinds the drop handler accepts;
      // anything else gets no drop effect.
      if (ContainsURL(e)) {
        e.Effect = System.Windows.Forms.DragDropEffects.Copy;
        return;
      }
      if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop)) {
        e.Effect = System.Windows.Forms.DragDropEffects.Copy;
        return;
      }
      if (e.Data.GetDataPresent(typeof(NodeExtraCollection))) {
        e.Effect = System.Windows.Forms.DragDropEffects.Copy;
        return;
      }
      e.Effect = System.Windows.Forms.DragDropEffects.None;
    }

    // Overrides ================================================================
    protected override void WndProc(ref System.Windows.Forms.Message m) {
      // WM_GROUPERDROP is posted by OnDragDropListView, so this branch runs after the drop handler
      // has returned, using the dropped fields it stored; every other message goes to the base
      // class.
      if (m.Msg == WM_GROUPERDROP) {
        if (this.droppedUrl != null || this.droppedLive365Url != null) {		// webpage link
          BriraRex.Forms.PopupRequest pop = null;
          string sharup = null;
          try {
            // A wait popup is queued at high priority while the link file is created, and the
            // finally block removes it even if creation throws.
            pop = new BriraRex.Forms.PopupRequest("Creating URL link file.\n\nPlease Wait.", true);
            pop.Priority = int.MaxValue / 2;
            BriraRex.Forms.PopupFormManager.Singleton.QueuePopup(pop, Grouper.Sharing.PopupFlags.Info);

            // A plain URL takes precedence over a station URL; both fields are then cleared so a
            // later file drop is not taken for a URL.
            if (this.droppedUrl != null)
              sharup = new Grouper.URLSharer.URLSharer().CreateSharedURLFile(this.droppedUrl);
            else
              sharup = new Grouper.URLSharer.Live365URLSharer().CreateSharedURLFile(this.droppedLive365Url);
            this.droppedUrl = null;
            this.droppedLive365Url = null;
          } finally {
            if (pop != null)
              BriraRex.Forms.PopupFormManager.Singleton.CancelPopup(pop);
          }

          // A null result from either sharer shows the failure box instead of sharing anything.
          if (sharup != null) {
            ArrayList rgstrFiles = new ArrayList();
            rgstrFiles.Add(sharup);
            this.ShareFiles(rgstrFiles, false);
          } else
            EWM.MessageBox("Error Creating Shared URL Link", "URL Share Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);

        } else {	// else it is a file or directory to be shared
          // Counts the drop breadth first: each dropped entry or subfolder counts one, and each
          // folder adds its direct file count, with subfolders queued. Counting stops once 100 is
          // reached, so huge trees are not fully scanned. For example, one folder with 120 files
          // gives 1 + 120 = 121 and the loop ends.
          int nFiles = 0;
          ArrayList rgstrFiles = new ArrayList();
          rgstrFiles.AddRange(droppedFiles);
          while (rgstrFiles.Count > 0) {
            if (nFiles >= 100) break;
            string strFName = rgstrFiles[0] as string;
            rgstrFiles.RemoveAt(0);
            ++nFiles;
            try {
              if (System.IO.Directory.Exists(strFName)) {
                string[] rgstrFiles2 = System.IO.Directory.GetFiles(strFName);
                if (rgstrFiles2 != null && rgstrFiles2.Length > 0) {
                  nFiles += rgstrFiles2.Length;
                }
                string[] rgstrDirs = System.IO.Directory.GetDirectories(strFName);
                if (rgstrDirs != null && rgstrDirs.Length > 0) {
                  rgstrFiles.AddRange(rgstrDirs);
                }
              }
            } catch (Exception) {
            }
          }
          // At 100 or more the user must confirm, and Cancel drops the whole share; the same
          // threshold turns on the progress form in ShareFiles.
          if (nFiles >= 100) {
            System.Windows.Forms.DialogResult result = EWM.MessageBox("You are about to share 100 or more items. Are you sure you want to proceed ?",
              "Warning",
              MessageBoxButtons.OKCancel,
              MessageBoxIcon.Warning);
            if (result == DialogResult.Cancel)
              return;
          }
          this.ShareFiles(droppedFiles, nFiles >= 100);
        }
      } else {
        base.WndProc(ref m);
      }
    }

    /// <summary>
    /// Handles the drop of a URL by creating the necessary .url file or .lnk file 
    /// which points to the URL and putting it in the shared folder.
    /// </summary>
    private void OnDragDropListView(object sender, System.Windows.Forms.DragEventArgs e) {
      // Drops on any folder that is not a writeable folder owned by the current user are ignored.
      if (CurrentFolder == null || !CurrentFolder.IsWriteable || CurrentFolder.Owner != App.AppInstance.CurrentUser) return;

      // The cursor is restored in the finally block, so it comes back even on Cancel or on a
      // swallowed exception.
      Cursor oldc = App.AppInstance.PrimaryWindow.Cursor;
      try {
        App.AppInstance.PrimaryWindow.Cursor = Cursors.WaitCursor;
        #region DROP_URL
        if (ContainsURL(e)) {
          // A station link is kept apart from a plain URL because WndProc shares the two with
          // different sharers.
          if (IsLive365Station(e)) {
            this.droppedUrl = null;
            this.droppedLive365Url = e.Data.GetData(DataFormats.Text) as string;
          } else {
            this.droppedUrl = e.Data.GetData(DataFormats.Text) as string;
            this.droppedLive365Url = null;
          }
          droppedFiles = null;
          // Posting instead of sharing here lets the drag operation finish first; WndProc reads
          // these fields when the message arrives.
          ShareBrowser.PostMessage(this.Handle, WM_GROUPERDROP, 0, 0);
        } else
          #endregion
        if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
          #region DROP_FILE
          // An empty file list posts nothing, so no share happens.
          string[] rgstrFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
          if (rgstrFiles != null && rgstrFiles.Length > 0) {
            this.droppedFiles = new ArrayList();
            this.droppedFiles.AddRange(rgstrFiles);
            this.droppedUrl = null;
            ShareBrowser.PostMessage(this.Handle, WM_GROUPERDROP, 0, 0);
          }
          #endregion
        } else if (e.Data.GetDataPresent(typeof(NodeExtraCollection))) {
          #region DROP_NODEEXTRA
          NodeExtraCollection dropped = e.Data.GetData(typeof(NodeExtraCollection)) as NodeExtraCollection;
          // Counting is capped at 100, which is enough to decide whether to warn.
          int total = MyComputerBrowser.CountFileItemsRecursive(dropped, 100);
          bool msgSent = (total >= 100);
          if (msgSent) {
            DialogResult result = EWM.MessageBox("You are about to share 100 or more items. Are you sure you want to proceed ?",
              "Warning",
              MessageBoxButtons.OKCancel,
              MessageBoxIcon.Warning);
            if (result == DialogResult.Cancel) {
              // Cancelling reports no drop effect and skips sharing.
              e.Effect = DragDropEffects.None;
              return;
            }
            App.AppInstance.PrimaryWindow.Cursor = Cursors.WaitCursor;
          }
          // Repaints the windows before the synchronous share starts so the closed dialog does not
          // stay drawn.
          App.AppInstance.PrimaryWindow.Update();
          if (this.FindForm() != null)
            this.FindForm().Update();
          ArrayList rgstrPaths = new ArrayList();
          // Each dropped node is shared by its file path, through the same ShareFiles used by the
          // posted file drops.
          foreach (XNodeExtra xne in dropped) {
            rgstrPaths.Add(xne.Fi.Path);
          }
          if (rgstrPaths.Count > 0)
            ShareFiles(rgstrPaths, msgSent);
          #endregion
        }
      } catch (Exception) {
      } finally {
        App.AppInstance.PrimaryWindow.Cursor = oldc;
      }
    }
    #region FIRE_SHARED_VIDEO

    /// <summary>
    /// Counts shared videos shorter than 209715200, the same limit Upload uses; SharedVideo reads
    /// this counter.
    /// </summary>
    private void OnFireFileShared(SharedItem item) {
      if (UIUtility.Singleton.IsVideoFile(item.Name) &&
              (item as SharedFile).Length < 209715200
              )
        this._videoShared++;
    }
    /// <summary>
    /// Undoes the count taken in OnFireFileShared under the same test, so a file counted on share
    /// is uncounted on unshare.
    /// </summary>
    private void OnFireFileUnshared(SharedItem item) {
      if (UIUtility.Singleton.IsVideoFile(item.Name) &&
              (item as SharedFile).Length < 209715200
              )
        this._videoShared--;
    }
    #endregion
    /// <summary>
    /// Adds paths to the current folder. A missing folder and a folder not owned by the current
    /// user each show a warning; a folder that is not a SharedFolder returns without any message.
    /// </summary>
    public void ShareFiles(ICollection rgstrFiles, bool showFeedback) {
      if (CurrentFolder == null) {
        EWM.ShowWarning("Please select a folder you wish to add these files to.", "Invalid Selection");
        return;
      }
      if (!CurrentFolder.IsWriteable || CurrentFolder.Owner != App.AppInstance.CurrentUser) {
        EWM.ShowWarning("This is not one of your shared folders! You cannot add files here.", "Invalid Selection");
        return;
      }
      SharedFolder folder = CurrentFolder as SharedFolder;
      if (folder == null) return;
      try {
        // With feedback on, a progress form is centered over the topmost modal form, or over the
        // main window if none, and that window is disabled while AddFiles runs and its previous
        // Enabled state is put back afterwards.
        if (showFeedback) {
          sff = new ShareFeedbackForm();
          Form f = ModalTracker.Singleton.GetTop() == null ? App.AppInstance.PrimaryWindow.Form : ModalTracker.Singleton.GetTop();
          f.AddOwnedForm(sff);
          sff.Location = new System.Drawing.Point(f.Location.X + f.Width / 2 - sff.Width / 2, f.Location.Y + f.Height / 2 - sff.Height / 2);
          ModalTracker.Singleton.AddForm(sff);
          sff.Show();
          sff.running = true;
          f.Activate();
          f.BringToFront();
          bool save = f.Enabled;
          f.Enabled = false;		// prevent user from closing the window
          folder.AddFiles(rgstrFiles, sff, null);
          sff.running = false;
          sff.Close();
          f.RemoveOwnedForm(sff);
          f.Enabled = save;
          f.Activate();
          f.BringToFront();
        } else {
          // Without feedback, progress goes to a DummyIShareFeedback instance.
          folder.AddFiles(rgstrFiles, new DummyIShareFeedback(), null);
        }
      } catch (Exception) {
      }
    }
    /// <summary>
    /// True while more qualifying videos have been shared than unshared.
    /// </summary>
    public bool SharedVideo { get { return this._videoShared > 0; } }
    #region UP_NAV
    public void BrowseMembership(User user, Group group) {
      // Browses only when the browse manager returns a membership folder; otherwise nothing
      // changes.
      IBrowseFolder ibf = App.BrowseMgr.GetMembership(user, group);
      if (ibf != null)
        Browse(ibf);
    }
    #endregion
    #region FOLDER_MANAGEMENT
    /// <summary>
    /// Setting the folder always re-runs UpdateMenuItems, since several actions depend on whether
    /// this folder is owned and writeable.
    /// </summary>
    public IBrowseFolder CurrentFolder {
      get { return _folder; }
      set {
        _folder = value;
        UpdateMenuItems();
      }
    }
    #endregion
    #region IMGMGMT

    /// <summary>
    /// Builds the image providers and stores, for each one, its index in the details-mode or
    /// thumbnail-mode list; every GImageIndex built later pairs one of those indexes with an image
    /// index inside that provider.
    /// </summary>
    protected void InitializeImageManagement() {
      smallIcons = new SysImageListProvider();
      (smallIcons as SysImageListProvider).IconSize = new Size(16, 16);
      (smallIcons as SysImageListProvider).ImageListSize = SysImageListSize.smallIcons;

      largeIcons = new SysImageListProvider();
      (largeIcons as SysImageListProvider).IconSize = new Size(32, 32);
      (largeIcons as SysImageListProvider).ImageListSize = SysImageListSize.largeIcons;

      rip = new ResourceImageProvider();					// set image indexes here
      lfip = new LocalFileImageProvider();
      lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
      rfip = new SharedFileImageProvider();
      rfip.OnImageReady += new SharedFileImageProvider.ImageReadyDelegate(rfip_OnImageReady);
      pilp = new ProfileImageProvider();
      pilp.OnUserImageChanged += new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged);
      pilp.OnGroupImageChanged += new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged);

      // Each Add returns the provider's position in its list, and the k*_PROVIDER fields keep
      // those positions; the details list ends up holding the small system icons then the resource
      // images, and the thumbnail list the large system icons, resource images, local files,
      // shared files and profiles.
      kSMALL_ICON_PROVIDER = list.DetailsModeImageProviders.Add(smallIcons);	// provider must be added in the order corresponding to kFOO_PROVIDER
      kLARGE_ICON_PROVIDER = list.ThumbnailModeImageProviders.Add(largeIcons);	// so, new providers put their index at the end of each list.
      kSMALL_RES_PROVIDER = list.DetailsModeImageProviders.Add(rip);
      // The same resource provider sits in both lists, so its image indexes are valid in either
      // view.
      kLARGE_RES_PROVIDER = list.ThumbnailModeImageProviders.Add(rip);
      kLARGE_LOCAL_PROVIDER = list.ThumbnailModeImageProviders.Add(lfip);
      kLARGE_REMOTE_PROVIDER = list.ThumbnailModeImageProviders.Add(rfip);
      kPROFILE_PROVIDER = list.ThumbnailModeImageProviders.Add(pilp);

      // Each resource image is loaded once here and used through these fixed indexes.
      kLOCAL_SMALL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnLocal16.png"));
      kLOCAL_LARGE_INDEX = new GImageIndex(kLARGE_RES_PROVIDER, rip.Add("EbtnLocal32.png"));

      kREMOTE_SMALL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnRemote16.png"));
      kREMOTE_LARGE_INDEX = new GImageIndex(kLARGE_RES_PROVIDER, rip.Add("EbtnRemote32.png"));
      kREMOTE_OFFLINE_SMALL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnRemoteFolder16Off.png"));
      kREMOTE_OFFLINE_LARGE_INDEX = new GImageIndex(kLARGE_RES_PROVIDER, rip.Add("EbtnRemote32Offline.png"));

      kSTAR_BRIGHT_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnFavorite.png"));
      kSTAR_LEVEL_1 = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnFavorite01.png"));
      kSTAR_LEVEL_2 = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnFavorite02.png"));
      kSTAR_LEVEL_3 = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnFavorite03.png"));
      kSTAR_LEVEL_4 = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnFavorite04.png"));
      kSTAR_LEVEL_5 = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnFavorite05.png"));
      kSTAR_DULL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnFavoriteNot.png"));

      kDESC_BRIGHT_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnComment.png"));
      kDESC_DULL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnCommentNot.png"));

      kNEW_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnViewNewContent.png"));
      kLOCAL_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnViewLocal.png"));
      kREMOTE_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnViewRemote.png"));
      kDOWNLOAD_INDEX = new GImageIndex(kSMALL_RES_PROVIDER, rip.Add("EbtnViewDownloaded.png"));
    }
    /// <summary>
    /// Folders get a local icon when they are ContainerItems and an online or offline remote icon
    /// otherwise. A remote folder with no owner or no group keeps whatever icon it had.
    /// </summary>
    private void SetItemImage(GItemBrowser gitem) {
      if (gitem.IsFolder != 0) {
        if (gitem.GrouperItem as ContainerItem != null) {
          gitem.SubItems[0].DetailsModeImageIndexes[kICON_D] = kLOCAL_SMALL_INDEX;
          gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = kLOCAL_LARGE_INDEX;
        } else {
          User u = gitem.GrouperItem.Owner;
          Group g = gitem.GrouperItem.Group;
          if (u != null && g != null) {
            if (u.Host.IsOnlineIn(g)) {
              gitem.SubItems[0].DetailsModeImageIndexes[kICON_D] = kREMOTE_SMALL_INDEX;
              gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = kREMOTE_LARGE_INDEX;
            } else {
              gitem.SubItems[0].DetailsModeImageIndexes[kICON_D] = kREMOTE_OFFLINE_SMALL_INDEX;
              gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = kREMOTE_OFFLINE_LARGE_INDEX;
            }
          }
        }
      } else {
        // A file's type icon is only set when empty, so an image already placed on the item is
        // kept.
        if (gitem.SubItems[0].DetailsModeImageIndexes[kICON_D] == null) {
          gitem.SubItems[0].DetailsModeImageIndexes[kICON_D] = GetSmallTypeIcon(gitem.GrouperItem.Name);
        }
        if (gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] == null) {
          gitem.SubItems[0].ThumbnailsModeImageIndexes[kICON_T] = GetLargeTypeIcon(gitem.GrouperItem.Name);
        }
      }
      // Owner and group profile images come from the cached indexes, so each user or group is
      // added to the profile provider only once.
      gitem.SubItems[9].ThumbnailsModeImageIndexes[kPROFILE_D] = GetUserIndex(gitem.GrouperItem.Owner);
      gitem.SubItems[__iColGroup].ThumbnailsModeImageIndexes[kPROFILE_D] = GetGroupIndex(gitem.GrouperItem.Group);
    }

    /// <summary>
    /// Caches one index per user in userHash; the first request adds the user to the profile
    /// provider and later requests reuse that index.
    /// </summary>
    protected GImageIndex GetUserIndex(User u) {
      GImageIndex ind = userHash[u] as GImageIndex;
      if (ind == null) {
        ind = new GImageIndex(kPROFILE_PROVIDER, pilp.AddUser(u));
        userHash[u] = ind;
      }
      return ind;
    }
    /// <summary>
    /// Works like GetUserIndex, keyed by group in groupHash.
    /// </summary>
    protected GImageIndex GetGroupIndex(Group g) {
      GImageIndex ind = groupHash[g] as GImageIndex;
      if (ind == null) {
        ind = new GImageIndex(kPROFILE_PROVIDER, pilp.AddGroup(g));
        groupHash[g] = ind;
      }
      return ind;
    }

    // small icon indexes
    protected GImageIndex GetSmallTypeIcon(string s) {
      string key = System.IO.Path.GetExtension(s);
      GImageIndex icon;
      icon = mapSmallIcons[key] as GImageIndex;
      if (icon != null)
        return icon;

      icon = new GImageIndex(kSMALL_ICON_PROVIDER, smallIcons.IconIndex(key));
      mapSmallIcons[key] = icon;
      return icon;
    }
    #endregion
  }
}
