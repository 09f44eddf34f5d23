/*
 * Starts two whole programs, alice and bob, each in its own domain with its own folder and free
 * port, and points both at the users service. The constructor makes their accounts with the
 * service's verification codes, and alice makes "Hiking Club". Join has bob accept a new
 * invitation to a group. GroupTests shares one AliceAndBob through IClassFixture, so groups made
 * in one fact stay for the others. Dispose stops both programs, then the service, then deletes the
 * folder.
 */
using System;
using System.IO;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Grouper.Tests.PeerToPeer;
using Xunit;

namespace Grouper.Tests.Groups
{
	/// <summary>
	/// Two whole programs on 127.0.0.1 against the users web service stand-in (also their web
	/// site): alice makes a group and invites bob, who joins.
	/// </summary>
	public sealed class AliceAndBob : IDisposable
	{
		/// <summary>
		/// The Guid in "N" form keeps the folder apart from other runs; each program gets a
		/// subfolder of it.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "groups-" + Guid.NewGuid().ToString("N"));
		public readonly UsersServiceFixture Service = new UsersServiceFixture();
		public readonly GroupApp Alice, Bob;
		public readonly int AliceID, BobID;

		public AliceAndBob()
		{
			try
			{
				// Keeps the service Url up to and including the slash before
				// "PriterenWebService/". If that text is absent, IndexOf gives -1, so Substring(0,
				// 0) gives "".
				string strSite = Service.Url.Substring(0, Service.Url.IndexOf("/PriterenWebService/") + 1);
				Alice = Peer.InDomain<GroupApp>("alice");
				Alice.Start(Service.Url, strSite, Path.Combine(Folder, "alice"), SoapListener.FreePort());
				AliceID = Alice.CreateAccount("alice@example.org", "HA", Service.VerificationCode("alice@example.org"));
				Bob = Peer.InDomain<GroupApp>("bob");
				Bob.Start(Service.Url, strSite, Path.Combine(Folder, "bob"), SoapListener.FreePort());
				BobID = Bob.CreateAccount("bob@example.org", "HB", Service.VerificationCode("bob@example.org"));
				Alice.CreateGroup("Hiking Club");
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
		}

		public void Join(string strGroup)
		{
			// Splitting gives one more piece than there are matches, so the loop waits up to 10
			// seconds, in 100 ms steps, until the count grows.
			int nCodes = Service.Log.Split(new string[] { "Invitation code" }, StringSplitOptions.None).Length;
			Alice.Invite(strGroup, "bob@example.org");
			// the stand-in's output comes a moment later: the new invitation's code, not the last one
			for (int t = 0; t < 10000 && Service.Log.Split(new string[] { "Invitation code" }, StringSplitOptions.None).Length == nCodes; t += 100)
				System.Threading.Thread.Sleep(100);
			Bob.AcceptInvitation(Service.MailedCode("bob@example.org", "Invitation"));
		}

		public void Dispose()
		{
			// Each Stop's exception is swallowed so that the service and the folder are still
			// cleaned up.
			if (Bob != null)
				try { Bob.Stop(); } catch (Exception) { }
			if (Alice != null)
				try { Alice.Stop(); } catch (Exception) { }
			Service.Dispose();
			try { Directory.Delete(Folder, true); } catch (Exception) { }
		}
	}

	public class GroupTests : IClassFixture<AliceAndBob>
	{
		private readonly AliceAndBob users;

		public GroupTests(AliceAndBob users)
		{
			this.users = users;
		}

		[Fact]
		public void MembershipChangesReachTheOtherMembersTree()
		{
			// Each group is then changed in a different way; "" means the group's node is gone
			// from that tree.
			foreach (string strGroup in new string[] { "Walkers", "Runners", "Swimmers" })
			{
				users.Alice.CreateGroup(strGroup);
				users.Join(strGroup);
				Assert.Equal(strGroup + ": alice+ bob", users.Alice.WaitTree(strGroup, strGroup + ": alice+ bob", 15000));
				Assert.Equal(strGroup + ": alice+ bob", users.Bob.WaitTree(strGroup, strGroup + ": alice+ bob", 15000));
			}
			// Change only reads idUser for "remove", so 0 is passed for the other changes.
			users.Alice.Change("Walkers", "leaders", 0);
			Assert.Equal("Walkers: alice+ bob+", users.Bob.WaitTree("Walkers", "Walkers: alice+ bob+", 15000));
			users.Bob.Change("Walkers", "leave", 0);
			Assert.Equal("Walkers: alice+", users.Alice.WaitTree("Walkers", "Walkers: alice+", 15000));
			users.Alice.Change("Runners", "remove", users.BobID);
			Assert.Equal("", users.Bob.WaitTree("Runners", "", 15000));
			users.Alice.Change("Swimmers", "delete", 0);
			Assert.Equal("", users.Bob.WaitTree("Swimmers", "", 15000));
		}

		[Fact]
		public void EditingTheGroupKeepsItsCategoryAndPictureAndRenamesItsNode()
		{
			// "3 301 5" are the category, sub-category and picture that CreateGroup set. The
			// second edit restores the name, so other facts still find "Hiking Club".
			Assert.Equal("Hill Hikers 3 301 5", users.Alice.EditGroup("Hiking Club", "Hill Hikers"));
			Assert.StartsWith("Hill Hikers:", users.Alice.Tree("Hill Hikers"));
			Assert.Equal("Hiking Club 3 301 5", users.Alice.EditGroup("Hill Hikers", "Hiking Club"));
		}

		[Fact]
		public void AGroupsMemberWearsAPictureOfHisOwn()
		{
			// alice and the group she made first, each made by the stand-in
			Assert.False(users.Alice.MemberWearsGroupsPicture("Hiking Club"));
		}

		[Fact]
		public void TheGlogPickerListsTheGroupsMembers()
		{
			users.Alice.CreateGroup("Pickers");
			users.Join("Pickers");
			Assert.Equal("Pickers: alice+ bob", users.Bob.WaitTree("Pickers", "Pickers: alice+ bob", 15000));
			// PickerRows sorts the names and joins them with spaces.
			Assert.Equal("alice bob", users.Bob.PickerRows("Pickers"));
		}

		[Fact]
		public void TheMainWindowsRowsShowTheirSkinBehindTheirCaptions()
		{
			// The two counts are for the toolbar row and the profile box.
			Assert.Equal("0 0", users.Alice.BlackInTheMainWindowsRows());
		}

		[Fact]
		public void TheFileViewsToolbarsShowTheirWholeCaptions()
		{
			Assert.Equal("", users.Bob.CutToolbarCaptions());
		}

		[Fact]
		public void ProfileSavesLeaveTheServiceReachable()
		{
			Assert.True(users.Alice.SaveProfile(3));
		}
	}
}
