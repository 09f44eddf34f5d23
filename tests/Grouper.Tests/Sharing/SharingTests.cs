/*
 * Tests of the sharing layer that run inside an application domain of their own, with one host in
 * it. SharingDomain makes that domain when the class fixture is built; on dispose it stops the
 * host inside the domain and then unloads it. Each xUnit test passes a static body to Run, which
 * executes it through DoCallBack in that domain, so the static host field set there is the
 * domain's copy. Each body starts with StartHost, which builds the SharingHost only once, so later
 * bodies see the folders, files and settings left by earlier ones. Bodies that stop the host
 * restart it in finally. The compact query round trip needs no host and runs directly.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Grouper.GroovieLib;
using Grouper.Network;
using Grouper.Sharing;
using Grouper.Tests.Groovie;
using Xunit;

namespace Grouper.Tests.Sharing
{
	/// <summary>
	/// The sharing part keeps one database a process (its adapters bind to the first one opened),
	/// so these tests run in an application domain of their own, on one host started there; each
	/// test body is a static method run in that domain.
	/// </summary>
	public sealed class SharingDomain : IDisposable
	{
		/// <summary>
		/// Built with the current domain's setup information, so the new domain has the same base
		/// directory and configuration and loads the same test assemblies.
		/// </summary>
		public readonly AppDomain Domain = AppDomain.CreateDomain("sharing", null, AppDomain.CurrentDomain.SetupInformation);

		public void Dispose()
		{
			// StopHost has to run through DoCallBack: only the sharing domain's copy of the static
			// host field is ever set, and the runner domain's copy stays null.
			Domain.DoCallBack(SharingTests.StopHost);
			AppDomain.Unload(Domain);
		}
	}

	public class SharingTests : IClassFixture<SharingDomain>
	{
		/// <summary>
		/// A static field has one copy per application domain. Only bodies run through Run assign
		/// it, so it belongs to the sharing domain.
		/// </summary>
		private static SharingHost host;
		private readonly AppDomain domain;

		public SharingTests(SharingDomain fixture)
		{
			domain = fixture.Domain;
		}

		/// <summary>
		/// The bodies are static methods, so the delegate carries no test-class instance across the
		/// domain boundary.
		/// </summary>
		private void Run(CrossAppDomainDelegate body)
		{
			domain.DoCallBack(body);
		}

		/// <summary>
		/// Creates the host lazily and reuses it on later calls. The database therefore builds up
		/// across tests, and each test shares a folder under a name of its own (Hashed, Looked,
		/// Photos, Trips, Music).
		/// </summary>
		private static void StartHost()
		{
			if (host == null)
				host = new SharingHost();
		}

		/// <summary>
		/// If no test ever ran in the domain, host is still null and nothing is disposed.
		/// </summary>
		internal static void StopHost()
		{
			if (host != null)
				host.Dispose();
		}

		/// <summary>
		/// A linear search by exact name that returns null when no child matches. The callers'
		/// casts pass a null through unchanged.
		/// </summary>
		private static SharedItem Child(ContainerItem folder, string strName)
		{
			foreach (SharedItem item in folder.Children)
			{
				if (item.Name == strName)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Each file's text is its name plus " contents", so its length is known; alpha.txt gets
		/// "alpha.txt contents", which is 18 bytes. The whole folder is shared into the group 7
		/// membership, and the folder item is then looked up by its name.
		/// </summary>
		private static SharedFolder ShareFolder(string strFolder, params string[] rgFiles)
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
			Run(EnsureDatabaseCreatesOnFirstRunAndOpensOnSecondIn);
		}

		private static void EnsureDatabaseCreatesOnFirstRunAndOpensOnSecondIn()
		{
			StartHost();
			Assert.True(host.DatabaseCreated);

			// Stop closes the database, so EnsureDatabase works on the existing file and not on
			// one still held open.
			host.Stop();
			try
			{
				// The file is kept, repaired and opened again, with the host's row in it.
				Assert.True(DBCon.EnsureDatabase(host.Folder));
				Assert.Equal(1, (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItems WHERE nType=?", (int)ItemTypes.Host));
			}
			finally
			{
				// The restart is in finally so that a failed assertion still leaves a running host
				// for the tests that follow in this domain.
				host.Start();
			}
		}

		[Fact]
		public void StoringAFileRootHashAlreadyStoredFails()
		{
			Run(StoringAFileRootHashAlreadyStoredFailsIn);
		}

		private static void StoringAFileRootHashAlreadyStoredFailsIn()
		{
			StartHost();
			SharedFile file = (SharedFile)Child(ShareFolder("Hashed", "eps.txt"), "eps.txt");
			// frh supplies the id and root hash that are passed to CreateNew a second time below.
			FileRootHash frh = file.GenerateFileHash();

			// the insert fails on the key; the caller hears of it instead of being told it is stored
			using (DBCon con = DBCon.GetConnection())
				Assert.ThrowsAny<Exception>(() => FileRootHash.CreateNew(con, frh.ID, frh.RootHash));
		}

		[Fact]
		public void AFileRootHashLookupThatFailsIsNotTakenForNoneStored()
		{
			Run(AFileRootHashLookupThatFailsIsNotTakenForNoneStoredIn);
		}

		private static void AFileRootHashLookupThatFailsIsNotTakenForNoneStoredIn()
		{
			StartHost();
			SharedFile file = (SharedFile)Child(ShareFolder("Looked", "zeta.txt"), "zeta.txt");
			FileRootHash frh = file.GenerateFileHash();

			// as for a worker still looking up when the program closes the database
			host.Stop();
			try
			{
				// Both lookups, by id and by root hash, must throw while the database is stopped.
				Assert.ThrowsAny<Exception>(() => FileRootHash.Find(frh.ID));
				Assert.ThrowsAny<Exception>(() => FileRootHash.Find(frh.RootHash));
			}
			finally
			{
				// The host is restarted in finally so later bodies find it running.
				host.Start();
			}
		}

		[Fact]
		public void SharedFolderListsItsFilesAndARemovedFileLeaves()
		{
			Run(SharedFolderListsItsFilesAndARemovedFileLeavesIn);
		}

		private static void SharedFolderListsItsFilesAndARemovedFileLeavesIn()
		{
			StartHost();
			SharedFolder folder = ShareFolder("Photos", "alpha.txt", "beta.txt");

			SharedFile alpha = (SharedFile)Child(folder, "alpha.txt");
			// Length equals the bytes written: 18 for "alpha.txt contents".
			Assert.Equal("alpha.txt contents".Length, alpha.Length);
			Assert.Equal(Path.Combine(host.Folder, "Photos", "alpha.txt"), alpha.LocalPath);
			Assert.NotNull(Child(folder, "beta.txt"));
			// The rows hold the same, read through the file view.
			Assert.Equal("beta.txt contents".Length, (int)(decimal)DBCon.ExecuteScalar("SELECT cbSize FROM vwItemFile WHERE strName=?", "BETA.TXT"));

			// Two files were shared and one is removed, so exactly one file row should remain
			// under the folder's id.
			folder.RemoveChildren(new object[] { alpha });

			Assert.Null(Child(folder, "alpha.txt"));
			Assert.Equal(1, (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM vwItemFile WHERE idParent=?", (int)folder.ID.ID));
		}

		[Fact]
		public void AnAutoFolderLoadedFromItsRowHasItsName()
		{
			Run(AnAutoFolderLoadedFromItsRowHasItsNameIn);
		}

		private static void AnAutoFolderLoadedFromItsRowHasItsNameIn()
		{
			StartHost();
			SharedFolder folder = ShareFolder("Trips", "one.txt");

			// the row as the auto folder's adapter reads it: the id, the item's columns, nFavorite
			using (DBCon con = DBCon.GetConnection())
			using (var reader = con.ExecReader("SELECT id, idParent, nType, strName, dateShared, dateCreated, dateModified, strDescription, 0 FROM tblItems WHERE id=?", (int)folder.ID.ID))
			{
				// Read must return true because the query selects the folder's own row by its id.
				Assert.True(reader.Read());
				// The third argument makes the name comparison ignore case.
				Assert.Equal("Trips", new AutoFolder(host.Membership, null, reader).Name, true);
			}
		}

		[Fact]
		public void GlogEntryWrittenIsReadBack()
		{
			Run(GlogEntryWrittenIsReadBackIn);
		}

		private static void GlogEntryWrittenIsReadBackIn()
		{
			StartHost();
			GlogEntry entry;
			using (DBCon con = DBCon.GetConnection())
				entry = GlogEntry.CreateNew(con, host.Membership.Glog, "hello", "first post", host.User.ID);
			// The row is written first; the entry is then added to the glog so that FindEntry can
			// look it up by its UID.
			host.Membership.Glog.AddChild(entry);

			GlogEntry read = host.Membership.Glog.FindEntry(entry.UID);
			Assert.Equal("first post", read.Description);
			Assert.Equal("hello", (string)DBCon.ExecuteScalar("SELECT strName FROM vwItemGlogEntry WHERE uid=?", entry.UID));
			// 11 is the id of the user that SharingHost signs in, which is the id passed as author
			// above.
			Assert.Equal(11, (int)DBCon.ExecuteScalar("SELECT idAuthor FROM vwItemGlogEntry WHERE uid=?", entry.UID));
		}

		[Fact]
		public void UserSettingsSavedAreLoaded()
		{
			Run(UserSettingsSavedAreLoadedIn);
		}

		private static void UserSettingsSavedAreLoadedIn()
		{
			StartHost();
			host.Settings.TimeStampChat = false;
			host.Settings.StartPageIndex = 3;
			host.Settings.Contacts.Add("ann@example.org", "Ann");
			// Persist comes before Stop so the values are written out before the host goes down.
			host.Settings.Persist();

			host.Stop();
			// Start assigns host.Settings afresh, so the assertions below read the reloaded object
			// and not the one changed above.
			host.Start();

			Assert.False(host.Settings.TimeStampChat);
			Assert.Equal(3, host.Settings.StartPageIndex);
			Assert.NotNull(host.Settings.Contacts.FindContact("Ann"));
		}

		[Fact]
		public void ANewStatsPeriodStartsItsCountersAtZero()
		{
			Run(ANewStatsPeriodStartsItsCountersAtZeroIn);
		}

		private static void ANewStatsPeriodStartsItsCountersAtZeroIn()
		{
			StartHost();
			Stats stats = host.Manager.HostSettings.Stats;
			stats.IncrKeywordSearchesRequested();
			stats.IncrFoldersBrowsed();
			stats.IncrGlogLinksActivated();

			// as the checkpoint starts the next period after reporting this one
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// InitPeriod and the _si field are non-public, so they are reached by reflection. The
			// three counters just incremented must read 0 afterwards.
			typeof(Stats).GetMethod("InitPeriod", flags).Invoke(stats, new object[] { DateTime.Now, DateTime.Now });

			Grouper.Network.UsersService.StatsInfo si = (Grouper.Network.UsersService.StatsInfo)typeof(Stats).GetField("_si", flags).GetValue(stats);
			Assert.Equal(0, si.periodKeywordSearchesRequested);
			Assert.Equal(0, si.periodFoldersBrowsed);
			Assert.Equal(0, si.periodGlogLinksActivated);
		}

		[Fact]
		public void AStatsPeriodStillRunningKeepsItsCountsOverARestart()
		{
			Run(AStatsPeriodStillRunningKeepsItsCountsOverARestartIn);
		}

		private static void AStatsPeriodStillRunningKeepsItsCountsOverARestartIn()
		{
			StartHost();
			HostSettings hs = host.Manager.HostSettings;
			Stats stats = hs.Stats;
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// The period is started first, so the three increments that follow begin from zero and
			// each count ends at 1.
			typeof(Stats).GetMethod("InitPeriod", flags).Invoke(stats, new object[] { DateTime.Now, DateTime.Now });
			stats.IncrKeywordSearchesRequested();
			stats.IncrFoldersBrowsed();
			stats.IncrGlogLinksActivated();
			// a checkpoint writes Stats.xml, and the next start loads it
			typeof(Stats).GetMethod("SaveStats", flags).Invoke(stats, new object[] { false });
			// Set only while the new Stats is constructed, and set back to false in finally.
			hs.ReportStats = true;
			try
			{
				Stats restarted = new Stats(hs);
				Grouper.Network.UsersService.StatsInfo si = (Grouper.Network.UsersService.StatsInfo)typeof(Stats).GetField("_si", flags).GetValue(restarted);
				Assert.Equal(1, si.periodKeywordSearchesRequested);
				Assert.Equal(1, si.periodFoldersBrowsed);
				Assert.Equal(1, si.periodGlogLinksActivated);
			}
			finally
			{
				hs.ReportStats = false;
			}
		}

		/// <summary>
		/// The checkpoint after a period's end, the users service out of reach: the report fails
		/// there and the period runs on (a throw out of the timer's callback ends the program).
		/// </summary>
		[Fact]
		public void AStatsPeriodNotReportedRunsOn()
		{
			Run(AStatsPeriodNotReportedRunsOnIn);
		}

		private static void AStatsPeriodNotReportedRunsOnIn()
		{
			StartHost();
			HostSettings hs = host.Manager.HostSettings;
			Stats stats = hs.Stats;
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// The period is started two days ago, so the checkpoint finds it already over.
			typeof(Stats).GetMethod("InitPeriod", flags).Invoke(stats, new object[] { DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-2) });
			stats.IncrFoldersBrowsed();
			object settings = typeof(ConnectionManager).GetField("_settings", flags).GetValue(hs.ConnectionManager);
			System.Reflection.FieldInfo url = settings.GetType().GetField("UsersServiceURL");
			string strUrl = (string)url.GetValue(settings);
			// Points the report at port 1 on loopback, where the service cannot be reached. The
			// original URL is saved in strUrl and put back in finally.
			url.SetValue(settings, "http://127.0.0.1:1/");
			hs.ReportStats = true;
			try
			{
				// Calls the timer callback directly with null state. periodFoldersBrowsed still
				// being 1 afterwards shows the period was not reset.
				typeof(Stats).GetMethod("OnCheckpointTimer", flags).Invoke(stats, new object[] { null });

				Grouper.Network.UsersService.StatsInfo si = (Grouper.Network.UsersService.StatsInfo)typeof(Stats).GetField("_si", flags).GetValue(stats);
				Assert.Equal(1, si.periodFoldersBrowsed);
			}
			finally
			{
				hs.ReportStats = false;
				url.SetValue(settings, strUrl);
			}
		}

		[Fact]
		public void SearchFindsAMatchAndNotAMiss()
		{
			Run(SearchFindsAMatchAndNotAMissIn);
		}

		private static void SearchFindsAMatchAndNotAMissIn()
		{
			StartHost();
			ShareFolder("Music", "gamma.txt", "delta.txt");

			XmlDocument doc = new XmlDocument();
			// The query is upper case yet matches delta.txt, so substring matching here ignores
			// case.
			doc.LoadXml("<substr>DELTA</substr>");
			QueuedStream stream = new QueuedStream("Search");
			host.Membership.BeginSearch(BaseQuery.Create(doc.DocumentElement), stream, Guid.NewGuid());
			// ReadToEnd returns only when the search stream ends, so the search has finished
			// before the assertions run.
			string strResults = new StreamReader(stream, Encoding.UTF8).ReadToEnd();

			// Any text before the first '<' is skipped before the results are checked.
			Assert.StartsWith("<search", strResults.Substring(strResults.IndexOf('<')));
			Assert.Contains("delta.txt", strResults);
			Assert.DoesNotContain("gamma.txt", strResults);
		}

		/// <summary>
		/// A query written in the compact form of a grouper link reads back as the same query.
		/// </summary>
		[Fact]
		public void ARecentlyModifiedQueryInItsCompactFormReadsBackAsItself()
		{
			XmlDocument doc = new XmlDocument();
			// The span is given in ticks, here two days' worth.
			doc.LoadXml("<recently-modified span=\"" + TimeSpan.FromDays(2).Ticks + "\" />");
			ISearchQuery query = BaseQuery.Create(doc.DocumentElement);

			// The compact form is fed back into Create, and the read query must produce the same
			// compact form again.
			ISearchQuery read = BaseQuery.Create(query.ToGurl());

			Assert.IsType<RecentlyModifiedQuery>(read);
			Assert.Equal(query.ToGurl(), read.ToGurl());
			Assert.IsType<RandomMusicQuery>(BaseQuery.Create(new RandomMusicQuery(50).ToGurl()));
		}

		[Fact]
		public void AGroovieSharedPubliclyIsAVideoOfItsSizeAndLength()
		{
			Run(AGroovieSharedPubliclyIsAVideoOfItsSizeAndLengthIn);
		}

		private static void AGroovieSharedPubliclyIsAVideoOfItsSizeAndLengthIn()
		{
			StartHost();
			string strFolder = Path.Combine(host.Folder, "My Groovies");
			Directory.CreateDirectory(strFolder);
			// made as the Groovie editor's Create makes it: three pictures and a WAV, 2.5 s
			string strGroovie = Path.Combine(strFolder, "BlueDay.wmv");
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				SlideShowPreviewTests.AddPicturesAndMusic(show, strFolder);
				show.Title = "BlueDay";
				show.Author = "u11";
				show.Description = "three pictures";
				show.RebuildTimeline(true);
				ManualResetEvent done = new ManualResetEvent(false);
				// The handler is attached before CreateOutputBegin so the completion is not
				// missed; the wait lasts at most 20 seconds.
				show.RenderComplete += delegate { done.Set(); };
				show.CreateOutputBegin(strGroovie, true);
				Assert.True(done.WaitOne(20000));
			}
			finally
			{
				show.Dispose();
			}

			// "Share this groovie publicly"
			PublicMembership ms = host.Settings.PublicMembership;
			ms.AddFiles(new string[] { strGroovie }, null, new ArrayList());

			// A single file path was added, so the video sits directly under the public membership
			// and not inside a folder.
			SharedVideoFile video = (SharedVideoFile)Child(ms, "BlueDay.wmv");
			Assert.Equal("320 x 240", video.GetProperty(ItemProperties.Dimensions));
			// Duration is counted in whole seconds: the 2.5 s groovie reads as 2.
			Assert.Equal(2, video.DurationSeconds);
			// as the upload makes its thumbnail (the cache's)
			Assert.NotNull(video.GetThumbnail(260, 195, true));
		}
	}
}
