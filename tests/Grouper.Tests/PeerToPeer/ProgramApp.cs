using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;

namespace Grouper.Tests.PeerToPeer
{
	/// <summary>
	/// The program itself (App, as Main starts it) in an application domain of its own, its
	/// screens' thread running a message loop; the test reaches it by ids and strings, and every
	/// call runs on that thread, as the screens' own calls do.
	/// </summary>
	public abstract class ProgramApp : MarshalByRefObject
	{
		protected App _app;
		protected Thread _thread;
		protected User _user;
		protected string _strHash;
		private int _nPort;

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Starts the program with its main window against the service and site given, over strFolder.
		/// </summary>
		public void Start(string strServiceUrl, string strSiteUrl, string strFolder, int nPort)
		{
			_nPort = nPort;
			Start(new string[] { "-test", "-data", strFolder, "-service", strServiceUrl, "-site", strSiteUrl }, nPort, true);
		}

		/// <summary>
		/// The ServerPort the program was started with.
		/// </summary>
		public int Port
		{
			get { return _nPort; }
		}

		/// <summary>
		/// ann's and bob's programs, each in a domain of its own, signed up on the stand-in; ann makes
		/// the group strGroup and invites bob, who joins. Each is set as soon as it runs, so that the
		/// caller stops what was started.
		/// </summary>
		public static void StartInOneGroup<T>(UsersServiceFixture service, string strFolder, string strGroup, ref T ann, ref T bob) where T : ProgramApp
		{
			string strSite = service.Url.Substring(0, service.Url.IndexOf("/PriterenWebService/") + 1);
			ann = Peer.InDomain<T>("ann");
			ann.Start(service.Url, strSite, Path.Combine(strFolder, "ann"), SoapListener.FreePort());
			ann.CreateAccount("ann@example.org", "HA", service.VerificationCode("ann@example.org"));
			bob = Peer.InDomain<T>("bob");
			bob.Start(service.Url, strSite, Path.Combine(strFolder, "bob"), SoapListener.FreePort());
			bob.CreateAccount("bob@example.org", "HB", service.VerificationCode("bob@example.org"));
			ann.CreateGroup(strGroup, "bob@example.org");
			for (int t = 0; t < 10000 && !service.Log.Contains("Invitation code"); t += 100)
				Thread.Sleep(100);
			bob.AcceptInvitation(service.MailedCode("bob@example.org", "Invitation"));
		}

		/// <summary>
		/// Starts the program with its command line; nPort (0: the default) is its ServerPort setting,
		/// set for the start only (the programs read the one registry of this process's user);
		/// fMainWindow makes the main window, hidden before the sign-in as App.RunWindows makes it.
		/// </summary>
		protected void Start(string[] args, int nPort, bool fMainWindow)
		{
			ManualResetEvent started = new ManualResetEvent(false);
			Exception error = null;
			_thread = new Thread(delegate()
			{
				try
				{
					_app = new App(args);
					if (nPort != 0)
						_app.SetSetting("ServerPort", nPort.ToString());
					int nExit = _app.Start();
					if (nPort != 0)
						_app.SetSetting("ServerPort", null);
					if (nExit != 0)
						throw new InvalidOperationException("App.Start: " + nExit);
					if (fMainWindow)
					{
						PopupFormManager.Singleton.Initialize();
						_app.PrimaryWindow = new GrouperMain().gmain;
					}
				}
				catch (Exception e)
				{
					error = e;
				}
				started.Set();
				if (error == null)
					Application.Run();
			});
			_thread.SetApartmentState(ApartmentState.STA);
			_thread.IsBackground = true;
			_thread.Start();
			started.WaitOne(60000);
			if (error != null)
				throw new InvalidOperationException(error.ToString());
		}

		protected object Run(Func<object> f)
		{
			return _app.InvokeForm.Invoke(f);
		}

		/// <summary>
		/// Makes the account on this program's host and signs it in, as the new account dialog
		/// does (ConnectionManagerProxy.CreateAccount, App.OnLoginSucceeded); returns its id.
		/// </summary>
		public int CreateAccount(string strEmail, string strHash, Guid idToken)
		{
			return (int)Run(delegate()
			{
				AccountCreationInfo info = new AccountCreationInfo();
				info.Nickname = strEmail.Substring(0, strEmail.IndexOf('@'));
				info.PwordHash = strHash;
				info.IdToken = idToken;
				int nInvites;
				if (_app.ConnManager.CreateAccount(info, out _user, out nInvites) != CreateAccountResCode.OK)
					throw new InvalidOperationException("account not made");
				_strHash = strHash;
				_app.OnLoginSucceeded(_user, strEmail, true, false, strHash, null);
				return _user.ID.Value;
			});
		}

		/// <summary>
		/// Signs in an account made before, as the sign-in screen does (LoginAccount, App.OnLoginSucceeded).
		/// </summary>
		public void SignIn(string strEmail, string strHash)
		{
			Run(delegate()
			{
				UserEmailsInfo uei;
				short nMaxGroups, nMaxMembers;
				if (_app.ConnManager.LoginAccount(strEmail, strHash, out _user, out uei, out nMaxGroups, out nMaxMembers) != LoginValidAccountResCode.OK)
					throw new InvalidOperationException("not signed in");
				_strHash = strHash;
				_app.OnLoginSucceeded(_user, strEmail, false, false, strHash, null);
				return null;
			});
		}

		/// <summary>
		/// The signed-in user's group of that name; null without one.
		/// </summary>
		protected Group Group(string strName)
		{
			foreach (Group group in _user.Groups)
				if (group.Name == strName)
					return group;
			return null;
		}

		/// <summary>
		/// Makes a group, as the new group wizard does, and invites strEmail to it.
		/// </summary>
		public void CreateGroup(string strName, string strEmail)
		{
			Run(delegate()
			{
				Group group;
				if (_app.ConnManager.CreateGroup(_user, _strHash, strName, "a club", true, out group) != CreateGroupResCode.OK)
					throw new InvalidOperationException("group not made");
				_app.FireGroupCreatedEvent(group);
				return _app.ConnManager.Invite(_user, _strHash, group.ID, new string[] { strEmail }, "", "join us");
			});
		}

		public void AcceptInvitation(Guid idInvite)
		{
			Run(delegate()
			{
				Group group;
				if (_app.ConnManager.InvitationResponse(idInvite, _user, _strHash, true, out group) != CreateMembershipResCode.OK)
					throw new InvalidOperationException("invitation not accepted");
				return null;
			});
		}

		public void Stop()
		{
			if (_app == null)
				return;
			_app.InvokeForm.BeginInvoke(new MethodInvoker(delegate()
			{
				_app.Shutdown();
				Application.ExitThread();
			}));
			_thread.Join(30000);
		}
	}
}
