using System;

using BriraRex.Browsing;
using Grouper.Network;

namespace BriraRex.Core
{
	/// <summary>
	/// The managers that work with the screens: browsing of other members' files, invitations,
	/// server messages (chat is in App.Chat.cs); and the callback log kept when debugging.
	/// </summary>
	public partial class App
	{
		private BrowseManager _browseManager = null;
		private InvitesManager _invitesManager = null;
		private ServerMsgsManager _serverMsgsManager = null;
		private CallbackLogger _callbackLogger = null;

		public static BrowseManager BrowseMgr
		{
			get { return _appInstance != null ? _appInstance._browseManager : null; }
		}

		public BrowseManager BrowseManager
		{
			get { return _browseManager; }
		}

		public InvitesManager InviteManager
		{
			get { return _invitesManager; }
		}

		public ServerMsgsManager ServerMsgsManager
		{
			get { return _serverMsgsManager; }
		}

		public CallbackLogger CallbackLogger
		{
			get { return _callbackLogger; }
		}

		partial void WrapCallback(ref IConnectionManagerCallback callback)
		{
			_callbackLogger = new CallbackLogger(callback);
			callback = _callbackLogger;
		}

		partial void CreateScreenManagers()
		{
			_invitesManager = new InvitesManager(this);
			_serverMsgsManager = new ServerMsgsManager(this, _invitesManager);
			_browseManager = new BrowseManager();
			CreateChatManager();
		}
	}
}
