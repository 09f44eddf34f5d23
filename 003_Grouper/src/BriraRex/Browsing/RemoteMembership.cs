/*
 * Roots the browse tree of one user's shared items within one group, and keeps a flat index from
 * local item ID to item for the whole tree, so any item can be found without walking it.
 * RemoteMembership supplies the owner, group and manager that report for the tree. It sends search
 * and thumbnail requests to the owner's host only while that host is online in the group.
 * GroupProxy wraps a membership and shows it under the group's name, passing most other members
 * through to the wrapped one.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Grouper.Network;
using BriraRex.Core;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.WebClientUtils;

namespace BriraRex.Browsing
{
	public class RemoteMembership : RemoteFolder, IBrowseMembership
	{
		private BrowseManager _manager;
	    private User _user;
		private Group _group;
		
		private Hashtable _mapItems = new Hashtable();

		/// <summary>
		/// The root has no parent and an invalid local ID; FindItem maps that ID, and any invalid
		/// ID, back to the membership itself.
		/// </summary>
		public RemoteMembership(BrowseManager manager, User user, Group group) : base(null, new ItemUID(user.Host.ID, ItemLUID.Invalid))
		{
			_manager = manager;
			_user = user;
			_group = group;
		}
		
		public void AddItem(IBrowseItem item)
		{
			ItemLUID uid = (ItemLUID) item.ID;
			// Assigning through the indexer overwrites any entry with the same ID, so adding an
			// item twice leaves a single entry.
			_mapItems[uid] = item;
		}

	    public RemoteFolder FindFolder(ItemLUID id)
	    {
	        return (FindItem(id) as RemoteFolder);
	    }

	    public IBrowseItem FindItem(ItemLUID id)
	    {
			// An ID that is not in the index yields null.
			if ( !id.IsValid || id == (ItemLUID) ID ) return (this);
	        return ((IBrowseItem) _mapItems[id]);
	    }

	    public void RemoveItem(IBrowseItem item)
	    {
			ItemLUID uid = (ItemLUID) item.ID;
			// Removing an ID that is not indexed does nothing.
			_mapItems.Remove(uid);
	    }

		#region IBrowseItem overrides
		
		public bool CanHaveDescription
		{
			get { return false; }
		}
		
		public bool CanHaveFavorite
		{
			get { return false; }
		}

		public override XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot)
		{
			// Returns the caller's root unchanged, so the membership adds no element of its own to
			// rooted XML built by items below it.
			return (eltRoot);
		}

		public void GetThumbnailsForItems(ICollection rgItemIDs)
		{
			// When the host is offline nothing is sent and no error is reported.
			if ( !this.IsOnline ) return;

			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("thumbnails-list"));
			doc.DocumentElement.SetAttribute("uid", this.Owner.ID.ToString());

			XmlElement elt;
			// An empty collection still sends a thumbnails-list with no item elements.
			foreach ( ItemLUID id in rgItemIDs )
			{
				elt = doc.CreateElement("item");
				elt.SetAttribute("id", id.ID.ToString());
				doc.DocumentElement.AppendChild(elt);
			}

			// Thumbnail requests go at background priority, below the user priority used for
			// searches.
			Manager.ConnectionManager.StartDownload(
				Owner.Host,
				new Router(Group),
				doc,
				ConnectionManager.DownloadPriority.Background);
		}
		
		public bool IsOnline
		{
			get { return (this.Owner.Host.IsOnlineIn(this.Group)); }
		}
		
		public override string SharedPath
		{
			get { return (null); }
		}
		
		public override string Name
		{
			get { return (_user.Nickname); }
		}

		public override IBrowseMembership MyMembership
		{
			get { return this; }
		}
		
		public override BrowseManager Manager
		{
			get { return (_manager); }
		}
		
		public override User Owner
		{
			get { return (_user); }
		}

		public override Group Group
		{
			get { return (_group); }
		}
		
		public override string ToString()
		{
			return (_group.Name + @"\" + this.Name);
		}
		
		#endregion
		
		#region ISearchable Members

		public override string DefaultSearchText
		{
			get { return (this.Owner.Nickname + " in " + this.Group.Name); }
		}
		
		/// <summary>
		/// Unlike the folder search, no did attribute is set; only the search ID and user ID
		/// identify the request.
		/// </summary>
		public override void StartSearch(ISearchResults results)
		{
			if ( Owner.Host.IsOnlineIn(Group) )
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("search"));
				doc.DocumentElement.AppendChild(results.Query.ToXml(doc));
				doc.DocumentElement.SetAttribute("sid", results.SearchID.ToString());
				doc.DocumentElement.SetAttribute("uid", _user.ID.ToString());
				
				App.AppInstance.ConnManager.StartDownload(_user.Host, new Router(_group), doc, ConnectionManager.DownloadPriority.User);
			}
		}

		public override bool Searchable
		{
			get { return (true); }
		}

		#endregion
	}
	
	/// <summary>
	/// Presents a membership under its group's name: Name, the Name property and ToString use the
	/// group, and the other members pass through to the wrapped membership. The exceptions are that
	/// the proxy has no XML form and no favorite rank.
	/// </summary>
	public class GroupProxy : IBrowseMembership
	{
		private IBrowseMembership _ms;
		public GroupProxy(IBrowseMembership ms)
		{
			_ms = ms;
		}
		
		#region IBrowseFolder Members

		public bool IsWriteable
		{
			get { return (_ms.IsWriteable); }
		}

		public bool Activate(string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone)
		{
			return _ms.Activate(strLocalRoot, strRelativePath, fActivateIfLocal, fOpenWhenDone);
		}

		public int FavoriteRank
		{
			get { return (0); }
		}

		public string Description
		{
			get { return (null); }
		}

		public bool CanHaveDescription
		{
			get { return (false); }
		}

		public bool CanHaveFavorite
		{
			get { return (false); }
		}

		public ICollection Children
		{
			get { return (_ms.Children); }
		}

		public bool HasChild(ItemLID id)
		{
			return (_ms.HasChild(id));
		}

		public bool BeginRefresh()
		{
			return (_ms.BeginRefresh());
		}

		public bool OnStopBrowsing()
		{
			return (_ms.OnStopBrowsing());
		}

		#endregion

		#region ISearchable Members

		public string DefaultSearchText
		{
			get { return (_ms.DefaultSearchText); }
		}

		public void StartSearch(ISearchResults results)
		{
			_ms.StartSearch(results);
		}

		public bool Searchable
		{
			get { return true; }
		}

		#endregion
		
		#region IBrowseItem Members

		public ItemUID ID
		{
			get { return (_ms.ID); }
		}

		public string Name
		{
			get { return (_ms.Group.Name); }
		}

		public User Owner
		{
			get { return (_ms.Owner); }
		}

		public Group Group
		{
			get { return (_ms.Group); }
		}

		public string SharedPath
		{
			get { return (_ms.SharedPath); }
		}

		public IBrowseFolder ParentFolder
		{
			get { return (_ms.ParentFolder); }
		}

		public object GetProperty(ItemProperties prop)
		{
			if ( prop == ItemProperties.Name )
				return (this.Name);
			return (_ms.GetProperty(prop));
		}

		/// <summary>
		/// The prop argument is ignored: proxies always sort by name, case-insensitively, so
		/// "alpha" comes before "Beta".
		/// </summary>
		public int CompareProperty(IBrowseItem other, ItemProperties prop)
		{
			return (string.Compare(this.Name, other.Name, true));
		}

		public string FormatProperty(ItemProperties prop)
		{
			if ( prop == ItemProperties.Name )
				return (this.Name);
			return (_ms.FormatProperty(prop));
		}

		public bool HasProperty(ItemProperties prop)
		{
			return (_ms.HasProperty(prop));
		}

		public bool IsDescendantOf(IBrowseFolder folder)
		{
			return (_ms.IsDescendantOf(folder));
		}

		public DateTime DateShared
		{
			get { return (_ms.DateShared); }
		}

		public DateTime DateModified
		{
			get { return (_ms.DateModified); }
		}

		public DateTime DateCreated
		{
			get { return (_ms.DateCreated); }
		}

		public virtual IBrowseMembership MyMembership
		{
			get { return (_ms); }
		}

		#endregion
		
		public bool Downloadable
		{
			get { return (false); }
		}

		/// <summary>
		/// No XML form: ToXml, GetRootedXml and XmlName all return null.
		/// </summary>
		public XmlElement ToXml(XmlDocument doc, int cLevels)
		{
			return (null);
		}

		public virtual XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot)
		{
			return (null);
		}

		public string XmlName
		{
			get { return (null); }
		}

		public string GURL
		{
			// Passes the proxy itself, not the wrapped membership, to GURLHelper.
			get { return (GURLHelper.Create(this)); }
		}

		public IBrowseItem FindItem(ItemLUID id)
		{
			return (_ms.FindItem(id));
		}

		public override string ToString()
		{
			return (_ms.Group.Name + @"\" + _ms.Name);
		}
	}
}
