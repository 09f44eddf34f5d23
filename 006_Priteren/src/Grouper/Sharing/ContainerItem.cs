/*
 * Keeps a container's children in a Hashtable keyed by ItemLID, held only through a weak reference
 * and rebuilt from tblItems when it is empty or has been collected. ChildMap rebuilds it in two
 * passes: it first reads the distinct child types, then asks each type's SQLAdapter to read and
 * create that type's children. RemoveChildren drops items from that cache, deletes their rows in
 * batches, raises update notifications and sends an "items-removed" message to the group.
 * Searching runs on a thread-pool thread: BeginSearch queues SearchThreadProc, which wraps the
 * recursive Search output in a "search" element and closes the stream when done.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
using Grouper.Network;

namespace Grouper.Sharing
{
public abstract class ContainerItem : SharedItem, IBrowseFolder, IBrowseItem {

	#region Construction

	/// <summary>
	/// Nothing else holds the map strongly, so the garbage collector may reclaim it, and a null
	/// Target makes ChildMap reload the children from the database.
	/// </summary>
	protected WeakReference _wrChildren = new WeakReference(null);

	public ContainerItem(ContainerItem parent, Hashtable mapResultSet) :
		base(parent, mapResultSet) {
	}

	protected ContainerItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader) :
		base(parent, mapResultSet, reader) {
	}

	protected ContainerItem(ContainerItem parent, Hashtable mapResultSet, string strName):
		base(parent, mapResultSet, strName) {
	}

	/// <summary>
	/// Starts this item with an empty map, so ChildMap does not query the database until a
	/// collection clears it. The other constructors leave Target null, so children load lazily.
	/// </summary>
	protected ContainerItem(ContainerItem parent, Hashtable mapResultSet, string strName, ItemUID id):
		base(parent, mapResultSet, strName, id) {
		_wrChildren.Target = new Hashtable();
	}

	#endregion Construction

	#region Statics

	/// <summary>
	/// A pool of "get child types" commands built in the static constructor. ChildMap borrows one
	/// with GetCommand and must hand it back with ReleaseCommand.
	/// </summary>
	private static CommandCollection __ccGetChildTypes = null;

	private static OleDbCommand CreateGetChildTypesCommand() {
		OleDbCommand c = new OleDbCommand();
		c.CommandText = "SELECT DISTINCT nType FROM tblItems WHERE idParent = ?";
		// The single parameter is the parent's ID, set in ChildMap before each run.
		c.Parameters.Add(null, OleDbType.Integer);
		return c;
	}

	static ContainerItem() {
		__ccGetChildTypes  = new
			CommandCollection(new CommandCollection.CreateCommandCallback(CreateGetChildTypesCommand));
	}

	#endregion Statics

	#region Public Members

	/// <summary>
	/// cLevels limits the depth. With 2, this writes its children at 1, and child containers write
	/// their own children at 0 and stop there. A child that returns null is skipped.
	/// </summary>
	public override XmlElement ToXml(XmlDocument doc, int cLevels) {
		XmlElement e = base.ToXml(doc, cLevels);
		if (cLevels > 0) {
			foreach (SharedItem item in Children) {
				XmlElement child = item.ToXml(doc, cLevels - 1);
				if (child != null)
					e.AppendChild( child );
			}
		}
		return e;
	}

	public virtual void AddChild(SharedItem item) {
		lock (this) {
			// If the map is not loaded, the item is not added anywhere; the next ChildMap load
			// reads it from the database. Nothing is written to the database here.
			Hashtable ht = (Hashtable)_wrChildren.Target;
			if (ht != null)
				ht[(ItemLID)item.ID] = item;
		}
	}

	public virtual SharedItem GetChild(ItemLID idChild) {
		return (SharedItem)ChildMap[idChild];
	}

	protected SharedItem GetChildByName(string strName) {
		// Matching ignores case, forces the children to load and returns the first hit in
		// Hashtable order, which is unspecified when names repeat.
		strName = strName.ToLower();
		foreach (SharedItem s in Children) {
			if (s.Name.ToLower() == strName)
				return s;
		}
		return null;
	}

	public override bool HasChild(ItemLID id) {
		return ChildMap.ContainsKey(id);
	}
	
	/// <summary>
	/// Unlike RemoveChildren, this only updates the cache and deletes the row; it raises no
	/// notifications and sends no message.
	/// </summary>
	protected virtual void RemoveChild(SharedItem item) {
		lock (this) {
			Hashtable ht = (Hashtable)_wrChildren.Target;
			if (ht != null)
				ht.Remove((ItemLID)item.ID);
		}
		DBCon.ExecuteNonQuery("DELETE FROM tblItems WHERE ID=?", item.ID.ID);
	}
	
	public virtual void RemoveChildren(ICollection rgItems) {
		if (rgItems.Count == 0)
			return;

		XmlDocument xmlDoc = new XmlDocument();
		XmlElement xeRemove = xmlDoc.CreateElement("items-removed");
		xmlDoc.AppendChild(xeRemove);
		// The container's id tells receivers which folder the listed items came from.
		xeRemove.SetAttribute("id", LUIDString);

		ArrayList removedItems = new ArrayList();
		lock (this) {
			StringBuilder sb = null;
			Hashtable htChildren = (Hashtable)_wrChildren.Target;
			foreach(SharedItem item in rgItems) {
				string strItemID = ((int)item.ID.ID).ToString();

				XmlElement xeItem = (XmlElement)xeRemove.AppendChild(xmlDoc.CreateElement("item"));
				xeItem.SetAttribute("id", strItemID);
				
				removedItems.Add(item);
				if (htChildren != null)
					htChildren.Remove((ItemLID)item.ID);
				if (sb == null)
					sb = new StringBuilder(strItemID);
				else {
					sb.Append(',');
					sb.Append(strItemID);
					// IDs are grouped so one DELETE removes many rows. Once the list passes 1000
					// characters it is sent and a fresh batch begins; with six-digit IDs each
					// entry adds 7 characters, so a batch holds about 143 IDs.
					if (sb.Length > 1000) {
						DBCon.ExecuteScalar("DELETE FROM tblItems WHERE ID IN (" + sb.ToString() + ")");
						sb = null;
					}
				}
			}
			// Deletes the leftover IDs that did not fill a batch.
			if (sb != null)
				DBCon.ExecuteScalar("DELETE FROM tblItems WHERE ID IN (" + sb.ToString() + ")");
		}
		// These steps run after the lock is released. The message goes to the group only when this
		// item belongs to one.
		SetProperty(ItemProperties.DateModified, SharingManager.ServerTime);
		LocalMembership.OnItemsRemoved(removedItems);
		SharingManager.FireUpdateFolder(this, true);
		if (Group != null) {
			ConnectionManager.SendXml(Owner, null, Group, xmlDoc);
		}
	}

	public bool BeginRefresh() {
		return true;
	}

	public bool OnStartBrowsing() {
		return true;
	}

	public bool OnStopBrowsing() {
		return true;
	}


	public virtual bool IsWriteable {
		get {
			return false;
		}
	}

	public virtual ICollection Children {
		get {
			return ChildMap.Values;
		}
	}

	protected virtual void OnLoadChildren(System.Collections.Hashtable mapChildren) {
	}

	/// <summary>
	/// A loaded map gives the count directly. Otherwise the database count is returned without
	/// loading the children.
	/// </summary>
	public virtual int CountChildren {
		get {
			lock (this) {
				Hashtable ht = (Hashtable)_wrChildren.Target;
				if (ht != null)
					return ht.Count;
				return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItems WHERE idParent = ?", ID.ID);
			}
		}
	}

	#endregion Public Members

	#region Internal/Private Members

	internal virtual Hashtable ChildMap {
		get {
			Hashtable ht;
			// The first check runs without locking so a loaded map is returned cheaply. The local
			// ht also keeps the map alive until it is returned.
			ht = (Hashtable)_wrChildren.Target;
			if (ht != null)
				return ht;

			lock (this) {
				// The check is repeated under the lock so only one thread builds the map when
				// several find it missing.
				ht = (Hashtable)_wrChildren.Target;
				if (ht != null)
					return ht;

				using(DBCon dbCon = DBCon.GetConnection()) {

					ArrayList typeList = new ArrayList();
					OleDbCommand mc = __ccGetChildTypes.GetCommand(dbCon);
					// The borrowed command goes back to the pool in finally, even if the reader
					// throws.
					try {
						mc.Connection = dbCon.Con;
						mc.Parameters[0].Value = (int)ID.ID;
						using(OleDbDataReader dr = mc.ExecuteReader()) {
							while (dr.Read()) {
								typeList.Add(dr.GetInt32(0));
							}
						}
					} finally {
						__ccGetChildTypes.ReleaseCommand(mc);
					}

					ht = new Hashtable();

					// The type reader is fully read and disposed before the per-type readers run
					// on the same connection.
					foreach(int nChildType in typeList) {
						SQLAdapter adapter = ItemTypeCollection.Get((ItemTypes)nChildType);
						OleDbCommand cmdGetChildren = adapter.GetReadChildrenCommand(dbCon, this);
						try
						{
							using(OleDbDataReader rgChildrenData = cmdGetChildren.ExecuteReader())
							{
								int nColID = rgChildrenData.GetOrdinal("ID");
								while(rgChildrenData.Read()) {
									try {
										// The map being built is passed in, so the adapter can see
										// children already created.
										SharedItem itemChild = adapter.CreateSharedItem(this, ht, rgChildrenData);
										if (itemChild != null)
											ht[(ItemLID)itemChild.ID] = itemChild;
									} catch (Exception) {
										// This is not a perfect solution, but it will at least prevent errors from recurring
										try {
											// The row that could not be turned into an item is
											// deleted so it does not fail on the next load. Errors
											// from the delete are ignored.
											DBCon.ExecuteNonQuery("DELETE FROM tblItems WHERE ID = ?", rgChildrenData.GetInt32(nColID));
										} catch (Exception) {}
									}
								}
							}

						} finally {
							// Release the command back to the adapter so that it may be reused
							adapter.ReleaseReadChildrenCommand(cmdGetChildren);
						}
					}
				}
				// Subclasses get the map before it is published to Target, so other threads never
				// see it half prepared.
				OnLoadChildren(ht);
				_wrChildren.Target = ht;
			}	// lock(this)
			
			return ht;
		}
	}

	#endregion Internal/Private Members

	#region ISearchable Members

	public virtual string DefaultSearchText {
		get {
			return Name;
		}
	}

	public virtual void StartSearch(ISearchResults results) {
		XmlDocument doc = new XmlDocument();
		doc.AppendChild(doc.CreateElement("search"));
		doc.DocumentElement.AppendChild(results.Query.ToXml(doc));
		doc.DocumentElement.SetAttribute("sid", results.SearchID.ToString());
		doc.DocumentElement.SetAttribute("uid", MyUserSettings.User.ID.ToString());
		// "did" is this item's ID when it is a SharedFolder; otherwise it is the ID of its parent
		// folder.
		if (this is SharedFolder)
			doc.DocumentElement.SetAttribute("did", ID.ID.ToString());
		else
			doc.DocumentElement.SetAttribute("did", ParentFolder.ID.ID.ToString());
			
		ConnectionManager.StartDownload(Owner.Host, new Router(Group), doc, ConnectionManager.DownloadPriority.Normal);
	}

	public virtual bool Searchable {
		get {
			return true;
		}
	}

	/// <summary>
	/// Bundles BeginSearch's arguments into the single object a thread-pool callback accepts.
	/// </summary>
	class SearchState {
		public SearchState(ISearchQuery query, Stream stream, Guid idSearch) {
			_query = query;
			_stream = stream;
			_idSearch = idSearch;
		}

		private ISearchQuery _query;
		public ISearchQuery Query {
			get { return _query; }
		}
		private Stream _stream;
		public Stream Stream {
			get { return _stream; }
		}
		private Guid _idSearch;
		public Guid SearchID {
			get { return _idSearch; }
		}
	}

	public void BeginSearch(ISearchQuery query, Stream stream,  Guid idSearch) {
		// Returns at once; the worker thread owns the stream and closes it.
		ThreadPool.QueueUserWorkItem(SearchThreadProc, new SearchState(query, stream, idSearch));
	}

	private void SearchThreadProc(object param) {
		SearchState state = param as SearchState;
		if (state == null)
			return;

		Stream stream = state.Stream;
		if (stream == null)
			return;

		XmlTextWriter xtw = new XmlTextWriter(stream, Encoding.UTF8);

		// Pool threads are reused, so the lowered priority is put back in finally.
		ThreadPriority priority = Thread.CurrentThread.Priority;
		try {
			Thread.CurrentThread.Priority = ThreadPriority.Lowest;

			xtw.WriteStartElement("search");
			xtw.WriteAttributeString("did", LUIDString);
				
			// Nested Search calls run inside one reuse context.
			using(DBCon.GetReuseContext()) {
				ArrayList	rgUnwrittenAncestors = new ArrayList();
				Search(state.Query, xtw, rgUnwrittenAncestors);
			}

			xtw.WriteEndElement();
		}
		catch (Exception) {
		}
		finally {
			Thread.CurrentThread.Priority  = priority;

			// After an exception the writer may be mid-element. It is still flushed and closed, so
			// the reader gets whatever was written.
			try {
				xtw.Flush();
			} catch (Exception) {}
			try {
				stream.Close();
			} catch (Exception) {}
			try {
				xtw.Close();
			} catch {}
		}
	}

	/// <summary>
	/// Returns true when anything was written at or below this container. rgUnwrittenAncestors
	/// holds containers on the current path whose start elements are still pending; they are
	/// written only once a match is found beneath them.
	/// </summary>
	internal override bool Search(ISearchQuery query, XmlTextWriter xtw, ArrayList rgUnwrittenAncestors) {
		// This method's job is to write similar to the example below.  The descent into child items
		// does not have to be recursive, but it is currently for simplicity's sake, though this may
		// need to change for performance reasons.
		//
		// A folder: /aFolder/xmlFolder
		// qualifying item: /aFolder/xmlFolder/anItem
		// non-qualifying folder: /aFolder/xmlFolder/anotherFolder
		// item in above folder: /aFolder/xmlFolder/anotherFolder/yetAnotherItem
		
		bool fResult = false;
		bool fHaveWrittenSelf = false;

		rgUnwrittenAncestors.Add(this);
		// LocalMembership is never reported as a match itself, though its children are still
		// searched.
		if (this != LocalMembership && query.Matches(this)) {
			// Descendants do not need to check the condition, since we are already commited to write
			// the ancestors when requested.
			foreach(ContainerItem c in rgUnwrittenAncestors) {
				xtw.WriteStartElement(c.XmlName);
				xtw.WriteAttributeString("id", c.LUIDString);
				c.WriteAttributes(xtw);
			}
			// Clearing the list stops later matches from writing these start elements again.
			rgUnwrittenAncestors.Clear();
			
			fHaveWrittenSelf = true;
			// This attribute lands on this container's element, the last start element written.
			xtw.WriteAttributeString("match", "1");
			fResult = true;
		}

		// Subfolders are collected under the lock and searched after it is released, so the lock
		// is not held while descendants are searched.
		ArrayList rgFolders = new ArrayList();

		lock (this) {
			// Write my children, unless they are folders
			foreach(SharedItem item in Children) {
				ContainerItem container = item as ContainerItem;
				if (container != null) {
					rgFolders.Add(container);
					continue;
				}

				if (query.Matches(item)) {
					if (!fHaveWrittenSelf) {
						foreach(ContainerItem c in rgUnwrittenAncestors) {
							xtw.WriteStartElement(c.XmlName);
							xtw.WriteAttributeString("id", c.LUIDString);
							c.WriteAttributes(xtw);
						}
						rgUnwrittenAncestors.Clear();
						fHaveWrittenSelf = true;
					}

					item.ToXml(xtw, true);
					fResult = true;
				}
			}
		}
		
		// Now descend into the folders
		foreach(ContainerItem c in rgFolders) {
			if (query.SearchIn(c))
				fResult |= c.Search(query, xtw, rgUnwrittenAncestors);
		}

		// fResult is true only if this container's start element was written, either by itself or
		// by a descendant emptying the list, so the element is closed exactly once.
		if (fResult)
			xtw.WriteEndElement();

		// Remove myself if I made it onto the list of items to be written as an ancestor
		if (rgUnwrittenAncestors.Count > 0 && rgUnwrittenAncestors[rgUnwrittenAncestors.Count-1] == this)
			rgUnwrittenAncestors.RemoveAt(rgUnwrittenAncestors.Count-1);

		return fResult;
	}
	#endregion

	#region IBrowseItem Implementations
	public override string GURL {
		get { return GURLHelper.Create(this); }
	}
	#endregion
}
}
