using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.Sharing.Utils;

namespace BriraRex.Core
{
	/// <summary>
	/// The managers the program runs on, the signed-in user, and the events the screens hear:
	/// App receives the ConnectionManager's calls (through the SharingManager) and raises them as
	/// events.
	/// </summary>
	public partial class App : IConnectionManagerCallback
	{
		#region Nested types
		/// <summary>
		/// Login is true when the user signed in, false when signed out; AutoLogin tells a sign-in
		/// made at start from the saved password.
		/// </summary>
		public class LocalUserLoginEventArgs : EventArgs
		{
			private User _user;
			private bool _fLogin;
			private bool _fAutoLogin;

			public LocalUserLoginEventArgs(User user, bool fLogin, bool fAutoLogin)
			{
				_user = user;
				_fLogin = fLogin;
				_fAutoLogin = fAutoLogin;
			}

			public User User
			{
				get { return _user; }
			}

			public bool Login
			{
				get { return _fLogin; }
			}

			public bool AutoLogin
			{
				get { return _fAutoLogin; }
			}
		}

		public delegate void LocalUserLoginEventHandler(object sender, LocalUserLoginEventArgs args);
		public delegate void UserProfileChangedHandler(object sender, User user, XmlDocument docChanges);
		public delegate void GroupProfileChangedHandler(object sender, Group group, XmlDocument docChanges);
		public delegate void GroupLeaderChangedHandler(object sender, Group group, XmlDocument docChanges);
		public delegate void StreamFailureEventHandler(object sender, Host host, Group group, string strStatus);
		#endregion

		#region Events
		public event LocalUserLoginEventHandler LocalUserLoginEvent;
		public event UserProfileChangedHandler UserProfileChanged;
		public event GroupProfileChangedHandler GroupProfileChanged;
		public event GroupLeaderChangedHandler GroupLeaderChanged;
		public event StreamFailureEventHandler StreamFailureEvent;
		public event DownloadRequestHandler DownloadRequestEvent;
		public event UserStatusChangedEventHandler UserStatusChangedEvent;
		public event HostOnlineStatusChangedEventHandler HostOnlineStatusChangedEvent;
		public event UserLeaveGroupEventHandler UserLeaveGroupEvent;
		public event GroupDeletedEventHandler GroupDeletedEvent;
		public event GroupCreatedEventHandler GroupCreatedEvent;
		public event GroupConnectionChangeEventHandler GroupConnectionChangeEvent;
		public event XmlMessageEventHandler XmlMessageEvent;
		public event FolderModifiedEventHandler FolderModifiedEvent;
		public event CurrGroupChangedHandler CurrGroupChangedEvent;
		public event UserSettings.UserSettingsChangedDelegate UserSettingsChanged;
		#endregion

		#region Fields
		private SharingManager _sharingManager = null;
		private ConnectionManagerProxy _connManager = null;
		private GlobalSettings _globalSettings = null;
		private Sounds _sounds = null;
		private BridgeLogger _bridgeLogger = null;
		private Grouper.GCache.GCache _localImageCache = null;

		private User _currentUser = null;
		private UserSettings _currentUserSetting = null;
		private string _strCurrentEmail = null;
		private string _strCurrUserPwordHash = null;
		private Hashtable _mapPwordHashes = new Hashtable();
		private Hashtable _mapEmails = new Hashtable();
		private StartHostResCode _startResult = StartHostResCode.Unknown;
		#endregion

		#region Static shortcuts
		public static SharingManager SharingMgr
		{
			get { return _appInstance != null ? _appInstance._sharingManager : null; }
		}

		public static ConnectionManagerProxy ConnectionMgr
		{
			get { return _appInstance != null ? _appInstance._connManager : null; }
		}
		#endregion

		#region Managers
		public SharingManager SharingManager
		{
			get { return _sharingManager; }
		}

		public ConnectionManagerProxy ConnManager
		{
			get { return _connManager; }
		}

		public HostSettings HostSettings
		{
			get { return _sharingManager != null ? _sharingManager.HostSettings : null; }
		}

		public GlobalSettings GlobalSettings
		{
			get { return _globalSettings; }
		}

		public Sounds Sounds
		{
			get { return _sounds; }
		}

		public ILogBridging BridgeLogger
		{
			get { return _bridgeLogger; }
		}

		public Grouper.GCache.GCache LocalImageCache
		{
			get { return _localImageCache; }
		}

		/// <summary>
		/// How the host started (OK, or the reason it could not).
		/// </summary>
		public StartHostResCode StartResult
		{
			get { return _startResult; }
		}

		/// <summary>
		/// Makes the sharing manager (which opens the database and makes the ConnectionManager),
		/// starts the host, then the managers the screens use. A host that cannot start ends the
		/// program with its code.
		/// </summary>
		partial void CreateManagers(ref int nExit)
		{
			_sounds = new Sounds();
			if ((BrandedVersion) GetSetting("Brand", (int) BrandedVersion.PureGrouper) == BrandedVersion.Jalvetra)
				_coBrandedUser = new JalvetraUser();
			_localImageCache = new Grouper.GCache.GCache(Path.Combine(_strDataFolderPath, "thumbs.cache"));

			IConnectionManagerCallback callback = this;
			if (_fDebugging)
			{
				_bridgeLogger = new BridgeLogger();
				WrapCallback(ref callback);
			}

			SharingManager.Settings settings = new SharingManager.Settings();
			settings.DownloadsFolder = DownloadedFilesFolder;
			settings.WebSiteURL = PublicSiteURL;
			settings.WebSiteHostName = new Uri(PublicSiteURL).Host;
			settings.Distro = Distro;
			settings.UsersServiceURL = UsersServiceURL;
			Grouper.WebClientUtils.ContactsImporter.AddressBookURL = AddressBookURL;
			settings.BridgeLog = _bridgeLogger;

			_sharingManager = new SharingManager(callback, settings);
			_startResult = _sharingManager.Initialize(Distro, _strDataFolderPath, ServerPort == 0 ? -1 : ServerPort,
				false, false, false, false, false, false);

			if (_startResult != StartHostResCode.OK)
			{
				SendErrorReport("The Grouper host could not start: " + _startResult, null, !_fTesting);
				nExit = 1 + (int) _startResult;
				return;
			}

			_connManager = new ConnectionManagerProxy(_sharingManager.ConnectionManager);
			_globalSettings = new GlobalSettings(this);
			CreateScreenManagers();
		}

		/// <summary>
		/// The managers that work with the screens (browsing, invitations, server messages,
		/// chat), in App.Managers.cs.
		/// </summary>
		partial void CreateScreenManagers();
		partial void CreateChatManager();
		partial void WrapCallback(ref IConnectionManagerCallback callback);
		partial void QueuePopup(string strText, PopupFlags flags);

		/// <summary>
		/// Shows a message in the status popup at the corner of the screen; flags say what kind of
		/// message it is (the user's options may hide some kinds).
		/// </summary>
		public static void StatusText(string strText, PopupFlags flags)
		{
			if (_appInstance != null)
				_appInstance.QueuePopup(strText, flags);
		}

		partial void ShutdownManagers()
		{
			// The network hears the user leave; the saved sign-in stays for the next start.
			if (_currentUser != null)
				_connManager.ConnectionManager.LogoffUser(_currentUser);
			if (_localImageCache != null)
				_localImageCache.Dispose();
			if (_sharingManager != null)
				_sharingManager.ShutDown();
		}
		#endregion

		#region Current user
		public User CurrentUser
		{
			get { return _currentUser; }
		}

		public UserSettings CurrentUserSetting
		{
			get { return _currentUserSetting; }
		}

		public UserDownloads Downloads
		{
			get { return _currentUserSetting != null ? _currentUserSetting.Downloads : null; }
		}

		public string CurrentEmail
		{
			get { return _strCurrentEmail; }
		}

		public string CurrUserPwordHash
		{
			get { return _strCurrUserPwordHash; }
		}

		/// <summary>
		/// The password hash a signed-in local user gave; null for any other user.
		/// </summary>
		public string GetUserPwordHash(UserID id)
		{
			return _mapPwordHashes[id] as string;
		}

		public string GetUserEmail(UserID id)
		{
			return _mapEmails[id] as string;
		}

		/// <summary>
		/// The partner account (Jalvetra) the user signed in with, if any.
		/// </summary>
		public JalvetraUser CurrentCoBrandedUser
		{
			get { return _coBrandedUser; }
			set { _coBrandedUser = value; }
		}
		private JalvetraUser _coBrandedUser = null;

		/// <summary>
		/// A user is online in a group when the user is on this host, or the user's host is
		/// connected in that group.
		/// </summary>
		public bool IsOnlineIn(User user, Group group)
		{
			if (user == null || group == null || user.Host == null)
				return false;
			return user.Host == _connManager.Host || user.Host.IsOnlineIn(group);
		}

		/// <summary>
		/// Makes the user the signed-in user: saves the email and password for the next start,
		/// loads the user's settings, and tells the screens.
		/// </summary>
		public void OnLoginSucceeded(User user, string strEmail, bool fAccountCreated, bool fAutoLogin,
			string strPwordHash, string strJalvetraPwordHash)
		{
			HostSettings.SetLoggedInUser(user, strEmail, fAutoLogin, strPwordHash, strJalvetraPwordHash);

			_currentUser = user;
			_strCurrentEmail = strEmail;
			_strCurrUserPwordHash = strPwordHash;
			_mapPwordHashes[user.ID] = strPwordHash;
			_mapEmails[user.ID] = strEmail;

			if (_currentUserSetting != null)
				_currentUserSetting.UserSettingsChanged -= new UserSettings.UserSettingsChangedDelegate(OnUserSettingsChanged);
			_currentUserSetting = _sharingManager.GetUserSettings(user);
			if (_currentUserSetting != null)
				_currentUserSetting.UserSettingsChanged += new UserSettings.UserSettingsChangedDelegate(OnUserSettingsChanged);

			if (LocalUserLoginEvent != null)
				LocalUserLoginEvent(this, new LocalUserLoginEventArgs(user, true, fAutoLogin));
		}

		/// <summary>
		/// Signs the current user out: the network hears it, the saved password stops signing in
		/// at the next start, and the screens are told.
		/// </summary>
		public void Logoff()
		{
			User user = _currentUser;
			if (user == null)
				return;

			_connManager.ConnectionManager.LogoffUser(user);
			HostSettings.SetLoggedInUser(user, _strCurrentEmail, false, null, HostSettings.JalvetraPasswordHash);

			if (_currentUserSetting != null)
				_currentUserSetting.UserSettingsChanged -= new UserSettings.UserSettingsChangedDelegate(OnUserSettingsChanged);
			_mapPwordHashes.Remove(user.ID);
			_currentUser = null;
			_currentUserSetting = null;
			_strCurrUserPwordHash = null;

			if (LocalUserLoginEvent != null)
				LocalUserLoginEvent(this, new LocalUserLoginEventArgs(user, false, false));
		}

		/// <summary>
		/// Signs in with the saved email and password when the user asked for it at the last
		/// sign-in. True when a user is signed in afterwards.
		/// </summary>
		public bool TryAutoLogin()
		{
			HostSettings hs = HostSettings;
			if (hs == null || !hs.AutoLogin || hs.PasswordHash == null || hs.LastLoginEmail == null)
				return false;

			User user;
			UserEmailsInfo uei;
			short nMaxGroups, nMaxMembers;
			LoginValidAccountResCode res = _connManager.LoginAccount(hs.LastLoginEmail, hs.PasswordHash,
				out user, out uei, out nMaxGroups, out nMaxMembers);
			if (res != LoginValidAccountResCode.OK || user == null)
				return false;

			UserSettings us = _sharingManager.GetUserSettings(user);
			if (us != null)
			{
				us.SetEmailAddresses(uei);
				us.MaxGroups = nMaxGroups;
				us.MaxMembers = nMaxMembers;
				us.Persist();
			}
			OnLoginSucceeded(user, hs.LastLoginEmail, false, true, hs.PasswordHash, hs.JalvetraPasswordHash);
			return true;
		}

		private void OnUserSettingsChanged()
		{
			if (UserSettingsChanged != null)
				UserSettingsChanged();
		}
		#endregion

		#region Firing events
		public void FireCurrGroupChangedEvent(Group group)
		{
			if (CurrGroupChangedEvent != null)
				CurrGroupChangedEvent(this, group);
		}

		public void FireGroupCreatedEvent(Group group)
		{
			if (GroupCreatedEvent != null)
				GroupCreatedEvent(this, group);
		}

		public void FireGroupDeletedEvent(Group group)
		{
			if (GroupDeletedEvent != null)
				GroupDeletedEvent(this, group);
		}

		public void FireUserLeaveGroupEvent(User user, Group group)
		{
			if (UserLeaveGroupEvent != null)
				UserLeaveGroupEvent(this, user, group);
		}

		public void FireUserProfileChanged(User user, XmlDocument docChanges)
		{
			if (UserProfileChanged != null)
				UserProfileChanged(this, user, docChanges);
		}

		public void FireGroupProfileChanged(Group group, XmlDocument docChanges)
		{
			if (GroupProfileChanged != null)
				GroupProfileChanged(this, group, docChanges);
		}

		public void FireGroupLeaderChanged(Group group, XmlDocument docChanges)
		{
			if (GroupLeaderChanged != null)
				GroupLeaderChanged(this, group, docChanges);
		}
		#endregion

		#region IConnectionManagerCallback
		public void OnGroupConnectionChange(Group group, bool fConnected)
		{
			if (GroupConnectionChangeEvent != null)
				GroupConnectionChangeEvent(this, group, fConnected);
		}

		/// <summary>
		/// The network's news about members and groups reaches the screens on their own thread:
		/// the tree and its images are changed only there.
		/// </summary>
		private void OnScreens(MethodInvoker f)
		{
			if (_invokeForm != null && _invokeForm.InvokeRequired)
				_invokeForm.BeginInvoke(f);
			else
				f();
		}

		public void OnHostOnlineStatusChange(Host host, Group group, bool fOnline)
		{
			OnScreens(delegate
			{
				if (HostOnlineStatusChangedEvent != null)
					HostOnlineStatusChangedEvent(this, host, group, fOnline);
			});
		}

		public void OnUserOnlineStatusChange(User user, Group group, bool fLogin)
		{
			OnScreens(delegate
			{
				if (UserStatusChangedEvent != null)
					UserStatusChangedEvent(this, user, group, fLogin);
			});
		}

		public void OnUserLeaveGroup(User user, Group group)
		{
			OnScreens(delegate { FireUserLeaveGroupEvent(user, group); });
		}

		public void OnGroupDeleted(Group group)
		{
			OnScreens(delegate { FireGroupDeletedEvent(group); });
		}

		/// <summary>
		/// A folder change notice ("modified") goes to the folder listeners, a group's or member's
		/// new profile (taken by the network) to the screens; every message goes to the XML message
		/// listeners (browsing, chat).
		/// </summary>
		public void OnXmlMesasge(User userFrom, User userTo, Group group, XmlDocument doc)
		{
			if (doc != null && doc.DocumentElement != null && doc.DocumentElement.Name == Consts.ElemGroupChange)
				OnScreens(delegate { FireGroupProfileChanged(group, doc); });
			if (doc != null && doc.DocumentElement != null && doc.DocumentElement.Name == Consts.ElemUserChange)
				OnScreens(delegate { FireUserProfileChanged(userFrom, doc); });
			if (doc != null && doc.DocumentElement != null && doc.DocumentElement.Name == "modified")
			{
				if (FolderModifiedEvent != null)
					FolderModifiedEvent(this, userFrom, userTo, group, doc);
			}

			if (XmlMessageEvent != null)
				XmlMessageEvent(this, userFrom, userTo, group, doc);
		}

		public void OnInvalidHashTreeNotice(Host hostSource, Group group, XmlDocument doc)
		{
		}

		public void OnInvalidBlockNotice(Host hostSource, Group group, XmlDocument doc)
		{
		}

		public void OnDownloadRequest(Host hostSource, Group group, XmlDocument docRequest,
			Grouper.Network.OutgoingResponses.Download resp, ConnectionTypes type)
		{
			if (DownloadRequestEvent != null)
				DownloadRequestEvent(this, hostSource, group, docRequest, resp);
		}

		public bool OnDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, ConnectionTypes type)
		{
			bool fHandled = false;
			HandleDownloadResponse(hostSource, group, resp, ref fHandled);
			return fHandled;
		}

		/// <summary>
		/// Answers the screens' managers asked for (a search of a member's shares), in App.Managers.cs.
		/// </summary>
		partial void HandleDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, ref bool fHandled);

		public void OnStreamFailure(Host hostSource, Group group, string strStatus)
		{
			if (StreamFailureEvent != null)
				StreamFailureEvent(this, hostSource, group, strStatus);
		}

		public Guid GetFileStream(User user, Group group, ItemLID idFile)
		{
			return Guid.Empty;
		}
		#endregion
	}
}
