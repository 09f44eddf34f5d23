using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Grouper.Network;
using Grouper.Sharing;
using Xunit;

namespace Grouper.Tests.Sharing
{
	/// The database (DBCon) is one per process, so these tests share one host and run one after another.
	[Collection("Sharing database")]
	public class SharingTests
	{
		private readonly SharingHost host;

		public SharingTests(SharingHost host)
		{
			this.host = host;
		}

		private static SharedItem Child(ContainerItem folder, string strName)
		{
			foreach (SharedItem item in folder.Children)
			{
				if (item.Name == strName)
					return item;
			}
			return null;
		}

		private SharedFolder ShareFolder(string strFolder, params string[] rgFiles)
		{
			string strDir = Path.Combine(host.Folder, strFolder);
			Directory.CreateDirectory(strDir);
			foreach (string strFile in rgFiles)
				File.WriteAllText(Path.Combine(strDir, strFile), strFile + " contents");

			host.Membership.AddFiles(new string[] { strDir }, null, new ArrayList());
			return (SharedFolder)Child(host.Membership, strFolder);
		}

		[Fact]
		public void EnsureDatabaseCreatesOnFirstRunAndOpensOnSecond()
		{
			Assert.True(host.DatabaseCreated);

			host.Stop();
			try
			{
				// The file is kept, repaired and opened again, with the host's row in it.
				Assert.True(DBCon.EnsureDatabase(host.Folder));
				Assert.Equal(1, (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItems WHERE nType=?", (int)ItemTypes.Host));
			}
			finally
			{
				host.Start();
			}
		}

		[Fact]
		public void SharedFolderListsItsFilesAndARemovedFileLeaves()
		{
			SharedFolder folder = ShareFolder("Photos", "alpha.txt", "beta.txt");

			SharedFile alpha = (SharedFile)Child(folder, "alpha.txt");
			Assert.Equal("alpha.txt contents".Length, alpha.Length);
			Assert.Equal(Path.Combine(host.Folder, "Photos", "alpha.txt"), alpha.LocalPath);
			Assert.NotNull(Child(folder, "beta.txt"));
			// The rows hold the same, read through the file view.
			Assert.Equal("beta.txt contents".Length, (int)(decimal)DBCon.ExecuteScalar("SELECT cbSize FROM vwItemFile WHERE strName=?", "BETA.TXT"));

			folder.RemoveChildren(new object[] { alpha });

			Assert.Null(Child(folder, "alpha.txt"));
			Assert.Equal(1, (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM vwItemFile WHERE idParent=?", (int)folder.ID.ID));
		}

		[Fact]
		public void GlogEntryWrittenIsReadBack()
		{
			GlogEntry entry;
			using (DBCon con = DBCon.GetConnection())
				entry = GlogEntry.CreateNew(con, host.Membership.Glog, "hello", "first post", host.User.ID);
			host.Membership.Glog.AddChild(entry);

			GlogEntry read = host.Membership.Glog.FindEntry(entry.UID);
			Assert.Equal("first post", read.Description);
			Assert.Equal("hello", (string)DBCon.ExecuteScalar("SELECT strName FROM vwItemGlogEntry WHERE uid=?", entry.UID));
			Assert.Equal(11, (int)DBCon.ExecuteScalar("SELECT idAuthor FROM vwItemGlogEntry WHERE uid=?", entry.UID));
		}

		[Fact]
		public void UserSettingsSavedAreLoaded()
		{
			host.Settings.TimeStampChat = false;
			host.Settings.StartPageIndex = 3;
			host.Settings.Contacts.Add("ann@example.org", "Ann");
			host.Settings.Persist();

			host.Stop();
			host.Start();

			Assert.False(host.Settings.TimeStampChat);
			Assert.Equal(3, host.Settings.StartPageIndex);
			Assert.NotNull(host.Settings.Contacts.FindContact("Ann"));
		}

		[Fact]
		public void SearchFindsAMatchAndNotAMiss()
		{
			ShareFolder("Music", "gamma.txt", "delta.txt");

			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<substr>DELTA</substr>");
			QueuedStream stream = new QueuedStream("Search");
			host.Membership.BeginSearch(BaseQuery.Create(doc.DocumentElement), stream, Guid.NewGuid());
			string strResults = new StreamReader(stream, Encoding.UTF8).ReadToEnd();

			Assert.StartsWith("<search", strResults.Substring(strResults.IndexOf('<')));
			Assert.Contains("delta.txt", strResults);
			Assert.DoesNotContain("gamma.txt", strResults);
		}
	}
}
