using System;
using System.Collections;
using System.IO;
using System.Threading;
using BriraRex.Browsing;
using BriraRex.Player;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Xunit;

namespace Grouper.Tests.PeerToPeer
{
	/// <summary>
	/// The whole program (ProgramApp) searching its group as the search bar does: the results
	/// folder (BrowseManager.CreateSearchResults) filled by every member's host (GroupMembers.StartSearch).
	/// </summary>
	public sealed class SearchApp : ProgramApp
	{
		private IBrowseFolder _results;

		public void ShareFolder(string strGroup, string strFolder)
		{
			Run(delegate()
			{
				_app.SharingManager.GetMembership(_user, Group(strGroup)).AddFiles(new string[] { strFolder }, null, new ArrayList());
				return null;
			});
		}

		public void Search(string strGroup, string strText)
		{
			Run(delegate()
			{
				ISearchResults results = _app.BrowseManager.CreateSearchResults(BaseQuery.BuildQuery(strText, (MediaType)null), strText, null, null, SearchResultTypes.Browse, null);
				_app.BrowseManager.GetGroupMembers(Group(strGroup)).StartSearch(results);
				_results = (IBrowseFolder)results;
				return null;
			});
		}

		/// <summary>
		/// The group's "Listen to ... > Fresh Music" or "Random Music": the search GViewNode's
		/// FreshMusic or RandomMusic makes (the player shown first), started over every buddy's groups;
		/// returns the number of songs the playlist held before.
		/// </summary>
		public int Listen(string strGroup, bool fRandom)
		{
			return (int)Run(delegate()
			{
				ISearchQuery query = new RandomMusicQuery(50);
				if (!fRandom)
				{
					AndQuery fresh = new AndQuery();
					fresh.Add(new RecentlySharedQuery(TimeSpan.FromDays(_app.CurrentUserSetting.FreshShareTime)));
					fresh.Add(_app.CurrentUserSetting.MediaTypes.GetType("Audio").Query);
					query = fresh;
				}
				_app.Commands.ShowMediaPlayer(System.Drawing.Rectangle.Empty);
				ISearchResults results = _app.BrowseManager.CreateSearchResults(query, null, null, null, fRandom ? SearchResultTypes.RandomListen : SearchResultTypes.Listen, null);
				foreach (User user in _user.Buddies)
					_app.BrowseManager.GetMemberGroups(user).StartSearch(results);
				return Grouper.Tests.Media.PlayerTests.Find<GList>(GMediaPlayer.MediaPlayer).Items.Count;
			});
		}

		/// <summary>
		/// "Random Music" of the group's "Listen to ..." menu, as its node in the tree gives it;
		/// returns the number of songs the playlist held before.
		/// </summary>
		public int ListenFromGroupMenu(string strGroup)
		{
			return (int)Run(delegate()
			{
				_app.Commands.ShowMediaPlayer(System.Drawing.Rectangle.Empty);
				int n = Grouper.Tests.Media.PlayerTests.Find<GList>(GMediaPlayer.MediaPlayer).Items.Count;
				System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();
				new GroupNode(Group(strGroup)).GetContextMenuItems(menu);
				foreach (System.Windows.Forms.MenuItem item in menu.MenuItems)
					if (item.Text.StartsWith("Listen to "))
						item.MenuItems[0].PerformClick();
				return n;
			});
		}

		/// <summary>
		/// The names of the members of this user's group strGroup, sorted.
		/// </summary>
		public string Members(string strGroup)
		{
			return (string)Run(delegate()
			{
				ArrayList names = new ArrayList();
				foreach (User user in Group(strGroup).Users)
					names.Add(user.Nickname);
				names.Sort();
				return string.Join(" ", (string[])names.ToArray(typeof(string)));
			});
		}

		/// <summary>
		/// The names of the songs of the player's playlist from nFrom on, each once, sorted.
		/// </summary>
		public string Playlist(int nFrom)
		{
			return (string)Run(delegate()
			{
				ArrayList names = new ArrayList();
				GList list = Grouper.Tests.Media.PlayerTests.Find<GList>(GMediaPlayer.MediaPlayer);
				for (int i = nFrom; i < list.Items.Count; i++)
					if (!names.Contains(((PlaylistItem)list.Items[i].Tag).DisplayName))
						names.Add(((PlaylistItem)list.Items[i].Tag).DisplayName);
				names.Sort();
				return string.Join(" ", (string[])names.ToArray(typeof(string)));
			});
		}

		/// <summary>
		/// The connections this program's ConnectionManager holds open to the host of strGroup's member strNickname.
		/// </summary>
		public int ConnectionsTo(string strGroup, string strNickname)
		{
			return (int)Run(delegate()
			{
				Host host = null;
				foreach (User user in Group(strGroup).Users)
					if (user.Nickname == strNickname)
						host = user.Host;
				ConnectionManager cm = _app.ConnManager.ConnectionManager;
				int n = 0;
				lock (cm)
					foreach (HttpConnection con in (ArrayList)typeof(ConnectionManager).GetField("_rgConnections", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(cm))
						if (con.Host == host && con.IsConnected)
							n++;
				return n;
			});
		}

		/// <summary>
		/// The results' names, sorted, as the results folder holds them.
		/// </summary>
		public string Results()
		{
			return (string)Run(delegate()
			{
				ArrayList names = new ArrayList();
				lock (_results)
					foreach (IBrowseItem item in _results.Children)
						names.Add(item.Name);
				names.Sort();
				return string.Join(" ", (string[])names.ToArray(typeof(string)));
			});
		}
	}

	public class GroupSearchTests : IDisposable
	{
		readonly string _folder = Path.Combine(Path.GetTempPath(), "groupsearch-" + Guid.NewGuid().ToString("N"));
		readonly UsersServiceFixture _service = new UsersServiceFixture();
		SearchApp _ann, _bob;

		public void Dispose()
		{
			if (_bob != null)
				try { _bob.Stop(); } catch (Exception) { }
			if (_ann != null)
				try { _ann.Stop(); } catch (Exception) { }
			_service.Dispose();
			try { Directory.Delete(_folder, true); } catch (Exception) { }
		}

		string Files(string strName)
		{
			string strDir = Path.Combine(_folder, strName + "-files");
			Directory.CreateDirectory(strDir);
			for (int i = 1; i <= 3; i++)
				File.WriteAllText(Path.Combine(strDir, strName + i + ".dat"), strName + " " + i);
			return strDir;
		}

		/// <summary>
		/// ann and bob share folders made alike, so their files have the same ids on each host:
		/// ann's group search lists the files of both. Then three searches more, one after another:
		/// each search's connection to bob goes back to the pool once its reply is read and the next
		/// search takes it, so they leave ann with as many connections to bob as before (not one more each).
		/// </summary>
		[Fact]
		public void GroupSearchListsEveryMembersFiles()
		{
			ProgramApp.StartInOneGroup(_service, _folder, "Club", ref _ann, ref _bob);
			_ann.ShareFolder("Club", Files("ann"));
			_bob.ShareFolder("Club", Files("bob"));

			string strExpected = "ann1.dat ann2.dat ann3.dat bob1.dat bob2.dat bob3.dat";
			string str = null;
			for (int n = 0; n < 10 && str != strExpected; n++)
			{
				_ann.Search("Club", "dat");
				for (int t = 0; t < 3000 && (str = _ann.Results()) != strExpected; t += 300)
					Thread.Sleep(300);
			}
			Assert.Equal(strExpected, str);
			Thread.Sleep(500);
			int nBefore = _ann.ConnectionsTo("Club", "bob");
			for (int n = 0; n < 3; n++)
			{
				_ann.Search("Club", "dat");
				for (int t = 0; t < 5000 && _ann.Results() != strExpected; t += 100)
					Thread.Sleep(100);
				Assert.Equal(strExpected, _ann.Results());
				Thread.Sleep(500);
			}
			Assert.Equal(nBefore, _ann.ConnectionsTo("Club", "bob"));
		}

		/// <summary>
		/// ann and bob each share a folder with a song, then share it again with a text file added; both
		/// programs start again, so each folder's children are read back from its database, the song's
		/// row first. ann's "Listen to ... > Fresh Music", then "Random Music": the player holds both
		/// members' songs.
		/// </summary>
		[Fact]
		public void ListenPutsEveryMembersSongsInThePlayer()
		{
			ProgramApp.StartInOneGroup(_service, _folder, "Club", ref _ann, ref _bob);
			foreach (SearchApp app in new SearchApp[] { _ann, _bob })
			{
				string strName = app == _ann ? "ann" : "bob", strDir = Path.Combine(_folder, strName + "-songs");
				Directory.CreateDirectory(strDir);
				File.WriteAllBytes(Path.Combine(strDir, strName + ".mp3"), new byte[64]);
				app.ShareFolder("Club", strDir);
				File.WriteAllText(Path.Combine(strDir, strName + ".txt"), strName);
				app.ShareFolder("Club", strDir);
			}
			string strSite = _service.Url.Substring(0, _service.Url.IndexOf("/PriterenWebService/") + 1);
			int nAnnPort = _ann.Port, nBobPort = _bob.Port;
			_ann.Stop();
			_bob.Stop();
			_ann = Peer.InDomain<SearchApp>("ann again");
			_ann.Start(_service.Url, strSite, Path.Combine(_folder, "ann"), nAnnPort);
			_ann.SignIn("ann@example.org", "HA");
			_bob = Peer.InDomain<SearchApp>("bob again");
			_bob.Start(_service.Url, strSite, Path.Combine(_folder, "bob"), nBobPort);
			_bob.SignIn("bob@example.org", "HB");

			foreach (bool fRandom in new bool[] { false, true })
			{
				string str = null;
				int nFrom = -1;
				for (int n = 0; n < 5 && str != "ann bob"; n++)
				{
					int nBefore = _ann.Listen("Club", fRandom);
					if (nFrom < 0)
						nFrom = nBefore;
					for (int t = 0; t < 3000 && (str = _ann.Playlist(nFrom)) != "ann bob"; t += 300)
						Thread.Sleep(300);
				}
				Assert.Equal("ann bob", str);
			}
		}

		/// <summary>
		/// ann and bob are in two groups, Club and Band, and bob shares a song in each. ann's "Listen
		/// to Club's: > Random Music" puts Club's song in the player, not Band's.
		/// </summary>
		[Fact]
		public void ListenToAGroupPlaysThatGroupsSongsOnly()
		{
			ProgramApp.StartInOneGroup(_service, _folder, "Club", ref _ann, ref _bob);
			_ann.CreateGroup("Band", "bob@example.org");
			for (int t = 0; t < 10000 && _service.Log.Split(new string[] { "Invitation code" }, StringSplitOptions.None).Length < 3; t += 100)
				Thread.Sleep(100);
			_bob.AcceptInvitation(_service.MailedCode("bob@example.org", "Invitation"));
			for (int t = 0; t < 10000 && _ann.Members("Band") != "ann bob"; t += 100)
				Thread.Sleep(100);
			foreach (string strGroup in new string[] { "Club", "Band" })
			{
				string strDir = Path.Combine(_folder, "bob-" + strGroup);
				Directory.CreateDirectory(strDir);
				File.WriteAllBytes(Path.Combine(strDir, "bob-" + strGroup + ".mp3"), new byte[64]);
				_bob.ShareFolder(strGroup, strDir);
			}

			string str = null;
			for (int n = 0; n < 5 && str != "bob-Club"; n++)
			{
				int nFrom = _ann.ListenFromGroupMenu("Club");
				for (int t = 0; t < 3000 && (str = _ann.Playlist(nFrom)) != "bob-Club"; t += 300)
					Thread.Sleep(300);
				Thread.Sleep(2000);
				str = _ann.Playlist(nFrom);
			}
			Assert.Equal("bob-Club", str);
		}
	}
}
