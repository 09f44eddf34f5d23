/*
 * Tests ConnectionManager against a SoapListener standing in for the users web service. The
 * listener answers ConnectHost3 with OK, GetGroupLayoutNE with the layout Layout builds, and every
 * other operation with true. SendFromFirstToSecond starts one manager per host on loopback ports
 * and signs in one local user on each. It waits for the hosts to see each other, sends an XML
 * message from user 11 and checks that host 2's callback gets it. The facts run this with two
 * routable hosts and with two hosts behind a firewall plus one routable host, and a last fact
 * checks that ReportSession sends the session's end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Grouper.Network;
using Grouper.Network.UsersService;
using Xunit;

namespace Grouper.Tests.Network
{
	public class ConnectionManagerTests
	{
		/// <summary>
		/// Appended to each array element's start tag so its children are read in the service's
		/// namespace.
		/// </summary>
		private const string G = " xmlns=\"http://grouper.com/\"";

		/// <summary>
		/// Host n on 127.0.0.1:ports[n-1] (0: behind a firewall) with user 11*n, all in group 7.
		/// </summary>
		private static string Layout(int[] ports)
		{
			string hosts = "", users = "", members = "";
			for (int n = 1; n <= ports.Length; n++)
			{
				hosts += "<HostInfo><ID><HostID>" + n + "</HostID></ID><IsRoutable>" + (ports[n - 1] != 0 ? "true" : "false") + "</IsRoutable>"
					+ (ports[n - 1] != 0 ? "<IPAddress>127.0.0.1</IPAddress><Port>" + ports[n - 1] + "</Port>" : "") + "</HostInfo>";
				users += "<UserInfoNew><ID><UserID>" + 11 * n + "</UserID></ID><HostID><HostID>" + n + "</HostID></HostID><Nickname>u" + 11 * n + "</Nickname></UserInfoNew>";
				members += "<GroupMembership><UserID><UserID>" + 11 * n + "</UserID></UserID><GroupID><GroupID>7</GroupID></GroupID></GroupMembership>";
			}
			// Only the result and the gl element are built here; SoapListener wraps them in the
			// operation's Response element and the SOAP envelope.
			return "<GetGroupLayoutNEResult>OK</GetGroupLayoutNEResult><gl>"
				+ "<rgHostInfos" + G + ">" + hosts + "</rgHostInfos><rgUserInfos" + G + ">" + users + "</rgUserInfos>"
				+ "<rgGroupInfos" + G + "><GroupInfo><ID><GroupID>7</GroupID></ID><CreatorID><UserID>11</UserID></CreatorID>"
				+ "<Name>friends</Name><Key>" + Convert.ToBase64String(new byte[32]) + "</Key></GroupInfo></rgGroupInfos>"
				+ "<rgGroupMemberships" + G + ">" + members + "</rgGroupMemberships></gl>";
		}

		/// <summary>
		/// Starts hosts 1..n (the routable ones first, so the others can join at them), signs in
		/// their users, and sends an XML message from user 11 to user 22.
		/// </summary>
		private static void SendFromFirstToSecond(bool[] routable)
		{
			int[] ports = new int[routable.Length];
			// Only routable hosts get a port in the layout; the others stay 0, which Layout turns
			// into IsRoutable false.
			for (int i = 0; i < ports.Length; i++)
				ports[i] = routable[i] ? SoapListener.FreePort() : 0;

			using (SoapListener server = new SoapListener((action, body) =>
				action == "ConnectHost3" ? "<ConnectHost3Result>OK</ConnectHost3Result>"
				: action == "GetGroupLayoutNE" ? Layout(ports)
				: "<" + action + "Result>true</" + action + "Result>"))
			{
				ConnectionManager.Settings settings = new ConnectionManager.Settings();
				settings.UsersServiceURL = server.Url;
				Callback[] callbacks = new Callback[ports.Length];
				ConnectionManager[] cms = new ConnectionManager[ports.Length];
				List<int> order = new List<int>();
				// Routable hosts go to the front and the rest keep their order at the back:
				// {false, false, true} gives order 2, 0, 1, so host 3 is up before hosts 1 and 2
				// join.
				for (int i = 0; i < ports.Length; i++)
					order.Insert(routable[i] ? 0 : order.Count, i);
				try
				{
					foreach (int i in order)
					{
						callbacks[i] = new Callback();
						cms[i] = new ConnectionManager(callbacks[i], settings);
						// A host behind a firewall still listens on a free port of its own, but
						// the layout gives no address for it and Startup gets !routable[i] as
						// true.
						int port = routable[i] ? ports[i] : SoapListener.FreePort();
						Assert.Equal(StartHostResCode.OK, cms[i].Startup(new HostID(i + 1), "key", port, null, !routable[i], false));
						UserInfoNew ui = new UserInfoNew();
						ui.ID = new UserID(11 * (i + 1));
						ui.HostID = new HostID(i + 1);
						cms[i].AddLocalUser(ui);
						// The first host started has no other host to see; each later one must
						// report some host online within 10 seconds, and HostOnline is never reset
						// once set.
						Assert.True(i == order[0] || callbacks[i].HostOnline.WaitOne(10000), "host " + (i + 1) + " joined no host");
					}

					ConnectionManager cmA = cms[0];
					XmlDocument doc = new XmlDocument();
					doc.LoadXml("<chat text=\"hello from A\"/>");
					// Sent through host 1's manager, from its user 11 to host 2's user 22, in
					// group 7 of the layout.
					Assert.True(cmA.SendXml(cmA.GetUser(new UserID(11)), cmA.GetUser(new UserID(22)), cmA.GetGroup(new GroupID(7)), doc));

					Callback cbB = callbacks[1];
					Assert.True(cbB.Message.WaitOne(15000), "no message");
					Assert.Equal("hello from A", cbB.MessageDoc.DocumentElement.GetAttribute("text"));
					Assert.Equal(new UserID(11), cbB.MessageFrom.ID);
					// The callback's group must be the receiving manager's own Group object for
					// group 7.
					Assert.Same(cms[1].GetGroup(new GroupID(7)), cbB.MessageGroup);
				}
				finally
				{
					// Managers never made, because an assertion failed first, are null and
					// skipped.
					foreach (ConnectionManager cm in cms)
						if (cm != null)
							cm.Shutdown();
				}
			}
		}

		[Fact]
		public void XmlMessageSentByOneHostIsHandledByTheOther()
		{
			SendFromFirstToSecond(new bool[] { true, true });
		}

		[Fact]
		public void HostBehindAFirewallIsReachedThroughARoutableHost()
		{
			SendFromFirstToSecond(new bool[] { false, false, true });
		}

		[Fact]
		public void PastSessionIsReportedWithItsEnd()
		{
			string asked = null;
			using (SoapListener server = new SoapListener((action, body) =>
			{
				// Set on the listener's thread; it is read only after the using block has closed
				// the listener.
				asked = action + body;
				return "<" + action + "Result>OK</" + action + "Result>";
			}))
			{
				ConnectionManager.Settings settings = new ConnectionManager.Settings();
				settings.UsersServiceURL = server.Url;
				new ConnectionManager(new Callback(), settings).ReportSession(new DateTime(2026, 1, 2, 3, 0, 0), new DateTime(2026, 1, 2, 4, 30, 0), true);
			}
			Assert.StartsWith("ReportSession", asked);
			// The end, 04:30 on 2026-01-02, must appear in the body in XML date-time form; the
			// start time is not checked.
			Assert.Contains(">2026-01-02T04:30:00<", asked);
		}

		/// <summary>
		/// Records only host online changes and XML messages; every other callback does nothing,
		/// with OnDownloadResponse returning false and GetFileStream an empty Guid.
		/// </summary>
		private class Callback : IConnectionManagerCallback
		{
			public readonly ManualResetEvent HostOnline = new ManualResetEvent(false);
			public readonly ManualResetEvent Message = new ManualResetEvent(false);
			public XmlDocument MessageDoc;
			public User MessageFrom;
			public Group MessageGroup;

			public void OnHostOnlineStatusChange(Host host, Group group, bool fOnline)
			{
				if (fOnline)
					HostOnline.Set();
			}

			public void OnXmlMesasge(User userFrom, User userTo, Group group, XmlDocument doc)
			{
				// The fields are set before Message is signalled, so the test can read them once
				// WaitOne returns.
				MessageFrom = userFrom;
				MessageGroup = group;
				MessageDoc = doc;
				Message.Set();
			}

			public void OnGroupConnectionChange(Group group, bool fConnected) { }
			public void OnUserOnlineStatusChange(User user, Group group, bool fLogin) { }
			public void OnUserLeaveGroup(User user, Group group) { }
			public void OnGroupDeleted(Group group) { }
			public void OnInvalidHashTreeNotice(Host hostSource, Group group, XmlDocument doc) { }
			public void OnInvalidBlockNotice(Host hostSource, Group group, XmlDocument doc) { }
			public void OnDownloadRequest(Host hostSource, Group group, XmlDocument docRequest, Grouper.Network.OutgoingResponses.Download resp, ConnectionTypes type) { }
			public bool OnDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, ConnectionTypes type) { return false; }
			public void OnStreamFailure(Host hostSource, Group group, string strStatus) { }
			public Guid GetFileStream(User user, Group group, ItemLID idFile) { return Guid.Empty; }
		}
	}
}
