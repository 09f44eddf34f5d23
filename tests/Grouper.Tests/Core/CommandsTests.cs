using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Grouper.Network.UsersService;
using Grouper.Tests.Accounts;
using Grouper.WebServiceClientUtils;
using Xunit;

namespace Grouper.Tests.Core
{
	// The main window's commands, each from the program's start, against the stand-in.
	public class CommandsTests : IClassFixture<UsersServiceFixture>, IDisposable
	{
		readonly UsersServiceFixture _service;
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-commands-" + Guid.NewGuid().ToString("N"));
		readonly Screens _screens;

		public CommandsTests(UsersServiceFixture service)
		{
			_service = service;
			_screens = Screens.Create(service.Url, _dir);
		}

		public void Dispose()
		{
			_screens.Stop();
			try { Directory.Delete(_dir, true); } catch { }
		}

		void SignUp(string strEmail)
		{
			_screens.SignUp(strEmail, _service.VerificationCode(strEmail));
		}

		// The stand-in's output is read as it comes: a mail may land just after the call returns.
		void AssertLogged(string strLine)
		{
			for (int i = 0; i < 50 && !_service.Log.Contains(strLine); i++)
				Thread.Sleep(100);
			Assert.Contains(strLine, _service.Log);
		}

		// ann leads a group and has invited bob, who is signed in.
		int LeaderAndInvited(string strTag)
		{
			SignUp("ann@" + strTag + ".example");
			int idGroup = _screens.NewGroup("Walks " + strTag);
			Assert.Equal(GroupOpResCode.OK, _screens.Invite(idGroup, "bob@" + strTag + ".example"));
			SignUp("bob@" + strTag + ".example");
			return idGroup;
		}

		[Fact]
		public void OptionsOkKeepsEachPageAndTheEmailSettingsReachTheService()
		{
			SignUp("ann@options.example");
			string[] rg = _screens.Options().Split(' ');
			Assert.Equal("False", rg[0]);
			Assert.Equal("True", rg[1]);
			Assert.NotEqual(0, int.Parse(rg[2]) & (int)Grouper.Sharing.PopupFlags.PFContactStatusChange);
			// the page's e-mail flags change; the address's Valid flag, which the page does not show, stays
			int nExpected = (int)(EmailFlags.Default & ~EmailFlags.GroupText);
			Assert.Equal(nExpected, int.Parse(rg[3]));
			UserInfoNew info;
			UserEmailsInfo emails;
			short nMaxGroups, nMaxMembers;
			using (Grouper.Network.UsersService.UsersService us = new Grouper.Network.UsersService.UsersService())
			{
				us.Url = _service.Url;
				us.LoginValidAccount("ann@options.example", "Hann@options.example", out info, out emails, out nMaxGroups, out nMaxMembers);
			}
			Assert.Equal(nExpected, info.EmailSettings);
		}

		[Fact]
		public void SignInAsAnotherUserSignsOffAndShowsTheSignInScreen()
		{
			SignUp("bo@switch.example");
			Assert.True(_screens.SignInAsAnotherUser());
		}

		[Fact]
		public void IncomingInvitationsShowsTheInvitationFound()
		{
			LeaderAndInvited("incoming");
			Assert.Equal("Walks incoming 0", _screens.IncomingInvitations());
		}

		[Fact]
		public void LeaderAcceptsAFetchedInvitationRequestAndTheServiceMailsTheInvitation()
		{
			int idGroup = LeaderAndInvited("request");
			Assert.Equal(CreateMembershipResCode.OK, _screens.Join(_service.MailedCode("bob@request.example", "Invitation")));
			Assert.Equal(GroupOpResCode.OK, _screens.Invite(idGroup, "cy@request.example"));
			Assert.DoesNotContain("MAIL to <cy@request.example>", _service.Log);

			_screens.SignIn("ann@request.example");
			Assert.Equal(0, _screens.AcceptInvitationRequests());
			AssertLogged("MAIL to <cy@request.example>");
		}

		[Fact]
		public void FeedbackIsSentToTheClientFeedbackBin()
		{
			SignUp("di@feedback.example");
			_screens.Feedback("Menus", "The options now stay.");
			AssertLogged("feedback (ClientFeedback) from  <di@feedback.example>: Menus");
		}

		[Fact]
		public void TellYourFriendsSendsThroughTheService()
		{
			SignUp("ed@tell.example");
			Assert.Equal(DialogResult.OK, _screens.TellFriends("fay@tell.example, gus@tell.example"));
			AssertLogged("MAIL to <gus@tell.example> subject \"Have a look at what I share on Grouper\"");
		}
	}
}
