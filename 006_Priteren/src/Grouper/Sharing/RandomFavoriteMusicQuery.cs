/*
 * Matches shared items that fall in a random set of favorite music files of a requested size. That
 * size round-trips through the val attribute and the rfm(...) GURL form.
 */
#region

using System.Xml;
using Grouper.WebClientUtils;

#endregion

namespace Grouper.Sharing
{
  public class RandomFavoriteMusicQuery : BaseQuery, ISearchQuery
  {
    public const string GurlId = "rfm";
    public const string Name = "random-favorite-music";

    public RandomFavoriteMusicQuery(int fileCount)
    {
      _fileCount = fileCount;
    }

    public RandomFavoriteMusicQuery(XmlElement elt)
    {
      // A missing or non-numeric val attribute makes int.Parse throw.
      _fileCount = int.Parse(elt.GetAttribute("val"));
    }

    #region ISearchQuery Members

    public bool Matches(IBrowseItem item)
    {
      if (item == null) return false;

      var shared = item as SharedItem;
      if (shared == null) return false;

      // The set is drawn once, from the first shared item tested, so all later calls on this
      // instance answer against the same random pick.
      if (_setFiles == null)
      {
        _setFiles = shared.LocalMembership.GetRandomFavoriteMusicFiles(_fileCount);
      }

      return _setFiles[(int) item.ID.ID];
    }

    public override XmlElement ToXml(XmlDocument doc)
    {
      XmlElement elt = doc.CreateElement(Name);
      elt.SetAttribute("val", _fileCount.ToString());
      return elt;
    }

    public string ToGurl()
    {
      return GurlId + "(" + GURL.IntToGurl(_fileCount) + ")";
    }
    #endregion

    private Set _setFiles = null;
    private int _fileCount = 0;
  }
}
