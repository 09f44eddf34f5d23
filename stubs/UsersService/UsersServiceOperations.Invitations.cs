// Stand-in for the users web service: invitations (by e-mail; the mailed code is the invitation's
// id, written to the log), answers to them, the invitation lists, and the requests a member who
// may not invite makes to the group's leaders; also the group e-mails and feedback it would have mailed.
using System;
using System.Collections.Generic;
using System.Linq;
using UsersServiceStub.Contract;

namespace UsersServiceStub
{
	public partial class UsersServiceOperations
	{
		InvitationRecord NewInvitation(GroupRecord g, AccountRecord inviter, string strEmail, string strMessage, string strSubject)
		{
			InvitationRecord inv = new InvitationRecord();
			inv.Id = Guid.NewGuid();
			inv.GroupId = g.Id;
			inv.InviterId = inviter.Id;
			inv.Email = strEmail.Trim();
			inv.Message = strMessage;
			inv.DateCreated = DateTime.UtcNow;
			inv.State = "Pending";
			D.Invitations.Add(inv);
			Log.Mail(inv.Email, String.IsNullOrEmpty(strSubject) ? inviter.Nickname + " invites you to the group " + g.Name : strSubject,
				(strMessage ?? "") + "\nInvitation code: " + inv.Id.ToString("N") + "\n(paste it in Invite Code, or the link form t=" + inv.Id.ToString("N") + ")");
			return inv;
		}

		GroupOpResCode InviteCore(UserID userId, string strPwordHash, GroupID groupId, string[] rgEmails, string strMessage, string strSubject)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(userId, strPwordHash, groupId.Value, false, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			List<string> emails = (rgEmails ?? new string[0]).Where(e => !String.IsNullOrWhiteSpace(e)).Select(e => e.Trim()).ToList();
			if (emails.Count == 0 || emails.Any(e => !e.Contains("@")))
				return GroupOpResCode.InvalidArguments;
			List<string> fresh = emails.Where(e => { AccountRecord x = FindAccountByEmail(e); return x == null || FindMembership(g.Id, x.Id) == null; }).ToList();
			if (fresh.Count == 0)
				return GroupOpResCode.AlreadyMember;
			if (MemberCount(g.Id) + fresh.Count > g.MaxMembers)
				return GroupOpResCode.Full;
			foreach (string strEmail in fresh)
			{
				if (CanLead(g, a.Id))
					NewInvitation(g, a, strEmail, strMessage, strSubject);
				else
				{
					// a member who does not lead asks the leaders to invite
					InviteRequestRecord r = new InviteRequestRecord();
					r.Id = D.NextRequestId++;
					r.GroupId = g.Id;
					r.RequesterId = a.Id;
					r.InviteeEmail = strEmail;
					r.Message = strMessage;
					r.DateCreated = DateTime.UtcNow;
					D.InviteRequests.Add(r);
					Log.Write("invitation request " + r.Id + ": user " + a.Id + " asks the leaders of group " + g.Id + " to invite " + strEmail);
				}
			}
			_store.Save();
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode InviteWithSubject(UserID userId, string strPwordHash, GroupID groupId, string[] rgEmails, string strMessage, string strSubject)
		{
			return InviteCore(userId, strPwordHash, groupId, rgEmails, strMessage, strSubject);
		}

		/// <summary>
		/// Invitations by code for the partner's friends (rgFIDs, partner ids): no mail is sent, the
		/// codes go back to the inviter to hand on; whoever holds a code may answer it.
		/// </summary>
		[SoapOperation]
		public GroupOpResCode JalvetraPreInvite(UserID userId, string strPwordHash, GroupID groupId, string[] rgFIDs, string strMessage, string strSubject, out string[] rgInviteCodes)
		{
			rgInviteCodes = new string[0];
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(userId, strPwordHash, groupId.Value, true, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			List<string> fids = (rgFIDs ?? new string[0]).Where(f => !String.IsNullOrWhiteSpace(f)).Select(f => f.Trim()).ToList();
			if (fids.Count == 0)
				return GroupOpResCode.InvalidArguments;
			if (MemberCount(g.Id) + fids.Count > g.MaxMembers)
				return GroupOpResCode.Full;
			List<string> codes = new List<string>();
			foreach (string strFid in fids)
			{
				InvitationRecord inv = new InvitationRecord { Id = Guid.NewGuid(), GroupId = g.Id, InviterId = a.Id, Email = JalvetraAddress + strFid, Message = strMessage, DateCreated = DateTime.UtcNow, State = "Pending" };
				D.Invitations.Add(inv);
				codes.Add(inv.Id.ToString("N"));
				Log.Write("invitation code " + inv.Id.ToString("N") + " for partner friend " + strFid + " to group " + g.Id + " (" + strSubject + ")");
			}
			rgInviteCodes = codes.ToArray();
			_store.Save();
			return GroupOpResCode.OK;
		}

		const string JalvetraAddress = "jalvetra:";

		[SoapOperation]
		public CreateMembershipResCode InvitationResponse(Guid guidInvite, UserID idUser, string strPwordHash, bool fAccepted, out GroupID idGroup)
		{
			idGroup = new GroupID(0);
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return CreateMembershipResCode.UnrecognizedUserName;
			if (!PasswordOk(a, strPwordHash))
				return CreateMembershipResCode.UnahuthorizedUser;
			InvitationRecord inv = D.Invitations.FirstOrDefault(i => i.Id == guidInvite);
			if (inv == null || inv.State != "Pending")
				return CreateMembershipResCode.InvalidInvite;
			GroupRecord g = FindGroup(inv.GroupId);
			if (g == null)
				return CreateMembershipResCode.UnrecognizedGroupId;
			idGroup = new GroupID(g.Id);
			// the invitation belongs to whoever holds its address
			AccountRecord holder = FindAccountByEmail(inv.Email);
			if (holder != null && holder.Id != a.Id)
				return CreateMembershipResCode.UnahuthorizedUser;
			if (FindAccount(inv.InviterId) == null)
				return CreateMembershipResCode.UnrecognizedInviter;
			if (FindMembership(g.Id, a.Id) != null)
			{
				inv.State = "Accepted";
				_store.Save();
				return CreateMembershipResCode.AlreadyMember;
			}
			if (!fAccepted)
			{
				inv.State = "Declined";
				_store.Save();
				Log.Write("user " + a.Id + " declined the invitation to group " + g.Id);
				return CreateMembershipResCode.OK;
			}
			if (MemberCount(g.Id) >= g.MaxMembers)
				return CreateMembershipResCode.GroupFull;
			if (holder == null && !inv.Email.StartsWith(JalvetraAddress))
				a.Emails.Add(inv.Email);
			inv.State = "Accepted";
			D.Memberships.Add(new MembershipRecord { UserId = a.Id, GroupId = g.Id, IsLeader = g.AllMembersLead, DateJoined = DateTime.UtcNow });
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			Log.Write("user " + a.Id + " joined group " + g.Id);
			return CreateMembershipResCode.OK;
		}

		/// <summary>
		/// The pending invitations addressed to the user (to one of its addresses, or to its partner
		/// id), in groups it is not in yet; idHost is the account's host, so the program can tell when
		/// the account has moved to another host. The program asks with fReceived false for its new
		/// invitations and keeps the ones it already knows itself, so both values list them all.
		/// </summary>
		GroupOpResCode InvitationsCore(UserID idUser, string strPwordHash, bool fReceived, string strPartnerAddress, out GroupInfo[] rgGroups, out UserInfoNew[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost)
		{
			rgGroups = new GroupInfo[0];
			rgInviters = new UserInfoNew[0];
			rgInvitations = new InvitationInfo[0];
			idHost = new HostID(0);
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return GroupOpResCode.UnrecognizedUserName;
			if (!PasswordOk(a, strPwordHash))
				return GroupOpResCode.UnahuthorizedUser;
			List<InvitationRecord> list = D.Invitations.Where(i => i.State == "Pending" && FindGroup(i.GroupId) != null
				&& (a.Emails.Any(e => SameEmail(e, i.Email)) || SameEmail(strPartnerAddress, i.Email)) && FindMembership(i.GroupId, a.Id) == null
				&& FindAccount(i.InviterId) != null).ToList();
			rgGroups = list.Select(i => ToGroupInfo(FindGroup(i.GroupId))).ToArray();
			rgInviters = list.Select(i => ToUserInfoNew(FindAccount(i.InviterId))).ToArray();
			rgInvitations = list.Select(i => new InvitationInfo { ID = i.Id, GroupID = new GroupID(i.GroupId), InviterID = new UserID(i.InviterId), Message = i.Message, DateCreated = i.DateCreated }).ToArray();
			idHost = new HostID(a.HostId);
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode GetInvitationsNE(UserID idUser, string strPwordHash, bool fReceived, out GroupInfo[] rgGroups, out UserInfoNew[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost)
		{
			return InvitationsCore(idUser, strPwordHash, fReceived, null, out rgGroups, out rgInviters, out rgInvitations, out idHost);
		}

		[SoapOperation]
		public GroupOpResCode GetJalvetraInvitations(UserID idUser, int jalvetraId, string strPwordHash, bool fReceived, out GroupInfo[] rgGroups, out UserInfoNew[] rgInviters, out InvitationInfo[] rgInvitations, out HostID idHost)
		{
			return InvitationsCore(idUser, strPwordHash, fReceived, JalvetraAddress + jalvetraId, out rgGroups, out rgInviters, out rgInvitations, out idHost);
		}

		[SoapOperation]
		public GroupOpResCode GetInviteRequests(UserID idUser, string strPwordHash, out InvitationRequestInfo[] rgRequests)
		{
			rgRequests = new InvitationRequestInfo[0];
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return GroupOpResCode.UnrecognizedUserName;
			if (!PasswordOk(a, strPwordHash))
				return GroupOpResCode.UnahuthorizedUser;
			rgRequests = D.InviteRequests.Where(r => { GroupRecord g = FindGroup(r.GroupId); return g != null && CanLead(g, a.Id); })
				.Select(r => new InvitationRequestInfo { ID = r.Id, GroupID = new GroupID(r.GroupId), RequesterID = new UserID(r.RequesterId), Message = r.Message, strInviteeEmail = r.InviteeEmail, DateCreated = r.DateCreated })
				.ToArray();
			return GroupOpResCode.OK;
		}

		GroupOpResCode RequestResponseCore(UserID idUser, string strPwordHash, int idRequest, RequestResponse responseType, string strMessage)
		{
			InviteRequestRecord r = D.InviteRequests.FirstOrDefault(x => x.Id == idRequest);
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, r != null ? r.GroupId : 0, true, out a, out g);
			if (res != GroupOpResCode.OK)
				return r == null && res == GroupOpResCode.UnrecognizedGroupId ? GroupOpResCode.InvalidArguments : res;
			AccountRecord requester = FindAccount(r.RequesterId);
			switch (responseType)
			{
				case RequestResponse.Accept:
					if (MemberCount(g.Id) >= g.MaxMembers)
						return GroupOpResCode.Full;
					D.InviteRequests.Remove(r);
					NewInvitation(g, requester ?? a, r.InviteeEmail, r.Message, null);
					break;
				case RequestResponse.Reject:
					D.InviteRequests.Remove(r);
					if (requester != null)
						Log.Mail(DefaultEmail(requester), "Your invitation of " + r.InviteeEmail + " to " + g.Name + " was not approved", strMessage);
					break;
				case RequestResponse.MoreInfo:
					if (requester != null)
						Log.Mail(DefaultEmail(requester), "A leader of " + g.Name + " asks about your invitation of " + r.InviteeEmail, strMessage);
					break;
			}
			_store.Save();
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode InviteRequestResponse2(UserID idUser, string strPwordHash, InvitationRequestInfo request, RequestResponse responseType, string strMessage)
		{
			if (request == null)
				return GroupOpResCode.InvalidArguments;
			return RequestResponseCore(idUser, strPwordHash, request.ID, responseType, strMessage);
		}

		[SoapOperation]
		public GroupOpResCode WebInviteRequestResponse(UserID idUser, string strPwordHash, WebInvitationRequestInfo webRequest, RequestResponse responseType, string strMessage)
		{
			if (webRequest == null)
				return GroupOpResCode.InvalidArguments;
			return RequestResponseCore(idUser, strPwordHash, webRequest.ID, responseType, strMessage);
		}

		GroupOpResCode GroupEmailCore(UserID idUser, string strPwordHash, string strSubject, string strMessage, GroupID idGroup, int[] arIdUsers)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, idGroup.Value, false, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			List<int> to = arIdUsers == null || arIdUsers.Length == 0
				? D.Memberships.Where(m => m.GroupId == g.Id && m.UserId != a.Id).Select(m => m.UserId).ToList()
				: arIdUsers.Distinct().ToList();
			if (to.Any(id => FindMembership(g.Id, id) == null))
				return GroupOpResCode.InvalidArguments;
			MessageRecord msg = new MessageRecord { Kind = "GroupEmail", FromUserId = a.Id, GroupId = g.Id, Subject = strSubject, Text = strMessage, Date = DateTime.UtcNow };
			foreach (int id in to)
			{
				string strEmail = DefaultEmail(FindAccount(id));
				msg.To.Add(strEmail);
				Log.Mail(strEmail, "[" + g.Name + "] " + strSubject, "From " + a.Nickname + ":\n" + strMessage);
			}
			D.Messages.Add(msg);
			_store.Save();
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode SendGroupEmail2(UserID idUser, string strPwordHash, string strSubject, string strMessage, GroupID idGroup, int[] arIdUsers, int emailFlags)
		{
			return GroupEmailCore(idUser, strPwordHash, strSubject, strMessage, idGroup, arIdUsers);
		}

		GroupOpResCode TellFriendsCore(UserID idUser, string strPwordHash, string strSubject, string strMessage, string[] rgEmails, int[] rgFileIds)
		{
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return GroupOpResCode.UnrecognizedUserName;
			if (!PasswordOk(a, strPwordHash))
				return GroupOpResCode.UnahuthorizedUser;
			List<string> emails = (rgEmails ?? new string[0]).Where(e => !String.IsNullOrWhiteSpace(e)).Select(e => e.Trim()).ToList();
			if (emails.Count == 0 || emails.Any(e => !e.Contains("@")))
				return GroupOpResCode.InvalidArguments;
			MessageRecord msg = new MessageRecord { Kind = "TellFriends", FromUserId = a.Id, To = emails, Subject = strSubject, Text = strMessage, Date = DateTime.UtcNow };
			foreach (string strEmail in emails)
				Log.Mail(strEmail, strSubject, strMessage + (rgFileIds != null && rgFileIds.Length > 0 ? "\n(files " + String.Join(",", rgFileIds) + " of user " + a.Id + ")" : ""));
			D.Messages.Add(msg);
			_store.Save();
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode TellFriendsWithThumbnails(UserID idUser, string strPwordHash, string strSubject, string strMessage, string[] rgEmails, int mediaOwnerId, int[] rgFileIds)
		{
			return TellFriendsCore(idUser, strPwordHash, strSubject, strMessage, rgEmails, rgFileIds);
		}

		[SoapOperation]
		public bool NewFeedback(UserID idUser, string strEmail, string strName, string strSubject, string strFeedback, TargetMailBin mailbin)
		{
			D.Messages.Add(new MessageRecord { Kind = "Feedback." + mailbin, FromUserId = idUser.Value, To = new List<string> { mailbin.ToString() }, Subject = strSubject, Text = "From " + strName + " <" + strEmail + ">\n" + strFeedback, Date = DateTime.UtcNow });
			_store.Save();
			Log.Write("feedback (" + mailbin + ") from " + strName + " <" + strEmail + ">: " + strSubject);
			return true;
		}

		/// <summary>
		/// The site's "what's new" message for a user: the newest message of kind "WhatsNew" in the store
		/// addressed to everyone (no To) or to the user's id; Unknown when there is none.
		/// </summary>
		[SoapOperation]
		public OpResCode GetPriterenMessage(UserID idUser, out GrouperMessageInfo info)
		{
			info = null;
			if (FindAccount(idUser.Value) == null)
				return OpResCode.UnrecognizedUser;
			MessageRecord m = D.Messages.Where(x => x.Kind == "WhatsNew" && (x.To.Count == 0 || x.To.Contains(idUser.Value.ToString())))
				.OrderByDescending(x => x.Date).FirstOrDefault();
			if (m == null)
				return OpResCode.Unknown;
			info = new GrouperMessageInfo();
			info.Title = m.Subject;
			info.Text = m.Text;
			return OpResCode.OK;
		}
	}
}
