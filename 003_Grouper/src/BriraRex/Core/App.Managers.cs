using System;
using System.Xml;

using BriraRex.Browsing;
using Grouper.Network;
using Grouper.Network.UsersService;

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

		/// <summary>
		/// A member's answer to a search of the member's shares (download-type "search", the
		/// search id in "sid", the searched user in "uid") goes to the browse manager.
		/// </summary>
		partial void HandleDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, ref bool fHandled)
		{
			string strType;
			Guid idSearch;
			UserID idUser;
			if (!resp.GetHeader("download-type", out strType) || strType != "search")
				return;
			if (!resp.GetHeader("sid", out idSearch) || !resp.GetHeader("uid", out idUser))
				return;
			XmlTextReader xtr = new XmlTextReader(resp.DecryptedBody);
			_browseManager.HandleSearchResponse(hostSource, group, _connManager.GetUser(idUser), idSearch, xtr);
			// read to the body's end (the browse manager stops at its element's end, or reads nothing), so
			// the reply completes and its connection goes back to the pool for the next search
			while (xtr.Read());
			fHandled = true;
		}
	}
}
