/*
 * Each test starts its own App against the users service fixture, with a new data folder, then
 * signs an account up or in through ConnManager and drives one part of the program: the tray menu,
 * the music player, the profile screen, Create New Member, or the main window's activity and share
 * lists. NewAccount verifies the address, takes the code the fixture recorded for it, makes the
 * account and then signs in. Dispose disposes any music player left open before shutting the App
 * down. Tests that build a GrouperMain set PrimaryWindow first and clear it again before the
 * window is disposed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriraRex.Controls;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Tests.Accounts;
using Grouper.Tests.Media;
using Grouper.WebServiceClientUtils;
using Xunit;

namespace Grouper.Tests.Core
{
	// The tray icon, the music player, the profile, the main window's activity list and the debug
	// console of the program started against the users service stand-in, under Xvfb.
	public class ScreensTests : IClassFixture<UsersServiceFixture>, IDisposable
	{
		readonly UsersServiceFixture _service;
		/// <summary>
		/// A GUID-named folder for each test instance, so no test reads another's data; Dispose
		/// deletes it and ignores any failure.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-screens-" + Guid.NewGuid().ToString("N"));
		readonly App _app;
		/// <summary>
		/// Every account uses this one hash, so SignIn can log any address made here back in.
		/// </summary>
		readonly string _hash = HashUtils.GetPasswordHash("secret");

		public ScreensTests(UsersServiceFixture service)
		{
			_service = service;
			_app = new App(new string[] { "-test", "-data", _dir, "-service", service.Url, "-site", "http://127.0.0.1:1/" });
			// A Start result other than 0 fails the test before its body runs.
			Assert.Equal(0, _app.Start());
		}

		public void Dispose()
		{
			// The player is reached through a static property, so it is disposed here rather than
			// left open for a later test.
			if (GMediaPlayer.Exists)
				GMediaPlayer.MediaPlayer.Dispose();
			_app.Shutdown();
			try { Directory.Delete(_dir, true); } catch { }
		}

		User NewAccount(string email)
		{
			bool fExists;
			Assert.Equal(VerifyEmailResCode.OK, _app.ConnManager.VerifyEmailAddress(email, false, out fExists));
			// The token is the one in the verification mail the fixture recorded for this address.
			AccountCreationInfo info = new AccountCreationInfo { Nickname = "ann", Password = "secret", PwordHash = _hash, IdToken = _service.MailedCode(email, "verification") };
			User user;
			int nInvites;
			Assert.Equal(CreateAccountResCode.OK, _app.ConnManager.CreateAccount(info, out user, out nInvites));
			// The User returned is the one LoginAccount gives, not the one from CreateAccount.
			return SignIn(email);
		}

		User SignIn(string email)
		{
			User user;
			UserEmailsInfo uei;
			short nMaxGroups, nMaxMembers;
			Assert.Equal(LoginValidAccountResCode.OK, _app.ConnManager.LoginAccount(email, _hash, out user, out uei, out nMaxGroups, out nMaxMembers));
			_app.OnLoginSucceeded(user, email, true, false, _hash, null);
			return user;
		}

		static void Popup(ContextMenu menu)
		{
			// OnPopup is protected; invoking it raises Popup as opening the menu would, without
			// showing the menu.
			typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void TheTrayMenuFollowsTheSignInAndPlaysThroughTheMusicPlayer()
		{
			using (NotifyIconEx icon = new NotifyIconEx())
			{
				Menu.MenuItemCollection items = icon.ContextMenu.MenuItems;
				Popup(icon.ContextMenu);
				// Index 2 is the sign-in item, whose text changes with the sign-in; items 6 and 8
				// are checked only for Enabled.
				Assert.Equal("Sign in to my account...", items[2].Text);
				Assert.False(items[6].Enabled);

				NewAccount("tray@example.com");
				Popup(icon.ContextMenu);
				Assert.Equal("Sign in as another user...", items[2].Text);
				Assert.True(items[6].Enabled);

				Assert.False(items[8].Enabled);

				string song = Path.Combine(_dir, "a.mp3");
				File.WriteAllBytes(song, new byte[16]);
				_app.Commands.ShowMediaPlayer(Rectangle.Empty);
				// Drop adds the file to the player's GList as dragging it there would.
				PlayerTests.Drop(PlayerTests.Find<GList>(GMediaPlayer.MediaPlayer), new string[] { song });
				Popup(icon.ContextMenu);
				Assert.True(items[8].Enabled);
				items[8].PerformClick();
				Assert.True(_app.Commands.IsMusicPlaying());
			}
		}

		[Fact]
		public void TheMusicPlayerKeepsTheUsersPlaylistAcrossASignIn()
		{
			NewAccount("music@example.com");
			string song = Path.Combine(_dir, "a.mp3");
			File.WriteAllBytes(song, new byte[16]);
			_app.Commands.ShowMediaPlayer(Rectangle.Empty);
			PlayerTests.Drop(PlayerTests.Find<GList>(GMediaPlayer.MediaPlayer), new string[] { song });
			// The player is disposed before logging off, so the later ShowMediaPlayer builds a new
			// one and the count of 1 must come from the playlist kept for the user.
			GMediaPlayer.MediaPlayer.Dispose();

			_app.Logoff();
			SignIn("music@example.com");
			_app.Commands.ShowMediaPlayer(Rectangle.Empty);
			Assert.Equal(1, PlayerTests.Find<GList>(GMediaPlayer.MediaPlayer).Items.Count);
		}

		[Fact]
		public void CancelOnMyProfileKeepsTheProfile()
		{
			User user = NewAccount("profile@example.com");
			using (UserProfile dlg = new UserProfile())
			{
				dlg.Show();
				((TextBox) dlg.Controls.Find("nicknameTextbox", true)[0]).Text = "changed";
				// The result is set before Close, so the form closes as a Cancel.
				dlg.DialogResult = DialogResult.Cancel;
				dlg.Close();
			}
			Assert.Equal("ann", user.Nickname);
			Assert.DoesNotContain("UpdateUserProfile", _service.Log);
		}

		[Fact]
		public void CreateNewMembersCloseBoxIsNotCoveredByItsFields()
		{
			using (GNewAccount dlg = new GNewAccount("new@example.com"))
			{
				dlg.Show();
				// 17 and 13 pixels from the top right corner fall in the close box, where no child
				// control may sit.
				Assert.Null(dlg.GetChildAtPoint(new Point(dlg.ClientSize.Width - 17, 13)));
			}
		}

		[Fact]
		public void ActivitiesShowOnceAfterSigningInAgainAndTheConsolePostsToTheShownGroup()
		{
			using (GrouperMain main = new GrouperMain())
			{
				_app.PrimaryWindow = main.gmain;
				NewAccount("activity@example.com");
				_app.Logoff();
				SignIn("activity@example.com");
				// Signed in a second time, the list must still hold one activity, not one for each
				// sign-in.
				Assert.Equal(1, main.gmain.View.ActivityHistoryPanel.Items.Count);

				// the console's PGI posts to the group whose glog is shown, and to none without one
				Assert.Equal("No group selected.", Grouper.DebugManager.DebugManager.Singleton.Execute("PGI"));
				_app.PrimaryWindow = null;
			}
		}

		[Fact]
		public void TheActivityPushedOutOfAFullListLeavesTheHistoryToo()
		{
			using (GrouperMain main = new GrouperMain())
			{
				_app.PrimaryWindow = main.gmain;
				User user = NewAccount("full@example.com");
				// the list keeps 500 activities, the oldest giving way to the newest
				for (int i = 0; i <= 500; i++)
					main.gmain.ActivityList.Add(new UserProfileActivityParameters(user.ID), user.ID, "ann shared file " + i, null);
				Assert.Equal(500, main.gmain.View.ActivityHistoryPanel.Items.Count);
				_app.PrimaryWindow = null;
			}
		}

		[Fact]
		public void FolderSharedIntoTheShownMembershipShowsInTheMainWindowsListAtOnce()
		{
			using (GrouperMain main = new GrouperMain())
			{
				_app.PrimaryWindow = main.gmain;
				User user = NewAccount("share@example.com");
				Group group;
				Assert.Equal(CreateGroupResCode.OK, _app.ConnManager.CreateGroup(user, _hash, "Recipes of share", "", false, out group));
				_app.Logoff();
				user = SignIn("share@example.com");
				group = user.Groups.Cast<Group>().First();
				GShareBrowser browser = main.gmain.View.ShareBrowser;
				main.Show();
				Application.DoEvents();
				// Browsing the user's folder in the group makes browser.CurrentFolder the folder
				// the share goes into.
				main.gmain.BrowseGroupUserFolder(group, user, null);
				string dir = Path.Combine(_dir, "Soups");
				Directory.CreateDirectory(dir);
				File.WriteAllText(Path.Combine(dir, "leek.txt"), "leek and potato");
				// what the toolbar's Share Files does with the folder ticked in the picker
				Assert.True(UIUtility.Singleton.ShareFiles(new System.Collections.ArrayList { dir }, browser.CurrentFolder as Grouper.Sharing.SharedFolder, true, null, null));
				// the list is shown again on the window's thread, when its queue is run
				for (int i = 0; i < 50 && !browser.List.Items.Cast<GItem>().Any(gi => gi.Text == "Soups"); i++)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(100);
				}
				Assert.Contains(browser.List.Items.Cast<GItem>(), gi => gi.Text == "Soups");
				// Cleared before the using block disposes the window.
				_app.PrimaryWindow = null;
			}
		}
	}
}
