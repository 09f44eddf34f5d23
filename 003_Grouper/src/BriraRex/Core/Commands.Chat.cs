using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

using BriraRex.Forms;
using BriraRex.Wizards;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// The chat commands (through the IMManager).
	/// </summary>
	public partial class Commands
	{
		/// <summary>
		/// A user can be chatted with when signed in somewhere in a group shared with the current
		/// user.
		/// </summary>
		public bool CanIMUser(User user)
		{
			if (user == null || _app.CurrentUser == null || user == _app.CurrentUser)
				return false;
			foreach (Group group in user.GetCommonGroups(_app.CurrentUser))
			{
				if (_app.IsOnlineIn(user, group))
					return true;
			}
			return false;
		}

		public void IMUser(User user)
		{
			_app.IMManager.OpenConversation(user);
		}

		/// <summary>
		/// Opens the chat with the user and sends the items as links.
		/// </summary>
		public void IMUser(User user, ICollection items)
		{
			IMForm form = _app.IMManager.OpenConversation(user);
			if (form != null && items != null && items.Count > 0)
				form.AppendFileList(new ArrayList(items));
		}

		public void JoinGroupConversation(int idGroup)
		{
			Group group = _app.ConnManager.GetGroup(new GroupID(idGroup));
			if (group != null)
				_app.IMManager.JoinGroupConversation(group);
		}

		public void SendChatText(Group group, User userTo, string strText, UserIMStatus status)
		{
			if (userTo != null)
				_app.IMManager.SendChatRtfText(userTo, strText);
			else
				_app.IMManager.SendChatRtfText(group, strText);
		}

		/// <summary>
		/// The user's chat status, kept in the user's settings and sent to every group.
		/// </summary>
		public void SetChatAvailability(UserIMStatus status)
		{
			if (_app.CurrentUserSetting == null)
				return;
			_app.CurrentUserSetting.IMStatus = status;
			foreach (Group group in _app.CurrentUser.Groups)
				_app.IMManager.SendStatusMessage(group, status);
		}
	}
}
