using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.IO;
using System.CodeDom.Compiler;

using Grouper.WebClientUtils;
using Grouper.Network.UsersService;
using _HostID = Grouper.Network.UsersService.HostID;
using _UserID = Grouper.Network.UsersService.UserID;

namespace Grouper.Network {
  // first pass: internal is for members
  // external is for everything else (default)

  public class Host {

    // true if this host can be used as a forwarding host (i.e. its IP address is directly accessible from the general Internet)
    private bool _fRoutable;

    private bool _fUseLocalEndPoint;

    private IPEndPoint _ep;

    private Hashtable _mapUsers = new Hashtable();

    // key is Group, value is Host
    private Hashtable _mapParents;

    // online if present, and the value is true
    // offline if not present, or not true value
    private Hashtable _mapOnline = new Hashtable();

    // local area network addresses
    // may be null
    private ICollection _rgLocalAddresses;
    private int _nLocalPort;

    private IPEndPoint _epLocal = null;

    internal QosInfo _qos = null;

    // NOTE: the indended semantic here is the time a client was last able to _contact_ the client (login time)
    // NOT the last time an client thought they could use this client as a parent, nor is it the last time techinically we found out this client as was online
    // (i.e. this is not last 'fingered' times)
    private DateTime _dateLastOnline = DateTime.MinValue;

    private readonly HostID _id;

    // internal member-only constructor
    protected Host(HostID id) {
      _id = id;
      // Until a user is added, the name is the bracketed ID.
      _strName = "<" + _id.ToString() + ">";
    }

    public Host(HostID id, bool fRoutable, IPEndPoint ep) :
        this(id)
    {
      _fRoutable = fRoutable;
      _ep = ep;
    }
   
    private string _strName;

    internal void AddUser(User user) {
      // Adding the same user ID again replaces the entry. The display name follows the most
      // recently added user and is not reset when that user is removed.
      _mapUsers[user.ID] = user;

      // compute the name 'on the fly'
      _strName = user.ToString();
    }

    internal void RemoveUser(User user) {
      _mapUsers.Remove(user.ID);
    }

    public void Dump(StringBuilder sb) {

      using (StringWriter sw = new StringWriter(sb)) {
        using (IndentedTextWriter tw = new IndentedTextWriter(sw, "   ")) {
          Dump(tw);
        }
      }
    }

    internal void Dump(IndentedTextWriter tw) {
      if (IsRoutable)
        tw.Write("R");
      else
        tw.Write("N");

      tw.Write(IsOnline ? '*' : ' ');

      tw.WriteLine(" " + ID.ToString() + ", " + Name);
      tw.Indent++;

      if (_ep != null)
        tw.WriteLine(_ep.ToString());

      if (LocalAddresses != null)
        foreach (AddrMaskPair addr in LocalAddresses)
          tw.WriteLine(" Local: " + new IPAddress(addr.Address) + " : " + new IPAddress(addr.NetMask));

      if (this.QosInfo != null)
        tw.WriteLine(" Available: " + (QosInfo.AvailableBridgingBandwidth / 1000.0));

      // dump the parents for non-routable
      if (_mapParents != null)
        foreach (DictionaryEntry entry in new ArrayList(_mapParents)) {
          Group group = (Group) entry.Key;
          Host host = (Host) entry.Value;

          if (group == null || host == null)
            continue;

          tw.WriteLine("Parent ['" + group.Name + "']: " + host.Name);
        }

      tw.Indent++;

      // The users are copied for the same reason as the parents above.
      foreach (User user in new ArrayList(Users))
        if (user != null)
          user.Dump(tw);

      tw.Indent--;
      tw.Indent--;

      tw.WriteLine("");
    }

    // this is used to get an accurate snapshot of a routable flag
    internal void SetRoutable(bool fRoutable) {
      _fRoutable = fRoutable;
    }

    // this is used to get an accurate snapshot of a routable flag
    internal void SetRoutability(bool fRoutable, IPEndPoint ep) {
      SetRoutable(fRoutable);
      _ep = ep;
    }

    
    internal bool UseLocalEndPoint {
      get {
        // This needs both the flag and a non-null address set, so clearing the addresses is enough
        // to stop LAN use.
        return (_fUseLocalEndPoint && _rgLocalAddresses != null);
      }
    }

    /// <summary>
    /// The first LAN failure only forgets the specific end point, so another address can be tried.
    /// A failure with no end point left turns LAN use off until LocalEndPoint or LocalAddresses
    /// enables it again.
    /// </summary>
    internal void FailedLANConnect() {
      if (_epLocal != null)
        _epLocal = null;
      else
        _fUseLocalEndPoint = false;
    }

    internal IPEndPoint LocalEndPoint {
      get {
        return _epLocal;
      }

      // Assigning null also turns LAN use off. Any non-null value turns it on.
      set {
        _epLocal = value;
        _fUseLocalEndPoint = (value != null);
      }
    }

    internal ICollection LocalAddresses {
      get {
        return _rgLocalAddresses;
      }

      set {

        // if we disable local connections, make sure to localize _ep to it
        // the empty set must defensively count as the same as a null set
        // so we do not prematurely disable LAN functionality

        if (_fUseLocalEndPoint && _epLocal != null) {

          // disable local end point if our new end point set
          // does not include _ep

          bool fFound = false;

          // A null set cannot contain the end point, so fFound stays false and the end point is
          // cleared.
          if (value != null)
            foreach (AddrMaskPair addr in value)
              if (addr.Address == _epLocal.Address.Address) {
                fFound = true;
                break;
              }

          if (!fFound)
            _epLocal = null;

          _rgLocalAddresses = value;
          _fUseLocalEndPoint = (_rgLocalAddresses != null && _rgLocalAddresses.Count > 0);
        } else if (!_fUseLocalEndPoint && _rgLocalAddresses != null && _rgLocalAddresses.Count > 0 && value != null && value.Count > 0 && _rgLocalAddresses.Count == value.Count) {
          // if the implicit data we used to format the connection point probably did not change, use it!
          //  (addresses identical except one of them having changed)

          foreach (AddrMaskPair addrOld in _rgLocalAddresses) {
            // Each old address must appear exactly once in the new set, with the same address and
            // mask. If any old entry matches zero or several new entries, the new set is adopted,
            // LAN use is re-enabled and the end point is cleared so it gets formed again. If every
            // old entry matches once, the stored set and end point stay as they were.
            int nSame = 0, nDifferent = 0;

            foreach (AddrMaskPair addrNew in value)
              if (addrOld.Address != addrNew.Address || addrOld.NetMask != addrNew.NetMask) {
                nDifferent++;
              } else {
                nSame++;
              }

            // fail if wrong number of different or excessive matches
            if (nSame != 1 || nDifferent != value.Count - 1) {
              _rgLocalAddresses = value;
              _fUseLocalEndPoint = true;
              _epLocal = null;
              break;
            }
          }
        } else {
          // This covers a null or empty set on either side, a change in count, and a first
          // assignment. LAN use follows whether the new set has any entries.
          _rgLocalAddresses = value;
          _fUseLocalEndPoint = (_rgLocalAddresses != null && _rgLocalAddresses.Count > 0);
        }
      }
    }

    internal int LocalPort {
      get {
        return _nLocalPort;
      }

      set {
        // Setting the same port again is a no-op, so a working end point is not thrown away.
        if (!(_nLocalPort != value))
          return;

        // clear our existing addresss
        _nLocalPort = value;
        // The end point held the old port, so it has to be formed again.
        _epLocal = null;
      }
    }

    // get a set of endpoints that can be used to REACH the hostOther over this LAN
    // only return the empty set if our LAN addresses are identical
    //  note that this requires some sort of inspection, so don't call this routinely unless disabling LAN connection is immediinet
    // return null when we cannot or should not connect to the other host
    internal ICollection GetEndPointsOnSameSubnetAs(Host hostOther) {
      // we can't advertise a local end point since we don't have a way to determine subnet localness
      if (hostOther == null)
        return null;

      // one of us doesn't have any LAN addresses
      // don't even try
      if (LocalAddresses == null || hostOther.LocalAddresses == null)
        return null;

      // Created lazily, so the result is either null or holds at least one end point.
      ArrayList al = null;

      // find common subnets
      foreach (AddrMaskPair addrThis in LocalAddresses) {
        uint this_uAddr = addrThis.Address;
        uint this_uNetMask = addrThis.NetMask;

        foreach (AddrMaskPair addrOther in hostOther.LocalAddresses) {
          uint other_uAddr = addrOther.Address;
          uint other_uNetMask = addrOther.NetMask;

          uint _uNetMask = this_uNetMask | other_uNetMask;

          // we won't guard against comming up with a subnet { 0, 0 } here
          // guarding against it would be unrealistic anyway, as loopback can be as small as 127.x.x.x.

          uint this_uNet = this_uAddr & _uNetMask;
          uint other_uNet = other_uAddr & _uNetMask;

          if (this_uNet == other_uNet) {

            if (al == null)
              al = new ArrayList();

            // This host's own address is added once for every matching pair, so the same end point
            // can appear more than once. If no pair matches, al stays null and null is returned.
            al.Add(new IPEndPoint(new IPAddress(this_uAddr), LocalPort));
          }
        }
      }

      return al;
    }

    // internal part: non networking related

    // needed for parent relationships
    public Host GetOnlineParent() {
      if (_mapParents == null)
        return null;

      // shuffle
      ArrayList al = new ArrayList(_mapParents.Values);

      // The order is randomized so that load is spread across the parents. The first online parent
      // in that order wins, or null is returned if none are online.
      foreach (Host host in WebServiceClientUtils.Utils.Randomize(al))
        if (host.IsOnline)
          return host;

      return null;
    }

    internal Host GetParent(Group group) {
      if (_mapParents == null)
        return null;

      return (Host)_mapParents[group];
    }

    /// <summary>
    /// Passing a null parent removes the entry, so the map never holds null values.
    /// </summary>
    internal void SetParent(Group group, Host hostParent) {
      if (hostParent == null) {
        DisownParent(group);
        return;
      }

      if (_mapParents == null)
        _mapParents = new Hashtable();

      _mapParents[group] = hostParent;
    }

    internal void DisownParent(Group group) {
      if (group == null)
        return;

      if (_mapParents != null) {
        _mapParents.Remove(group);
      }
    }

    public bool HasParent(Host parent) {
      return _mapParents != null && _mapParents.ContainsValue(parent);
    }

    // get online peers only
    internal ICollection GetOnlinePeers(ICollection rgGroups)
    {
      return GetPeers(rgGroups, true);
    }

    // get online and offline peers
    internal ICollection GetPeers(ICollection rgGroups)
    {
      return GetPeers(rgGroups, false);
    }

    internal ICollection GetPeers(ICollection rgGroups, bool fOnlineOnly)
    {
      // we need to use a set here to avoid the possibility of duplicate entires from the snapshot
      Set set = new Set();

      foreach (Group group in rgGroups) {

        // first check whether this host belongs to this group, as seen through our LCS
        // it is possible that our GroupManager had this group in its list when it sent us our initial 'lcs'
        // but then removed the group shortly thereafter
        if (!IsMemberOf(group))
          continue;

        foreach (Host host in group.Hosts) {

          // fonly routable hosts qualify as same level
          // we don't use 'this's perspective of others membership to determine this by choice
          if (!host.IsRoutable)
            continue;

          // don't add ourselves, but add everyone else
          if (host == this)
            continue;

          if (fOnlineOnly && !host.IsOnlineIn(group))
            continue; 

          set.Add(host);
        }
      }

      return set;
    }

    // get online peers only
    internal ICollection GetOnlinePeers(Group group)
    {
      return GetPeers(group, true);
    }

    // get online and offline peers
    internal ICollection GetPeers(Group group)
    {
      return GetPeers(group, false);
    }

    internal ICollection GetPeers(Group group, bool fOnlineOnly)
    {
      ArrayList al = new ArrayList();

      foreach (Host host in group.Hosts) {
        // same PURPOSE as in the above overload
        if (!host.IsRoutable)
          continue;

        // don't add ourselves, but add everyone else
        if (host == this)
          continue;

        if (fOnlineOnly && !host.IsOnlineIn(group))
          continue; 

        al.Add(host);
      }

      return al;
    }

    // these are the same PURPOSE as GetPeers, but have a different focus (children instead of peers)
    internal ICollection GetOnlineChildren(ICollection rgGroups)
    {
      return GetChildren(rgGroups, true);
    }

    internal ICollection GetChildren(ICollection rgGroups)
    {
      return GetChildren(rgGroups, false);
    }

    internal ICollection GetChildren(ICollection rgGroups, bool fOnlineOnly)
    {
      // we need to use a set here to avoid the possibility of duplicate entires from the snapshot
      Set set = new Set();

      foreach (Group group in rgGroups) {

        // first check whether this host belongs to this group, as seen through our LCS
        // it is possible that our GroupManager had this group in its list when it sent us our initial 'lcs'
        // but then removed the group shortly thereafter
        if (!IsMemberOf(group))
          continue;

        // we want to iterate over all hosts
        // bacause we ARE the parent for any host claiming to parent here
        // so we want to iterate over all hosts, not just our peers
        foreach (Host host in group.Hosts) {

        // fonly hosts not routable qualify as children
        // we don't use 'this's perspective of others membership to determine this by choice
        if (host.IsRoutable)
          continue;

          if  (fOnlineOnly && !host.IsOnlineIn(group))
            continue; 

          // only our hosts can be our children
          if (host.GetParent(group) != this)
            continue;

          set.Add(host);
        }
      }

      return set;
    }

    // get online peers only
    internal ICollection GetOnlineChildren(Group group)
    {
      return GetChildren(group, true);
    }

    // get online and offline peers
    internal ICollection GetChildren(Group group)
    {
      return GetChildren(group, false);
    }

    internal ICollection GetChildren(Group group, bool fOnlineOnly)
    {
      // we need to use a set here to avoid the possibility of duplicate entires from the snapshot
      Set set = new Set();

      // we want to iterate over all hosts
      // bacause we ARE the parent for any host claiming to parent here
      // so we want to iterate over all hosts, not just our peers
      foreach (Host host in group.Hosts) {

        // same PURPOSE as in the above overload
        if (host.IsRoutable)
          continue;

        if  (fOnlineOnly && !host.IsOnlineIn(group))
          continue;

        // only our hosts can be our children
        if (host.GetParent(group) != this)
          continue;

        set.Add(host);
      }

      return set;
    }

    // gets anywhere from 0 and rgGroups.Count Hosts
    // this assumes rgGroups is only a superset of potential parents
    // if we don't have a parent assigned for any of the given groups
    // we should consider that group as not contributing to a return value
    internal ICollection GetParents(ICollection rgGroups)
    {

      Set set = new Set();

      Host host;
      // Groups with no parent assigned add nothing, and the set merges a parent shared by several
      // groups, so the result has between zero and rgGroups.Count hosts.
      foreach (Group group in rgGroups) {

        host = GetParent(group);

        if (host == null)
          continue;

        set.Add(host);
      }

      return set;

    }

    internal ICollection GetForwardingHosts(ICollection rgGroups) {

      Set set = new Set();

      foreach (Group group in rgGroups)
        foreach (Host hostPotential in group.OnlineHosts) {

          if (hostPotential == this)
            continue;

          // Non-routable hosts are reached only when this host is their parent for that group.
          // Others are reached through their own parents.
          if (hostPotential.IsRoutable || hostPotential.GetParent(group) == this)
            set.Add(hostPotential);
        }

      return set;

    }

    internal ICollection GetNotificationHosts(Host hostSource, Group group) {

      ArrayList al = new ArrayList();

      // A routable host forwards to its online children other than the source. It sends to peers
      // only when the notice starts here or comes from one of its own non-routable children. This
      // keeps a notice that arrived from a peer from being echoed back to the peer level.
      if (IsRoutable) {
        foreach (Host host in GetOnlineChildren(group))
          if (host != hostSource)
            al.Add(host);

        if (hostSource == this || (!hostSource.IsRoutable && hostSource.GetParent(group) == this))
          foreach (Host host in GetOnlinePeers(group))
            if (host != hostSource)
              al.Add(host);

      } else if (hostSource == this && IsOnlineIn(group)) {
        al.Add(GetParent(group));
      }
        

      return al;

    }

    internal ICollection GetNotificationHosts(Group group) {

      return GetNotificationHosts(new Group[] { group });

    }

    internal ICollection GetNotificationHosts(ICollection rgGroups) {

      // Non-routable hosts reach others only through their parents. Routable hosts send directly
      // to routable online hosts and to the online children they parent.
      if (IsRoutable)
        return GetForwardingHosts(rgGroups);
    
      // if we are nonroutable use THIS for the notificationHostSource!
      return GetParents(rgGroups);
    }

    // internal part:
    internal ICollection GetOnlineUsers(Group group) {
      ArrayList al = new ArrayList();

      foreach (User user in Users)
        if (user.IsMemberOf(group) && user.IsLoggedIn)
          al.Add(user);

      return al;
    }


    // public part:
    public virtual ICollection Groups {
      get {
        // do we have to copy our users to avoid race conditions?
        // (the answer is yes, because we were getting exceptions)

        // hmmm, need to make a temporary collection to avoid race conditions as we are building a set
        Set set = new Set();

        // Users are copied first because the user map can change while the set is being built.
        foreach (User user in new ArrayList(Users))
          foreach (Group group in user.Groups)
            set.Add(group);

        return set;
      }
    }

    public virtual bool IsMemberOf(Group group) {
      foreach (User user in Users)
        if (user.IsMemberOf(group))
          return true;

      return false;
    }

    public bool IsMemberOfOneOf(ICollection rgGroups) {
      if (rgGroups != null)
        foreach (Group group in rgGroups)
          if (IsMemberOf(group))
            return true;

      return false;
    }

    public ICollection GetMembersOf(Group group) {
      ArrayList al = new ArrayList();

      foreach (User user in Users)
        if (user.IsMemberOf(group))
          al.Add(user);

      return al;
    }

    public virtual ICollection GetCommonGroups(Host host) {
      ArrayList al = new ArrayList();

      if (host == null)
        return al;

      foreach (Group group in Groups)
        if (host.IsMemberOf(group))
          al.Add(group);

      return al;
    }

    public virtual ICollection GetCommonGroups(User user) {
      ArrayList al = new ArrayList();

      if (user == null)
        return al;

      foreach (Group group in Groups)
        if (user.IsMemberOf(group))
          al.Add(group);

      return al;
    }


    // this host is going offline!
    internal void TakeOffline() {
      // idempotent with MasterHost

      foreach (Group group in Groups)
        this.SetOnlineIn(group, false);

      if (_mapParents != null)
        _mapParents.Clear();
    }

    // these functions are internal
    internal void SetOnlineIn(Group group, bool fOnline) {
      // If the map is null, online state can neither be set nor read, and every group reads as
      // offline.
      if (_mapOnline == null)
        return;

      // Going offline removes the key rather than storing false, so IsOnline can test only for a
      // true value being present.
      if (fOnline)
        _mapOnline[group.ID] = fOnline;
      else
        _mapOnline.Remove(group.ID);

    }

    public virtual bool IsOnlineIn(Group group) {

      if (group == null)
        return false;

      if (_mapOnline != null) {
        object val = _mapOnline[group.ID];

        // Anything other than a stored boolean true counts as offline.
        if (val != null && val is bool && (bool)val)
          return true;
      }

      return false;
    }

    public bool IsOnlineIn(ICollection rgGroups) {

      if (rgGroups != null)
        foreach (Group group in rgGroups)
          if (IsOnlineIn(group))
            return true;

      return false;
    }

    internal XmlElement CreateIDElement(XmlDocument doc)
    {
      return CreateIDElement(doc, "host");
    }


    //------------------------------------------------------------------------

    /* PROPERTY ACCESSORS */


    public ICollection Children {
      get {
        // we need to use a set here to avoid the possibility of duplicate entires from the snapshot
        Set set = new Set();

        foreach (Group group in Groups)
          foreach (Host host in group.Hosts)
            // only offline hosts can be children of us
            // also a host is always its own parent, so surely neither of our matching causes is sufficient (or even appropriate)
            // (the second test is just in case our own logic changes, to catch us creating loops)
            if (!host.IsRoutable && host.IsOnlineIn(group) && host.GetParent(group) == this)
              set.Add(host);

        return set;
      }
    }

    public ICollection OnlineUsers {
      get {
        ArrayList al = new ArrayList();

        foreach (User user in Users)
          if (user.IsLoggedIn)
            al.Add(user);

        return al;
      }
    }


    public ICollection OnlineGroups {
      get {
        ArrayList al = new ArrayList();

        foreach (Group group in Groups)
          if (IsOnlineIn(group))
            al.Add(group);

        return al;
      }
    }

    public ICollection DisconnectedGroups {
      get {
        ArrayList al = new ArrayList();

        foreach (Group group in Groups)
          if (!IsOnlineIn(group))
            al.Add(group);

        return al;
      }
    }

    public bool ContainsUser(UserID idUser) {
      return _mapUsers.ContainsKey(idUser);
    }

    public ICollection Users {
      get {
        return _mapUsers.Values;
      }
    }

    public bool IsRoutable {
      get {
        return _fRoutable;
      }
    }

    internal bool IsOnline {
      get {
        // A host is online if it is online in at least one group.
        return _mapOnline.ContainsValue(true);
      }
    }

    public IPEndPoint EndPoint { 
      get {
        return _ep;
      }
    }

    // ToString
    public override string ToString() {
      return _strName;
    }

    // Name is an optimization for GUIs (we don't have to call ToString on the master host every time to know what to display)
    public string Name { 
      get {
        return ToString();
      }
    }

    // special parameterized type construcotor for more general callers
    public XmlElement CreateIDElement(XmlDocument doc, string strElt)
    {
      XmlElement elt = doc.CreateElement(strElt);

      elt.SetAttribute("id", this.ID.ToString());
      return elt;
    }

    // ID is used instead of GUID like it is for users because UIDs can be spoofed for users
    public _HostID ID { [DebuggerStepThrough] get { return _id; } }

    public virtual bool IsMaster {
      get {
        return false;
      }
    }

    internal QosInfo QosInfo {
      get {
        return _qos;
      }

      set {
        _qos = value;
      }
    }

    internal void ExtractQos(XmlElement elt) {
      // Malformed QoS data is ignored and the previous value is kept.
      try {
        _qos = new QosInfo(elt);
      } catch {
      }
    }

    public DateTime DateLastOnline {
      get {
        return _dateLastOnline;
      }

      set {
        // The date only moves forward. Older or equal values are ignored, so updates that arrive
        // out of order cannot roll it back.
        if (_dateLastOnline < value)
          _dateLastOnline = value;
      }
    }

    private static IComparer _sorterDateLastOnline = new DateLastOnlineSorterClass();

    private class DateLastOnlineSorterClass : IComparer {

      public int Compare(object x, object y) {
        if (x == y)
          return 0;

        Host hostX = x as Host;
        Host hostY = y as Host;

        // catch null casts early since they don't compare with '-'  handily
        if (hostX == null)
          return 1;

        if (hostY == null)
          return -1;

        DateTime dateX = hostX.DateLastOnline;
        DateTime dateY = hostY.DateLastOnline;

        // The comparison is negated so that the most recently online hosts come first, and
        // MinValue, meaning never online, comes last.
        return -dateX.CompareTo(dateY);
      }
    }

    public IComparer DateLastOnlineSorter {
      get {
        return _sorterDateLastOnline;
      }
    }

  }

  // master host class
  public class MasterHost: Host {

    internal MasterHost(IPEndPoint ep) : base(HostID.Master, true, ep)
    {
    }

    /// <summary>
    /// The master host counts as a member of every group, so it qualifies as a peer in any group.
    /// </summary>
    public override bool IsMemberOf(Group group) {
      return true;
    }

    public override string ToString() {
      return "Master";
    }

    public override ICollection GetCommonGroups(User user) {
      // The master's common groups are simply all of the other side's groups.
      return user.Host.Groups;
    }

    public override ICollection GetCommonGroups(Host host) {
      return host.Groups;
    }

    public override ICollection Groups {
      get {
        return base.Groups;
      }
    }

    public override bool IsMaster {
      get {
        return true;
      }
    }
  }

}
