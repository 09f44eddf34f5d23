using System;
using System.Drawing;
using System.Net;
using Xunit;

namespace Grouper.Tests.Groups
{
	/// <summary>
	/// Two whole programs (AliceAndBob): a member removed and invited again, group and member
	/// profiles changed, a blank group name or description refused, a rename cancelled, a page nobody
	/// opened.
	/// </summary>
	public class GroupChangeTests : IClassFixture<AliceAndBob>
	{
		private readonly AliceAndBob users;

		public GroupChangeTests(AliceAndBob users)
		{
			this.users = users;
		}

		[Fact]
		public void AMemberRemovedAndInvitedAgainShowsInTheLeadersTree()
		{
			users.Alice.CreateGroup("Climbers");
			users.Join("Climbers");
			Assert.Equal("Climbers: alice+ bob", users.Alice.WaitTree("Climbers", "Climbers: alice+ bob", 15000));
			Assert.Equal("Climbers: alice+ bob", users.Bob.WaitTree("Climbers", "Climbers: alice+ bob", 15000));
			users.Alice.Change("Climbers", "remove", users.BobID);
			Assert.Equal("", users.Bob.WaitTree("Climbers", "", 15000));
			Assert.Equal("Climbers: alice+", users.Alice.WaitTree("Climbers", "Climbers: alice+", 15000));
			users.Join("Climbers");
			Assert.Equal("Climbers: alice+ bob", users.Alice.WaitTree("Climbers", "Climbers: alice+ bob", 15000));
		}

		[Fact]
		public void GroupAndMemberProfileChangesReachTheOtherMembersScreens()
		{
			users.Alice.CreateGroup("Painters");
			users.Join("Painters");
			Assert.Equal("Painters: alice+ bob", users.Bob.WaitTree("Painters", "Painters: alice+ bob", 15000));
			// renamed and moved to Friends (2) in Edit Group Profile
			Assert.Equal("Sculptors 2 0 5", users.Alice.EditGroup("Painters", "Sculptors", 2));
			Assert.Equal("Sculptors: alice+ bob", users.Bob.WaitTree("Sculptors", "Sculptors: alice+ bob", 15000));
			Assert.Equal("Sculptors 2", users.Bob.EditGroup("Sculptors", null));
			// a new nickname in My Profile
			users.Alice.ChangeNickname("alicia");
			Assert.Equal("Sculptors: alicia+ bob", users.Bob.WaitTree("Sculptors", "Sculptors: alicia+ bob", 15000));
			users.Alice.ChangeNickname("alice");
			Assert.Equal("Sculptors: alice+ bob", users.Bob.WaitTree("Sculptors", "Sculptors: alice+ bob", 15000));
		}

		[Fact]
		public void NewPicturesReachTheOtherMembersScreens()
		{
			users.Alice.CreateGroup("Potters");
			users.Join("Potters");
			Assert.Equal("Potters: alice+ bob", users.Bob.WaitTree("Potters", "Potters: alice+ bob", 15000));
			// a picture from the disk, then another of the same type (uploaded too): alice's node in
			// bob's tree, and the group's Edit Group Profile
			foreach (Color color in new Color[] { Color.FromArgb(220, 30, 30), Color.FromArgb(30, 30, 220) })
			{
				users.Alice.ChoosePicture(null, color);
				users.Alice.ChoosePicture("Potters", color);
				Assert.Equal(color, users.Bob.WaitPicture("Potters", "alice", color, 15000));
				Assert.Equal(color, users.Bob.WaitPicture("Potters", null, color, 15000));
			}
		}

		[Fact]
		public void EditGroupProfileRefusesABlankNameOrDescription()
		{
			// Update leaves the dialog open, shows its validators' balloon and leaves the group as it was
			Assert.Equal("True True Hiking Club|a club", users.Alice.EditGroupText("Hiking Club", "groupName", ""));
			Assert.Equal("True True Hiking Club|a club", users.Alice.EditGroupText("Hiking Club", "groupDescription", ""));
		}

		[Fact]
		public void ANameTypedAfterABlankOneWasRefusedHasNoLeadingSpace()
		{
			users.Alice.CreateGroup("Alps");
			Assert.Equal("False True Hiking Club Alps|a club", users.Alice.EditGroupText("Alps", "groupName", "", "Hiking Club Alps"));
		}

		[Fact]
		public void CancelClosesEditGroupProfileOverTheNameOfAnotherGroup()
		{
			users.Alice.CreateGroup("Ramblers");
			users.Alice.CreateGroup("Walkers");
			Assert.Equal("False False Walkers|a club", users.Alice.EditGroupText("Walkers", "groupName", "Ramblers", null, true));
		}

		[Fact]
		public void APageNoNodeOpenedIsNotFound()
		{
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + users.Alice.OpenHomePage() + "/home/Group424242.xml");
			req.Timeout = 15000;
			WebException e = Assert.Throws<WebException>(() => req.GetResponse().Close());
			Assert.Equal(HttpStatusCode.NotFound, e.Response == null ? (HttpStatusCode)0 : ((HttpWebResponse)e.Response).StatusCode);
			e.Response.Close();
		}
	}
}
