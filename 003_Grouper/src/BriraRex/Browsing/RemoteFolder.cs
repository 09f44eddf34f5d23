using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.WebClientUtils;

namespace BriraRex.Browsing
{
    /// <summary>
    /// A read-only folder in another member's shared tree, whose children are kept in a map keyed
    /// by their local ID and mirrored into the owning membership's flat lookup.
    /// </summary>
    public class RemoteFolder : RemoteFile, IBrowseFolder
    {
		public const string Type = "folder";
		private Hashtable _mapChildren = new Hashtable();
		/// <summary>
		/// MinValue means no listing has been received yet, so the first BeginRefresh always asks
		/// the host.
		/// </summary>
		private DateTime _dateLastKnownModification = DateTime.MinValue;
		
		protected RemoteFolder(RemoteFolder parent) : base(parent)
		{
		}
		
		protected RemoteFolder(RemoteFolder parent, ItemUID id) : base(parent, id)
		{
		}

		public RemoteFolder(RemoteFolder parent, XmlElement elt) : this(parent, elt, true)
		{
		}

		/// <summary>
		/// With fDeep false only this folder's own attributes are read and its child elements are
		/// ignored.
		/// </summary>
		public RemoteFolder(RemoteFolder parent, XmlElement elt, bool fDeep) : base(parent, elt)
		{
			if ( fDeep )
			{
				ArrayList rgFiles = new ArrayList();
				foreach ( XmlElement eltChild in elt.ChildNodes )
				{
					RemoteFile file = RemoteFile.CreateFrom(this, eltChild);
					if ( file != null ) rgFiles.Add(file);
				}
				AddChildren(rgFiles);
			}
		}

		public RemoteFolder(RemoteFolder parent, XmlTextReader xtr) : base(parent, xtr)
		{
		}

		public IBrowseItem GetChild(ItemLID id)
		{
			return (IBrowseItem) _mapChildren[id];
		}

		/// <summary>
		/// Children whose ID is already present are skipped, so a repeated listing adds nothing and
		/// fires no update. The update event is raised outside the lock.
		/// </summary>
		private bool AddChildren(ICollection rgFiles)
		{
			bool fChanged = false;
			lock ( this )
			{
				foreach ( IBrowseItem item in rgFiles )
				{
				    if ( HasChild((ItemLID) item.ID) ) continue;
					_mapChildren[(ItemLID) item.ID] = item;
					LocalMembership.AddItem(item);
					fChanged = true;
				}
			}
			if ( fChanged )
				Manager.FireUpdateFolder(this, true, true);
			return fChanged;
		}
		
		/// <summary>
		/// Items not currently held are ignored. Removal events fire after the lock is released,
		/// the removed-items event before the folder update.
		/// </summary>
		private bool RemoveChildren(ICollection rgFiles)
		{
			ArrayList rgRemoved = new ArrayList();
			bool fChanged = false;
			lock ( this )
			{
				foreach ( IBrowseItem item in rgFiles )
				{
					if ( !HasChild((ItemLID) item.ID) )
						continue;
					
					LocalMembership.RemoveItem(item);
					_mapChildren.Remove((ItemLID) item.ID);
					rgRemoved.Add(item);
					fChanged = true;
				}
			}
			if ( rgRemoved.Count > 0 )
				Manager.FireItemsRemoved(rgRemoved);
			if ( fChanged )
				Manager.FireUpdateFolder(this, false, false);
			return fChanged;
		}
		
		protected void AddChild(IBrowseItem item)
		{
			AddChild(item, true, true);
		}
						
		/// <summary>
		/// fSort and fRefreshThumbnails are not used here. Unlike AddChildren this overwrites an
		/// existing entry and fires no event.
		/// </summary>
		protected void AddChild(IBrowseItem item, bool fSort, bool fRefreshThumbnails)
		{
			lock ( this )
			{
				_mapChildren[(ItemLID) item.ID] = item;
				LocalMembership.AddItem(item);
			}
		}

		private void RemoveChild(IBrowseItem item)
		{
			lock ( this )
			{
				LocalMembership.RemoveItem(item);
				_mapChildren.Remove((ItemLID) item.ID);
			}
		}

		/// <summary>
		/// Detaches the item from this folder, then walks its subtree so every descendant also
		/// leaves the membership lookup. The children are copied first because RemoveBranch changes
		/// the collection being enumerated.
		/// </summary>
		internal void RemoveBranch(IBrowseItem item)
		{
			lock ( this ) lock ( item )
			{
				RemoveChild(item);
				RemoteFolder folder = item as RemoteFolder;
				if ( folder != null )
					foreach ( IBrowseItem child in new ArrayList(folder.Children) )
						folder.RemoveBranch(child);
			}
		}

		/// <summary>
		/// Records server time as the last known modification, so a later BeginRefresh on an area
		/// folder can skip the request while the folder's modification date is no newer.
		/// </summary>
		public void AddChildren(XmlElement eltChildren)
		{
			lock ( this )
			{
				_dateLastKnownModification = App.AppInstance.ConnManager.ServerTime;

				ArrayList rgFiles = new ArrayList();
				foreach ( XmlElement eltChild in eltChildren.ChildNodes )
				{
				    // CreateFrom may return null for an element it does not recognise; such
				    // elements are dropped.
				    RemoteFile file = RemoteFile.CreateFrom(this, eltChild);
					if ( file != null ) rgFiles.Add(file);
				}
				AddChildren(rgFiles);
			}
		}

		public void RemoveChildren(XmlElement eltChildren)
		{
			lock ( this )
			{
				_dateLastKnownModification = App.AppInstance.ConnManager.ServerTime;
				
				ArrayList rgItems = new ArrayList();
				foreach ( XmlElement eltChild in eltChildren.ChildNodes )
				{
				    ItemLID uidChild;
					// Elements without a readable id, or naming a child not held here, are
					// skipped.
					if ( XmlUtils.Read(eltChild, "id", out uidChild) )
					{
						IBrowseItem itemChild = GetChild(uidChild);
						if ( itemChild != null )
							rgItems.Add(itemChild);
					}
				}
				RemoveChildren(rgItems);
			}
		}

		public bool HasChild(ItemLID id)
		{
			return _mapChildren.ContainsKey(id);
		}

		#region IBrowseItem Members

		public override string XmlName { get { return (Type); } }
		
		#endregion

		/// <summary>
		/// Adds the XML describing search results to the database. It is expected 
		/// that at the initial call, the reader is positioned on the document element.
		/// </summary>
		/// <param name="xtr">An XML reader attached to the XML describing search results.</param>
		/// <param name="results">An <code>SearchResults</code> to which search results 
		/// found in this XML fragment will be added. Can be <code>null</code>.</param>
		internal virtual void ParseSearchResults(XmlTextReader xtr, ISearchResults results)
		{
			HostID idHost = this.ID.HostID;
			// Reads sibling elements until the parent's end tag, recursing into folders, so on
			// return the reader sits on the end tag that the caller consumes.
			while ( xtr.MoveToContent() == XmlNodeType.Element )
			{
				// get the item ID
				String strItemID = xtr.GetAttribute("id");
				ItemLUID uidChild = ItemLUID.Parse(strItemID);
				RemoteFile file = (RemoteFile) GetChild((ItemLID) uidChild);
				
				// if it's already present, then update it in place
				if ( file != null )
					file.ReadAttributes(xtr);
				// else if it's a new item, create it and add it to the browse manager model 
				else
				{
					file = RemoteFile.CreateFrom(this, xtr);
					// An element of an unknown type is skipped with its whole subtree, keeping
					// the reader aligned.
					if ( file == null )
					{
						xtr.Skip();
						continue;
					}
					AddChild(file, false, false);
				}

				// IsEmptyElement and the match attribute must be read before ReadStartElement
				// moves the reader off this element.
				bool fEmptyElement = xtr.IsEmptyElement;
				string strMatch = xtr.GetAttribute("match");
				xtr.ReadStartElement();
					
				// Update the database and results.
				if ( file != null )
				{
					RemoteFolder folder = file as RemoteFolder;

					// if it's a folder: add it to the database and add its contents
					if ( folder != null )
					{
						// A folder counts as a hit only when flagged match="1"; it may appear
						// merely as the path to matching descendants.
						if ( results != null && strMatch == "1" ) results.AddResult(file);
						if ( !fEmptyElement ) folder.ParseSearchResults(xtr, results); 
					}
					// else if it's a file, check for a thumbnail attribute
					else
					{
						if ( results != null )
							results.AddResult(file);
						// The thumbnail element is attributed to the folder named by fid on this
						// folder's host, not to the file itself.
						if ( xtr.IsStartElement("tn") )
						{
							String strFolderID = xtr.GetAttribute("fid");
							ItemLID uidFolder = ItemLID.Parse(strFolderID);
							
							xtr.ReadStartElement("tn");
							String strThumbnail = xtr.ReadString();
							// Throws FormatException if the text is not valid Base64; nothing here
							// catches it.
							byte[] rgBytes = System.Convert.FromBase64String(strThumbnail);
							MemoryStream stm = new MemoryStream(rgBytes);
							try
							{
								// The stream is disposed right after decoding, so the decoded
								// image is copied into a bitmap that does not depend on it.
								using ( Image img = Bitmap.FromStream(stm) )
								{
									Bitmap bmp = new Bitmap(img);
									App.AppInstance.SharingManager.AddThumbnail(new ItemID(idHost, uidFolder), bmp);
								}
							}
							finally
							{
								if ( stm != null ) ((IDisposable) stm).Dispose();
							}
							xtr.ReadEndElement();
						}
					}
				}
				
				// go to the next sibling
				if ( !fEmptyElement )
					xtr.ReadEndElement();
			}
		}
		
		/// <summary>
		/// Merges the folder tree rooted at the specified node into the folder tree 
		/// rooted at the current node. If an item is not found under the current 
		/// root node, it is created, or eliminated if it has been deleted.
		/// </summary>
		/// <param name="elt">An <code>XmlElement</code> corresponding to the root node 
		/// of a local folder tree that has been retrieved from another database.</param>
		/// <param name="fNotify">A <code>bool</code> indicating whether or not 
		/// changes to the underlying model should generate event notifications.</param>
		/// <returns>A <code>bool</code> that's <code>true</code> iff a change was made.</returns>
		internal override bool MergeTree(XmlElement elt, bool fNotify, ArrayList rgMatches)
		{
			lock ( this )
			{				
				bool fChanged = base.MergeTree(elt, fNotify, rgMatches);
				bool fChildrenChanged = false;
				
				foreach ( XmlElement eltChild in elt.ChildNodes )
				{
					String strID = eltChild.GetAttribute("id");
					ItemLUID uid = ItemLUID.Parse(strID);
					RemoteFile file = (RemoteFile) GetChild((ItemLID) uid);
					if ( file == null )
					{
						// If the item doesn't exist and is not marked as deleted, 
						// then create it. Otherwise, skip.
						RemoteFile child = RemoteFile.CreateFrom(this, eltChild, false);
						// A null child, for an item marked deleted, is skipped rather than
						// created.
						if ( child != null )
						{
							// Added directly rather than through AddChildren so that no per-child
							// event fires; at most one folder update is raised below when fNotify
							// is set.
							_mapChildren[(ItemLID) child.ID] = child;
							LocalMembership.AddItem(child);

							fChildrenChanged = true;
							file = child;
						}
					}
					
					// If the item exists, then merge against it.
					if ( file != null )
						fChildrenChanged |= file.MergeTree(eltChild, fNotify, rgMatches);
				}
				
				if ( fNotify && (fChildrenChanged || fChanged) )
					Manager.FireUpdateFolder(this, true, true);

				// Only this node's own change is reported; changes among the children raise the
				// event but do not reach the return value.
				return (fChanged);
			}
		}

		public ICollection Children
		{
			get { return (_mapChildren.Values); }
		}

		#region IBrowseFolder Members
		
		public bool IsWriteable
		{
			get { return (false); }
		}
		
		/// <summary>
		/// Refreshes the cached item collection by requesting the item collection from the 
		/// host. Returns <code>true</code> iff the current cache is up-to-date.
		/// </summary>
		/// <returns><code>true</code> iff the current cache is up-to-date.</returns>
		bool IBrowseFolder.BeginRefresh()
		{
			// An area folder whose last known listing is at least as new as its modification date
			// counts as current. An offline owner also returns true, so no request is outstanding.
			if ( false /* ItemProperties has no Area */ && _dateLastKnownModification >= this.DateModified )
				return (true);
			
			User owner = Owner;
			Group group = Group;
			
			if ( !owner.Host.IsOnlineIn(group) )
				return (true);

			XmlDocument doc = new XmlDocument();
			XmlElement eltListDir = doc.CreateElement("list-dir");
			doc.AppendChild(eltListDir);
			
			XmlElement eltList = doc.CreateElement("list");
			eltList.SetAttribute("did", ID.ToLUIDString());
			// Depth 1 asks only for immediate children.
			eltList.SetAttribute("depth", "1");
			eltListDir.AppendChild(eltList);
			
			bool fSent = Manager.ConnectionManager.SendXml(App.AppInstance.CurrentUser, owner, group, doc);
			// True means nothing is pending. It is true when sending failed, so the caller does
			// not wait for a reply.
			return (!fSent);
		}

		public bool OnStopBrowsing()
		{
			Manager.CancelUpdate(this);
			return (true);
		}
		
		#endregion
		
		#region IBrowseItem overrides
		
		public override bool Downloadable
		{
			get { return (false); }
		}

		internal void SetUpdateTime()
		{
			_dateLastKnownModification = this.DateModified;
		}

	    public DateTime DateUpdated
	    {
            get { return (_dateLastKnownModification); }
	    }
		
		#endregion
		
		#region ISearchable Members

		public virtual string DefaultSearchText
		{
			get { return (SharedPath); }
		}
		
		public virtual void StartSearch(ISearchResults results)
		{
			if ( Owner.Host.IsOnlineIn(Group) )
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("search"));
				doc.DocumentElement.AppendChild(results.Query.ToXml(doc));
				doc.DocumentElement.SetAttribute("sid", results.SearchID.ToString());
				doc.DocumentElement.SetAttribute("uid", Owner.ID.ToString());
				doc.DocumentElement.SetAttribute("did", ID.ToString());
				
				App.AppInstance.ConnManager.StartDownload(Owner.Host, new Router(Group), doc, ConnectionManager.DownloadPriority.User);
			}
		}

		public virtual bool Searchable
		{
			get { return (true); }
		}

		#endregion
	}
}
