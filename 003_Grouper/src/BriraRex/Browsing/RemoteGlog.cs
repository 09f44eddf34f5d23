/*
 * Copies a remote group log, received as search results, into the local database. The
 * search-result parse builds the remote tree first, then runs SaveLocally for every local user's
 * membership in the same group. Each save walks the child RemoteGlogEntry folders while holding
 * the shutdown lock and that membership's Glog lock. Modification counts are snapshotted before
 * the save and restored after any change, and at the end the remote branch is dropped from its
 * parent membership.
 */
using System;
using System.Collections;
using System.Xml;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.WebClientUtils;

namespace BriraRex.Browsing
{
	public class RemoteGlog : RemoteFolder
	{
		public const string Type = "glog";
		
		public RemoteGlog(RemoteFolder parent, XmlElement elt) : base(parent, elt)
		{
		}
		
		public RemoteGlog(RemoteFolder parent, XmlTextReader xtr) : base(parent, xtr)
		{
		}

		internal void SaveLocally(Membership ms)
		{
			// The shutdown lock is held across the whole save, so the IsShutDown check stays valid
			// until the events below have been fired.
			lock (App.AppInstance.SharingManager.ShutDownLock)
			{
				if ( App.AppInstance.SharingManager.IsShutDown )
					return;
				
				ArrayList modGlogEntries = new ArrayList();
				lock ( ms.Glog )
				{
					bool fChanged = false;
					
					/*
					 * Record current modification counts for the glog and glog members.
					 */
					Hashtable rgModCounts = new Hashtable();
					// Snapshot keyed by user ID: the owner's count comes from the glog itself, and
					// each other member's from its GlogModCount.
					rgModCounts[ms.Glog.Owner.ID] = ms.Glog.ModCount;
					foreach ( GlogModCount members in ms.Glog.ModCounts )
						rgModCounts[members.UserID] = members.ModCount;
					
					/*
					 * Save modifications
					 */
					foreach ( IBrowseFolder folder in this.Children )
					{
						RemoteGlogEntry entry = folder as RemoteGlogEntry;
						if ( entry != null )
							fChanged |= entry.SaveLocally(ms.Glog, modGlogEntries);
					}
		
					/*
					 * Reset the modification counts to the original values.
					 */
					if ( fChanged )
					{
						// Restoring the snapshot leaves the counts as they were before entries
						// were written here. A member with no snapshot entry, such as one added
						// during the save, is reset to zero.
						ms.Glog.ResetModCount((int) rgModCounts[ms.Glog.Owner.ID]);
						foreach ( GlogModCount members in ms.Glog.ModCounts )
						{
							if ( rgModCounts.ContainsKey(members.UserID) )
							{
								members.ResetModCount((int) rgModCounts[members.UserID]);
								continue;
							}
							
							members.ResetModCount(0);
						}
					}
				}

				// Events are fired after the Glog lock is released, but still under the shutdown
				// lock.
				foreach ( GlogEntry entry in modGlogEntries )
					Manager.FireRemoteGlogEntry(entry);
			}
		}

		internal override void ParseSearchResults(XmlTextReader xtr, ISearchResults results)
		{
			base.ParseSearchResults (xtr, results);
			
			/*
			 * For glog search results, save the received entries into every local
			 * membership of this group, then drop this branch from the remote model.
			 */
			GlogPropagator.GlogSearchResults glogResults = results as GlogPropagator.GlogSearchResults;
			if ( glogResults != null )
			{
				Group group = Group;
				foreach ( User user in App.AppInstance.ConnManager.Host.Users )
				{
					Membership ms = App.AppInstance.SharingManager.GetMembership(user, group);
					if ( ms != null )
						SaveLocally(ms);
				}

				RemoteMembership membership = ParentFolder as RemoteMembership;
				if ( membership != null )
					membership.RemoveBranch(this);
			}
		}
		
		public override string XmlName { get { return (Type); } }
	}
}
