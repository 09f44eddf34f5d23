using System;
using System.Collections;
using System.IO;
using System.Threading;
using BriraRex.Browsing;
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
		/// ann's group search lists the files of both.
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
		}
	}
}
