using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Grouper.WebClientUtils;
using Xunit;

namespace Grouper.Tests.PeerToPeer
{
	/// <summary>
	/// Two hosts of one group (ann's and bob's, as TwoHosts makes them); ann shares songs whose
	/// root hashes' plain Base64 text holds a '/' or a '+'.
	/// </summary>
	public sealed class OwnFiles : TwoHosts
	{
		public string[] Names, Contents;

		protected override void Share()
		{
			Contents = new string[] { Find('/'), Find('+') };
			Names = new string[] { "slash.mp3", "plus.mp3" };
			Sharer.ShareFolder("Songs", Names, Contents);
		}

		/// <summary>
		/// The first contents "song N" whose root hash (HashTree's) in plain Base64 holds c.
		/// </summary>
		private string Find(char c)
		{
			string strFile = Path.Combine(Folder, "probe");
			for (int n = 0; ; n++)
			{
				string str = "song " + n + new string('x', 1000 + n);
				File.WriteAllText(strFile, str);
				HashTree tree = new HashTree();
				tree.Calculate(strFile, strFile + ".hash");
				if (Convert.ToBase64String(tree.RootHash.Data).IndexOf(c) >= 0)
					return str;
			}
		}
	}

	public class OwnFilesTests : IClassFixture<OwnFiles>
	{
		private readonly OwnFiles files;

		public OwnFilesTests(OwnFiles files)
		{
			this.files = files;
			Assert.True(files.Member.WaitOnline(files.SharerID, 15000), "the sharer is not online for the member");
		}

		/// <summary>
		/// The listing of the sharer's Songs folder: the folder's element.
		/// </summary>
		private XmlElement Listing()
		{
			Assert.True(files.Member.SendXml(files.SharerID, "<list-dir><list did=\"" + Grouper.Network.ItemLUID.Invalid.ToString() + "\" depth=\"2\"/></list-dir>"));
			string strListing = files.Member.WaitMessage("items-added", 15000);
			Assert.NotNull(strListing);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strListing);
			return (XmlElement)doc.SelectSingleNode("//*[@name='Songs']");
		}

		[Fact]
		public void FilesWhoseHashesHoldSlashOrPlusAreHashedServedAndDownloadedWhole()
		{
			XmlElement folder = Listing();
			for (int i = 0; i < files.Names.Length; i++)
			{
				XmlElement file = (XmlElement)folder.SelectSingleNode("*[@name='" + files.Names[i] + "']");
				long[] rgProgress;
				byte[] rgb = files.Member.Download(files.SharerID, file.OuterXml, folder.GetAttribute("id"), out rgProgress);
				Assert.Equal(Encoding.UTF8.GetBytes(files.Contents[i]), rgb);
			}
		}

		[Fact]
		public void OwnHostAnswersItsUsersSearchAndStream()
		{
			// the group's search asks the own host too (GroupMembers.StartSearch)
			string strHit = files.Sharer.Search(files.SharerID, "SLASH");
			Assert.NotNull(strHit);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strHit);
			XmlElement song = (XmlElement)doc.SelectSingleNode("//*[@name='slash.mp3']");
			Assert.NotNull(song);

			// the player's address of one's own song (RemoteAudioFile.StreamingURL, PlaylistItem.Url):
			// user, group (the site's list of the user's groups) and file
			string strSite = files.Service.Url.Substring(0, files.Service.Url.IndexOf("/PriterenWebService/"));
			using (WebClient web = new WebClient())
			{
				XmlDocument groups = new XmlDocument();
				groups.LoadXml(web.DownloadString(strSite + "/App/private.ashx?idUser=" + files.SharerID));
				string strGroup = ((XmlElement)groups.SelectSingleNode("//group[@name='friends']")).GetAttribute("id");
				string strFile = song.GetAttribute("id").Split('!')[1];
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + files.SharerPort + "/play/" + files.SharerID + "/" + strGroup + "/" + strFile);
				req.Timeout = req.ReadWriteTimeout = 15000;
				using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
				using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
					Assert.Equal(files.Contents[0], reader.ReadToEnd());
			}
		}
	}
}
