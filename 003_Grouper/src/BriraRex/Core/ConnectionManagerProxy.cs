/*
 * Each service call opens its own UsersService from the ConnectionManager in a using block, makes
 * one request and hands back the service's result code. Four exception types (WebException,
 * SoapException, IOException, InvalidOperationException) count as an unreachable service: they
 * become the method's NetworkError code, false, or Unknown for InvitationResponse. Any other
 * exception is rethrown unchanged. When the service answers OK, several methods then update the
 * ConnectionManager's local users and groups, and some raise UserProfileChanged. Because the local
 * change always comes after the service's OK, a refused or failed request leaves local state as it
 * was.
 */
using System;
using System.Collections;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;

using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.WebServiceClientUtils;

namespace BriraRex.Core
{
	/// <summary>
	/// The screens' way to the ConnectionManager and the users web service. Each account and group
	/// operation goes to the service; the network objects it returns (users, groups) are made and
	/// kept by the ConnectionManager. A service that cannot be reached gives NetworkError.
	/// </summary>
	public class ConnectionManagerProxy
	{
		/// <summary>
		/// The single manager that every member uses; it is set only by the constructor.
		/// </summary>
		private ConnectionManager _cm;

		public ConnectionManagerProxy(ConnectionManager cm)
		{
			_cm = cm;
		}

		/// <summary>
		/// Gives callers the wrapped manager itself, for work this class does not pass through.
		/// </summary>
		public ConnectionManager ConnectionManager
		{
			get { return _cm; }
		}

		/// <summary>
		/// This and the next two properties read the manager's current value on every get; nothing
		/// is cached here.
		/// </summary>
		public Host Host
		{
			get { return _cm.Host; }
		}

		public int BoundPort
		{
			get { return _cm.BoundPort; }
		}

		public DateTime ServerTime
		{
			get { return _cm.ServerTime; }
		}

		#region Lookups
		/// <summary>
		/// The lookups and downloads go straight to the manager without calling the service, so no
		/// exception is mapped here.
		/// </summary>
		public User GetUser(UserID id)
		{
			return _cm.GetUser(id);
		}

		public Group GetGroup(GroupID id)
		{
			return _cm.GetGroup(id);
		}

		public Host GetHost(HostID id)
		{
			return _cm.GetHost(id);
		}

		public void StartDownload(Host host, Router router, XmlDocument doc, ConnectionManager.DownloadPriority priority)
		{
			_cm.StartDownload(host, router, doc, priority);
		}

		public void StartDownload(Host host, Group group, XmlDocument doc)
		{
			// A Router is built around the group, and the download always runs at Normal priority.
			_cm.StartDownload(host, new Router(group), doc, ConnectionManager.DownloadPriority.Normal);
		}
		#endregion

		/// <summary>
		/// True when the call failed because the service could not be reached or answered with a
		/// transport error rather than a result code.
		/// </summary>
		private static bool IsNetworkFailure(Exception excp)
		{
			// `is` also matches subclasses: a FileNotFoundException counts as an IOException and
			// an ObjectDisposedException as an InvalidOperationException, so both count as network
			// failures.
			return excp is WebException || excp is SoapException || excp is System.IO.IOException
				|| excp is InvalidOperationException;
		}

		#region Accounts
		public LoginValidAccountResCode LoginAccount(string strEmail, string strPwordHash, out User user,
			out UserEmailsInfo uei, out short nMaxGroups, out short nMaxMembers)
		{
			// C# requires out parameters to be set on every path, including the early NetworkError
			// return, so they get empty values first.
			user = null;
			uei = null;
			nMaxGroups = 0;
			nMaxMembers = 0;

			UserInfoNew ui;
			LoginValidAccountResCode res;
			try
			{
				// The service object is disposed after this one call; every operation below makes
				// a new one.
				using (UsersService us = _cm.GetUsersService())
					res = us.LoginValidAccount(strEmail, strPwordHash, out ui, out uei, out nMaxGroups, out nMaxMembers);
			}
			catch (Exception excp)
			{
				// A bare throw keeps the original stack trace for failures that are not network
				// failures.
				if (!IsNetworkFailure(excp))
					throw;
				return LoginValidAccountResCode.NetworkError;
			}

			// Example: the service answers OK but ui.HostID differs from the local host, so
			// HostMismatch is returned, user stays null, and uei, nMaxGroups and nMaxMembers keep
			// the values the service sent.
			if (res == LoginValidAccountResCode.OK)
			{
				// A user hosted elsewhere cannot sign in here until the host is transferred.
				if (ui.HostID != _cm.Host.ID)
					return LoginValidAccountResCode.HostMismatch;
				// The manager registers the signed-in user and returns the User object that
				// callers receive.
				user = _cm.AddLocalUser(ui);
			}
			return res;
		}

		public CreateAccountResCode CreateAccount(AccountCreationInfo info, out User user, out int nInvites)
		{
			user = null;
			nInvites = 0;

			// The caller's info object is changed in place, and App.AppInstance.HostSettings must
			// already be loaded before this call.
			info.IdHost = _cm.Host.ID;
			info.Key = App.AppInstance.HostSettings.Key;

			UserInfo ui;
			CreateAccountResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.CreateAccount2(info, out ui, out nInvites);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return CreateAccountResCode.NetworkError;
			}

			// AddLocalUser takes a UserInfoNew, so the UserInfo the service returns is copied
			// field by field.
			if (res == CreateAccountResCode.OK && ui != null)
			{
				UserInfoNew uin = new UserInfoNew();
				uin.ID = ui.ID;
				uin.HostID = ui.HostID;
				uin.Nickname = ui.Nickname;
				uin.FirstName = ui.FirstName;
				uin.LastName = ui.LastName;
				// The email hash is computed here from UserName; UserInfo has no hash to copy.
				uin.EmailHash = HashUtils.GetEmailHash(ui.UserName);
				uin.Gender = ui.Gender;
				uin.Age = ui.Age;
				uin.EmailList = ui.EmailList;
				uin.ProfilePath = ui.ProfilePath;
				uin.ImageType = ui.ImageType;
				uin.Listed = ui.Listed;
				uin.PersonalQuote = ui.PersonalQuote;
				uin.EmailSettings = ui.EmailSettings;
				uin.DateCreated = ui.DateCreated;
				user = _cm.AddLocalUser(uin);
			}
			return res;
		}

		public VerifyEmailResCode VerifyEmailAddress(string strEmail, bool fAdditionalEmail, out bool fAccountExists)
		{
			fAccountExists = false;
			try
			{
				// A return inside the using block still disposes the service before the value
				// reaches the caller.
				using (UsersService us = _cm.GetUsersService())
					return us.VerifyEmailAddress(strEmail, fAdditionalEmail, out fAccountExists);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return VerifyEmailResCode.NetworkError;
			}
		}

		public GetEmailResCode GetEmailsInfo(Guid[] rgTokens, out EmailsInfo info)
		{
			info = null;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.GetEmailsInfo(rgTokens, out info);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GetEmailResCode.NetworkError;
			}
		}

		public AddEmailAddressResCode AddEmailAddress(User user, string strPwordHash, Guid idToken, bool fDefault, out string strEmail)
		{
			strEmail = null;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.AddEmailAddress(user.ID, strPwordHash, idToken, fDefault, out strEmail);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return AddEmailAddressResCode.NetworkError;
			}
		}

		public OpResCode ChangePassword(UserID idUser, string strPwordHash, string strNewPassword, string strNewPwordHash)
		{
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.ChangePassword(idUser, strPwordHash, strNewPassword, strNewPwordHash);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return OpResCode.NetworkError;
			}
		}

		public AccountOpResCode TransferHost(string strEmail, string strPwordHash, HostID idHost, string strKey, out HostID idHostOld)
		{
			// HostID is given its default value, so the out parameter is set if the call fails.
			idHostOld = default(HostID);
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.TransferHost(strEmail, strPwordHash, idHost, strKey, out idHostOld);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return AccountOpResCode.NetworkError;
			}
		}

		/// <summary>
		/// Sends the new profile; on success the local user object takes it, the other online members
		/// of its groups are told, and the screens hear of it through UserProfileChanged.
		/// </summary>
		public OpResCode UpdateUserProfile(User user, string strPwordHash, UserInfoNew ui, string strEmail)
		{
			OpResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.UpdateUserProfileNE(user.ID, strPwordHash, ui, strEmail);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return OpResCode.NetworkError;
			}
			// The local copy and listeners are updated only after the service has stored the
			// profile.
			if (res == OpResCode.OK)
			{
				// false: unlike SetUserImageType, a plain profile update never marks the picture
				// to be fetched again.
				_cm.ChangeUserProfile(user, ui, false);
				App.AppInstance.FireUserProfileChanged(user, null);
			}
			return res;
		}

		public OpResCode GetAdvancedUserProfile(User user, string strPwordHash, out AdvancedUserInfo aui)
		{
			aui = null;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.GetAdvancedUserProfile(user.ID, strPwordHash, out aui);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return OpResCode.NetworkError;
			}
		}

		public OpResCode SetAdvancedUserProfile(User user, string strPwordHash, AdvancedUserInfo aui)
		{
			OpResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.SetAdvancedUserProfile(user.ID, strPwordHash, aui);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return OpResCode.NetworkError;
			}
			// Only the event is raised here; the advanced profile is not passed to the manager's
			// user object.
			if (res == OpResCode.OK)
				App.AppInstance.FireUserProfileChanged(user, null);
			return res;
		}

		public bool SetUserImageType(User user, string strPwordHash, string strEmail, int nImageType)
		{
			try
			{
				using (UsersService us = _cm.GetUsersService())
					if (us.SetUserImageType(user.ID, strPwordHash, nImageType) != OpResCode.OK)
						return false;
				// the other online members of the user's groups hear of the new picture too (-1:
				// uploaded anew, to be fetched again), and the screens through UserProfileChanged
				UserInfoNew ui = user.GetUserInfo();
				// The user's current info is copied and only the image type is changed before it
				// goes to the manager.
				ui.ImageType = nImageType;
				_cm.ChangeUserProfile(user, ui, nImageType == -1);
				App.AppInstance.FireUserProfileChanged(user, null);
				return true;
			}
			catch (Exception excp)
			{
				// This catch also covers the local updates above, so one of the four network
				// failure types thrown there also gives false after the service has already
				// accepted the change.
				if (!IsNetworkFailure(excp))
					throw;
				return false;
			}
		}

		public bool UploadUserFile(User user, string strPwordHash, string strFileName, byte[] rgb)
		{
			try
			{
				// Every code other than OK, and every network failure, come back alike as false.
				using (UsersService us = _cm.GetUsersService())
					return us.UploadUserFile(user.ID, strPwordHash, strFileName, rgb) == OpResCode.OK;
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return false;
			}
		}

		public bool NewFeedback(UserID idUser, string strEmail, string strName, string strSubject, string strFeedback, TargetMailBin mailbin)
		{
			try
			{
				// The service's own true or false is passed through unchanged.
				using (UsersService us = _cm.GetUsersService())
					return us.NewFeedback(idUser, strEmail, strName, strSubject, strFeedback, mailbin);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return false;
			}
		}

		/// <summary>
		/// The service's message for the user (what's new), shown on the what's new billboard.
		/// </summary>
		public OpResCode GetGrouperMessage(UserID idUser, out GrouperMessageInfo info)
		{
			info = null;
			try
			{
				// The service method is called as named; on a network failure info stays null.
				using (UsersService us = _cm.GetUsersService())
					return us.GetPriterenMessage(idUser, out info);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return OpResCode.NetworkError;
			}
		}
		#endregion

		#region Groups
		/// <summary>
		/// Creates the group on the service; on success group is the new group, with the user as
		/// its creator, already known to the ConnectionManager.
		/// </summary>
		public CreateGroupResCode CreateGroup(User user, string strPwordHash, string strName, string strDescription,
			bool fListed, out Group group)
		{
			group = null;

			// The group info is built locally; its ID and dates can only be filled in once the
			// service has assigned them.
			GroupInfo gi = new GroupInfo();
			gi.CreatorID = user.ID;
			gi.Name = strName;
			gi.Description = strDescription;
			gi.Listed = fListed;

			GroupID idGroup;
			DateTime dateCreated;
			CreateGroupResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.CreateGroup1(user.ID, strPwordHash, gi, out idGroup, out dateCreated);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return CreateGroupResCode.NetworkError;
			}

			if (res == CreateGroupResCode.OK)
			{
				// The service's creation time is used for both created and modified, so a new
				// group has DateModified equal to DateCreated.
				gi.ID = idGroup;
				gi.DateCreated = dateCreated;
				gi.DateModified = dateCreated;
				// The manager records the new group with user as its creator and returns the Group
				// object that is handed out.
				group = _cm.AddGroup(user, gi);
			}
			return res;
		}

		public GroupOpResCode UpdateGroupProfile(User user, string strPwordHash, GroupInfo gi)
		{
			try
			{
				// On OK nothing local changes here; the manager's group object keeps its old
				// profile.
				using (UsersService us = _cm.GetUsersService())
					return us.UpdateGroupProfile(user.ID, strPwordHash, gi);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
		}

		public GroupOpResCode DeleteGroup(User user, string strPwordHash, Group group, string strReason)
		{
			GroupOpResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.DeleteGroup(user.ID, strPwordHash, group.ID, strReason);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
			// The manager drops the group only after the service has deleted it.
			if (res == GroupOpResCode.OK)
				_cm.DeleteGroup(group, user);
			return res;
		}

		public GroupOpResCode LeaveGroup(Group group, User user, string strPwordHash, string strReason)
		{
			GroupOpResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.LeaveGroup(group.ID, user.ID, strPwordHash, strReason);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
			if (res == GroupOpResCode.OK)
			{
				// The user is first removed as a member of the group, then the group itself leaves
				// the manager's set.
				_cm.RemoveMembers(group, new User[] { user });
				_cm.RemoveGroup(group);
			}
			return res;
		}

		public GroupOpResCode RemoveMembers(Group group, User user, string strPwordHash, ICollection members, string strReason)
		{
			// IDs are taken in the collection's enumeration order. An empty collection sends an
			// empty array, and an item that is not a User makes the foreach throw
			// InvalidCastException.
			UserID[] rgIds = new UserID[members.Count];
			int i = 0;
			foreach (User member in members)
				rgIds[i++] = member.ID;

			GroupOpResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.RemoveMembers(group.ID, user.ID, strPwordHash, rgIds, strReason);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
			// The manager gets the original User collection, not the ID array.
			if (res == GroupOpResCode.OK)
				_cm.RemoveMembers(group, members);
			return res;
		}

		public GroupOpResCode ChangeMembershipLeaders(Group group, User user, string strPwordHash, ICollection members, bool fLeader)
		{
			UserID[] rgIds = new UserID[members.Count];
			int i = 0;
			foreach (User member in members)
				rgIds[i++] = member.ID;

			GroupOpResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.ChangeMembershipLeaders(group.ID, user.ID, strPwordHash, rgIds, fLeader);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
			// Leader status changes locally only for the members the service accepted as a whole
			// with OK.
			if (res == GroupOpResCode.OK)
				_cm.ChangeMembershipLeaders(group, members, fLeader);
			return res;
		}

		public bool SetGroupImageType(User user, string strPwordHash, Group group, int nImageType)
		{
			try
			{
				using (UsersService us = _cm.GetUsersService())
					if (us.SetGroupImageType(user.ID, strPwordHash, group.ID, nImageType) != OpResCode.OK)
						return false;
				// the group's other online members' programs hear of the new picture too (-1: uploaded
				// anew, to be fetched again)
				GroupInfo gi = group.GetGroupInfo();
				// Unlike SetUserImageType, no UserProfileChanged event is raised for a group
				// picture.
				gi.ImageType = nImageType;
				_cm.ChangeGroupProfile(user, group, gi, nImageType == -1);
				return true;
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return false;
			}
		}

		public bool UploadGroupFile(User user, string strPwordHash, Group group, string strFileName, byte[] rgb)
		{
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.UploadGroupFile(user.ID, strPwordHash, group.ID, strFileName, rgb) == OpResCode.OK;
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return false;
			}
		}

		/// <summary>
		/// Needs no signed-in user; only the address is sent.
		/// </summary>
		public GroupOpResCode EmailPassword(string strEmail)
		{
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.EmailPassword(strEmail);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
		}

		public GroupOpResCode SendGroupEmail(User user, string strPwordHash, string strSubject, string strMessage,
			Group group, int[] rgIdUsers, int nEmailFlags)
		{
			try
			{
				// rgIdUsers and nEmailFlags go to the service as given, without being checked
				// here.
				using (UsersService us = _cm.GetUsersService())
					return us.SendGroupEmail2(user.ID, strPwordHash, strSubject, strMessage, group.ID, rgIdUsers, nEmailFlags);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
		}
		#endregion

		#region Invitations
		public GroupOpResCode Invite(User user, string strPwordHash, GroupID idGroup, string[] rgEmails, string strMessage, string strSubject)
		{
			try
			{
				// The service takes the message before the subject, the reverse of this method's
				// parameter order.
				using (UsersService us = _cm.GetUsersService())
					return us.InviteWithSubject(user.ID, strPwordHash, idGroup, rgEmails, strMessage, strSubject);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
		}

		public GroupOpResCode JalvetraInvite(User user, string strPwordHash, GroupID idGroup, string[] rgFriendIds,
			string strMessage, string strSubject, out string[] rgInviteCodes)
		{
			// On a network failure rgInviteCodes stays null, so callers must check the result
			// before reading the codes.
			rgInviteCodes = null;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.JalvetraPreInvite(user.ID, strPwordHash, idGroup, rgFriendIds, strMessage, strSubject, out rgInviteCodes);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				return GroupOpResCode.NetworkError;
			}
		}

		/// <summary>
		/// Accepts or declines an invitation; an accepted one gives the group joined.
		/// </summary>
		public CreateMembershipResCode InvitationResponse(Guid idInvite, User user, string strPwordHash, bool fAccepted, out Group group)
		{
			group = null;
			GroupID idGroup;
			CreateMembershipResCode res;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					res = us.InvitationResponse(idInvite, user.ID, strPwordHash, fAccepted, out idGroup);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				// A network failure here is reported as CreateMembershipResCode.Unknown, not as a
				// NetworkError code.
				return CreateMembershipResCode.Unknown;
			}
			// group is set only for an accepted invitation the service confirmed; a decline
			// answered OK still leaves it null.
			if (res == CreateMembershipResCode.OK && fAccepted)
				group = _cm.GetGroupLayout(idGroup);
			return res;
		}

		/// <summary>
		/// The requests to join the groups the user leads. fSilent keeps a failure from being
		/// shown to the user.
		/// </summary>
		public GroupOpResCode GetInviteRequests(User user, string strPwordHash, out InvitationRequestInfo[] rgRequests, bool fSilent)
		{
			rgRequests = null;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.GetInviteRequests(user.ID, strPwordHash, out rgRequests);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				// With fSilent false, a network failure is also shown as status text under the
				// invites popup flag before returning.
				if (!fSilent)
					App.StatusText("Invitation requests could not be read: the Grouper server is not reachable.", Grouper.Sharing.PopupFlags.Invites);
				return GroupOpResCode.NetworkError;
			}
		}

		public GroupOpResCode InviteRequestResponse(UserID idUser, string strPwordHash, int idRequest,
			RequestResponse response, string strMessage, bool fSilent)
		{
			// Only the request ID is filled in; the service gets every other field at its default
			// value.
			InvitationRequestInfo request = new InvitationRequestInfo();
			request.ID = idRequest;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.InviteRequestResponse2(idUser, strPwordHash, request, response, strMessage);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				if (!fSilent)
					App.StatusText("The answer could not be sent: the Grouper server is not reachable.", Grouper.Sharing.PopupFlags.Invites);
				return GroupOpResCode.NetworkError;
			}
		}

		public GroupOpResCode WebInviteRequestResponse(UserID idUser, string strPwordHash, int idRequest,
			RequestResponse response, string strMessage, bool fSilent)
		{
			// Built the same way as in InviteRequestResponse, but with the web request type and
			// the service's web method.
			WebInvitationRequestInfo request = new WebInvitationRequestInfo();
			request.ID = idRequest;
			try
			{
				using (UsersService us = _cm.GetUsersService())
					return us.WebInviteRequestResponse(idUser, strPwordHash, request, response, strMessage);
			}
			catch (Exception excp)
			{
				if (!IsNetworkFailure(excp))
					throw;
				if (!fSilent)
					App.StatusText("The answer could not be sent: the Grouper server is not reachable.", Grouper.Sharing.PopupFlags.Invites);
				return GroupOpResCode.NetworkError;
			}
		}
		#endregion
	}
}
