using System;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Serialization;

using Priteren.MediaLib;
using Priteren.Network;
using Priteren.WebClientUtils;

namespace Priteren.Sharing
{
  public delegate void OnSearchStartedDelegate();
  public delegate void OnSearchStoppedDelegate();

  /// <summary>
  /// Matches tests a single item; SearchIn decides whether a folder should be searched at all.
  /// </summary>
  public interface ISearchQuery
  {
    bool Matches(IBrowseItem item);
    bool SearchIn(ContainerItem folder);
    XmlElement ToXml(XmlDocument doc);
    string ToGurl();
  }

  public interface ISearchResults
  {
    Guid SearchID { get; }
    ISearchQuery Query { get; }
    /// <summary>
    /// A result set can gather from several user and group streams; the return value reports
    /// whether the stream was added or removed.
    /// </summary>
    bool AddStream(Priteren.Network.User user, Priteren.Network.Group group);
    bool RemoveStream(Priteren.Network.User user, Priteren.Network.Group group);
    void AddResult(IBrowseItem item);
    string GUrlResultType { get; }

    event OnSearchStoppedDelegate OnSearchStopped;
    event OnSearchStartedDelegate OnSearchStarted;
  }
}
