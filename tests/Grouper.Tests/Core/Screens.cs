using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.Tests.Core
{
	/// <summary>
	/// The program (App, as Main starts it) in an application domain of its own, run by the
	/// main window's commands on the caller's thread; each screen a command opens is answered
	/// when it shows, as a user would. The domain is given an entry assembly (a program that
	/// does nothing) because the screens build their pages only outside a designer, which they
	/// tell by it (GForm.DesignMode).
	/// </summary>
	public sealed class Screens : MarshalByRefObject
	{
		private App _app;
		private Hashtable _users = new Hashtable();

		public static Screens Create(string strServiceUrl, string strFolder)
		{
			Screens screens = Grouper.Tests.PeerToPeer.Peer.InDomain<Screens>("screens");
			screens.Start(strServiceUrl, strFolder);
			return screens;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		private void Start(string strServiceUrl, string strFolder)
		{
			string strHost = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScreensHost.exe");
			if (!File.Exists(strHost))
			{
				AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ScreensHost"), AssemblyBuilderAccess.Save, AppDomain.CurrentDomain.BaseDirectory);
				TypeBuilder tb = ab.DefineDynamicModule("ScreensHost", "ScreensHost.exe").DefineType("Host");
				MethodBuilder main = tb.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
				main.GetILGenerator().Emit(OpCodes.Ret);
				tb.CreateType();
				ab.SetEntryPoint(main);
				ab.Save("ScreensHost.exe");
			}
			AppDomain.CurrentDomain.ExecuteAssembly(strHost);
			_app = new App(new string[] { "-test", "-data", strFolder, "-service", strServiceUrl, "-site", "http://127.0.0.1:1/" });
			if (_app.Start() != 0)
				throw new InvalidOperationException("App.Start");
		}

		public void Stop()
		{
			_app.Shutdown();
		}

		/// <summary>
		/// Makes the account with the mailed code and signs it in, as the new account screen does.
		/// </summary>
		public void SignUp(string strEmail, Guid idToken)
		{
			AccountCreationInfo info = new AccountCreationInfo();
			info.Nickname = strEmail.Substring(0, strEmail.IndexOf('@'));
			info.PwordHash = "H" + strEmail;
			info.IdToken = idToken;
			User user;
			int nInvites;
			if (_app.ConnManager.CreateAccount(info, out user, out nInvites) != CreateAccountResCode.OK)
				throw new InvalidOperationException("account not made");
			_users[strEmail] = user;
			SignIn(strEmail);
		}

		public void SignIn(string strEmail)
		{
			_app.Logoff();
			_app.OnLoginSucceeded((User)_users[strEmail], strEmail, false, false, "H" + strEmail, null);
		}

		public int NewGroup(string strName)
		{
			Group group;
			_app.ConnManager.CreateGroup(_app.CurrentUser, _app.CurrUserPwordHash, strName, "", false, out group);
			return group.ID.Value;
		}

		public GroupOpResCode Invite(int idGroup, string strEmail)
		{
			return _app.ConnManager.Invite(_app.CurrentUser, _app.CurrUserPwordHash, new GroupID(idGroup), new string[] { strEmail }, "Come along", "Walks");
		}

		public CreateMembershipResCode Join(Guid idInvite)
		{
			Group group;
			return _app.ConnManager.InvitationResponse(idInvite, _app.CurrentUser, _app.CurrUserPwordHash, true, out group);
		}

		// Answers the first screen of type T that shows.
		internal static void Answer<T>(Action<T> answer) where T : Form
		{
			EventHandler idle = null;
			idle = delegate
			{
				T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (dlg == null)
					return;
				Application.Idle -= idle;
				answer(dlg);
			};
			Application.Idle += idle;
		}

		private static void Check(Control dlg, string strName, bool fChecked)
		{
			((CheckBox)dlg.Controls.Find(strName, true)[0]).Checked = fChecked;
		}

		/// <summary>
		/// Tools > Options: time stamps off (Advanced), contacts' status alerts on (Alerts), group
		/// mini-mails off (Email), then OK. Gives the user's settings as the program then holds
		/// them: the time stamp setting, the saved user.xml, the alert flags, the e-mail flags.
		/// </summary>
		public string Options()
		{
			Answer<OptionsDialog>(dlg =>
			{
				Check(dlg, "timestampCheckbox", false);
				Check(dlg, "contactsStatusCheckbox", true);
				Check(dlg, "groupTextCheckbox", false);
				dlg.DialogResult = DialogResult.OK;
			});
			_app.Commands.ShowOptionsCommand();
			return _app.CurrentUserSetting.TimeStampChat + " " + File.ReadAllText(_app.CurrentUserSetting.SettingsFileName).Contains("TimeStampChat=\"False\"")
				+ " " + (int)_app.CurrentUserSetting.PopupSettings + " " + (int)_app.CurrentUser.EmailSettings;
		}

		/// <summary>
		/// File > Sign in as Another User, cancelled: whether the sign-in screen showed with the
		/// user signed off.
		/// </summary>
		public bool SignInAsAnotherUser()
		{
			bool fSignedOff = false;
			Answer<GLoginDialog>(dlg =>
			{
				fSignedOff = _app.CurrentUser == null;
				dlg.DialogResult = DialogResult.Cancel;
			});
			_app.Commands.LoginCommand(LoginType.AttemptManualLogin);
			return fSignedOff && _app.CurrentUser == null;
		}

		/// <summary>
		/// Create New Member's address and both password boxes.
		/// </summary>
		static void Fill(GNewAccount dlg, string strEmail, string strPassword)
		{
			dlg.Email = strEmail;
			dlg.Controls.Find("_tboxPassword", true)[0].Text = strPassword;
			dlg.Controls.Find("_tboxRepassword", true)[0].Text = strPassword;
		}

		/// <summary>
		/// Email Verification's "Change it here." link, clicked.
		/// </summary>
		static void ChangeItHere(GNewAccountEmailVerification verify)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(verify.Controls.Find("correctLink", true)[0], new object[] { EventArgs.Empty });
		}

		/// <summary>
		/// Email Verification's code box filled with the token mailed, then OK.
		/// </summary>
		static void EnterCode(GNewAccountEmailVerification code, Guid idToken)
		{
			code.Controls.Find("_validationCode", true)[0].Text = idToken.ToString("N");
			code.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The sign-in screen, when it shows: its address handed on, then cancelled there.
		/// </summary>
		static void CancelSignIn(Action<string> shown)
		{
			Answer<GLoginDialog>(login =>
			{
				shown(login.Email);
				login.DialogResult = DialogResult.Cancel;
			});
		}

		/// <summary>
		/// File > New Account with an address in use, Yes to signing in to it: the address the
		/// sign-in screen then shows (cancelled there), or null when none shows.
		/// </summary>
		public string NewAccountInUse(string strEmail)
		{
			string strShown = null;
			Answer<GNewAccount>(dlg =>
			{
				Fill(dlg, strEmail, "secret1");
				Answer<Form>(box => box.DialogResult = DialogResult.Yes, "Email Address In Use");
				CancelSignIn(strEmailShown => strShown = strEmailShown);
				dlg.DialogResult = DialogResult.OK;
			});
			_app.Commands.NewAccountCommand();
			return strShown;
		}

		/// <summary>
		/// File > New Account, Create, then "Change it here." on Email Verification and "Sign in
		/// as Existing User" there: the address the sign-in screen then shows (cancelled there), or
		/// null when none shows.
		/// </summary>
		public string NewAccountChangedToSignIn(string strEmail)
		{
			string strShown = null;
			Answer<GNewAccount>(dlg =>
			{
				Fill(dlg, strEmail, "secret1");
				Answer<GNewAccountEmailVerification>(verify =>
				{
					Answer<GNewAccount>(again => again.DialogResult = GNewAccount.ResultLogin);
					ChangeItHere(verify);
				});
				CancelSignIn(strEmailShown => strShown = strEmailShown);
				dlg.DialogResult = DialogResult.OK;
			});
			_app.Commands.NewAccountCommand();
			return strShown;
		}

		/// <summary>
		/// File > New Account, Create, then "Change it here." on Email Verification, another
		/// address there, Create and its code, OK: the address then signed in, and the address of
		/// an Email Verification shown again afterwards (cancelled there), if any.
		/// </summary>
		public string NewAccountChangedAndMade(string strEmail, string strChanged, Guid idToken)
		{
			string strAgain = null;
			Answer<GNewAccount>(dlg =>
			{
				Fill(dlg, strEmail, "secret1");
				Answer<GNewAccountEmailVerification>(verify =>
				{
					Answer<GNewAccount>(again =>
					{
						Fill(again, strChanged, "secret2");
						Answer<GNewAccountEmailVerification>(code =>
						{
							Answer<GNewAccountEmailVerification>(shown =>
							{
								strAgain = shown.Email;
								shown.DialogResult = DialogResult.Cancel;
							});
							EnterCode(code, idToken);
						});
						again.DialogResult = DialogResult.OK;
					});
					ChangeItHere(verify);
				});
				dlg.DialogResult = DialogResult.OK;
			});
			_app.Commands.NewAccountCommand();
			return _app.CurrentEmail + " " + strAgain;
		}

		/// <summary>
		/// Create New Member's Create with the users service out of reach: the result it ends with.
		/// </summary>
		public DialogResult NewAccountOutOfReach(string strEmail)
		{
			ConnectionManager.Settings settings = (ConnectionManager.Settings)typeof(ConnectionManager).GetField("_settings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_app.ConnManager.ConnectionManager);
			settings.UsersServiceURL = "http://127.0.0.1:1/PriterenWebService/UsersService.asmx";
			Answer<GNewAccount>(dlg =>
			{
				Fill(dlg, strEmail, "secret1");
				dlg.DialogResult = DialogResult.OK;
			});
			using (GNewAccount dlg = new GNewAccount(strEmail))
				return dlg.ShowDialog();
		}

		/// <summary>
		/// Create New Member's Create with a code mailed for another address, taken on Email
		/// Verification (Yes), which the service refuses to make the account with (its message
		/// answered): whether Create New Member then shows again (cancelled there).
		/// </summary>
		public bool NewAccountRefusedShowsAgain(string strEmail, Guid idToken)
		{
			bool fShown = false;
			Answer<GNewAccount>(dlg =>
			{
				Fill(dlg, strEmail, "secret1");
				Answer<GNewAccountEmailVerification>(code =>
				{
					Answer<Form>(box => box.DialogResult = DialogResult.Yes, "Another Email Verified");
					EnterCode(code, idToken);
				});
				Answer<Form>(box =>
				{
					Answer<GNewAccount>(again =>
					{
						fShown = true;
						again.DialogResult = DialogResult.Cancel;
					});
					box.DialogResult = DialogResult.OK;
				}, "Email Address In Use");
				dlg.DialogResult = DialogResult.OK;
			});
			_app.Commands.NewAccountCommand();
			return fShown;
		}

		// Answers the first screen of type T with the caption given that shows.
		private static void Answer<T>(Action<T> answer, string strCaption) where T : Form
		{
			EventHandler idle = null;
			idle = delegate
			{
				T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Text == strCaption);
				if (dlg == null)
					return;
				Application.Idle -= idle;
				answer(dlg);
			};
			Application.Idle += idle;
		}

		/// <summary>
		/// View > Incoming Invitations: the group of the invitation shown (declined there), and
		/// how many are left.
		/// </summary>
		public string IncomingInvitations()
		{
			string strShown = null;
			Answer<InviteDetailsDialog>(dlg =>
			{
				strShown = dlg.Controls.Find("groupName", true)[0].Text;
				dlg.DialogResult = DialogResult.No;
			});
			_app.Commands.CheckForInvitesCommand();
			return strShown + " " + _app.InviteManager.Invites.Count;
		}

		/// <summary>
		/// View > Incoming Invitations as a leader: the request shown is accepted; gives how many
		/// requests are left.
		/// </summary>
		public int AcceptInvitationRequests()
		{
			Answer<InviteRequestDetailsForm>(dlg => dlg.DialogResult = DialogResult.Yes);
			_app.Commands.CheckForInvitesCommand();
			return _app.InviteManager.InviteRequests.Count;
		}

		/// <summary>
		/// View > Incoming Invitations as a leader: the request's sentence (senderInfo) in Invite
		/// Request Details, drawn as the screen draws it; gives how many rows of text it shows,
		/// each row's ink apart from the next (the screen is cancelled).
		/// </summary>
		public int InvitationRequestTextRows()
		{
			int nRows = 0;
			Answer<InviteRequestDetailsForm>(dlg =>
			{
				TextRegion info = (TextRegion)dlg.Controls.Find("senderInfo", true)[0];
				using (Bitmap bitmap = new Bitmap(info.Width, info.Height))
				{
					using (Graphics g = Graphics.FromImage(bitmap))
						info.Draw(new PaintEventArgs(g, info.ClientRectangle));
					bool fInk = false;
					for (int y = 0; y < bitmap.Height; y++)
					{
						bool fRow = Enumerable.Range(0, bitmap.Width).Any(x => bitmap.GetPixel(x, y).A > 128);
						if (fRow && !fInk)
							nRows++;
						fInk = fRow;
					}
				}
				dlg.DialogResult = DialogResult.Cancel;
			});
			_app.Commands.CheckForInvitesCommand();
			return nRows;
		}

		/// <summary>
		/// The five-minute check's lap (WhatsNewController), on a thread of its own, without its wait.
		/// </summary>
		System.Threading.Thread StartLap()
		{
			System.Threading.Thread check = new System.Threading.Thread(delegate()
			{
				if (!UIUtility.Singleton.IsModal())
				{
					_app.InviteManager.CheckServerInvites(true);
					_app.Commands.RunInvitesDialog();
				}
			});
			check.Start();
			return check;
		}

		/// <summary>
		/// View > Incoming Invitations; while its screen of type T (an invitation's or a request's)
		/// shows, the five-minute check (WhatsNewController's lap) runs on a thread of its own,
		/// without its wait. Gives how many such screens showed at once (each is cancelled).
		/// </summary>
		public int ScreensWhileTheCheckRuns<T>() where T : Form
		{
			int nShown = 0;
			System.Threading.Thread check = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					Form[] rg = Application.OpenForms.OfType<T>().Where(f => f.Visible).ToArray();
					if (check == null && rg.Length == 1)
					{
						check = StartLap();
					}
					else if (check != null && (rg.Length > 1 || (rg.Length == 1 && !check.IsAlive)))
					{
						nShown = Math.Max(nShown, rg.Length);
						rg[rg.Length - 1].DialogResult = DialogResult.Cancel;
					}
				};
				timer.Start();
				_app.Commands.CheckForInvitesCommand();
			}
			check.Join();
			return nShown;
		}

		/// <summary>
		/// View > Incoming Invitations at the moment the five-minute check (WhatsNewController's lap,
		/// on a thread of its own, without its wait) has found the invitation: the command starts
		/// once the lap has put it in the list. Gives how many Invite Details showed at once (each is
		/// cancelled), or -1 when the command had not come back after 20 seconds (it is then woken).
		/// </summary>
		public int InvitationScreensWhenTheCheckFindsIt()
		{
			int nShown = 0;
			System.Threading.Thread check = StartLap();
			while (_app.InviteManager.Invites.Count == 0)
				System.Threading.Thread.Sleep(10);
			bool fFroze = false;
			System.Threading.Thread ui = System.Threading.Thread.CurrentThread;
			System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);
			new System.Threading.Thread(delegate()
			{
				if (!done.WaitOne(20000))
				{
					fFroze = true;
					ui.Interrupt();
				}
			}).Start();
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					Form[] rg = Application.OpenForms.OfType<InviteDetailsDialog>().Where(f => f.Visible).ToArray();
					if (rg.Length > 1 || (rg.Length == 1 && !check.IsAlive))
					{
						nShown = Math.Max(nShown, rg.Length);
						rg[rg.Length - 1].DialogResult = DialogResult.Cancel;
					}
				};
				timer.Start();
				_app.Commands.CheckForInvitesCommand();
			}
			done.Set();
			check.Join();
			return fFroze ? -1 : nShown;
		}

		/// <summary>
		/// The invitation found by a check, then taken out of the list on a thread of its own while
		/// the screens' thread looks an invitation up. True when that look-up waited 10 seconds for
		/// the list (it is then woken).
		/// </summary>
		public bool InvitationRemovedOnAnotherThreadHoldsTheList()
		{
			_app.InviteManager.CheckServerInvites(true);
			InviteInfo info = new ArrayList(_app.InviteManager.Invites).Cast<InviteInfo>().Single();
			System.Threading.Thread remove = new System.Threading.Thread(delegate() { _app.InviteManager.RemoveInvitation(info); });
			remove.Start();
			while (_app.InviteManager.Invites.Count != 0)
				System.Threading.Thread.Sleep(10);
			bool fFroze = false;
			System.Threading.Thread ui = System.Threading.Thread.CurrentThread;
			System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);
			new System.Threading.Thread(delegate()
			{
				if (!done.WaitOne(10000))
					ui.Interrupt();
			}).Start();
			try { _app.InviteManager.GetInvite(info.Id); }
			catch (System.Threading.ThreadInterruptedException) { fFroze = true; }
			done.Set();
			while (remove.IsAlive)
				Application.DoEvents();
			return fFroze;
		}

		/// <summary>
		/// The sign-in screen with an account hosted on another computer: "Create a New Account"
		/// on Transfer Account. Gives the screen that then shows (cancelled, as is the sign-in
		/// screen after it), or null when none shows.
		/// </summary>
		public string TransferAccountsNewAccountLink(string strEmail, string strPassword)
		{
			string strShown = null;
			Answer<GLoginDialog>(dlg =>
			{
				dlg.Email = strEmail;
				dlg.Controls.Find("_passwordText", true)[0].Text = strPassword;
				Answer<GTransferDialog>(transfer =>
				{
					Answer<GNewAccount>(account =>
					{
						strShown = account.Text;
						Answer<GLoginDialog>(login => login.DialogResult = DialogResult.Cancel);
						account.DialogResult = DialogResult.Cancel;
					});
					LinkLabel link = (LinkLabel)transfer.Controls.Find("_newAccountLabel", true)[0];
					typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
				});
				dlg.DialogResult = DialogResult.OK;
			});
			_app.Commands.LoginCommand(LoginType.AttemptManualLogin);
			return strShown;
		}

		/// <summary>
		/// Help > Feedback with the subject and text given, Send.
		/// </summary>
		public void Feedback(string strSubject, string strText)
		{
			Answer<GFeedbackDialog>(dlg =>
			{
				dlg.Controls.OfType<TextBox>().First().Text = strSubject;
				dlg.Controls.OfType<TextBox>().Last().Text = strText;
				dlg.DialogResult = DialogResult.OK;
			});
			_app.Commands.FeedbackCommand();
		}

		/// <summary>
		/// Tell Your Friends, Send to the addresses given.
		/// </summary>
		public DialogResult TellFriends(string strTo)
		{
			using (GTellFriends dlg = new GTellFriends(new ArrayList(), false))
			{
				Answer<GTellFriends>(d =>
				{
					d.Controls.OfType<TextBox>().First().Text = strTo;
					d.DialogResult = DialogResult.OK;
				});
				return dlg.ShowDialog();
			}
		}
	}
}
