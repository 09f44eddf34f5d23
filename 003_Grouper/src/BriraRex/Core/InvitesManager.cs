/*
 * Keeps the current user's pending group invitations and the requests from group members to invite
 * someone else, fetches both from the server, shows them in dialogs and sends the user's answers
 * back. CheckServerInvites calls GetNewInvites and GetNewInviteRequests, which turn server records
 * into InviteInfo, InviteRequestInfo or WebInviteRequestInfo objects and store them in _mapInvites
 * and _arRequests. ShowInviteDetails and ShowRequestDetails collect the user's choice, then pass
 * it to Respond or RequestRespond, which call the connection manager and drop the item once the
 * server has handled it. Each add or remove raises a manager event so that views can follow both
 * collections. A login or logout event empties both collections.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Grouper;
using Grouper.Sharing;
using Grouper.CustomControls;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace BriraRex.Core
{
	/// <summary>
	/// Shared fields of a received message: sender id and nickname, text, group name and id, and
	/// sent and received times. It is marked serializable, as are all its subclasses here.
	/// </summary>
	[Serializable]
	public class UserMessage
	{
		protected UserID _idSender;	// might be emtpy if some external email (address didn't belong to Grouper
		protected string _strSenderNickname;
		protected string _strMessage;
		protected string _strGroupName;
		protected GroupID _idGroup;
		protected DateTime _dateReceived;
		protected DateTime _dateSent;
		protected bool _fDetailsDisplayed;

		public UserMessage()
		{

		}

		/// <summary>
		/// A null sender leaves the sender id and nickname at their defaults, and a null group does
		/// the same for the group name and id. WebInviteRequestInfo depends on this because it
		/// passes a null sender.
		/// </summary>
		public UserMessage(User userSender, string strMessage, Group group, DateTime dateReceived, DateTime dateSent)
		{
			if (userSender != null)
			{
				_idSender = userSender.ID;
				_strSenderNickname = userSender.Nickname;
			}
			_strMessage = strMessage;
			if (group != null)
			{
				_strGroupName = group.Name;
				_idGroup = group.ID;
			}
			_dateReceived = dateReceived;
			_dateSent = dateSent;
		}

		public bool DetailsDisplayed
		{
			get { return _fDetailsDisplayed; }
			set { _fDetailsDisplayed = value; }
		}

		/// <summary>
		/// The display name is simply the nickname; no other source is consulted.
		/// </summary>
		public string SenderDispName
		{
			get { return SenderNickname; }
		}

		public string SenderNickname
		{
			get { return _strSenderNickname; }
			set { _strSenderNickname = value; }
		}

		public string Message
		{
			get { return _strMessage; }
			set { _strMessage = value; }
		}

		public string GroupName
		{
			get { return _strGroupName; }
			set { _strGroupName = value; }
		}

		public UserID SenderId
		{
			get { return _idSender; }
			set { _idSender = value; }
		}

		public GroupID idGroup
		{
			get { return _idGroup; }
			set { _idGroup = value; }
		}

		public DateTime DateSent
		{
			get { return _dateSent; }
			set { _dateSent = value; }
		}

		public DateTime DateReceived
		{
			get { return _dateReceived; }
			set { _dateReceived = value; }
		}
	}

	/// <summary>
	/// A member's request that someone, identified by email, be invited into a group. _id is the
	/// server's request id, which RequestRespond sends back when answering.
	/// </summary>
	[Serializable]
	public class InviteRequestInfo : UserMessage
	{
		protected int _id;
		protected string groupProfilePath;
		protected string _strInviteeEmail;
		protected int groupImageType;

		public InviteRequestInfo()
		{

		}

		public string InviteeEmail
		{
			get { return _strInviteeEmail; }
			set { _strInviteeEmail = value; }
		}

		public int ID
		{
			get{ return _id; }
		}

		public string GroupProfilePath
		{
			get{ return groupProfilePath; }
		}

		public int GroupImageType
		{
			get{ return groupImageType; }
		}
		/// <summary>
		/// The sent date is the server's creation date, while the received date is the local
		/// DateTime.Now at construction.
		/// </summary>
		public InviteRequestInfo(InvitationRequestInfo info, Group group, User requester)
			: base(requester, info.Message, group, DateTime.Now, info.DateCreated)
		{
			_id = info.ID;
			_strInviteeEmail = info.strInviteeEmail;
		}
	}

	/// <summary>
	/// A request made from the web that also carries the invitee's name. It passes a null
	/// requester, so the sender id and nickname stay empty.
	/// </summary>
	[Serializable]
	public class WebInviteRequestInfo : InviteRequestInfo
	{
		protected string _strInviteeName;

		public WebInviteRequestInfo(WebInvitationRequestInfo info, Group group)
			: base(info, group, null)
		{
			_strInviteeName = info.strInviteeName;
		}

		public string InviteeName
		{
			get{ return _strInviteeName; }
		}
	}

	/// <summary>
	/// An invitation for the current user to join a group. Id is the invitation Guid that Respond
	/// looks up in the map and sends with the server response.
	/// </summary>
	[Serializable]
	public class InviteInfo : UserMessage
	{
		protected Guid _guidInvitation;
		protected string _strGroupDesc;
		protected string groupProfilePath;
		protected int groupImageType;
		protected string senderProfilePath;
		protected int senderImageType;
		/// <summary>
		/// Starts as true; only the four-argument constructor changes it.
		/// </summary>
		private bool _fBlongsToAccount = true;
		protected bool _allMembersLead = false;


		public bool BelongsToAccount
		{
			get
			{
				return _fBlongsToAccount;
			}
			set
			{
				_fBlongsToAccount = value;
			}
		}

		public bool AllMembersLead
		{
			get
			{
				return _allMembersLead;
			}
			set
			{
				_allMembersLead = value;
			}
		}

		public Guid Id
		{
			get
			{
				return _guidInvitation;
			}
			set
			{
				_guidInvitation = value;
			}
		}
		public string GroupDescription
		{
			get
			{
				return _strGroupDesc;
			}
			set
			{
				_strGroupDesc = value;
			}
		}

		public string GroupProfilePath
		{
			get{ return groupProfilePath; }
		}

		public int GroupImageType
		{
			get{ return groupImageType; }
		}

		public string SenderProfilePath
		{
			get{ return senderProfilePath; }
		}

		public int SenderImageType
		{
			get{ return senderImageType; }
		}

		public InviteInfo()
		{

		}

		/// <summary>
		/// Runs the three-argument constructor first, then overrides the account flag.
		/// </summary>
		public InviteInfo( InvitationInfo info
							, GroupInfo groupInfo
							, UserInfoNew inviter
							, bool fBelongsToAccount) : this(info, groupInfo, inviter)
		{
			_fBlongsToAccount = fBelongsToAccount;
		}

		/// <summary>
		/// Both groupInfo and inviter are dereferenced, so neither may be null. DateReceived is
		/// taken in UTC here.
		/// </summary>
		public InviteInfo(InvitationInfo info, GroupInfo groupInfo, UserInfoNew inviter)
		{
			this.AllMembersLead = groupInfo.AllMembersLead;
			this.SenderNickname = inviter.Nickname;
			this.GroupName = groupInfo.Name;
			this.GroupDescription = groupInfo.Description;
			this.Id = info.ID;
			this.SenderId = info.InviterID;
			this.idGroup = info.GroupID;
			this.Message = info.Message;
			this.DateSent = info.DateCreated;
			this.DateReceived = DateTime.UtcNow;
			this.groupProfilePath = groupInfo.ProfilePath;
			this.groupImageType = groupInfo.ImageType;
			this.senderImageType = inviter.ImageType;
			this.senderProfilePath = inviter.ProfilePath;
		}

		/// <summary>
		/// Builds an invite whose group name and description are random GUID strings, with a new
		/// random Id, a fixed message and both dates set to local now. The group id and sender id
		/// keep their defaults.
		/// </summary>
		public InviteInfo(string fake)
		{
			this.SenderNickname = fake;
			this.GroupName = Guid.NewGuid().ToString();
			this.GroupDescription = Guid.NewGuid().ToString();
			this.Id = Guid.NewGuid();
			this.Message = "Fake Message";
			this.DateSent = DateTime.Now;
			this.DateReceived = DateTime.Now;
		}
	}

	/// <summary>
	/// Owns the invitation map and the request list. Invitation events are relayed from the map,
	/// and request events are raised by this class itself.
	/// </summary>
	public class InvitesManager
	{
		public delegate void InviteEventHandler(object sender, InviteInfo item );
		public delegate void InviteRequestEventHandler(object sender, InviteRequestInfo item);
		/// <summary>
		/// Has the same signature as CheckServerInvites, so that method can be called through a
		/// delegate.
		/// </summary>
		public delegate void CheckServerInvitesDelegate(bool fSilent);

		private App _app;

		/// <summary>
		/// Pending invitations. The constructor forwards the map's added and removed events as this
		/// manager's own events.
		/// </summary>
		private InvitesMap _mapInvites = new InvitesMap();
		/// <summary>
		/// Untyped list holding both InviteRequestInfo and WebInviteRequestInfo. AddInviteRequest
		/// keeps duplicates out of it.
		/// </summary>
		private ArrayList _arRequests = new ArrayList();

		public ICollection Invites
		{
			// Returns the map's Values collection directly; no copy is made here.
			get{ return _mapInvites.Values; }
		}

		public ICollection InviteRequests
		{
			// Returns the internal list object itself, not a copy.
			get { return _arRequests; }
		}

		public InvitesManager(App app)
		{
			_app = app;
			_app.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(_app_LocalUserLoginEvent);

			_mapInvites.InviteAddedEvent += new InviteEventHandler( _mapInvites_InviteAddedEvent );
			_mapInvites.InviteRemovedEvent += new InviteEventHandler( _mapInvites_InviteRemovedEvent );
		}

		public InviteInfo GetInvite(Guid inviteId)
		{
			return _mapInvites.GetInvite(inviteId);
		}

		public bool ShowInviteDetails(InviteInfo info)
		{
			Group group = null;
			return ShowInviteDetails(info, out group);
		}

		/// <summary>
		/// The using block disposes the dialog. Respond runs only if the user accepted or declined;
		/// any other close returns false with group left null.
		/// </summary>
		public bool ShowInviteDetails(InviteInfo info, out Group group)
		{
			group = null;

			using (InviteDetailsDialog dlgInviteDetails = new InviteDetailsDialog(info))
			{
				UIUtility.Singleton.ShowDialogSmart(dlgInviteDetails);

				if (dlgInviteDetails.Accepted || dlgInviteDetails.Declined)
				{
					return this.Respond(info, dlgInviteDetails.Accepted, out group);
				}
			}

			return false;
		}

		/// <summary>
		/// Web requests: Yes with MoreInfoRequested sends RequestingMoreInfo with the entered text;
		/// plain Yes accepts. No rejects if the current user created the group and abstains
		/// otherwise. Any other dialog result returns false without contacting the server.
		/// </summary>
		public bool ShowRequestDetails(InviteRequestInfo info)
		{
			// If this is a web invite request then show a different dialog that
			// asks for more info
			if (info is WebInviteRequestInfo)
			{
				WebInviteRequestDetailsForm dlgWebInviteRequestDetails;
				dlgWebInviteRequestDetails = new WebInviteRequestDetailsForm(this, (WebInviteRequestInfo)info);
				DialogResult result = UIUtility.Singleton.ShowDialogSmart(dlgWebInviteRequestDetails);
				switch (result)
				{
					case DialogResult.Yes:
                        if (dlgWebInviteRequestDetails.MoreInfoRequested)
							return this.RequestRespond(info, RequestResponse.RequestingMoreInfo, dlgWebInviteRequestDetails.MoreInfo, false);
						return this.RequestRespond(info, RequestResponse.Accepted);

					case DialogResult.No:
                        if (App.AppInstance.CurrentUser.IsCreatorOf(App.AppInstance.ConnManager.GetGroup(info.idGroup)))
							return this.RequestRespond(info, RequestResponse.Rejected );
                        return this.RequestRespond(info, RequestResponse.Abstained );

					default:
						return false;
				}
			}

			// Otherwise, show the invite request
			InviteRequestDetailsForm dlgInviteRequestDetails;
			// Ordinary requests follow the same Yes/No mapping, minus the more-info branch. The
			// finally block disposes the form whichever branch returns.
			dlgInviteRequestDetails = new InviteRequestDetailsForm(this, info);
			try
			{
				DialogResult result = UIUtility.Singleton.ShowDialogSmart(dlgInviteRequestDetails);
				switch (result)
				{
					case DialogResult.Yes:
						return this.RequestRespond(info, RequestResponse.Accepted);

					case DialogResult.No:
                        if (App.AppInstance.CurrentUser.IsCreatorOf(App.AppInstance.ConnManager.GetGroup(info.idGroup)))
							return this.RequestRespond(info, RequestResponse.Rejected);
                        return this.RequestRespond(info, RequestResponse.Abstained);

					default:
						return false;
				}
			}
			finally
			{
				if (dlgInviteRequestDetails != null)
					dlgInviteRequestDetails.Dispose();

				dlgInviteRequestDetails = null;
			}
		}

		/// <summary>
		/// Runs on every login event, login or logout alike. RemoveAllInviteRequests raises a
		/// removed event for each request, so views empty their request lists too.
		/// </summary>
		private void _app_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{
			_mapInvites.Clear();
			this.RemoveAllInviteRequests();
			if (args.User != null && args.Login == false)
			{
			}
		}

		/// <summary>
		/// Does nothing when no user is logged in. The sound plays if either fetch found something
		/// new.
		/// </summary>
		public void CheckServerInvites(bool fSilent)
		{
			User user = _app.CurrentUser;
			if (user == null)
				return;

			// Assume no new invites
			bool fNoNewInvites = true;

			// Show the progrss form for checking invites
			PopupRequest request = null;
			// Exceptions from each fetch are swallowed, so a failed fetch counts as nothing new.
			// Example: invites found makes fNoNewInvites false; no requests then gives false &
			// true = false, so the sound plays. If GetNewInvites throws, the flag stays true and
			// the request fetch alone decides.
			try
			{
				if (!fSilent)
				{
					request = new PopupRequest("Checking for Invites.\n\nPlease Wait.", true, PopupRequest.PopupPriority.AboveNormal);
					PopupFormManager.Singleton.QueuePopup(request);
				}

				// Get a list new of invites for the groups and insert them into the map
				try { fNoNewInvites = !GetNewInvites(fSilent); }
				catch (Exception) { }

				// Now get any requests to invite users to add to groups
				try { fNoNewInvites &= !GetNewInviteRequests(fSilent); }
				catch (Exception) { }
			}
			finally
			{
				// The progress popup is cancelled even if a fetch throws.
				if (request != null)
					PopupFormManager.Singleton.CancelPopup(request);
			}

			// Check if no new invites were available
			if (fNoNewInvites == false)
				App.AppInstance.Sounds.Play(Sounds.Events.NewInvite);
			else
			{
				// The "nothing new" status text appears only on non-silent checks.
				if (!fSilent)
				{
					// Tell the user that there are no new invites
					App.StatusText("No new invitations have been received.", PopupFlags.DoNotTrack);
				}
			}
		}

		// Will update the map of invites to include any new invites
		private bool GetNewInvites(bool fSilent)
		{
			// Returns true only if at least one invitation was added to the map. Server errors are
			// thrown instead of returned.
			User user = _app.CurrentUser;
			string strPasswordHash = App.AppInstance.HostSettings.PasswordHash;

			GroupInfo[] aGroups;
			UserInfoNew[] aUsers;
			InvitationInfo[] aInvitations;
			HostID hostID;

			GroupOpResCode groupOpRes;

			// A co-branded JalvetraUser gets its invitations through GetJalvetraInvitations with
			// both ids; every other user goes through GetInvitationsNE.
			JalvetraUser jalvetraUser = _app.CurrentCoBrandedUser as JalvetraUser;

			if (jalvetraUser != null)
			{
				groupOpRes = _app.ConnManager.ConnectionManager.GetUsersService()
							.GetJalvetraInvitations(user.ID, jalvetraUser.ID, strPasswordHash, false,
									out aGroups, out aUsers, out aInvitations, out hostID);
			}
			else
			{
				groupOpRes = _app.ConnManager.ConnectionManager.GetUsersService()
															.GetInvitationsNE(user.ID, strPasswordHash, false,
																out aGroups, out aUsers, out aInvitations, out hostID);
			}
			// A valid host id that differs from the connected host runs HostMismatchCommand and
			// then throws. CheckServerInvites swallows that exception and treats it as no new
			// invites.
			if (hostID.IsValid && hostID != _app.ConnManager.Host.ID)
			{
				_app.Commands.HostMismatchCommand();
				throw new Exception();
			}

			if (groupOpRes != GroupOpResCode.OK)
				throw new Exception(groupOpRes.ToString());

			// If any of the three arrays is null, nothing is added and the result is false.
			if (aUsers == null || aInvitations == null || aGroups == null)
				return false;

			// Groups and users are indexed by id so each invitation can find its group and
			// inviter. If an id repeats, the last entry wins.
			Hashtable htableGroups = new Hashtable();
			foreach (GroupInfo groupInfo in aGroups)
			{
				htableGroups[groupInfo.ID] = groupInfo;
			}

			Hashtable htableUsers = new Hashtable();
			foreach (UserInfoNew userInfo in aUsers)
			{
				htableUsers[userInfo.ID] = userInfo;
			}

			// Iterate through the invitations to make sure that we have not
			// already added them
			int cNewInvites = 0;
			// Each invitation is skipped if the user already belongs to its group, and it is added
			// only when the map has no entry for that group id. Example: two invitations to group
			// G in one batch add one invite, and cNewInvites ends at 1.
			foreach (InvitationInfo invitation in aInvitations)
			{
				// Get the group Info
				GroupInfo groupInfo = (GroupInfo)htableGroups[invitation.GroupID];
				UserInfoNew userInfo = (UserInfoNew)htableUsers[invitation.InviterID];
				// A group not known locally returns null, and its invitation is still considered.
				Group group = _app.ConnManager.GetGroup(groupInfo.ID);

				// Make sure that this invite is not already showing up
				if (group != null
					&& user.IsMemberOf(group))
					continue;

				// Add the invite to the Invites manager if the not alredy there
				if (_mapInvites[groupInfo.ID] == null)
				{
					cNewInvites++;
					_mapInvites.Add(new InviteInfo(invitation, groupInfo, userInfo));
				}
			}

			return cNewInvites > 0;
		}

		private bool GetNewInviteRequests(bool fSilent)
		{
			// Silent checks call the users service directly. Otherwise the call goes through
			// ConnManager.GetInviteRequests, which also receives fSilent.
			User user = _app.CurrentUser;
			string strPasswordHash = App.AppInstance.HostSettings.PasswordHash;

			InvitationRequestInfo[] aInfo = null;
			GroupOpResCode groupOpRes;
			if (fSilent)
				groupOpRes = _app.ConnManager.ConnectionManager.GetUsersService().GetInviteRequests(user.ID, strPasswordHash, out aInfo);
			else
				groupOpRes = _app.ConnManager.GetInviteRequests(user, strPasswordHash, out aInfo, fSilent);

			if (groupOpRes != GroupOpResCode.OK)
				throw new ApplicationException(groupOpRes.ToString());

			if (aInfo == null)
				return false;

			int cNewRequests = 0;
			foreach (InvitationRequestInfo info in aInfo)
			{
				// Requests for groups not known locally are dropped.
				Group group = _app.ConnManager.GetGroup(info.GroupID);
				if (group == null)
					continue;

				// Check if this is a web invite request or a "local" one
				if (!(info is WebInvitationRequestInfo))
				{
					User userRequester = _app.ConnManager.GetUser(info.RequesterID);
					if (userRequester != null)
					{
						// Only requests that AddInviteRequest accepts as new are counted.
						if (this.AddInviteRequest(new InviteRequestInfo(info, group, userRequester)))
							cNewRequests++;
					}
				}
				else if (this.AddInviteRequest(new WebInviteRequestInfo((WebInvitationRequestInfo)info, group)))
					cNewRequests++;
			}
			return cNewRequests > 0;
		}

		/// <summary>
		/// Any exception from removal is swallowed. The map's removed event is what raises
		/// InviteRemovedEvent.
		/// </summary>
		public void RemoveInvitation(InviteInfo localInfo)
		{
			try
			{
				_mapInvites.Remove(localInfo);
			}
			catch (Exception) { }
		}

		public bool RequestRespond(InviteRequestInfo info, RequestResponse responseType)
		{
			return RequestRespond(info, responseType, false);
		}

		public bool RequestRespond(InviteRequestInfo info, RequestResponse responseType, bool fSilent)
		{
			return this.RequestRespond(info, responseType, null, fSilent);
		}

        /// <summary>
        /// A true result means the request has been taken off the list; false means it stays for
        /// another try. If the group is gone or the user is no longer a member, a message is shown,
        /// the request is removed and true is returned without any server call.
        /// </summary>
        public bool RequestRespond(InviteRequestInfo info, RequestResponse responseType, string strMessage, bool fSilent)
		{
			Group group = _app.ConnManager.GetGroup(info.idGroup);
			if (group == null || !App.AppInstance.CurrentUser.IsMemberOf(group))
			{
				// Tell the user that the group is no longer there
				EWM.MessageBox("The group that this invite request is for was deleted.", "Can not respond", MessageBoxButtons.OK, MessageBoxIcon.Information);

				// Remove the invite requests
				this.RemoveInviteRequest(info);
				return true;
			}

			PopupRequest progress = null;
			// If the server call throws, the finally block still cancels the popup, the exception
			// propagates and this switch is never reached.
			GroupOpResCode groupOpRes = 0;
			try
			{
				// Create a popup to indicate progress
				switch (responseType)
				{
					case RequestResponse.Accepted:
						progress = new PopupRequest("Inviting " + info.InviteeEmail + " to the group, " + group.Name + ".\n\nPlease Wait.", true);
						break;
					case RequestResponse.Rejected:
						progress = new PopupRequest("Rejecting invite request.\n\nPlease Wait.", true);
						break;
					case RequestResponse.RequestingMoreInfo:
						progress = new PopupRequest("Sending request for more information.\n\nPlease Wait.", true);
						break;
					case RequestResponse.Abstained:
						progress = new PopupRequest("Abstaining from the request. \n\nPlease Wait.", true);
						break;
				}
				progress.Priority = 1073741823;
				PopupFormManager.Singleton.QueuePopup(progress, PopupFlags.None);

				// Check if this is a web invite
				WebInviteRequestInfo webRequestInfo = info as WebInviteRequestInfo;
				// The runtime type decides between the web response call and the ordinary one.
				// Both send the user id, password hash and request id.
				if (webRequestInfo != null)
					groupOpRes = _app.ConnManager.WebInviteRequestResponse(_app.CurrentUser.ID, _app.CurrUserPwordHash, webRequestInfo.ID, responseType, strMessage, fSilent);
				else
					groupOpRes = _app.ConnManager.InviteRequestResponse(_app.CurrentUser.ID, _app.CurrUserPwordHash, info.ID, responseType, strMessage, fSilent);
			}
			finally
			{
				PopupFormManager.Singleton.CancelPopup(progress);
			}

			// OK, InvalidServerAddress, NotEnoughMembersLeftInGroup and IsNotAGroupCreator all
			// remove the request and return true; InvalidServerAddress does so without any
			// message. Any other code keeps the request and returns false.
			switch (groupOpRes)
			{
				case GroupOpResCode.OK:
					switch (responseType)
					{
						case RequestResponse.Accepted:
							App.StatusText("You have successfully invited " + info.InviteeEmail + " to the group, " + info.GroupName + ".", PopupFlags.CloseButton);
							break;
						case RequestResponse.Rejected:
							App.StatusText("Invitation Request Rejected", PopupFlags.CloseButton);
							break;
						case RequestResponse.RequestingMoreInfo:
							App.StatusText("Request for more information sent", PopupFlags.CloseButton);
							break;
						case RequestResponse.Abstained:
							App.StatusText("Abstained on Invitation", PopupFlags.CloseButton);
							break;
					}
					// Remove the invite request from the list
					this.RemoveInviteRequest(info);
					return true;

				case GroupOpResCode.InvalidServerAddress:
					// Remove the invite request from the list
					this.RemoveInviteRequest(info);
					return true;

				case GroupOpResCode.NotEnoughMembersLeftInGroup:
					// When abstaining, this outcome removes the request without a message.
					if (responseType != RequestResponse.Abstained)
						EWM.MessageBox(info.InviteeEmail + " has already been denied admittance to this group by another group member.", "Can not Invite", MessageBoxButtons.OK, MessageBoxIcon.Information);

					// Remove the invite request from the list
					this.RemoveInviteRequest(info);

					return true;

				case GroupOpResCode.IsNotAGroupCreator:
					EWM.MessageBox("You are no longer a leader of the Group, " + info.GroupName + ".", "Can not Invite", MessageBoxButtons.OK, MessageBoxIcon.Information);

					// Remove the invite request from the list
					this.RemoveInviteRequest(info);
					return true;

				default:
					EWM.MessageBox("There was a problem responding to the request. Please try again later", "Problem Responding", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
			}
		}

		/// <summary>
		/// Two requests count as the same when they share runtime type, invitee email and group id.
		/// Example: a web request and an ordinary request for the same email and group are both
		/// kept, since their types differ. The added event fires only on an actual insert.
		/// </summary>
		private bool AddInviteRequest(InviteRequestInfo info)
		{
			Type type = info.GetType();
			foreach (InviteRequestInfo existingInfo in _arRequests)
			{
                if (type == existingInfo.GetType()
					&& info.InviteeEmail == existingInfo.InviteeEmail
					&& info.idGroup == existingInfo.idGroup)
					return false;	// already inserted
			}
			_arRequests.Add(info);
			this.FireInviteRequestAddedEvent(info);

			return true;
		}

		/// <summary>
		/// Removes every entry with the same type, email and group, not only the passed object.
		/// Matches are gathered first because removing from an ArrayList while enumerating it makes
		/// the enumerator throw.
		/// </summary>
		private void RemoveInviteRequest(InviteRequestInfo info)
		{
			ArrayList arDelete = new ArrayList();
            Type type = info.GetType();
			foreach (InviteRequestInfo existingInfo in _arRequests)
			{
                if (type == existingInfo.GetType()
					&& info.InviteeEmail == existingInfo.InviteeEmail
					&& info.idGroup == existingInfo.idGroup)
					arDelete.Add(existingInfo);
			}

			foreach (InviteRequestInfo existingInfo in arDelete)
			{
				_arRequests.Remove(existingInfo);
				this.FireInviteRequestRemovedEvent(existingInfo);
			}
		}

		private void RemoveAllInviteRequests()
		{
			// The list is copied for the same reason, and a removed event is raised for each item.
			ArrayList arDelete = new ArrayList(_arRequests);

			foreach (InviteRequestInfo info in arDelete)
			{
				_arRequests.Remove(info);
				this.FireInviteRequestRemovedEvent(info);
			}
		}

		public bool Respond(InviteInfo info, bool fAccepted)
		{
			Group group = null;
			return Respond(info, fAccepted, out group);
		}

		/// <summary>
		/// Returns false without contacting the server when info is null, there is no connection
		/// manager, or the invite is no longer in the map. Each handled result code removes the
		/// invite and returns true; any other code keeps it and returns false.
		/// </summary>
		public bool Respond(InviteInfo info, bool fAccepted, out Group group)
		{
			group = null;
			if (info == null)
				return false;

			if (_app.ConnManager == null)
				return false;

			if (!_mapInvites.Contains(info.Id))
				return false;

			PopupRequest progress = null;
			CreateMembershipResCode createMemRes = 0;
			try
			{
				progress = new PopupRequest("Updating Groups and Memberships.\n\nPlease Wait.", true);
				progress.Priority = 1073741823;
				PopupFormManager.Singleton.QueuePopup(progress, PopupFlags.None);

				// The server call sets the group output parameter.
				createMemRes = _app.ConnManager.InvitationResponse(info.Id, _app.CurrentUser, _app.CurrUserPwordHash, fAccepted, out group);
			}
			finally
			{
				PopupFormManager.Singleton.CancelPopup(progress);
			}

			switch (createMemRes)
			{
				// On an accepted Created result, group is used for the status text and for adding
				// contacts; the accepted event fires before the contacts are added.
				case CreateMembershipResCode.Created:
					if (fAccepted)
					{
						App.StatusText("You have successfully joined the group, " + group.Name + ". Select this group under Groups to browse files and to share...", PopupFlags.CloseButton);
						this.FireInviteAcceptedEvent(info);
						App.AppInstance.CurrentUserSetting.Contacts.AddContactsFromGroup(group);
					}
					else
					{
						App.StatusText("You have declined to join the group, " + info.GroupName + ". If you would like to join this group in the future you will need to ask " + info.SenderNickname + " to invite you again.", PopupFlags.CloseButton);
					}

					this.RemoveInvitation(info);
					return true;

				case CreateMembershipResCode.MaxMembersReached:
					if (DialogResult.Yes == EWM.MessageBox("The group, " + info.GroupName + ", you are trying to join is now full.\r\nWould you like to browse the Grouper Directory for other groups to join?", "The group is full.", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						App.AppInstance.Commands.ShowGroupDirectories();

					this.RemoveInvitation(info);
					return true;

				case CreateMembershipResCode.MembershipExists:
					EWM.MessageBox("You are already a member of the group, " + info.GroupName + " so you don't need to accept this invitation to become a member.", "Can not join group", MessageBoxButtons.OK, MessageBoxIcon.Information);
					this.RemoveInvitation(info);
					return true;

				case CreateMembershipResCode.GroupNotFound:
					EWM.MessageBox("This invitation is no longer valid. The group you are trying to join was removed by the group creator.", "Can not join group", MessageBoxButtons.OK, MessageBoxIcon.Information);
					this.RemoveInvitation(info);
					return true;

				// For this code and MemberNoLongerExists, the message is shown only when
				// accepting; declining removes the invite silently.
				case CreateMembershipResCode.JoiningGroupNotCreator:
					if (fAccepted)
						EWM.MessageBox("The group, " + info.GroupName + " was deleted by its creator, " + info.SenderNickname + ".", "Can not join group", MessageBoxButtons.OK, MessageBoxIcon.Information);
					this.RemoveInvitation(info);
					return true;

				case CreateMembershipResCode.MemberNoLongerExists:
					if (fAccepted)
						EWM.MessageBox("The user account of " + info.SenderNickname + " was removed from Grouper.", "Can not join group", MessageBoxButtons.OK, MessageBoxIcon.Information);
					this.RemoveInvitation(info);
					return true;
			}

			return false;
		}

		public event InviteEventHandler InviteAddedEvent;
		/// <summary>
		/// Invite events run on the calling thread, unlike the request events further down.
		/// </summary>
		private void FireInviteAddedEvent(InviteInfo lvi)
		{
			if (this.InviteAddedEvent != null)
				this.InviteAddedEvent(this, lvi);
		}

		public event InviteEventHandler InviteRemovedEvent;
		private void FireInviteRemovedEvent(InviteInfo lvi)
		{
			if (this.InviteRemovedEvent != null)
				this.InviteRemovedEvent(this, lvi);
		}

		public event InviteEventHandler InviteAcceptedEvent;
		private void FireInviteAcceptedEvent(InviteInfo lvi)
		{
			if (this.InviteAcceptedEvent != null)
				this.InviteAcceptedEvent(this, lvi);
		}

		/// <summary>
		/// Relays the map's event so that subscribers only need to listen to this manager.
		/// </summary>
		private void _mapInvites_InviteAddedEvent(object sender, InviteInfo lvi )
		{
			this.FireInviteAddedEvent(lvi);
		}

		private void _mapInvites_InviteRemovedEvent(object sender, InviteInfo lvi )
		{
			this.FireInviteRemovedEvent(lvi);
		}

		public event InviteRequestEventHandler InviteRequestAddedEvent;
		/// <summary>
		/// Skipped when there are no subscribers or no application instance. Off the thread that
		/// owns InvokeForm, Control.Invoke runs the handlers on that thread and blocks until they
		/// finish.
		/// </summary>
		private void FireInviteRequestAddedEvent(InviteRequestInfo lvi)
		{
			if (this.InviteRequestAddedEvent == null || App.AppInstance == null)
				return;

			if (App.AppInstance.InvokeForm.InvokeRequired)
				App.AppInstance.InvokeForm.Invoke(this.InviteRequestAddedEvent, new Object[] { this, lvi });
			else
				this.InviteRequestAddedEvent(this, lvi);
		}

		public event InviteRequestEventHandler InviteRequestRemovedEvent;
		/// <summary>
		/// Uses the same thread marshalling and skip rules as the added event.
		/// </summary>
		private void FireInviteRequestRemovedEvent(InviteRequestInfo lvi)
		{
			if (this.InviteRequestRemovedEvent == null || App.AppInstance == null)
				return;

			if (App.AppInstance.InvokeForm.InvokeRequired)
				App.AppInstance.InvokeForm.Invoke(this.InviteRequestRemovedEvent, new Object[] { this, lvi });
			else
				this.InviteRequestRemovedEvent(this, lvi);
		}
	}
}
