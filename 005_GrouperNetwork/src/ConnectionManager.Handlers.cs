using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Xml;
using Grouper.Network.UsersService;

namespace Grouper.Network
{
	/// <summary>
	/// What the incoming packets call: each one updates what this host knows and tells the
	/// callback.
	/// </summary>
	public partial class ConnectionManager
	{
		/// <summary>
		/// Another host joins a group on this host. It is told which users here are signed in.
		/// </summary>
		internal bool HandleConnectToGroup(HttpConnection con, HostID idSourceHost, HostID idSourceHostParent, UserID idUser, GroupID idGroup, XmlDocument doc)
		{
			Host host = GetHost(idSourceHost);
			Group group = GetGroup(idGroup);

			// a host or member this host has not heard of yet, or one that just joined the group: ask
			// the service
			if ((host == null || group == null || !host.IsMemberOf(group) || (idUser.IsValid && GetUser(idUser) == null)) && idGroup.IsValid)
			{
				LoadLayout(new GroupID[] { idGroup });
				host = GetHost(idSourceHost);
				group = GetGroup(idGroup);
			}

			if (host == null || group == null || _host == null || !_host.IsMemberOf(group) || !host.IsMemberOf(group))
				return false;

			if (idSourceHostParent.IsValid)
			{
				Host hostParent = GetHost(idSourceHostParent);
				if (hostParent != null)
					host.SetParent(group, hostParent);
			}

			SetConnection(host, con);

			OutgoingResponses.ConnectToGroup resp = new OutgoingResponses.ConnectToGroup();
			resp.SetBody(CreateUsersDocument(group), false, false);
			con.SendPacket(resp, new RoutingInfo(_host, host, group));

			SetHostOnline(host, group, doc);
			return true;
		}

		/// <summary>
		/// The host this host joined a group on answered with its signed-in users.
		/// </summary>
		internal bool HandleConnectToGroupResponse(HttpConnection con, Group group, Host hostSource, XmlDocument doc)
		{
			if (group == null || hostSource == null)
				return false;

			SetConnection(hostSource, con);
			group.RoutableConnect(hostSource);
			SetHostOnline(hostSource, group, doc);
			return true;
		}

		internal void HandleUserLogin(HostID idSourceHost, Group group, UserID idUser, bool fLoggedIn)
		{
			User user = GetUser(idUser);
			if (user == null && group != null)
			{
				LoadLayout(new GroupID[] { group.ID });
				user = GetUser(idUser);
			}
			if (user == null)
				return;

			user.Login(fLoggedIn);
			if (_cmc == null)
				return;

			if (group != null)
				_cmc.OnUserOnlineStatusChange(user, group, fLoggedIn);
			else
				foreach (Group g in user.Groups)
					_cmc.OnUserOnlineStatusChange(user, g, fLoggedIn);
		}

		internal void HandleHostDisconnect(Host hostSource, Host hostDisconnecting)
		{
			if (hostDisconnecting == null || hostDisconnecting == _host)
				return;

			SetHostOffline(hostDisconnecting);
		}

		/// <summary>
		/// Members were removed from the group: &lt;... &gt;&lt;user id="..."/&gt;...
		/// </summary>
		internal void HandleRemoveMembers(Host hostSource, Group group, XmlDocument doc)
		{
			foreach (User user in MembersNamedIn(group, doc))
			{
				user.DeleteMembership(group);
				// a host left with no member is no longer in the group: its next join is news
				if (user.Host != null && user.Host != _host && !user.Host.IsMemberOf(group))
					user.Host.SetOnlineIn(group, false);
				// this host's last member was removed: it is out of the group, as when it leaves, so a
				// join again connects to the other hosts anew
				if (user.Host == _host && !_host.IsMemberOf(group))
					foreach (Host host in new ArrayList(group.Hosts))
						host.SetOnlineIn(group, false);
				if (_cmc != null)
					_cmc.OnUserLeaveGroup(user, group);
			}
		}

		/// <summary>
		/// The members of the group that the document names: &lt;... &gt;&lt;user id="..."/&gt;...
		/// </summary>
		private ArrayList MembersNamedIn(Group group, XmlDocument doc)
		{
			ArrayList users = new ArrayList();
			if (group == null || doc == null || doc.DocumentElement == null)
				return users;
			foreach (XmlElement elt in doc.DocumentElement.SelectNodes("//user"))
			{
				UserID idUser;
				User user = XmlUtils.Read(elt, "id", out idUser) ? GetUser(idUser) : null;
				if (user != null && user.IsMemberOf(group) && !users.Contains(user))
					users.Add(user);
			}
			return users;
		}

		/// <summary>
		/// Members were made leaders of the group or no longer are: &lt;... &gt;&lt;user id="..."/&gt;...
		/// The screens hear of it as of their hosts' state in the group, which redraws the members.
		/// </summary>
		internal void HandleChangeMembershipLeaders(Host hostSource, Group group, XmlDocument doc, bool fLeader)
		{
			foreach (User user in MembersNamedIn(group, doc))
			{
				user.ChangeMembershipLeader(group, fLeader);
				if (_cmc != null && user.Host != null)
					_cmc.OnHostOnlineStatusChange(user.Host, group, user.Host.IsOnlineIn(group));
			}
		}

		/// <summary>
		/// The group was deleted by its creator.
		/// </summary>
		internal void HandleDeleteGroup(Host hostSource, Group group, UserID idUser)
		{
			if (group == null)
				return;

			// only the creator may delete a group
			if (group.Creator != null && group.Creator.ID != idUser)
				return;

			lock (this)
			{
				foreach (User user in new ArrayList(group.Users))
					user.DeleteMembership(group);
				_mapGroups.Remove(group.ID);
				if (_host != null)
					_host.SetOnlineIn(group, false);
			}

			if (_cmc != null)
				_cmc.OnGroupDeleted(group);
		}

		internal void HandleXmlMessage(Host hostSource, Group group, User userFrom, User userTo, XmlDocument doc)
		{
			// a group's or member's new profile (group-change, user-change) is taken here; the screens
			// hear of it when it changed something (a member's change comes once a common group)
			XmlElement elt = doc != null ? doc.DocumentElement : null;
			if (elt != null && elt.Name == "group-change" && (group == null || !group.ChangeProperties(elt)))
				return;
			if (elt != null && elt.Name == "user-change" && (userFrom == null || !userFrom.ChangeProperties(elt)))
				return;
			if (_cmc != null)
				_cmc.OnXmlMesasge(userFrom, userTo, group, doc);
		}

		internal void HandleInvalidHashTreeNotice(HttpConnection con, Host hostSource, Host hostDest, Group group, XmlDocument doc)
		{
			if (_cmc != null)
				_cmc.OnInvalidHashTreeNotice(hostSource, group, doc);
		}

		internal void HandleInvalidBlockNotice(HttpConnection con, Host hostSource, Host hostDest, Group group, XmlDocument doc)
		{
			if (_cmc != null)
				_cmc.OnInvalidBlockNotice(hostSource, group, doc);
		}

		/// <summary>
		/// The callback fills in the response to a download request; it goes back on the same
		/// connection.
		/// </summary>
		internal bool HandleDownloadRequest(HttpConnection con, Host hostSource, Host hostDest, Group group, XmlDocument doc)
		{
			if (doc == null || _cmc == null)
				return false;

			OutgoingResponses.Download resp = new OutgoingResponses.Download();
			_cmc.OnDownloadRequest(hostSource, group, doc, resp, con.ConnectionType);
			con.SendPacket(resp, new RoutingInfo(_host, hostSource, group));
			return true;
		}

		internal bool HandleDownloadResponse(HttpConnection con, Host hostSource, Group group, IncomingResponses.Download resp)
		{
			if (_cmc == null)
				return false;

			return _cmc.OnDownloadResponse(hostSource, group, resp, con.ConnectionType);
		}

		/// <summary>
		/// A ping answer: either for a LAN connection attempt or a keep-alive ping.
		/// </summary>
		internal bool HandlePingResponse(IncomingResponses.Ping resp)
		{
			if (_lan.HandlePingResponse(resp))
				return true;

			return resp.StatusCode == 200;
		}

		/// <summary>
		/// Requests on the listening port that are not commands: /home/... pages and media streams.
		/// </summary>
		internal void HandleHttpRequest(IncomingHttpRequest req)
		{
			string strPath = req.Cmd.Path;
			if (strPath.StartsWith("/home/"))
			{
				HandleHomepageRequestDelegate del = HandleHomepageRequest;
				if (del != null)
					del(req);
				// no page took it: no page subscribed, or none of them is this path's
				if (!req.Handled)
					req.Connection.SendPacket(new HttpResponse(404, "Not Found"), null);
				return;
			}

			_mss.HandleHttpRequest(this, req);
		}

		/// <summary>
		/// Another host asks for a bridge. When this host is the destination, the connection is
		/// taken as the connection to the source host.
		/// </summary>
		internal void HandleBridgeRequest(HttpConnection con, Host hostSource, Host hostDest, Group group, IPEndPoint epIndirect, Guid idBridge)
		{
			// the far end of a bridge this host relays came
			if (JoinBridge(idBridge, con))
				return;

			if (hostSource == null)
			{
				con.Close();
				return;
			}

			if (hostDest == _host || hostDest == null)
			{
				SetConnection(hostSource, con);
				con.SendPacket(new OutgoingResponses.Bridge(idBridge), new RoutingInfo(_host, hostSource, group));
				if (_settings.BridgeLog != null)
					_settings.BridgeLog.Connect(idBridge, hostSource, con.RemoteEndPoint, _host, con.LocalEndPoint, new Router(group));
				return;
			}

			// a routable source: the destination is asked to come to it
			if (epIndirect != null)
			{
				OutgoingPacket ip = new OutgoingRequests.IndirectBridge(idBridge, hostSource.ID, epIndirect);
				if (!SendPacket(ip, _host, hostDest, group))
					SendPacket(ip, hostDest, new Router(group));
				return;
			}

			// else this host relays between the source's connection and the one the destination
			// opens when the source asks it to
			BridgeState bs = new BridgeState(this);
			lock (_mapBridgeStates)
			{
				foreach (Guid id in new ArrayList(_mapBridgeStates.Keys))
					if (((BridgeState)_mapBridgeStates[id]).IsStale)
						_mapBridgeStates.Remove(id);
				_mapBridgeStates[idBridge] = bs;
			}
			con.SendPacket(new OutgoingResponses.Bridge(idBridge), new RoutingInfo(_host, hostSource, group));
			bs.SetSource(con, false);
		}

		/// <summary>
		/// Pairs the connection with the waiting end of a bridge this host relays.
		/// </summary>
		private bool JoinBridge(Guid idBridge, HttpConnection con)
		{
			BridgeState bs;
			lock (_mapBridgeStates)
			{
				bs = (BridgeState)_mapBridgeStates[idBridge];
				if (bs == null)
					return false;
				_mapBridgeStates.Remove(idBridge);
			}

			if (bs.SetDest(con))
				bs.Start();
			return true;
		}

		internal void HandleBridgeResponse(HttpConnection con, Host hostSource, Host hostDest, Group group, Guid idBridge, XmlDocument doc, bool fForwarded)
		{
			BridgeConnector bc;
			lock (_mapBridges)
			{
				bc = (BridgeConnector)_mapBridges[idBridge];
			}

			if (bc != null)
			{
				bc.HandleBridgeResponse(con, doc, fForwarded);
				return;
			}

			if (!JoinBridge(idBridge, con))
				con.Close();
		}

		/// <summary>
		/// This host is behind a firewall and another host waits for it at epIndirect: this host
		/// connects out to it and answers the bridge there (a reverse bridge); the requests of the
		/// bridge's source then come on that connection.
		/// </summary>
		internal bool HandleIndirectBridgeRequest(Host hostSource, Host hostDest, Group group, Guid idBridge, HostID idIndirect, IPEndPoint epIndirect)
		{
			Host hostIndirect = GetHost(idIndirect);
			HttpConnection con = new HttpConnection(this, "indirect bridge -> " + epIndirect.ToString());
			if (!con.Connect(epIndirect, _cmsConnectTimeout))
				return false;

			AddConnection(con);
			con.SendPacket(new OutgoingResponses.Bridge(idBridge), new RoutingInfo(_host, hostIndirect, group));
			return true;
		}

		/// <summary>
		/// A peer to peer request: a routable host in the middle passes it on with the requester's
		/// endpoint; the destination connects to that endpoint.
		/// </summary>
		internal bool HandleP2PRequest(HttpConnection con, Host hostSource, Host hostDest, Group group, Guid id, IPEndPoint ep)
		{
			Trace.WriteLine("ConnectionManager.HandleP2PRequest: " + (hostSource != null ? hostSource.Name : "?") + " -> " + (hostDest != null ? hostDest.Name : "?") + " " + ep);
			if (hostSource == null || hostDest == null)
				return false;

			// this host is the routable host in the middle: the destination gets the source's
			// endpoint as this host sees it
			if (hostDest != _host)
				return SendPacket(new OutgoingRequests.P2PRequest(id, con.RemoteEndPoint), hostSource, hostDest, group);

			if (ep == null || con.Host == null)
				return false;

			Host hostRoutable = con.Host;
			P2PConnection p2p = new P2PConnection(this, id, hostSource);
			ThreadPool.QueueUserWorkItem(delegate(object o)
			{
				try
				{
					p2p.Respond(hostRoutable, group, ep);
					AddConnection(p2p);
					SetConnection(hostSource, p2p);
				}
				catch (Exception e)
				{
					Trace.WriteLine("ConnectionManager.HandleP2PRequest: " + e.Message);
				}
			});
			return true;
		}

		internal bool HandleP2PResponse(IncomingResponses.P2PResponse resp, Host hostSource, Host hostDest, Group group, Guid id, IPEndPoint ep)
		{
			Trace.WriteLine("ConnectionManager.HandleP2PResponse: " + (hostSource != null ? hostSource.Name : "?") + " -> " + (hostDest != null ? hostDest.Name : "?") + " " + ep);
			if (hostDest != null && hostDest != _host)
				return SendPacket(new OutgoingResponses.P2PResponse(id, resp.Connection.RemoteEndPoint), hostSource, hostDest, group);

			P2PConnection p2p;
			lock (_mapP2P)
			{
				p2p = (P2PConnection)_mapP2P[id];
			}
			if (p2p == null || ep == null)
				return false;

			// the other side's connect may have come first
			if (p2p.Socket != null)
				return true;

			try
			{
				p2p.HandleResponse(ep);
			}
			catch (Exception e)
			{
				// the request gave up waiting
				Trace.WriteLine("ConnectionManager.HandleP2PResponse: " + e.Message);
			}
			return true;
		}

		/// <summary>
		/// Opens a direct connection to a host behind a firewall, through a routable host that
		/// both are connected to.
		/// </summary>
		internal P2PConnection RequestP2P(Host host, Host hostRoutable, Group group)
		{
			// kept in the map after the request, so a late answer is recognised
			P2PConnection p2p = new P2PConnection(this, Guid.NewGuid(), host);
			lock (_mapP2P)
			{
				_mapP2P[p2p.ID] = p2p;
			}
			if (!p2p.Request(hostRoutable, group))
				return null;

			AddConnection(p2p);
			SetConnection(host, p2p);
			return p2p;
		}
	}
}
