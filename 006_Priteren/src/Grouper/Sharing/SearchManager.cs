/*
 * Keeps result objects for searches, keyed by search ID, and sends search requests through the
 * connection layer. StartSearch registers the caller's results object first. It then builds a
 * small XML request holding the query, the search ID and the user ID, and passes it to the shared
 * connection manager for download at the given priority. Replies can later be paired with their
 * results through GetSearchResults using the same ID.
 */
using System;
using System.Collections;
using Grouper.Network;

namespace Grouper.Sharing
{
	public class SearchManager
	{
		private SharingManager _sm;
		/// <summary>
		/// Maps a search Guid to its results object; the Hashtable indexer returns null for a
		/// missing key, which GetSearchResults and HasResults rely on.
		/// </summary>
		private Hashtable _mapSearchResults          = new Hashtable();

		//=============================================
		//
		public SearchManager(SharingManager sm)
		{
			_sm = sm;
		}

		//=============================================
		//
		public void AddSearchResults(ISearchResults sr)
		{
			// A second results object with the same SearchID replaces the first; a null argument
			// throws when SearchID is read.
			_mapSearchResults[sr.SearchID] = sr;
		}

		//=============================================
		//
		public ISearchResults GetSearchResults(Guid id)
		{
			ISearchResults sr = _mapSearchResults[id] as ISearchResults;
			
			return sr;
		}

		//=============================================
		//
		public bool HasResults(Guid id)
		{
			return GetSearchResults(id) != null;
		}

		//=============================================
		//
		public void StartSearch(ISearchResults sr, ISearchQuery query, User user, Group group)
		{
			// Uses Normal priority when the caller gives none.
			StartSearch ( sr, query, user, group, Network.ConnectionManager.DownloadPriority.Normal );
		}

		//=============================================
		//
        public void StartSearch(ISearchResults sr, ISearchQuery query, User user, Group group, Network.ConnectionManager.DownloadPriority priority)
        {
            AddSearchResults(sr);

            // Registering just above puts the ID in the map, so the private overload's first guard
            // passes; its boolean outcome is dropped here.
            StartSearch(sr.SearchID, query, user, group, priority);
        }

        //=============================================
        //
        private bool StartSearch(Guid idSearch, ISearchQuery query, User user, Group group,Network.ConnectionManager.DownloadPriority priority)
        {
            if (!HasResults(idSearch))
                return false;

            if (query == null)
                return false;

            if (user == null || group == null)
                return false;

            // Request shape, e.g. <search sid="…" uid="…"><substr>foo</substr></search>: the query
            // element is the root's only child.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            doc.AppendChild(doc.CreateElement("search"));
            doc.DocumentElement.AppendChild(query.ToXml(doc));
            doc.DocumentElement.SetAttribute("sid", idSearch.ToString());
            doc.DocumentElement.SetAttribute("uid", user.ID.ToString());

            _sm.ConnectionManager.StartDownload(user.Host, new Router(group), doc,priority);

            return true;
        }
	}
}
