/*
 * Holds one user's profile, the host the user is on, and a table from each joined group to its
 * join date and leader flag. AddMembership and DeleteMembership update this table and the group's
 * own user list together, so both sides agree. Presence questions combine three things: membership
 * in the group, the flag set by Login, and whether the user's host is online in that group.
 * Profile data moves in three forms: UserInfoNew objects from the users service, XML attribute
 * sets applied by ChangeProperties, and change documents built by GetProfileChanges with the same
 * attribute names.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.CodeDom.Compiler;
using System.Collections;
using System.Text;
using System.Xml;
using Grouper.WebClientUtils;
using Grouper.WebServiceClientUtils;
using Grouper.Network.UsersService;

namespace Grouper.Network
{
	public class User
	{
		/// <summary>
		/// Starts as Unknown, so HasGender is false until a profile supplies a gender.
		/// </summary>
		private Gender _gender = Gender.Unknown;
        private bool _fLoggedIn = false;

        /// <summary>
        /// Keys are Group objects and values are Membership records. Groups returns this key set,
        /// so every enumeration over groups follows Hashtable order, which is unspecified.
        /// </summary>
        Hashtable _mapMemberships = new Hashtable();
        Host _host;

		string _strFirstName;
		string _strLastName;
		string _strNickname;
		string _strEmailHash;
		DateTime _dateCreated;
		byte _age;
		bool _fEmailList;
		string _strProfilePath;
		int _nImageType;
        bool _fListed;
        string _strPersonalQuote;
        EmailFlags _emailSettings;


        /// <summary>
        /// The creation date is stored as given. The UserInfoNew overload converts it to UTC before
        /// it reaches here.
        /// </summary>
        internal User(UserID id, Host host, string strFirstName, string strLastName, string strNickname, string strEmailHash, DateTime dateCreated, 
			Gender gender, byte age, bool fEmailList, 
			string strProfilePath, int nImageType, bool fListed, string strPersonalQuote, 
            EmailFlags emailSettings)
            : this(id)
		{
			_strFirstName = strFirstName;
			_strLastName = strLastName;
			_strNickname = strNickname;
			_strEmailHash = strEmailHash;
			_dateCreated = dateCreated;

			_host = host;
			
			_age = age;
			_gender = gender;
			_fEmailList = fEmailList;

			_strProfilePath = strProfilePath;
			_nImageType = nImageType;
            _fListed = fListed;
            _strPersonalQuote = strPersonalQuote;
            _emailSettings = emailSettings;
		}
        internal User(Host host, UserInfoNew ui)
            : this(ui.ID, host, ui.FirstName, ui.LastName, ui.Nickname, ui.EmailHash, ui.DateCreated.ToUniversalTime(),
				ui.Gender, ui.Age, ui.EmailList,
				 ui.ProfilePath, ui.ImageType, ui.Listed, ui.PersonalQuote,
                (EmailFlags) ui.EmailSettings)
        {
        }

		/// <summary>
		/// Copies only the editable fields. ID, host, creation date, profile path and email hash
		/// keep their current values.
		/// </summary>
		public void UpdateProfile(UserInfoNew ui)
		{
			_strFirstName = ui.FirstName;
			_strLastName = ui.LastName;
			_strNickname = ui.Nickname;
			_age = ui.Age;
			_gender = ui.Gender;
			_fEmailList = ui.EmailList;
			_fListed = ui.Listed;
			_strPersonalQuote = ui.PersonalQuote;
			_nImageType = ui.ImageType;
            _emailSettings = (EmailFlags) ui.EmailSettings;
		}
		public void UpdateAccount(UserAccount ua)
		{
		}

		public UserInfoNew GetUserInfo()
		{
            UserInfoNew ui = new UserInfoNew();

			ui.ID = ID;
			ui.Age = Age;
			
			// this converts the date from universal to local. Your function
			// probably requires it to be left as is, but you will need to be wary
			// if it ever gets displayed in a web page.
			ui.DateCreated = DateCreated.ToLocalTime();
			ui.EmailList = EmailList;
			ui.FirstName = FirstName;
			ui.Gender = Gender;
			ui.HostID = Host.ID;
			ui.ImageType = ImageType;
			ui.LastName = LastName;
			ui.Listed = Listed;
			ui.Nickname = Nickname;
			ui.EmailHash = EmailHash;
			ui.ProfilePath = ProfilePath;
			ui.PersonalQuote = PersonalQuote;
            ui.EmailSettings = (int) EmailSettings;

			return ui;
		}

		public UserAccount GetUserAccount()
		{
			UserAccount ua = new UserAccount();
			ua .ID = ID;

			return ua;
		}

		/// <summary>
		/// Passing the current host does nothing. Otherwise, this user is removed from the previous
		/// host's list before the new host is stored.
		/// </summary>
		public void SetHost(Host host)
		{
			if (_host == host)
				return;

			if (_host != null)
				_host.RemoveUser(this);

			_host = host;
		}
		/// <summary>
		/// A repeated call for the same group overwrites the join date and leader flag, and calls
		/// group.AddUser again.
		/// </summary>
		internal void AddMembership(Group group, DateTime dateJoined, bool fLeader)
		{
			if (group == null)
				return;

			_mapMemberships[group] = new Membership(dateJoined, fLeader);
            group.AddUser(this);
		}
        internal void DeleteMembership(Group group)
        {
            if (group == null)
                return;

            _mapMemberships.Remove(group);
            group.RemoveUser(this);
        }
		internal void ChangeMembershipLeader(Group group, bool fLeader)
		{
			if (group == null)
				return;

			(_mapMemberships[group] as Membership).IsLeader = fLeader;
		}

		public bool IsMemberOf(Group group)
		{
			if (group == null)
				return false;

			return _mapMemberships.ContainsKey(group);
		}
		/// <summary>
		/// A null collection answers false. Otherwise the loop stops at the first group the user
		/// belongs to.
		/// </summary>
		public bool IsMemberOfOneOf(ICollection rgGroups)
		{
			if (rgGroups != null)
			{
				foreach (Group group in rgGroups)
					if (IsMemberOf(group))
						return true;
			}
			return false;
		}
		public ICollection LedGroups
		{
			get
			{
				ArrayList list = new ArrayList();
				foreach (Group group in Groups)
				{
					if (IsLeaderOf(group))
						list.Add(group);
				}
				return list;
			}
		}
		/// <summary>
		/// Only groups the user is a member of are checked, so a group the user created but has
		/// left is not returned.
		/// </summary>
		public ICollection OwnedGroups
		{
			get
			{
				ArrayList list = new ArrayList();
				foreach (Group group in Groups)
				{
					if (IsCreatorOf(group))
						list.Add(group);
				}
				return list;
			}
		}

		public bool IsLeaderOf(Group group)
		{
			if (group == null)
				return false;

			Membership m = GetMembership(group);
			if (m == null)
				return false;

			return m.IsLeader;
		}

		/// <summary>
		/// Compares the group's Creator with this user by reference. Membership is not checked
		/// here.
		/// </summary>
		public bool IsCreatorOf(Group group)
		{
			if (group == null)
				return false;

			if (this != group.Creator)
				return false;

			return true;
		}

		/// <summary>
		/// The order of checks matters: self-removal and non-members are rejected before the
		/// creator rule applies. For example, a leader removing a plain member gets true. The same
		/// leader removing another leader or the creator gets false. A plain member removing anyone
		/// gets false.
		/// </summary>
		public bool CanRemove(Group group, User user)
		{
			if (group == null || user == null)
				return false;
			
			// Nobody can remove themselves
			if (this == user)
				return false;

			// the other person must be a member
			if (!IsMemberOf(group) || !user.IsMemberOf(group))
				return false;

			// Creators can remove anybody else
			if (IsCreatorOf(group))
				return true;

			// if I'm not a leader, I can't remove anybody.
			if (!IsLeaderOf(group))
				return false;

			// if this person is the creator or another leader, can't remove them.
			if (user.IsCreatorOf(group) || user.IsLeaderOf(group))
				return false;

			return true;
		}

		/// <summary>
		/// DateTime.MinValue stands for no membership, which includes a null group.
		/// </summary>
		public DateTime GetDateJoined(Group group)
		{
			Membership m = GetMembership(group);
			if (m == null)
				return DateTime.MinValue;

			return m.DateJoined;
		}

		Membership GetMembership(Group group)
		{
			if (group == null)
				return null;

			Membership m = (Membership) _mapMemberships[group];
			return m;
		}

		internal void Login(bool fLogin)
		{
			_fLoggedIn = fLogin;
		}
        internal bool IsLoggedIn
		{
			get
			{
				return _fLoggedIn;
			}
		}
        /// <summary>
        /// All three conditions must hold: member of the group, logged in, and the user's host
        /// online in that group.
        /// </summary>
        public bool IsLoggedInTo(Group group)
		{
			if (group == null)
				return false;

			if (!IsMemberOf(group))
				return false;

            if (!IsLoggedIn)
				return false;

			return Host.IsOnlineIn(group);
		}
		/// <summary>
		/// Each group is tested on its own, so the user counts as present only where membership and
		/// host presence meet in the same group.
		/// </summary>
		public bool IsLoggedInTo(ICollection rgGroups)
		{
			if (!IsLoggedIn)
				return false;

			foreach (Group group in rgGroups)
				if (IsMemberOf(group))
				{
					if (IsLoggedInTo(group))
						return true;
				}
			return false;
		}
		/// <summary>
		/// Returns an empty list, never null, when the user is null.
		/// </summary>
		public ICollection GetCommonGroups(User user)
		{
			ArrayList groups = new ArrayList();
			if (user == null)
				return groups;

			foreach (Group group in Groups)
				if (user.IsMemberOf(group))
					groups.Add(group);

			return groups;
		}

        public ICollection Buddies
		{
			// list of people you share 1 or more groups with
			get
			{
				Set set = new Set();
				foreach (Group group in Groups)
					set.AddRange(group.Users);

				return set;
			}
		}

		/// <summary>
		/// Presence is checked per shared group, so a user appears only through a group they are
		/// logged in to. This user is always left out.
		/// </summary>
		public ICollection OnlineBuddies
		{
			// list of people you share 1 or more groups with
			get
			{
				Set set = new Set();
				foreach (Group group in Groups)
					foreach (User user in group.Users)
						if (user.IsLoggedInTo(group))
							if (user != this)
								set.Add(user);

				return set;
			}
		}

		public ICollection OnlineGroups
		{
			get
			{
				ArrayList aList = new ArrayList();
				foreach (Group group in Groups)
					if (IsLoggedInTo(group))
						aList.Add(group);

				return aList;
			}
		}

        /// <summary>
        /// Only groups this user is logged in to are walked, and the user's own host is excluded.
        /// </summary>
        public ICollection OtherOnlineHosts
		{
			get
			{
				Set set = new Set();
				foreach (Group group in OnlineGroups)
					foreach (Host host in group.OnlineHosts)
						if (host != Host)
							set.Add(host);
				return set;
			}
		}

        /// <summary>
        /// Returns the first match in Hashtable order. When several shared groups are online, which
        /// one comes back is not fixed.
        /// </summary>
        public Group GetCommonOnlineGroup(User user)
		{
			if (user != null)
				foreach (Group group in Groups)
					if (user.IsMemberOf(group) && user.IsLoggedInTo(group))
						return group;

			return null;
		}

        public void Dump(IndentedTextWriter tw)
        {
            tw.WriteLine(ID.ToString() + ", " + Nickname);
        }
		/// <summary>
		/// Applies each attribute that is present and differs from the stored value, and returns
		/// whether anything changed. Absent attributes leave their fields alone. The server-image
		/// attribute only signals a change and stores nothing. Gender is parsed by name ignoring
		/// case, and a name outside the enum makes Enum.Parse throw.
		/// </summary>
		internal bool ChangeProperties(XmlElement elt)
		{
			bool fChanged = false;
			string str;
		    
			if (XmlUtils.Read(elt, "first-name", out str) && str != _strFirstName)
			{
				_strFirstName = str;
				fChanged = true;
			}
			if (XmlUtils.Read(elt, "last-name", out str) && str != _strLastName)
			{
				_strLastName = str;
				fChanged = true;
			}
			if (XmlUtils.Read(elt, "nickname", out str) && str != _strNickname)
			{
				_strNickname = str;
				fChanged = true;
			}
			int nImageType;
			if (XmlUtils.Read(elt, "image-type", out nImageType) && nImageType != _nImageType)
			{
				_nImageType = nImageType;
				fChanged = true;
			}
			byte bAge;
			if (XmlUtils.Read(elt, "age", out bAge) && bAge != _age)
			{
				_age = bAge;
				fChanged = true;
			}
			Gender gender;
			if (XmlUtils.Read(elt, "gender", out str))
			{
				gender = (Gender) Enum.Parse(Gender.GetType(), str, true);
				if (_gender != gender)
				{
					_gender = gender;
					fChanged = true;
				}
			    
			}
			bool f;
			if (XmlUtils.Read(elt, "emaillist", out f) && f != _fEmailList)
			{
				_fEmailList = f;
				fChanged = true;
			}
			if (elt.HasAttribute("server-image"))
				fChanged = true;

			if (XmlUtils.Read(elt, "listed", out f) && _fListed != f)
			{
				_fListed = f;
				fChanged = true;
			}
			if (XmlUtils.Read(elt, "personal-quote", out str) && str != _strPersonalQuote)
			{
				_strPersonalQuote = str;
				fChanged = true;
			}
			if (XmlUtils.Read(elt, "email-hash", out str) && str != _strEmailHash)
			{
				_strEmailHash = str;
				fChanged = true;
			}
            // Reuses the int local from image-type. The value is compared and stored as EmailFlags
            // bits.
            if (XmlUtils.Read(elt, "email-settings", out nImageType) && nImageType != (int)_emailSettings)
            {
                _emailSettings = (EmailFlags)nImageType;
                fChanged = true;
            }

			return fChanged;
		}

		/// <summary>
		/// For each field that differs, writes the value from ui rather than the current value.
		/// Null means nothing differs. ID, creation date and profile path are not compared.
		/// </summary>
		internal XmlDocument GetProfileChanges(UserInfoNew ui)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement eltChanges = doc.CreateElement("user-change");
			doc.AppendChild(eltChanges);
			bool fChanged = false;

			if (FirstName != ui.FirstName)
			{
				eltChanges.SetAttribute("first-name", ui.FirstName);
				fChanged = true;
			}
			if (LastName != ui.LastName)
			{
				eltChanges.SetAttribute("last-name", ui.LastName);
				fChanged = true;
			}
			if (Nickname != ui.Nickname)
			{
				eltChanges.SetAttribute("nickname", ui.Nickname);
				fChanged = true;
			}
			if (EmailList != ui.EmailList)
			{
				eltChanges.SetAttribute("emaillist", ui.EmailList.ToString());
				fChanged = true;
			}
			if (Age != ui.Age)
			{
				eltChanges.SetAttribute("age", ui.Age.ToString());
				fChanged = true;
			}
			if (Gender != ui.Gender)
			{
				eltChanges.SetAttribute("gender", ui.Gender.ToString());
				fChanged = true;
			}
			if (Listed != ui.Listed)
			{
				eltChanges.SetAttribute("listed", ui.Listed.ToString());
				fChanged = true;
			}
			if (ImageType != ui.ImageType)
			{
				eltChanges.SetAttribute("image-type", ui.ImageType.ToString());
				fChanged = true;
			}
			if (PersonalQuote != ui.PersonalQuote)
			{
				eltChanges.SetAttribute("personal-quote", ui.PersonalQuote);
				fChanged = true;
			}
            if ((int)EmailSettings != ui.EmailSettings)
            {
                eltChanges.SetAttribute("email-settings", ui.EmailSettings.ToString());
                fChanged = true;
            }
			if (EmailHash != ui.EmailHash)
			{
				eltChanges.SetAttribute("email-hash", ui.EmailHash);
				fChanged = true;
			}
			if (!fChanged)
				return null;

			return doc;
		}

		internal XmlDocument GetAccountChanges(UserAccount ua)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement eltChanges = doc.CreateElement("account-change");
			doc.AppendChild(eltChanges);

			return null;
		}


		public XmlElement CreateIDElement(XmlDocument doc)
		{
			return CreateIDElement(doc, "user");
		}

		public ICollection Groups
		{
			get
			{
				return _mapMemberships.Keys;
			}
		}
		/// <summary>
		/// Returns the first key in Hashtable order, or null when the user has no memberships.
		/// </summary>
		public Group AnyGroup
		{
			get
			{
				foreach (Group g in Groups)
					return g;
				return null;
			}
		}
		public Host Host
		{
			get
			{
				return _host;
			}
		}
		public string FirstName
		{
			get
			{
				return _strFirstName;
			}
		}

		public string LastName
		{
			get
			{
				return _strLastName;
			}
		}
		public string Nickname
		{
			get
			{
				return _strNickname;
			}
		}
		public byte Age
		{
			get
			{
				return _age;
			}
		}
		public Gender Gender
		{
			get
			{
				return _gender;
			}
		}
		public DateTime DateCreated
		{
			get
			{
                return _dateCreated;
			}
		}
		public bool EmailList
		{
			get
			{
				return _fEmailList;
			}
		}
		public bool Listed
		{
			get
			{
				return _fListed;
			}
		}
		public string ProfilePath
		{
			get
			{
				return _strProfilePath;
			}
		}
		public int ImageType
		{
			get
			{
				return _nImageType;
			}
			set
			{
				_nImageType = value;
			}
		}
		public string PersonalQuote
		{
			get
			{
				return _strPersonalQuote;
			}
		}

		public string EmailHash
		{
			get
			{
				return _strEmailHash;
			}

		}

		public EmailFlags EmailSettings
		{
			get
			{
				return _emailSettings;
			}
			set
			{
				_emailSettings = value;
			}
		}

		public override string ToString()
		{
			return Nickname;
		}

		/// <summary>
		/// For example, nickname "sam" with names "Ann" and "Lee" gives "sam (Ann Lee)". With both
		/// names empty, it gives just "sam".
		/// </summary>
		public string DisplayName
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(_strNickname);
				if (this.FullName.Length > 0)
				{
					sb.Append(" (");
					sb.Append(this.FullName);
					sb.Append(")");
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Each part is trimmed and the result is trimmed again. For example, first name " Ann "
		/// with a null last name builds "Ann " and returns "Ann".
		/// </summary>
		public string FullName
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (FirstName != null && FirstName.Length > 0)
				{
					sb.Append(FirstName.Trim());
					sb.Append(" ");
				}

				if (LastName != null && LastName.Length > 0)
				{
					sb.Append(LastName.Trim());
				}
				return sb.ToString().Trim();
			}
		}

		/// <summary>
		/// Any age that AgeGroup.GetAgeGroup maps to something other than UnSpecified counts.
		/// </summary>
		public bool HasAgeGroup
		{
			get
			{
				return (AgeGroup != AgeGroup.UnSpecified);
			}
		}

		public bool HasGender
		{
			get
			{
				return Gender != Gender.Unknown;
			}
		}

		public AgeGroup AgeGroup
		{
			get
			{
				return AgeGroup.GetAgeGroup(Age);
			}
		}

		/// <summary>
		/// The stored date is converted to local time before it is formatted for display.
		/// </summary>
		public string MemberSince
		{
			get
			{
				return "Member Since " + DateCreated.ToLocalTime().ToShortDateString();
			}
		}

		public string ListedDisp
		{
			get
			{
				if (Listed)
					return "Listed in the users directory";
				return "Not listed in the users directory";
			}
		}

		/// <summary>
		/// For example, 0 groups gives an empty string, 1 gives "Member of one group", and 3 gives
		/// "Member of 3 groups".
		/// </summary>
		public string MembershipDisp
		{
			get
			{
				int c = Groups.Count;
				if (c == 0)
					return "";
				if (c == 1)
					return "Member of one group";
				return string.Format("Member of {0} groups", c);
			}
		}

		public XmlElement CreateIDElement(XmlDocument doc, string strElt)
		{
			XmlElement elt = doc.CreateElement(strElt);
			elt.SetAttribute("id", ID.ToString());
			return elt;
		}

		/// <summary>
		/// The internal constructors chain here to set the read-only ID first. A User built from
		/// this constructor alone keeps defaults in every other field.
		/// </summary>
		protected User(UserID id)
		{
            _id = id;
		}
		public UserID ID
		{
			[DebuggerStepThrough]
			get
			{
				return _id;
			}
		}
		readonly UserID _id;

		/// <summary>
		/// One record per joined group in the membership table. ChangeMembershipLeader changes
		/// IsLeader in place.
		/// </summary>
		class Membership
		{
			public DateTime DateJoined;
			public bool IsLeader;
			public Membership(DateTime dateJoined, bool fLeader)
			{
				DateJoined = dateJoined;
				IsLeader = fLeader;
			}
		}
	}
}
