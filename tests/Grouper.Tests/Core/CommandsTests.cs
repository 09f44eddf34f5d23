using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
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

		// File > New Account with bob's address, signed in as ann: Yes to signing in to bob's
		// account opens the sign-in screen for bob's address.
		[Fact]
		public void NewAccountWithAnAddressInUseOpensTheSignInForThatAddress()
		{
			SignUp("bob@taken.org");
			SignUp("ann@taken.org");
			Assert.Equal("bob@taken.org", _screens.NewAccountInUse("bob@taken.org"));
		}

		// File > New Account: "Sign in as Existing User" after "Change it here." opens the sign-in.
		[Fact]
		public void NewAccountsSignInAfterChangingTheAddressOpensTheSignIn()
		{
			Assert.Equal("cal@changed.org", _screens.NewAccountChangedToSignIn("cal@changed.org"));
		}

		// File > New Account: an account made through "Change it here." is signed in and nothing more is asked.
		[Fact]
		public void NewAccountMadeAfterChangingTheAddressIsSignedIn()
		{
			Guid idToken = _service.VerificationCode("eve@changed.org");
			Assert.Equal("eve@changed.org ", _screens.NewAccountChangedAndMade("eve@first.org", "eve@changed.org", idToken));
		}

		// Create New Member with the users service out of reach makes no account and ends with Cancel.
		[Fact]
		public void NewAccountEndsWithCancelWhenTheServiceIsOutOfReach()
		{
			Assert.Equal(DialogResult.Cancel, _screens.NewAccountOutOfReach("dee@away.org"));
		}

		// Create New Member with a code mailed for an address that has an account: the service
		// refuses to make it, and Create New Member shows again for another try.
		[Fact]
		public void NewAccountRefusedByTheServiceShowsCreateNewMemberAgain()
		{
			SignUp("gus@taken.org");
			Assert.True(_screens.NewAccountRefusedShowsAgain("gus@new.org", _service.VerificationCode("gus@taken.org")));
		}

		// The program started with a playlist on its command line, signed in by its saved sign-in:
		// the player opens in front of the main window.
		[Fact]
		public void PlaylistOnTheCommandLineOpensThePlayerInFront()
		{
			string strFolder = _dir + "-start";
			string strPlaylist = strFolder + ".gpls";
			File.WriteAllText(strPlaylist, "<playlist></playlist>");
			try
			{
				ProgramStart first = Grouper.Tests.PeerToPeer.Peer.InDomain<ProgramStart>("first start");
				first.SignUpAutomatically(_service.Url, strFolder, "cy@start.example", _service.VerificationCode("cy@start.example"));
				ProgramStart second = Grouper.Tests.PeerToPeer.Peer.InDomain<ProgramStart>("playlist start");
				Assert.Equal("player in front", second.RunWithPlaylist(_service.Url, strFolder, strPlaylist));
			}
			finally
			{
				try { Directory.Delete(strFolder, true); File.Delete(strPlaylist); } catch { }
			}
		}

		/// <summary>
		/// The program in an application domain of its own, from Main's App.Run, as Screens starts it.
		/// </summary>
		public sealed class ProgramStart : MarshalByRefObject
		{
			App _app;

			public override object InitializeLifetimeService()
			{
				return null;
			}

			/// <summary>
			/// Makes the account and signs it in with "Automatically sign me into Grouper".
			/// </summary>
			public void SignUpAutomatically(string strServiceUrl, string strFolder, string strEmail, Guid idToken)
			{
				AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScreensHost.exe"));
				App app = new App(new string[] { "-test", "-data", strFolder, "-service", strServiceUrl, "-site", "http://127.0.0.1:1/" });
				if (app.Start() != 0)
					throw new InvalidOperationException("App.Start");
				AccountCreationInfo info = new AccountCreationInfo();
				info.Nickname = strEmail.Substring(0, strEmail.IndexOf('@'));
				info.PwordHash = "H" + strEmail;
				info.IdToken = idToken;
				User user;
				int nInvites;
				if (app.ConnManager.CreateAccount(info, out user, out nInvites) != CreateAccountResCode.OK)
					throw new InvalidOperationException("account not made");
				app.OnLoginSucceeded(user, strEmail, true, true, "H" + strEmail, null);
				app.Shutdown();
			}

			/// <summary>
			/// Runs the program with the playlist on its command line until the player and the
			/// main window show; tells which of them the X server stacks in front.
			/// </summary>
			public string RunWithPlaylist(string strServiceUrl, string strFolder, string strPlaylist)
			{
				AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScreensHost.exe"));
				System.Threading.Thread thread = new System.Threading.Thread(delegate()
				{
					_app = new App(new string[] { "-test", "-data", strFolder, "-service", strServiceUrl, "-site", "http://127.0.0.1:1/", strPlaylist });
					_app.Run();
				});
				thread.SetApartmentState(System.Threading.ApartmentState.STA);
				thread.IsBackground = true;
				thread.Start();
				string strResult = "not shown";
				IntPtr[] rgHandles = null;
				for (DateTime end = DateTime.Now.AddSeconds(120); DateTime.Now < end && rgHandles == null; Thread.Sleep(200))
				{
					if (_app == null || _app.InvokeForm == null || !_app.InvokeForm.IsHandleCreated)
						continue;
					rgHandles = (IntPtr[]) _app.InvokeForm.Invoke(new Func<IntPtr[]>(delegate()
					{
						if (!GMediaPlayer.Exists || !GMediaPlayer.MediaPlayer.Visible || _app.PrimaryWindow == null || !_app.PrimaryWindow.Form.Visible)
							return null;
						return new IntPtr[] { GMediaPlayer.MediaPlayer.Handle, _app.PrimaryWindow.Form.Handle };
					}));
				}
				// the X server may take a moment to map both
				for (DateTime end = DateTime.Now.AddSeconds(10); rgHandles != null && DateTime.Now < end; Thread.Sleep(200))
				{
					int nPlayer = StackIndex(rgHandles[0]), nMain = StackIndex(rgHandles[1]);
					strResult = nPlayer > nMain && nMain >= 0 ? "player in front" : "main window in front";
					if (nPlayer > nMain && nMain >= 0)
						break;
				}
				if (_app != null && _app.InvokeForm != null)
					_app.InvokeForm.BeginInvoke(new MethodInvoker(delegate() { _app.Commands.ShutDownCommand(false); }));
				thread.Join(30000);
				return strResult;
			}

			[DllImport("libX11")]
			static extern IntPtr XOpenDisplay(IntPtr name);
			[DllImport("libX11")]
			static extern int XCloseDisplay(IntPtr display);
			[DllImport("libX11")]
			static extern IntPtr XDefaultRootWindow(IntPtr display);
			[DllImport("libX11")]
			static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int nChildren);
			[DllImport("libX11")]
			static extern int XFree(IntPtr data);

			static IntPtr[] Children(IntPtr display, IntPtr w, out IntPtr parent)
			{
				IntPtr root, children;
				int n;
				XQueryTree(display, w, out root, out parent, out children, out n);
				IntPtr[] rg = new IntPtr[n];
				if (n > 0)
				{
					Marshal.Copy(children, rg, 0, n);
					XFree(children);
				}
				return rg;
			}

			/// <summary>
			/// Where the top-level window that holds w stands among the screen's windows,
			/// bottom first (XQueryTree's order).
			/// </summary>
			static int StackIndex(IntPtr w)
			{
				IntPtr display = XOpenDisplay(IntPtr.Zero);
				try
				{
					IntPtr root = XDefaultRootWindow(display), parent;
					Children(display, w, out parent);
					while (parent != root && parent != IntPtr.Zero)
					{
						w = parent;
						Children(display, w, out parent);
					}
					return Array.IndexOf(Children(display, root, out parent), w);
				}
				finally
				{
					XCloseDisplay(display);
				}
			}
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

		// A request whose sentence wraps: Invite Request Details shows "Click Invite to approve this
		// request." on a row of its own under the sentence's two.
		[Fact]
		public void InviteRequestDetailsShowsTheLineAfterAWrappedSentenceUnderIt()
		{
			int idGroup = LeaderAndInvited("wrapped-sentence");
			Assert.Equal(CreateMembershipResCode.OK, _screens.Join(_service.MailedCode("bob@wrapped-sentence.example", "Invitation")));
			Assert.Equal(GroupOpResCode.OK, _screens.Invite(idGroup, "cy@wrapped-sentence.example"));
			_screens.SignIn("ann@wrapped-sentence.example");
			Assert.Equal(3, _screens.InvitationRequestTextRows());
		}

		// An invitation's Invite Details (the invited member) and a request's Invite Request Details
		// (the leader) are open when the five-minute check comes: the check leaves them alone while a
		// screen is up, so each shows once.
		[Fact]
		public void AnInvitationOrRequestOpenWhenTheFiveMinuteCheckRunsShowsOnce()
		{
			int idGroup = LeaderAndInvited("check");
			Assert.Equal(1, _screens.ScreensWhileTheCheckRuns<InviteDetailsDialog>());
			Assert.Equal(CreateMembershipResCode.OK, _screens.Join(_service.MailedCode("bob@check.example", "Invitation")));
			Assert.Equal(GroupOpResCode.OK, _screens.Invite(idGroup, "cy@check.example"));
			_screens.SignIn("ann@check.example");
			Assert.Equal(1, _screens.ScreensWhileTheCheckRuns<InviteRequestDetailsForm>());
		}

		// View > Incoming Invitations at the moment the five-minute check has found the invitation
		// (its news still on the way to the screens): the program goes on and the invitation shows once.
		[Fact]
		public void IncomingInvitationsAsTheFiveMinuteCheckFindsTheInvitationShowsItOnce()
		{
			LeaderAndInvited("moment");
			Assert.Equal(1, _screens.InvitationScreensWhenTheCheckFindsIt());
		}

		// An invitation taken out of the list on another thread: the screens' thread gets the list
		// at once, while the news of its removal waits for that thread.
		[Fact]
		public void InvitationRemovedOnAnotherThreadLetsTheScreensHaveTheList()
		{
			LeaderAndInvited("removed");
			Assert.False(_screens.InvitationRemovedOnAnotherThreadHoldsTheList());
		}

		// Signing in to an account last used on another computer: Transfer Account's "Create a
		// New Account" link opens Create New Member.
		[Fact]
		public void TransferAccountsNewAccountLinkOpensCreateNewMember()
		{
			using (Grouper.Network.UsersService.UsersService us = new Grouper.Network.UsersService.UsersService())
			{
				us.Url = _service.Url;
				HostID host;
				string strKey;
				us.CreateHost2(new HostCreationInfo(), out host, out strKey);
				UserInfo user;
				int nInvites;
				Assert.Equal(CreateAccountResCode.OK, us.CreateAccount2(new AccountCreationInfo { IdHost = host, Key = strKey, Nickname = "al", PwordHash = HashUtils.GetPasswordHash("secret1"), IdToken = _service.VerificationCode("al@away.example") }, out user, out nInvites));
			}
			Assert.Equal("Create New Member", _screens.TransferAccountsNewAccountLink("al@away.example", "secret1"));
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
