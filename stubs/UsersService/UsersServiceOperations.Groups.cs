// Stand-in for the users web service: group operations (create, edit the profile, leaders, remove
// members, leave, delete, group picture) with the checks a real server makes.
using System;
using System.Linq;
using Grouper.WebServiceClientUtils;
using UsersServiceStub.Contract;

namespace UsersServiceStub
{
	public partial class UsersServiceOperations
	{
		CreateGroupResCode CreateGroupCore(UserID idUser, string strPwordHash, GroupInfo gi, out GroupID idGroup, out DateTime dateCreated)
		{
			idGroup = new GroupID(0);
			dateCreated = DateTime.MinValue;
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return CreateGroupResCode.UnrecognizedUserName;
			if (!PasswordOk(a, strPwordHash))
				return CreateGroupResCode.UnahuthorizedUser;
			string strName = (gi.Name ?? "").Trim();
			if (strName.Length == 0)
				return CreateGroupResCode.InvalidArguments;
			if (D.Groups.Any(g => !g.Deleted && String.Equals(g.Name, strName, StringComparison.OrdinalIgnoreCase)))
				return CreateGroupResCode.GroupExists;
			if (D.Memberships.Count(m => m.UserId == a.Id && FindGroup(m.GroupId) != null) >= MaxGroupsPerUser)
				return CreateGroupResCode.CapReached;

			GroupRecord g2 = new GroupRecord();
			g2.Id = D.NextUserOrGroupId();
			g2.CreatorId = a.Id;
			g2.Name = strName;
			g2.Description = gi.Description;
			g2.Key = NewKey();
			g2.Listed = gi.Listed;
			g2.RequestQuestion = gi.RequestQuestion;
			g2.Category = gi.Category;
			g2.SubCategory = gi.SubCategory;
			g2.AllMembersLead = gi.AllMembersLead;
			g2.MaxMembers = gi.MaxMembers > 0 ? Math.Min(gi.MaxMembers, (int)MaxMembersPerGroup) : MaxMembersPerGroup;
			g2.DateCreated = g2.DateModified = DateTime.UtcNow;
			D.Groups.Add(g2);
			D.Memberships.Add(new MembershipRecord { UserId = a.Id, GroupId = g2.Id, IsLeader = true, DateJoined = g2.DateCreated });
			_store.Save();
			Log.Write("group " + g2.Id + " \"" + g2.Name + "\" created by user " + a.Id);
			idGroup = new GroupID(g2.Id);
			dateCreated = g2.DateCreated;
			return CreateGroupResCode.OK;
		}

		[SoapOperation]
		public CreateGroupResCode CreateGroup1(UserID idUser, string strPwordHash, GroupInfo gi, out GroupID idGroup, out DateTime dateCreated)
		{
			if (gi == null)
			{
				idGroup = new GroupID(0);
				dateCreated = DateTime.MinValue;
				return CreateGroupResCode.InvalidArguments;
			}
			return CreateGroupCore(idUser, strPwordHash, gi, out idGroup, out dateCreated);
		}

		/// <summary>
		/// The common checks of an operation on a group by one of its leaders (leader=false: by a member).
		/// </summary>
		GroupOpResCode CheckGroupOp(UserID idUser, string strPwordHash, int idGroup, bool fLeader, out AccountRecord a, out GroupRecord g)
		{
			g = null;
			a = FindAccount(idUser.Value);
			if (a == null)
				return GroupOpResCode.UnrecognizedUserName;
			if (!PasswordOk(a, strPwordHash))
				return GroupOpResCode.UnahuthorizedUser;
			g = FindGroup(idGroup);
			if (g == null)
				return GroupOpResCode.UnrecognizedGroupId;
			if (fLeader ? !CanLead(g, a.Id) : FindMembership(g.Id, a.Id) == null)
				return GroupOpResCode.UnahuthorizedUser;
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode UpdateGroupProfile(UserID idUser, string strPwordHash, GroupInfo gi)
		{
			if (gi == null)
				return GroupOpResCode.InvalidArguments;
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, gi.ID.Value, true, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			string strName = (gi.Name ?? "").Trim();
			if (strName.Length == 0 || D.Groups.Any(x => !x.Deleted && x.Id != g.Id && String.Equals(x.Name, strName, StringComparison.OrdinalIgnoreCase)))
				return GroupOpResCode.InvalidArguments;
			if (gi.MaxMembers > 0 && gi.MaxMembers < MemberCount(g.Id))
				return GroupOpResCode.Full;
			g.Name = strName;
			g.Description = gi.Description;
			g.Listed = gi.Listed;
			g.RequestQuestion = gi.RequestQuestion;
			g.Category = gi.Category;
			g.SubCategory = gi.SubCategory;
			g.AllMembersLead = gi.AllMembersLead;
			if (gi.MaxMembers > 0)
				g.MaxMembers = Math.Min(gi.MaxMembers, (int)MaxMembersPerGroup);
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			Log.Write("group " + g.Id + " profile updated by user " + a.Id);
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode ChangeMembershipLeaders(GroupID idGroup, UserID idUser, string strPwordHash, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)] UserID[] rgMembers, bool fLeader)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, idGroup.Value, true, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			if (rgMembers == null || rgMembers.Length == 0 || rgMembers.Any(u => FindMembership(g.Id, u.Value) == null))
				return GroupOpResCode.InvalidArguments;
			foreach (UserID u in rgMembers)
				FindMembership(g.Id, u.Value).IsLeader = fLeader;
			if (!D.Memberships.Any(m => m.GroupId == g.Id && m.IsLeader))
			{
				// a group keeps at least one leader
				foreach (UserID u in rgMembers)
					FindMembership(g.Id, u.Value).IsLeader = true;
				return GroupOpResCode.InvalidArguments;
			}
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode RemoveMembers(GroupID idGroup, UserID idUser, string strPwordHash, [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable = false)] UserID[] rgMembers, string strReason)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, idGroup.Value, true, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			if (rgMembers == null || rgMembers.Length == 0 || rgMembers.Any(u => u.Value == a.Id || FindMembership(g.Id, u.Value) == null))
				return GroupOpResCode.InvalidArguments;
			foreach (UserID u in rgMembers)
			{
				D.Memberships.Remove(FindMembership(g.Id, u.Value));
				AccountRecord removed = FindAccount(u.Value);
				if (removed != null)
					Log.Mail(DefaultEmail(removed), "You were removed from " + g.Name, strReason);
			}
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode LeaveGroup(GroupID idGroup, UserID idUser, string strPwordHash, string strReason)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, idGroup.Value, false, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			D.Memberships.Remove(FindMembership(g.Id, a.Id));
			AccountRecord creator = FindAccount(g.CreatorId);
			if (creator != null && creator.Id != a.Id)
				Log.Mail(DefaultEmail(creator), a.Nickname + " left " + g.Name, strReason);
			if (MemberCount(g.Id) == 0)
				g.Deleted = true;
			else if (!D.Memberships.Any(m => m.GroupId == g.Id && m.IsLeader))
				D.Memberships.Where(m => m.GroupId == g.Id).OrderBy(m => m.DateJoined).First().IsLeader = true;
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			Log.Write("user " + a.Id + " left group " + g.Id + (g.Deleted ? " (group now empty and removed)" : ""));
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode DeleteGroup(UserID idUser, string strPwordHash, GroupID idGroup, string strReason)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, idGroup.Value, true, out a, out g);
			if (res != GroupOpResCode.OK)
				return res;
			foreach (MembershipRecord m in D.Memberships.Where(m => m.GroupId == g.Id && m.UserId != a.Id).ToList())
			{
				AccountRecord member = FindAccount(m.UserId);
				if (member != null)
					Log.Mail(DefaultEmail(member), "Group " + g.Name + " was deleted", strReason);
			}
			D.Memberships.RemoveAll(m => m.GroupId == g.Id);
			D.InviteRequests.RemoveAll(r => r.GroupId == g.Id);
			g.Deleted = true;
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			Log.Write("group " + g.Id + " deleted by user " + a.Id);
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public OpResCode UploadGroupFile(UserID idUser, string strPasswordHash, GroupID idGroup, string strFileName, [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] rgb)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPasswordHash, idGroup.Value, true, out a, out g);
			if (res == GroupOpResCode.UnrecognizedUserName)
				return OpResCode.UnrecognizedUser;
			if (res != GroupOpResCode.OK)
				return OpResCode.UnahuthorizedUser;
			if (SaveUploadedFile(Profiles.GetGroupProfilePath(g.Id), strFileName, rgb) == null)
				return OpResCode.InternalServerError;
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			return OpResCode.OK;
		}

		[SoapOperation]
		public OpResCode SetGroupImageType(UserID idUser, string strPwordHash, GroupID idGroup, int nImageType)
		{
			AccountRecord a;
			GroupRecord g;
			GroupOpResCode res = CheckGroupOp(idUser, strPwordHash, idGroup.Value, true, out a, out g);
			if (res == GroupOpResCode.UnrecognizedUserName)
				return OpResCode.UnrecognizedUser;
			if (res != GroupOpResCode.OK)
				return OpResCode.UnahuthorizedUser;
			g.ImageType = nImageType;
			g.DateModified = DateTime.UtcNow;
			_store.Save();
			return OpResCode.OK;
		}
	}
}
