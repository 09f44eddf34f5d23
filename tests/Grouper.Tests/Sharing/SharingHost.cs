using System;
using System.IO;
using System.Xml;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.Tests.Network;
using Xunit;

namespace Grouper.Tests.Sharing
{
	/// <summary>
	/// The started host the sharing tests share: the sharing manager over a database in a temp
	/// folder, user 11 signed in, a member of group 7, against a users web service on 127.0.0.1.
	/// One database serves the whole run, as in the program (the lookup tables of RelatedField
	/// are bound to the first database a process opens).
	/// </summary>
	public sealed class SharingHost : IDisposable
	{
		private const string G = " xmlns=\"http://grouper.com/\"";

		public readonly string Folder;
		internal readonly SoapListener Service;
		public readonly bool DatabaseCreated;
		public SharingManager Manager;
		public User User;
		public Group Group;
		public UserSettings Settings;
		public Membership Membership;

		public SharingHost()
		{
			Folder = Path.Combine(Path.GetTempPath(), "sharing-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			// An installed host: its id and key known, and no firewall set-up (that asks Windows
			// for its version through kernel32).
			File.WriteAllText(Path.Combine(Folder, "Settings.xml"), "<host id=\"1\" port-listen=\"8038\" key=\"k1\" auto-config-firewall=\"False\" />");
			Service = new SoapListener(Answer);

			string strFile = Path.Combine(Folder, "Priteren.MDB");
			bool fBefore = File.Exists(strFile);
			Start();
			DatabaseCreated = !fBefore && File.Exists(strFile);
		}

		private string Answer(string action, string request)
		{
			switch (action)
			{
				case "CreateHost2": return "<CreateHost2Result>OK</CreateHost2Result><idHost><HostID>1</HostID></idHost><strKey>k1</strKey>";
				case "ConnectHost3": return "<ConnectHost3Result>OK</ConnectHost3Result>";
				case "GetGroupLayoutNE":
					return "<GetGroupLayoutNEResult>OK</GetGroupLayoutNEResult><gl>"
						+ "<rgHostInfos" + G + "><HostInfo><ID><HostID>1</HostID></ID><IsRoutable>true</IsRoutable><IPAddress>127.0.0.1</IPAddress><Port>1</Port></HostInfo></rgHostInfos>"
						+ "<rgUserInfos" + G + "><UserInfoNew><ID><UserID>11</UserID></ID><HostID><HostID>1</HostID></HostID><Nickname>u11</Nickname></UserInfoNew></rgUserInfos>"
						+ "<rgGroupInfos" + G + "><GroupInfo><ID><GroupID>7</GroupID></ID><CreatorID><UserID>11</UserID></CreatorID>"
						+ "<Name>friends</Name><Key>" + Convert.ToBase64String(new byte[32]) + "</Key></GroupInfo></rgGroupInfos>"
						+ "<rgGroupMemberships" + G + "><GroupMembership><UserID><UserID>11</UserID></UserID><GroupID><GroupID>7</GroupID></GroupID></GroupMembership></rgGroupMemberships></gl>";
				default: return "<" + action + "Result>true</" + action + "Result>";
			}
		}

		/// <summary>
		/// Starts the host as the program does (database, host settings, users web service), then
		/// signs user 11 in and takes its membership of group 7.
		/// </summary>
		public void Start()
		{
			SharingManager.Settings settings = new SharingManager.Settings();
			settings.UsersServiceURL = Service.Url;
			settings.DownloadsFolder = Path.Combine(Folder, "Downloads");
			settings.Distro = 1;

			Manager = new SharingManager(new NullCallback(), settings);
			StartHostResCode code = Manager.Initialize(1, Folder, SoapListener.FreePort(), true, true, false, false, false, false);
			if (code != StartHostResCode.OK)
				throw new InvalidOperationException("host start: " + code);

			UserInfoNew ui = new UserInfoNew();
			ui.ID = new UserID(11);
			ui.HostID = new HostID(1);
			ui.Nickname = "u11";
			User = Manager.ConnectionManager.AddLocalUser(ui);
			Group = Manager.ConnectionManager.GetGroup(new GroupID(7));
			Settings = Manager.HostSettings.GetUserSettings(User);
			Membership = Settings.GetMembership(Group);
		}

		/// <summary>
		/// Stops the host and its database as the program does when it closes, keeping the folder.
		/// </summary>
		public void Stop()
		{
			Manager.HostSettings.Persist(true);
			Manager.ConnectionManager.Shutdown();
			DBCon.Shutdown();
		}

		public void Dispose()
		{
			try
			{
				Stop();
			}
			catch (Exception)
			{
			}
			Service.Dispose();
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (Exception)
			{
			}
		}

		private sealed class NullCallback : IConnectionManagerCallback
		{
			public void OnGroupConnectionChange(Group group, bool fConnected) { }
			public void OnHostOnlineStatusChange(Host host, Group group, bool fOnline) { }
			public void OnUserOnlineStatusChange(User user, Group group, bool fLogin) { }
			public void OnUserLeaveGroup(User user, Group group) { }
			public void OnGroupDeleted(Group group) { }
			public void OnXmlMesasge(User userFrom, User userTo, Group group, XmlDocument doc) { }
			public void OnInvalidHashTreeNotice(Host hostSource, Group group, XmlDocument doc) { }
			public void OnInvalidBlockNotice(Host hostSource, Group group, XmlDocument doc) { }
			public void OnDownloadRequest(Host hostSource, Group group, XmlDocument docRequest, Grouper.Network.OutgoingResponses.Download resp, ConnectionTypes type) { }
			public bool OnDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, ConnectionTypes type) { return false; }
			public void OnStreamFailure(Host hostSource, Group group, string strStatus) { }
			public Guid GetFileStream(User user, Group group, ItemLID idFile) { return Guid.Empty; }
		}
	}
}
