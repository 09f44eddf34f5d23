/*
 * Contract for search results: a Guid identity, adding and removing a stream per user-and-group
 * pair, and taking in browse items.
 */
using System;
using Grouper.Network;
using Grouper.Sharing;


namespace BriraRex.Browsing
{
	/// <summary>
	/// Summary description for ISearchResults.
	/// </summary>
	public interface ISearchResults
	{
        Guid ID { get; }
        bool AddStream( Grouper.Network.User user, Grouper.Network.Group group );
        bool RemoveStream( Grouper.Network.User user, Grouper.Network.Group group );
        void AddResult( IBrowseItem item ); 
    }
}
