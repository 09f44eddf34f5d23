/*
 * Presents a group's members as a read-only browse folder. BeginRefresh rebuilds a table from each
 * user in the group to that user's membership, obtained from the BrowseManager, and Children
 * exposes those memberships. StartSearch sends one search request per reachable member. Most
 * folder and item properties return fixed values, so the view cannot be written, downloaded,
 * described or serialized. The constructor attaches to the App's UserProfileChanged event, and
 * only OnStopBrowsing detaches it.
 */
namespace BriraRex.Browsing
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Xml;
	using Grouper.Sharing;
	using BriraRex.Core;
	using Grouper.Network;

	public class GroupMembers : RemotePropertyCollection, IBrowseFolder, IBrowseItem
	{
		public GroupMembers(BrowseManager manager, Group group)
		{
			_manager = manager;
			_group = group;
			
			App.AppInstance.UserProfileChanged += new App.UserProfileChangedHandler(OnUserProfileChanged);
		}

		#region IBrowseFolder Members

		public bool IsWriteable
		{
			get {return false;}
		}
		
		public int FavoriteRank
		{
			get {return 0;}
		}
		
		public string Description
		{
			get {return null;}
		}
		
		public bool CanHaveDescription
		{
			get {return false;}
		}
		
		public bool CanHaveFavorite
		{
			get {return false;}
		}
		
		public ICollection Children
		{
			get {return _mapMembers.Values;}
		}
		
		public virtual bool HasChild(ItemLID id)
		{
			return false;
		}

		public bool BeginRefresh()
		{
			// Clearing first drops members who have left the group, and keying by User gives one
			// entry per member.
			_mapMembers.Clear();
			
			foreach (User user in _group.Users)
			{
				IBrowseItem item = _manager.GetMembership(user, _group);

				_mapMembers[user] = item;
			}
			
			return true;
		}
		
		public bool OnStopBrowsing()
		{
			// Removing a freshly built delegate works because delegates compare by target and
			// method, so it matches the one added in the constructor.
			App.AppInstance.UserProfileChanged -= new App.UserProfileChangedHandler(OnUserProfileChanged);
			
			return true;
		}
		
		public string DefaultSearchText
		{
			get {return _group.Name;}
		}
		
		public void StartSearch(ISearchResults results)
		{
			// The document is built once; only the uid attribute changes for each member.
			XmlDocument docSearch = new XmlDocument();
			docSearch.AppendChild(docSearch.CreateElement("search"));
			docSearch.DocumentElement.AppendChild(results.Query.ToXml(docSearch));
			docSearch.DocumentElement.SetAttribute("sid", results.SearchID.ToString());
			
			// a copy, taken under the lock the network's threads change the members under
			ArrayList users;
			lock (_group.Users)
				users = new ArrayList(_group.Users);
			foreach (User user in users)
			{
				docSearch.DocumentElement.SetAttribute("uid", user.ID.ToString());
				
				// Requests go to the local host and to hosts online in this group; other members
				// are skipped.
				if (user.Host == App.ConnectionMgr.Host || user.Host.IsOnlineIn(_group))
				{
					// Each send gets a clone, because the next iteration overwrites uid on the
					// shared document.
					App.ConnectionMgr.StartDownload(user.Host, new Router(_group), (XmlDocument) docSearch.Clone(), ConnectionManager.DownloadPriority.High);
				}
			}
		}
		
		public bool Searchable
		{
			get {return true;}
		}
		
		public bool IsDescendantOf(IBrowseFolder folder)
		{
			return false;
		}

		#endregion
		
		#region IBrowseItem Members
		
		/// <summary>
		/// The owner is the group's creator, and the creation date below is also the group's.
		/// </summary>
		public User Owner
		{
			get {return _group.Creator;}
		}
		
		public DateTime DateShared
		{
			get { return DateTime.MinValue; }
		}

		public DateTime DateModified
		{
			get { return DateTime.MinValue; }
		}

		public DateTime DateCreated
		{
			get { return _group.DateCreated; }
		}
		
		public ItemUID ID
		{
			get {return ItemUID.Invalid;}
		}
		
		public IBrowseFolder ParentFolder
		{
			get {return null;}
		}
		
		public override string Name
		{
			get {return _group.Name;}
		}
		
		public Group Group
		{
			get {return _group;}
		}
		
		public string SharedPath
		{
			get {return null;}
		}
		
		public virtual IBrowseMembership MyMembership
		{
			get {return null;}
		}
		
		public bool Downloadable
		{
			get {return false;}
		}
		
		public virtual bool Activate(string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone)
		{
			return false;
		}
		
		public XmlElement ToXml(XmlDocument doc, int cLevels)
		{
			return null;
		}

		public virtual XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot)
		{
			return null;
		}

		#endregion
		
		#region Color Notation

		public override string ToString()
		{
			return _group.Name;
		}
		
		public string GURL
		{
			get {return GURLHelper.Create(this);}
		}
		
		public string XmlName
		{
			get {return null;}
		}

		#endregion
		
		#region Event Handling

		private void OnUserProfileChanged(object sender, User user, XmlDocument docChanges)
		{
		}
		
		#endregion

		#region Member Variables & Related Accessors
		
		private BrowseManager _manager;
		private Group _group;
		
		private Hashtable _mapMembers = new Hashtable();
		
		#endregion
	}
}
