/*
 * Represents one user's shared tree inside a group; it sits directly under a UserSettings parent
 * and owns a group log child when it has a group. The nested SQLAdapter turns rows into objects,
 * picking PublicMembership when idGroup is null and Membership otherwise, while CreateNew inserts
 * a fresh row and creates the log. Lookups climb the database's idParent chain up to this
 * membership and then descend through loaded children. File sets below a folder are gathered with
 * a temporary table of folder IDs. Folder changes go to the group as a "modified" XML message and
 * also fire locally through the sharing manager.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.Web;
using Grouper.WebClientUtils;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.Sharing
{
	//=============================================================================
	public class Membership : SharedFolder, IBrowseMembership
	{
		/// <summary>
		/// Null when the row has no idGroup; Group, ToString and DefaultSearchText read it.
		/// </summary>
		private Group			_group;
		protected Glog	_glog;			// group log
		/// <summary>
		/// Stays null when the column is DBNull, and the adapter writes null back as DBNull.
		/// </summary>
		string				_strDownloadsName;

		#region Constructors
		/// <summary>
		/// The parent must be UserSettings, otherwise NotSupportedException is thrown. When idGroup
		/// is set, the group must be known to the connection manager or a plain Exception is
		/// thrown. A Glog already among the children is reused; if there is none, one is created on
		/// its own connection and added.
		/// </summary>
		protected Membership(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			:
			base(parent, mapResultSet, reader)
		{
			if (!(parent is UserSettings))
			{
				throw new NotSupportedException();
			}

			int iDownloadName = reader.GetOrdinal("strDownloadName");
			if (!reader.IsDBNull(iDownloadName))
			{
				_strDownloadsName = reader.GetString(iDownloadName);
			}

			int iGroup = reader.GetOrdinal("idGroup");
			if (!reader.IsDBNull(iGroup))
			{
				GroupID id = new GroupID(reader.GetInt32(iGroup));
				_group = ConnectionManager.GetGroup(id);
				if (_group == null)
				{
					throw new Exception();
				}
				
					// scan for or create glog
				foreach (SharedItem item in Children)
				{
					if (item is Glog)
					{
						_glog = item as Glog;
					}
				}

				if (_glog == null)
				{
					// The connection is disposed in finally, so a failing CreateNew does not leave
					// it open.
					DBCon con = DBCon.GetConnection();
					try
					{
						_glog = Glog.CreateNew(con, this, ChildMap);
					}
					finally
					{
						if (con != null)
							con.Dispose();
					}

					AddChild(_glog);
				}
			}
			else
				_group = null;
		}

		/// <summary>
		/// Builds an unsaved membership named after the owning user's nickname; CreateNew stores
		/// it.
		/// </summary>
		protected Membership(ContainerItem parent, Hashtable mapResultSet, Group group)
			:
			base(parent, mapResultSet, ((UserSettings) parent).User.Nickname)
		{
			if (!(parent is UserSettings))
			{
				throw new NotSupportedException();
			}

			_group = group;
		}

		/// <summary>
		/// Inserts the row first, then creates and attaches a Glog only when a group is given,
		/// using the caller's connection for both.
		/// </summary>
		public static Membership CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet, Group group)
		{
			Membership member = (Membership) new Membership(parent, mapResultSet, group).AddToDatabase(con);

			// create glog
			if (group != null)
			{
				member._glog = Glog.CreateNew(con, member, member.ChildMap);
				member.AddChild(member._glog);
			}

			return member;
		}
		#endregion

		#region Indexing
		/// <summary>
		/// A RootID of 0 means the ID is local to this membership, and an ID of 0 then means the
		/// membership itself.
		/// </summary>
		public IBrowseItem FindItem(ItemLUID id)
		{
			if (id.RootID == 0)
			{
				if (id.ID == 0)
					return this;

				return FindItem(id.ID);
			}

			FindItem((ItemIDValue)id.RootID);
			return null;
		}

		/// <summary>
		/// Climbs idParent links until this membership's own ID is reached, then descends with
		/// GetChild at each level. Example: item 12 has parent 9, whose parent is this membership
		/// (3). FindItem(12) asks for 9, which asks for 3 and gets this; GetChild(9) then gives the
		/// folder, and its GetChild(12) gives the item. A missing row, a NULL parent or a chain
		/// that never reaches this membership yields null.
		/// </summary>
		IBrowseItem FindItem(ItemIDValue id)
		{
			if (ID.ID == id)
				return this;

			object ret = DBCon.ExecuteScalar("SELECT idParent FROM tblItems WHERE ID=?", new object[] { id });
			if (!(ret is int))								// null db filed
				return null;										// parent not found

			ItemIDValue idParent = (ItemIDValue) ret;
			ContainerItem folder = FindItem(idParent) as ContainerItem;
			if (folder == null)
				return null;

			return folder.GetChild(new ItemLID(id));
		}

		public SharedFolder FindFolder(ItemLUID id)
		{
			return FindItem(id) as SharedFolder;
		}

		/// <summary>
		/// Finds a File only by it's ItemLUID.ID value
		/// </summary>
		public SharedFile FindFile(ItemLUID id)
		{
			SharedFile item = FindItem(id) as SharedFile;
			return item;
		}

		public SharedItem FindItem(ItemLID id)
		{
			return FindItem(new ItemLUID(0, (ItemIDValue) id)) as SharedItem;
		}

		public SharedFile FindFile(ItemLID id)
		{
			return FindItem(id) as SharedFile;
		}

		public SharedFolder FindFolder(ItemLID id)
		{
			return FindItem(id) as SharedFolder;
		}

		public SharedFile FindFile(Hash rootHash)
		{
			FileRootHash frh = FileRootHash.Find(rootHash);
			if (frh == null)
				return null;

			return FindFile(frh.ID);
		}
		#endregion



		public Glog	Glog
		{
			get
			{
				return _glog;
			}
		}

		#region Accessors
		/// <summary>
		/// Returns the root element unchanged, so the membership adds no element of its own.
		/// </summary>
		public override XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot)
		{
			return eltRoot;
		}

		public override string LUIDString
		{
			get
			{
				ItemLUID NullRoutingParentId = ItemLUID.Invalid;
				return NullRoutingParentId.ToString();
			}
		}
		#endregion

		#region Collection
		internal Set GetPopularFiles()
		{ 
			return GetFilesBelow((ItemLID) ID, "cDownloads>0");
		}

		internal Set GetMusicFilesBelow(ItemLID id)
		{
			return GetFilesBelow(id, "nType=?", (int) ItemTypes.AudioFile);
		}

		internal static Set GetFilesBelow(ItemLID id)
		{
			return GetFilesBelow(id, null);
		}

		/// <summary>
		/// Seeds a uniquely named temporary table with id, then each pass inserts the folders whose
		/// parent is already in the table, until the row count stops growing. Example: root 5 holds
		/// subfolders 7 and 8, and 9 sits under 7; the counts go 1, 3, 4, 4, so the fourth pass
		/// ends the loop. strExtraQuery is appended after AND, so it must begin with a condition,
		/// and rgParams bind its placeholders. The table is dropped in finally even when a query
		/// fails.
		/// </summary>
		internal static Set GetFilesBelow(ItemLID id, string strExtraQuery, params object[] rgParams)
		{
			Set set = new Set();

			using (DBCon con = DBCon.GetConnection())
			{
				string strTempTable = "tblTmp_" + Guid.NewGuid().ToString("N");

				// CREATE TEMPORARY TABLE & WORKING SET
				con.ExecNonQuery("CREATE TABLE " + strTempTable + " (ID INTEGER PRIMARY KEY)");
				try
				{
					con.ExecNonQuery("INSERT INTO " + strTempTable + " (ID) VALUES (?)", id.ID);

					// POPULATE WORKING SET
					int iCount = 1;

					while (true)
					{
						// NOT IN keeps IDs already collected from being inserted again, which
						// respects the primary key and lets the count settle.
						con.ExecNonQuery("INSERT INTO " + strTempTable +
							" SELECT ID FROM tblItems WHERE ID NOT IN (SELECT ID FROM "
							+ strTempTable
							+ ") AND idParent IN (SELECT ID FROM " + strTempTable
							+ ") AND nType=?", (int) ItemTypes.Folder);

						int iNew = (int) con.ExecScalar("SELECT COUNT (*) FROM " + strTempTable);
						if (iNew == iCount)
							break;
						iCount = iNew;
					}

						// QUERY
					string strQuery = "SELECT ID FROM vwItemFile WHERE idParent IN (SELECT ID FROM " + strTempTable + ")";
					if (strExtraQuery != null)
						strQuery += " AND " + strExtraQuery;
						
					using (OleDbDataReader r = con.ExecReader(strQuery, rgParams))
					{
						while (r.Read())
						{
							set.Add(r.GetInt32(0));
						}
					}
				}
				finally
				{
						// DROP TABLE
					con.ExecNonQuery("DROP TABLE " + strTempTable);
				}

			}

			return set;
		}

		internal Set GetPopularMusicFiles()
		{ 
			return GetFilesBelow((ItemLID) ID, "cDownloads>0 AND nType=? ORDER BY cDownloads DESC", (int) ItemTypes.AudioFile);
		}

		/// <summary>
		/// The ORDER BY expression includes the current millisecond, so the order changes from call
		/// to call.
		/// </summary>
		internal Set GetRandomMusicFiles(int limit)
		{ 
			return GetFilesBelow((ItemLID) ID, "nType=? ORDER BY (Sin(" + DateTime.Now.Millisecond
				+ " * Rnd(1+0*Len(ID))))", (int) ItemTypes.AudioFile);
		}

		internal Set GetRandomFavoriteMusicFiles(int limit)
		{ 
			return GetFilesBelow((ItemLID) ID, "nType=? AND nFavorite>0 ORDER BY (Sin(" + DateTime.Now.Millisecond
				+ " * Rnd(1+0*Len(ID))))", (int) ItemTypes.AudioFile);
		}
		#endregion

		#region Notification
		internal void SendFilesAddedEvent(ICollection rgFolders)
		{
			SendFoldersModifiedEvent(rgFolders, FileModifiedType.Added);
		}

		/// <summary>
		/// Each key must be an IBrowseItem. Items are reduced to their distinct parent folders, and
		/// items whose parent is not a SharedFolder are dropped.
		/// </summary>
		internal virtual void HandleItemModifications(ICollection rgItemChanges, FileModifiedType modifiedType)
		{
			Set set = new Set();
			foreach (DictionaryEntry e in rgItemChanges)
			{
				IBrowseItem item = (IBrowseItem) e.Key;
				SharedFolder folder = item.ParentFolder as SharedFolder;
				if (folder != null)
					set.Add(folder);
			}

			SendFoldersModifiedEvent(set, modifiedType);
		}

		/// <summary>
		/// Does nothing for an empty collection. With a group, it builds a modified element with
		/// one dir child per container, each holding its LUID, sortable date and XML type name; the
		/// element's own date is the latest of these. The message is sent only if at least one
		/// container was included. Local update events fire for every entry whether or not there is
		/// a group, and that loop needs each entry to be a SharedFolder.
		/// </summary>
		internal void SendFoldersModifiedEvent(ICollection rgFolders, FileModifiedType modifiedType)
		{	
			if (rgFolders.Count > 0)
			{
				if (_group != null)
				{
					XmlDocument doc = new XmlDocument();
					XmlElement eltModified = doc.CreateElement("modified");
					eltModified.SetAttribute("modified-type", modifiedType.ToString());
					doc.AppendChild(eltModified);

					DateTime dtMod = DateTime.MinValue;
					bool bChanged = false;

					foreach (SharedItem item in rgFolders)
					{
						if (item is ContainerItem)				// exclude files
						{
							XmlElement eltFolder = doc.CreateElement("dir");
							eltFolder.SetAttribute("id", item.LUIDString);
							DateTime dt = item.DateModified;
							if (dt > dtMod)
								dtMod = dt;
							eltFolder.SetAttribute("date", dt.ToString("s"));
							eltFolder.SetAttribute("type", item.XmlName);
							eltModified.AppendChild(eltFolder);
							bChanged = true;
						}
					}

					if (bChanged)
					{
						eltModified.SetAttribute("date", dtMod.ToString("s"));
						ConnectionManager.SendXml(Owner, null, Group, doc);
					}
				}

				foreach (SharedFolder item in rgFolders)
				{
					MyUserSettings.HostSettings.SharingManager.FireUpdateFolder(item, true);	// fire event even if no network
				}
			}
		}

		/// <summary>
		/// Only non-empty removals are forwarded to the sharing manager.
		/// </summary>
		public virtual void OnItemsRemoved(ICollection rgItemsRemoved)
		{
			if (rgItemsRemoved.Count > 0)
			{
				this.SharingManager.FireItemsRemoved(rgItemsRemoved);
			}
		}
		#endregion





		#region Props
		public override string Name
		{
			get
			{
				return MyUserSettings.User.Nickname;
			}
		}

		public override string XmlName { get { return "group"; } }
		public override IBrowseMembership  MyMembership { get { return this; } }
		public override UserSettings MyUserSettings { get { return (UserSettings) ParentFolder; } }

		public override string SharedPath { get { return null; } }
		public override User Owner { get { return MyUserSettings.User; } }
		public override Group Group { get { return _group; } }
		public override ConnectionManager ConnectionManager { get { return MyUserSettings.ConnectionManager; } }
		#endregion

		#region MDI support
		public override string ToString()
		{
			return _group.Name + '\\' + MyUserSettings.User.Nickname;
		}

		public void Search(string strQuery)
		{
		}

		public override string DefaultSearchText
		{
			get 
			{
				return MyUserSettings.User.Nickname + " in " + _group.Name;  
			}
		}
		#endregion

		#region Query Engine
		/// <summary>
		/// Fires off a query to remote users
		/// </summary>
		public override void StartSearch(ISearchResults results)
		{
			// formulate XML request

			XmlDocument doc = new XmlDocument();
			// The request is a search element that holds the query's XML, with the search and user
			// IDs as attributes. It is sent from the user's host, with a router built from this
			// membership's group.
			doc.AppendChild(doc.CreateElement("search"));
			doc.DocumentElement.AppendChild(results.Query.ToXml(doc));
			doc.DocumentElement.SetAttribute("sid", results.SearchID.ToString());
			doc.DocumentElement.SetAttribute("uid", MyUserSettings.User.ID.ToString());
			ConnectionManager.StartDownload(MyUserSettings.User.Host, new Router(_group), doc, ConnectionManager.DownloadPriority.NORMAL);
		}

		public override bool Searchable
		{
			get 
			{
				return true;
			}
		}
		#endregion



		#region SQL
		protected override SharedItem.SQLAdapter Adapter
		{
			get
			{
				return AdapterInstance;
			}
		}

		internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedFolder.AdapterInstance);

		internal class SQLAdapter : SharedFolder.SQLAdapter
		{
			public SQLAdapter(SharedItem.SQLAdapter parent)
				:
				base(parent)
			{
			}

			protected override void CreateFields()
			{
				// Both columns are filled through callbacks, which map a missing name or group to
				// DBNull.
				AddCallbackField("strDownloadName", "VARCHAR (100) WITH COMPRESSION", true, false, OleDbType.LongVarWChar, new CallbackFieldMapping.SetParameterValueCallback(SetDownloadNameParameterValue));
				AddCallbackField("idGroup", "INTEGER", true, true, OleDbType.Integer, new CallbackFieldMapping.SetParameterValueCallback(SetGroupParameterValue));
			}

			#region OVERRIDES
			public override string Name
			{
				get
				{
					return "ItemMembership";
				}
			}

			public override ItemTypes TypeValue
			{
				get
				{
					return ItemTypes.Membership;
				}
			}

			/// <summary>
			/// A NULL idGroup selects PublicMembership; any other value loads a group-bound
			/// Membership.
			/// </summary>
			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				int iGroup = reader.GetOrdinal("idGroup");
				if (reader.IsDBNull(iGroup))
					return new PublicMembership(parent, mapResultSet, reader);
				else
					return new Membership(parent, mapResultSet, reader);
			}
			#endregion




			private void SetDownloadNameParameterValue(OleDbParameter param, SharedItem item)
			{
				Membership membership = item as Membership;
				string strDownloadName = membership._strDownloadsName;	// may be null
				param.Value = strDownloadName == null ? DBNull.Value : (object) strDownloadName;
			}

			private void SetGroupParameterValue(OleDbParameter param, SharedItem item)
			{
				Group group = item.Group;
				if (group == null)
				{
					param.Value = DBNull.Value;
				}
				else
					param.Value = group.ID.Value;
			}
		}
		#endregion




		/// <summary>
		/// SendFoldersModifiedEvent writes the member name of this value as the modified-type
		/// attribute.
		/// </summary>
		public enum FileModifiedType
		{
			Added,
			Described,
			Favorite,
			Other
		}
	}

}
