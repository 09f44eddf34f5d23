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

		// An upload whose connection closes part way through stays unfinished: Stopped, not Complete.
		[Fact]
		public void UploadClosedPartWayShowsAsStopped()
		{
			UploadPanelRun run = Grouper.Tests.PeerToPeer.Peer.InDomain<UploadPanelRun>("closed upload");
			Assert.Equal("Stopped", run.ClosedPartWayUploadStatus(_dir));
		}

		// An upload that stops moving (its reader waits): the row's rate is refreshed as time passes.
		[Fact]
		public void StalledUploadsRateIsRefreshed()
		{
			UploadPanelRun run = Grouper.Tests.PeerToPeer.Peer.InDomain<UploadPanelRun>("stalled upload");
			string[] rgRates = run.StalledUploadRates(_dir);
			Assert.NotEqual(rgRates[0], rgRates[1]);
		}

		// The saved web uploads come back at sign-in; one to a group since left leaves only itself out.
		[Fact]
		public void SavedUploadToAGroupLeftDoesNotStopTheOthersRestoring()
		{
			UploadPanelRun run = Grouper.Tests.PeerToPeer.Peer.InDomain<UploadPanelRun>("saved uploads");
			Assert.Equal("small.txt", run.RestoredUploadNames(_dir));
		}
	}

	public class UploadPanelRun : MarshalByRefObject
	{
		/// <summary>
		/// The program signed in as ann, with a new uploads panel and ann's shared file strName
		/// (rgb): what f gives of the panel's list, the file, ann and bob.
		/// </summary>
		T WithPanel<T>(string strDir, string strName, byte[] rgb, Func<App, GList, SharedFile, User, User, T> f)
		{
			using (SoapListener server = new SoapListener(DownloadPanelTests.Answer))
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

					User ann;
					UserEmailsInfo uei;
					short nMaxGroups, nMaxMembers;
					Assert.Equal(LoginValidAccountResCode.OK, app.ConnManager.LoginAccount("ann@example.com", "hash", out ann, out uei, out nMaxGroups, out nMaxMembers));
					app.OnLoginSucceeded(ann, "ann@example.com", false, true, "hash", null);
					Application.DoEvents();

					User bob = app.ConnManager.GetUser(new UserID(12));
					Group group = app.ConnManager.GetGroup(new GroupID(7));
					string strShared = Path.Combine(strDir, "Shared");
					Directory.CreateDirectory(strShared);
					File.WriteAllBytes(Path.Combine(strShared, strName), rgb);
					Membership mship = app.CurrentUserSetting.GetMembership(group);
					mship.AddFiles(new string[] { strShared }, null, new ArrayList());
					SharedFile file = (SharedFile)Child((SharedFolder)Child(mship, "Shared"), strName);
					return f(app, FindList(panel), file, ann, bob);
				}
				finally
				{
					form.Dispose();
					app.Shutdown();
				}
			}
		}

		/// <summary>The Status and Progress columns of the upload's row in a new uploads panel.</summary>
		public string FinishedSmallUploadRow(string strDir)
		{
			return WithPanel(strDir, "small.txt", System.Text.Encoding.ASCII.GetBytes("small file"), (app, list, file, ann, bob) =>
			{
				// ann's shared small file, asked for by bob: its hash tree, then the file, on one
				// upload as SharingManager adds them for his download's requests, each body sent
				// as OutgoingPacket sends it.
				byte[] rgb = File.ReadAllBytes(file.LocalPath);
				Guid idTransfer = Guid.NewGuid();
				UserP2PUpload up = null;
				foreach (string strResource in new string[] { "hash-tree", "file" })
				{
					byte[] rgbBody = strResource == "file" ? rgb : new byte[37];
					up = app.SharingManager.GetUploads(ann).AddP2PUpload(idTransfer, file, bob,
						new MemoryStream(rgbBody), ConnectionTypes.LAN, null, strResource, new Range(0, rgbBody.Length - 1));
					AsyncStreamCopier copier = new AsyncStreamCopier(up.Stream, new MemoryStream(), "body out");
					IAsyncResult arCopy = copier.BeginCopy(null, null);
					// closed once the copy is done, as OutgoingPacket's OnCopyDone closes it
					arCopy.AsyncWaitHandle.WaitOne(10000);
					copier.EndCopy(arCopy);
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
			});
		}

		/// <summary>The Status of an upload whose reader read 64 KB of 256 KB and then closed it.</summary>
		public string ClosedPartWayUploadStatus(string strDir)
		{
			return WithPanel(strDir, "big.bin", new byte[256 * 1024], (app, list, file, ann, bob) =>
			{
				UserP2PUpload up = app.SharingManager.GetUploads(ann).AddP2PUpload(Guid.NewGuid(), file, bob,
					new MemoryStream(File.ReadAllBytes(file.LocalPath)), ConnectionTypes.LAN, null, "file", new Range(0, 256 * 1024 - 1));
				byte[] rgb = new byte[64 * 1024];
				up.Stream.EndRead(up.Stream.BeginRead(rgb, 0, rgb.Length, null, null));
				up.Stream.Close();
				Assert.False(up.IsCompleted);
				return up.Status;
			});
		}

		/// <summary>The Rate column of a stalled upload's row when it shows, then up to 10 seconds on.</summary>
		public string[] StalledUploadRates(string strDir)
		{
			return WithPanel(strDir, "big.bin", new byte[256 * 1024], (app, list, file, ann, bob) =>
			{
				// bob's download reads the first 64 KB of the file, then reads no more
				UserP2PUpload up = app.SharingManager.GetUploads(ann).AddP2PUpload(Guid.NewGuid(), file, bob,
					new MemoryStream(File.ReadAllBytes(file.LocalPath)), ConnectionTypes.LAN, null, "file", new Range(0, 256 * 1024 - 1));
				byte[] rgb = new byte[64 * 1024];
				up.Stream.EndRead(up.Stream.BeginRead(rgb, 0, rgb.Length, null, null));

				GItem row = null;
				for (int t = 0; t < 10000 && row == null; t += 50)
				{
					Application.DoEvents();
					row = list.FindTag(up);
					System.Threading.Thread.Sleep(50);
				}
				Assert.NotNull(row);
				string strFirst = row.SubItems[3].Text;
				for (int t = 0; t < 10000 && row.SubItems[3].Text == strFirst; t += 50)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				return new string[] { strFirst, row.SubItems[3].Text };
			});
		}

		/// <summary>The names of the uploads restored from a saved list: one to group 8, ann's no more, then one done to group 7.</summary>
		public string RestoredUploadNames(string strDir)
		{
			return WithPanel(strDir, "small.txt", System.Text.Encoding.ASCII.GetBytes("small file"), (app, list, file, ann, bob) =>
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml("<uploads><web-upload file=\"" + file.ID.ID + "\" group=\"8\" name=\"gone\" started=\"2024-01-01T00:00:00\" />"
					+ "<web-upload file=\"" + file.ID.ID + "\" group=\"" + file.Group.ID + "\" name=\"small\" completed=\"2024-01-01T00:01:00\" started=\"2024-01-01T00:00:00\" /></uploads>");
				string strNames = "";
				foreach (UserUpload ul in UserUploads.CreateFrom(app.CurrentUserSetting, doc.DocumentElement).Uploads)
					strNames += ul.Name;
				return strNames;
			});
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
