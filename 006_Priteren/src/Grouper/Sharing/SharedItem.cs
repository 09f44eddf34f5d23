/*
 * Represents a shared item in a folder tree and stores it in a database through a chain of SQL
 * adapters. Property changes made through SetProperty are marked in a per-property bit array, and
 * the first change since the last save queues the item on one static background writer. That
 * writer waits a second, then for each queued item saves only the changed columns with one UPDATE
 * against the adapter's view, clears the marks, and reports the changes to the item's membership.
 * Each SQLAdapter builds its table, view, insert, read and update SQL from an ordered list of
 * field mappings. A non-root adapter links to a base adapter: its table shares the base row's id,
 * and its view joins the base view to its own table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Threading;
using System.Xml;
using Grouper.Network;

namespace Grouper.Sharing
{
	public abstract partial class SharedItem : SharedPropertyCollection, IBrowseItem
	{
		/// <summary>
		/// One bit per ItemProperties value, indexed by (int)prop. SetProperty sets bits and
		/// PersistChanges clears them all; the writer thread reads them to decide what to save.
		/// </summary>
		private BitArray _rgfChanged;
		/// <summary>
		/// True from the first SetProperty change until PersistChanges runs. While it is set,
		/// further changes only set bits and do not queue the item again.
		/// </summary>
		private bool _fChanged;

		/// <summary>
		/// Fixed at construction and exposed as ParentFolder. SharedPath, Owner, Group,
		/// MyMembership, MyUserSettings and ConnectionManager all walk up through it.
		/// </summary>
		private readonly ContainerItem _parent;

		private ItemUID _id;

		/// <summary>
		/// Result-set maps added through AddResultSetRef; a null map is skipped.
		/// </summary>
		protected ArrayList _rgResultSetRefs;

        /// <summary>
        /// The name goes in through InternalSetProperty rather than SetProperty, so constructing an
        /// item neither marks a change nor queues a database write.
        /// </summary>
        protected SharedItem(ContainerItem parent, Hashtable mapResultSet, string strName) : this(parent, mapResultSet)
        {
            InternalSetProperty(ItemProperties.First, strName);
        }

		internal void SetID(ItemUID id)
		{
			_id = id;
		}

		internal void AddResultSetRef(Hashtable mapResultSet)
		{
			if (mapResultSet != null)
				_rgResultSetRefs.Add(mapResultSet);
		}

        public abstract string XmlName { get; }

        public abstract string GURL { get; }

        /// <summary>
        /// The base version writes one element named XmlName, with the id and this item's
        /// attributes, and does not use cLevels. Overrides can use it to limit depth.
        /// </summary>
        public virtual XmlElement ToXml(XmlDocument doc, int cLevels)
        {
            XmlElement eltItem = doc.CreateElement(XmlName);

            eltItem.SetAttribute("id", LUIDString);

            SetAttributes(eltItem);

            return eltItem;
        }

        /// <summary>
        /// int.MaxValue stands for no depth limit.
        /// </summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            return ToXml(doc, int.MaxValue);
        }

		/// <summary>
		/// Streams the same element that ToXml(doc, cLevels) builds. The base version writes the
		/// same output whatever fThumbnail is.
		/// </summary>
		internal virtual void ToXml(XmlTextWriter xtw, bool fThumbnail)
		{
            xtw.WriteStartElement(XmlName);
            xtw.WriteAttributeString("id", LUIDString);
            WriteAttributes(xtw);
            xtw.WriteEndElement();
		}

        /// <summary>
        /// Passes the change bits to WriteAttributes, which receives them so it can limit what is
        /// written for a change notice.
        /// </summary>
        internal virtual void ToXml(XmlTextWriter xtw, BitArray rgfChanges)
        {
            xtw.WriteStartElement(XmlName);
            xtw.WriteAttributeString("id", LUIDString);
            WriteAttributes(xtw, rgfChanges);
            xtw.WriteEndElement();
        }

		/// <summary>
		/// Returns this item's element under eltRoot, creating missing ancestors on the way.
		/// Example: only A is present and C sits under B under A. C is not found, so B is asked; B
		/// is not found, so A is asked and found. B's element is appended to A, then C's element is
		/// appended to B. Returns null when no ancestor can be found under eltRoot.
		/// </summary>
		public virtual XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot)
		{
			XmlElement elt = (eltRoot.SelectSingleNode(".//*[@id='" + LUIDString + "']") as XmlElement);
			if (elt != null)
				return elt;

			XmlElement eltParent = ParentFolder.GetRootedXml(doc, eltRoot);

			if (eltParent == null)
				return null;

			// Level 0 keeps the new element shallow, so only the chain of ancestors is built and
			// not their full contents.
			elt = ToXml(doc, 0);

			eltParent.AppendChild(elt);

			return elt;
		}

		/// <summary>
		/// Builds a backslash path from the root down, for example "Root\Docs\a.txt".
		/// </summary>
		public override string ToString()
		{
			string strParent = "";

			if (ParentFolder != null)
				strParent = ParentFolder + @"\";

			return strParent + Name;
		}

		#region IBrowseItem Members

		public IBrowseFolder ParentFolder
		{
			get { return _parent; }
		}

		public virtual bool HasChild(ItemLID id)
		{
			return false;
		}

		/// <summary>
		/// The walk starts at the parent, so an item is never its own descendant. Interfaces have
		/// no == overload, so the test is by reference. A null folder gives false.
		/// </summary>
		public bool IsDescendantOf(IBrowseFolder folder)
		{
			if (folder != null)
			{
				for (IBrowseFolder f = ParentFolder; f != null; f = f.ParentFolder)
				{
					if (f == folder)
						return true;
				}
			}

			return false;
		}

		public bool Downloadable
		{
			get { return false; }
		}

		public virtual bool Activate(string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// ParentFolder must not be null here. A parent whose SharedPath is null makes this item's
		/// path just its Name.
		/// </summary>
		public virtual string SharedPath
		{
			get
			{
				string path = ParentFolder.SharedPath;

				if (path == null)
					return Name;
				else
					return path + @"\" + Name;
			}
		}

		public virtual IBrowseMembership MyMembership
		{
			get { return ParentFolder.MyMembership; }
		}

		public virtual Membership LocalMembership
		{
			get { return MyMembership as Membership; }
		}

		/// <summary>
		/// Recurses up the parent chain. The parent must be a SharedItem, because otherwise the
		/// as-cast yields null and the call throws; some item higher in the chain has to supply the
		/// value.
		/// </summary>
		public virtual UserSettings MyUserSettings
		{
			get { return (ParentFolder as SharedItem).MyUserSettings; }
		}

		public virtual SharingManager SharingManager
		{
			get { return MyUserSettings.SharingManager; }
		}

		#endregion

		#region IBrowseMark_ItemID Members

		/// <summary>
		/// Inherited from the parent; an item with no parent has no owner.
		/// </summary>
		public virtual User Owner
		{
			get
			{
				if (ParentFolder == null)
					return null;

				return ParentFolder.Owner;
			}
		}

		public virtual Group Group
		{
			get
			{
				if (ParentFolder == null)
					return null;

				return ParentFolder.Group;
			}
		}

		public ItemUID ID
		{
			get
			{
				return _id;
			}
		}

		public virtual string LUIDString
		{
			get
			{
				return _id.ToLUIDString();
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The cast requires the property to hold a DateTime. A missing value throws instead of
		/// returning a default. Root-level Insert sets DateShared before the row is written.
		/// </summary>
		public DateTime DateShared
		{
			get { return (DateTime)GetProperty(ItemProperties.DateShared); }
		}

		public DateTime DateModified
		{
			get { return (DateTime)GetProperty(ItemProperties.DateModified); }
		}

		public DateTime DateCreated
		{
			get { return (DateTime)GetProperty(ItemProperties.DateCreated); }
		}

		public virtual bool CanHaveFavorite
		{
			get { return false; }
		}

		public virtual bool CanHaveDescription
		{
			get { return false; }
		}

		/// <summary>
		/// Returns null when no description is stored. Description below reads the same property
		/// through FormatProperty. Both setters write it with SetProperty, so both mark a change.
		/// </summary>
		public string Comment
		{
			get
			{
				if (HasProperty(ItemProperties.Description))
					return GetProperty(ItemProperties.Description).ToString();

				return null;
			}
			set
			{
				SetProperty(ItemProperties.Description, value);
			}
		}

		/// <summary>
		/// Gives 0 when no Favorite property is stored. Otherwise the value comes from
		/// ScaledFavorite.
		/// </summary>
		public int FavoriteRank
		{
			get
			{
				if (HasProperty(ItemProperties.Favorite))
					return ScaledFavorite;

				return 0;
			}
			set
			{
				ScaledFavorite = value;
			}
		}

		public virtual string Description
		{
			get
			{
				return FormatProperty(ItemProperties.Description);
			}
			set
			{
				SetProperty(ItemProperties.Description, value);
			}
		}

		#endregion

		/// <summary>
		/// Both flags must be set, so once PersistChanges has cleared them, every property reports
		/// unchanged.
		/// </summary>
		public bool IsChanged(ItemProperties prop)
		{
			return _fChanged && _rgfChanged[(int)prop];
		}

		/// <summary>
		/// Runs under the same item lock as PersistChanges. Without that lock, a bit set during a
		/// save could be wiped without ever being written.
		/// </summary>
		protected override bool SetProperty(ItemProperties prop, object value)
		{
			lock (this)
			{
				// A false result from InternalSetProperty leaves everything as it was. No
				// timestamp is written and nothing is queued.
				if (!InternalSetProperty(prop, value))
					return false;

				// The server's clock is used, not the local one. The same instant is stored on
				// this item and on its parent folder.
				DateTime dateModified = ConnectionManager.ServerTime;

				InternalSetProperty(ItemProperties.DateModified, dateModified);

				// The parent is updated through InternalSetProperty, so the folder's new
				// DateModified is not marked as changed and the folder is not queued.
				if (ParentFolder is SharedFolder)
					(ParentFolder as SharedFolder).InternalSetProperty(ItemProperties.DateModified, dateModified);

				int i = (int)prop;
	
				// Example: setting Description twice before the writer runs. The first call sets
				// the Description and DateModified bits and queues the item. The second finds the
				// bit already set and queues nothing, and the writer later saves the latest value.
				if (!_rgfChanged[i])
				{
					_rgfChanged[i] = true;
					_rgfChanged[(int)ItemProperties.DateModified] = true;

					if (!_fChanged)
					{
						_fChanged = true;

						_writer.WriteItem(this);
					}
				}
					
				return true;
			}
		}

		/// <summary>
		/// Takes the item lock, so a SetProperty in progress finishes first. Clearing after the
		/// UPDATE means the next change queues the item again.
		/// </summary>
		protected virtual void PersistChanges(DBCon con)
		{
			lock (this) // Wait till queued changes are handled
			{
				Adapter.PersistChanges(con, this);

				_fChanged = false;
				_rgfChanged.SetAll(false);
			}
		}

		/// <summary>
		/// SetProperty calls the writer with no null check, so this must come after the last
		/// property change, for example at shutdown.
		/// </summary>
		public static void StopWriter()
		{
			if (_writer != null)
			{
				_writer.Stop();
				_writer = null;
			}
		}

		/// <summary>
		/// One low-priority background thread saves queued items in batches. The queue is guarded
		/// by locking _qItems, and an auto-reset event wakes the thread.
		/// </summary>
		public class ItemPropertyWriter
		{
			private Thread _thread = null;
			private bool _fStop = false;

			Queue _qItems = new Queue();
			System.Threading.AutoResetEvent _evtStart = new System.Threading.AutoResetEvent(false);

			public ItemPropertyWriter()
			{
				_thread = new Thread(new ThreadStart(ThreadProc));

				_thread.IsBackground = true;
				_thread.Name = "Property Writer";
				_thread.Priority = ThreadPriority.Lowest; // Shouldn't affect anything
				_thread.Start();
			}

			/// <summary>
			/// After waking, the thread skips the one-second delay but still drains the queue
			/// before the loop ends. Join therefore returns only after pending items are saved.
			/// </summary>
			public void Stop()
			{
				_fStop = true;

				_evtStart.Set();

				_thread.Join();
				_thread = null;
			}

			private void ThreadProc()
			{
				while (!_fStop)
				{
					// Blocks until WriteItem puts an item into an empty queue, or until Stop.
					_evtStart.WaitOne();

					// The pause lets more changes reach the queue, so they are saved and reported
					// in one batch.
					if (!_fStop)
						Thread.Sleep(1000); // Allow for more changes to come in...

                    // Shared by the whole batch. Each item in turn may overwrite it, and for a
                    // single item Favorite wins over Described, so the last match in the batch
                    // decides the value passed to every membership.
                    Membership.FileModifiedType modificationType = Membership.FileModifiedType.Other;
                    MembershipFactorizer factorizer = null;

					do
					{
						SharedItem si;

						// The lock covers only the dequeue, so WriteItem is never blocked by
						// database work. Items added during the drain are picked up in this same
						// batch.
						lock (_qItems)
						{
							if (_qItems.Count == 0)
								break;

							si = _qItems.Dequeue() as SharedItem;
						}

						if (si != null)
						{
                            using (DBCon con = DBCon.GetConnection())
                            {
                                if (si._rgfChanged[(int)ItemProperties.Description] && si.Description != null)
                                    modificationType = Membership.FileModifiedType.Described;

                                if (si._rgfChanged[(int)ItemProperties.Favorite] && si.FavoriteRank > 0)
                                    modificationType = Membership.FileModifiedType.Favorite;

                                // Copied before PersistChanges clears the bits, so the membership
                                // can still learn which properties changed.
                                BitArray rgfChanges = si._rgfChanged.Clone() as BitArray;

                                si.PersistChanges(con);

                                Membership membership = si.LocalMembership; // Notify our membership of this item...

                                if (membership != null)
                                {
                                    if (factorizer == null)
                                        factorizer = new MembershipFactorizer();

                                    // Collects the item and its change bits under its membership.
                                    // The loop below then hands each membership its collected
                                    // entries.
                                    factorizer.Add(membership, new DictionaryEntry(si, rgfChanges));
                                }
                            }
						}
					} while (true);

                    if (factorizer != null)
                    {
                        foreach (Membership membership in factorizer.Memberships)
                        {
                            membership.HandleItemModifications(factorizer.GetTagsFor(membership), modificationType);
                        }
                    }
				}
			}

			/// <summary>
			/// Signals only when the queue goes from empty to one item. A longer queue means the
			/// thread is already draining it or has a signal pending. An auto-reset event stays set
			/// until WaitOne consumes it, so no wake-up is lost.
			/// </summary>
			public void WriteItem(SharedItem item)
			{
				lock (_qItems)
				{
					_qItems.Enqueue(item);
					
					if (_qItems.Count == 1)
					{
						_evtStart.Set();
					}
				}
			}
		}
		/// <summary>
		/// Created when the type is initialised. This single thread serves every SharedItem.
		/// </summary>
		private static ItemPropertyWriter _writer = new ItemPropertyWriter();

		/// <summary>
		/// Maps an item type to table tbl{Name}. A derived adapter's _parent is its base adapter.
		/// Its rows share the id of the base row, and its view vw{Name} joins the base view to its
		/// own table, so one view shows every column of the type.
		/// </summary>
		public class SQLAdapter
		{
			/// <summary>
			/// The order of this list sets the column order in CREATE TABLE, INSERT, SELECT and
			/// UPDATE, as well as the reader positions ReadValues expects.
			/// </summary>
			protected ArrayList _rgFields = new ArrayList();

			protected SQLAdapter _parent;

			private CommandCollection _ccInsert;
			private CommandCollection _ccReadChildren;

            /// <summary>
            /// CreateFields is virtual and called here, so a subclass override runs before that
            /// subclass's constructor body. It must not rely on fields that body sets.
            /// </summary>
            public SQLAdapter(SQLAdapter parent)
			{
				_ccInsert = new CommandCollection(new CommandCollection.CreateCommandCallback(CreateInsertCommand));
				_ccReadChildren = new CommandCollection(new CommandCollection.CreateCommandCallback(CreateReadChildrenCommand));

                _parent = parent;

                CreateFields();
            }

            public virtual string Name
            {
                get { return "Items"; }
            }

			/// <summary>
			/// The root adapter has no view and reads its table directly ("tblItems"). A derived
			/// adapter named "Files" would read from "vwFiles".
			/// </summary>
			public string ViewName
			{
				get
				{
					if (_parent == null)
						return TableName;

					return "vw" + Name;
				}
			}

			public string TableName
			{
				get { return "tbl" + Name; }
			}

			/// <summary>
			/// Valid only when there is a parent adapter; at root level _parent is null.
			/// </summary>
			public string BaseViewName
			{
				get { return _parent.ViewName; }
			}

			public string BaseTableName
			{
				get { return _parent.TableName; }
			}

            /// <summary>
            /// Root columns. idParent may be null and is indexed, and nType is filled by a callback
            /// rather than from a property.
            /// </summary>
            protected virtual void CreateFields()
            {
                AddCallbackField("idParent", "INTEGER", true, true, OleDbType.Integer, new CallbackFieldMapping.SetParameterValueCallback(SetParentParameterValue));
                AddCallbackField("nType", "INTEGER", false, false, OleDbType.Integer, new CallbackFieldMapping.SetParameterValueCallback(SetTypeParameterValue));

                AddPropertyField("strName", ItemProperties.First, "VARCHAR (255) WITH COMPRESSION", false, false);
                AddPropertyField("dateShared", ItemProperties.DateShared, "DATETIME", false, false);
                AddPropertyField("dateCreated", ItemProperties.DateCreated, "DATETIME", false, false);
                AddPropertyField("dateModified", ItemProperties.DateModified, "DATETIME", false, false);
                AddPropertyField("strDescription", ItemProperties.Description, "TEXT WITH COMPRESSION", true, false);
            }

            /// <summary>
            /// Root items store NULL. Any other item stores its parent's numeric id.
            /// </summary>
            private void SetParentParameterValue(OleDbParameter param, SharedItem item)
            {
                if (item.ParentFolder == null)
                    param.Value = DBNull.Value;
                else
                    param.Value = (int)item.ParentFolder.ID.ID;
            }

            /// <summary>
            /// Uses the item's own adapter rather than this one. The base row therefore records the
            /// most derived type even though the base adapter writes it.
            /// </summary>
            private void SetTypeParameterValue(OleDbParameter param, SharedItem item)
            {
                param.Value = item.Adapter.TypeValue;
            }

            /// <summary>
            /// Throws when the table does not exist and succeeds when it is empty, so it works as
            /// an existence check.
            /// </summary>
            public virtual void TestTable(DBCon con)
			{
                using (OleDbDataReader reader = con.ExecReader("SELECT TOP 1 * FROM " + TableName))
                {
                    reader.Read();
                }
            }

            public virtual void TestView(DBCon con)
            {
                using (OleDbDataReader reader = con.ExecReader("SELECT TOP 1 * FROM " + ViewName))
                {
                    reader.Read();
                }
            }

			/// <summary>
			/// Example at root level: "CREATE TABLE tblItems(id INTEGER IDENTITY(1,1) PRIMARY
			/// KEY,idParent INTEGER,nType INTEGER NOT NULL,...)". Derived tables get no IDENTITY,
			/// because their id is copied from the base row.
			/// </summary>
			public void CreateTable(DBCon con)
			{
				StringBuilder sb = new StringBuilder("CREATE TABLE ");

				sb.Append(TableName);

				sb.Append('(');

				sb.Append("id INTEGER");

				if (_parent == null)
					sb.Append(" IDENTITY(1,1)");

				sb.Append(" PRIMARY KEY");

				foreach (ItemFieldMapping fm in _rgFields)
				{
					sb.Append(',');
					sb.Append(fm.Name);
					sb.Append(' ');
					sb.Append(fm.SQLDefinition);

					if (!fm.IsNullable)
						sb.Append(" NOT NULL");
				}

				sb.Append(')');

				con.ExecNonQuery(sb.ToString());

				AddForeignKeysAndIndexes(con);
			}

			/// <summary>
			/// Adds an index based on a column in the table, if you so desire.
			/// </summary>
			protected void CreateIndexOn(DBCon con, string strColumn)
			{
				con.ExecNonQuery("CREATE INDEX IX_" + strColumn + " ON " + TableName + " (" + strColumn + ")");
			}

			/// <summary>
			/// Example for a first-level derived adapter: "CREATE VIEW vwX AS SELECT
			/// tblItems.*,tblX.col FROM tblItems INNER JOIN tblX ON tblItems.id = tblX.id". Each
			/// view builds on the base view, so views must be created from the root downward.
			/// </summary>
			public void CreateView(DBCon con)
			{
				if (_parent == null)
					return;

				StringBuilder sb = new StringBuilder();

				sb.Append("CREATE VIEW ");
				sb.Append(ViewName);
				sb.Append(" AS SELECT ");

				sb.Append(BaseViewName);
				sb.Append(".*");

				foreach (ItemFieldMapping fm in _rgFields)
				{
					sb.Append(',');
					sb.Append(TableName);
					sb.Append('.');
					sb.Append(fm.Name);
				}

				sb.Append(" FROM ");

				sb.Append(BaseViewName);

				sb.Append(" INNER JOIN ");

				sb.Append(TableName);

				sb.Append(" ON ");
				
				sb.Append(BaseViewName);
				sb.Append(".id = ");
				sb.Append(TableName);
				sb.Append(".id");

				con.ExecNonQuery(sb.ToString());
			}

            public virtual void DropTableAndView(DBCon con)
            {
                DBCon.ExecuteNonQuery(string.Format("DROP TABLE {0}", TableName));

                DropView(con);
            }

            /// <summary>
            /// Only derived adapters have a view to drop.
            /// </summary>
            public virtual void DropView(DBCon con)
            {
                if (_parent != null) // no view for top level
                {
                    DBCon.ExecuteNonQuery(string.Format("DROP VIEW {0}", ViewName));
                }
            }

            public void DropNewTable(DBCon con)
            {
                DBCon.ExecuteNonQuery(string.Format("DROP TABLE new_{0}", TableName));
            }

			/// <summary>
			/// Same layout as CreateTable, but named new_{table} and without indexes or foreign
			/// keys. The root table also gets oldID, which holds each row's previous identifier so
			/// later steps can match rows.
			/// </summary>
			public void Create3IntTable(DBCon con)
			{
				StringBuilder sb = new StringBuilder("CREATE TABLE new_");

				sb.Append(TableName);

				sb.Append('(');

				sb.Append("id INTEGER");

				if (_parent == null)
					sb.Append(" IDENTITY(1,1)");

				sb.Append(" PRIMARY KEY");

				if (_parent == null)
					sb.Append(", oldID UNIQUEIDENTIFIER");

				foreach (ItemFieldMapping fm in _rgFields)
				{
					sb.Append(',');
					sb.Append(fm.Name);
					sb.Append(' ');
					sb.Append(fm.SQLDefinition);

					if (!fm.IsNullable)
						sb.Append(" NOT NULL");
				}

				sb.Append(')');

				con.ExecNonQuery(sb.ToString());
			}

			/// <summary>
			/// The root table must be filled first, because every other table takes its new ids
			/// from new_tblItems through oldID.
			/// </summary>
			public virtual void FillInt3Table(DBCon con)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("INSERT INTO new_");
				sb.Append(TableName);
				sb.Append(" SELECT ");
                
				if (_parent == null)
				{
					// Root rows are copied with their old ID moved into oldID. idParent is left
					// out here because it must point at new ids, which exist only after the
					// insert.
					sb.Append("ID as oldID");

					foreach (ItemFieldMapping fm in _rgFields)
					{
                        string strName = fm.Name;
                        if (strName != "idParent")
                        {
                            sb.Append(',');
                            sb.Append(strName);
                        }
					}

					sb.Append(" FROM ");

					sb.Append(TableName);

					con.ExecNonQuery(sb.ToString());

                    // Example: old row G1 has parent G0, and they receive new ids 5 and 3. t1
                    // matches G1 and t2 matches G0, so row 5 gets idParent = 3.
                    con.ExecNonQuery("UPDATE " +
                        " (new_tblItems t1 INNER JOIN tblItems ON t1.oldID = tblItems.ID)" +
                      " INNER JOIN new_tblItems t2 ON t2.oldID = tblItems.idParent" +
                      " SET t1.idParent = t2.ID");
                    
					return;
				}

				// Each derived row takes the new integer id of the root row whose oldID equals its
				// own old ID.
				sb.Append(" new_tblItems.ID AS ID");

				foreach (ItemFieldMapping fm in _rgFields)
				{
					sb.Append(',');
                    string strName = fm.Name;
                    // Two table-specific columns are rewritten during the copy: uid is filled from
                    // oldID, and idTargetLUID is reset to 0.
                    if (strName == "uid" && TableName == "tblItemGlogEntry")
                    {
                        sb.Append("oldID AS uid");
                    }
                    else if (strName == "idTargetLUID" && TableName == "tblItemReference")
                    {
                        sb.Append("0 AS idTargetLUID");
                    }
                    else
                    {
                        sb.Append(fm.Name);
                    }
				}

				sb.Append(" FROM new_tblItems, ");

                if (TableName == "tblItemReference")
                {
                    // Rows of tblItemReference and tblFolderReference are merged and copied
                    // together under the tblItemReference name.
                    sb.Append("(SELECT * FROM tblItemReference UNION SELECT * FROM tblFolderReference) AS tblItemReference");
                }
                else
                {
                    sb.Append(TableName);
                }

				sb.Append(" WHERE new_tblItems.oldID = ");
				sb.Append(TableName);
				sb.Append(".ID");

				con.ExecNonQuery(sb.ToString());
			}

			/// <summary>
			/// With ON DELETE CASCADE, deleting a base row removes the derived rows that share its
			/// id. At root level, deleting a row removes its children through idParent, and their
			/// children in turn.
			/// </summary>
			public void AddForeignKeysAndIndexes(DBCon con)
			{
				foreach (ItemFieldMapping fm in _rgFields)
				{
					if (fm.IsIndexed)
						CreateIndexOn(con, fm.Name);
				}

				if (_parent != null)
				{
					con.ExecNonQuery("ALTER TABLE " + TableName + " ADD CONSTRAINT FK_" + TableName + "_" + BaseTableName + "_id" + 
                        " FOREIGN KEY (id) REFERENCES " + BaseTableName + "(id) ON DELETE CASCADE");
				}
				else
				{
					con.ExecNonQuery("ALTER TABLE " + TableName + " ADD CONSTRAINT FK_" + TableName + "_" + TableName + "_idParent" + 
                        " FOREIGN KEY (idParent) REFERENCES " + TableName + " (id) ON DELETE CASCADE");
				}
			}

			/// <summary>
			/// Reads base columns first, then this adapter's own, the same order
			/// AddReadChildrenCommand selects them. iField must start at the column after ID. It
			/// advances for callback fields too, which are not read, so positions stay aligned. A
			/// database NULL is stored as a null property.
			/// </summary>
			public void ReadValues(OleDbDataReader reader, SharedItem item, ref int iField)
			{
				if (_parent != null)
					_parent.ReadValues(reader, item, ref iField);

				foreach (ItemFieldMapping fm in _rgFields)
				{
                    PropertyFieldMapping fmProp = fm as PropertyFieldMapping;

                    if (fmProp != null)
                    {
                        if (reader.IsDBNull(iField))
                        {
                            item.InternalSetProperty(fmProp.Prop, null);
                        }
                        else
                        {
                            object value = reader.GetValue(iField);

                            item.InternalSetProperty(fmProp.Prop, fm.GetValue(value));
                        }
                    }

					iField++;
				}
			}

			/// <summary>
			/// OleDb parameters are positional, so they are added in the same order as the column
			/// names. Example at root level: "INSERT INTO tblItems
			/// (idParent,nType,...,strDescription) VALUES (?,?,...,?)". A derived adapter with
			/// fields a and b gives "(id,a,b) VALUES (?,?,?)".
			/// </summary>
			private OleDbCommand CreateInsertCommand()
			{
				OleDbCommand cmd = new OleDbCommand();

				OleDbParameterCollection parms = cmd.Parameters;

				StringBuilder sb = new StringBuilder("INSERT INTO ");

				sb.Append(TableName);
				sb.Append(" (");

				bool fFirst = true;

				if (_parent != null)
				{
					sb.Append("id");
					parms.Add("id", OleDbType.Integer);

					fFirst = false;
				}

				foreach (ItemFieldMapping fm in _rgFields)
				{
					parms.Add(fm.Name, fm.DbType);
					
					if (fFirst)
					{
						fFirst = false;
					}
					else
					{
						sb.Append(',');
					}

					sb.Append(fm.Name);
				}

				sb.Append(") VALUES (");

				// fFirst is reset so that the placeholders follow the same comma rule as the
				// column names.
				if (_parent != null)
				{
					sb.Append('?');
					fFirst = false;
				}
				else
				{
					fFirst = true;
				}

				for (int i = 0; i < _rgFields.Count; i++)
				{
					if (fFirst)
					{
						fFirst = false;
						sb.Append('?');
					}
					else
					{
						sb.Append(",?");
					}
				}

				sb.Append(')');

				cmd.CommandText = sb.ToString();

				return cmd;
			}

			/// <summary>
			/// Base rows are written first through the recursion. At the root, DateShared is
			/// stamped before the insert, and the new identity becomes the item's id. Derived
			/// inserts run after that, so item.ID already holds the base row's id.
			/// </summary>
			public void Insert(DBCon con, SharedItem item)
			{
                if (_parent != null)
				{
					_parent.Insert(con, item);

				}
                else // root item must set creation date
                {
                    item.InternalSetProperty(ItemProperties.DateShared, item.ConnectionManager.ServerTime);
                }

				// The command is borrowed from a pool and handed back in the finally block, even
				// when every attempt fails.
				OleDbCommand cmd = _ccInsert.GetCommand(con);

                try
                {
                    OleDbParameterCollection parms = cmd.Parameters;

                    int i = 0;

                    if (_parent != null)
                        parms[i++].Value = (int)item.ID.ID;

                    foreach (ItemFieldMapping fm in _rgFields)
                    {
                        OleDbParameter op = parms[i++];

                        fm.SetParameterValue(op, item);
                    }

                    cmd.Connection = con.Con;

                    // Up to five tries, sleeping 10, 20, 30, 40 and 50 ms after each failure. If
                    // all five fail the last error is thrown and the item is left unwritten.
                    for (int ncAttempts = 1; ncAttempts <= 5; ncAttempts++)
                    {
                        try
                        {
                            cmd.ExecuteNonQuery();
                            break;
                        }
                        catch (Exception)
                        {
                            if (ncAttempts == 5)
                                throw;

                            System.Threading.Thread.Sleep(10 * ncAttempts); // sleep a little longer each attempt
                        }
                    }
                }
                finally
                {
                    _ccInsert.ReleaseCommand(cmd);
                }

                if (_parent == null)
				{
                    // Read on the same connection right after the insert, so it returns the id
                    // just generated for this row.
                    ItemIDValue val = (ItemIDValue)con.ExecScalar("SELECT @@IDENTITY");

                    item.SetLocalID(val);
				}
			}

            /// <summary>
            /// Each column is preceded by a comma because the caller has already written "ID". Base
            /// columns come first, to match ReadValues.
            /// </summary>
            protected void AddReadChildrenCommand(StringBuilder sb)
            {
                if (_parent != null)
                    _parent.AddReadChildrenCommand(sb);

                foreach (ItemFieldMapping fm in _rgFields)
                {
                    sb.Append(',');
                    sb.Append(fm.Name);
                }
            }

			/// <summary>
			/// rgIds needs at least one element, since the list always starts with one placeholder.
			/// Example with three ids: "ID in ( ?, ?, ? )". The parameters are the parent id, then
			/// the ids in list order.
			/// </summary>
			public OleDbCommand CreateReadSpecificChildrenCommand(ItemUID idParent, ArrayList rgIds)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("SELECT ");

				sb.Append("ID");

                AddReadChildrenCommand(sb);

				sb.Append(" FROM ");
				sb.Append(ViewName);
				sb.Append(@" WHERE idParent = ?");

				sb.Append(@" AND ID in ( ?");
				for (int i = 0; i < rgIds.Count - 1; i++)
					sb.Append(", ?");
				sb.Append(" )");

				OleDbCommand cmd = new OleDbCommand(sb.ToString());

				cmd.Parameters.Add(null, OleDbType.Integer).Value = (int)idParent.ID;

				foreach (ItemLID id in rgIds)
				{
					cmd.Parameters.Add(null, OleDbType.Integer).Value = (int)id.ID;
				}

				return cmd;
			}

			/// <summary>
			/// No parameter is added, so the caller must supply the parent id for the single
			/// placeholder.
			/// </summary>
			public OleDbCommand CreateUnfilledReadChildrenCommand()
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("SELECT ");

				sb.Append("ID");

                AddReadChildrenCommand(sb);

				sb.Append(" FROM ");
				sb.Append(ViewName);
				sb.Append(@" WHERE idParent = ?");

				OleDbCommand cmd = new OleDbCommand(sb.ToString());

				return cmd;
			}

			/// <summary>
			/// The pooled command has one parameter, the parent id. It must be returned through
			/// ReleaseReadChildrenCommand.
			/// </summary>
			public OleDbCommand GetReadChildrenCommand(DBCon con, SharedItem item)
			{
				OleDbCommand cmd = _ccReadChildren.GetCommand(con);

				cmd.Parameters[0].Value = (int)item.ID.ID;

				return cmd;
			}

			public void ReleaseReadChildrenCommand(OleDbCommand cmd)
			{
				_ccReadChildren.ReleaseCommand(cmd);
			}

			private OleDbCommand CreateReadChildrenCommand()
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("SELECT ID");

                AddReadChildrenCommand(sb);

				sb.Append(" FROM ");
				sb.Append(ViewName);
				sb.Append(@" WHERE idParent = ?");

				OleDbCommand cmd = new OleDbCommand(sb.ToString());

				cmd.Parameters.Add(null, OleDbType.Integer);

				return cmd;
			}

			/// <summary>
			/// Writes only marked property columns, through the view, so one statement covers base
			/// and derived columns. Example: a Description change marks Description and
			/// DateModified, giving "UPDATE vwX SET dateModified=?,strDescription=? WHERE ID=?".
			/// When nothing is marked, no SQL runs.
			/// </summary>
			public void PersistChanges(DBCon con, SharedItem item)
			{
				ArrayList rgParams = new ArrayList();
				
				AddUpdateParameters(rgParams, item);

				if (rgParams.Count == 0)
					return;
				
				using (OleDbCommand cmd = new OleDbCommand())
				{
					StringBuilder sb = new StringBuilder();

					sb.Append("UPDATE ");
					sb.Append(ViewName);
					sb.Append(" SET ");

					for (int i = 0; i < rgParams.Count; i++)
					{
						OleDbParameter p = (OleDbParameter)rgParams[i];

						if (i != 0)
							sb.Append(',');

						sb.Append(p.ParameterName);
						sb.Append("=?");

						cmd.Parameters.Add(p);
					}

					sb.Append(" WHERE ID=?");
					cmd.Parameters.Add(null, OleDbType.Integer).Value = (int)item.ID.ID;

					cmd.CommandText = sb.ToString();
					cmd.Connection = con.Con;

					cmd.ExecuteNonQuery();
				}
			}

			/// <summary>
			/// Callback fields such as idParent and nType are never updated; only changed property
			/// fields are. Base fields come first.
			/// </summary>
			public void AddUpdateParameters(ArrayList rgParams, SharedItem item)
			{
				if (_parent != null)
					_parent.AddUpdateParameters(rgParams, item);

				foreach (ItemFieldMapping fm in _rgFields)
				{
					PropertyFieldMapping fm2 = fm as PropertyFieldMapping;

					if (fm2 != null && item.IsChanged(fm2.Prop))
					{
						OleDbParameter p = new OleDbParameter(fm.Name, fm.DbType);

						fm.SetParameterValue(p, item);

						rgParams.Add(p);
					}
				}
            }

            /// <summary>
            /// The base adapter creates no item and returns null.
            /// </summary>
            public virtual SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
            {
				return null;
            }

            public System.Collections.ICollection FieldMappings
            {
                get { return _rgFields; }
            }

			protected void AddField(ItemFieldMapping mapping)
			{
				_rgFields.Add(mapping);
			}

            protected void AddCallbackField(string strName, string strSQLType, string strSQLExtra, bool fNullable, bool fIndexed, OleDbType type, CallbackFieldMapping.SetParameterValueCallback callback)
            {
                AddField(new CallbackFieldMapping(strName, strSQLType, strSQLExtra, fNullable, fIndexed, type, callback));
            }

            protected void AddCallbackField(string strName, string strSQLType, bool fNullable, bool fIndexed, OleDbType type, CallbackFieldMapping.SetParameterValueCallback callback)
            {
                AddField(new CallbackFieldMapping(strName, strSQLType, null, fNullable, fIndexed, type, callback));
            }

            protected void AddPropertyField(string strName, ItemProperties prop, string strSQLType, bool fNullable, bool fIndexed)
            {
                AddField(new PropertyFieldMapping(strName, prop, strSQLType, fNullable, fIndexed));
            }

            protected void AddRelatedField(string strName, ItemProperties prop, RelatedField field)
            {
                AddField(new IndexedItemFieldMapping(strName, prop, field));
            }

            protected void AddPropertyField(string strName, ItemProperties prop, string strSQLType, string strSQLExtra, bool fNullable, bool fIndexed)
            {
                AddField(new PropertyFieldMapping(strName, prop, strSQLType, strSQLExtra, fNullable, fIndexed));
            }

			protected ItemFieldMapping GetField(int iField)
			{
				return _rgFields[iField] as ItemFieldMapping;
			}

            public virtual ItemTypes TypeValue
            {
                get { return ItemTypes.Item; }
            }
        }

        /// <summary>
        /// The root adapter. Adapter returns it for this class, and an override of Adapter decides
        /// which table chain Insert and PersistChanges use.
        /// </summary>
        internal static SQLAdapter AdapterInstance = new SQLAdapter(null);

        protected virtual SQLAdapter Adapter
        {
            get { return AdapterInstance; }
        }

		internal SharedItem AddToDatabase(DBCon con)
		{
			Adapter.Insert(con, this);

			return this;
		}

        internal virtual bool Search(ISearchQuery query, XmlTextWriter xtw, ArrayList rgUnwrittenAncestors)
        {
            return false;
        }

        protected virtual void AddCustomInsertParams(OleDbParameterCollection parms)
        {
        }

        /// <summary>
        /// Found the same way as MyUserSettings, by recursing through a parent that must be a
        /// SharedItem.
        /// </summary>
        public virtual ConnectionManager ConnectionManager
        {
            get { return (ParentFolder as SharedItem).ConnectionManager; }
        }
    }
}
