/*
 * Gives each search-results object a new random Guid as its ID when it is created. Subclasses
 * supply stream handling and result collection.
 */
using System;
using Grouper.Network;
using BriraRex.Core;
using Grouper.Sharing;
using BriraRex.Browsing;

namespace BriraRex.Browsing
{
	/// <summary>
	/// Summary description for BaseSearchResults.
	/// </summary>
	public abstract class BaseSearchResults : ISearchResults
	{
		// data
		private Guid _id = Guid.NewGuid();

        // ctor
		protected BaseSearchResults()
		{
		}

        /// <summary>
        /// Set once at construction and never reassigned, so the ID stays fixed for the object's
        /// life.
        /// </summary>
        public Guid ID
        {
            get { return _id; }
        }

        public abstract bool AddStream( Grouper.Network.User user, Grouper.Network.Group group );
        public abstract bool RemoveStream( Grouper.Network.User user, Grouper.Network.Group group );
        public abstract void AddResult( IBrowseItem item ); 
	}
}
