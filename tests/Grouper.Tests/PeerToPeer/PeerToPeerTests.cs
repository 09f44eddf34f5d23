using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Grouper.Network.UsersService;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Xunit;

namespace Grouper.Tests.PeerToPeer
{
	/// <summary>
	/// Two programs' hosts on 127.0.0.1, each in its own application domain with its own data
	/// folder and port, against the users web service stand-in: ann (host 1) makes a group,
	/// invites bob (host 2), and shares a folder; bob browses, downloads, searches and chats.
	/// </summary>
	public class TwoHosts : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "p2p-" + Guid.NewGuid().ToString("N"));
		public readonly UsersServiceFixture Service = new UsersServiceFixture();
		public readonly Peer Sharer, Member;
		public readonly int SharerID, MemberID, SharerPort = SoapListener.FreePort();
		public readonly string Photo = "photo bytes \u00e9\u0001" + new string('x', 300000);
		public readonly string Big = new string('b', 3000000);

		public TwoHosts()
		{
			try
			{
				Sharer = Peer.Create("host1");
				Sharer.Start(Service.Url, Path.Combine(Folder, "1"), SharerPort);
				SharerID = Sharer.CreateAccount("ann@example.org", "HA", Service.VerificationCode("ann@example.org"));
				Member = Peer.Create("host2");
				Member.Start(Service.Url, Path.Combine(Folder, "2"), SoapListener.FreePort());
				MemberID = Member.CreateAccount("bob@example.org", "HB", Service.VerificationCode("bob@example.org"));

				Sharer.CreateGroupAndInvite("friends", "bob@example.org");
				Member.AcceptInvitation(Service.MailedCode("bob@example.org", "Invitation"));
				Share();
			}
			catch (Exception)
			{
				// xunit does not dispose a fixture whose constructor threw: the stand-in would stay
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// What the sharer shares into the group once both are in it.
		/// </summary>
		protected virtual void Share()
		{
			Sharer.ShareFolder("Trip", new string[] { "photo.jpg", "notes.txt", "big.dat" }, new string[] { Photo, "notes", Big });
		}

		public void Dispose()
		{
			if (Member != null)
				try { Member.Stop(); } catch (Exception) { }
			if (Sharer != null)
				try { Sharer.Stop(); } catch (Exception) { }
			Service.Dispose();
			try { Directory.Delete(Folder, true); } catch (Exception) { }
		}
	}

	public class PeerToPeerTests : IClassFixture<TwoHosts>
	{
		private readonly TwoHosts hosts;

		public PeerToPeerTests(TwoHosts hosts)
		{
			this.hosts = hosts;
			Assert.True(hosts.Member.WaitOnline(hosts.SharerID, 15000), "the sharer is not online for the member");
		}

		/// <summary>
		/// The sharer's Trip folder as the member browses it: the membership's root, two levels (the
		/// shared folder and its files).
		/// </summary>
		private XmlElement Trip()
		{
			Assert.True(hosts.Member.SendXml(hosts.SharerID, "<list-dir><list did=\"" + Grouper.Network.ItemLUID.Invalid.ToString() + "\" depth=\"2\"/></list-dir>"));
			string strListing = hosts.Member.WaitMessage("items-added", 15000);
			Assert.NotNull(strListing);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strListing);
			return (XmlElement)doc.SelectSingleNode("//*[@name='Trip']");
		}

		[Fact]
		public void BrowsedFileIsDownloadedWithTheSameBytesAndProgress()
		{
			XmlElement folder = Trip();
			XmlElement file = (XmlElement)folder.SelectSingleNode("*[@name='photo.jpg']");
			Assert.NotNull(folder.SelectSingleNode("*[@name='notes.txt']"));

			long[] rgProgress;
			byte[] rgb = hosts.Member.Download(hosts.SharerID, file.OuterXml, folder.GetAttribute("id"), out rgProgress);

			Assert.Equal(Encoding.UTF8.GetBytes(hosts.Photo), rgb);
			Assert.NotEmpty(rgProgress);
			Assert.Equal(rgb.Length, rgProgress[rgProgress.Length - 1]);
		}

		/// <summary>
		/// A search asked while a download's connection is busy with the file's bytes (its reading
		/// held) is answered on a connection of its own, and the download then completes.
		/// </summary>
		[Fact]
		public void SearchDuringADownloadIsAnsweredAndTheDownloadCompletes()
		{
			XmlElement folder = Trip();
			XmlElement file = (XmlElement)folder.SelectSingleNode("*[@name='big.dat']");
			byte[] rgb = null;
			hosts.Member.Hold();
			Thread download = new Thread(delegate()
			{
				long[] rgProgress;
				rgb = hosts.Member.Download(hosts.SharerID, file.OuterXml, folder.GetAttribute("id"), out rgProgress);
			});
			download.Start();
			try
			{
				Assert.True(hosts.Member.WaitHeld(15000), "the download got no bytes");
				Assert.Contains("big.dat", hosts.Member.Search(hosts.SharerID, "BIG"));
			}
			finally
			{
				hosts.Member.Release();
				download.Join();
			}
			Assert.Equal(Encoding.UTF8.GetBytes(hosts.Big), rgb);
			Assert.Contains("notes.txt", hosts.Member.Search(hosts.SharerID, "NOTES"));
		}

		[Fact]
		public void ChatMessageReachesTheOtherHost()
		{
			// the chat window's message: its status and the text as RTF (IMManager.MakeChat)
			Assert.True(hosts.Sharer.SendXml(hosts.MemberID, "<chat status=\"0\">{\\rtf1 hello from ann}</chat>"));
			string str = hosts.Member.WaitMessage("chat", 15000);
			Assert.Contains("hello from ann", str);
		}

		[Fact]
		public void SearchFindsASharedFileByNameAndNotAMissingName()
		{
			string strHit = hosts.Member.Search(hosts.SharerID, "PHOTO");
			Assert.Contains("photo.jpg", strHit);
			Assert.DoesNotContain("notes.txt", strHit);
			string strMiss = hosts.Member.Search(hosts.SharerID, "nothere");
			Assert.DoesNotContain("photo.jpg", strMiss);
		}

		[Fact]
		public void GlogEntryPostedByOneIsFetchedByTheOther()
		{
			hosts.Sharer.PostGlog("trip", "we are back");
			// The member hears the sync, asks the poster's glog for what it lacks, and gets the entry.
			string str = hosts.Member.WaitSearchReply(null, "we are back", 15000);
			Assert.NotNull(str);
			Assert.Contains("glog-entry", str);
		}
	}
}
