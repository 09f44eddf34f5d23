// Stand-in for the users web service: the SOAP operations the program calls, with the parameter
// names, types and result codes of its proxy (Grouper.Network.UsersService.UsersService). This file
// holds the shared checks and conversions and the account operations; the host, group, invitation
// and message operations are in the UsersServiceOperations.*.cs files beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Grouper.WebServiceClientUtils;
using UsersServiceStub.Contract;

namespace UsersServiceStub
{
	public partial class UsersServiceOperations
	{
		public const short MaxGroupsPerUser = 32;
		public const short MaxMembersPerGroup = 100;

		readonly Store _store;

		/// <summary>Address of the caller of the current operation (set by the endpoint under its lock).</summary>
		public IPAddress RemoteAddress;

		public UsersServiceOperations(Store store)
		{
			_store = store;
		}

		StoreData D { get { return _store.Data; } }

		#region lookups and conversions

		AccountRecord FindAccount(int id)
		{
			return D.Accounts.FirstOrDefault(a => a.Id == id);
		}

		AccountRecord FindAccountByEmail(string strEmail)
		{
			if (String.IsNullOrEmpty(strEmail))
				return null;
			return D.Accounts.FirstOrDefault(a => a.Emails.Any(e => SameEmail(e, strEmail)));
		}

		static bool SameEmail(string a, string b)
		{
			return String.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
		}

		static bool PasswordOk(AccountRecord a, string strPwordHash)
		{
			return a != null && !String.IsNullOrEmpty(strPwordHash) && a.PwordHash == strPwordHash;
		}

		HostRecord FindHost(int id, string strKey)
		{
			HostRecord h = D.Hosts.FirstOrDefault(x => x.Id == id);
			if (h == null || h.Key != strKey)
				return null;
			return h;
		}

		GroupRecord FindGroup(int id)
		{
			return D.Groups.FirstOrDefault(g => g.Id == id && !g.Deleted);
		}

		MembershipRecord FindMembership(int idGroup, int idUser)
		{
			return D.Memberships.FirstOrDefault(m => m.GroupId == idGroup && m.UserId == idUser);
		}

		bool CanLead(GroupRecord g, int idUser)
		{
			MembershipRecord m = FindMembership(g.Id, idUser);
			return m != null && (m.IsLeader || g.AllMembersLead);
		}

		int MemberCount(int idGroup)
		{
			return D.Memberships.Count(m => m.GroupId == idGroup);
		}

		static string NewKey()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}

		static string DefaultEmail(AccountRecord a)
		{
			if (a.Emails.Count == 0)
				return null;
			return a.Emails[Math.Max(0, Math.Min(a.DefaultEmail, a.Emails.Count - 1))];
		}

		static string EmailHash(AccountRecord a)
		{
			// as the client's HashUtils.GetEmailHash, which keys its e-mail contacts
			return Convert.ToBase64String(MD5.HashData(Encoding.Unicode.GetBytes(DefaultEmail(a) ?? "")));
		}

		UserInfo ToUserInfo(AccountRecord a)
		{
			UserInfo ui = new UserInfo();
			ui.ID = new UserID(a.Id);
			ui.HostID = new HostID(a.HostId);
			ui.Nickname = a.Nickname;
			ui.UserName = DefaultEmail(a);
			ui.FirstName = a.FirstName;
			ui.LastName = a.LastName;
			ui.Gender = (Gender)a.Gender;
			ui.Age = a.Age;
			ui.EmailList = a.EmailList;
			ui.ProfilePath = ProfilePath(Profiles.GetUserProfilePath(a.Id));
			ui.ImageType = a.ImageType;
			ui.Listed = a.Listed;
			ui.PersonalQuote = a.PersonalQuote;
			ui.EmailSettings = a.EmailSettings;
			ui.DateCreated = a.DateCreated;
			return ui;
		}

		UserInfoNew ToUserInfoNew(AccountRecord a)
		{
			UserInfoNew ui = new UserInfoNew();
			ui.ID = new UserID(a.Id);
			ui.HostID = new HostID(a.HostId);
			ui.Nickname = a.Nickname;
			ui.FirstName = a.FirstName;
			ui.LastName = a.LastName;
			ui.EmailHash = EmailHash(a);
			ui.Gender = (Gender)a.Gender;
			ui.Age = a.Age;
			ui.EmailList = a.EmailList;
			ui.ProfilePath = ProfilePath(Profiles.GetUserProfilePath(a.Id));
			ui.ImageType = a.ImageType;
			ui.Listed = a.Listed;
			ui.PersonalQuote = a.PersonalQuote;
			ui.EmailSettings = a.EmailSettings;
			ui.DateCreated = a.DateCreated;
			return ui;
		}

		UserEmailsInfo ToEmailsInfo(AccountRecord a)
		{
			UserEmailsInfo uei = new UserEmailsInfo();
			uei.rgEmails = a.Emails.ToArray();
			uei.rgDefaults = a.Emails.Select((e, i) => i == a.DefaultEmail).ToArray();
			uei.nDefault = a.DefaultEmail;
			return uei;
		}

		GroupInfo ToGroupInfo(GroupRecord g)
		{
			GroupInfo gi = new GroupInfo();
			gi.ID = new GroupID(g.Id);
			gi.CreatorID = new UserID(g.CreatorId);
			gi.Name = g.Name;
			gi.Description = g.Description;
			gi.Key = g.Key;
			gi.ProfilePath = ProfilePath(Profiles.GetGroupProfilePath(g.Id));
			gi.ImageType = g.ImageType;
			gi.Listed = g.Listed;
			gi.RequestQuestion = g.RequestQuestion;
			gi.Category = g.Category;
			gi.SubCategory = g.SubCategory;
			gi.AllMembersLead = g.AllMembersLead;
			gi.MaxMembers = g.MaxMembers;
			gi.DateCreated = g.DateCreated;
			gi.DateModified = g.DateModified;
			gi.GroupDescriptionDisp = g.Description;
			gi.InviteRequestQuestionDisp = g.RequestQuestion;
			return gi;
		}

		#endregion

		#region e-mail codes and accounts

		EmailTokenRecord IssueEmailToken(string strEmail)
		{
			EmailTokenRecord t = D.EmailTokens.FirstOrDefault(x => !x.Used && SameEmail(x.Email, strEmail));
			if (t == null)
			{
				t = new EmailTokenRecord();
				t.Token = Guid.NewGuid();
				t.Email = strEmail.Trim();
				t.DateCreated = DateTime.UtcNow;
				D.EmailTokens.Add(t);
			}
			return t;
		}

		/// <summary>
		/// Finds the address an unused code stands for: an e-mail verification code or a pending invitation.
		/// </summary>
		string EmailOfToken(Guid token, out bool fInvite)
		{
			fInvite = false;
			EmailTokenRecord t = D.EmailTokens.FirstOrDefault(x => x.Token == token && !x.Used);
			if (t != null)
				return t.Email;
			InvitationRecord inv = D.Invitations.FirstOrDefault(x => x.Id == token && x.State == "Pending");
			if (inv != null && FindGroup(inv.GroupId) != null)
			{
				fInvite = true;
				return inv.Email;
			}
			return null;
		}

		void UseToken(Guid token)
		{
			EmailTokenRecord t = D.EmailTokens.FirstOrDefault(x => x.Token == token);
			if (t != null)
				t.Used = true;
		}

		[SoapOperation]
		public VerifyEmailResCode VerifyEmailAddress(string strEmail, bool fAdditionalEmail, out bool fAccountExists)
		{
			fAccountExists = false;
			// a bad address: the code the proxy has for a request the service refuses
			if (String.IsNullOrWhiteSpace(strEmail) || !strEmail.Contains("@"))
				return VerifyEmailResCode.AbortClient;
			fAccountExists = FindAccountByEmail(strEmail) != null;
			EmailTokenRecord t = IssueEmailToken(strEmail);
			_store.Save();
			Log.Mail(strEmail, fAdditionalEmail ? "Confirm your additional e-mail address" : "Verify your e-mail address",
				"Your verification code: " + t.Token.ToString("N") + "\n(link form: grouper:?t=" + t.Token.ToString("N") + ")"
				+ (fAccountExists ? "\nAn account with this address exists already." : ""));
			return VerifyEmailResCode.OK;
		}

		[SoapOperation]
		public GetEmailResCode GetEmailsInfo(Guid[] rgTokens, out EmailsInfo emailsInfo)
		{
			List<string> emails = new List<string>();
			List<Guid> tokens = new List<Guid>();
			List<bool> invites = new List<bool>();
			List<bool> hasAccount = new List<bool>();
			foreach (Guid token in rgTokens ?? new Guid[0])
			{
				bool fInvite;
				string strEmail = EmailOfToken(token, out fInvite);
				if (strEmail == null)
					continue;
				emails.Add(strEmail);
				tokens.Add(token);
				invites.Add(fInvite);
				hasAccount.Add(FindAccountByEmail(strEmail) != null);
			}
			emailsInfo = new EmailsInfo();
			emailsInfo.rgEmails = emails.ToArray();
			emailsInfo.rgTokens = tokens.ToArray();
			emailsInfo.rgInvites = invites.ToArray();
			emailsInfo.rgHasAccount = hasAccount.ToArray();
			return GetEmailResCode.OK;
		}

		CreateAccountResCode CreateAccountCore(AccountCreationInfo aco, out AccountRecord a, out int nInvites)
		{
			a = null;
			nInvites = 0;
			if (aco == null)
				return CreateAccountResCode.InternalServerError;
			if (FindHost(aco.IdHost.Value, aco.Key) == null)
				return CreateAccountResCode.UnknownHost;
			bool fInvite;
			string strEmail = EmailOfToken(aco.IdToken, out fInvite);
			if (strEmail == null)
				return CreateAccountResCode.InvalidEmailtoken;
			if (FindAccountByEmail(strEmail) != null)
				return CreateAccountResCode.EmailAddressUsed;
			if (String.IsNullOrEmpty(aco.PwordHash))
				return CreateAccountResCode.InternalServerError;

			a = new AccountRecord();
			a.Id = D.NextUserOrGroupId();
			a.HostId = aco.IdHost.Value;
			a.Emails.Add(strEmail);
			a.EmailVerified = true;
			// the client's own default mail settings (EmailFlags.Default): group and personal mails on
			a.EmailSettings = 0xFD;
			a.Nickname = String.IsNullOrWhiteSpace(aco.Nickname) ? strEmail.Split('@')[0] : aco.Nickname;
			a.FirstName = aco.FirstName;
			a.LastName = aco.LastName;
			a.Password = aco.Password;
			a.PwordHash = aco.PwordHash;
			a.EmailList = aco.EmailList;
			a.Listed = aco.Listed;
			a.DateCreated = DateTime.UtcNow;
			if (!fInvite)
				UseToken(aco.IdToken);
			foreach (Guid token in aco.Tokens ?? new Guid[0])
			{
				bool fOtherInvite;
				string strOther = EmailOfToken(token, out fOtherInvite);
				if (strOther == null || fOtherInvite || FindAccountByEmail(strOther) != null || a.Emails.Any(e => SameEmail(e, strOther)))
					continue;
				a.Emails.Add(strOther);
				UseToken(token);
			}
			D.Accounts.Add(a);
			AccountRecord aNew = a;
			nInvites = D.Invitations.Count(i => i.State == "Pending" && FindGroup(i.GroupId) != null && aNew.Emails.Any(e => SameEmail(e, i.Email)));
			_store.Save();
			Log.Write("account " + a.Id + " created for " + strEmail + " on host " + a.HostId);
			return CreateAccountResCode.OK;
		}

		[SoapOperation]
		public CreateAccountResCode CreateAccount2(AccountCreationInfo aco, out UserInfo ui, out int nInvites)
		{
			AccountRecord a;
			CreateAccountResCode res = CreateAccountCore(aco, out a, out nInvites);
			ui = a != null ? ToUserInfo(a) : null;
			return res;
		}

		/// <summary>
		/// 0 = ok, 1 = unknown user name, 2 = wrong password.
		/// </summary>
		int CheckLogin(string strUserName, string strPwordHash, out AccountRecord a, out UserEmailsInfo uei, out short nMaxGroups, out short nMaxMembers)
		{
			a = FindAccountByEmail(strUserName);
			uei = null;
			nMaxGroups = 0;
			nMaxMembers = 0;
			if (a == null)
				return 1;
			if (!PasswordOk(a, strPwordHash))
			{
				Log.Write("login refused for " + strUserName + ": wrong password");
				return 2;
			}
			uei = ToEmailsInfo(a);
			nMaxGroups = MaxGroupsPerUser;
			nMaxMembers = MaxMembersPerGroup;
			Log.Write("login " + strUserName + " (user " + a.Id + ")");
			return 0;
		}

		[SoapOperation]
		public LoginValidAccountResCode LoginValidAccount(string strUserName, string strPwordHash, out UserInfoNew ui, out UserEmailsInfo uei, out short nMaxGroups, out short nMaxMembers)
		{
			AccountRecord a;
			int r = CheckLogin(strUserName, strPwordHash, out a, out uei, out nMaxGroups, out nMaxMembers);
			ui = r == 0 ? ToUserInfoNew(a) : null;
			if (r == 1)
				return LoginValidAccountResCode.UnrecognizedUser;
			if (r == 2)
				return LoginValidAccountResCode.BadPassword;
			if (!a.EmailVerified)
				return LoginValidAccountResCode.Unvalidated;
			if (a.HostId == 0)
				return LoginValidAccountResCode.Unhosted;
			return LoginValidAccountResCode.OK;
		}

		[SoapOperation]
		public GroupOpResCode EmailPassword(string strEmail)
		{
			AccountRecord a = FindAccountByEmail(strEmail);
			if (a == null)
				return GroupOpResCode.UnrecognizedUserName;
			Log.Mail(strEmail, "Your password", "Your password is: " + a.Password);
			return GroupOpResCode.OK;
		}

		[SoapOperation]
		public OpResCode ChangePassword(UserID idUser, string strPwordHash, string strNewPassword, string strNewPwordHash)
		{
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return OpResCode.UnrecognizedUser;
			if (!PasswordOk(a, strPwordHash))
				return OpResCode.UnahuthorizedUser;
			if (String.IsNullOrEmpty(strNewPwordHash))
				return OpResCode.InternalServerError;
			a.Password = strNewPassword;
			a.PwordHash = strNewPwordHash;
			_store.Save();
			Log.Write("password changed for user " + a.Id);
			return OpResCode.OK;
		}

		[SoapOperation]
		public AddEmailAddressResCode AddEmailAddress(UserID idUser, string strPwordHash, Guid idToken, bool fDefault, out string strEmail)
		{
			strEmail = null;
			AccountRecord a = FindAccount(idUser.Value);
			if (!PasswordOk(a, strPwordHash))
				return AddEmailAddressResCode.UnahuthorizedUser;
			bool fInvite;
			string strAddress = EmailOfToken(idToken, out fInvite);
			if (strAddress == null)
				return AddEmailAddressResCode.InvalidCode;
			AccountRecord owner = FindAccountByEmail(strAddress);
			if (owner != null && owner.Id != a.Id)
				return AddEmailAddressResCode.AccountExists;
			if (owner == null)
				a.Emails.Add(strAddress);
			if (fDefault)
				a.DefaultEmail = a.Emails.FindIndex(e => SameEmail(e, strAddress));
			if (!fInvite)
				UseToken(idToken);
			strEmail = strAddress;
			_store.Save();
			return AddEmailAddressResCode.OK;
		}

		[SoapOperation]
		public AccountOpResCode TransferHost(string strEmail, string strPwordHash, HostID idHost, string strKey, out HostID idHostOld)
		{
			idHostOld = new HostID(0);
			AccountRecord a = FindAccountByEmail(strEmail);
			if (a == null)
				return AccountOpResCode.UnrecognizedUser;
			if (!PasswordOk(a, strPwordHash))
				return AccountOpResCode.BadPassword;
			if (FindHost(idHost.Value, strKey) == null)
				return AccountOpResCode.UnrecognizedHost;
			idHostOld = new HostID(a.HostId);
			a.HostId = idHost.Value;
			_store.Save();
			Log.Write("user " + a.Id + " moved from host " + idHostOld.Value + " to host " + idHost.Value);
			return AccountOpResCode.OK;
		}

		void CopyProfile(AccountRecord a, string strNickname, string strFirstName, string strLastName, Gender gender, byte age, bool fEmailList, bool fListed, string strQuote, int nEmailSettings)
		{
			if (!String.IsNullOrWhiteSpace(strNickname))
				a.Nickname = strNickname;
			a.FirstName = strFirstName;
			a.LastName = strLastName;
			a.Gender = (int)gender;
			a.Age = age;
			a.EmailList = fEmailList;
			a.Listed = fListed;
			a.PersonalQuote = strQuote;
			a.EmailSettings = nEmailSettings;
		}

		[SoapOperation]
		public OpResCode UpdateUserProfileNE(UserID idUser, string strPwordHash, UserInfoNew uin, string strEmail)
		{
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return OpResCode.UnrecognizedUser;
			if (!PasswordOk(a, strPwordHash) || uin == null || (uin.ID.Value != 0 && uin.ID.Value != a.Id))
				return OpResCode.UnahuthorizedUser;
			CopyProfile(a, uin.Nickname, uin.FirstName, uin.LastName, uin.Gender, uin.Age, uin.EmailList, uin.Listed, uin.PersonalQuote, uin.EmailSettings);
			int i = a.Emails.FindIndex(e => SameEmail(e, strEmail));
			if (i >= 0)
				a.DefaultEmail = i;
			_store.Save();
			return OpResCode.OK;
		}

		[SoapOperation]
		public OpResCode SetAdvancedUserProfile(UserID userId, string strPwordHash, AdvancedUserInfo aui)
		{
			AccountRecord a = FindAccount(userId.Value);
			if (a == null)
				return OpResCode.UnrecognizedUser;
			if (!PasswordOk(a, strPwordHash) || aui == null)
				return OpResCode.UnahuthorizedUser;
			foreach (FieldInfo f in typeof(AdvancedUserInfo).GetFields())
			{
				if (f.Name == "ID")
					continue;
				object v = f.GetValue(aui);
				if (v == null)
					a.Advanced.Remove(f.Name);
				else if (v is DateTime)
					a.Advanced[f.Name] = ((DateTime)v).ToString("o", CultureInfo.InvariantCulture);
				else
					a.Advanced[f.Name] = Convert.ToString(v, CultureInfo.InvariantCulture);
			}
			_store.Save();
			return OpResCode.OK;
		}

		[SoapOperation]
		public OpResCode GetAdvancedUserProfile(UserID userId, string strPwordHash, out AdvancedUserInfo aui)
		{
			aui = null;
			AccountRecord target = FindAccount(userId.Value);
			if (target == null)
				return OpResCode.UnrecognizedUser;
			// The caller passes its own password hash, not the profile owner's: it may read its own
			// profile, a listed one, or one of somebody it shares a group with.
			List<AccountRecord> callers = String.IsNullOrEmpty(strPwordHash) ? new List<AccountRecord>() : D.Accounts.Where(x => x.PwordHash == strPwordHash).ToList();
			if (callers.Count == 0)
				return OpResCode.UnahuthorizedUser;
			bool fShare = D.Memberships.Where(m => callers.Any(c => c.Id == m.UserId)).Any(m => FindGroup(m.GroupId) != null && FindMembership(m.GroupId, target.Id) != null);
			if (!callers.Any(c => c.Id == target.Id) && !target.Listed && !fShare)
				return OpResCode.UnahuthorizedUser;
			aui = new AdvancedUserInfo();
			aui.ID = new UserID(target.Id);
			foreach (FieldInfo f in typeof(AdvancedUserInfo).GetFields())
			{
				string v;
				if (f.Name == "ID" || !target.Advanced.TryGetValue(f.Name, out v))
					continue;
				if (f.FieldType == typeof(DateTime))
					f.SetValue(aui, DateTime.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
				else
					f.SetValue(aui, Convert.ChangeType(v, f.FieldType, CultureInfo.InvariantCulture));
			}
			return OpResCode.OK;
		}

		/// <summary>
		/// The profile path the program keeps (ProfilePath): the site's profile folder of the user
		/// or group (Profiles.GetUserProfilePath, GetGroupProfilePath: "profiles/users/ab/cd/efg/")
		/// without "profiles/" and the last "/", as the program asks PublicSiteURL + "profiles/" +
		/// ProfilePath + "/avatar.jpg".
		/// </summary>
		static string ProfilePath(string strFolder)
		{
			return strFolder.Substring("profiles/".Length).TrimEnd('/');
		}

		/// <summary>
		/// Keeps an uploaded file in the profile folder strFolder (Profiles.GetUserProfilePath,
		/// GetGroupProfilePath) of the data folder, where the web site serves it.
		/// </summary>
		string SaveUploadedFile(string strFolder, string strFileName, byte[] rgb)
		{
			string strName = Path.GetFileName(strFileName ?? "");
			if (strName.Length == 0 || strName == "." || strName == "..")
				return null;
			string strRelative = strFolder + strName;
			string strPath = Path.Combine(_store.DataFolder, strRelative);
			Directory.CreateDirectory(Path.GetDirectoryName(strPath));
			File.WriteAllBytes(strPath, rgb ?? new byte[0]);
			Log.Write("stored " + strRelative + " (" + (rgb == null ? 0 : rgb.Length) + " bytes)");
			return strRelative;
		}

		[SoapOperation]
		public OpResCode UploadUserFile(UserID idUser, string strPasswordHash, string strFileName, [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] rgb)
		{
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return OpResCode.UnrecognizedUser;
			if (!PasswordOk(a, strPasswordHash))
				return OpResCode.UnahuthorizedUser;
			if (SaveUploadedFile(Profiles.GetUserProfilePath(a.Id), strFileName, rgb) == null)
				return OpResCode.InternalServerError;
			return OpResCode.OK;
		}

		[SoapOperation]
		public OpResCode SetUserImageType(UserID idUser, string strPwordHash, int nImageType)
		{
			AccountRecord a = FindAccount(idUser.Value);
			if (a == null)
				return OpResCode.UnrecognizedUser;
			if (!PasswordOk(a, strPwordHash))
				return OpResCode.UnahuthorizedUser;
			a.ImageType = nImageType;
			_store.Save();
			return OpResCode.OK;
		}

		#endregion
	}
}
