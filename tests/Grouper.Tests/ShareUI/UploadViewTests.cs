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
using Grouper.WebClientUtils;
using Xunit;

namespace Grouper.Tests.ShareUI
{
	// Outgoing Files (the main window's uploads panel) follows what the signed-in user's uploads report.
	public class UploadViewTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-ulpanel-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		[Fact]
		public void FinishedSmallUploadShowsAsComplete()
		{
			// the program in a domain of its own: the sharing database and its tables are one a domain
			UploadPanelRun run = Grouper.Tests.PeerToPeer.Peer.InDomain<UploadPanelRun>("uploads");
			Assert.Equal("Complete 100%", run.FinishedSmallUploadRow(_dir));
		}
	}

	public class UploadPanelRun : MarshalByRefObject
	{
		const string G = " xmlns=\"http://grouper.com/\"";

		// ann (user 11) on this host (5) and bob (user 12) on host 6, both in group 7.
		string Answer(string action, string body)
		{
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
				default: return "<" + action + "Result>OK</" + action + "Result>";
			}
		}

		/// <summary>The Status and Progress columns of the upload's row in a new uploads panel.</summary>
		public string FinishedSmallUploadRow(string strDir)
		{
			using (SoapListener server = new SoapListener(Answer))
			{
				App app = new App(new string[] { "-test", "-data", strDir, "-service", server.Url, "-site", "http://127.0.0.1:1/" });
				Assert.Equal(0, app.Start());
				Form form = new Form();
				try
				{
					// the panel is made with the main window, before the sign-in
					GUploadPanel panel = new GUploadPanel();
					panel.Dock = DockStyle.Fill;
					form.Controls.Add(panel);
					form.Show();
					GList list = FindList(panel);

					User ann;
					UserEmailsInfo uei;
					short nMaxGroups, nMaxMembers;
					Assert.Equal(LoginValidAccountResCode.OK, app.ConnManager.LoginAccount("ann@example.com", "hash", out ann, out uei, out nMaxGroups, out nMaxMembers));
					app.OnLoginSucceeded(ann, "ann@example.com", false, true, "hash", null);
					Application.DoEvents();

					// ann's shared small file, asked for by bob: its hash tree, then the file, on one
					// upload as SharingManager adds them for his download's requests, each body sent
					// as OutgoingPacket sends it.
					User bob = app.ConnManager.GetUser(new UserID(12));
					Group group = app.ConnManager.GetGroup(new GroupID(7));
					string strShared = Path.Combine(strDir, "Shared");
					Directory.CreateDirectory(strShared);
					File.WriteAllText(Path.Combine(strShared, "small.txt"), "small file");
					Membership mship = app.CurrentUserSetting.GetMembership(group);
					mship.AddFiles(new string[] { strShared }, null, new ArrayList());
					SharedFile file = (SharedFile)Child((SharedFolder)Child(mship, "Shared"), "small.txt");
					byte[] rgb = File.ReadAllBytes(file.LocalPath);

					Guid idTransfer = Guid.NewGuid();
					UserP2PUpload up = null;
					foreach (string strResource in new string[] { "hash-tree", "file" })
					{
						byte[] rgbBody = strResource == "file" ? rgb : new byte[37];
						up = app.SharingManager.GetUploads(ann).AddP2PUpload(idTransfer, file, bob,
							new MemoryStream(rgbBody), ConnectionTypes.LAN, null, strResource, new Range(0, rgbBody.Length - 1));
						AsyncStreamCopier copier = new AsyncStreamCopier(up.Stream, new MemoryStream(), "body out");
						copier.EndCopy(copier.BeginCopy(null, null));
						copier.Close();
					}
					Assert.True(up.IsCompleted);

					GItem row = null;
					for (int t = 0; t < 10000 && (row == null || row.SubItems[1].Text != "Complete"); t += 50)
					{
						Application.DoEvents();
						row = list.FindTag(up);
						System.Threading.Thread.Sleep(50);
					}
					return row == null ? "no row" : row.SubItems[1].Text + " " + row.SubItems[2].Text;
				}
				finally
				{
					form.Dispose();
					app.Shutdown();
				}
			}
		}

		static SharedItem Child(ContainerItem folder, string strName)
		{
			foreach (SharedItem item in folder.Children)
				if (item.Name == strName)
					return item;
			return null;
		}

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
