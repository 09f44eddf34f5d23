/*
 * Turns application events into entries in the primary window's activity list and into queued
 * popups or status text about what other users, and the local user's transfers, are doing. The
 * constructor subscribes the app-level handlers and starts a background thread that keeps looping
 * while App.AppInstance is non-null, persisting user settings, checking server invites and
 * periodically running the software-update command. Login events attach handlers to the signed-in
 * user's download and upload collections, and logout events detach them, so transfer notices
 * follow whichever user is signed in. Most handlers return early when there is no current user,
 * and most wrap their work in a try that discards exceptions.
 */
using System;
using System.Collections;
using System.Xml;

using Grouper.Network;
using Grouper.Sharing;
using Grouper.CustomControls;
using UsersService = Grouper.Network.UsersService;
using Sharing = Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// The <c>WhatsNewController</c> class handles the display of "What's New" by subscribing to events and popping alerts.
	/// </summary>
	public class WhatsNewController
	{
		/// <summary>
		/// Worker thread created and started once by the constructor; nothing else reads it.
		/// </summary>
		private System.Threading.Thread _wthread= null;

		/// <summary>
		/// Subscribes every app-level handler before starting the worker thread; the App events
		/// then hold delegates to this instance, which keeps it reachable for as long as App holds
		/// them.
		/// </summary>
		public WhatsNewController()
		{
			App app = App.AppInstance;

			app.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(app_LocalUserLoginEvent);
			app.UserStatusChangedEvent += new UserStatusChangedEventHandler(app_UserStatusChangedEvent);
			app.DownloadRequestEvent += new DownloadRequestHandler(app_DownloadRequestEvent);
			app.XmlMessageEvent += new XmlMessageEventHandler(app_XmlMessageEvent);
			app.GroupProfileChanged += new App.GroupProfileChangedHandler(app_GroupProfileChanged);
			app.UserProfileChanged += new App.UserProfileChangedHandler(app_UserProfileChanged);
			app.FolderModifiedEvent += new FolderModifiedEventHandler(app_SharedItemsAdded);

			_wthread =new System.Threading.Thread(new System.Threading.ThreadStart(InvokeUpdates));
			_wthread.Name = "WhatsNew Thread";
			// A background thread does not keep the process alive, so the loop never has to be
			// stopped explicitly at shutdown.
			_wthread.IsBackground =true;
			_wthread.Priority =System.Threading.ThreadPriority.BelowNormal;
			_wthread.Start();
		}

		// This function is running in a separate thread
		private void InvokeUpdates()
		{
			// Because the update check is only evaluated on laps that are not skipped, checks are
			// at least two hours apart and may fall later, on the next lap that runs.
			TimeSpan tsUpdateInterval = TimeSpan.FromHours(2);  // Check for updates every 2 hours
			TimeSpan tsDailyCheckin = TimeSpan.FromHours(24); // Chect-in once per day

			// The first update check falls due two hours after the thread starts, not on the first
			// lap.
			DateTime dateCheckInNextUpdate = DateTime.Now + tsUpdateInterval;

			// The warm-up lap sleeps only one minute and bypasses the skip counter, so invites are
			// checked soon after startup; settings are not persisted on that lap.
			bool fWarmupLap = true; // Special case for the "warm-up lap"
			int iCount = 0;
			bool fSkip = false;

			// The null check runs only before each sleep, so a lap that has already started
			// finishes its body even if the app goes away meanwhile.
			while(App.AppInstance != null)
			{
				try
				{
					if(fWarmupLap == true)
					{
						// Sleep for 60 seconds the first time through
						System.Threading.Thread.Sleep(60*1000);
					}
					else
					{
						// Sleep for 5 minutes on all subsequent laps
						System.Threading.Thread.Sleep(5*60*1000);

						// Counts milliseconds slept since the last lap that ran. With
						// InvitesInterval at 900 seconds, the threshold is 900000: laps one and
						// two reach 300000 and 600000 and are skipped, and lap three reaches
						// 900000, runs, and resets the count. An interval of 300 seconds or less
						// makes every lap run.
						iCount += 5*60*1000;

						// Later laps are skipped by default and run only once the counter reaches
						// the threshold.
						fSkip = true;

						if(iCount >= App.AppInstance.InvitesInterval*1000)
						{
							fSkip = false;

							iCount = 0;
						}

					}
					
					if(fSkip == false)
					{
						// Save UserSettings
						try
						{
							// Skipped on the warm-up lap; on later laps it runs only when someone
							// is signed in.
							if(fWarmupLap == false && App.AppInstance.CurrentUser != null)
							{
								App.AppInstance.CurrentUserSetting.Persist();
							}
						}
						catch
						{
						}
					}
					
					if(fSkip == false)
					{
						// Check for new invites
						try
						{
							// The invites check is skipped while UIUtility reports a modal state,
							// so RunInvitesDialog is not called then; that lap still counts as
							// run, and the next attempt waits for the full interval.
							if(App.AppInstance.CurrentUser != null &&
							   App.AppInstance.InviteManager != null &&
							   Grouper.CustomControls.UIUtility.Singleton.IsModal() == false)
							{
								App.AppInstance.InviteManager.CheckServerInvites(true);

								App.AppInstance.Commands.RunInvitesDialog();
							}
						}
						catch
						{
						}

						if(DateTime.Now >= dateCheckInNextUpdate)
						{
							// Check for Software Updates
							try
							{
								// The update command is run through InvokeForm.Invoke rather than
								// called directly on this worker thread; both arguments are passed
								// as false.
								App.AppInstance.InvokeForm.Invoke(
									new Commands.CheckForUpdatesCommandDelegate(App.AppInstance.Commands.CheckForUpdatesCommand),
									new object[] {false, false});
							}
							catch
							{
							}

							// The next due time is reset even when the invoke threw, so a failing
							// check is retried two hours later rather than on every lap.
							dateCheckInNextUpdate = DateTime.Now + tsUpdateInterval;
						}
					} 

					// From here on, laps use the five-minute sleep and the skip counter.
					if(fWarmupLap == true) fWarmupLap = false;
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// On logout, detaches the four transfer handlers from the departing user's settings, found
		/// through SharingManager. On login, attaches them to CurrentUserSetting, which is not
		/// necessarily looked up from args.User. A null user with Login true returns without
		/// attaching anything.
		/// </summary>
		private void app_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{
			User user = args.User;

			if(user == null || args.Login == false)
			{
				if(user != null && args.Login == false)
				{
					UserSettings us = App.AppInstance.SharingManager.GetUserSettings(args.User);
				
					if(us != null)
					{
						// Removing with a freshly built delegate works because delegates compare
						// equal when they have the same target and method; removing one that is
						// not subscribed does nothing.
						us.Downloads.DownloadStatusChangedEvent -= new UserDownloads.DownloadEventHandler(Downloads_DownloadStatusChangedEvent);
						us.Downloads.DownloadResumedEvent -= new UserDownloads.DownloadEventHandler(Downloads_DownloadResumedEvent);
						us.Uploads.UploadStartEvent -= new UserUploads.UploadEventHandler(Uploads_UploadStartEvent);
						us.Uploads.UploadCloseEvent -= new UserUploads.UploadEventHandler(Uploads_UploadCloseEvent);
					}
				}
					
				return;
			}

			UserSettings usNew = App.AppInstance.CurrentUserSetting;

			// These subscriptions are not guarded against being added twice; the remove-then-add
			// pattern below is applied only to the IMManager event.
			usNew.Downloads.DownloadStatusChangedEvent += new UserDownloads.DownloadEventHandler(Downloads_DownloadStatusChangedEvent);
			usNew.Downloads.DownloadResumedEvent += new UserDownloads.DownloadEventHandler(Downloads_DownloadResumedEvent);
			usNew.Uploads.UploadStartEvent += new UserUploads.UploadEventHandler(Uploads_UploadStartEvent);
			usNew.Uploads.UploadCloseEvent += new UserUploads.UploadEventHandler(Uploads_UploadCloseEvent);

			// Removing before adding leaves exactly one IMManager subscription, however many
			// logins occur.
			App.AppInstance.IMManager.OnGroupChatMessage -= new IMManager.GroupChatMessage(IMManager_OnGroupChatMessage);
			App.AppInstance.IMManager.OnGroupChatMessage += new IMManager.GroupChatMessage(IMManager_OnGroupChatMessage);
		}

		/// <summary>
		/// Handles "stream" requests. It reads uid and fid, requires the uid to resolve to the
		/// current user and the file to be an audio file that user owns in the group, and then
		/// records and pops up a notice about who is listening. Any other element name, missing
		/// attribute or mismatch returns silently.
		/// </summary>
		private void app_DownloadRequestEvent(object sender, Host hostSource, Group group, XmlDocument docRequest, OutgoingResponse resp)
		{
			XmlElement el;

			UsersService.UserID idUser = default(UsersService.UserID);
			ItemLID idFile = default(ItemLID);

			try
			{
				if(App.AppInstance.CurrentUser == null)
				{
					return;
				}

				el = docRequest.DocumentElement;
				if(el == null)
				{
					return;
				}

				if(el.Name =="stream")
				{
					if(XmlUtils.Read(el, "uid", out idUser))
					{
						if(XmlUtils.Read(el, "fid", out idFile))
						{
							User user = App.AppInstance.ConnManager.GetUser(idUser);
							if(user == null)
							{
								return;
							}

							if(user != App.AppInstance.CurrentUser)
							{
								return;
							}
							
							User userOnline = null;
							// The first online user of the requesting host is taken as the
							// listener. If the host lists none, userOnline stays null, the ID
							// access below throws, and the outer catch discards the notice.
							foreach(User usr in hostSource.OnlineUsers)
							{
								userOnline = usr;
								break;
							}

							Membership mem = App.AppInstance.SharingManager.GetMembership(idUser, group.ID);
							if(mem != null)
							{
								SharedAudioFile item = mem.FindFile(idFile) as SharedAudioFile;
								if(item != null)
								{
									if(item.Owner != App.AppInstance.CurrentUser)
									{
										return;
									}

									string subject = item.Name;

									// A non-empty title wins over the file name. For example,
									// Title "Song" with Artist "Band" gives "Song by Band"; an
									// empty title gives the file name, with the artist still
									// appended when present.
									subject = item.Title.Length > 0 ? item.Title : item.Name;

									if(item.Artist.Length > 0)
									{
										subject += " by " + item.Artist;
									}

									// The activity text starts with a verb and carries no name;
									// the listener's ID is passed separately, and the popup text
									// below adds the nickname.
									string text =  "Is listening to the audio file '" + subject + "' from your computer in the group '" + mem.Group.Name + "'.";

									ActivityParameters activityParam = new StreamMusicActivityParameters(App.AppInstance.CurrentUser.ID,
																					group.ID,
																					item.ParentFolder.ID,
																					item.ID);

									App.AppInstance.PrimaryWindow.ActivityList.Add(activityParam, userOnline.ID, text, ActivityItem.ImageTypes.Music, item.Name);

									text = userOnline.Nickname + " is listening to the audio file '" + subject + "' from your computer in the group '" + mem.Group.Name + "'.";

									BriraRex.Forms.PopupRequest popup = new BriraRex.Forms.PopupRequest(text);
									// The popup is queued with a four-second NotBefore instead of
									// being shown at once.
									popup.NotBefore = DateTime.Now.AddSeconds(4);
									Forms.PopupFormManager.Singleton.QueuePopup(popup, PopupFlags.Sound | PopupFlags.ToastMessage);
								}
							}
						}
					}
				}
			}

			catch(Exception)
			{
				
			}
			
		}

		/// <summary>
		/// Acts only on completed downloads whose source user resolves. The activity entry is added
		/// only when the browse membership and the item are both found, but the popup and the
		/// completion sound happen whenever the user resolves.
		/// </summary>
		private void Downloads_DownloadStatusChangedEvent(UserDownload dl)
		{
			try
			{
				if(App.AppInstance.CurrentUser == null)
				{
					return;
				}

				if(dl.IsCompleted == true)
				{
					User user = App.AppInstance.ConnManager.GetUser(dl.UserID);
					if(user == null)
					{
						return;
					}

					string text = "You have finished downloading the file '" + dl.FileName + "' from " + user.Nickname + ".";

					IBrowseMembership membership = GetMembership(user, dl.GroupID);
					if(membership != null)
					{
						// The item is looked up by an ItemLUID built from 0 and the download's
						// file ID, the same construction used in the resumed handler.
						IBrowseItem item =  membership.FindItem(new Grouper.Network.ItemLUID(0, dl.FileID));
						if(item != null)
						{
							BrowseFolderActivityParameters activityParam = new BrowseFolderActivityParameters(user.ID, dl.GroupID, item.ParentFolder.ID, item.ID);
							App.AppInstance.PrimaryWindow.ActivityList.Add(activityParam, user.ID, text, dl.FileName);
						}
					}


					// Popup requests should be queued instead of directly popping.
					BriraRex.Forms.PopupRequest popup = new BriraRex.Forms.PopupRequest(text);
					popup.NotBefore = DateTime.Now.AddSeconds(3);
					Forms.PopupFormManager.Singleton.QueuePopup(popup, PopupFlags.ToastMessage | PopupFlags.ShowIfMinimized);

					App.AppInstance.Sounds.Play(Sounds.Events.DownloadComplete);
				}
			}

			catch
			{
			}
			
		}

		/// <summary>
		/// Returns null when the user is null, the group ID is unknown to ConnManager, or
		/// BrowseManager has no membership for the pair; otherwise it returns BrowseManager's
		/// membership. The callers rely on the null return for a null user.
		/// </summary>
		protected IBrowseMembership GetMembership(User user, Grouper.Network.UsersService.GroupID idGroup)
		{
			if(user == null)
			{
				return null;
			}

			Group group = App.AppInstance.ConnManager.GetGroup(idGroup);
			if(group == null)
			{
				return null;
			}

			IBrowseMembership membership =  App.AppInstance.BrowseManager.GetMembership(user, group);

			if(membership == null)
			{
				return null;
			}

			return membership;
		}

		/// <summary>
		/// Unlike most handlers here, this has no try block, so exceptions reach whatever raised
		/// the event. An unknown source user drops the nickname from the text. That user also gets
		/// a null membership from GetMembership, which sends the activity down the public-browse
		/// branch keyed by MediaID.
		/// </summary>
		private void Downloads_DownloadResumedEvent(UserDownload dl)
		{
			if(App.AppInstance.CurrentUser == null || dl == null)
			{
				return;
			}

			string text = null;
			User user = App.AppInstance.ConnManager.GetUser(dl.UserID);
			if(user == null)
			{
				text = "You started downloading the file '" + dl.FileName + "'.";
			}
			else
			{
				text = "You started downloading the file '" + dl.FileName + "' from " + user.Nickname + ".";
			}

			IBrowseMembership memebrship = GetMembership(user, dl.GroupID);

			// When a membership is found but the item is not, no activity entry is added, yet the
			// status text below is still shown.
			if(memebrship != null)
			{
				IBrowseItem item  =  memebrship.FindItem(new Grouper.Network.ItemLUID(0, dl.FileID));
				if(item != null)
				{
					BrowseFolderActivityParameters activityParam = new BrowseFolderActivityParameters(dl.UserID, dl.GroupID, item.ParentFolder.ID, new Grouper.Network.ItemLUID(0, dl.FileID));
					App.AppInstance.PrimaryWindow.ActivityList.Add(activityParam, dl.UserID, text, ActivityItem.ImageTypes.Download, null);	
				}
			}
			else
			{
				ActivityParameters activityParam = new BrowsePublicActivityParameters(dl.UserID, dl.MediaID);
				App.AppInstance.PrimaryWindow.ActivityList.Add(activityParam, dl.UserID, text, ActivityItem.ImageTypes.Download, null);	
			}
			App.StatusText(text, PopupFlags.ShowIfMinimized);
		}


		/// <summary>
		/// Handles only peer-to-peer uploads and records that someone began downloading a shared
		/// file from this computer. The activity text carries no name, and the status text names
		/// the downloader, or "Someone" when the upload has no User.
		/// </summary>
		private void Uploads_UploadStartEvent(UserUpload uu)
		{
			try
			{
				if(App.AppInstance.CurrentUser == null || uu == null || (uu is UserP2PUpload) == false)
				{
					return;
				}
					
				UserP2PUpload up = uu as UserP2PUpload;

				string text = "Has started downloading the file '" +up.Name + "' from your computer.";

				// An upload without a known User is attributed to UserID.Invalid.
				UsersService.UserID idUser = (up.User == null) ? UsersService.UserID.Invalid : up.User.ID;

				string sUserName = (up.User == null) ? "Someone" : up.User.Nickname;

				// The entry points at the current user's own folder that holds the uploaded item.
				ActivityParameters activityParam = new BrowseFolderActivityParameters(App.AppInstance.CurrentUser.ID, up.Group.ID, up.Item.ParentFolder.ID, up.FileID);
				App.AppInstance.PrimaryWindow.ActivityList.Add(activityParam, idUser, text, ActivityItem.ImageTypes.Download, up.Item.SharedPath);

				string text2 = sUserName+ " has started downloading the file '" + up.Name + "' from your computer.";
			
				App.StatusText(text2, PopupFlags.Critical | PopupFlags.ShowIfBackground);
			}

			catch
			{
			}
			
			
		}

		/// <summary>
		/// Same filters as the start handler, and it also ignores uploads that closed without
		/// completing. This entry uses the ActivityList.Add overload without an image type.
		/// </summary>
		private void Uploads_UploadCloseEvent(UserUpload uu)
		{
			try
			{
				if(App.AppInstance.CurrentUser == null || uu == null || (uu is UserP2PUpload) == false)
				{
					return;
				}

				UserP2PUpload up = uu as UserP2PUpload;

				if(up.IsCompleted == false)
				{
					return;
				}

				string text = "Has finished downloading the file '" +up.Name + "' from your computer.";

				UsersService.UserID idUser = (up.User == null) ? UsersService.UserID.Invalid : up.User.ID;

				string sUserName = (up.User == null) ? "Someone" : up.User.Nickname;

				ActivityParameters activityParam = new BrowseFolderActivityParameters(App.AppInstance.CurrentUser.ID, up.Group.ID, up.Item.ParentFolder.ID, up.FileID);
				App.AppInstance.PrimaryWindow.ActivityList.Add(activityParam, idUser, text, up.Name);


				text = sUserName+ " has finished downloading the file '" + up.Name + "' from your computer.";
			
				App.StatusText(text, PopupFlags.Critical | PopupFlags.ShowIfBackground);
			}

			catch
			{
			}
		}

		/// <summary>
		/// Reacts to two XML message kinds, "glog-sync" and "list-dir", and ignores every other
		/// root element name. It requires a current user, a primary window with an activity list,
		/// and a non-null group, sender and document.
		/// </summary>
		private void app_XmlMessageEvent(object sender, User userFrom, User userTo, Group group, XmlDocument doc)
		{
			if(App.AppInstance.CurrentUser == null)
			{
				return;
			}

			if(App.AppInstance.PrimaryWindow == null)
			{
				return;
			}

			if(App.AppInstance.PrimaryWindow.ActivityList == null)
			{
				return;
			}

			if(group == null || userFrom == null || doc == null)
			{
				return;
			}

			XmlElement el = doc.DocumentElement;
			if(el == null)
			{
				return;
			}

			string szText = "";


			{
				switch(el.Name)
				{
					case "glog-sync":
					{
						// Glog syncs are accepted when they are broadcast (userTo null) or
						// addressed to the current user.
						if(userTo != null && userTo != App.AppInstance.CurrentUser)
						{
							return;
						}

						string type = el.GetAttribute("sync-type");

						// The sync type is compared with the enum names as strings; any type other
						// than Create or Delete ends the handler without output.
						if(type != Sharing.GlogPropagator.GlogSyncType.Create.ToString() && type != Sharing.GlogPropagator.GlogSyncType.Delete.ToString())
						{
							return;
						}

						if(type == Sharing.GlogPropagator.GlogSyncType.Create.ToString())
						{
							szText = "has just posted a glog entry in " + group.Name + ".";
						}

						if(type == Sharing.GlogPropagator.GlogSyncType.Delete.ToString())
						{
							szText = "has just deleted a glog entry in " + group.Name + ".";
						}

						ActivityParameters param = new GlogChangeActivityParameters(group.ID);
						// The activity text omits the poster's name, which is passed as
						// userFrom.ID; the status text built next prefixes the nickname.
						App.AppInstance.PrimaryWindow.ActivityList.Add(param, userFrom.ID, szText, ActivityItem.ImageTypes.Glog, null);

						if(type == Sharing.GlogPropagator.GlogSyncType.Create.ToString())
						{
							szText = userFrom.Nickname + " has just posted a glog entry in " + group.Name + ".";
						}

						if(type == Sharing.GlogPropagator.GlogSyncType.Delete.ToString())
						{
							szText = userFrom.Nickname + " has just deleted a glog entry in " + group.Name + ".";
						}

						App.StatusText(szText, PopupFlags.Critical | PopupFlags.Sound | PopupFlags.Popup);

						break;
					}

					case "list-dir":
					{
						// Only folder listings addressed to the current user count; a null userTo
						// fails this test because CurrentUser was already checked to be non-null.
						if(App.AppInstance.CurrentUser != userTo)
						{
							return;
						}

						XmlElement elList = (XmlElement) el.SelectSingleNode("list");
						if(elList == null)
						{
							return;
						}
						ItemLUID idDir = default(ItemLUID);
						// A missing or unreadable "did" value on the list element ends the
						// handler.
						if(XmlUtils.Read(elList, "did", out idDir) == false)
						{
							return;
						}

						
						// The membership is looked up for userTo, which is the current user here,
						// because the folder being browsed is one this computer shares.
						Membership membership = App.AppInstance.SharingManager.GetMembership(userTo.ID, group.ID);
						if(membership == null)
						{
							return;
						}

						if(membership.Group == null)
						{
							return;
						}

						ContainerItem item = membership.FindFolder(idDir);

						if(item == null)
						{
							return;
						}

						szText = "Is browsing your shared folder '" + item.Name + "' in the group '" + membership.Group.Name + "'.";

						// ItemUID.Invalid marks the entry as pointing at the folder itself rather
						// than at a file inside it.
						ActivityParameters activityParam = new BrowseFolderActivityParameters(App.AppInstance.CurrentUser.ID,group.ID, idDir, ItemUID.Invalid);
						App.AppInstance.PrimaryWindow.ActivityList.Add(activityParam, userFrom.ID, szText, ActivityItem.ImageTypes.Folder, null);	


						szText = userFrom.Nickname + " is browsing your shared folder '" + item.Name + "' in the group '" + membership.Group.Name + "'.";

						App.StatusText(szText, PopupFlags.ShowIfMinimized);


						break;
					}

					default:
						break;
				}
			}
		}
		
		/// <summary>
		/// Queues a popup for every status change reported while someone is signed in, with no
		/// filtering by user or group. A null user or group throws inside the try and the notice is
		/// dropped.
		/// </summary>
		private void app_UserStatusChangedEvent(object sender, User user, Group group, bool fLogin)
		{
			try
			{
				if(App.AppInstance.PrimaryWindow == null)
				{
					return;
				}

				if(App.AppInstance.CurrentUser == null)
				{
					return;
				}

				string szOnline = fLogin ? "online" : "offline";

				string sText = user.Nickname + " is now " + szOnline + " in the group '" + group.Name + "'.";

				// Popup requests should be queued instead of directly popping.
				BriraRex.Forms.PopupRequest popup = new BriraRex.Forms.PopupRequest(sText);
				popup.NotBefore = DateTime.Now.AddSeconds(4);
				Forms.PopupFormManager.Singleton.QueuePopup(popup, PopupFlags.Error | PopupFlags.ShowIfBackground);
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Ignores changes to groups the current user created. A change carrying both "name" and
		/// "description" attributes adds two entries, each attributed to the group's creator. The
		/// name entry quotes the "old-name" attribute next to the new name. There is no try block,
		/// so an exception here reaches the event source.
		/// </summary>
		private void app_GroupProfileChanged(object sender, Group group, XmlDocument docChanges)
		{
			if(App.AppInstance.CurrentUser == null)
			{
				return;
			}

			if(App.AppInstance.CurrentUser.IsCreatorOf(group))
			{
				return;
			}

			XmlElement el = docChanges.DocumentElement;
			if(el.HasAttribute("name"))
			{
				string text = "The group, '" + el.GetAttribute("old-name") + "' was renamed to '"+ el.GetAttribute("name")  + "'.";	
				ActivityParameters param = new Grouper.CustomControls.GroupProfileActivityParameters(group.ID);
				App.AppInstance.PrimaryWindow.ActivityList.Add(param, group.Creator.ID, text, ActivityItem.ImageTypes.Group, null);
			}

			if(el.HasAttribute("description"))
			{
				string text = "Group description changed for the group, '" + group .Name + "'.";	
				ActivityParameters param = new Grouper.CustomControls.GroupProfileActivityParameters(group.ID);
				App.AppInstance.PrimaryWindow.ActivityList.Add(param, group.Creator.ID, text, ActivityItem.ImageTypes.Group, null);
			}
		}

		/// <summary>
		/// Records profile updates only for other users who share at least one group with the
		/// current user. The pronoun falls back to "their" for any gender other than Male or
		/// Female.
		/// </summary>
		private void app_UserProfileChanged(object sender, User user, XmlDocument docChanges)
		{
			if(App.AppInstance.CurrentUser == null)
			{
				return;
			}

			if(App.AppInstance.CurrentUser == user)
			{
				return;
			}

			ICollection ic = App.AppInstance.CurrentUser.GetCommonGroups(user);

			if(ic == null || ic.Count == 0)
			{
				return;
			}

			XmlElement el = docChanges.DocumentElement;


			string szPronoun = "their";

			if(user.Gender == UsersService.Gender.Male)
			{
				szPronoun = "his";
			}

			if(user.Gender == UsersService.Gender.Female)
			{
				szPronoun = "her";
			}

			string text = "User " + user.DisplayName + " updated " + szPronoun + " profile."; ;
			ActivityParameters param = new Grouper.CustomControls.UserProfileActivityParameters(user.ID);
			App.AppInstance.PrimaryWindow.ActivityList.Add(param, user.ID, text, ActivityItem.ImageTypes.User, null);
			
		}

		/// <summary>
		/// Handles folder changes made by other users in groups the current user belongs to. It
		/// maps the "modified-type" attribute to a text and an icon: Added keeps the Folder icon,
		/// Described and Favorite use their own icons, and any other value is ignored. Documents
		/// without that attribute add nothing.
		/// </summary>
		private void app_SharedItemsAdded(object sender, User userFrom, User userTo, Group group, XmlDocument  docChanges)
		{
			try
			{
				if(App.AppInstance.CurrentUser == null)
				{
					return;
				}

				if(App.AppInstance.CurrentUser == userFrom)
				{
					return;
				}
				if(App.AppInstance.CurrentUser.IsMemberOf(group) == false)
				{
					return;
				}
                XmlElement el = docChanges.DocumentElement;
                if (el.HasAttribute("modified-type"))
                {
                  string stype = el.GetAttribute("modified-type");
					

                  Grouper.CustomControls.ActivityItem.ImageTypes type
                    = Grouper.CustomControls.ActivityItem.ImageTypes.Folder;
                  string text = null;
                  if (stype == Membership.FileModifiedType.Added.ToString())
                  {
                    text = "Just shared new files in the group, '" + group.Name + "'";
                  }
                  else if (stype == Membership.FileModifiedType.Described.ToString())
                  {
                    text = "Described new files in the group, '" + group.Name + "'";
                    type = Grouper.CustomControls.ActivityItem.ImageTypes.Described;
                  }
                  else if (stype == Membership.FileModifiedType.Favorite.ToString())
                  {
                    text = "Made new favorites in the group, '" + group.Name + "'";
                    type = Grouper.CustomControls.ActivityItem.ImageTypes.Favorite;
                  }
                  else
                  {
                    return;
                  }
 
					IBrowseMembership membership = GetMembership(userFrom, group.ID);
					if(membership == null)
					{
						return;
					}

					// The membership's ID is passed where the other handlers pass a folder ID, and
					// ItemUID.Invalid is passed in the item position.
					ActivityParameters param = new BrowseFolderActivityParameters(userFrom.ID, group.ID, membership.ID, ItemUID.Invalid);
					
					// This change is only added to the activity list; no popup or status text is
					// produced.
					App.AppInstance.PrimaryWindow.ActivityList.Add(param, userFrom.ID, text, type, null);

					// No popup
				}

			}catch(Exception)
			{
			}
		
		}

		/// <summary>
		/// Adds one activity entry per group chat message from another user in a group the current
		/// user belongs to, with no popup; this handler is attached on login.
		/// </summary>
		private void IMManager_OnGroupChatMessage(Group group, User user)
		{
			if(App.AppInstance.CurrentUser == null)
			{
				return;
			}

			if(App.AppInstance.CurrentUser == user)
			{
				return;
			}
			if(App.AppInstance.CurrentUser.IsMemberOf(group) == false)
			{
				return;
			}
			string text = "Is chatting in the group '" + group.Name + "'.";
			ActivityParameters param = new Grouper.CustomControls.GroupChatActivityParameters(group.ID);
			App.AppInstance.PrimaryWindow.ActivityList.Add(param, user.ID, text, ActivityItem.ImageTypes.Chat, null);

		}
	}
}
