using System;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Tests.PeerToPeer;

namespace Grouper.Tests.Chat
{
	/// <summary>
	/// The whole program with its chat manager and windows (ProgramApp).
	/// </summary>
	public sealed class ChatApp : ProgramApp
	{
		public static ChatApp Create(string strName)
		{
			return Peer.InDomain<ChatApp>(strName);
		}

		public void Start(string strServiceUrl, string strFolder)
		{
			Start(new string[] { "-test", "-data", strFolder, "-service", strServiceUrl, "-site", "http://127.0.0.1:1/" }, 0, false);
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
	}
}
