/*
 * Presents a user's group memberships as a read-only browse folder whose children are proxies, one
 * per group. BeginRefresh rebuilds those proxies from the user's current groups, and Children
 * returns the result, which stays empty until the first refresh. StartSearch builds one search
 * request and sends it for each group the user's host can reach. Most other folder members return
 * fixed empty values such as null, false, 0 or a default DateTime.
 */
using System;
using System.Collections;
using System.Xml;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Sharing;


namespace BriraRex.Browsing
	{
	/// <summary>
	/// Contains the set of groups which a user is a member of.
	/// </summary>
	public class MemberGroups : IBrowseFolder
		{
		private BrowseManager _manager;
		private User _user;
		private Hashtable _mapGroups = new Hashtable();

		public MemberGroups(BrowseManager manager, User user)
			{
			_manager = manager;
			_user = user;
			}

		public bool IsWriteable { get { return false; } }
		public int FavoriteRank { get { return 0; } }
		public string Description { get { return null; } }
		public bool CanHaveDescription { get { return false; } }
		public bool CanHaveFavorite { get { return false; } }

		/// <summary>
		/// Returns the live value collection of the map, so a later BeginRefresh changes what
		/// callers enumerate.
		/// </summary>
		public ICollection Children { get { return _mapGroups.Values; } }
		public bool HasChild(ItemLID id) { return false; }
		public bool BeginRefresh()
			{
			// The refresh is synchronous and always reports success; clearing first drops proxies
			// for groups the user has left.
			_mapGroups.Clear();
			foreach( Group group in _user.Groups )
				{
				// Keying by Group means a duplicate group in the user's list yields a single
				// proxy.
				IBrowseItem item = new GroupProxy( _manager.GetMembership( _user, group ) );
				_mapGroups[group] = item;
				}
			return true;
			}
		public bool OnStopBrowsing() { return true; }

		public string DefaultSearchText { get { return _user.Nickname; } }
		public void StartSearch(ISearchResults results)
			{
			// One document carries the query, the search id under "sid" and the user id under
			// "uid", and the same instance is passed to every download.
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.AppendChild( xmldoc.CreateElement( "search" ) );
			xmldoc.DocumentElement.AppendChild( results.Query.ToXml(xmldoc) );
			xmldoc.DocumentElement.SetAttribute( "sid", results.SearchID.ToString() );
			xmldoc.DocumentElement.SetAttribute( "uid", _user.ID.ToString() );
			foreach( Group group in _user.Groups )
				{
				// A group is searched only when the user's host is the local connection host or is
				// online in that group.
				if( _user.Host == App.ConnectionMgr.Host || _user.Host.IsOnlineIn(group) )
					App.ConnectionMgr.StartDownload(_user.Host, new Router(group), xmldoc, ConnectionManager.DownloadPriority.FOREGROUND );
				}
			}
		public bool Searchable { get { return true; } }
		public ItemUID ID { get { return ItemUID.Invalid; } }
		public User Owner { get { return _user; } }
		/// <summary>
		/// For a nickname such as Ann this yields "Ann's groups".
		/// </summary>
		public string Name { get { return _user.Nickname + "'s groups"; } }
		public override string ToString() { return Name; }
		public object GetProperty(ItemProperties prop) { return null; }
		public string FormatProperty(ItemProperties prop) { return null; }
		public int CompareProperty( IBrowseItem other, ItemProperties prop ) { return 0; }
		public bool HasProperty( ItemProperties prop ) { return false; }
		public string SharedPath { get { return null; } }
		public bool IsDescendantOf( IBrowseFolder folder ) { return false; }
		public DateTime DateShared { get { return new DateTime(); } }
		public DateTime DateModified { get { return new DateTime(); } }
		public DateTime DateCreated { get { return new DateTime(); } }
		public IBrowseFolder ParentFolder { get { return null; } }
		public virtual IBrowseMembership MyMembership { get { return null; } }
		public bool Downloadable { get { return false; } }
		public virtual bool Activate( string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone ) { return false; }
		public Group Group { get { return null; } }
		public XmlElement ToXml(XmlDocument doc, int cLevels) { return null; }
		public virtual XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot) { return null; }
		public string XmlName { get { return null; } }
		public string GURL { get { return GURLHelper.Create( this ); } }
		}
	}
