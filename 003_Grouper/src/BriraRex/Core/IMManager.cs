using System;
using System.Collections;
using System.Xml;

using BriraRex.Forms;
using Grouper.Network;
using Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// Chat between users and in groups. Messages travel as XML messages ("chat", with the sender's
	/// status and the text as RTF) through the ConnectionManager; each conversation has one IMForm,
	/// opened when the first message comes in.
	/// </summary>
	public class IMManager
	{
		public delegate void GroupChatMessage(Group group, User userFrom);
		public delegate void JoinedGroupConversation(Group group);

		public event GroupChatMessage OnGroupChatMessage;
		public event JoinedGroupConversation OnJoinedGroupConversation;

		private const string ChatElement = "chat";

		private App _app;
		private Hashtable _mapForms = new Hashtable();

		public IMManager(App app)
		{
			_app = app;
			_app.XmlMessageEvent += new XmlMessageEventHandler(OnXmlMessage);
			_app.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(OnLocalUserLogin);
		}

		public App App
		{
			get { return _app; }
		}

		#region Conversations
		/// <summary>
		/// The chat window with the user, opened (or brought forward) on the UI thread.
		/// </summary>
		public IMForm OpenConversation(User user)
		{
			if (user == null)
				return null;
			IMForm form = _mapForms[user] as IMForm;
			if (form == null)
			{
				form = new IMForm(_app, user);
				Track(user, form);
				form.Show();
			}
			else
			{
				form.ActivateFront();
			}
			return form;
		}

		public IMForm JoinGroupConversation(Group group)
		{
			if (group == null)
				return null;
			IMForm form = _mapForms[group] as IMForm;
			if (form == null)
			{
				form = new IMForm(_app, group);
				Track(group, form);
				form.Show();
				if (OnJoinedGroupConversation != null)
					OnJoinedGroupConversation(group);
			}
			else
			{
				form.ActivateFront();
			}
			return form;
		}

		private void Track(object key, IMForm form)
		{
			_mapForms[key] = form;
			form.Closed += delegate(object sender, EventArgs e)
			{
				if (_mapForms[key] == form)
					_mapForms.Remove(key);
			};
		}

		private void OnLocalUserLogin(object sender, App.LocalUserLoginEventArgs args)
		{
			if (args.Login)
				return;
			foreach (IMForm form in new ArrayList(_mapForms.Values))
				form.Close();
			_mapForms.Clear();
		}
		#endregion

		#region Sending
		private XmlDocument MakeChat(string strRtfText, UserIMStatus status)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement elt = doc.CreateElement(ChatElement);
			elt.SetAttribute("status", ((int) status).ToString());
			if (strRtfText != null)
				elt.InnerText = strRtfText;
			doc.AppendChild(elt);
			return doc;
		}

		/// <summary>
		/// Sends to the user through a group both are in where the user is online; false when the
		/// user is online in none.
		/// </summary>
		private bool SendToUser(User userTo, XmlDocument doc)
		{
			User me = _app.CurrentUser;
			if (me == null || userTo == null)
				return false;
			foreach (Group group in userTo.GetCommonGroups(me))
			{
				if (_app.IsOnlineIn(userTo, group))
					return _app.ConnManager.ConnectionManager.SendXml(me, userTo, group, doc);
			}
			return false;
		}

		public bool SendChatRtfText(User userTo, string strRtfText)
		{
			return SendToUser(userTo, MakeChat(strRtfText, CurrentStatus));
		}

		public bool SendChatRtfText(Group group, string strRtfText)
		{
			if (_app.CurrentUser == null || group == null)
				return false;
			return _app.ConnManager.ConnectionManager.SendXml(_app.CurrentUser, null, group, MakeChat(strRtfText, CurrentStatus));
		}

		public bool SendStatusMessage(User userTo, UserIMStatus status)
		{
			return SendToUser(userTo, MakeChat(null, status));
		}

		public bool SendStatusMessage(Group group, UserIMStatus status)
		{
			if (_app.CurrentUser == null || group == null)
				return false;
			return _app.ConnManager.ConnectionManager.SendXml(_app.CurrentUser, null, group, MakeChat(null, status));
		}

		private UserIMStatus CurrentStatus
		{
			get { return _app.CurrentUserSetting != null ? _app.CurrentUserSetting.IMStatus : UserIMStatus.Available; }
		}
		#endregion

		#region Receiving
		private delegate void ChatDelegate(User userFrom, User userTo, Group group, string strRtfText, UserIMStatus status);

		private void OnXmlMessage(object sender, User userFrom, User userTo, Group group, XmlDocument doc)
		{
			if (doc == null || doc.DocumentElement == null || doc.DocumentElement.Name != ChatElement)
				return;
			if (userFrom == null || userFrom == _app.CurrentUser)
				return;

			int nStatus;
			if (!int.TryParse(doc.DocumentElement.GetAttribute("status"), out nStatus))
				nStatus = (int) UserIMStatus.Available;
			string strText = doc.DocumentElement.InnerText;
			if (strText.Length == 0)
				strText = null;

			// Messages arrive on network threads; the windows are made on the UI thread.
			_app.InvokeForm.BeginInvoke(new ChatDelegate(OnChat), new object[] { userFrom, userTo, group, strText, (UserIMStatus) nStatus });
		}

		private void OnChat(User userFrom, User userTo, Group group, string strRtfText, UserIMStatus status)
		{
			if (userTo == null)
			{
				// A group conversation: shown in the group's window when it is open; the screens
				// hear of it either way.
				IMForm groupForm = _mapForms[group] as IMForm;
				if (groupForm != null)
					groupForm.IncomingMessage(userFrom, strRtfText, status);
				if (strRtfText != null && OnGroupChatMessage != null)
					OnGroupChatMessage(group, userFrom);
				return;
			}

			IMForm form = _mapForms[userFrom] as IMForm;
			if (form == null)
			{
				// Only a message with text opens a window; status changes go to open ones.
				if (strRtfText == null)
					return;
				_app.Sounds.Play(Sounds.Events.ChatRequest);
				form = OpenConversation(userFrom);
			}
			form.IncomingMessage(userFrom, strRtfText, status);
		}
		#endregion
	}
}
