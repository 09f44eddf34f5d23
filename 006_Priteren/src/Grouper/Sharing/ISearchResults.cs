/*
 * Declares the search contracts. An ISearchQuery tests single items with Matches, takes a
 * ContainerItem folder in SearchIn, and serializes itself to XML or a GURL string. An
 * ISearchResults, identified by a Guid, collects items, tracks streams per user and group, and
 * raises start and stop events.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Serialization;

using Grouper.MediaLib;
using Grouper.Network;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
  /// <summary>
  /// Neither delegate takes arguments, so a handler knows which search changed only from the object
  /// it subscribed to.
  /// </summary>
  public delegate void OnSearchStartedDelegate();
  public delegate void OnSearchStoppedDelegate();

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
    bool AddStream(Grouper.Network.User user, Grouper.Network.Group group);
    bool RemoveStream(Grouper.Network.User user, Grouper.Network.Group group);
    void AddResult(IBrowseItem item);
    string GUrlResultType { get; }

    event OnSearchStoppedDelegate OnSearchStopped;
    event OnSearchStartedDelegate OnSearchStarted;
  }
}
