/*
 * Keeps a modification count for each user's glog edits and spreads those counts between hosts, so
 * a host that is behind can search for what it lacks. GlogEntry items hold author, deleted flag,
 * text and a mod count, and each real change through their setters runs UpdateModCount, which
 * touches the entry and its glog. GlogModCount items sit under a Glog and record the count known
 * for one other user. GlogPropagator sends the owner's and members' counts as glog-sync XML and
 * queues each sender that reports newer counts. It then runs one GlogQuery search at a time, aimed
 * at the sender with the largest total gap.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Text;
using System.Threading;
using System.Xml;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
	/// <summary>
	/// An entry in a glog that can hold child entries and shared items. Its uid is a Guid kept
	/// apart from the database ID, and it is written both to XML and to the uid column.
	/// </summary>
	public class GlogEntry : ContainerItem, IContainGlogEntries
	{
		/// <summary>
		/// Set once in either constructor and never changed; FindEntry matches on it.
		/// </summary>
		private Guid _uid;

		/// <summary>
		/// Load path used by the adapter. The parent must be a Glog or another GlogEntry, otherwise
		/// NotSupportedException is thrown, and the row must have a uid column holding a Guid.
		/// </summary>
		protected GlogEntry(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			: base(parent, mapResultSet, reader)
		{
			if(!(parent is Glog) && !(parent is GlogEntry))
				throw new NotSupportedException();

            _uid = (Guid) reader["uid"];
		}

		/// <summary>
		/// Build path for new rows. Properties are seeded with InternalSetProperty rather than the
		/// public setters, so no touch or mod-count update runs before the item is in the database.
		/// </summary>
		protected GlogEntry(ContainerItem parent, Hashtable mapResultSet, Guid uid, string name, string text, DateTime dateCreated, UserID idAuthor, bool fDeleted, int cMod)
			: base(parent, mapResultSet, name)
		{
			_uid = uid;

			InternalSetProperty(ItemProperties.DateCreated, dateCreated);
			InternalSetProperty(ItemProperties.GlogEntryDeleted, fDeleted);
			InternalSetProperty(ItemProperties.Description, text);
            InternalSetProperty(ItemProperties.GlogEntryAuthor, idAuthor.Value);
            InternalSetProperty(ItemProperties.GlogModCount, cMod);
		}

		public static GlogEntry CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet, string name, string text, UserID idAuthor)
		{
            // A fresh entry gets a new Guid, the connection manager's server time as its creation
            // date, Deleted false and a mod count of 0.
            GlogEntry entryNew = new GlogEntry(parent, mapResultSet, Guid.NewGuid(), name, text, parent.ConnectionManager.ServerTime, idAuthor, false, 0);
			return (GlogEntry) entryNew.AddToDatabase(con);
		}

        public static GlogEntry CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet, Guid uid, string name, string text, DateTime dateCreated, UserID idAuthor, bool fDeleted, int cMod)
        {
            // Takes every value from the caller, including uid, creation date and mod count, so an
            // entry's identity and count are stored exactly as given.
            GlogEntry entryNew = new GlogEntry(parent, mapResultSet, uid, name, text, dateCreated, idAuthor, fDeleted, cMod);
            return (GlogEntry) entryNew.AddToDatabase(con);
        }

		public static GlogEntry CreateNew(DBCon con, ContainerItem parent, string name, string text, UserID idAuthor)
		{
			// Overloads without a result-set map use the parent's ChildMap.
			Hashtable mapResultSet = parent.ChildMap;
			return CreateNew(con, parent, mapResultSet, name, text, idAuthor);
		}

		public static GlogEntry CreateNew(DBCon con, ContainerItem parent, Guid uid, string name, string text, DateTime dateCreated, UserID idAuthor, bool fDeleted, int cMod)
		{
			Hashtable mapResultSet = parent.ChildMap;
			return CreateNew(con, parent, mapResultSet, uid, name, text, dateCreated, idAuthor, fDeleted, cMod);
        }

        public void Search(string strQuery)
		{
		}

		/// <summary>Searches all of the shared items under this glog entry for a reference to a specific item</summary>
        public SharedItemReference FindItemReference(UserID idOwner, ItemLUID idTarget)
		{
			// Checks only the direct children and returns the first reference whose target owner
			// and target ID both match, or null.
			foreach(SharedItem item in this.Children)
			{
				
                SharedItemReference sir = item as SharedItemReference;
				if(null != sir && sir.TargetOwnerID == idOwner && sir.TargetID == idTarget)
					return sir;
			}
			return null;
		}

		/// <summary>Searches all of the glog entries under this glog entry for a glog entry with the specified uid</summary>
		public GlogEntry FindEntry(Guid idChild)
		{
			foreach(SharedItem item in this.Children)
			{
                // Direct children only; items that are not GlogEntry are skipped.
                GlogEntry ge = item as GlogEntry;
				if(null != ge && ge.UID == idChild)
					return ge;
			}
			return null;
		}

        public override void AddChild(SharedItem item)
        {
            // A child entry bumps its own mod count. Any other item counts as an edit of this
            // entry.
            base.AddChild(item);
            if (item is GlogEntry)
                ((GlogEntry)item).UpdateModCount();
            else
                UpdateModCount();
        }

        public void RemoveChild(SharedItem item)
        {
            base.RemoveChild(item);
            UpdateModCount();
        }

        /// <summary> Marks all glog entries below this one as deleted. </summary>
        public void DeleteDescendants()
        {
            // Recursive: each child entry is marked deleted, then its own children are handled;
            // this entry itself is not marked. The Deleted setter runs UpdateModCount only for
            // entries not already deleted, while deleted ones are still recursed into.
            foreach(SharedItem item in this.Children)
            {
                GlogEntry ge = item as GlogEntry;
                if(null != ge)
                {
                    ge.Deleted = true;
                    ge.DeleteDescendants();
                }
            }
        }

        /// <summary> Returns the UserID of the author of the entry. </summary>
        public UserID AuthorID
        {
            // The author is stored as the integer value of the UserID and wrapped in a new UserID
            // on each read.
            get { return new UserID((int) GetProperty(ItemProperties.GlogEntryAuthor)); }
        }

        /// <summary> Gets/sets whether the glog entry has been deleted (this isn't a full delete; we
        /// need to keep track of the fact that it has been deleted so it can be synced across. </summary>
        public bool Deleted
        {
            get { return (bool) GetProperty(ItemProperties.GlogEntryDeleted); }
            set
            {
                // The equality checks in these setters keep an unchanged assignment from touching
                // the item or bumping mod counts.
                if (Deleted == value)
                    return;

                SetProperty(ItemProperties.GlogEntryDeleted, value);
                UpdateModCount();
            }
        }

        /// <summary> Returns the description of this glog entry. </summary>
        public override string Description
        {
            get { return FormatProperty(ItemProperties.Description); }
            set
            {
                if (Description == value)
                    return;

                SetProperty(ItemProperties.Description, value);
                UpdateModCount();
            }
        }

        /// <summary> Gets/sets the text of the glog entry. </summary>
        public string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                if (Name == value)
                    return;

                SetProperty(ItemProperties.First, value);
                UpdateModCount();
            }
        }

        /// <summary> Gets/sets the date the entry was created. </summary>
        public DateTime DateCreated
        {
            get { return (DateTime) GetProperty(ItemProperties.DateCreated); }
            set
            {
                if (DateCreated == value)
                    return;
                SetProperty(ItemProperties.DateCreated, value);
                UpdateModCount();
            }
        }

        /// <summary>Gets/sets the mod count for this item, which tells when the item was last edited and the total edits made to it.</summary>
        public int ModCount
        {
            get { return (int)GetProperty(ItemProperties.GlogModCount); }
            set
            {
                if (ModCount == value)
                    return;
                // Unlike the other setters, this one stores the count without calling
                // UpdateModCount, so it neither touches the item nor notifies the glog.
                SetProperty(ItemProperties.GlogModCount, value);
            }
        }

        /// <summary>
        /// Records an edit in three steps. It first sets DateModified and calls the glog's Touch.
        /// Only when the entry's author owns the glog does it set this entry's count to the glog's
        /// count plus one, so a glog at 41 gives 42. Finally it passes the entry to the glog's
        /// UpdateUserModCount. The glog comes from MyGlog, so the entry must sit under a chain of
        /// glog containers.
        /// </summary>
        internal void UpdateModCount()
        {
            Touch();

            Glog glog = this.MyGlog;
            if(AuthorID == glog.Owner.ID)
                SetProperty(ItemProperties.GlogModCount, glog.ModCount + 1);

            glog.UpdateUserModCount(this);
        }

        private void Touch()
        {
            // The lock covers only this item's DateModified write; the glog's Touch runs outside
            // it.
            lock (this)
            {
                SetProperty(ItemProperties.DateModified, this.SharingManager.ServerTime);
            }
            this.MyGlog.Touch();
        }

		protected override void WriteAttributes(XmlTextWriter xtw)
		{
			base.WriteAttributes(xtw);
			// Adds the uid so the XML form carries the Guid that identifies the entry.
			xtw.WriteAttributeString("uid", UID.ToString());
		}

		#region " Public Properties"

		public Guid UID
		{
            get { return _uid; }
		}
        
        public override string XmlName
		{
            get { return "glog-entry"; }
		}

		public Glog MyGlog
		{
			get
			{
                // Walks up through parents that contain glog entries. Returns null when the parent
                // is not such a container or is this entry itself.
                IContainGlogEntries icge = ParentFolder as IContainGlogEntries;
				if(null == icge || (icge == this))
					return null;
				return icge.MyGlog;
			}
		}

        public static Hashtable GetChildren(ArrayList glogEntries)
        {
            // Maps each entry's ID to its Children collection; if entries share an ID, only the
            // last one's children are kept.
            Hashtable mapChildren = new Hashtable();
            foreach (GlogEntry entry in glogEntries)
            {
                mapChildren[entry.ID] = entry.Children;
            }
            return mapChildren;
        }
        #endregion

		protected override SharedItem.SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		/// <summary>
		/// Storage description for rows of the ItemGlogEntry table, layered on the shared item
		/// adapter.
		/// </summary>
		internal class SQLAdapter : SharedItem.SQLAdapter
		{
			private CommandCollection _ccReadRecentChildren;

			public SQLAdapter(SharedItem.SQLAdapter parent)
				: base(parent)
			{
                // The read-recent-children command is built by callback and handed out per
                // connection through a CommandCollection.
                _ccReadRecentChildren = new CommandCollection(new CommandCollection.CreateCommandCallback(this.CreateReadRecentChildrenCommand));
            }

			protected override void CreateFields()
			{
                AddPropertyField("idAuthor",    ItemProperties.GlogEntryAuthor,     "INTEGER",          false, false);
                AddPropertyField("fDeleted",    ItemProperties.GlogEntryDeleted,    "BIT",              false, false);
                AddPropertyField("cMod",        ItemProperties.GlogModCount,        "INTEGER",          false, false);

                // uid is filled by callback rather than from an item property, because the Guid
                // lives in the _uid field.
                AddCallbackField("uid", "UNIQUEIDENTIFIER", false, true, OleDbType.Guid, new CallbackFieldMapping.SetParameterValueCallback(this.SetUidParameterValue));
            }

            private void SetUidParameterValue(OleDbParameter param, SharedItem item)
            {
                GlogEntry ge = item as GlogEntry;
                // Items that are not glog entries leave the parameter untouched.
                if (ge == null) return;
                param.Value = ge.UID;
            }

			public override string Name
			{
				get { return "ItemGlogEntry"; }
			}

			public override ItemTypes TypeValue
			{
				get { return ItemTypes.GlogEntry; }
			}

			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				return new GlogEntry(parent, mapResultSet, reader);
			}

            private OleDbCommand CreateReadRecentChildrenCommand()
            {
                StringBuilder sb = new StringBuilder();
                // The query text is 'SELECT  ID', then the columns that AddReadChildrenCommand
                // appends, then FROM the view WHERE idParent = ?. The single positional parameter
                // is the parent's integer ID.
                sb.Append("SELECT  ID");
                this.AddReadChildrenCommand(sb);
                sb.Append(" FROM ");
                sb.Append(ViewName);
                sb.Append(" WHERE idParent = ?");
                OleDbCommand cmd = new OleDbCommand(sb.ToString());
                cmd.Parameters.Add(null, OleDbType.Integer);
                return cmd;
            }
            public OleDbCommand GetReadRecentChildrenCommand(DBCon con, SharedItem item)
            {
                OleDbCommand cmd = _ccReadRecentChildren.GetCommand(con);
                // The parent's ID is cast to int to fit the Integer parameter.
                cmd.Parameters[0].Value = (int)item.ID.ID;
                return cmd;
            }
            public void ReleaseReadRecentChildrenCommand(OleDbCommand cmd)
            {
                // Pairs with GetReadRecentChildrenCommand and hands the command back to the
                // collection.
                _ccReadRecentChildren.ReleaseCommand(cmd);
            }
		}
		/// <summary>
		/// Static adapter chained to the base adapter. 'new' hides SharedItem.AdapterInstance, so
		/// the Adapter property returns this one.
		/// </summary>
		new internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedItem.AdapterInstance);
    }

	/// <summary>
	/// A per-user record under a Glog that holds the mod count known for that user. Its name is the
	/// UserID string.
	/// </summary>
	public class GlogModCount : SharedItem, IBrowseItem
	{
		protected GlogModCount(Glog parent, Hashtable mapResultSet, OleDbDataReader reader)
			: base(parent, mapResultSet, reader)
		{
		}

		protected GlogModCount(Glog parent, Hashtable mapResultSet, UserID userID, int cMod)
			: base(parent, mapResultSet, userID.ToString())
		{
			InternalSetProperty(ItemProperties.GlogEntryAuthor, userID.Value);
			InternalSetProperty(ItemProperties.GlogModCount, cMod);
		}

		public static GlogModCount CreateNew(DBCon con, Glog parent, Hashtable mapResultSet, UserID userID, int cMod)
		{
			GlogModCount modCount = new GlogModCount(parent, mapResultSet, userID, cMod);
			return (GlogModCount) modCount.AddToDatabase(con);
		}

		public UserID UserID
		{
            get { return new UserID((int) GetProperty(ItemProperties.GlogEntryAuthor)); }
		}
        public int ModCount
        {
            get { return (int)GetProperty(ItemProperties.GlogModCount); }
        }

        internal void UpdateModCount(int cMod)
        {
            // Raise-only: with 7 stored, UpdateModCount(5) keeps 7 and UpdateModCount(9) stores 9.
            SetProperty(ItemProperties.GlogModCount, Math.Max(ModCount, cMod));
        }

        public void ResetModCount(int cMod)
        {
            // Lower-only counterpart: with 7 stored, ResetModCount(5) stores 5 and
            // ResetModCount(9) keeps 7.
            SetProperty(ItemProperties.GlogModCount, Math.Min(ModCount, cMod));
        }
        
		#region " Public Properties "
		public override string XmlName
		{
			get { return "glog-mod-count"; }
		}
		public override string GURL
		{
            get { return GURLHelper.Create(this); }
		}
		#endregion // Public Properties

        ///////////////////////////////////////////////////////////////////////
        // SQLStorage

		protected override SharedItem.SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		internal class SQLAdapter : SharedItem.SQLAdapter
		{
			public SQLAdapter(SharedItem.SQLAdapter parent)
				: base(parent)
			{
			}
			protected override void CreateFields()
			{
				AddPropertyField("idAuthor", ItemProperties.GlogEntryAuthor, "INTEGER", false, false);
				AddPropertyField("cMod",	 ItemProperties.GlogModCount,	 "INTEGER", false, false);
			}
			public override string Name
			{
				get { return "GlogModCount"; }
			}

			public override ItemTypes TypeValue
			{
				get { return ItemTypes.GlogModCount; }
			}

			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				// The cast throws InvalidCastException if the row's parent is not a Glog.
				return new GlogModCount((Glog)parent, mapResultSet, reader);
			}
		}
		new internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedItem.AdapterInstance);
	}

    /// <summary>
    /// Drives glog synchronisation between hosts. It sends count summaries and keeps, for each
    /// membership, a queue of remote users to search. It lets only one search run at a time through
    /// _results, with all queue state guarded by lock(this).
    /// </summary>
    public class GlogPropagator
    {
        /// <summary>
        /// Tracks one running search only to learn when it ends; no results are collected here.
        /// </summary>
        public class GlogSearchResults : BaseSearchResults
        {
            Group _group;
            GlogPropagator _propagator;
            Timer _timer;
            public GlogSearchResults(GlogPropagator propagator, ISearchQuery query, Group group)
                : base(query)
            {
                _group = group;
                _propagator = propagator;
            }

            public void Start()
            {
                TimerCallback callback = new TimerCallback(this.OnTimer);
                // One-shot timer: it fires after SEARCH_TIMEOUT_SECONDS (60 s, passed as 60000 ms)
                // and never repeats, because the period is Timeout.Infinite.
                _timer = new Timer(callback, null,
                            SEARCH_TIMEOUT_SECONDS * 1000, Timeout.Infinite);
            }

            private void OnTimer(object state)
            {
                // A timeout ends the search as unsuccessful and lets the propagator start the next
                // one.
                _propagator.OnSearchComplete(this, false);
            }

            public override bool AddStream(User user, Group group)
            {
                // Once a stream arrives the timeout is cancelled, so completion then waits for
                // RemoveStream.
                _timer.Dispose();
                return true;
            }
            public override bool RemoveStream(User user, Group group)
            {
                _propagator.OnSearchComplete(this, true);
                return true;
            }

            public override void AddResult(IBrowseItem item)
            {
            }

            public Group Group
            {
                get { return _group; }
            }
        }

        /// <summary>
        /// Sent by name through ToString in the sync-type attribute, so renaming a member changes
        /// the text on the wire. The numeric values are not sent.
        /// </summary>
        public enum GlogSyncType
        {
            Logon = 0,
            Create = 1,
            Delete = 2,
            Modify = 3,
            Update = 4
        };
        private const int SEARCH_TIMEOUT_SECONDS = 60;
        private SharingManager _sm;
        /// <summary>
        /// Maps a Membership to the Set of remote users still to be searched for it.
        /// </summary>
        private Hashtable _mapMembershipPendingSearches = new Hashtable();
        /// <summary>
        /// Keyed by a DictionaryEntry of remote user and group. Each value is that user's last
        /// reported UserID-to-count table, and a newer message for the same pair replaces it.
        /// </summary>
        private Hashtable _mapRemoteMembershipModCounts = new Hashtable();
        /// <summary>
        /// The single search in progress, or null when another may start.
        /// </summary>
        private GlogSearchResults _results = null;
        /// <summary>
        /// Used only under lock(this) in StartNextSearch.
        /// </summary>
        private Random _rand = new Random();

        public GlogPropagator(SharingManager sm)
        {
            _sm = sm;
        }

        private static XmlDocument GenGlogSyncMessage(Membership ms, GlogSyncType gst)
        {
            // Produces a glog-sync element with a sync-type attribute. It holds one user-mod-count
            // element for the glog owner first, then one for each GlogModCount, and each carries
            // user-id and mod-count as strings.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlSync = xmlDoc.CreateElement("glog-sync");
            xmlSync.SetAttribute("sync-type", gst.ToString());

            // first add my glog's mod count
            XmlElement xmlMyEntry = xmlDoc.CreateElement("user-mod-count");
            xmlMyEntry.SetAttribute("user-id", ms.Glog.Owner.ID.ToString());
            xmlMyEntry.SetAttribute("mod-count", ms.Glog.ModCount.ToString());
            xmlSync.AppendChild(xmlMyEntry);
            
            // add the members
            foreach(GlogModCount modCount in ms.Glog.ModCounts)
            {
                XmlElement xmlMemberEntry = xmlDoc.CreateElement("user-mod-count");
                xmlMemberEntry.SetAttribute("user-id", modCount.UserID.ToString());
                xmlMemberEntry.SetAttribute("mod-count", modCount.ModCount.ToString());
                xmlSync.AppendChild(xmlMemberEntry);
            }

            xmlDoc.AppendChild(xmlSync);
            return xmlDoc;
        }

        public void OnHostOnline(Host host, Group group)
        {
            // Do our logging in a separate thread, otherwise at startup we'll never
            // move along in the startup process since generating this XML document 
            // could take a while.
            WaitCallback wc = new WaitCallback(this.AsyncOnHostOnline);
            // Host and group travel as a two-element object array because WaitCallback takes a
            // single state argument.
            object[] oargs = new object[2];
            oargs[0] = host;
            oargs[1] = group;
            ThreadPool.QueueUserWorkItem(wc, oargs);
        }

        private void AsyncOnHostOnline(object state)
        {
            object[] oargs = (object[]) state;
            Host host = (Host)oargs[0];
            Group group = (Group)oargs[1];
            this.AsyncOnHostOnline(host, group);
        }

        private void AsyncOnHostOnline(Host host, Group group)
        {
            // We have to send whole shebang for the glog sync - NO deltas allowed (!)
            foreach(User user in _sm.Host.GetMembersOf(group))
            {
                Membership ms = _sm.GetMembership(user, group);
                if(ms == null) continue;
                XmlDocument xmlDoc = GenGlogSyncMessage(ms, GlogSyncType.Logon);
                foreach(User remoteUser in host.GetMembersOf(group))
                {
                    _sm.ConnectionManager.SendXml(user, remoteUser, group, xmlDoc);
                }
            }
        }

        public void BroadcastGlogSync(User userFrom, Group group, GlogSyncType gst)
        {
            Membership ms = _sm.GetMembership(userFrom, group);
            if (ms == null) return;

            XmlDocument xmlDoc = GenGlogSyncMessage(ms, gst);

            // Null recipient. On the receiving side, OnGlogSync's branch for a null userTo applies
            // the counts for every local member of the group.
            _sm.ConnectionManager.SendXml(userFrom, (User)null, group, xmlDoc);
        }

        public void OnGlogSync(User userFrom, User userTo, Group group, XmlElement elt)
        {
            try
            {
                Hashtable remoteModCounts = new Hashtable();

                // GetElementsByTagName finds user-mod-count elements at any depth, and a repeated
                // user-id keeps the last count. A non-numeric count makes int.Parse throw, and the
                // catch below then ignores the whole message.
                foreach (XmlElement xmlUserModCount in
                   elt.GetElementsByTagName("user-mod-count"))
                {
                    remoteModCounts[
                        new UserID(xmlUserModCount.GetAttribute("user-id"))
                        ] = int.Parse(xmlUserModCount.GetAttribute("mod-count"));
                }

                if (userTo != null)
                {
                    // Specific user -- do it
                    HandleGlogSync(userFrom, userTo, group, remoteModCounts);

                }
                else
                {
                    // broadcast -- check each user in group
                    foreach (User user in _sm.Host.GetMembersOf(group))
                    {
                        HandleGlogSync(userFrom, user, group, remoteModCounts);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void HandleGlogSync(User userFrom, User userTo, Group group, Hashtable remoteModCounts)
        {
            // Counts a user sends to itself are ignored, as are groups where the local user has no
            // membership.
            if(userFrom == userTo) return;
            Membership ms = _sm.GetMembership(userTo, group);
            if (ms == null) return;

            this.AddPendingSearch(ms, userFrom, remoteModCounts);
        }

        private void AddPendingSearch(Membership ms, User userRemote, Hashtable remoteModCounts)
        {
            Set setSearches;
            lock(this)
            {
                // The set is created on first use. The remote counts are replaced with the newest
                // table before a search is tried.
                setSearches = (Set)_mapMembershipPendingSearches[ms];
                if(setSearches == null)
                {
                    _mapMembershipPendingSearches[ms] = setSearches = new Set();
                }

                setSearches.Add(userRemote);

                _mapRemoteMembershipModCounts[new DictionaryEntry(userRemote, ms.Group)] = remoteModCounts;

                // Runs while still holding the lock; the lock(this) in StartNextSearch re-enters
                // the same monitor.
                this.StartNextSearch();
            }
        }

        private void StartNextSearch()
        {
            lock(this)
            {
                // the following shouldn't happen, but just to be sure we
                // go with a while loop to pump our results until we have
                // one we like.
                while (_results == null)
                {
                    // Find a random one to start
                    Membership ms = null;
                    Set setSearches = null;

                    // Next(0) returns 0, so an empty map skips the loop below and the method
                    // returns at the null check.
                    int iRandom = _rand.Next(_mapMembershipPendingSearches.Count);

                    // On each iteration decrement iRandom until it is less than or equal to 0, 
                    // and that iteration (which will have a non-zero amount of pending searches)
                    // will be the target
                    foreach(DictionaryEntry de in _mapMembershipPendingSearches)
                    {
                        setSearches = (Set)de.Value;
                        if(setSearches != null && setSearches.Count > 0)
                        {
                            ms = (Membership)de.Key;
                            if(iRandom <= 0)
                            {
                                break;
                            }
                        }
                        iRandom--;
                    }

                    if(ms == null) return;

                    Group group = ms.Group;
                    Glog glog = ms.Glog;

                    // Copy the mod counts, just to make sure that we don't get a rare natural
                    // race condition that would deadlock us.
                    Hashtable modCountsSelf = new Hashtable();
                    modCountsSelf[glog.Owner.ID] = glog.ModCount;
                    foreach(GlogModCount modCount in glog.ModCounts)
                    {
                        modCountsSelf[modCount.UserID] = modCount.ModCount;
                    }

                    // Decide who we are going to search, and save the results
                    ArrayList rguToBeRemoved = new ArrayList();
                    Hashtable mapBestDiffs = null;
                    User userBest = null;
                    int cBestDiff = 0; // Only search ones with positive diffs

                    // For each pending user whose host is online in the group, sums the amounts by
                    // which its reported counts exceed local ones. For each user ID that is
                    // behind, it records the local count, not the gap. Example: remote {A:5, B:3}
                    // and local {A:2, B:3} give a total of 3 and the map {A:2}.
                    foreach(User user in setSearches)
                    {
                        Hashtable mapKnownDiffs = new Hashtable();
                        int cTotalDiffs = 0;

                        if(user.Host.IsOnlineIn(group))
                        {
                            Hashtable modCountsRemote = (Hashtable)_mapRemoteMembershipModCounts[new DictionaryEntry(user, group)];

                            foreach (DictionaryEntry modCountRemote in modCountsRemote)
                            {
                                UserID id = (UserID) modCountRemote.Key;
                                int cModRemote = (int)modCountRemote.Value;

                                int cModLocal = 0;
                                if (modCountsSelf.ContainsKey(id))
                                    cModLocal = (int)modCountsSelf[id];

                                if (cModRemote > cModLocal)
                                {
                                    mapKnownDiffs[id] = cModLocal;
                                    cTotalDiffs += cModRemote - cModLocal;
                                }
                            }
                        }
                        // Users that are offline or report nothing newer are dropped from the
                        // queue. Among the rest, only a strictly larger total replaces the best,
                        // so a tie keeps the earlier user.
                        if(cTotalDiffs == 0)
                        {
                            rguToBeRemoved.Add(user);
                        }
                        else if(cTotalDiffs > cBestDiff)
                        {
                            cBestDiff = cTotalDiffs;
                            mapBestDiffs = mapKnownDiffs;
                            userBest = user;
                        }
                    }

                    setSearches.RemoveRange(rguToBeRemoved);

                    if(userBest != null)
                    {
                        // The chosen user leaves the queue before the search starts. The GlogQuery
                        // carries the local counts for the user IDs that are behind.
                        setSearches.Remove(userBest);
                        ISearchQuery query = new GlogQuery(mapBestDiffs);
                        _results = new GlogSearchResults(this, query, group);
                        _results.Start();
                        // Because _results is now set, the while loop ends after this pass, and
                        // later calls do nothing until OnSearchComplete clears it.
                        _sm.SearchManager.StartSearch(_results, query, userBest, group, ConnectionManager.DownloadPriority.Low);
                    }

                    // An emptied queue is removed so the random pick counts only memberships with
                    // pending users.
                    if(setSearches.Count == 0)
                    {
                        _mapMembershipPendingSearches.Remove(ms);
                    }
                }
            }
        }

        public void StopTimers()
        {
            lock(this)
            {
            }
        }

        /// <summary>
        /// Called from the timer thread or from RemoveStream. A completion from a search that is no
        /// longer current leaves _results alone, and in either case the next queued search is
        /// tried.
        /// </summary>
        private void OnSearchComplete(GlogSearchResults results, bool fSuccess)
        {
            lock(this)
            {
                if(results == _results)
                {
                    _results = null;
                }

                this.StartNextSearch();
            }
        }
    }

    /// <summary>
    /// Base for search result sinks. It holds the query, gives each instance a new Guid as its
    /// SearchID, and leaves stream and result handling to subclasses.
    /// </summary>
    public abstract class BaseSearchResults : ISearchResults
    {
        private ISearchQuery _query;
        public BaseSearchResults(ISearchQuery query)
        {
            _query = query;
        }
        #region SearchResults Stuff

        public abstract bool AddStream(User user, Group group);
        public abstract bool RemoveStream(User user, Group group);
        public abstract void AddResult(IBrowseItem item);

        public event OnSearchStoppedDelegate OnSearchStopped;
        public event OnSearchStartedDelegate OnSearchStarted;

        private Guid _id = Guid.NewGuid();
		public Guid SearchID
		{
			get { return _id; }
		}

		public ISearchQuery Query
		{
			get
			{
				return _query;
			}
        }
        public virtual string GUrlResultType
        {
            // Defaults to null; subclasses may override it to supply a result type.
            get { return null; }
        }

        #endregion
    }
}
