// Stand-in for the users web service: host operations (a host is one installed program: it gets an
// id and a key, reports its ports and addresses when it comes online, and asks for the layout of
// the groups its users belong to), the server time and the usage reports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UsersServiceStub.Contract;

namespace UsersServiceStub
{
	public partial class UsersServiceOperations
	{
		HostRecord NewHost(int nDistro)
		{
			HostRecord h = new HostRecord();
			h.Id = D.NextHostId++;
			h.Key = NewKey();
			h.Distro = nDistro;
			h.DateCreated = DateTime.UtcNow;
			D.Hosts.Add(h);
			_store.Save();
			Log.Write("host " + h.Id + " created");
			return h;
		}

		[SoapOperation]
		public CreateHostResCode CreateHost2(HostCreationInfo hci, out HostID idHost, out string strKey)
		{
			HostRecord h = NewHost(hci != null ? hci.Distro : 0);
			idHost = new HostID(h.Id);
			strKey = h.Key;
			return CreateHostResCode.OK;
		}

		[SoapOperation]
		public StartHostResCode ConnectHost3(ConnectHostParams parms, out ConnectHostResult result)
		{
			result = null;
			if (parms == null)
				return StartHostResCode.BadSettings;
			HostRecord h = FindHost(parms.Host.Value, parms.Key);
			if (h == null)
				return StartHostResCode.UnknownHost;
			h.Address = RemoteAddress != null ? (RemoteAddress.IsIPv4MappedToIPv6 ? RemoteAddress.MapToIPv4() : RemoteAddress).ToString() : null;
			h.Ports = (parms.Ports ?? new int[0]).ToList();
			h.LocalPort = parms.LocalPort;
			h.Version = parms.Version;
			h.LocalAddresses = (parms.LocalAddresses ?? new AddrMaskPair[0]).Where(p => p != null).Select(p => new uint[] { p.Address, p.NetMask }).ToList();
			h.DateLastOnline = DateTime.UtcNow;
			h.Online = true;
			_store.Save();
			Log.Write("host " + h.Id + " online at " + h.Address + " ports " + String.Join(",", h.Ports));
			result = new ConnectHostResult();
			result.ServerTime = DateTime.UtcNow;
			return StartHostResCode.OK;
		}

		[SoapOperation]
		public bool UpdateHostOnline(HostID idHost, string strKey, bool fOnline)
		{
			HostRecord h = FindHost(idHost.Value, strKey);
			if (h == null)
				return false;
			h.Online = fOnline;
			h.DateLastOnline = DateTime.UtcNow;
			_store.Save();
			Log.Write("host " + h.Id + (fOnline ? " online" : " offline"));
			return true;
		}

		/// <summary>
		/// Collects the groups asked for (all when none are named) that a user of this host belongs
		/// to, with their members, the members' hosts and the hosts' addresses.
		/// </summary>
		void CollectLayout(HostRecord h, GroupID[] rgGroups, out List<GroupRecord> groups, out List<MembershipRecord> memberships, out List<AccountRecord> accounts, out List<HostRecord> hosts)
		{
			HashSet<int> hostUsers = new HashSet<int>(D.Accounts.Where(a => a.HostId == h.Id).Select(a => a.Id));
			HashSet<int> asked = rgGroups == null || rgGroups.Length == 0 ? null : new HashSet<int>(rgGroups.Select(g => g.Value));
			groups = D.Groups.Where(g => !g.Deleted && (asked == null || asked.Contains(g.Id))
				&& D.Memberships.Any(m => m.GroupId == g.Id && hostUsers.Contains(m.UserId))).ToList();
			HashSet<int> groupIds = new HashSet<int>(groups.Select(g => g.Id));
			memberships = D.Memberships.Where(m => groupIds.Contains(m.GroupId)).ToList();
			HashSet<int> userIds = new HashSet<int>(memberships.Select(m => m.UserId));
			// the whole layout (no groups asked) also holds the host's own accounts that are in no group
			if (asked == null)
				userIds.UnionWith(hostUsers);
			accounts = D.Accounts.Where(a => userIds.Contains(a.Id)).ToList();
			HashSet<int> hostIds = new HashSet<int>(accounts.Select(a => a.HostId));
			hosts = D.Hosts.Where(x => hostIds.Contains(x.Id)).ToList();
		}

		HostInfo ToHostInfo(HostRecord x)
		{
			HostInfo hi = new HostInfo();
			hi.ID = new HostID(x.Id);
			hi.IsRoutable = x.Online && x.Address != null && x.Ports.Count > 0;
			hi.IPAddress = x.Address;
			hi.Port = x.Ports.Count > 0 ? x.Ports[0] : 0;
			hi.LocalPort = x.LocalPort;
			hi.DateLastOnline = x.DateLastOnline;
			return hi;
		}

		HostMembership[] HostMemberships(List<MembershipRecord> memberships)
		{
			return memberships.Select(m => new { m.GroupId, FindAccount(m.UserId).HostId }).Distinct()
				.Select(x => new HostMembership { GroupID = new GroupID(x.GroupId), HostID = new HostID(x.HostId) }).ToArray();
		}

		HostAddress[] HostAddresses(List<HostRecord> hosts)
		{
			return hosts.SelectMany(x => x.LocalAddresses.Select(p => new HostAddress { HostID = new HostID(x.Id), Address = p[0], NetMask = p[1] })).ToArray();
		}

		[SoapOperation]
		public StartHostResCode GetGroupLayoutNE(HostID idHost, string strKey, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)] GroupID[] rgGroups, DateTime dateModified, out GroupLayoutNew gl)
		{
			gl = null;
			HostRecord h = FindHost(idHost.Value, strKey);
			if (h == null)
				return StartHostResCode.UnknownHost;
			List<GroupRecord> groups; List<MembershipRecord> memberships; List<AccountRecord> accounts; List<HostRecord> hosts;
			CollectLayout(h, rgGroups, out groups, out memberships, out accounts, out hosts);
			gl = new GroupLayoutNew();
			gl.rgHostInfos = hosts.Select(ToHostInfo).ToArray();
			gl.rgUserInfos = accounts.Select(ToUserInfoNew).ToArray();
			gl.rgUserAccounts = accounts.Select(a => new UserAccount { ID = new UserID(a.Id), HostID = new HostID(a.HostId) }).ToArray();
			gl.rgGroupInfos = groups.Select(ToGroupInfo).ToArray();
			gl.rgGroupMemberships = memberships.Select(m => new GroupMembership { UserID = new UserID(m.UserId), GroupID = new GroupID(m.GroupId), IsLeader = m.IsLeader, DateJoined = m.DateJoined }).ToArray();
			gl.rgHostMemberships = HostMemberships(memberships);
			gl.rgHostAddresses = HostAddresses(hosts);
			return StartHostResCode.OK;
		}

		[SoapOperation]
		public OpResCode ReportStats(DateTime dateStart, bool fCrashed, StatsInfo si)
		{
			SessionRecord s = new SessionRecord();
			s.Address = RemoteAddress != null ? RemoteAddress.ToString() : null;
			s.Start = dateStart;
			s.End = DateTime.UtcNow;
			s.Crashed = fCrashed;
			s.Stats = si == null ? null : JsonSerializer.Serialize(typeof(StatsInfo).GetFields().ToDictionary(f => f.Name, f => f.GetValue(si)));
			D.Sessions.Add(s);
			_store.Save();
			return OpResCode.OK;
		}

		[SoapOperation]
		public OpResCode ReportSession(DateTime dateStart, DateTime dateEnd, bool fCrashed)
		{
			SessionRecord s = new SessionRecord();
			s.Address = RemoteAddress != null ? RemoteAddress.ToString() : null;
			s.Start = dateStart;
			s.End = dateEnd;
			s.Crashed = fCrashed;
			D.Sessions.Add(s);
			_store.Save();
			return OpResCode.OK;
		}
	}
}
