/*
 * Handles the share browser's list events. It builds the right-click menu and the user-pick menus
 * for sending links and mini mail, and sets favorite ratings from either the star column or the
 * thumbnail star menu. It also edits descriptions in place, paints transfer progress bars in
 * detail rows and thumbnails, maps Backspace and Delete to commands, and turns item names into
 * branded web-search URLs. The thumbnail star menu records the clicked item in _itemId, and
 * FavoriteClicked resets it to -1 once a rating is chosen. Image-change notifications are
 * marshalled back to the UI thread before the list is repainted.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BriraRex.Browsing;
using BriraRex.Core;
using BriraRex.Forms;
using BriraRex.Wizards;
using Grouper.Network;
using Grouper.Sharing;
using Group = Grouper.Network.Group;
using Set = Grouper.WebClientUtils.Set;

namespace Grouper.CustomControls
{
	public partial class ShareBrowser : PrimaryPanel, GICompare, GIDrawSubItems
	{
		#region List Events
		/// <summary>
		/// The details toggle is added only in Details view. Every other entry is added only when
		/// this instance is the primary window's share browser, so other instances get at most the
		/// details toggle.
		/// </summary>
		private void list_OnAddContextMenuItems(System.Windows.Forms.ContextMenu m)
		{
			// The label names the action the toggle will take: at the small item height it offers
			// more details.
			if (list.ItemHeight == kSMALL_SIZE)
				guiElementDetails.Text = "More Details";
			else
				guiElementDetails.Text = "Less Details";

			if (list.ViewMode == GList.ViewModes.Details)
			{
				m.MenuItems.Add("-");
				m.MenuItems.Add(guiElementDetails.GetMenuItem());
			}

			// Casting to object forces a reference comparison, bypassing any overloaded equality
			// operator.
			if ((object)this != App.AppInstance.PrimaryWindow.View.ShareBrowser) 
				return;
 
			m.MenuItems.Add("-");
			m.MenuItems.Add(guiDownload.GetClonedMenuItem());
			m.MenuItems.Add(guiDownloadTo.GetClonedMenuItem());
			m.MenuItems.Add(guiOpen.GetClonedMenuItem());
			m.MenuItems.Add(guiOpenWith.GetClonedMenuItem());
			m.MenuItems.Add(guiPlay.GetClonedMenuItem());
			m.MenuItems.Add(guiFavorite.GetClonedMenuItem());
			m.MenuItems.Add(guiGlogThis.GetClonedMenuItem());
			// The send-link and mini-mail entries get submenus of recipients built from the
			// current selection each time the menu opens.
			System.Windows.Forms.MenuItem mi = guiSendLink.GetClonedMenuItem();
			m.MenuItems.Add(mi);
			BuildIMUserList(mi.MenuItems);
			mi = guiMiniMailLink.GetClonedMenuItem();
			m.MenuItems.Add(mi );
			BuildMiniMailUserList(mi.MenuItems);
			m.MenuItems.Add(guiComment.GetClonedMenuItem());
			m.MenuItems.Add(guiReadComment.GetClonedMenuItem());
			m.MenuItems.Add(guiBrowseTo.GetClonedMenuItem());
			m.MenuItems.Add(guiBrowseToFolder.GetClonedMenuItem());
			m.MenuItems.Add(guiUnshare.GetClonedMenuItem());
			m.MenuItems.Add(guiPasteShortcut.GetClonedMenuItem());
			m.MenuItems.Add(guiUpload.GetClonedMenuItem());
			// Web search appears only when the branded "Search" parameter is true, and it is
			// enabled only for a single selection.
			if (App.AppInstance.GetBrandedParameterAsBool("Search"))
			{
				m.MenuItems.Add("-");
				m.MenuItems.Add(guiWebSearch.GetClonedMenuItem());
                guiWebSearch.Enabled = (this.list.SelectedItems.Count == 1);
			}
		}

		/// <summary>
		/// Applies the rank to each selected item that is a SharedItem, can hold a favorite and is
		/// owned by the current user. Other items are skipped silently, and only changed items have
		/// their favorite image refreshed.
		/// </summary>
		private void SetFavoriteRating(int favoriteRank)
		{
			foreach (GItemBrowser item in list.SelectedItems)
			{
				SharedItem share = item.GrouperItem as SharedItem;

				if (share != null && item.GrouperItem.CanHaveFavorite && share.Owner == App.AppInstance.CurrentUser)
				{
					share.FavoriteRank = favoriteRank;
					SetFavoriteImage(item);
				}
			}

		}

		/// <summary>
		/// Column 1 holds the favorite stars, and subItemIndex is the zero-based star that was hit
		/// (-1 for none). The rank becomes subItemIndex + 1, so the third star gives rank 3.
		/// Clicking the first star when the first selected item already has rank 1 turns -1 into
		/// rank 0, clearing it.
		/// </summary>
		private void OnColumnClicked (int itemIndex, int columnIndex, int subItemIndex)
		{
		    if (columnIndex == 1 && subItemIndex != -1)
			{
				if (subItemIndex == 0 && (((list.SelectedItems[0]) as GItemBrowser).GrouperItem as SharedItem).FavoriteRank == 1)
				{
					subItemIndex = -1;
				}

		        SetFavoriteRating(subItemIndex + 1);

			}

			// A single selection in Details view opens an inline editor if the current user owns
			// the SharedItem, and otherwise shows the comments read-only. Multiple selections or
			// other views go to commentClick.
			if (columnIndex == GetColumnFor(ItemProperties.Description))
			{
				if (list.SelectedItems.Count == 1 && list.ViewMode == GList.ViewModes.Details)
				{
					GItemBrowser b = (list.SelectedItems[0]) as GItemBrowser;

					IBrowseItem f = b.GrouperItem;
					if (f is SharedItem && f.Owner == App.AppInstance.CurrentUser )
					{
						new GListEditBox(list, itemIndex, columnIndex, f.Description, 128, b, new GListEditBox.AcceptDelegate(this.AcceptEdit));
					}
					else
						readCommentClick(null, EventArgs.Empty);
				}
				else
					commentClick(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// The edit is committed only if the list still holds the item, since it may have been
		/// removed while the editor was open. The chained assignment writes the same text to the
		/// share's Comment and to the description cell.
		/// </summary>
		protected void AcceptEdit(GListEditBox ebox)
		{
			GItemBrowser lvi = ebox.Tag as GItemBrowser;

			SharedItem f = lvi.GrouperItem as SharedItem;
			if (list.ContainsTag( f ))
			{
				f.Comment = lvi.SubItems[GetColumnFor(ItemProperties.Description)].Text = ebox.Text;
				SetDescriptionImage(lvi);
			}
		}



		/// <summary>
		/// Only sub-item 8 is custom-drawn, and only while progress is strictly between 0 and 100.
		/// Returning false leaves drawing to the list. The bar is 8 px high, vertically centred and
		/// inset 6 px per side: for r = (0,0,100,20), r2 = (6,6,88,8).
		/// </summary>
		public   bool DrawGListSubItem(GList glist, int itemIndex, int subItemIndex, 
			PaintEventArgs e, Rectangle r, bool inList)
		{
			if (subItemIndex != 8)
				return false;

			GItemBrowser lvi = (list.Items[itemIndex]) as GItemBrowser ;
			if (lvi.ProgressValue == 0 || lvi.ProgressValue == 100)
				return false;
			Rectangle r2 = new Rectangle(r.Left + 6, r.Top + r.Height/2 - 4, r.Width - 12, 8);

			PaintProgress(e, lvi.ProgressValue, r2, lvi.IsLAN);

			return true;
		}

		static string __strRemote = "Remote";
		static string __strLocal = "Local";

		/// <summary>
		/// The fill width is proportional to p: width 88 at p = 50 fills 44 px. SourceCopy with no
		/// smoothing overwrites the pixels directly. The outline always covers the full rectangle,
		/// so the empty part stays framed.
		/// </summary>
		public static void PaintProgress(PaintEventArgs e, int p, Rectangle r, bool fLAN)
		{
			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			float w = r.Width / 100f * p;
			Brush b = fLAN ? sbProgressLAN : sbProgressNonLAN;
			e.Graphics.FillRectangle(b, r.X, r.Y, w , r.Height);
			e.Graphics.DrawRectangle(bpProgress, r);
		}
		/// <summary>
		/// These static brushes and the pen are created once from the palette and shared by every
		/// instance.
		/// </summary>
		private static Brush sbProgressNonLAN = new SolidBrush(UIPalette.Singleton.ItemText);
		private static Brush sbProgressLAN = new SolidBrush(UIPalette.Singleton.OrangeSelection);
		private static System.Drawing.Pen bpProgress = new Pen(UIPalette.Singleton.ItemText, 1f);
		public int GListSubItemWidth( GList list, int itemIndex, int subItemIndex)
		{
			return -1;
		}



		/// <summary>
		/// Thumbnails use the same 0/100 rule as detail rows, but the bar runs along the bottom of
		/// the thumbnail, one pixel above its lower edge (r.Bottom - 9).
		/// </summary>
		private void list_OnAfterPaintThumbnail (GList l, int itemIndex, PaintEventArgs e, Rectangle r)
		{
			GItemBrowser lvi = (list.Items[itemIndex]) as GItemBrowser ;
			if (lvi.ProgressValue == 0 || lvi.ProgressValue == 100)
				return;
			Rectangle r2 = new Rectangle(r.X + 6, r.Bottom - 8 - 1, r.Width - 12, 8);

			PaintProgress(e, lvi.ProgressValue, r2, lvi.IsLAN);
		}

		/// <summary>
		/// Ctrl or Shift clicks are ignored so they can extend the selection.
		/// </summary>
		private void list_OnThumbnailSubImageClicked(int item, int subImageIndex)
		{
			if (list.SelectedItems.Count != 1)
				return;
			if( (Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0)
				return;

			if (list.ViewMode == GList.ViewModes.Thumbnail)
			{
				// The description icon reuses the description-column path in OnColumnClicked, so
				// thumbnails get the same edit, read or comment choice as detail rows.
				if (subImageIndex == kDESC_T)
				{
					OnColumnClicked(item, GetColumnFor(ItemProperties.Description), 0);
				}
				if (subImageIndex == kSTAR_T)
				{
					OnThumbnailFavoriteClicked(item);
				}

			} 
		}

		/// <summary>
		/// Stores the clicked item in _itemId, then rebuilds favoriteMenu from scratch each time;
		/// clearing it first avoids piling up duplicates. Six entries (i = 0 to 5) come from
		/// _favorites. FavoriteClicked recognises an entry only by its picture ID, so these IDs
		/// must match the names it switches on.
		/// </summary>
		private void OnThumbnailFavoriteClicked (int item)
		{
			_itemId = item;

			favoriteMenu.MenuItems.Clear();
			for (int i = 0 ; i <= 5;  i++)
			{
				GUIElement clone = new GUIElement();
				clone.Description = null;
				clone.DrawOnlyTextRegionIcon = true;
				clone.ImageBorder = 0;
				clone.IsTextBitmapped = false;
				clone.Region = null;
				clone.RollOver = false;
				clone.Tag = null;
				clone.Text = "";
				clone.MenuItemPictureID = _favorites[i];
				clone.TextRegionSize = new System.Drawing.Size(20, kSMALL_SIZE);
				clone.ElementClicked += new GUIElement.ClickDelegate(this.FavoriteClicked);
				favoriteMenu.MenuItems.Add(clone.GetClonedMenuItem() );
			}
			favoriteMenu.Show(this, this.PointToClient(Control.MousePosition));

		}


		/// <summary>
		/// The argument is true whenever the current item height differs from kSMALL_SIZE, the same
		/// test that picks the menu label in list_OnAddContextMenuItems.
		/// </summary>
		private void OnDetailsLevelClicked (object sender, System.EventArgs e)
		{
			SetDetailsLevel(list.ItemHeight != kSMALL_SIZE);

		}

		/// <summary>
		/// This can be raised off the UI thread. BeginInvoke re-posts the call without blocking the
		/// caller, and the second call, now on the UI thread, repaints the list.
		/// </summary>
		private void pilp_OnUserImageChanged(User u)
		{
			if (InvokeRequired) {
                BeginInvoke(new ProfileImageProvider.UserImageChangedDelegate(this.pilp_OnUserImageChanged), u);
			}
			else list.Invalidate();
		}

		private void pilp_OnGroupImageChanged(Group g)
		{
			if (InvokeRequired) {
                BeginInvoke(new ProfileImageProvider.GroupImageChangedDelegate(this.pilp_OnGroupImageChanged), g);
			}
			else list.Invalidate();
		}

		/// <summary>
		/// Backspace goes to the parent folder and Delete unshares the selection. Both are handled
		/// on key release.
		/// </summary>
		private void list_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode) 
			{
				case Keys.Back :
					btnUp_UserClicked(this, EventArgs.Empty);
					break;

				case Keys.Delete :
					unshareClick (this, EventArgs.Empty);
					break;
			}
		}

		private delegate void AddItemForHandler(IBrowseItem child );
		#endregion



		#region GURL
		public delegate void ConfigureForFolderDelegate(IBrowseFolder folder);

		/// <summary>
		/// The dialog is shown only for exactly one selection, and the using block disposes it
		/// after it closes.
		/// </summary>
		private void gurlClick(object sender, System.EventArgs e)
		{
			if (list.SelectedItems.Count == 1)
			{
                using (GURLViewForm frm = new GURLViewForm((list.SelectedTags[0] as IBrowseItem).GURL))
                {
                    UIUtility.Singleton.ShowDialogSmart(frm);
                }
			}
		}

		#endregion
		#region Search Web For

		/// <summary>
		/// The regex splits CamelCase and lowercase runs into tokens joined by '+'. For
		/// "MyHolidayPhotos2010" with useAllArgs true the result is "My+Holiday+Photos2010".
		/// Otherwise it stops after the first token longer than 3 characters, keeping that token,
		/// which gives "My+Holiday". Text with no match, such as an all-capitals "ABC", is used as
		/// given with spaces turned into '+'.
		/// </summary>
		private string BuildSearchArgs(string searchText, bool useAllArgs)
		{
			string words = "";

			// match all the capitalized or lowercase words
			MatchCollection mc = Regex.Matches(searchText, @"[A-Z][a-z0-9]+|[a-z0-9]+");

			bool fFirstMatch = true;
			foreach (Match m in mc)
			{
				if (!fFirstMatch)
					words += "+";
				words += m.Value;
				if (!useAllArgs && m.Length > 3)
					break;

				fFirstMatch = false;
			}

			if (words == "")
				words = searchText;
		
			words = words.Replace(" ", "+");

			return  words;
	}

		/// <summary>
		/// Acts only inside search results. The query is scoped to the parent panel's selected user
		/// or group, falling back to the current user when neither is selected.
		/// </summary>
		private void searchGurlClick(object sender, System.EventArgs e)
		{
			if (CurrentFolder is SearchResults)
			{
				User qu = (this.Parent as SharePanel).SelectedUser;
				Group qg= (this.Parent as SharePanel).SelectedGroup;

				if (qu == null && qg == null)
				{
					qu = App.AppInstance.CurrentUser;
				}
				string gURL = GURLHelper.Create((CurrentFolder as SearchResults).Query, qu, qg, (CurrentFolder as SearchResults).GUrlResultType);
				using (GURLViewForm frm = new GURLViewForm(gURL))
				{
                    UIUtility.Singleton.ShowDialogSmart(frm);
				}
			}
		}
		#endregion

		public delegate void BrowseUpFromMembershipDelegate(IBrowseMembership membership);

        public enum ButtonMode
        {   
            Glog,
            Minimal,
            Regular
        }
    
		#region Mini Mail Link
		/// <summary>
		/// A new menu is built on each click and shown at the mouse position.
		/// </summary>
		private void guiMiniMailLink_ElementClicked(object sender, EventArgs e)
		{
			ContextMenu miniMailMenu = new ContextMenu();

			BuildMiniMailUserList(miniMailMenu.MenuItems);
			miniMailMenu.Show(this, this.PointToClient(Control.MousePosition));
		}

		/// <summary>
		/// The groups of all selected items are collected first, then all their users, sorted
		/// case-insensitively by display name. A user is listed only if they are not the current
		/// user and both the CanReceive and GroupAnnounce bits are set. Each entry is tagged with
		/// its User.
		/// </summary>
		private void BuildMiniMailUserList(System.Windows.Forms.Menu.MenuItemCollection menuItems)
		{
			if (list.SelectedItems.Count > 0)
			{
				Set groupList = new Set();

				foreach (IBrowseItem infoDisplay in list.SelectedTags)
				{
					if (infoDisplay != null)
					{
						groupList.Add(infoDisplay.Group);
					}
				}

				Set userList = new Set();
				foreach (Group group in groupList)
				{
					if (group != null)
					{
						userList.AddRange(group.Users);
					}
				}

				ArrayList storedList = new ArrayList(userList);
				storedList.Sort(new UserDisplayNameSorter());

				foreach (User userItem in storedList)
				{
					// we explicitly don't want to send email to ourselves
					if (userItem != App.AppInstance.CurrentUser && ((userItem.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.CanReceive) == Grouper.WebServiceClientUtils.EmailFlags.CanReceive) && ((userItem.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.GroupAnnounce) == Grouper.WebServiceClientUtils.EmailFlags.GroupAnnounce))
					{                    
						// build an element with userItem as the tag holder
						GUIElement userElement = new GUIElement();
						userElement.Description = null;
						userElement.ImageBorder = 4;
						userElement.MenuItemPictureID = "LTBbullet.png";
						userElement.Region = null;
						userElement.RollOver = false;
						userElement.Tag = userItem;
						userElement.Text = userItem.DisplayName;
						userElement.TextRegionSize = new Size(110, kSMALL_SIZE);
						userElement.ElementClicked += new GUIElement.ClickDelegate(miniMailLinkUserClick);
						MenuItem userElementMenuItem = userElement.GetMenuItem();
						menuItems.Add(userElementMenuItem);
					}
				}

				// add All to the bottom
				if (storedList.Count > 0)
				{
					GUIElement allElement = new GUIElement();
					allElement.Description = null;
					allElement.ImageBorder = 4;
					allElement.MenuItemPictureID = "LTBbullet.png";
					allElement.Region = null;
					allElement.RollOver = false;
					allElement.Tag = (list.SelectedTag as IBrowseItem).Group;
					allElement.Text = "All";
					allElement.TextRegionSize = new Size(110, kSMALL_SIZE);
					allElement.ElementClicked += new GUIElement.ClickDelegate(miniMailLinkUserClick);
					MenuItem allElementMenuItem = allElement.GetMenuItem();
					menuItems.Add(allElementMenuItem);
				}		
			}
		}

		/// <summary>
		/// Identical references compare equal and a null sorts before any user. Other users are
		/// ordered by display name, ignoring case.
		/// </summary>
		private class UserDisplayNameSorter : IComparer
		{
			public int Compare( Object x, Object y)
			{
				User userX = x as User;
				User userY = y as User;

				if (userX == userY)
					return 0;

				if (userX == null)
					return -1;

				if (userY == null) 
					return 1;

				return string.Compare(userX.DisplayName, userY.DisplayName, true);
			}
		}
		#endregion

		#region Web Search
        /// <summary>
        /// Each type has its own branded format string and its own branded flag for
        /// BuildSearchArgs. Videos and Music pass a second format argument ("+video" or "+music"),
        /// Default passes an empty one and Pictures passes none. The finished URL is opened through
        /// the browse command.
        /// </summary>
        void searchWebForString(string searchText, SearchTypes type)
        {
            string url;

            switch (type)
            {
                case SearchTypes.Pictures: url = string.Format(App.AppInstance.GetBrandedParameterAsString("ImageSearchString"), BuildSearchArgs(searchText, App.AppInstance.GetBrandedParameterAsBool("ImageSearchStringAll")));
                    break;
                case SearchTypes.Videos: url = string.Format(App.AppInstance.GetBrandedParameterAsString("VideoSearchString"), BuildSearchArgs(searchText, App.AppInstance.GetBrandedParameterAsBool("VideoSearchStringAll")), "+video");
                    break;
                case SearchTypes.Music: url = string.Format(App.AppInstance.GetBrandedParameterAsString("MusicSearchString"), BuildSearchArgs(searchText, App.AppInstance.GetBrandedParameterAsBool("MusicSearchStringAll")), "+music");
                    break;
                default: url = string.Format(App.AppInstance.GetBrandedParameterAsString("DefaultSearchString"), BuildSearchArgs(searchText, App.AppInstance.GetBrandedParameterAsBool("DefaultSearchStringAll")), "");
                    break;
            }
            App.AppInstance.Commands.BrowseUrlCommand(url);
        }

		/// <summary>
		/// Each selected item launches its own search. A music item with a non-empty Artist
		/// searches the artist as Music, and any other music item searches its file name under
		/// Default.
		/// </summary>
		private void webSearchClick(object sender, System.EventArgs e)
		{
			if (App.AppInstance.GetBrandedParameterAsBool("Search"))
			{
				foreach (GItemBrowser brw in this.list.SelectedItems)
				{
					if (brw.GrouperItem is IMusicItem)
					{
						if ((brw.GrouperItem as IMusicItem).Artist != "")
						{
							this.searchWebForString((brw.GrouperItem as IMusicItem).Artist, SearchTypes.Music);
						}
						else
						{
							this.searchWebForString(System.IO.Path.GetFileNameWithoutExtension(brw.GrouperItem.Name), SearchTypes.Default);
						}
					}

					else if (brw.GrouperItem is SharedImageFile)
					{
						this.searchWebForString(System.IO.Path.GetFileNameWithoutExtension((brw.GrouperItem as SharedFile).Name), SearchTypes.Pictures);
					}
					else
					{
						string sExt = System.IO.Path.GetExtension(brw.GrouperItem.Name);
						// The pattern is not anchored, so it matches any extension containing one
						// of these substrings. ".JPG" lowercases to ".jpg" and is searched as
						// Pictures.
						if (System.Text.RegularExpressions.Regex.IsMatch(sExt.ToLower(), @"jpg|jpeg|jfif|jpe|gif|bmp|png|tif|tiff|exif"))
						{
							this.searchWebForString(System.IO.Path.GetFileNameWithoutExtension(brw.GrouperItem.Name), SearchTypes.Pictures);
						} 
						else
						{
							this.searchWebForString(System.IO.Path.GetFileNameWithoutExtension(brw.GrouperItem.Name), SearchTypes.Default);
						}
					}
				}
			}
		}

		private void webSearch_OnWebSearchClick(string searchText)
		{
           this.searchWebForString(searchText, this.searchControl.SearchType);
		}

		private void searchControl_OnTextChangedInSearchBox(string s)
		{
		    this.webSearch.SearchText = s;
		}
		#endregion
        #region Upload
        /// <summary>
        /// Only a SharedFile selection starts the flow. The upload record is touched before the
        /// wizard opens as a modal dialog that is disposed afterwards.
        /// </summary>
        private void uploadClick(object sender, System.EventArgs e)
        {
            if (list.SelectedTag is SharedFile)
            {
                SharedFile suf = list.SelectedTag as SharedFile;
                UserUploads uu = App.AppInstance.CurrentUserSetting.Uploads;
                uu.HasBeenUploaded(suf);
                using (WizardWindow frmWiz = new WizardWindow(App.AppInstance, new UploadVideoLegal(App.AppInstance, null, VideoSearch.File, suf)))
                {
                    UIUtility.Singleton.ShowDialogSmart(frmWiz);
                }
            }
        }
        #endregion
        #region Misc events
		/// <summary>
		/// Maps the star menu's picture ID to a rank from 0 to 5. An unrecognised ID changes
		/// nothing, but _itemId is cleared in every case.
		/// </summary>
		private void FavoriteClicked(object sender, EventArgs e)
		{
			switch ((sender as GUIElement).MenuItemPictureID)
			{
				case "EbtnFavoriteNot.png" :
					SetFavoriteRating(0);	
					break;
				case "EbtnFavorite01.png" :
					SetFavoriteRating(1);		
					break;
				case "EbtnFavorite02.png" :
					SetFavoriteRating(2);	
					break;
				case "EbtnFavorite03.png" :
					SetFavoriteRating(3);	
					break;
				case "EbtnFavorite04.png" :
					SetFavoriteRating(4);	
					break;
				case "EbtnFavorite05.png" :
					SetFavoriteRating(5);	
					break;

			}
			_itemId = -1;
		}

		static readonly int WM_GROUPERDROP = 1092;
		#endregion
		#region BrowserNotifications

		private delegate void UpdateFolderHandler(IBrowseFolder folder, bool fSort, DateTime lastBrowsed);

		public delegate void BrowserSelectionChangedDelegate();

		public delegate void OnBusyChanged(object sender, bool b);

		/// <summary>
		/// This is the backing delegate for OnBrowseItemAdded. OnItemAdded calls it only when there
		/// are subscribers.
		/// </summary>
		private GItemCollection.OnItemAddedDelegate df;

		public event GItemCollection.OnItemAddedDelegate OnBrowseItemAdded
		{
			add { df += value; }
			remove { df -= value; }
		}

		private void OnItemAdded(GItem item)
		{
			if (this.df != null)
				this.df(item);
		}

		#endregion

#region Menus
		/// <summary>
		/// This is the IM counterpart of the mini-mail menu, rebuilt on every click and shown at
		/// the mouse position.
		/// </summary>
		private void guiSendLink_ElementClicked(object sender, EventArgs e)
		{
			ContextMenu imMenu = new ContextMenu();

			BuildIMUserList( imMenu.MenuItems );

			imMenu.Show(this, this.PointToClient(Control.MousePosition));
		}
#endregion

	}
}
