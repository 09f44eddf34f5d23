using System;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.Tests.Chat
{
	/// <summary>
	/// The program itself (App, as Main starts it) in an application domain of its own, its
	/// screens' thread running a message loop; the test reaches it by ids and strings, and every
	/// call runs on that thread, as the screens' own calls do.
	/// </summary>
	public sealed class ChatApp : MarshalByRefObject
	{
		private App _app;
		private Thread _thread;
		private User _user;
		private string _strHash;

		public static ChatApp Create(string strName)
		{
			return Grouper.Tests.PeerToPeer.Peer.InDomain<ChatApp>(strName);
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Start(string strServiceUrl, string strFolder)
		{
			ManualResetEvent started = new ManualResetEvent(false);
			Exception error = null;
			_thread = new Thread(delegate()
			{
				try
				{
					_app = new App(new string[] { "-test", "-data", strFolder, "-service", strServiceUrl, "-site", "http://127.0.0.1:1/" });
					int nExit = _app.Start();
					if (nExit != 0)
						throw new InvalidOperationException("App.Start: " + nExit);
				}
				catch (Exception e)
				{
					error = e;
					started.Set();
					return;
				}
				started.Set();
				Application.Run();
			});
			_thread.SetApartmentState(ApartmentState.STA);
			_thread.IsBackground = true;
			_thread.Start();
			started.WaitOne(60000);
			if (error != null)
				throw new InvalidOperationException(error.ToString());
		}

		private object Run(Func<object> f)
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

		public bool WaitOnline(int idUser, int nTimeout)
		{
			for (int t = 0; t < nTimeout; t += 100)
			{
				if ((bool)Run(delegate()
				{
					User user = _app.ConnManager.ConnectionManager.GetUser(new UserID(idUser));
					return user != null && user.Host != null && _app.Commands.CanIMUser(user);
				}))
					return true;
				Thread.Sleep(100);
			}
			return false;
		}

		/// <summary>
		/// The text of the open chat window with user idUser (0: the group's window; null: no window), once it holds
		/// strText or the time is up.
		/// </summary>
		public string WaitConversation(int idUser, string strText, int nTimeout)
		{
			string str = null;
			for (int t = 0; t < nTimeout; t += 100)
			{
				str = (string)Run(delegate()
				{
					IMForm form = FindForm(idUser);
					ChatOutputBox output = form == null ? null : FindOutput(form);
					return output == null ? null : output.Text;
				});
				if (str != null && str.Contains(strText))
					break;
				Thread.Sleep(100);
			}
			return str;
		}

		private IMForm FindForm(int idUser)
		{
			foreach (Form form in Application.OpenForms)
			{
				IMForm im = form as IMForm;
				if (im != null && (idUser == 0 ? im.Group != null : im.User != null && im.User.ID.Value == idUser))
					return im;
			}
			return null;
		}

		// Read as the window shows it: the Conversation property empties the box.
		private static ChatOutputBox FindOutput(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				ChatOutputBox output = control as ChatOutputBox ?? FindOutput(control);
				if (output != null)
					return output;
			}
			return null;
		}

		/// <summary>
		/// Opens the chat with user idUser as the user list's chat command does, and sends the
		/// text from that window's manager (what the Send button does with the typed text).
		/// </summary>
		public bool Say(int idUser, string strRtfText)
		{
			return (bool)Run(delegate()
			{
				User user = _app.ConnManager.ConnectionManager.GetUser(new UserID(idUser));
				_app.Commands.IMUser(user);
				return _app.IMManager.SendChatRtfText(user, strRtfText);
			});
		}

		/// <summary>
		/// Joins the chat of the user's group as the group node's "Begin Group Chat" does.
		/// </summary>
		public void JoinGroupChat()
		{
			Run(delegate()
			{
				foreach (Group group in _user.Groups)
					_app.Commands.JoinGroupConversation(group.ID.Value);
				return null;
			});
		}

		/// <summary>
		/// Mails the user's group as the group's mini-mail link does: the e-mail form set up for
		/// the group (its member list is who takes group messages), then sent.
		/// </summary>
		public void EmailGroup(string strSubject, string strMessage)
		{
			Run(delegate()
			{
				foreach (Group group in _user.Groups)
				{
					using (EmailForm form = new EmailForm())
					{
						form.EmailGroup(group, _user, EmailForm.GroupCommunicationType.MiniMail);
						form.Subject = strSubject;
						form.Message = strMessage;
						form.SendEmail();
					}
				}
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
