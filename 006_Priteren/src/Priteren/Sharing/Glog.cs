/*
 * Holds the glog entries of one Membership and the highest modification count seen per author.
 * Children are cached by local id in ChildCache, while two tables are rebuilt lazily from the
 * database and held only through weak references: ChildMap, keyed by entry id, and UserModCounts,
 * keyed by user id. Both loaders take the lock a second time and recheck before querying, and they
 * reuse any instance already cached instead of creating a duplicate. The nested SQLAdapter adds
 * the cMod column and keeps a pooled command that reads a single entry from the glog entry view.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Text;
using System.Web;

using Grouper.Network;

using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
	//
	// Glog - has a set of GlogEntries as children
	//
	// in memory - list = memberwise
	//           - recent = all memberwise
	// 

	public class Glog : ContainerItem, IContainGlogEntries
	{
		public const int NUM_GLOG_ENTRIES = 100;

		/// <summary>
		/// Maps ItemLID to child items; every loader below takes its StrongDictionary into a local
		/// first, so cached instances are matched against database rows from one fixed snapshot.
		/// </summary>
		internal WeakDictionary ChildCache = new WeakDictionary();

		/// <summary>
		/// Weak targets let the loaded tables be collected; a null target on the next read makes
		/// the property query the database again.
		/// </summary>
		private WeakReference _wrUserModCounts = new WeakReference(null, false);
		private WeakReference _wrEntries = new WeakReference(null, false);

		/// <summary>
		/// Built from a database row; any parent that is not a Membership raises
		/// NotSupportedException.
		/// </summary>
		protected Glog(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader) 
			: base(parent, mapResultSet, reader)
		{
			if (!(parent is Membership))
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// A new glog starts with a mod count of 0 so that ModCount can cast the property to int.
		/// </summary>
		protected Glog(ContainerItem parent, Hashtable mapResultSet) 
			: base(parent, mapResultSet, "glog")
		{
			if (!(parent is Membership))
			{
				throw new NotSupportedException();
			}
			this.InternalSetProperty(ItemProperties.GlogModCount, 0);
		}


		public static Glog CreateNew(
			DBCon con,
			ContainerItem parent,
			Hashtable mapResultSet)
		{
			return (Glog)new Glog(parent, mapResultSet).AddToDatabase(con); 
		}

		/// <summary>
		/// Items that are not GlogEntry are ignored without error; reading ChildMap here may first
		/// load the recent entries from the database.
		/// </summary>
		public override void AddChild(SharedItem item)
		{
			lock (this)
			{
				GlogEntry entry = item as GlogEntry;
				if (entry == null)
				{
					return;
				}

				ItemLID lid = (ItemLID)item.ID;

				ChildCache[lid] = item;
				ChildMap[lid] = item;

				entry.UpdateModCount();
			}
		}

		/// <summary>
		/// Returns the cached instance when the row's id is already in the snapshot, creates one
		/// through the GlogEntry adapter otherwise, and returns null when no row matches.
		/// </summary>
		private SharedItem ReadChild(ItemLID idChild)
		{
			lock (this)
			{
				IDictionary childMap = ChildCache.StrongDictionary;
				SharedItem childItem = null;

				using (DBCon con = DBCon.GetConnection())
				{
					SharedItem.SQLAdapter adapter = ItemTypeCollection.Get(ItemTypes.GlogEntry);
					// The command comes from this glog's own pool, so it has to go back to that
					// pool in the finally below.
					OleDbCommand cmd = AdapterInstance.GetReadChildCommand(con, idChild);
					try
					{
						using (OleDbDataReader reader = cmd.ExecuteReader())
						{
							if (reader.Read())
							{
								//
								// Determine if we have the appropriate subitem
								// 

								ItemLID lid = new ItemLID(reader.GetInt32(reader.GetOrdinal("ID")));

								if ((childItem = (SharedItem)childMap[lid]) == null)
								{
									// 
									// List contains the specified ID, but we dont yet
									// have the specific child in memory
									//
									childItem = adapter.CreateSharedItem(this, null, reader);
									// A newly read child is cached but not placed in ChildMap.
									if (childItem != null)
									{
										// 
										// Sub items are usually cached in memory; weak
										// refrences are kept at the list level.  All
										// lists are cached in memory per session too
										//
										ChildCache[(ItemLID)childItem.ID] = childItem;

										//
										// sub items are not added; they will be happy
										// to remove themselves and place a weakref in
										// the childmap
										// 
									}
								}
							}
						}
					}
					finally
					{
						AdapterInstance.ReleaseReadChildCommand(cmd);
					}
				}
			
				return childItem;
			}
		}

		
		internal override Hashtable ChildMap
		{
			get
			{
				// Fast path without the lock; the same check is repeated under the lock because
				// another thread may have built the table in the meantime.
				Hashtable resultSet = (Hashtable)_wrEntries.Target;
				if (resultSet != null) 
				{
					return resultSet;
				}

				lock (this)
				{
					resultSet = (Hashtable)_wrEntries.Target;
					if (resultSet != null) 
					{
						return resultSet;
					}

					IDictionary childMap = ChildCache.StrongDictionary;
	
					using (DBCon con = DBCon.GetConnection())
					{
						resultSet = new Hashtable();
						GlogEntry.SQLAdapter adapter = (GlogEntry.SQLAdapter)ItemTypeCollection.Get(ItemTypes.GlogEntry);
						OleDbCommand cmd = adapter.GetReadRecentChildrenCommand(con, this);

						try
						{
							cmd.Connection = con.Con;
							using (OleDbDataReader reader = cmd.ExecuteReader())
							{
								int childIDIndex = reader.GetOrdinal("ID");
								while (reader.Read())
								{
									ItemLID lid = new ItemLID(reader.GetInt32(childIDIndex));

									// An entry that is already in memory is linked to the new
									// result set instead of being created again, so each id keeps
									// a single instance.
									SharedItem item = (SharedItem)childMap[lid];
									if (item == null)
									{
										item = adapter.CreateSharedItem(this, resultSet, reader);
										if (item != null)
										{
											ChildCache[(ItemLID)item.ID] = item;
										}
									}
									else
									{
										item.AddResultSetRef(resultSet);
									}

									if (item != null)
									{
										resultSet[(ItemLID)item.ID] = item;
									}
								}
							}
						}
						catch (Exception)
						{
							throw;
						}
						finally
						{
							adapter.ReleaseReadRecentChildrenCommand(cmd);
						}
	

					}

					// Only the caller's returned reference keeps the table alive after this point.
					_wrEntries.Target = resultSet;
					return resultSet;
				}
			}
		}


		public override SharedItem GetChild(ItemLID idChild)
		{
			lock (this)
			{
				// A key can be present while its value reads null, and that case falls through to
				// the database read.
				if (ChildCache.Contains(idChild)) 
				{

					SharedItem childContainer = (SharedItem)ChildCache[idChild];

					if (childContainer != null)
					{
						return childContainer;
					}
				} 

				return ReadChild(idChild);
			}
		}

	
		public override bool HasChild(ItemLID id)
		{
			lock (this)
			{
				if (ChildCache.Contains(id)) 
				{
					return true;
				}

				// A hit here also adds the child to ChildCache through ReadChild.
				if (ReadChild(id) != null)
				{
					return true;
				}

				return false;
			}
		}
		
		public override int CountChildren
		{
			get
			{
				lock (this)
				{
					// When the weakly held children table is alive, its count is returned without
					// a query; otherwise the count covers only rows that are not deleted.
					Hashtable resultSet = (Hashtable)_wrChildren.Target;
					if (resultSet != null) 
					{
						return resultSet.Count;
					}


					return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM vwItemGlogEntry WHERE idParent = ? and fDeleted = 0", ID.ID);
				}
			}
		}

		//
		// GlogModCount management 
		//
	
		internal void UpdateUserModCount(GlogEntry glogEntry)
		{
			// The glog's DateModified is updated before any count changes. For the owner, the
			// glog's own count only ever rises: with ModCount 5, an entry at 7 sets 7, and an
			// entry at 3 leaves 5 in place.
			lock (this)
			{
				Touch();

				if (glogEntry.AuthorID == this.Owner.ID)
				{
					if (this.ModCount < glogEntry.ModCount)
					{
						this.SetProperty(ItemProperties.GlogModCount, glogEntry.ModCount);
					}
				}
				else
				{
					Hashtable userModCounts = this.UserModCounts;
					GlogModCount glogModCount = (GlogModCount)userModCounts[glogEntry.AuthorID];
					// The first entry seen from an author creates that author's GlogModCount row
					// and stores it under the user id.
					if (glogModCount == null)
					{
						using (DBCon con = DBCon.GetConnection())
						{
							// create a glogModCount entry for this user
							glogModCount = GlogModCount.CreateNew(con, this, userModCounts, glogEntry.AuthorID, glogEntry.ModCount);
							userModCounts[glogModCount.UserID] = glogModCount;
						}
					}
					else
					{
						glogModCount.UpdateModCount(glogEntry.ModCount);
					}
				}
			}
		}

		public System.Collections.ICollection ModCounts
		{
			get { return this.UserModCounts.Values; }
		}

		internal System.Collections.Hashtable UserModCounts
		{
			get
			{
				// Same double-checked lazy load as ChildMap, except the result is keyed by each
				// GlogModCount's UserID rather than by item id.
				Hashtable resultSet = (Hashtable)_wrUserModCounts.Target;
				if (resultSet != null) 
				{
					return resultSet;
				}

				lock (this)
				{
					resultSet = (Hashtable)_wrUserModCounts.Target;
					if (resultSet != null) 
					{
						return resultSet;
					}

					// get current contents of the WeakDictionary into memory
					IDictionary childMap = ChildCache.StrongDictionary;
	
					using (DBCon con = DBCon.GetConnection())
					{
						//
						// We need to reconcile glogentries loaded in memory
						// with the glogentries specified in the memberwise
						// family
						//

						resultSet = new Hashtable();
						SharedItem.SQLAdapter adapter = ItemTypeCollection.Get(ItemTypes.GlogModCount);
						OleDbCommand cmd = adapter.GetReadChildrenCommand(con, this); 

						try
						{
							using (OleDbDataReader reader = cmd.ExecuteReader())
							{
								while (reader.Read())
								{
									ItemLID lid = new ItemLID(reader.GetInt32(reader.GetOrdinal("ID")));

									SharedItem item = (SharedItem)childMap[lid];
									if (item == null)
									{
										item = adapter.CreateSharedItem(this, resultSet, reader);
										if (item != null)
										{
											ChildCache[(ItemLID)item.ID] = item;
										}
									}
									else
									{
										item.AddResultSetRef(resultSet);
									}

									if (item != null)
									{
										GlogModCount glogModCount = (GlogModCount)item;
										resultSet[glogModCount.UserID] = glogModCount;
									}
								}
							}
						}
						finally
						{
							adapter.ReleaseReadChildrenCommand(cmd);
						}
					}

					this._wrUserModCounts.Target = resultSet;

					return resultSet;
				}
			}
		}

		internal void Touch()
		{
			lock (this)
			{
				// Uses the sharing manager's server time rather than the local clock.
				SetProperty(ItemProperties.DateModified, this.SharingManager.ServerTime);
			}
		}

		public int ModCount
		{
			get { return (int)GetProperty(ItemProperties.GlogModCount); }
		}

		public void ResetModCount(int cMod)
		{
			lock (this)
			{
				// Can only lower the count: with ModCount 9, cMod 4 gives 4, while cMod 12 leaves
				// 9.
				SetProperty(ItemProperties.GlogModCount, Math.Min(ModCount, cMod));
			}
		}
		
		public override string Name
		{
			get 
			{ 
				return "glog";
			}
		}

		public override string XmlName
		{
			get
			{
				return "glog";
			}
		}

		public override UserSettings MyUserSettings
		{
			get
			{
				// The glog's grandparent folder must be a UserSettings, or the cast throws.
				return (UserSettings)this.ParentFolder.ParentFolder;
			}
		}
	
		public override User Owner
		{
			get
			{
				return this.MyUserSettings.User;
			}
		}

		public override ConnectionManager ConnectionManager
		{
			get { return MyUserSettings.ConnectionManager; }
		}
	
		protected override SharedItem.SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		public Glog MyGlog
		{
			get { return this;}
		}


		/// <summary>
		/// Linear scan over Children that returns null when no entry has the given UID.
		/// </summary>
		public GlogEntry FindEntry(Guid idChild)
		{
			foreach (SharedItem item in this.Children)
			{
				GlogEntry entry = item as GlogEntry;
				if (entry != null && entry.UID == idChild)
				{
					return entry;
				}
			}
			return null;
		}


		/// <summary>
		/// Chained to the SharedItem adapter as its parent adapter.
		/// </summary>
		internal static SQLAdapter		AdapterInstance = new SQLAdapter(SharedItem.AdapterInstance); 
		internal class SQLAdapter : SharedItem.SQLAdapter
		{
			CommandCollection	_ccReadChild;

			public SQLAdapter(SharedItem.SQLAdapter parent)
				: base(parent)
			{
				_ccReadChild = new CommandCollection(new CommandCollection.CreateCommandCallback(this.CreateReadChildCommand));
			}
	
			protected override void CreateFields()
			{
				// Maps the cMod INTEGER column to the GlogModCount property.
				AddPropertyField(
					"cMod", 
					ItemProperties.GlogModCount, 
					"INTEGER", 
					false, 
					false);
			}

			public override string Name
			{
				get { return "ItemGlog"; }
			}

			public override ItemTypes TypeValue
			{
				get { return ItemTypes.Glog; }
			}

			
			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				return new Glog(parent, mapResultSet, reader);
			}

			/// <summary>
			/// Hands out a pooled command with the id already bound; callers must return it through
			/// ReleaseReadChildCommand.
			/// </summary>
			public OleDbCommand GetReadChildCommand(DBCon con, ItemLID lid)
			{
				OleDbCommand cmd = _ccReadChild.GetCommand(con);
				cmd.Parameters[0].Value = (int)lid.ID;
				return cmd;
			}

			public void ReleaseReadChildCommand(OleDbCommand cmd)
			{
				_ccReadChild.ReleaseCommand(cmd);
			}

			private OleDbCommand CreateReadChildCommand()
			{
				StringBuilder sbCmd = new StringBuilder();

				// The children are glog entries, so their view is read.
				sbCmd.Append("SELECT * FROM ");
				sbCmd.Append(ItemTypeCollection.Get(ItemTypes.GlogEntry).ViewName);
				sbCmd.Append(" WHERE ID = ?");

				OleDbCommand cmd = new OleDbCommand(sbCmd.ToString());
				cmd.Parameters.Add(null, OleDbType.Integer);

				return cmd;
			}
		}
	}
}
