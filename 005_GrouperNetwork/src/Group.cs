/*
 * Holds one network group's profile, its member set and a symmetric cipher built from the group's
 * shared key. Members enter and leave through AddUser and RemoveUser under a lock on the set. Most
 * host and member views copy that set into an ArrayList before walking it, then reduce members to
 * distinct hosts by routable and online filters. Profile edits arrive as XML attributes
 * (ChangeProperties), are compared against a GroupInfo to build a change document (GetChanges), or
 * are copied in after acceptance (UpdateProfile). For messages, a fresh base64 IV from IV goes to
 * CreateEncryptor, and the same IV goes to CreateDecryptor at the other end.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using System.Text;
using System.Xml;
using System.Collections;
using System.Security.Cryptography;
using System.Management;
using Microsoft.Win32;

using Grouper;
using Grouper.Network.UsersService;
using Grouper.WebClientUtils;
using Grouper.WebServiceClientUtils;

namespace Grouper.Network {



public class Group {

	protected Group(GroupID id) {
		_id = id;
	}

	internal Group(GroupID id, string strName, string strDescription, DateTime dateCreated, DateTime dateModified, 
		string strKey, User creator, string strProfilePath, int nImageType, bool fListed, string strRequestQuestion, short nCat, short nSubCat, bool fFeatured, int cMembersMax, bool fAllMembersLead) 
		: this(id) {
		
		_strName            = strName;
		_strDescription     = strDescription;
		_dateCreated        = dateCreated;
		_dateModified       = dateModified;
		_creator            = creator;
		_strKey             = strKey;
		_strProfilePath     = strProfilePath;
		_nImageType			= nImageType;
		_fListed			= fListed;
		_fFeatured			= fFeatured;
		_fAllMembersLead	= fAllMembersLead;
		_strRequestQuestion	= strRequestQuestion;
		_cMembersMax		= cMembersMax;
		_nCategory			= nCat;
		_nSubCategory		= nSubCat;
	}

	/// <summary>
	/// Builds from a service GroupInfo and converts both dates to UTC. Dump and GetGroupInfo
	/// convert them back to local time when showing or sending them.
	/// </summary>
	internal Group(User owner, GroupInfo gi)
		: this(gi.ID, gi.Name, gi.Description, gi.DateCreated.ToUniversalTime(), gi.DateModified.ToUniversalTime(), 
		gi.Key, owner, gi.ProfilePath, gi.ImageType, gi.Listed, gi.RequestQuestion, gi.Category, gi.SubCategory, gi.Featured, gi.MaxMembers, gi.AllMembersLead) {
		
		}

	/// <summary>
	/// Records which routable host last connected for this group, stamped with local time, not UTC.
	/// </summary>
	internal void RoutableConnect(Host host) {
		_hostLastRoutableConnect = host;
		_dateLastRoutableConnect = DateTime.Now;
	}

	public DateTime DateLastRoutableConnect {
		get { return _dateLastRoutableConnect; }
	}

	public Host HostLastRoutableConnect {
		get { return _hostLastRoutableConnect; }
	}

	public string PublicUrl {
		get { return "/GroupProfiles/?id=" + ID.Value; }
	}

	public string ImageUrl2 {
		get { return Grouper.WebServiceClientUtils.Profiles.GetGroupImageURL2(_id.Value, _nImageType); }
	}

	public string ImageUrl {
		get { return Grouper.WebServiceClientUtils.Profiles.GetGroupImageURL(_id.Value, _nImageType); }
	}

	internal void AddUser(User user) {
		if (user == null)
			return;

		// under the lock that the screens copy the members under
		lock (_setUsers)
			_setUsers.Add(user);
	}

	internal void RemoveUser(User user) {
		lock (_setUsers)
			_setUsers.Remove(user);
	}

	public void Dump(StringBuilder sb) {
		using (StringWriter sw = new StringWriter(sb)) {
		using (IndentedTextWriter tw = new IndentedTextWriter(sw, "   ")) {
			Dump(tw);
		}
		}
	}

	/// <summary>
	/// Lists members in three passes. First come members on non-routable hosts whose parent is the
	/// master host, two indent levels deep. Next come online routable hosts, each followed by its
	/// non-routable child hosts indented one step more. Last come members whose host is not online
	/// in this group. This pass walks Users directly, not a copy.
	/// </summary>
	public void Dump(IndentedTextWriter tw) {
		tw.WriteLine("Group: " + _strName);
		tw.Indent++;
		tw.WriteLine("ID: " + ID.ToString());
		tw.WriteLine("Created: " + _dateCreated.ToLocalTime().ToString("g"));
		tw.WriteLine("Listed: " + _fListed.ToString());
		tw.WriteLine("Featured: " + _fFeatured.ToString());
		tw.WriteLine("AllMembersLead: " + _fAllMembersLead.ToString());
		if (IsConnecting)
			tw.WriteLine("Connecting");
		tw.Indent++;

		foreach (User user in Users) {
			Host host = user.Host;
			if (! host.IsRoutable) {
				Host hostParent = host.GetParent(this);
				if (hostParent != null && hostParent.ID == HostID.Master)
					DumpUser(tw, user);
			}
		}
		tw.Indent--;
		foreach (User user in Users) {
			Host host = user.Host;
			if (host != null && host.IsRoutable && host.IsOnlineIn(this)) {
				DumpUser(tw, user);
				foreach (User userChild in Users) {
					Host hostChild = userChild.Host;
					if (hostChild != null && ! hostChild.IsRoutable && userChild.Host.GetParent(this) == host) {
						tw.Indent++;
						DumpUser(tw, userChild);
						tw.Indent--;
					}
				}
			}
		}
		foreach (User user in Users) {
			if (! user.Host.IsOnlineIn(this))
				DumpUser(tw, user);
		}
		tw.Indent--;
		tw.WriteLine("");
	}

	/// <summary>
	/// Writes one line per member as flag columns, then the nickname. The columns are routable (R)
	/// or not (N), online (*), logged in (+), and creator (C) or leader (L). For example, a
	/// logged-in creator on an online routable host prints "R*+C: name".
	/// </summary>
	void DumpUser(IndentedTextWriter tw, User user) {
		Host h = user.Host;
		if (h != null) {
			tw.Write(h.IsRoutable ? "R" : "N");
			tw.Write(h.IsOnlineIn(this) ? "*" : " ");
		} else {
			tw.Write("  ");
		}
		tw.Write(user.IsLoggedInTo(this) ? "+" : " ");
		if (user == _creator)
			tw.Write("C");
		else if (user.IsLeaderOf(this))
			tw.Write("L");
		else
			tw.Write(" ");
		tw.Write(": ");
		tw.WriteLine(user.Nickname);
	}


	public ICollection OnlineUsers {
		get {
			ArrayList list = new ArrayList();
			// Walks a copy of the set so that concurrent AddUser and RemoveUser calls do not
			// change the collection during the loop.
			foreach (User user in new ArrayList(Users)) {
				if ((user != null) && (user.IsLoggedInTo(this)))
					list.Add(user);
			}
			return list;
		}
	}

	/// <summary>
	/// Draws j uniformly from 0 to Count-1 and returns the j-th host in the set's enumeration
	/// order. For example, with 3 hosts and j = 2, it skips two and returns the third. It returns
	/// null when no routable host is online.
	/// </summary>
	internal Host PickRandomOnlineRoutableHost() {
		ICollection hosts = OnlineRoutableHosts;
		if (hosts.Count == 0)
			return null;
		int j = Group.__rand.Next(hosts.Count);
		foreach (Host host in hosts) {
			if (j-- == 0)
				return host;
		}

		return null;
	}

	/// <summary>
	/// Swaps each position i with a position j drawn from the whole list. For example, with
	/// [A,B,C], i = 0 and j = 2 give [C,B,A]. Callers get the routable hosts in a random order to
	/// try in turn.
	/// </summary>
	internal ICollection SortRoutableHosts() {
		// Sort these so we're trying a random order
		ArrayList hosts = new ArrayList(RoutableHosts);
		int c = hosts.Count;
		for (int i = 0; i < hosts.Count; i++) {
			int j = Group.__rand.Next(c);
			if (i != j) {
				object o = hosts[i];
				hosts[i] = hosts[j];
				hosts[j] = o;
			}
		}
		return hosts;
	}

	public ICollection Hosts {
		get {
			Set set = new Set();
			foreach (User user in new ArrayList(Users))
				set.Add(user.Host);
			return set;
		}
	}

	public ICollection RoutableHosts {
		get {
			Set set = new Set();
			foreach (User user in new ArrayList(Users)) {
				Host host = user.Host;
				// The Contains check keeps each host once even when several members share it.
				if (host.IsRoutable && ! set.Contains(host))
					set.Add(host);
			}
			return set;
		}
	}

	public ICollection OnlineHosts {
		get {
			Set set = new Set();
			foreach (User user in new ArrayList(Users)) {
				Host host = user.Host;
				if (host.IsOnlineIn(this) && ! set.Contains(host))
					set.Add(host);
			}
			return set;
		}
	}

	public ICollection OnlineRoutableHosts {
		get {
			Set set = new Set();
			foreach (User user in new ArrayList(Users)) {
				Host host = user.Host;
				if (host.IsRoutable && host.IsOnlineIn(this) && ! set.Contains(host))
					set.Add(host);
			}
			return set;
		}
	}

	public ICollection OnlineNonRoutableHosts {
		get {
			Set set = new Set();
			foreach (User user in new ArrayList(Users)) {
				Host host = user.Host;
				if (! host.IsRoutable && host.IsOnlineIn(this) && ! set.Contains(host))
					set.Add(host);
			}
			return set;
		}
	}

	internal ICollection NonRoutableHosts {
		get {
			Set set = new Set();
			foreach (User user in new ArrayList(Users)) {
				Host host = user.Host;
				if (! host.IsRoutable && ! set.Contains(host))
					set.Add(host);
			}
			return set;
		}
	}

	/// <summary>
	/// Applies only the attributes present on elt, as reported by XmlUtils.Read, and returns true
	/// if any stored value differed. The server-image and category attributes count as a change
	/// just by being present. For example, a category equal to the current one still returns true.
	/// </summary>
	internal bool ChangeProperties(XmlElement elt) {
		bool changed = false;

		string s;
		if (XmlUtils.Read(elt, "name", out s)) {
			if (s != _strName) {
				_strName = s;
				changed = true;
			}
		}
		if (XmlUtils.Read(elt, "description", out s)) {
			if (s != _strDescription) {
				_strDescription = s;
				changed = true;
			}
		}
		int d;
		if (XmlUtils.Read(elt, "image-type", out d)) {
			if (d != _nImageType) {
				_nImageType = d;
				changed = true;
			}
		}
		if (elt.HasAttribute("server-image")) //need to update specific profile!
			changed = true;
		bool b = false;
		if (XmlUtils.Read(elt, "listed", out b)) {
			if (b != _fListed) {
				_fListed = b;
				changed = true;
			}
		}
		if (XmlUtils.Read(elt, "request-question", out s)) {
			if (s != _strRequestQuestion) {
				_strRequestQuestion = s;
				changed = true;
			}
		}
		if (elt.HasAttribute("category")) //need to update specific profile!
			changed = true;
		short nCat;
		if (XmlUtils.Read(elt, "category", out nCat)) {
			if (nCat != _nCategory) {
				_nCategory = nCat;
				changed = true;
			}
		}
		if (XmlUtils.Read(elt, "sub-category", out nCat)) {
			if (nCat != _nSubCategory) {
				_nSubCategory = nCat;
				changed = true;
			}
		}
		bool fFeatured = false;
		if (XmlUtils.Read(elt, "featured", out fFeatured)) {
			if (fFeatured != _fFeatured) {
				_fFeatured = fFeatured;
				changed = true;
			}
		}
		bool fAllMembersLead = false;
		if (XmlUtils.Read(elt, "all-members-lead", out fAllMembersLead)) {
			if (fAllMembersLead != _fAllMembersLead) {
				_fAllMembersLead = fAllMembersLead;
				changed = true;
			}
		}

		return changed;
	}

	/// <summary>
	/// Mirrors the constructor's date handling by converting DateCreated back to local time. The
	/// key, DateModified and MaxMembers are not copied.
	/// </summary>
	public Grouper.Network.UsersService.GroupInfo GetGroupInfo() {
		Grouper.Network.UsersService.GroupInfo gi = new Grouper.Network.UsersService.GroupInfo();
		gi.ID = ID;
		gi.CreatorID = Creator.ID;
		gi.ImageType = ImageType;
		gi.Listed = Listed;
		gi.Name = Name;
		gi.Description = Description;
		gi.ProfilePath = ProfilePath;
		gi.DateCreated = DateCreated.ToLocalTime();
		gi.RequestQuestion = RequestQuestion;
		gi.Category = Category;
		gi.SubCategory = SubCategory;
		gi.Featured = Featured;
		gi.AllMembersLead = AllMembersLead;
		return gi;
	}

	/// <summary>
	/// Takes the editable profile fields of gi (after the service accepted them); ID, creator,
	/// key and dates stay as they were.
	/// </summary>
	public void UpdateProfile(Grouper.Network.UsersService.GroupInfo gi) {
		_strName = gi.Name;
		_strDescription = gi.Description;
		_nImageType = gi.ImageType;
		_fListed = gi.Listed;
		_strRequestQuestion = gi.RequestQuestion;
		_nCategory = gi.Category;
		_nSubCategory = gi.SubCategory;
		_fFeatured = gi.Featured;
		_fAllMembersLead = gi.AllMembersLead;
	}

	/// <summary>
	/// Compares the current values with gi and writes only the differing ones as attributes. A
	/// rename also records old-name. RequestQuestion is compared through the property, so an empty
	/// stored question compares as the fallback text. It returns null when nothing differs, so
	/// callers can skip sending.
	/// </summary>
	internal XmlDocument GetChanges(Grouper.Network.UsersService.GroupInfo gi) {
		XmlDocument doc = new XmlDocument();
		XmlElement elt = doc.CreateElement("group-change");
		doc.AppendChild(elt);

		bool haveChanges = false;
		if (Name != gi.Name) {
			elt.SetAttribute("name", gi.Name);
			elt.SetAttribute("old-name", Name);
			haveChanges = true;
		}
		if (Description != gi.Description) {
			elt.SetAttribute("description", gi.Description);
			haveChanges = true;
		}
		if (ImageType != gi.ImageType) {
			elt.SetAttribute("image-type", gi.ImageType.ToString());
			haveChanges = true;
		}
		if (Listed != gi.Listed) {
			elt.SetAttribute("listed", gi.Listed.ToString());
			haveChanges = true;
		}
		if (AllMembersLead != gi.AllMembersLead) {
			elt.SetAttribute("all-members-lead", gi.AllMembersLead.ToString());
			haveChanges = true;
		}
		if (RequestQuestion != gi.RequestQuestion) {
			elt.SetAttribute("request-question", gi.RequestQuestion);
			haveChanges = true;
		}
		if (Category != gi.Category) {
			elt.SetAttribute("category", gi.Category.ToString());
			haveChanges = true;
		}
		if (SubCategory != gi.SubCategory) {
			elt.SetAttribute("sub-category", gi.SubCategory.ToString());
			haveChanges = true;
		}
		if (Featured != gi.Featured) {
			elt.SetAttribute("featured", gi.Featured.ToString());
			haveChanges = true;
		}
		return haveChanges ? doc : null;
	}

	/// <summary>
	/// Writes the ID with GroupID.ToString. PublicUrl and ImageUrl use ID.Value instead.
	/// </summary>
	public XmlElement CreateIDElement(XmlDocument doc) {
		return CreateIDElement(doc, "group");
	}

	public XmlElement CreateIDElement(XmlDocument doc, string strElt) {
		XmlElement elt = doc.CreateElement(strElt);
		elt.SetAttribute("id", ID.ToString());
		return elt;
	}


	/// <summary>
	/// Returns the live set itself, not a copy. AddUser and RemoveUser lock it, and the views above
	/// copy it before iterating.
	/// </summary>
	public ICollection Users { get { return _setUsers; } }

	public GroupID ID {
		[System.Diagnostics.DebuggerStepThrough]
		get { return _id; }
	}

	public User Creator {
		get { return _creator; }
	}

	public string Name {
		get { return _strName; }
	}

	public string Description {
		get { return _strDescription; }
		set { _strDescription = value; }
	}

	public bool Listed {
		get { return _fListed; }
		set { _fListed = value; }
	}

	public bool Featured {
		get { return _fFeatured; }
		set { _fFeatured = value; }
	}

	public bool AllMembersLead {
		get { return _fAllMembersLead; }
		set { _fAllMembersLead = value; }
	}

	public string RequestQuestion {
		// A null or empty stored question reads as this fallback, so the getter never returns an
		// empty string.
		get { return (_strRequestQuestion == null || _strRequestQuestion.Length == 0) ? "Do you like movies about gladiators?" : _strRequestQuestion; }
		set { _strRequestQuestion = value; }
	}

	public DateTime DateCreated {
		get { return _dateCreated; }
	}

	public bool IsConnecting {
		get { return _fConnecting; }
		set { _fConnecting = value; }
	}

	public bool SendLogin {
		get { return _fSendLogin; }
		set { _fSendLogin = value; }
	}

	public DateTime DateModified {
		get { return _dateModified; }
		set { _dateModified = value; }
	}

	public string ProfilePath {
		get { return _strProfilePath; }
	}

	public int ImageType {
		get { return _nImageType; }
		set { _nImageType = value; }
	}

	public override string ToString() {
		return Name;
	}

	public int MaxMembers {
		get { return _cMembersMax; }
	}

	public short Category {
		get { return _nCategory; }
		set { _nCategory = value; }
	}

	public short SubCategory {
		get { return _nSubCategory; }
		set { _nSubCategory = value; }
	}

	public string CategoryDispText
	{
		get {
			StringBuilder sb = new StringBuilder();
			sb.Append(" / ");
			return sb.ToString();
		}
	}

	public string NumOfMembers {
		get {
			// One member gives "One member"; any other count, zero included, gives "N members",
			// such as "0 members".
			if (Users.Count == 1) return "One member";
			else 				  return "" + Users.Count + " members";
		}
	}

	/// <summary>
	/// Uses the group's shared key and the IV given, a fresh one from the IV property for each
	/// message, sent alongside it.
	/// </summary>
	public ICryptoTransform CreateEncryptor(string strIV) {
		// strIV must be base64 for a block-sized byte array, as produced by IV. Otherwise the
		// conversion or the key's cipher throws.
		byte[] rgb = Convert.FromBase64String(strIV);
		return Crypto.CreateEncryptor(Crypto.Key, rgb);
	}

	public ICryptoTransform CreateDecryptor(string strIV) {
		byte[] rgb = Convert.FromBase64String(strIV);
		return Crypto.CreateDecryptor(Crypto.Key, rgb);
	}

	/// <summary>
	/// Creates the cipher on first use with double-checked locking on this. It decodes _strKey once
	/// and then clears it, so afterwards the key exists only inside the cipher. If decoding throws,
	/// _crypto stays null and _strKey stays set, so the next access tries again.
	/// </summary>
	RijndaelManaged Crypto {
		get {
			if (_crypto == null) {
				lock (this) {
					if (_crypto == null) {
						// the key is set before other threads see the instance
						RijndaelManaged crypto = new RijndaelManaged();
						crypto.Key = Convert.FromBase64String(_strKey);
						_strKey = null;
						_crypto = crypto;
					}
				}
			}
			return _crypto;
		}
	}

	/// <summary>
	/// A new random IV, in base64, at each read: the sender passes it to CreateEncryptor and sends
	/// it alongside the encrypted data, for CreateDecryptor at the other end.
	/// </summary>
	public string IV {
		get {
			// The IV length equals the cipher block size in bytes, 16 for Rijndael's default
			// 128-bit block, which is 24 base64 characters.
			byte[] rgb = new byte[Crypto.BlockSize / 8];
			__rng.GetBytes(rgb);
			return Convert.ToBase64String(rgb);
		}
	}

	User _creator;
	string _strName;
	string _strDescription;
	DateTime _dateCreated;
	DateTime _dateModified;
	RijndaelManaged _crypto;
	/// <summary>
	/// Base64 shared key, valid only until Crypto first runs, which sets it to null.
	/// </summary>
	string _strKey;
	string _strProfilePath;
	int _nImageType;
	bool _fListed;
	bool _fFeatured;
	bool _fAllMembersLead;
	string _strRequestQuestion;
	int _cMembersMax;
	short _nCategory;
	short _nSubCategory;
	Host _hostLastRoutableConnect;

	/// <summary>
	/// Member set; AddUser and RemoveUser change it under a lock on this object.
	/// </summary>
	Grouper.WebClientUtils.Set _setUsers = new Grouper.WebClientUtils.Set();

	bool _fConnecting = false;
	bool _fSendLogin = false;
	DateTime _dateLastRoutableConnect = DateTime.MinValue;
	DateTime _dateLastUpdate = DateTime.MinValue;
	GroupID _id;
	/// <summary>
	/// Shared by PickRandomOnlineRoutableHost and SortRoutableHosts for host choice only; IVs come
	/// from __rng.
	/// </summary>
	static Random __rand = new Random();
	static RandomNumberGenerator __rng = new RNGCryptoServiceProvider();
}
}
