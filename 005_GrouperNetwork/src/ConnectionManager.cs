using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Grouper.Network.UsersService;

namespace Grouper.Network
{
	/// <summary>
	/// The host's network: signs the host on at the users web service, keeps the hosts, users and
	/// groups it hears of, listens on its port for other hosts, opens connections to them (direct,
	/// bridged or peer to peer) and hands the packets they send to the Handle* methods and on to
	/// the callback.
	/// </summary>
	public partial class ConnectionManager
	{
		/// <summary>
		/// What the program sets before the network starts.
		/// </summary>
		public class Settings
		{
			/// Address of the users web service (null: the proxy's own address)
			public string UsersServiceURL;
			/// Whether uploads are throttled
			public bool LimitBandwidth = true;
			/// Whether web peers are not used as download sources
			public bool IgnoreWebAsHost;
			/// Where bridging events are recorded (may be null)
			public ILogBridging BridgeLog;
			/// Client version sent when the host connects
			public int Version;
		}

		/// <summary>
		/// Order in which queued downloads are started; lower values go first.
		/// </summary>
		public enum DownloadPriority
		{
			FOREGROUND = 0,
			User = 1,
			High = 2,
			Normal = 3,
			NORMAL = Normal,
			RegularPeerDownload = 4,
			Low = 5,
			Background = 6,
		}

		/// <summary>
		/// How a connection to another host was made.
		/// </summary>
		public enum BridgeType
		{
			None,
			Direct,
			P2P,
			Reverse,
			LAN,
			Full,
		}

		public delegate void HandleHomepageRequestDelegate(IncomingHttpRequest req);

		/// Raised for requests to /home/... on the listening port
		public event HandleHomepageRequestDelegate HandleHomepageRequest;

		// ms to wait for a direct connection to another host
		private const int _cmsConnectTimeout = 5000;

		private IConnectionManagerCallback _cmc;
		private Settings _settings;

		private HostID _idHost;
		private string _strKey;
		private Host _host;
		private bool _fStartupCompleted;
		private TimeSpan _tsServerOffset = TimeSpan.Zero;

		private Hashtable _mapHosts = new Hashtable();
		private Hashtable _mapUsers = new Hashtable();
		private Hashtable _mapGroups = new Hashtable();

		// host -> the connection packets to it are sent on
		private Hashtable _mapConnections = new Hashtable();
		// every open connection, to close them on shutdown
		private ArrayList _rgConnections = new ArrayList();
		// bridge id -> BridgeConnector waiting for its response
		private Hashtable _mapBridges = new Hashtable();
		// bridge id -> BridgeState of a bridge this host relays, waiting for its far end
		private Hashtable _mapBridgeStates = new Hashtable();
		// p2p id -> P2PConnection waiting for its response
		private Hashtable _mapP2P = new Hashtable();

		private Socket _sockListen;
		private int _nBoundPort;

		private BandwidthManager _bm;
		private ConnectionRecycler _recycler = new ConnectionRecycler();
		private LANConnector _lan;
		private Watchdog _watchdog;
		private MultiStreamServer _mss = new MultiStreamServer();
		private AsyncDelegateThread _threadCloseConnection = new AsyncDelegateThread();
		private AsyncDelegateThread _threadDownloads = new AsyncDelegateThread();
		private HttpConnection.ConnectionCloseHandler _callbackOnConnectionClose;

		private delegate void DownloadDelegate(Host host, Router router, XmlDocument doc, AsyncCallback callback, object state);

		public ConnectionManager(IConnectionManagerCallback cmc, Settings settings)
		{
			_cmc = cmc;
			_settings = settings != null ? settings : new Settings();
			_bm = new BandwidthManager(this, _settings.LimitBandwidth);
			_lan = new LANConnector(this);
			_callbackOnConnectionClose = new HttpConnection.ConnectionCloseHandler(OnConnectionClose);
		}

		#region properties

		public Host Host
		{
			get { return _host; }
		}

		public bool IsMaster
		{
			get { return _host != null && _host.IsMaster; }
		}

		public bool StartupCompleted
		{
			get { return _fStartupCompleted; }
		}

		/// The port this host listens on
		public int BoundPort
		{
			get { return _nBoundPort; }
		}

		/// Now, by the users web service's clock
		public DateTime ServerTime
		{
			get { return DateTime.Now + _tsServerOffset; }
		}

		public BandwidthManager BandwidthManager
		{
			get { return _bm; }
		}

		public IConnectionManagerCallback Callback
		{
			get { return _cmc; }
		}

		public bool IgnoreWebAsHost
		{
			get { return _settings.IgnoreWebAsHost; }
		}

		public ILogBridging BridgeLog
		{
			get { return _settings.BridgeLog; }
			set { _settings.BridgeLog = value; }
		}

		internal AsyncDelegateThread CloseConnectionThread
		{
			get { return _threadCloseConnection; }
		}

		#endregion

		#region users web service

		/// <summary>
		/// A proxy for the users web service at the address of the settings.
		/// </summary>
		public UsersService.UsersService GetUsersService()
		{
			UsersService.UsersService us = new UsersService.UsersService();
			if (_settings.UsersServiceURL != null && _settings.UsersServiceURL.Length > 0)
				us.Url = _settings.UsersServiceURL;
			return us;
		}

		/// <summary>
		/// Asks the service for a new host identity.
		/// </summary>
		public CreateHostResCode CreateHost(int idDistro, ref HostID idHost, ref string strKey)
		{
			try
			{
				using (UsersService.UsersService us = GetUsersService())
				{
					HostCreationInfo hci = new HostCreationInfo();
					hci.Distro = idDistro;
					return us.CreateHost2(hci, out idHost, out strKey);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("ConnectionManager.CreateHost: " + e.Message);
				return CreateHostResCode.InternalServerError;
			}
		}

		public void ReportStats(DateTime dateStart, bool fCrashed, StatsInfo si)
		{
			using (UsersService.UsersService us = GetUsersService())
			{
				us.ReportStats(dateStart, fCrashed, si);
			}
		}

		/// <summary>
		/// Reports a past session (started at dateStart, ended at dateEnd).
		/// </summary>
		public void ReportSession(DateTime dateStart, DateTime dateEnd, bool fCrashed)
		{
			using (UsersService.UsersService us = GetUsersService())
			{
				us.ReportSession(dateStart, dateEnd, fCrashed);
			}
		}

		public GroupOpResCode TellFriends(UserID idUser, string strPwordHash, string strSubject, string strMessage, string[] rgEmails, int[] rgFileIds)
		{
			using (UsersService.UsersService us = GetUsersService())
			{
				return us.TellFriendsWithThumbnails(idUser, strPwordHash, strSubject, strMessage, rgEmails, idUser.Value, rgFileIds);
			}
		}

		/// <summary>
		/// After the account moved to this host: the service's layout is read again.
		/// </summary>
		public void CompleteTransferHost()
		{
			if (_host == null)
				return;

			LoadLayout(new GroupID[0]);
			ConnectGroups();
		}

		#endregion

		#region startup and shutdown

		/// <summary>
		/// Listens on nPortListen, signs the host on at the users web service and takes its clock.
		/// </summary>
		public StartHostResCode Startup(HostID idHost, string strKey, int nPortListen, ICollection rgConnectPorts, bool fForceNonRoutable, bool fEnableWatchdog)
		{
			_idHost = idHost;
			_strKey = strKey;

			Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				sock.Bind(new IPEndPoint(IPAddress.Any, nPortListen));
				sock.Listen(32);
			}
			catch (SocketException e)
			{
				Trace.WriteLine("ConnectionManager.Startup: " + e.Message);
				sock.Close();
				return StartHostResCode.UnableToBind;
			}
			_nBoundPort = ((IPEndPoint)sock.LocalEndPoint).Port;

			ArrayList alPorts = new ArrayList();
			alPorts.Add(_nBoundPort);
			if (rgConnectPorts != null)
				foreach (object port in rgConnectPorts)
					alPorts.Add(Convert.ToInt32(port));

			ConnectHostParams parms = new ConnectHostParams();
			parms.Host = idHost;
			parms.Key = strKey;
			parms.Ports = (int[])alPorts.ToArray(typeof(int));
			parms.Version = _settings.Version;
			parms.LocalPort = _nBoundPort;
			parms.LocalAddresses = GetLocalAddresses();

			StartHostResCode res;
			ConnectHostResult result;
			try
			{
				using (UsersService.UsersService us = GetUsersService())
				{
					res = us.ConnectHost3(parms, out result);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("ConnectionManager.Startup: " + e.Message);
				sock.Close();
				return StartHostResCode.NetworkError;
			}

			if (res != StartHostResCode.OK)
			{
				sock.Close();
				return res;
			}

			if (result != null && result.ServerTime != DateTime.MinValue)
				_tsServerOffset = result.ServerTime.ToLocalTime() - DateTime.Now;

			lock (this)
			{
				_host = (Host)_mapHosts[idHost];
				if (_host == null)
				{
					_host = new Host(idHost, !fForceNonRoutable, new IPEndPoint(IPAddress.Loopback, _nBoundPort));
					_mapHosts[idHost] = _host;
				}
				_host.LocalPort = _nBoundPort;
				_host.LocalAddresses = parms.LocalAddresses;
				_sockListen = sock;
			}

			_sockListen.BeginAccept(new AsyncCallback(OnAccept), _sockListen);
			_bm.Start();

			if (fEnableWatchdog)
			{
				_watchdog = new Watchdog(this);
				_watchdog.Start();
			}

			_fStartupCompleted = true;

			// the users of this host and their groups are known from the start (they join the
			// groups when they sign in)
			LoadLayout(new GroupID[0]);
			return StartHostResCode.OK;
		}

		/// <summary>
		/// Leaves the network: the service is told, connections and the port are closed.
		/// </summary>
		public void Shutdown()
		{
			_fStartupCompleted = false;

			if (_host != null && _idHost.IsValid)
			{
				try
				{
					using (UsersService.UsersService us = GetUsersService())
					{
						us.Timeout = 5000;
						us.UpdateHostOnline(_idHost, _strKey, false);
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine("ConnectionManager.Shutdown: " + e.Message);
				}
			}

			Socket sock;
			ArrayList rgConnections;
			lock (this)
			{
				sock = _sockListen;
				_sockListen = null;
				rgConnections = new ArrayList(_rgConnections);
				_rgConnections.Clear();
				_mapConnections.Clear();
				_host = null;
			}

			if (sock != null)
				try { sock.Close(); } catch (Exception) {}

			foreach (HttpConnection con in rgConnections)
				con.CloseWithoutCallback();

			if (_watchdog != null)
				_watchdog.Stop();
			_bm.Stop();
			_recycler.Stop();
			_mss.ClearAll();
			_threadDownloads.Dispose();
			_threadCloseConnection.Dispose();
		}

		private static AddrMaskPair[] GetLocalAddresses()
		{
			ArrayList al = new ArrayList();
			try
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					foreach (UnicastIPAddressInformation ai in ni.GetIPProperties().UnicastAddresses)
					{
						if (ai.Address.AddressFamily != AddressFamily.InterNetwork || IPAddress.IsLoopback(ai.Address))
							continue;

						AddrMaskPair amp = new AddrMaskPair();
						amp.Address = BitConverter.ToUInt32(ai.Address.GetAddressBytes(), 0);
						if (ai.IPv4Mask != null)
							amp.NetMask = BitConverter.ToUInt32(ai.IPv4Mask.GetAddressBytes(), 0);
						al.Add(amp);
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("ConnectionManager.GetLocalAddresses: " + e.Message);
			}
			return (AddrMaskPair[])al.ToArray(typeof(AddrMaskPair));
		}

		#endregion

		#region hosts, users and groups

		public Host GetHost(HostID id)
		{
			lock (this)
			{
				return (Host)_mapHosts[id];
			}
		}

		public Host GetHost(string strID)
		{
			int n;
			if (strID == null || !int.TryParse(strID, out n))
				return null;
			return GetHost(new HostID(n));
		}

		public User GetUser(UserID id)
		{
			lock (this)
			{
				return (User)_mapUsers[id];
			}
		}

		public User GetUser(string strID)
		{
			int n;
			if (strID == null || !int.TryParse(strID, out n))
				return null;
			return GetUser(new UserID(n));
		}

		public Group GetGroup(GroupID id)
		{
			lock (this)
			{
				return (Group)_mapGroups[id];
			}
		}

		public Group GetGroup(string strID)
		{
			int n;
			if (strID == null || !int.TryParse(strID, out n))
				return null;
			return GetGroup(new GroupID(n));
		}

		/// <summary>
		/// The host with this id, made known here if it was not (a tracker names peers by id and
		/// endpoint; a null endpoint is a host that cannot be reached directly).
		/// </summary>
		public Host CreateHost(HostID id, IPEndPoint ep)
		{
			lock (this)
			{
				Host host = (Host)_mapHosts[id];
				if (host == null)
				{
					host = id == HostID.Master ? new MasterHost(ep) : new Host(id, ep != null, ep);
					_mapHosts[id] = host;
				}
				else if (ep != null && host != _host)
				{
					host.SetRoutability(true, ep);
				}
				return host;
			}
		}

		/// <summary>
		/// The group, read from the service (also when this host knows it: another local user of
		/// this host may just have joined it).
		/// </summary>
		public Group GetGroupLayout(GroupID id)
		{
			Group group = GetGroup(id);
			if (LoadLayout(new GroupID[] { id }))
			{
				group = GetGroup(id);
				// a group just joined is connected like the groups of a sign-in
				ConnectGroups();
			}
			return group;
		}

		/// <summary>
		/// The one User object of a user who signed in on this host; its groups are read from the
		/// service and connected.
		/// </summary>
		public User AddLocalUser(UserInfoNew ui)
		{
			User user;
			lock (this)
			{
				user = (User)_mapUsers[ui.ID];
				if (user == null)
				{
					user = new User(_host, ui);
					_mapUsers[ui.ID] = user;
				}
				else
				{
					user.UpdateProfile(ui);
					user.SetHost(_host);
				}
				_host.AddUser(user);
				user.Login(true);
			}

			LoadLayout(new GroupID[0]);
			ConnectGroups();

			// hosts already connected hear of the sign-in
			foreach (Group group in new ArrayList(user.Groups))
			{
				foreach (Host host in GetOtherOnlineHosts(group))
					SendPacket(new OutgoingRequests.UserLogin(user, true), host, new Router(group));
			}
			return user;
		}

		/// <summary>
		/// The local user signs out: the other hosts of its groups are told.
		/// </summary>
		public void LogoffUser(User user)
		{
			if (user == null)
				return;

			user.Login(false);
			foreach (Group group in new ArrayList(user.Groups))
			{
				foreach (Host host in GetOtherOnlineHosts(group))
					SendPacket(new OutgoingRequests.UserLogin(user, false), host, new Router(group));
			}
		}

		/// <summary>
		/// A group just created at the service, with its creator as leader.
		/// </summary>
		public Group AddGroup(User creator, GroupInfo gi)
		{
			Group group;
			// the service made the group's key: the group is taken from its layout, as members get it
			if (gi.Key == null)
				LoadLayout(new GroupID[] { gi.ID });
			lock (this)
			{
				group = (Group)_mapGroups[gi.ID];
				if (group == null)
					_mapGroups[gi.ID] = group = new Group(creator, gi);
				creator.AddMembership(group, DateTime.UtcNow, true);
				if (_host != null)
					_host.SetOnlineIn(group, true);
			}

			if (_cmc != null)
				_cmc.OnGroupConnectionChange(group, true);
			return group;
		}

		/// <summary>
		/// The local users left the group (or it was deleted): it is dropped here.
		/// </summary>
		public void RemoveGroup(Group group)
		{
			if (group == null)
				return;

			lock (this)
			{
				// the other hosts too: a join again connects to them anew
				foreach (Host host in new ArrayList(group.Hosts))
					host.SetOnlineIn(group, false);
				foreach (User user in new ArrayList(group.Users))
					user.DeleteMembership(group);
				_mapGroups.Remove(group.ID);
				if (_host != null)
					_host.SetOnlineIn(group, false);
			}

			if (_cmc != null)
				_cmc.OnGroupConnectionChange(group, false);
		}

		/// <summary>
		/// Members left the group or were removed from it: the other online hosts of the group are
		/// told (RemoveMembers), and this host takes the change as they do.
		/// </summary>
		public void RemoveMembers(Group group, ICollection users)
		{
			XmlDocument doc = CreateUsersDocument(users);
			foreach (Host host in GetOtherOnlineHosts(group))
			{
				OutgoingRequests.RemoveMembers packet = new OutgoingRequests.RemoveMembers();
				packet.SetBody(doc, false, false);
				SendPacket(packet, host, new Router(group));
			}
			HandleRemoveMembers(_host, group, doc);
		}

		/// <summary>
		/// The creator deleted the group: the other online hosts of the group are told
		/// (DeleteGroupNotification), and it is dropped here.
		/// </summary>
		public void DeleteGroup(Group group, User creator)
		{
			foreach (Host host in GetOtherOnlineHosts(group))
				SendPacket(new OutgoingRequests.DeleteGroupNotification(creator), host, new Router(group));
			RemoveGroup(group);
		}

		/// <summary>
		/// Members were made leaders of the group (or no longer are): the other online hosts of the
		/// group are told (ChangeMembershipLeaders), and the memberships here change.
		/// </summary>
		public void ChangeMembershipLeaders(Group group, ICollection users, bool fLeader)
		{
			XmlDocument doc = CreateUsersDocument(users);
			foreach (Host host in GetOtherOnlineHosts(group))
			{
				OutgoingRequests.ChangeMembershipLeaders packet = new OutgoingRequests.ChangeMembershipLeaders(fLeader);
				packet.SetBody(doc, false, false);
				SendPacket(packet, host, new Router(group));
			}
			foreach (User user in users)
				if (user.IsMemberOf(group))
					user.ChangeMembershipLeader(group, fLeader);
		}

		/// <summary>
		/// The group's new profile, saved at the service: the group takes it, and the other online
		/// hosts of the group are told what changed (an XML message, group-change; server-image for
		/// a picture uploaded anew, fServerImage).
		/// </summary>
		public void ChangeGroupProfile(User user, Group group, GroupInfo gi, bool fServerImage)
		{
			XmlDocument doc = WithServerImage(group.GetChanges(gi), "group-change", fServerImage);
			group.UpdateProfile(gi);
			if (doc != null)
				SendXml(user, null, group, doc);
		}

		/// <summary>
		/// The user's new profile, saved at the service: the user takes it, and the other online
		/// hosts of the user's groups are told what changed (an XML message, user-change;
		/// server-image for a picture uploaded anew, fServerImage).
		/// </summary>
		public void ChangeUserProfile(User user, UserInfoNew ui, bool fServerImage)
		{
			XmlDocument doc = WithServerImage(user.GetProfileChanges(ui), "user-change", fServerImage);
			user.UpdateProfile(ui);
			if (doc != null)
				foreach (Group group in new ArrayList(user.Groups))
					SendXml(user, null, group, doc);
		}

		/// <summary>
		/// A picture uploaded anew keeps its type and address: the changes (strName, made when there
		/// are none) carry server-image, so the others fetch the picture again.
		/// </summary>
		private static XmlDocument WithServerImage(XmlDocument doc, string strName, bool fServerImage)
		{
			if (!fServerImage)
				return doc;
			if (doc == null)
			{
				doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement(strName));
			}
			doc.DocumentElement.SetAttribute("server-image", "true");
			return doc;
		}

		/// <summary>
		/// Reads the layout of groups (all groups of this host's users for an empty list) from the
		/// service and merges it into the hosts, users and groups known here.
		/// </summary>
		private bool LoadLayout(GroupID[] rgGroups)
		{
			GroupLayoutNew gl;
			try
			{
				using (UsersService.UsersService us = GetUsersService())
				{
					StartHostResCode res = us.GetGroupLayoutNE(_idHost, _strKey, rgGroups, DateTime.MinValue, out gl);
					if (res != StartHostResCode.OK || gl == null)
						return false;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("ConnectionManager.LoadLayout: " + e.Message);
				return false;
			}

			ApplyLayout(gl);
			return true;
		}

		private void ApplyLayout(GroupLayoutNew gl)
		{
			lock (this)
			{
				if (gl.rgHostInfos != null)
				{
					foreach (HostInfo hi in gl.rgHostInfos)
					{
						IPEndPoint ep = null;
						IPAddress addr;
						if (hi.IPAddress != null && IPAddress.TryParse(hi.IPAddress, out addr))
							ep = new IPEndPoint(addr, hi.Port);

						Host host = (Host)_mapHosts[hi.ID];
						if (host == null)
						{
							host = new Host(hi.ID, hi.IsRoutable, ep);
							_mapHosts[hi.ID] = host;
						}
						else if (host != _host && ep != null)
						{
							host.SetRoutability(hi.IsRoutable, ep);
						}
						if (host != _host)
							host.LocalPort = hi.LocalPort;
					}
				}

				if (gl.rgHostAddresses != null)
				{
					Hashtable mapAddresses = new Hashtable();
					foreach (HostAddress ha in gl.rgHostAddresses)
					{
						ArrayList al = (ArrayList)mapAddresses[ha.HostID];
						if (al == null)
							mapAddresses[ha.HostID] = al = new ArrayList();
						al.Add(ha);
					}
					foreach (HostID id in mapAddresses.Keys)
					{
						Host host = (Host)_mapHosts[id];
						if (host != null && host != _host)
							host.LocalAddresses = (ICollection)mapAddresses[id];
					}
				}

				if (gl.rgUserInfos != null)
				{
					foreach (UserInfoNew ui in gl.rgUserInfos)
					{
						Host host = (Host)_mapHosts[ui.HostID];
						User user = (User)_mapUsers[ui.ID];
						if (user == null)
						{
							user = new User(host, ui);
							_mapUsers[ui.ID] = user;
						}
						else
						{
							user.UpdateProfile(ui);
							if (host != null)
								user.SetHost(host);
						}
						if (host != null)
							host.AddUser(user);
					}
				}

				if (gl.rgGroupInfos != null)
				{
					foreach (GroupInfo gi in gl.rgGroupInfos)
					{
						if (_mapGroups[gi.ID] == null)
							_mapGroups[gi.ID] = new Group((User)_mapUsers[gi.CreatorID], gi);
					}
				}

				if (gl.rgGroupMemberships != null)
				{
					foreach (GroupMembership gm in gl.rgGroupMemberships)
					{
						User user = (User)_mapUsers[gm.UserID];
						Group group = (Group)_mapGroups[gm.GroupID];
						if (user != null && group != null)
							user.AddMembership(group, gm.DateJoined.ToUniversalTime(), gm.IsLeader);
					}
				}

				if (_host != null)
				{
					foreach (Group group in _host.Groups)
						_host.SetOnlineIn(group, true);
				}
			}
		}

		/// <summary>
		/// Opens a connection to every other reachable host of this host's groups and joins the
		/// groups there (in the background).
		/// </summary>
		private void ConnectGroups()
		{
			Host hostMe = _host;
			if (hostMe == null)
				return;

			foreach (Group group in hostMe.Groups)
			{
				if (_cmc != null)
					_cmc.OnGroupConnectionChange(group, true);

				foreach (Host host in new ArrayList(group.Hosts))
				{
					if (host == hostMe || host.IsOnlineIn(group) || host.EndPoint == null)
						continue;

					Host hostT = host;
					Group groupT = group;
					ThreadPool.QueueUserWorkItem(delegate(object o) { ConnectToGroup(hostT, groupT); });
				}
			}
		}

		private void ConnectToGroup(Host host, Group group)
		{
			try
			{
				HttpConnection con = GetConnection(host);
				if (con == null)
					return;

				User userJoining = null;
				foreach (User user in _host.GetOnlineUsers(group))
				{
					userJoining = user;
					break;
				}

				// a host behind a firewall takes the first routable host it joins the group at as
				// its parent there, and tells every host, so they can reach it through the parent
				Host hostParent = null;
				if (!_host.IsRoutable)
				{
					lock (this)
					{
						hostParent = _host.GetParent(group);
						if (hostParent == null && host.IsRoutable)
						{
							_host.SetParent(group, host);
							hostParent = host;
						}
					}
				}

				OutgoingRequests.ConnectToGroup packet = new OutgoingRequests.ConnectToGroup(userJoining, hostParent);
				packet.SetBody(CreateUsersDocument(group), false, false);
				con.SendPacket(packet, new RoutingInfo(_host, host, group));
			}
			catch (Exception e)
			{
				Trace.WriteLine("ConnectionManager.ConnectToGroup: " + e.Message);
			}
		}

		/// <summary>
		/// The users of this host that are signed in and members of the group:
		/// &lt;users&gt;&lt;user id="..."/&gt;...&lt;/users&gt;
		/// </summary>
		private XmlDocument CreateUsersDocument(Group group)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement eltUsers = doc.CreateElement("users");
			doc.AppendChild(eltUsers);
			if (_host != null)
			{
				foreach (User user in _host.GetOnlineUsers(group))
					eltUsers.AppendChild(user.CreateIDElement(doc, "user"));
			}
			return doc;
		}

		/// <summary>
		/// The users: &lt;users&gt;&lt;user id="..."/&gt;...&lt;/users&gt;
		/// </summary>
		private static XmlDocument CreateUsersDocument(ICollection users)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("users"));
			foreach (User user in users)
				doc.DocumentElement.AppendChild(user.CreateIDElement(doc, "user"));
			return doc;
		}

		/// <summary>
		/// Marks the host online in the group with the users the document names signed in, and
		/// tells the callback what changed.
		/// </summary>
		private void SetHostOnline(Host host, Group group, XmlDocument docUsers)
		{
			bool fWasOnline = host.IsOnlineIn(group);
			host.SetOnlineIn(group, true);

			ArrayList alLoggedIn = new ArrayList();
			if (docUsers != null && docUsers.DocumentElement != null)
			{
				foreach (XmlElement elt in docUsers.DocumentElement.SelectNodes("user"))
				{
					UserID idUser;
					if (!XmlUtils.Read(elt, "id", out idUser))
						continue;
					User user = GetUser(idUser);
					if (user != null && !user.IsLoggedIn)
					{
						user.Login(true);
						alLoggedIn.Add(user);
					}
				}
			}

			if (_cmc == null)
				return;

			if (!fWasOnline)
				_cmc.OnHostOnlineStatusChange(host, group, true);
			foreach (User user in alLoggedIn)
				_cmc.OnUserOnlineStatusChange(user, group, true);
		}

		private void SetHostOffline(Host host)
		{
			ArrayList rgGroups = new ArrayList(host.OnlineGroups);
			host.TakeOffline();

			foreach (User user in new ArrayList(host.Users))
			{
				if (!user.IsLoggedIn)
					continue;
				user.Login(false);
				if (_cmc != null)
					foreach (Group group in rgGroups)
						_cmc.OnUserOnlineStatusChange(user, group, false);
			}

			if (_cmc != null)
				foreach (Group group in rgGroups)
					_cmc.OnHostOnlineStatusChange(host, group, false);
		}

		private ICollection GetOtherOnlineHosts(Group group)
		{
			ArrayList al = new ArrayList();
			foreach (Host host in group.OnlineHosts)
				if (host != _host)
					al.Add(host);
			return al;
		}

		#endregion

		#region connections

		private void OnAccept(IAsyncResult ar)
		{
			Socket sockListen = (Socket)ar.AsyncState;
			Socket sock;
			try
			{
				sock = sockListen.EndAccept(ar);
			}
			catch (Exception)
			{
				// the port was closed
				return;
			}

			try
			{
				sockListen.BeginAccept(new AsyncCallback(OnAccept), sockListen);
			}
			catch (Exception)
			{
			}

			HttpConnection con = new HttpConnection(this, sock);
			AddConnection(con);
			con.StartReceiving();
		}

		private void AddConnection(HttpConnection con)
		{
			lock (this)
			{
				if (_rgConnections.Contains(con))
					return;
				_rgConnections.Add(con);
			}
			con.OnConnectionClose += _callbackOnConnectionClose;
		}

		/// <summary>
		/// Packets to the host go on this connection from now on.
		/// </summary>
		private void SetConnection(Host host, HttpConnection con)
		{
			lock (this)
			{
				con.Host = host;
				_mapConnections[host] = con;
			}
		}

		private void OnConnectionClose(HttpConnection con)
		{
			Host host = null;
			lock (this)
			{
				_rgConnections.Remove(con);
				if (con.Host != null && _mapConnections[con.Host] == con)
				{
					host = con.Host;
					_mapConnections.Remove(host);
				}
			}

			if (host != null && host != _host)
				SetHostOffline(host);
		}

		/// <summary>
		/// The open connection to the host, or a new direct one; null if it cannot be reached.
		/// </summary>
		public HttpConnection GetConnection(Host host)
		{
			if (host == null || host == _host)
				return null;

			lock (this)
			{
				HttpConnection conOpen = (HttpConnection)_mapConnections[host];
				if (conOpen != null && conOpen.IsConnected)
					return conOpen;
			}

			HttpConnection con = ConnectLAN(host);
			if (con == null)
			{
				if (host.EndPoint == null)
					return null;

				con = new HttpConnection(this, host);
				if (!con.Connect(host.EndPoint, _cmsConnectTimeout))
					return null;
			}

			if (_settings.BridgeLog != null)
				_settings.BridgeLog.Direct(host, new Router((Group)null));

			con.Host = host;
			AddConnection(con);
			lock (this)
			{
				HttpConnection conOpen = (HttpConnection)_mapConnections[host];
				if (conOpen != null && conOpen.IsConnected)
				{
					// another thread connected first
					con.CloseWithoutCallback();
					return conOpen;
				}
				_mapConnections[host] = con;
			}
			return con;
		}

		/// <summary>
		/// A connection over the local network to a host on one of this host's subnets, or null.
		/// </summary>
		private HttpConnection ConnectLAN(Host host)
		{
			if (_host == null || !host.UseLocalEndPoint)
				return null;

			ICollection rgEndPoints = host.GetEndPointsOnSameSubnetAs(_host);
			if (rgEndPoints == null || rgEndPoints.Count == 0)
				return null;

			IAsyncResult ar = _lan.BeginConnect(host, rgEndPoints, null, null);
			ar.AsyncWaitHandle.WaitOne(_cmsConnectTimeout, false);
			HttpConnection con = _lan.EndConnect(ar);
			if (con == null)
				host.FailedLANConnect();
			return con;
		}

		/// <summary>
		/// A connection for a download: an idle one from the recycler, or a new direct one. With
		/// simple recycling it goes back to the recycler at the end of the reply's body; without,
		/// whoever takes it returns it.
		/// </summary>
		private HttpConnection GetDownloadConnection(Host host, bool fSimpleRecycling)
		{
			HttpConnection con = _recycler.GetConnection(host, fSimpleRecycling);
			if (con != null && con.IsConnected)
				return con;

			if (host == null)
				return null;

			// this host's own requests (searches, downloads and streams of its own users' files) go
			// to its own port on this machine, as a LAN host's do, and are answered there
			if (host == _host)
			{
				con = new HttpLanConnection(this, host.Name);
				if (!con.Connect(new IPEndPoint(IPAddress.Loopback, _nBoundPort), _cmsConnectTimeout))
					return null;
			}
			else
				con = ConnectLAN(host);
			if (con == null)
			{
				if (host.EndPoint == null)
					return null;

				con = new HttpConnection(this, host);
				if (!con.Connect(host.EndPoint, _cmsConnectTimeout))
					return null;
			}

			AddConnection(con);
			_recycler.RegisterConnection(host, con, fSimpleRecycling);
			return con;
		}

		/// <summary>
		/// The stream asked for arrived: it is played to the listeners waiting for it on the
		/// listening port.
		/// </summary>
		public bool ReplyWithStream(Guid idStream, Stream stream)
		{
			MultiStreamer streamer = _mss.GetMultiStreamer(idStream);
			if (streamer == null)
				return false;

			streamer.Stream(stream);
			return true;
		}

		/// <summary>
		/// The host refused the stream: its listeners get an error and the callback is told.
		/// </summary>
		public void FailStream(Host hostSource, Group group, Guid idStream, string strStatus)
		{
			MultiStreamer streamer = _mss.GetMultiStreamer(idStream);
			if (streamer != null)
				streamer.Fail(503, strStatus);

			if (_cmc != null)
				_cmc.OnStreamFailure(hostSource, group, strStatus);
		}

		public void ReturnConnectionToRecycler(HttpConnection con)
		{
			_recycler.ReturnConnection(con);
		}

		#endregion

		#region sending

		/// <summary>
		/// Sends the packet to the host, routed through the router; false if the host cannot be
		/// reached (directly or, for a host behind a firewall, through a bridge).
		/// </summary>
		public bool SendPacket(OutgoingPacket packet, Host host, Router router)
		{
			if (host == null)
				return false;

			RoutingInfo ri = new RoutingInfo(_host, host, router);
			HttpConnection con = GetConnection(host);
			if (con != null)
			{
				con.SendPacket(packet, ri);
				return true;
			}

			// a bridge request goes through a host of the group that is connected to the host
			if (packet is OutgoingRequests.IndirectBridge)
				return SendThroughGroup(packet, ri);

			// a host behind a firewall: a peer to peer connection first, else a bridge
			if (!host.IsRoutable && router.IsGroup && _host != null)
			{
				ThreadPool.QueueUserWorkItem(delegate(object o)
				{
					if (!SendP2P(packet, ri))
						BeginBridge(packet, ri);
				});
				return true;
			}

			return BeginBridge(packet, ri);
		}

		/// <summary>
		/// Sends the packet on to hostDest as coming from hostSource (a packet this host passes on).
		/// </summary>
		public bool SendPacket(OutgoingPacket packet, Host hostSource, Host hostDest, Group group)
		{
			HttpConnection con = GetConnection(hostDest);
			if (con == null)
				return false;

			con.SendPacket(packet, new RoutingInfo(hostSource, hostDest, group));
			return true;
		}

		/// <summary>
		/// The routable hosts of the router's group (the destination's parent first) that this host
		/// has a connection to.
		/// </summary>
		private ArrayList GetConnectedRoutableHosts(RoutingInfo ri)
		{
			ArrayList al = new ArrayList();
			if (!ri.Router.IsGroup)
				return al;

			Group group = ri.Router.Group;
			Host hostParent = ri.DestHost.GetParent(group);
			if (hostParent != null)
				al.Add(hostParent);
			foreach (Host host in group.OnlineRoutableHosts)
				if (!al.Contains(host))
					al.Add(host);

			ArrayList alConnected = new ArrayList();
			lock (this)
			{
				foreach (Host host in al)
				{
					HttpConnection con = (HttpConnection)_mapConnections[host];
					if (host != _host && host != ri.DestHost && con != null && con.IsConnected)
						alConnected.Add(host);
				}
			}
			return alConnected;
		}

		private bool SendThroughGroup(OutgoingPacket packet, RoutingInfo ri)
		{
			foreach (Host host in GetConnectedRoutableHosts(ri))
			{
				HttpConnection con = GetConnection(host);
				if (con != null)
				{
					con.SendPacket(packet, ri);
					return true;
				}
			}
			return false;
		}

		private bool SendP2P(OutgoingPacket packet, RoutingInfo ri)
		{
			foreach (Host hostRoutable in GetConnectedRoutableHosts(ri))
			{
				Trace.WriteLine("ConnectionManager.SendP2P: " + ri.DestHost.Name + " via " + hostRoutable.Name);
				P2PConnection p2p = RequestP2P(ri.DestHost, hostRoutable, ri.Router.Group);
				if (p2p != null)
				{
					p2p.SendPacket(packet, ri);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sends an XML message from a user to a user (or to every other host of the group when
		/// userTo is null).
		/// </summary>
		public bool SendXml(User userFrom, User userTo, Group group, XmlDocument doc)
		{
			OutgoingRequests.XmlMessage packet = new OutgoingRequests.XmlMessage(userFrom, userTo);
			packet.SetBody(doc, group != null, true);

			if (userTo != null)
			{
				if (userTo.Host == _host)
				{
					HandleXmlMessage(_host, group, userFrom, userTo, doc);
					return true;
				}
				return SendPacket(packet, userTo.Host, new Router(group));
			}

			if (group == null)
				return false;

			bool fSent = false;
			foreach (Host host in GetOtherOnlineHosts(group))
				fSent |= SendPacket(packet, host, new Router(group));
			return fSent;
		}

		public void SendInvalidHashTreeNotice(Host host, HttpConnection con, Router router, XmlDocument doc)
		{
			OutgoingPacket packet = new OutgoingRequests.InvalidHashTreeNotice();
			packet.SetBody(doc, true, false);
			con.SendPacket(packet, new RoutingInfo(_host, host, router));
		}

		public void SendInvalidBlockNotice(Host host, HttpConnection con, Router router, XmlDocument doc)
		{
			OutgoingPacket packet = new OutgoingRequests.InvalidBlockNotice();
			packet.SetBody(doc, true, false);
			con.SendPacket(packet, new RoutingInfo(_host, host, router));
		}

		/// <summary>
		/// Queues a download request to the host; the answer comes to the callback's
		/// OnDownloadResponse.
		/// </summary>
		public void StartDownload(Host host, Router router, XmlDocument doc, DownloadPriority priority)
		{
			StartDownload(host, router, doc, false, priority, null, null);
		}

		public void StartDownload(Host host, Router router, XmlDocument doc, bool fAllowPrivateConstructionList, DownloadPriority priority, AsyncCallback callBack, object callBackArg)
		{
			_threadDownloads.BeginInvoke(priority, new DownloadDelegate(DoStartDownload), host, router, doc, callBack, callBackArg);
		}

		/// <summary>
		/// Sends a download request on a connection already open to the host.
		/// </summary>
		public void StartDownload(Host host, HttpConnection con, Router router, XmlDocument doc)
		{
			OutgoingPacket packet = new OutgoingRequests.Download(con.IsLAN);
			packet.SetBody(doc, true, false);
			con.SendPacket(packet, new RoutingInfo(_host, host, router));
		}

		private void DoStartDownload(Host host, Router router, XmlDocument doc, AsyncCallback callback, object state)
		{
			HttpConnection con = null;
			try
			{
				// a file's request is a download's peer's: the download binds the connection to the
				// peer (UserDownload.HandleDownloadResponse), which asks for the file's ranges on it and
				// returns it when it closes (Peer.Close)
				con = GetDownloadConnection(host, doc.DocumentElement.Name != "file");
			}
			catch (Exception e)
			{
				Trace.WriteLine("ConnectionManager.StartDownload: " + e.Message);
			}

			if (con == null)
			{
				if (_cmc != null)
					_cmc.OnStreamFailure(host, router != null ? router.Group : null, "host-unreachable");
			}
			else
			{
				StartDownload(host, con, router, doc);
			}

			if (callback != null)
			{
				SimpleAsyncResult ar = new SimpleAsyncResult(callback, state);
				ar.DoCallback();
			}
		}

		/// <summary>
		/// Reaches a host that cannot be connected to directly: routable hosts of the group are
		/// asked to bridge to it.
		/// </summary>
		private bool BeginBridge(OutgoingPacket packet, RoutingInfo ri)
		{
			Router router = ri.Router;
			ArrayList rgHosts = new ArrayList();
			if (router.IsGroup)
			{
				foreach (Host host in router.Group.OnlineRoutableHosts)
					if (host != _host && host != ri.DestHost)
						rgHosts.Add(host);
			}
			else if (router.Hosts != null)
			{
				rgHosts.AddRange(router.Hosts);
			}

			if (rgHosts.Count == 0)
				return false;

			BridgeConnector bc = new BridgeConnector(this, Guid.NewGuid(), packet, ri, true, 5, new AsyncCallback(OnBridgeDone), null);
			lock (_mapBridges)
			{
				_mapBridges[bc.ID] = bc;
			}
			foreach (Host host in rgHosts)
				bc.BeginConnect(host);
			return true;
		}

		private void OnBridgeDone(IAsyncResult ar)
		{
			BridgeConnector bc = ar as BridgeConnector;
			if (bc == null)
				return;

			lock (_mapBridges)
			{
				_mapBridges.Remove(bc.ID);
			}
		}

		internal void LogBridgeStart(Guid idBridge, Host hostDest, Router router, HostID idBridgeHost)
		{
			if (_settings.BridgeLog != null)
				_settings.BridgeLog.Start(idBridge, hostDest, router, idBridgeHost);
		}

		/// <summary>
		/// A bridge came up: the connection now carries the packet (and later ones) to the host.
		/// </summary>
		internal void SendDelayedPacket(Guid idBridge, HttpConnection con, OutgoingPacket packet, RoutingInfo ri, HostID idBridgeHost, bool fSimpleRecycling)
		{
			if (_settings.BridgeLog != null)
				_settings.BridgeLog.Complete(idBridge, ri.Router, idBridgeHost);

			AddConnection(con);
			SetConnection(ri.DestHost, con);
			con.SendPacket(packet, ri);
		}

		#endregion

		public void Dump(StringBuilder sb)
		{
			ArrayList rgHosts, rgGroups;
			lock (this)
			{
				rgHosts = new ArrayList(_mapHosts.Values);
				rgGroups = new ArrayList(_mapGroups.Values);
			}

			sb.Append("Host: " + (_host != null ? _host.Name : "(none)") + " port " + _nBoundPort + "\r\n");
			sb.Append("Server time: " + ServerTime + "\r\n\r\n");
			foreach (Group group in rgGroups)
				group.Dump(sb);
			foreach (Host host in rgHosts)
				host.Dump(sb);
		}
	}
}
