/*
 * Sits between the sharing layer and the browsing views. It hands out cached membership,
 * group-member and member-group objects, and it turns XML messages from other members into merges,
 * removals and modification times on remote folders. It also re-raises sharing events as its own,
 * so browsing code subscribes in one place. Search results are created and registered here, and
 * each member's response stream is parsed back into them. Memberships are looked up locally first
 * through the SharingManager; otherwise a RemoteMembership is created once per user and group pair
 * and kept for later lookups and messages.
 */
namespace BriraRex.Browsing
{
	using System;
	using System.Collections;
	using System.Xml;
	using System.IO;
	using System.Drawing;
	using BriraRex.Core;
	using Grouper.Sharing;
	using Grouper.Network;
	using Grouper.Network.UsersService;

	public class BrowseManager
	{
		/// <summary>
		/// The ItemFinder is created before any handler is attached, so an item-list message can
		/// never reach a null finder. Nothing in this class detaches these handlers, so the App's
		/// events keep the manager reachable.
		/// </summary>
		public BrowseManager()
		{
			_finder = new ItemFinder(this);

			App.AppInstance.XmlMessageEvent += new XmlMessageEventHandler(OnXmlMessage);
			App.AppInstance.SharingManager.UpdateFolderEvent += new SharingManager.OnUpdateFolderHandler(ForwardUpdateFolder);
			App.AppInstance.SharingManager.ItemsRemovedEvent += new SharingManager.OnItemsRemovedHandler(ForwardItemsRemoved);
			App.AppInstance.SharingManager.ThumbnailAddedEvent += new SharingManager.OnThumbnailAddedHandler(ForwardThumbnailAdded);
			App.AppInstance.FolderModifiedEvent += new FolderModifiedEventHandler(OnFolderModified);
		}
		
		#region Public Methods

		/// <summary>
		/// Returns the SharingManager's local membership when there is one, else the cached or
		/// newly created remote one. The result is null only when there is no local membership and
		/// the user or group is null.
		/// </summary>
		public IBrowseMembership GetMembership(User user, Group group)
		{
			// Is it local?
			IBrowseMembership membership = SharingManager.GetMembership(user, group);
			
			if (membership != null)
			{
				return membership;
			}
			
			// Is it remote?
			membership = GetRemoteMembership(user, group);
			
			if (membership != null)
			{
				return membership;
			}

			return membership;
		}
		
		/// <summary>
		/// Both ids are resolved through the ConnectionManager first; an unknown user or group
		/// gives null instead of a membership.
		/// </summary>
		public IBrowseMembership GetMembership(UserID idUser, GroupID idGroup)
		{
			User user = ConnectionManager.GetUser(idUser);
			
			if (user == null)
			{
				return null;
			}
			
			Group group = ConnectionManager.GetGroup(idGroup);
			
			if (group == null)
			{
				return null;
			}
			
			return GetMembership(user, group);
		}
		
		/// <summary>
		/// Creates the RemoteMembership on first request and stores it. Every later call for the
		/// same user and group therefore returns the same object, and state merged into it by
		/// messages persists.
		/// </summary>
		public RemoteMembership GetRemoteMembership(User user, Group group)
		{
			if (user == null || group == null)
			{
				return null;
			}
			
			// The key is a struct holding both objects, so a lookup matches on the user and group
			// pair together.
			DictionaryEntry key = new DictionaryEntry(user, group);
			RemoteMembership membership = (RemoteMembership)_mapMemberships[key];
			
			if (membership == null)
			{
				membership = new RemoteMembership(this, user, group);
				_mapMemberships[key] = membership;
			}
			
			return membership;
		}
		
		/// <summary>
		/// Same lazy cache as GetRemoteMembership, keyed by the group alone. Each GroupMembers
		/// subscribes to an App event in its constructor, so caching keeps that to one instance per
		/// group.
		/// </summary>
		public GroupMembers GetGroupMembers(Group group)
		{
			if (group == null)
			{
				return null;
			}

			GroupMembers members = (GroupMembers)_mapGroupMembers[group];
			
			if (members == null)
			{
				members = new GroupMembers(this, group);
				_mapGroupMembers[group] = members;
			}
			
			return members;
		}
		
		/// <summary>
		/// Keyed by user, giving one MemberGroups per user for as long as the manager holds it.
		/// </summary>
		public MemberGroups GetMemberGroups(User user)
		{
			if (user == null)
			{
				return null;
			}

			MemberGroups groups = (MemberGroups)_mapMemberGroups[user];
			
			if (groups == null)
			{
				groups = new MemberGroups(this, user);
				_mapMemberGroups[user] = groups;
			}
			
			return groups;
		}
		
		public void CancelUpdate(RemoteFolder folder)
		{
		}
		
		public delegate void OnUpdateFolderHandler(IBrowseFolder folder, bool fSort);
		
		public event OnUpdateFolderHandler UpdateFolderEvent;
		
		/// <summary>
		/// Raises UpdateFolderEvent first, then optionally asks for missing thumbnails. Only a
		/// plain RemoteFolder qualifies; search results, glogs and glog entries never trigger a
		/// download.
		/// </summary>
		public void FireUpdateFolder(IBrowseFolder folder, bool fSort, bool fGetThumbnails)
		{
			if (UpdateFolderEvent != null)
			{
				UpdateFolderEvent(folder, fSort);
			}
			
			if (fGetThumbnails)
			{
				RemoteFolder rfolder = folder as RemoteFolder;
				
				if (rfolder != null && !(folder is SearchResults) && !(folder is RemoteGlog) && !(folder is RemoteGlogEntry))
				{
					// Starts at the largest DateTime, so the loop keeps the earliest DateShared
					// among children that are not glogs and still lack a thumbnail. Example:
					// children shared at t1 < t2 where only the t2 child lacks one gives t2. If
					// every child has one, the value stays at the maximum and nothing is
					// requested.
					DateTime date = DateTime.MaxValue;
					
					// The loop casts each child to RemoteFile, so every child of a qualifying
					// folder must be one.
					foreach (RemoteFile file in folder.Children)
					{
						if (file.DateShared < date && !(file is RemoteGlog) && !App.AppInstance.SharingManager.HasThumbnail(file.ID))
						{
							date = file.DateShared;
						}
					}
					
					if (date != DateTime.MaxValue)
					{
						// The request names the folder's owner, group and id and passes the
						// earliest date found.
						App.AppInstance.SharingManager.DownloadThumbnails(folder.Owner, folder.Group, folder.ID, date);
					}
				}
			}
		}
		
		public delegate void RefreshCompleteHandler(IBrowseFolder folder);
		
		public event RefreshCompleteHandler RefreshCompleteEvent;
		
		/// <summary>
		/// Like the other Fire methods below, raises the event only when a handler is attached, on
		/// the caller's thread.
		/// </summary>
		internal void FireRefreshComplete(IBrowseFolder folder)
		{
			if (RefreshCompleteEvent != null)
			{
				RefreshCompleteEvent(folder);
			}
		}
		
		public event RefreshCompleteHandler RefreshStartingEvent;
		
		internal void FireRefreshStarting(IBrowseFolder folder)
		{
			if (RefreshStartingEvent != null)
			{
				RefreshStartingEvent(folder);
			}
		}
		
		public delegate void OnFolderModifiedHandler(RemoteFolder folder);
		
		public event OnFolderModifiedHandler FolderModifiedEvent;
		
		internal void FireFolderModified(RemoteFolder folder)
		{
			if (FolderModifiedEvent != null)
			{
				FolderModifiedEvent(folder);
			}
		}
		
		public delegate void OnItemsRemovedHandler(System.Collections.ICollection rgItemsRemoved);
		
		public event OnItemsRemovedHandler ItemsRemovedEvent;
		
		internal void FireItemsRemoved(System.Collections.ICollection rgItemsRemoved)
		{
			if (ItemsRemovedEvent != null)
			{
				ItemsRemovedEvent(rgItemsRemoved);
			}
		}
		
		public delegate void OnThumbnailAddedHandler(ItemID id, Image image);
		
		public event OnThumbnailAddedHandler ThumbnailAddedEvent;
		
		internal void FireThumbnailAdded(ItemID id, Image image)
		{
			if (ThumbnailAddedEvent != null)
			{
				ThumbnailAddedEvent(id, image);
			}
		}
		
		public delegate void OnRemoteGlogEntry(GlogEntry glogEntry);
		
		public event OnRemoteGlogEntry RemoteGlogEntryEvent;
		
		internal void FireRemoteGlogEntry(GlogEntry glogEntry)
		{
			if (RemoteGlogEntryEvent != null)
			{
				RemoteGlogEntryEvent(glogEntry);
			}
		}
		
		#endregion
		
		#region Public Properties

		/// <summary>
		/// Read through the App's SharingManager on each access rather than stored in a field.
		/// </summary>
		internal ConnectionManager ConnectionManager
		{
			get {return App.AppInstance.SharingManager.ConnectionManager;}
		}
		
		private SharingManager SharingManager
		{
			get {return App.AppInstance.SharingManager;}
		}
		
		#endregion

		#region Event Handling

		/// <summary>
		/// Handles XML messages from another member. Messages without a sender or group are
		/// dropped, and any root element other than the three names below is ignored.
		/// </summary>
		private void OnXmlMessage(object sender, User userFrom, User userTo, Group group, XmlDocument doc)
		{
			if (userFrom == null || group == null)
			{
				return;
			}
			
			// For a non-null user and group this returns the cached membership or creates one, so
			// the first message from a member is enough to start tracking it.
			RemoteMembership membership = GetRemoteMembership(userFrom, group);
			
			XmlElement eltRoot = doc.DocumentElement;
			
			switch (eltRoot.Name)
			{
				case "items-added":
				{
					if (membership == null)
					{
						break;
					}
					
					ItemLUID id = ItemLUID.Invalid;
						
					// Each child element names one folder by id. Children whose id cannot be read,
					// or is unknown in this membership, are skipped. The rest get the child's tree
					// merged, a fresh update time and a RefreshComplete notice.
					foreach (XmlElement eltChild in eltRoot.ChildNodes)
					{
						if (XmlUtils.Read(eltChild, "id", out id))
						{
							RemoteFolder folder = membership.FindFolder(id);
							
							if (folder != null)
							{
								folder.MergeTree(eltChild, true, null);
								folder.SetUpdateTime();
								FireRefreshComplete(folder);
							}
						}
					}
					
					break;
				}
				
				case "items-removed":
				{
					ItemLUID id = ItemLUID.Invalid;
					
					// Here the id sits on the root itself, and the root element is handed to that
					// folder to remove the children it lists.
					if (membership != null && XmlUtils.Read(eltRoot, "id", out id))
					{
						RemoteFolder folder = membership.FindFolder(id);
						
						if (folder != null)
						{
							folder.RemoveChildren(eltRoot);
						}
					}
					
					break;
				}
					
				case "item-list":
				{
					Guid lid = Guid.Empty;
						
					if (membership != null && XmlUtils.Read(eltRoot, "lid", out lid))
					{
						// The merge runs before the finder is told about this list id, so the
						// items are already in the membership when it hears of them.
						membership.MergeTree(eltRoot, true, null);
						_finder.OnItemList(lid);
					}
					
					break;
				}
			}
		}

		/// <summary>
		/// Parses one member's reply to a search; replies for unknown search ids are dropped. The
		/// expected shape is a search element whose did attribute names the searched folder,
		/// wrapping one element whose children are the matches.
		/// </summary>
		public void HandleSearchResponse(Host hostSource, Group group, User user, Guid idSearch, XmlTextReader xtr)
		{			
			ISearchResults results = SharingManager.SearchManager.GetSearchResults(idSearch);
			
			if (results == null)
			{
				return;
			}
			
			try
			{
				// AddStream here and RemoveStream in the finally stay paired, even when parsing
				// throws.
				results.AddStream(user, group);
				
				if (xtr.IsStartElement("search"))
				{
					IBrowseMembership membership = GetMembership(user, group);
					
					if (membership != null)
					{
						string strDID = xtr.GetAttribute("did");
						ItemLUID did = ItemLUID.Parse(strDID);
						// A did that does not resolve to a folder in this membership leaves the
						// reply unread, apart from the stream being opened and closed.
						IBrowseFolder folder = membership.FindItem(did) as IBrowseFolder;
						
						if (folder != null)
						{
							xtr.ReadStartElement("search");
							
							if (xtr.IsStartElement())
							{
								xtr.ReadStartElement();
								
								// A RemoteFolder parses its own results; a local ContainerItem is
								// walked by ParseSearchResults below.
								if (folder is RemoteFolder)
								{
									((RemoteFolder)folder).ParseSearchResults(xtr, results);
								}
								else if (folder is ContainerItem)
								{
									ParseSearchResults((ContainerItem)folder, xtr, results);
								}
								
								xtr.ReadEndElement();
							}
						}
					}
				}
			}
			
			finally
			{
				results.RemoveStream(user, group);
			}
		}
		
		/// <summary>
		/// Walks sibling elements recursively until the reader reaches something other than a start
		/// element, such as the parent's end tag. Each element's id is looked up among the folder's
		/// children, and an unknown id skips the element with its whole subtree.
		/// </summary>
		internal void ParseSearchResults(ContainerItem folder, XmlTextReader xtr, ISearchResults results)
		{
			HostID idHost = folder.ID.HostID;

			while (xtr.MoveToContent() == XmlNodeType.Element)
			{
				string strSUID = xtr.GetAttribute("id");
				ItemLUID suid = ItemLUID.Parse(strSUID);
				SharedItem item = folder.GetChild((ItemLID)suid);
				
				if (item == null)
				{
					xtr.Skip();
				}
				else
				{
					// Both are read before ReadStartElement, which moves the reader past the
					// element and its attributes. An empty element has no end tag, so fEmpty also
					// decides whether ReadEndElement runs below.
					bool fEmpty = xtr.IsEmptyElement;
					string strMatch = xtr.GetAttribute("match");
					
					xtr.ReadStartElement();
					
					if (item is ContainerItem)
					{
						ContainerItem subfolder = (ContainerItem)item;
						
						// A container is added only when the responder marked it with match "1".
						// Its contents are still walked, because matches may lie deeper.
						if (strMatch == "1")
						{
							results.AddResult(subfolder);
						}
						
						if (!fEmpty)
						{
							ParseSearchResults(subfolder, xtr, results);
						}
					}
					else if (item is SharedFile)
					{
						// Files are always added. A file element may carry a tn child whose text
						// is a base64 image and whose fid names the thumbnail's item on the
						// folder's host.
						results.AddResult((SharedFile)item);
						
						if (xtr.IsStartElement("tn"))
						{
							string strFID = xtr.GetAttribute("fid");
							ItemLID fid = ItemLID.Parse(strFID);
							
							xtr.ReadStartElement("tn");
							string strImageBytes = xtr.ReadString();
							byte[] rgImageBytes = Convert.FromBase64String(strImageBytes);
							
							MemoryStream stream = new MemoryStream(rgImageBytes);
							
							try
							{
								Bitmap bmp;
								// The image is copied into a new Bitmap before the source is
								// disposed, since an Image read from a stream needs that stream
								// open for its lifetime. The copy does not, so the stream can be
								// closed in the finally.
								using (Image imgSource = Image.FromStream(stream))
								{
									bmp = new Bitmap(imgSource);
								}
								SharingManager.AddThumbnail(new ItemID(idHost, fid), bmp);
							}
							finally
							{
								if (stream != null)
								{
									((IDisposable)stream).Dispose();
								}
							}
							
							xtr.ReadEndElement();
						}
					}
					
					if (!fEmpty)
					{
						xtr.ReadEndElement();
					}
				}
			}
		}
		
		/// <summary>
		/// Picks the results class from searchType. Listen and RandomListen share
		/// ListenSearchResults, with the random flag set only for RandomListen; Download also gets
		/// the target folder; Browse or any other value falls back to SearchResults. Registering
		/// with the SearchManager lets HandleSearchResponse find the results later by search id.
		/// </summary>
		public ISearchResults CreateSearchResults(ISearchQuery query, string strName, User userIgnore, Group groupIgnore, SearchResultTypes searchType, IBrowseFolder folder)
		{
			ISearchResults results;
			
			switch (searchType)
			{
				case SearchResultTypes.RandomListen:
				case SearchResultTypes.Listen:
					results = new ListenSearchResults(query, userIgnore, groupIgnore, searchType == SearchResultTypes.RandomListen);
					break;
				case SearchResultTypes.Download:
					results = new DownloadSearchResults(query, strName, folder);
					break;
				case SearchResultTypes.Browse:
				default:
					results = new SearchResults(query, strName, userIgnore, groupIgnore);
					break;
			}
						
			SharingManager.SearchManager.AddSearchResults(results);
			
			return results;
		}
		
		#endregion
		
		#region Event Forwarding

		/// <summary>
		/// Thumbnails are always requested for folder updates coming from the SharingManager.
		/// </summary>
		private void ForwardUpdateFolder(IBrowseFolder folder, bool fSort)
		{
			FireUpdateFolder(folder, fSort, true);
		}
		
		private void ForwardItemsRemoved(System.Collections.ICollection rgItemsRemoved)
		{
			FireItemsRemoved(rgItemsRemoved);
		}
		
		private void ForwardThumbnailAdded(ItemID id, Image image)
		{
			FireThumbnailAdded(id, image);
		}
		
		/// <summary>
		/// Applies modification times sent by another member. The root must carry a date; each
		/// child names a folder by id and may carry its own date, which wins over the root's.
		/// Example: with root date D, child A dated E and child B undated, A is set to E and B to
		/// D, and FolderModified fires for both.
		/// </summary>
		private void OnFolderModified(object sender, User userFrom, User userTo, Group group, XmlDocument doc)
		{
			RemoteMembership membership = GetRemoteMembership(userFrom, group);
			XmlElement eltRoot = doc.DocumentElement;
			
			if (membership == null)
			{
				return;
			}
			
			DateTime dateRoot = DateTime.MinValue;

			if (!XmlUtils.Read(eltRoot, "date", out dateRoot))
			{
				return;
			}
			
			foreach (XmlElement fixup in eltRoot.ChildNodes)
			{
				ItemLUID id = ItemLUID.Invalid;

				if (XmlUtils.Read(fixup, "id", out id))
				{
					RemoteFolder folder = membership.FindFolder(id);

					if (folder != null)
					{
						DateTime date = DateTime.MinValue;
					
						if (XmlUtils.Read(fixup, "date", out date))
						{
							folder.SetModified(date);
						}
						else
						{
							folder.SetModified(dateRoot);
						}
						
						FireFolderModified(folder);
					}
				}
			}
		}
		
		#endregion
		
		#region Member Variables & Related Accessors

		public ItemFinder ItemFinder
		{
			get {return _finder;}
		}
		
		private ItemFinder _finder = null;

		/// <summary>
		/// Caches of RemoteMembership by user and group pair, GroupMembers by group, and
		/// MemberGroups by user; nothing in this class removes entries.
		/// </summary>
		private Hashtable _mapMemberships = new Hashtable();
		private Hashtable _mapGroupMembers = new Hashtable();
		private Hashtable _mapMemberGroups = new Hashtable();
		
		#endregion
		
		#region Helper Classes
		
		/// <summary>
		/// Lets callers add tags by user and group or by their ids. Each overload resolves the
		/// membership through the manager and hands it to the base Add.
		/// </summary>
		public class UserGroupFactorizer : MembershipFactorizer
		{
			private BrowseManager _manager;
			
			public UserGroupFactorizer(BrowseManager manager)
			{
				_manager = manager;
			}

			public void Add(User user, Group group, object tag)
			{
				IBrowseMembership membership = _manager.GetMembership(user, group);
				Add(membership, tag);
			}
			
			public void Add(User user, Group group, System.Collections.ICollection rgTags)
			{
				foreach (object tag in rgTags)
				{
					Add(user, group, tag);
				}
			}

			/// <summary>
			/// An unknown user or group id makes GetMembership return null, and that null is passed
			/// on to the base Add.
			/// </summary>
			public void Add(UserID idUser, GroupID idGroup, object tag)
			{
				IBrowseMembership membership = _manager.GetMembership(idUser, idGroup);
				Add(membership, tag);
			}
		}

		#endregion
	}
}
