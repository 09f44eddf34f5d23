/*
 * Matches shared items that are in their membership's popular-file set, and serializes to an empty
 * popular element or the GURL id "p".
 */
#region

using System.Xml;
using Grouper.WebClientUtils;

#endregion

namespace Grouper.Sharing
{
  public class IsPopularQuery : BaseQuery, ISearchQuery
  {
    public const string GurlId = "p";
    public const string Name = "popular";

    #region ISearchQuery Members

    public bool Matches(IBrowseItem item)
    {
      if (item == null) return false;

      var shared = item as SharedItem;
      if (shared == null) return false;

      // The set is fetched once, from the first shared item tested, and reused for every later
      // item passed to this instance.
      if (_setFiles == null)
      {
        _setFiles = shared.LocalMembership.GetPopularFiles();
      }

      return _setFiles[(int) item.ID.ID];
    }

    public override XmlElement ToXml(XmlDocument doc)
    {
      return doc.CreateElement(Name);
    }

    public string ToGurl()
    {
      return GurlId;
    }
    #endregion

    private Set _setFiles = null;
  }
}
