/*
 * Event handlers and callbacks for the share browser panel. They build hover tool tips for list
 * rows, drive back and forward history navigation and its drop-down menus, and turn a pasted
 * station link into a deferred drop message. They also run context-menu actions (linking selected
 * items to users by IM or email, group log posts, music searches, activating found items, opening
 * containing folders) and refresh list columns when a user or group profile changes. The handlers
 * share the addHistory flag, which is cleared around history-driven Browse calls so that
 * navigating does not record itself, and showGlog, which is saved and restored around browses.
 * _user and _group, set through the profile setters, decide menu wording and which group the log
 * actions use.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Grouper.Network;
using Grouper.Sharing;
using BriraRex.Browsing;
using BriraRex.Core;
using Set = Grouper.WebClientUtils.Set;

namespace Grouper.CustomControls
{
	public partial class ShareBrowser: PrimaryPanel, GICompare, GIDrawSubItems
	{
		#region Static Methods

			/// <summary>
			/// Builds the full tool tip for one item. A membership gets a two-line member/group
			/// text and returns at once. Any other item lists name, owner, group and dates, with
			/// its description first when it has one. Non-folders then get their size and extra
			/// properties. When showPreviewImage is set, the tip gets a local file path, or failing
			/// that a thumbnail.
			/// </summary>
			public static BriraRex.Forms.ToolTipInfo GetToolTipInfo(IBrowseItem i, bool showPreviewImage)
			{
				BriraRex.Forms.ToolTipInfo tti = new BriraRex.Forms.ToolTipInfo();
				tti.Footer = "\nRight-click for more options.";

				if (i is IBrowseMembership)
				{
					tti.Text = String.Format("Member: {0} \nGroup: {1}", (i as IBrowseMembership).Name, (i as IBrowseMembership).Group);
					return tti;
				}
				
				// An empty formatted description selects the template without a Description line;
				// otherwise the second template puts the shortened comment first through format
				// index {3}.
				if("" == i.FormatProperty(ItemProperties.Description))				
					tti.Text = String.Format("Name: {0} \nOwner: {1} \nGroup: {2} \nCreated On: {3} \nModified On: {4} \nShared On: {5}", 
						i.Name, i.Owner.Nickname, i.Group.Name, i.FormatProperty(ItemProperties.DateCreated), i.FormatProperty(ItemProperties.DateModified), i.FormatProperty(ItemProperties.DateShared));
				else 
				{
					string strComment;

					//limit comments in tool tip to 32 characters
					if (i.FormatProperty(ItemProperties.Description).Length > 32)
						strComment = i.FormatProperty(ItemProperties.Description).Substring(0, 32).Insert(32, "...");
					else
						strComment = i.FormatProperty(ItemProperties.Description);

					tti.Text = String.Format("Description: {3} \n\nName: {0} \nOwner: {1} \nGroup: {2} \nCreated On: {4} \nModified On: {5} \nShared On: {6}", 
						i.Name, i.Owner.Nickname, i.Group.Name, strComment, i.FormatProperty(ItemProperties.DateCreated), i.FormatProperty(ItemProperties.DateModified), i.FormatProperty(ItemProperties.DateShared));
				}

				// Folders get no size line and no extra property lines.
				if (!(i is IBrowseFolder))
				{
					tti.Text += String.Format("\nSize: {0}", i.FormatProperty(ItemProperties.Size));
					// The loop runs over the enum values from Title up to, but not including,
					// __COUNT, so it depends on the enum order; values before Title are never
					// listed. Description and Size are skipped because they already appear above,
					// and only properties the item reports through HasProperty are added, each as
					// "Name: value".
					for (int ip = (int)ItemProperties.Title; ip < (int)ItemProperties.__COUNT; ++ip)
						if (ip != (int)ItemProperties.Description && ip != (int)ItemProperties.Description && ip != (int)ItemProperties.Description && ip != (int)ItemProperties.Size && ip != (int)ItemProperties.Size && i.HasProperty((ItemProperties)ip))
						{
							if(ip == (int) ItemProperties.Downloads)							
								tti.Text += String.Format("\n{0}: {1}", ((ItemProperties)ip).ToString(), i.FormatProperty((ItemProperties)ip));
							else
								tti.Text += String.Format("\n{0}: {1}", ((ItemProperties)ip).ToString(), i.FormatProperty((ItemProperties)ip));
						}
				}

				// A shared file uses its own local path. For anything else, a completed download
				// of the same ID supplies the path.
				if (showPreviewImage)
				{
					// Might be a SharedFile
					if (i is SharedFile)
					{
						SharedFile shf = i as SharedFile;
						tti.ImageFileName = shf.LocalPath;
					}
					else
					{
                        UserDownloads downloads = App.SharingMgr.GetDownloads(App.AppInstance.CurrentUser);
						if (downloads != null)
						{
							Grouper.Sharing.UserDownload download = downloads.GetDownload(i.ID);
							if (download != null && download.IsCompleted)
							{
								tti.ImageFileName = download.LocalPath;
							}
						}

						// The thumbnail is only the fallback, used when neither a shared file nor
						// a completed download gave a file name.
						if (tti.ImageFileName == null)
							tti.PreviewImage = (App.AppInstance.SharingManager.GetThumbnail(i.ID) as Image);
					}
				}

				return tti;
			}

			/// <summary>
			/// Answers hover requests for a row index and column. On the current user's own items,
			/// column 1 gets the favorite toggle hint and column 2 the edit-description hint. Other
			/// items with a description get the view hint in column 2. Every other non-zero column
			/// gets no tip, and column 0 gets the full item tip.
			/// </summary>
			private BriraRex.Forms.ToolTipInfo list_ToolTipEvent(int item, int column)
			{
				try
				{
					//The GItem that was represented the item that the mouse was hovered over
					GItem gitem = list.Items[item];
					//The actual IBrowseItem object representing the GItem
					IBrowseItem ibrw_item = gitem.Tag as IBrowseItem;

                    // come tool tips are only for your own files
                    if (ibrw_item.Owner == App.AppInstance.CurrentUser)
                    {
                        //present a tool tip saying "set as a favorite"
                        if (column == 1 && ibrw_item.CanHaveFavorite)
                        {
                            BriraRex.Forms.ToolTipInfo tti = new BriraRex.Forms.ToolTipInfo();
                            // A rank above zero means the item is already a favorite, so the hint
                            // offers to unset it.
                            if (ibrw_item.FavoriteRank > 0)
                                tti.Text = "Click to unset file as a favorite.";
                            else
                                tti.Text = "Click to set file as a favorite.";
                            return tti;
                        }

                        //present a tooltip saying "click to edit comment"
                        if (column == 2 && ibrw_item.CanHaveDescription)
                        {
                            BriraRex.Forms.ToolTipInfo tti = new BriraRex.Forms.ToolTipInfo();
                            tti.Text = "Click here to edit description.";
                            return tti;
                        }
                    }
					//present a tooltip saying "click to view comment"
					if (column == 2 && ibrw_item.CanHaveDescription && ibrw_item.HasProperty(ItemProperties.Description))
					{
						BriraRex.Forms.ToolTipInfo tti = new BriraRex.Forms.ToolTipInfo();
						tti.Text = "Click here to view description.";
						return tti;
					}

					// do not show any tooltip for favorites col, new col or comments
					if (column != 0)
						return null;

					// The preview image is requested only in Details view.
					return GetToolTipInfo(ibrw_item, list.ViewMode == GList.ViewModes.Details);

				}
				catch (Exception e)
				{
					return null;
				}
			}

			#region Drag to send - To support dragging client files to chat

				private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
				{
				}

				private void OnDragLeave(object sender, EventArgs e)
				{
				}

				private void OnDragFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
				{
				}

				private void OnDragContinue(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
				{
					e.Action = System.Windows.Forms.DragAction.Continue;
				}

			#endregion
			/// <summary>
			/// Only a current folder that is a search result set is stopped; for any other folder
			/// this does nothing.
			/// </summary>
			public void SearchCancelled()
			{
				SearchResults sr = CurrentFolder as SearchResults;
				if (sr != null)
					sr.Stop();
			}

			/// <summary>
			/// This will go back to the root group of the user 
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void browseClick(object sender, System.EventArgs e)
			{
				if (Parent is SharePanel)
				{
					App.AppInstance.PrimaryWindow.ShowBrowser();
					// showGlog is forced to false while browsing to the member root and then
					// restored, so that browse runs without the group log view.
					bool showGlog2 = this.showGlog;
					this.showGlog = false;
					(Parent as SharePanel).BrowseToCurrentUserMemberRoot();
					this.showGlog = showGlog2;
				}
			}

			/// <summary>
			/// Stores the user, forwards it to the context menu panel, and switches the favorites
			/// and music texts to per-member wording. A null value keeps the previous texts. The
			/// menu items are refreshed either way.
			/// </summary>
			public Network.User ProfileUser
			{
				set 
				{ 
					_user = value;
					this.contextMenuPanel.ProfileUser = value; 
					if( _user != null )
					{
            guiSearchFavorite.Text = "User Favorites";
            guiSearchFavorite.TooltipText = "View selected user's favorite files";

						guiRandomMusic.TooltipText = "Play random music from selected group member";
            guiPopularMusic.TooltipText = "Play this group member’s popular music";
						guiFavoriteMusic.TooltipText = "Play this group member’s favorite music";
            guiRecentMusic.TooltipText = "Play music that has been recently shared by this group member";
          }
          this.UpdateMenuItems();
				}
			}

			/// <summary>
			/// Same pattern as ProfileUser but with group wording. Both setters write the same
			/// controls, so the last non-null profile set decides the texts.
			/// </summary>
			public Network.Group ProfileGroup
			{
				set 
				{ 
					_group = value;
					this.contextMenuPanel.ProfileGroup = value; 
					if( _group != null )
					{
            guiSearchFavorite.Text = "Group Favorites";
            guiSearchFavorite.TooltipText = "View the group's favorite files";

            guiRandomMusic.TooltipText = "Play random music from selected group";
            guiPopularMusic.TooltipText = "Play this group’s popular music";
            guiFavoriteMusic.TooltipText = "Play this group’s favorite music";
            guiRecentMusic.TooltipText = "Play music that has been recently shared in this group";
          }

          this.UpdateMenuItems();
				}
			}


			/// <summary>
			/// true starts a batched update of the context menu panel and false ends it, so callers
			/// are expected to pair the two.
			/// </summary>
			public bool SuspendProfileUpdate
			{
				set
				{ 
					if (value)
					{
						contextMenuPanel.BeginUpdate();
					}
					else
					{
						contextMenuPanel.EndUpdate();
					}
				}
			}

			/// <summary>
			/// Rewrites the owner nickname column (sub-item 9) of every row owned by the changed
			/// user. The update context batches the changes, and rows whose tag is not a browse
			/// item are skipped.
			/// </summary>
			private void AppInstance_UserProfileChanged(object sender, User user, System.Xml.XmlDocument docChanges)
			{
				using (list.GetUpdateContext())
				{
					foreach (GItem gitem in list.Items)
					{
						IBrowseItem brwItem = gitem.Tag as IBrowseItem;
						if (null != brwItem && brwItem.Owner == user)
						{
							gitem.SubItems[9].Text = user.Nickname;
						}
					}
				}
			}

			/// <summary>
			/// Same as the user case, rewriting the group name column for rows that belong to the
			/// changed group.
			/// </summary>
			private void AppInstance_GroupProfileChanged(object sender, Group group, System.Xml.XmlDocument docChanges)
			{
				using (list.GetUpdateContext())
				{
					foreach (GItem gitem in list.Items)
					{
						IBrowseItem brwItem = gitem.Tag as IBrowseItem;
						if (null != brwItem && brwItem.Group == group)
						{
							gitem.SubItems[__iColGroup].Text = group.Name;
						}
					}
				}
			}

		#endregion

		#region History Navigation

			/// <summary>
			/// Keeps each arrow button and its drop-down list button enabled together, matching
			/// whether history can move in that direction.
			/// </summary>
			private void browseHistory_HistoryChangedEvent()
			{
				if (browseHistory.CanGoBack())
				{
					backButton.Enabled=true;
					backListButton.Enabled=true;
				}
				else
				{
					backButton.Enabled=false;
					backListButton.Enabled=false;
				}

				if (browseHistory.CanGoForward())
				{
					forwardButton.Enabled=true;
					forwardListButton.Enabled=true;
				}
				else
				{
					forwardButton.Enabled=false;
					forwardListButton.Enabled=false;
				}
			}

			private void OnHistoryBack(object sender, EventArgs e)
			{
				// The current folder and its log-view state are handed to GoBack so the history
				// can keep them for a later forward step. addHistory stays false during Browse so
				// the move does not add a new entry, and ConfigureForFolder is only called when a
				// handler is attached.
				BrowseHistoryFolder bi = browseHistory.GoBack(new BrowseHistoryFolder(CurrentFolder, lastShowGlog));
				addHistory = false;
				this.showGlog = bi.showGlog;
				Browse(bi.Folder);
				if (ConfigureForFolder != null)
					ConfigureForFolder(bi.Folder);
				addHistory = true;
			}

		    private void OnHistoryForward(object sender, EventArgs e)
		    {
		        // Mirror of OnHistoryBack that uses the forward stack.
		        BrowseHistoryFolder bi = browseHistory.GoForward(new BrowseHistoryFolder(CurrentFolder, lastShowGlog));
		        addHistory = false;
                this.showGlog = bi.showGlog;
		        Browse(bi.Folder);
                if (ConfigureForFolder != null)
                    ConfigureForFolder(bi.Folder);
		        addHistory = true;
		    }

			private void OnBackListClicked(object sender, System.EventArgs e)
			{
				ContextMenu cm = new ContextMenu();
				ArrayList l = browseHistory.GetBackItems();
				AddHistoryItemsToMenu(l, cm);
				try
				{
					// Any exception while showing the menu is ignored.
					cm.Show(backListButton, new Point(0, backListButton.Height));
				}catch{}
			}

			/// <summary>
			/// Adds one menu entry per history item that still passes ValidateHistoryItem. Search
			/// results are labelled "Search Results". Local containers and searches get the local
			/// icon, while other folders get an online or offline remote icon based on whether the
			/// owner is online in the folder's group. A folder with a null owner or group gets no
			/// icon. The entry is stored in the element's Tag for g_ElementClicked.
			/// </summary>
			protected void AddHistoryItemsToMenu(ArrayList items, ContextMenu menu)
			{
				foreach(BrowseHistoryFolder bi in items)
				{
					if (ValidateHistoryItem(bi))
					{
						string txt = bi.DisplayName;
						if (bi.Folder is SearchResults)
							txt = "Search Results";
						GUIElement g = new GUIElement(txt);
						g.Tag = bi;
						
						if (bi.Folder is ContainerItem || bi.Folder is SearchResults)
							g.MenuItemPictureID = "EbtnLocal16.png";
						else
						{
							Network.User o = bi.Folder.Owner;
							Network.Group group = bi.Folder.Group;
							if (o != null && group != null)
							{
								if (o.Host.IsOnlineIn(group))
									g.MenuItemPictureID = "EbtnRemote16.png";
								else
									g.MenuItemPictureID = "EbtnRemoteFolder16Off.png";
							}
						}
												
						g.ElementClicked += new GUIElement.ClickDelegate(g_ElementClicked);
						menu.MenuItems.Add(g.GetMenuItem());
					}
				}
			}

		    /// <summary>
		    /// Jumps straight to a chosen history entry. Go repositions the history around that
		    /// entry and records the current folder and log state, and then the folder is browsed
		    /// with addHistory cleared, as in the back and forward handlers.
		    /// </summary>
		    private void g_ElementClicked(object sender, EventArgs e)
		    {
		        BrowseHistoryFolder bi = (sender as GUIElement).Tag as BrowseHistoryFolder;
                browseHistory.Go(bi, CurrentFolder, lastShowGlog);

                BrowseHistoryFolder bi2 = bi;
                addHistory = false;
                this.showGlog = bi2.showGlog;
		        Browse(bi2.Folder);
                if (ConfigureForFolder != null)
                    ConfigureForFolder(bi2.Folder);
		        addHistory = true;
		    }

			private void OnForwardListClicked(object sender, System.EventArgs e)
			{
				ContextMenu cm = new ContextMenu();
				ArrayList l = browseHistory.GetForwardItems();
				AddHistoryItemsToMenu(l, cm);
				try
				{
					cm.Show(forwardListButton, new Point(0, forwardListButton.Height));
				}catch{}
			}

			/// <summary>
			/// Hides history entries the current user can no longer reach, based on the folder
			/// kind. Containers and group member lists need membership in the folder's group.
			/// Member group lists need a shared group with the owner. A membership needs both. Any
			/// other folder kind is always allowed.
			/// </summary>
			private bool ValidateHistoryItem(BrowseHistoryFolder bhi)
			{
				if (bhi.Folder is ContainerItem)
				{
					if (!App.AppInstance.CurrentUser.IsMemberOf(bhi.Folder.Group))
						return false;
				}
				else if (bhi.Folder is MemberGroups)
				{
					if (!App.AppInstance.CurrentUser.IsMemberOfOneOf(bhi.Folder.Owner.Groups))
						return false;
				}
				else if (bhi.Folder is GroupMembers)
				{
					if (!App.AppInstance.CurrentUser.IsMemberOf(bhi.Folder.Group))
						return false;
				}
				else if (bhi.Folder is IBrowseMembership)
				{
					IBrowseMembership membership = bhi.Folder as IBrowseMembership;
					if (!App.AppInstance.CurrentUser.IsMemberOf(membership.Group))
						return false;

					if (!App.AppInstance.CurrentUser.IsMemberOfOneOf(bhi.Folder.Owner.Groups))
						return false;
				}
				return true;
			}

			/// <summary>
			/// Does nothing when the history object has not been created yet.
			/// </summary>
			public void ResetBrowserHistory()
			{
				if (browseHistory == null)
					return;
				browseHistory.Reset();
			}

		#endregion

		#region Button Callbacks

			private void slideShowClicked(object sender, EventArgs e)
			{
			}

			/// <summary>
			/// select all menu item clicked
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void OnSelectAll(object sender, System.EventArgs e)
			{
				list.SelectAll();
			}

			/// <summary>
			/// selet none menu item clicked
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void OnSelectNone(object sender, System.EventArgs e)
			{
				list.ClearSelections();
			}

			#region Paste 365 Link

			/// <summary>
			/// Returns the clipboard text when it passes the station check, and null otherwise,
			/// including when the clipboard cannot be read or holds no text. If the text equals the
			/// cached text and that text was already found to be a station, it is returned without
			/// checking again. Non-station text is checked again on every call.
			/// </summary>
			public string Paste365Shortcut()
			{
				IDataObject o = null;
				try
				{
					o = System.Windows.Forms.Clipboard.GetDataObject();
				}
				catch { o = null; }

				if (o != null && o.GetDataPresent(DataFormats.Text))
				{
					string text = o.GetData(DataFormats.Text) as string;

					if ((clipboardCache == text) && (is365Station == true))
						return text;

					clipboardCache = text;

					if (IsLive365Station(text))
					{
						is365Station = true;
						return text;
					}
					else
						is365Station = false;
				}
				return null;
			}

			private void pasteClick(object sender, System.EventArgs e)
			{
				string live365Url = Paste365Shortcut();

				if (live365Url != null)
				{
					// The URL is stored and the dropped file list cleared before posting
					// WM_GROUPERDROP to this control's own handle, so the handling runs later from
					// the message loop.
					droppedLive365Url = live365Url;
					droppedFiles = null;
					PostMessage(Handle, WM_GROUPERDROP, 0, 0);
				}
			}


			#endregion


			private void contextMenuPanel_SizeChanging(object sender, System.EventArgs e)
			{
				// The context menu panel's size change alters the room left for the view, so the
				// view area is recomputed.
				UpdateViewAreaSize();
			}
		#endregion

		#region Context Menu Callbacks

			private void shareClick(object sender, System.EventArgs e)
			{
				App.AppInstance.Commands.ShareCommand();
			}

		    private void ShareBrowser_CommentClickEvent(object _items)
		    {
		       
		    }

		    private void readCommentClick(object sender, System.EventArgs e)
			{
                // The comment dialog opens only when the selected tag is a browse item that has a
                // description.
                IBrowseItem ibrw = list.SelectedTag as IBrowseItem;
                if (ibrw != null && ibrw.HasProperty(ItemProperties.Description))
                    using (BriraRex.Forms.CommentView dc = new BriraRex.Forms.CommentView(ibrw.Description))
                        UIUtility.Singleton.ShowDialogSmart(dc);
			}

			private void ItemPropertyClicked(object item, ItemProperties ip)
			{
			}

			#region Link User Methods

				/// <summary>
				/// Allows an IM link unless the selection holds a folder together with anything
				/// else or more than one folder. It returns true as soon as any user in a selected
				/// item's group can be messaged, and false for an empty selection.
				/// </summary>
				private bool VerifyCanIMLink()
				{
					int cfoldersSeen = 0;
					foreach (IBrowseItem iect in list.SelectedTags)
					{
						if (iect is IBrowseFolder)
						{
							++cfoldersSeen;
							if (cfoldersSeen > 1 || list.SelectedTags.Count > 1)
								return false;
						}
						Network.Group group = iect.Group;
						foreach (Network.User user in group.Users)
						{
							if (App.AppInstance.Commands.CanIMUser(user))
								return true;
						}
					}
					return false;
				}

				/// <summary>
				/// Requires exactly one selected item. It returns true if some other member of that
				/// item's group has both the CanReceive and the GroupAnnounce email bits set; a
				/// user with only one of the two bits does not count.
				/// </summary>
				private bool VerifyCanMiniMailLink()
				{
					// easy test
					if (list.SelectedTags.Count != 1)
						return false;
					IBrowseItem iect = list.SelectedTags[0] as IBrowseItem;
					foreach (User user in iect.Group.Users)
					{
						if (user != App.AppInstance.CurrentUser && (user.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.CanReceive) == Grouper.WebServiceClientUtils.EmailFlags.CanReceive
							&& (user.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.GroupAnnounce) == Grouper.WebServiceClientUtils.EmailFlags.GroupAnnounce)
							return true;
					}

					return false;
				}

				private void sendLinkUserClick(object sender, System.EventArgs e)
				{
					// The Tag holds the User that BuildIMUserList attached to this menu element.
					User user = (sender as GUIElement).Tag as User;
					if (App.AppInstance.Commands.CanIMUser(user))
						App.AppInstance.Commands.IMUser(user, list.SelectedItems);
				}

				/// <summary>
				/// The element's Tag is either a User or a Group; a user gets a direct email about
				/// the selected items, and otherwise the group form is used. Only after the dialog
				/// returns OK does each selected item add a line "Name (GURL)" after a blank line
				/// before sending, so two items add two lines.
				/// </summary>
				private void miniMailLinkUserClick(object sender, System.EventArgs e)
				{
					User user = (sender as GUIElement).Tag as User;
					Group group = (sender as GUIElement).Tag as Group;

					using( BriraRex.Forms.EmailForm ef = new BriraRex.Forms.EmailForm() )
					{
						if( user != null )
						{
							ef.EmailUser( user, list.SelectedTags );
						}
						else
						{
							ef.EmailGroup( group, App.AppInstance.CurrentUser, BriraRex.Forms.EmailForm.GroupCommunicationType.SendFileLink );
						}

						if( UIUtility.Singleton.ShowDialogSmart( ef ) == DialogResult.OK )
						{
							string links = "";

							foreach( Sharing.IBrowseItem item in list.SelectedTags )
							{
								links += item.Name + " (" + item.GURL + ")\r\n";
							}

							ef.Message += "\r\n\r\n" + links;
							ef.SendEmail();
						}
					}
				}

			#endregion

			#region IM User Methods

				/// <summary>
				/// Fills a menu with every user who can be messaged about the selection. It
				/// collects the distinct groups of the selected items, then the distinct users of
				/// those groups, sorts them by display name, and adds one bulleted entry per user
				/// that CanIMUser accepts. Null items and null groups are skipped, and an empty
				/// selection adds nothing.
				/// </summary>
				private void BuildIMUserList(Menu.MenuItemCollection menuItems)
				{
					if (list.SelectedItems.Count > 0)
					{
						// Figure out which group(s) own the selected items
						Set groups = new Set();
						foreach (IBrowseItem i in list.SelectedTags)
						{
							if (i != null)
								groups.Add(i.Group);
						}

						// Figure out which distributors are in those groups
						{
							Set users = new Set();
							foreach (Network.Group group in groups)
							{
								if (group != null)
									users.AddRange(group.Users);
							}

							// Build the menu elements for those users
							{
								ArrayList userz = new ArrayList(users);
								userz.Sort(new UserDisplayNameSorter());
								foreach (User user in userz)
								{
									if (App.AppInstance.Commands.CanIMUser(user))
									{
										GUIElement g = new GUIElement();
										g.Description = null;
										g.ImageBorder = 4;
										g.MenuItemPictureID = "LTBbullet.png";
										g.Region = null;
										g.RollOver = false;
										g.Tag = user;
										g.Text = user.DisplayName;
										g.TextRegionSize = new System.Drawing.Size(110,kSMALL_SIZE);
										g.ElementClicked +=new GUIElement.ClickDelegate(sendLinkUserClick);
										System.Windows.Forms.MenuItem mi = g.GetMenuItem();
										menuItems.Add(mi);
									}
								}
							}
						}
					}
				}

			#endregion

			#region Group Log Methods

				private void glogExploreClick(object sender, System.EventArgs e)
				{
					App.AppInstance.PrimaryWindow.ShowBrowser();
					bool showGlog2 = this.showGlog;
					this.showGlog = true;
					// The current folder is pushed onto history by hand. addHistory is then
					// cleared while selecting in the members panel, so the browse caused by that
					// selection does not add a second entry, and showGlog is true only during that
					// selection.
					BrowseHistoryFolder bi = new BrowseHistoryFolder(CurrentFolder, lastShowGlog);
					browseHistory.AddHistory(bi);
					addHistory = false;
					SharePanel.GroupsFirst = true;
					GItem gi = SharePanel.MembersPanel.list.FindTag(null);
					SharePanel.MembersPanel.list.SelectOne(gi);
					this.showGlog = showGlog2;
					addHistory = true;
				}

			#endregion

			#region GroupMembersControl Notifyers - callbacks so the ContextMenu can do the callbacks to the actual Group/Glog control classes

				private void glogNewEntryClick(object sender, System.EventArgs e)
				{
					// Nothing happens without a profile group; on OK the new entry is passed on to
					// the members panel.
					if (_group != null)
					{
						using (BriraRex.Forms.GlogPoster gp = new BriraRex.Forms.GlogPoster())
						{
							gp.Group = _group;
							if (UIUtility.Singleton.ShowDialogSmart(gp) == DialogResult.OK)
							{
								this.groupMembersPanel.FireNewGlogThreadCreated(gp.GetGlogItem());
							}
						}
					}
				}

				private void glogReplyClick(object sender, System.EventArgs e)
				{
					if (_group != null && this.groupMembersPanel.SelectedItem != null)
					{
						using (BriraRex.Forms.GlogPoster gp = new BriraRex.Forms.GlogPoster())
						{
							gp.Group = _group;
							// A reply to a child entry is aimed at its parent, so replies attach
							// one level up and do not nest further.
							gp.ReplyTo( this.groupMembersPanel.SelectedGlogItem.parent==null?this.groupMembersPanel.SelectedGlogItem:this.groupMembersPanel.SelectedGlogItem.parent );
							if (UIUtility.Singleton.ShowDialogSmart(gp) == DialogResult.OK)
							{
								this.groupMembersPanel.FireReplyGlogEntry(gp.GetGlogItem());
							}
						}
					}
				}

				private void glogModifyClick(object sender, System.EventArgs e)
				{
					if (_group != null && this.groupMembersPanel.SelectedItem != null)
					{
						using (BriraRex.Forms.GlogPoster gp = new BriraRex.Forms.GlogPoster())
						{
							gp.Group = _group;
							gp.Modify( this.groupMembersPanel.SelectedGlogItem );
							if (UIUtility.Singleton.ShowDialogSmart(gp) == DialogResult.OK)
							{
								this.groupMembersPanel.FireModifyGlogEntry(gp.GetGlogItem());
							}
						}
					}
				}

				private void glogDeleteClick(object sender, System.EventArgs e)
				{
					if (_group != null && this.groupMembersPanel.SelectedItem != null)
					{
						// The menu items are refreshed after the delete, since it changes the
						// selected entry.
						this.groupMembersPanel.FireDeleteGlogEntry();
						UpdateMenuItems();
					}
				}

			#endregion

			#region Music Methods

				private void randomMusicClick(object sender, System.EventArgs e)
				{
					if (IsSearchValid)
					{
						// All music actions run only when IsSearchValid holds and send their query
						// to SearchUsingCurrentMembership as a RandomListen search titled for the
						// menu choice.
						Sharing.RandomMusicQuery q = new RandomMusicQuery(50);
								
						SharePanel.SearchUsingCurrentMembership(q, "A Random Selection of Music", SearchResultTypes.RandomListen, null, this);
					}
				}

				private void popularMusicClick(object sender, System.EventArgs e)
				{
					if (IsSearchValid)
					{
						Sharing.PopularMusicQuery q = new PopularMusicQuery(50);
						SharePanel.SearchUsingCurrentMembership(q, "Most Popular Music", SearchResultTypes.RandomListen, null, this);
					}
				}

				private void favoriteMusicClick(object sender, System.EventArgs e)
				{
					if (IsSearchValid)
					{
						Sharing.RandomFavoriteMusicQuery q = new RandomFavoriteMusicQuery(50);
						SharePanel.SearchUsingCurrentMembership(q, "A Random Selection of Favorite Music", SearchResultTypes.RandomListen, null, this);
					}
				}

				private void recentMusicClick(object sender, System.EventArgs e)
				{
					if (IsSearchValid)
					{
						// Seven days and the built-in media types are used when no user settings are
						// available. The value is in days, so a FreshShareTime of 14 gives
						// TimeSpan.FromDays(14).
						int days = 7;
						MediaTypes types = new MediaTypes();
						if (App.AppInstance != null && App.AppInstance.CurrentUserSetting != null)
						{
							days = App.AppInstance.CurrentUserSetting.FreshShareTime;
							types = App.AppInstance.CurrentUserSetting.MediaTypes;
						}
						RecentlySharedQuery rs = new RecentlySharedQuery(TimeSpan.FromDays(days));
						// The audio media type's query is joined with the recent-share query in an
						// AndQuery, so results must match both.
						ISearchQuery q = types.GetType("Audio").Query;
						AndQuery aq = new AndQuery();
						aq.Add(rs);
						aq.Add(q);
						
						SharePanel.SearchUsingCurrentMembership(aq, "Recently Shared Music", SearchResultTypes.RandomListen, null, this);
					}
				}

				/// <summary>
				/// Starts an asynchronous lookup of the given item IDs; the results come back
				/// through _callbackOnFindItemsForActivation to OnFindItemsForActivation.
				/// </summary>
				public void ActivateItems(Grouper.Sharing.IBrowseMembership membership, ICollection rgItemIDs)
				{
					App.AppInstance.BrowseManager.ItemFinder.BeginFind(membership, rgItemIDs, this._callbackOnFindItemsForActivation, null);
				}

				private void OnFindItemsForActivation(IAsyncResult iar)
				{
					// A null result means nothing was found and nothing is activated.
					ICollection ictItems = App.AppInstance.BrowseManager.ItemFinder.EndFind(iar);

					if (null == ictItems)
						return;

					bool fNeedNotifyTransfers = false;
					ArrayList rgIdsForTransfers = new ArrayList();
					ArrayList rgItemsForPlayer = new ArrayList();

					foreach (IBrowseItem ibrwItem in ictItems)
					{
						// Music items are gathered and handed to the player in one batch. Every
						// other item goes through ActivateItem, and the IDs of those that start a
						// download are collected.
						if (ibrwItem is IMusicItem)
						{
							rgItemsForPlayer.Add(ibrwItem);
						}
						else
						{
							bool fDownloading = ActivateItem(ibrwItem, false, null);

							if (fDownloading)
							{
								fNeedNotifyTransfers = true;
								rgIdsForTransfers.Add(ibrwItem.ID);
							}
						}
					}

					if (rgItemsForPlayer.Count > 0)
					{
						GMediaPlayer.MediaPlayer.AddMusicItems(rgItemsForPlayer, true, true, false);
					}

					// The downloads view is opened only if some item started downloading and the
					// user's transfers switch is on.
					if (fNeedNotifyTransfers && App.AppInstance.CurrentUserSetting.TransfersSwitch)
					{
						App.AppInstance.PrimaryWindow.BrowseDownloads(rgIdsForTransfers);
					}
				}

			#endregion

			#region Link To Item Paths

				/// <summary>
				/// Shows the browser and, for a single selection, opens a selected folder itself or
				/// the parent folder of a selected item. The folder test comes first, so a folder
				/// is never replaced by its parent.
				/// </summary>
				private void browseToClick(object sender, System.EventArgs e)
				{
					App.AppInstance.PrimaryWindow.ShowBrowser();

					if (list.SelectedTags.Count == 1)
					{
						if (list.SelectedTags[0] is IBrowseFolder)
						{
							App.AppInstance.PrimaryWindow.BrowseFolder(list.SelectedTags[0] as IBrowseFolder);
						}
						else if (list.SelectedTags[0] is IBrowseItem)
						{
							App.AppInstance.PrimaryWindow.BrowseFolder((list.SelectedTags[0] as IBrowseItem).ParentFolder);
						}
					}

				}

				/// <summary>
				/// Opens the containing location of one selected item. A local shared file is used
				/// only if it still exists. Otherwise the download record with the same ID must
				/// exist and have its local file present.
				/// </summary>
				private void browseToFolderClick(object sender, System.EventArgs e)
				{
					if (list.SelectedTags.Count != 1)
						return;

					IBrowseItem iectTarget = list.SelectedTags[0] as IBrowseItem;

					if (iectTarget == null)
						return;

					SharedFile fileTarget = iectTarget as SharedFile;
					
					if (fileTarget != null)
					{
						if (fileTarget.Exists)
						{
							App.AppInstance.Commands.ExplorerFile(fileTarget.LocalPath);
						}
					}
					else
					{
						UserDownload ud = App.AppInstance.Downloads.GetDownload(iectTarget.ID);
						
						//check for null and file exists
						if (ud == null)
							return;
						if (!ud.LocalFileExists)
							return;

						App.AppInstance.Commands.ExplorerFile(ud.LocalPath);
					}
				}

			#endregion

		#endregion

		#region Callbacks from Presence Notification

			private void UserProfileChanged(object sender, User user, System.Xml.XmlDocument docChanges)
			{
				// Runs on any user's profile change and restates the current fresh-share setting,
				// so a value of 14 shows "within the last 14 days".
				this.guiRecentShares.TooltipText = "View all files shared within the last " + App.AppInstance.CurrentUserSetting.FreshShareTime + " days"; 
			}

		#endregion
	}
}
