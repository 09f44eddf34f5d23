/*
 * Declares the contracts for a browsable tree of shared items. Each IBrowseItem exposes identity,
 * dates, owner and group, XML output, and property access keyed by ItemProperties. IBrowseFolder
 * adds children, refresh and search. IBrowseMembership is a folder that can also look up an item.
 * ICreateRootHashes follows the Begin/End asynchronous pattern.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Xml;

using Grouper.MediaLib;
using Grouper.Network;
using Grouper.WebClientUtils;
using Shell32;

namespace Grouper.Sharing
{
  internal interface ICreateRootHashes
  {
    /// <summary>
    /// EndCreate takes the IAsyncResult that BeginCreate returned and yields the string result.
    /// </summary>
    System.IAsyncResult BeginCreate(System.AsyncCallback callback, object state);
    string EndCreate(System.IAsyncResult ar);
  }

  public interface IBrowseMembership : IBrowseFolder
  {
    /// <summary>
    /// Three distinct identifier types meet here: FindItem takes an ItemLUID, HasChild takes an
    /// ItemLID, and ID is an ItemUID.
    /// </summary>
    IBrowseItem FindItem(ItemLUID idItem);
  }

  public interface IBrowseFolder : IBrowseItem
	{
    ICollection Children
    {
      get;
    }

    bool IsWriteable
    {
      get;
    }

    bool HasChild(ItemLID id);

    bool BeginRefresh();

    bool OnStopBrowsing();

    void StartSearch(ISearchResults results);
    string DefaultSearchText { get; }
    bool Searchable { get; }
  }

  public interface IBrowseItem
  {
    string Name { get; }
    ItemUID ID { get; }
    DateTime DateCreated { get; }
    DateTime DateModified { get; }
    DateTime DateShared { get; }
    IBrowseFolder ParentFolder { get; }
    bool IsDescendantOf(IBrowseFolder folder);
    bool Activate(string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone);
    bool Downloadable { get; }
    Grouper.Network.User Owner { get; }
    Grouper.Network.Group Group { get; }
    string SharedPath { get; }
    int FavoriteRank { get; }
    string Description { get; }
    string GURL { get; }
    bool CanHaveDescription { get; }
    bool CanHaveFavorite { get; }
    XmlElement ToXml(XmlDocument doc, int cLevels);
    XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot);
    string XmlName { get; }

    /// <summary>
    /// All four property members take a single ItemProperties value, so a new property needs a new
    /// enum member, not a new interface member.
    /// </summary>
    bool HasProperty(ItemProperties prop);
    string FormatProperty(ItemProperties prop);
    object GetProperty(ItemProperties prop);
    int CompareProperty(IBrowseItem other, ItemProperties prop);

    IBrowseMembership MyMembership { get; }
  }
}
