/*
 * Selects glog entries whose modification count is higher than the count recorded for the entry's
 * author, so only newer entries match. The author-to-count table is either passed in or rebuilt
 * from the XML that ToXml writes, with one user-mod-count element per author. SearchIn limits the
 * search to Glog and GlogEntry containers. Matches tests either an entry itself or, for a shared
 * item reference, its parent folder.
 */
#region

using System.Collections;
using System.Xml;
using Grouper.Network.UsersService;

#endregion

namespace Grouper.Sharing
{
  public class GlogQuery : BaseQuery, ISearchQuery
  {
    public const string Name = "glog";

    public GlogQuery(Hashtable userModCounts)
    {
      _userModCounts = userModCounts;
    }

    // Used to create a new Query from its XML representation
    public GlogQuery(XmlElement elt)
    {
      _userModCounts = new Hashtable();

      // A repeated user-id overwrites the earlier count, and a mod-count that is not an integer
      // makes int.Parse throw.
      foreach (XmlElement userModCountElt in elt.GetElementsByTagName("user-mod-count"))
      {
        var userID = new UserID(userModCountElt.GetAttribute("user-id"));
        int modCount = int.Parse(userModCountElt.GetAttribute("mod-count"));
        _userModCounts[userID] = modCount;
      }
    }

    #region ISearchQuery Members

    public bool Matches(IBrowseItem item)
    {
      if (item is SharedItemReference)
      {
        return IsLocalNewer(item.ParentFolder as GlogEntry);
      }

      return IsLocalNewer(item as GlogEntry);
    }

    public override bool SearchIn(ContainerItem folder)
    {
      if (folder is GlogEntry) return true;
      if (folder is Glog) return true;
      return false;
    }

    public override XmlElement ToXml(XmlDocument doc)
    {
      var elt = doc.CreateElement(Name);

      foreach (UserID userID in _userModCounts.Keys)
      {
        var userModCount = doc.CreateElement("user-mod-count");
        userModCount.SetAttribute("user-id", userID.ToString());
        userModCount.SetAttribute("mod-count", _userModCounts[userID].ToString());
        elt.AppendChild(userModCount);
      }

      return elt;
    }

    /// <summary>
    /// This query has no GURL form, so it returns null.
    /// </summary>
    public string ToGurl()
    {
      return null;
    }
    #endregion

    // Helper routines

    private bool IsLocalNewer(GlogEntry entry)
    {
      if (entry == null) return false;

      // Example: with the table {A: 5}, an entry by A with ModCount 7 matches and one with
      // ModCount 5 does not. An entry whose author is absent from the table never matches.
      object nLocalCountObject = _userModCounts[entry.AuthorID];

      if (nLocalCountObject == null)
      {
        return false;
      }

      return entry.ModCount > (int) nLocalCountObject;
    }

    private Hashtable _userModCounts = null;
  }
}
