/*
 * Starts the whole program against a local SOAP listener that answers as the users web service,
 * and signs ann in. It then opens a downloads panel on a form and adds a download of a file from
 * bob's share, built from hashtables. The checks are that the panel's list goes from empty to one
 * row tagged with that download, showing the file name, bob and the group's name. The answers
 * given by Answer also serve the uploads panel tests.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.Tests.Network;
using Grouper.Tests.PeerToPeer;
using Xunit;

namespace Grouper.Tests.ShareUI
{
	// The main window's downloads panel shows what the signed-in user's downloads report.
	public class DownloadPanelTests : IDisposable
	{
		/// <summary>
		/// Appended to the list and login elements so that they carry the service's namespace.
		/// </summary>
		const string G = " xmlns=\"http://grouper.com/\"";
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-dlpanel-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		// ann (user 11) on this host (5) and bob (user 12) on host 6, both in group 7 (also the
		// uploads panel's service).
		internal static string Answer(string action, string body)
		{
			// Hosts 5 and 6 are routable at 127.0.0.1. Users 11 and 12 are their users, and group
			// 7, created by 11, holds both. LoginValidAccount returns user 11 on host 5.
			switch (action)
			{
				case "CreateHost2": return "<CreateHost2Result>OK</CreateHost2Result><idHost><HostID>5</HostID></idHost><strKey>key5</strKey>";
				case "ConnectHost3": return "<ConnectHost3Result>OK</ConnectHost3Result>";
				case "GetGroupLayoutNE":
					return "<GetGroupLayoutNEResult>OK</GetGroupLayoutNEResult><gl>"
						+ "<rgHostInfos" + G + "><HostInfo><ID><HostID>5</HostID></ID><IsRoutable>true</IsRoutable><IPAddress>127.0.0.1</IPAddress><Port>1</Port></HostInfo>"
						+ "<HostInfo><ID><HostID>6</HostID></ID><IsRoutable>true</IsRoutable><IPAddress>127.0.0.1</IPAddress><Port>1</Port></HostInfo></rgHostInfos>"
						+ "<rgUserInfos" + G + "><UserInfoNew><ID><UserID>11</UserID></ID><HostID><HostID>5</HostID></HostID><Nickname>ann</Nickname></UserInfoNew>"
						+ "<UserInfoNew><ID><UserID>12</UserID></ID><HostID><HostID>6</HostID></HostID><Nickname>bob</Nickname></UserInfoNew></rgUserInfos>"
						+ "<rgGroupInfos" + G + "><GroupInfo><ID><GroupID>7</GroupID></ID><CreatorID><UserID>11</UserID></CreatorID>"
						+ "<Name>friends</Name><Key>" + Convert.ToBase64String(new byte[32]) + "</Key></GroupInfo></rgGroupInfos>"
						+ "<rgGroupMemberships" + G + "><GroupMembership><UserID><UserID>11</UserID></UserID><GroupID><GroupID>7</GroupID></GroupID></GroupMembership>"
						+ "<GroupMembership><UserID><UserID>12</UserID></UserID><GroupID><GroupID>7</GroupID></GroupID></GroupMembership></rgGroupMemberships></gl>";
				case "LoginValidAccount":
					return "<LoginValidAccountResult>OK</LoginValidAccountResult><ui><ID" + G + "><UserID>11</UserID></ID><HostID" + G + "><HostID>5</HostID></HostID>"
						+ "<Nickname" + G + ">ann</Nickname></ui><nMaxGroups>10</nMaxGroups><nMaxMembers>20</nMaxMembers>";
				// Any other action gets a result element holding OK.
				default: return "<" + action + "Result>OK</" + action + "Result>";
			}
		}

		[Fact]
		public void DownloadAddedForTheUserShowsAsARowWithItsNameAndOwner()
		{
			using (SoapListener server = new SoapListener(Answer))
			{
				// The data folder is this test's temporary folder. The service is the listener,
				// and the site is an address on loopback port 1.
				App app = new App(new string[] { "-test", "-data", _dir, "-service", server.Url, "-site", "http://127.0.0.1:1/" });
				// A return of 0 means the program started.
				Assert.Equal(0, app.Start());
				Form form = new Form();
				try
				{
					User ann;
					UserEmailsInfo uei;
					short nMaxGroups, nMaxMembers;
					Assert.Equal(LoginValidAccountResCode.OK, app.ConnManager.LoginAccount("ann@example.com", "hash", out ann, out uei, out nMaxGroups, out nMaxMembers));
					// Makes ann the current user, so the panel made next follows her downloads.
					app.OnLoginSucceeded(ann, "ann@example.com", false, true, "hash", null);

					GDownloadPanel panel = new GDownloadPanel();
					panel.Dock = DockStyle.Fill;
					form.Controls.Add(panel);
					form.Show();
					Application.DoEvents();
					GList list = FindList(panel);
					// No row before any download is added.
					Assert.Empty(list.Items);

					// bob's file, as a browse of his share gives it
					User bob = app.ConnManager.GetUser(new UserID(12));
					Group group = app.ConnManager.GetGroup(new GroupID(7));
					Assert.NotNull(bob);
					Assert.NotNull(group);
					Hashtable folder = new Hashtable();
					// The folder and the file get separate ids on bob's host.
					folder["ID"] = new ItemUID(bob.Host.ID, ItemLUID.Parse("0!2"));
					Hashtable file = new Hashtable();
					file["ID"] = new ItemUID(bob.Host.ID, ItemLUID.Parse("0!3"));
					file["Name"] = "photo.jpg";
					file["Owner"] = bob;
					file["Group"] = group;
					file["ParentFolder"] = new Peer.Item(typeof(IBrowseFolder), folder).GetTransparentProxy();
					file["SharedPath"] = "photo.jpg";
					// The hashtable wrapped as an IBrowseItem transparent proxy, standing in for a
					// browsed item.
					IBrowseItem item = (IBrowseItem)new Peer.Item(typeof(IBrowseItem), file).GetTransparentProxy();

					Assert.True(app.CurrentUserSetting.AddDownload(item, 1000, null, null, false));
					// Lets the panel handle the added download before the list is read.
					Application.DoEvents();

					Assert.Single(list.Items);
					GItem row = list.Items[0];
					// The row's Tag is the download object itself, looked up by the file's id.
					Assert.Same(app.CurrentUserSetting.Downloads.GetDownload((ItemID)(ItemUID)file["ID"]), row.Tag);
					Assert.Equal("photo.jpg", row.Text);
					// Sub-item 10 is the User column and sub-item 11 the group's.
					Assert.Contains("bob", row.SubItems[10].Text);	// the User column
					Assert.Contains("friends", row.SubItems[11].Text);
				}
				finally
				{
					// Runs even when an assertion fails, so the form is disposed and the program
					// shut down.
					form.Dispose();
					app.Shutdown();
				}
			}
		}

		/// <summary>
		/// Searches depth first, looking at each child and then inside it before the next sibling.
		/// It returns the first GList found, or null if there is none.
		/// </summary>
		static GList FindList(Control c)
		{
			foreach (Control child in c.Controls)
			{
				GList list = child as GList ?? FindList(child);
				if (list != null)
					return list;
			}
			return null;
		}
	}
}
