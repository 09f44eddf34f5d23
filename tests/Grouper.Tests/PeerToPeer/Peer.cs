using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Xml;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace Grouper.Tests.PeerToPeer
{
	/// <summary>
	/// One program's host in an application domain of its own (the database and the lookup tables
	/// are one per domain): the sharing manager started as App starts it, one user signed in.
	/// The test drives it by ids and strings; what the host hears is kept for the test to read.
	/// </summary>
	public sealed class Peer : MarshalByRefObject, IConnectionManagerCallback
	{
		private SharingManager _sm;
		private User _user;
		private Group _group;
		private readonly ArrayList _messages = new ArrayList();
		private readonly ArrayList _searchReplies = new ArrayList();
		private readonly ArrayList _progress = new ArrayList();
		private readonly ManualResetEvent _release = new ManualResetEvent(true), _held = new ManualResetEvent(false);
		private string _strFolder;
		private string _strHash;

		public static Peer Create(string strName)
		{
			return InDomain<Peer>(strName);
		}

		/// <summary>
		/// A new T in an application domain of its own, named strName.
		/// </summary>
		public static T InDomain<T>(string strName) where T : MarshalByRefObject
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			AppDomain domain = AppDomain.CreateDomain(strName, null, setup);
			return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Starts a new host on 127.0.0.1:nPort over a new data folder, as App starts the sharing
		/// manager at a first run; the service gives the host its id and key.
		/// </summary>
		public void Start(string strServiceUrl, string strFolder, int nPort)
		{
			_strFolder = strFolder;
			Directory.CreateDirectory(strFolder);

			SharingManager.Settings settings = new SharingManager.Settings();
			settings.UsersServiceURL = strServiceUrl;
			settings.DownloadsFolder = Path.Combine(strFolder, "Downloads");
			settings.Distro = 1;
			_sm = new SharingManager(this, settings);
			StartHostResCode code = _sm.Initialize(1, strFolder, nPort, false, true, false, false, false, false);
			if (code != StartHostResCode.OK)
				throw new InvalidOperationException("host start: " + code);
		}

		/// <summary>
		/// Makes the account on this host with the mailed code and signs it in, as the new
		/// account dialog does through ConnectionManagerProxy.CreateAccount; returns its id.
		/// </summary>
		public int CreateAccount(string strEmail, string strHash, Guid idToken)
		{
			AccountCreationInfo info = new AccountCreationInfo();
			info.IdHost = _sm.Host.ID;
			info.Key = _sm.HostSettings.Key;
			info.Nickname = strEmail.Substring(0, strEmail.IndexOf('@'));
			info.PwordHash = strHash;
			info.IdToken = idToken;
			UserInfo ui;
			int nInvites;
			using (UsersService us = _sm.ConnectionManager.GetUsersService())
				if (us.CreateAccount2(info, out ui, out nInvites) != CreateAccountResCode.OK)
					throw new InvalidOperationException("account not made");
			UserInfoNew uin = new UserInfoNew();
			uin.ID = ui.ID;
			uin.HostID = ui.HostID;
			uin.Nickname = ui.Nickname;
			_user = _sm.ConnectionManager.AddLocalUser(uin);
			_strHash = strHash;
			UserEmailsInfo uei = new UserEmailsInfo();
			uei.rgEmails = new string[] { strEmail };
			_sm.GetUserSettings(_user).SetEmailAddresses(uei);
			return _user.ID.Value;
		}

		/// <summary>
		/// Makes a group led by the user and invites the address (ConnectionManagerProxy.CreateGroup, Invite).
		/// </summary>
		public void CreateGroupAndInvite(string strName, string strEmail)
		{
			GroupInfo gi = new GroupInfo();
			gi.CreatorID = _user.ID;
			gi.Name = strName;
			GroupID idGroup;
			DateTime dateCreated;
			using (UsersService us = _sm.ConnectionManager.GetUsersService())
			{
				if (us.CreateGroup1(_user.ID, _strHash, gi, out idGroup, out dateCreated) != CreateGroupResCode.OK)
					throw new InvalidOperationException("group not made");
				gi.ID = idGroup;
				gi.DateCreated = dateCreated;
				gi.DateModified = dateCreated;
				_group = _sm.ConnectionManager.AddGroup(_user, gi);
				if (us.InviteWithSubject(_user.ID, _strHash, idGroup, new string[] { strEmail }, null, null) != GroupOpResCode.OK)
					throw new InvalidOperationException("not invited");
			}
		}

		/// <summary>
		/// Accepts the mailed invitation and joins the group (ConnectionManagerProxy.InvitationResponse).
		/// </summary>
		public void AcceptInvitation(Guid idInvite)
		{
			GroupID idGroup;
			using (UsersService us = _sm.ConnectionManager.GetUsersService())
				if (us.InvitationResponse(idInvite, _user.ID, _strHash, true, out idGroup) != CreateMembershipResCode.OK)
					throw new InvalidOperationException("invitation not accepted");
			_group = _sm.ConnectionManager.GetGroupLayout(idGroup);
		}

		public void Stop()
		{
			_sm.ShutDown();
		}

		private Membership Membership
		{
			get { return _sm.GetMembership(_user, _group); }
		}

		/// <summary>
		/// Makes a folder of files (name -> contents) and shares it into the group, as the share
		/// dialog does.
		/// </summary>
		public void ShareFolder(string strName, string[] rgNames, string[] rgContents)
		{
			string strDir = Path.Combine(_strFolder, strName);
			Directory.CreateDirectory(strDir);
			for (int i = 0; i < rgNames.Length; i++)
				File.WriteAllText(Path.Combine(strDir, rgNames[i]), rgContents[i]);
			Membership.AddFiles(new string[] { strDir }, null, new ArrayList());
		}

		/// <summary>
		/// Waits until user idUser's host is online in the group.
		/// </summary>
		public bool WaitOnline(int idUser, int nTimeout)
		{
			for (int t = 0; t < nTimeout; t += 100)
			{
				User user = _sm.ConnectionManager.GetUser(new UserID(idUser));
				if (user != null && user.Host != null && user.Host.IsOnlineIn(_group))
					return true;
				Thread.Sleep(100);
			}
			return false;
		}

		/// <summary>
		/// Sends an XML message to user idUserTo in the group.
		/// </summary>
		public bool SendXml(int idUserTo, string strXml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strXml);
			User userTo = _sm.ConnectionManager.GetUser(new UserID(idUserTo));
			return _sm.ConnectionManager.SendXml(_user, userTo, _group, doc);
		}

		/// <summary>
		/// The first XML message whose element is strElement heard within the time, or null.
		/// </summary>
		public string WaitMessage(string strElement, int nTimeout)
		{
			for (int t = 0; t < nTimeout; t += 100)
			{
				lock (_messages)
				{
					foreach (XmlDocument doc in _messages)
						if (doc.DocumentElement.Name == strElement)
							return doc.OuterXml;
				}
				Thread.Sleep(100);
			}
			return null;
		}

		/// <summary>
		/// Downloads the file the owner listed (an element of its items-added answer) into the
		/// user's downloads, as a browsed file's Activate does; returns the bytes got, and the
		/// downloaded counts the download object showed on the way (after Hold, its reading waits at
		/// the first bytes of the file until Release).
		/// </summary>
		public byte[] Download(int idOwner, string strFileXml, string strParentLuid, out long[] rgProgress)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strFileXml);
			User owner = _sm.ConnectionManager.GetUser(new UserID(idOwner));
			ItemLUID luid = ItemLUID.Parse(doc.DocumentElement.GetAttribute("id"));
			Hashtable folder = new Hashtable();
			folder["ID"] = new ItemUID(owner.Host.ID, ItemLUID.Parse(strParentLuid));
			Hashtable file = new Hashtable();
			file["ID"] = new ItemUID(owner.Host.ID, luid);
			file["Name"] = doc.DocumentElement.GetAttribute("name");
			file["Owner"] = owner;
			file["Group"] = _group;
			file["ParentFolder"] = new Item(typeof(IBrowseFolder), folder).GetTransparentProxy();
			file["SharedPath"] = file["Name"];
			IBrowseItem item = (IBrowseItem)new Item(typeof(IBrowseItem), file).GetTransparentProxy();

			UserSettings us = _sm.GetUserSettings(_user);
			ManualResetEvent done = new ManualResetEvent(false);
			us.Downloads.DownloadBytesEvent += delegate(UserDownload dl)
			{
				lock (_progress)
					_progress.Add(dl.BytesDownloaded);
				if (dl.BytesDownloaded > 0 && !_release.WaitOne(0))
				{
					_held.Set();
					_release.WaitOne();
				}
			};
			us.Downloads.DownloadStatusChangedEvent += delegate(UserDownload dl)
			{
				if (dl.IsCompleted)
				{
					lock (_progress)
						_progress.Add(dl.BytesDownloaded);
					done.Set();
				}
			};
			long cb = long.Parse(doc.DocumentElement.GetAttribute("size"));
			if (!us.AddDownload(item, cb, null, null, false))
				throw new InvalidOperationException("download not added");
			UserDownload download = us.Downloads.GetDownload((ItemID)(ItemUID)file["ID"]);
			done.WaitOne(20000);
			lock (_progress)
				rgProgress = (long[])_progress.ToArray(typeof(long));
			return download.IsCompleted ? File.ReadAllBytes(download.LocalPath) : null;
		}

		/// <summary>
		/// The next download's reading stops at its file's first bytes, as a reader that does not
		/// keep up, until Release.
		/// </summary>
		public void Hold()
		{
			_release.Reset();
		}

		/// <summary>
		/// Whether a held download stopped at its first bytes within the time.
		/// </summary>
		public bool WaitHeld(int nTimeout)
		{
			return _held.WaitOne(nTimeout);
		}

		public void Release()
		{
			_release.Set();
		}

		/// <summary>
		/// Asks the owner's host for its shared files whose names hold strText, as a search of a
		/// member's files does; returns the answer's XML.
		/// </summary>
		public string Search(int idOwner, string strText)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<substr>" + strText + "</substr>");
			SearchResults results = new SearchResults(BaseQuery.Create(doc.DocumentElement));
			User owner = _sm.ConnectionManager.GetUser(new UserID(idOwner));
			_sm.SearchManager.StartSearch(results, results.Query, owner, _group);
			return WaitSearchReply(results.SearchID.ToString(), null, 15000);
		}

		/// <summary>
		/// Posts an entry to the user's group log and tells the group, as the glog viewer does.
		/// </summary>
		public void PostGlog(string strTitle, string strText)
		{
			Glog glog = Membership.Glog;
			GlogEntry entry;
			using (DBCon con = DBCon.GetConnection())
				entry = GlogEntry.CreateNew(con, glog, strTitle, strText, _user.ID);
			glog.AddChild(entry);
			_sm.GlogPropagator.BroadcastGlogSync(_user, _group, GlogPropagator.GlogSyncType.Update);
		}

		/// <summary>
		/// The first search answer heard for the search id (null: any search) holding strText.
		/// </summary>
		public string WaitSearchReply(string strSearchID, string strText, int nTimeout)
		{
			for (int t = 0; t < nTimeout; t += 100)
			{
				lock (_searchReplies)
				{
					foreach (string[] reply in _searchReplies)
						if ((strSearchID == null || reply[0] == strSearchID) && (strText == null || reply[1].Contains(strText)))
							return reply[1];
				}
				Thread.Sleep(100);
			}
			return null;
		}

		#region IConnectionManagerCallback
		public void OnXmlMesasge(User userFrom, User userTo, Group group, XmlDocument doc)
		{
			lock (_messages)
				_messages.Add(doc);
		}

		public bool OnDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, ConnectionTypes type)
		{
			string strType;
			if (!resp.GetHeader("download-type", out strType) || strType != "search")
				return false;
			string strSearchID;
			resp.GetHeader("sid", out strSearchID);
			string str = new StreamReader(resp.DecryptedBody, Encoding.UTF8).ReadToEnd();
			lock (_searchReplies)
				_searchReplies.Add(new string[] { strSearchID, str });
			return true;
		}

		public void OnGroupConnectionChange(Group group, bool fConnected) { }
		public void OnHostOnlineStatusChange(Host host, Group group, bool fOnline) { }
		public void OnUserOnlineStatusChange(User user, Group group, bool fLogin) { }
		public void OnUserLeaveGroup(User user, Group group) { }
		public void OnGroupDeleted(Group group) { }
		public void OnInvalidHashTreeNotice(Host hostSource, Group group, XmlDocument doc) { }
		public void OnInvalidBlockNotice(Host hostSource, Group group, XmlDocument doc) { }
		public void OnDownloadRequest(Host hostSource, Group group, XmlDocument docRequest, Grouper.Network.OutgoingResponses.Download resp, ConnectionTypes type) { }
		public void OnStreamFailure(Host hostSource, Group group, string strStatus) { }
		public Guid GetFileStream(User user, Group group, ItemLID idFile) { return Guid.Empty; }
		#endregion

		/// <summary>
		/// A browsed item or folder of the other host: answers the members a download reads.
		/// </summary>
		internal sealed class Item : RealProxy
		{
			private readonly Hashtable _values;

			public Item(Type type, Hashtable values) : base(type)
			{
				_values = values;
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				string strName = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
				return new ReturnMessage(_values[strName], null, 0, call.LogicalCallContext, call);
			}
		}

		private sealed class SearchResults : ISearchResults
		{
			private readonly Guid _id = Guid.NewGuid();
			private readonly ISearchQuery _query;

			public SearchResults(ISearchQuery query)
			{
				_query = query;
			}

			public Guid SearchID { get { return _id; } }
			public ISearchQuery Query { get { return _query; } }
			public bool AddStream(User user, Group group) { return true; }
			public bool RemoveStream(User user, Group group) { return true; }
			public void AddResult(IBrowseItem item) { }
			public string GUrlResultType { get { return null; } }
			public event OnSearchStoppedDelegate OnSearchStopped { add { } remove { } }
			public event OnSearchStartedDelegate OnSearchStarted { add { } remove { } }
		}
	}
}
