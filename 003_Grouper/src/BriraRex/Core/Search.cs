using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Browsing;
using BriraRex.Core;
using Grouper.CustomControls;


namespace BriraRex.Core
{
    // this class has static methods to handle searching
    public class Search
    {
        #region SEARCH METHODS


        /// <summary>
        /// Starts a search against the selected user and/or group.
        /// </summary>
        public static void StartSearch(ISearchQuery query, SearchResultTypes searchType, string searchTitle, Grouper.Network.User userSelected, Grouper.Network.Group groupSelected, IBrowseFolder folder, ShareBrowser dstBrowser, SearchControl searchCancel)
        {

            // Only file searches count toward the requested-searches statistic.
            if (searchType == SearchResultTypes.Browse)
            {
                // track the searches running
                App.AppInstance.HostSettings.Stats.IncrSearchesRequested();
            }


            Grouper.Network.User currUser = App.AppInstance.CurrentUser;

            try
            {
                ArrayList pairs = new ArrayList();
                
                // skip search in my music if we are listening or random listening
                bool searchMyMusic = true;
                // Searches of the user's own music can only be skipped for the listen modes. Even
                // then it happens only when the setting is off and no folder is being refreshed.
                if ((searchType == SearchResultTypes.RandomListen || searchType == SearchResultTypes.Listen) &&
                     (!App.AppInstance.CurrentUserSetting.SearchMyMusic) && folder == null)
                {
                    searchMyMusic = false;
                }
 

                // if userSelected == null, we want to search a specific group
                // against all available users
                if (userSelected == null)
                {
                    // search users by group selected
                    // search the current user in the group now
                    foreach (User user in groupSelected.Users)
                    {
                        // if this is my search, we have to deal with my music setting
                        if (user != currUser || searchMyMusic)
                        {
                            // The current user needs no online check, since the own music is
                            // searched locally.
                            if (user == currUser || user.Host.IsOnlineIn(groupSelected))
                            {
                                UserGroupPair pair = new UserGroupPair(user, groupSelected);
                                pairs.Add(pair);
                            }
                        }
                    }
                }

                // if groupSelected == null, we want to search a specific user
                // across all of its groups
                else if (groupSelected == null)
                {
                    // skip the search if this is my user and the skip-my-music setting is in effect
                    if ((userSelected == currUser && searchMyMusic == true) || (userSelected != currUser))
                    {
                        // search groups by user selected
                        foreach (Group group in userSelected.Groups)                    
                        {
                            if (userSelected == currUser || userSelected.Host.IsOnlineIn(group))
                            {
                                UserGroupPair pair = new UserGroupPair(userSelected, group);
                                pairs.Add(pair);
                            }
                        }
                    }
                }
                else
                {
                    // search a specific user and group
                    if ((userSelected == currUser && searchMyMusic == true) ||
                         (userSelected != currUser && userSelected.Host.IsOnlineIn(groupSelected)))
                    {
                        UserGroupPair pair = new UserGroupPair(userSelected, groupSelected);
                        pairs.Add(pair);
                    }
                }


                // If no user/group pair qualified, no results object is created. The cancel
                // control is stopped instead of being left in a running state.
                if (pairs.Count > 0)
                {
                    // create a new query to tell the remote host(s) what to search for
                    if (query == null)
                    {
                        // A null query becomes an empty AndQuery, so the "search" element always
                        // has a query child.
                        query = new AndQuery();
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.CreateElement("search"));
                    doc.DocumentElement.AppendChild((XmlNode)query.ToXml(doc));

                    // create a local set of results and add it to the results browser 
                    ISearchResults results = App.AppInstance.BrowseManager.CreateSearchResults(query, searchTitle, null, null, searchType, folder);
                    // The search ID ties replies from remote hosts back to the local results
                    // object, so the attribute is set only after the results exist.
                    doc.DocumentElement.SetAttribute("sid", results.SearchID.ToString());                

                    // Only file searches are shown in the destination browser and mark it busy.
                    // The listen modes produce results without taking over the view.
                    if (searchType == SearchResultTypes.Browse &&
                        results is SearchResults
                       )
                    {
                        dstBrowser.Browse((SearchResults)results);
                        dstBrowser.SetBusy(true);

                        if (searchCancel != null)
                            searchCancel.StartSearch(false);
                    }
				

                    foreach (UserGroupPair pair in pairs)
                    {
                        // Every pair is sent the same document. LaunchSearch rewrites its "uid"
                        // (and "did") attributes on each call before passing it on.
                        LaunchSearch(pair.User, pair.Group, folder, doc);
                    }
                }
                else
                {
                    if (searchCancel != null)
                        searchCancel.StopSearch(false);
                }

            }
            catch (Exception ){}
            
        }

        //------------------------------------------------------------------------------------------------
        private static void LaunchSearch(User user, Group group, IBrowseFolder folder, XmlDocument doc)
        {
            // Null arguments end the call quietly and nothing is sent.
            if (user == null || group == null || doc == null)
            {
                return;
            }

            // if the group doesnt have this user no point in sending the search..
            if (!user.IsMemberOf(group))
            {
                return;
            }


            // The current user is always searched, whether or not its host shows as online. Any
            // other user is only sent the search while its host is online in that group.
            if (user == App.AppInstance.CurrentUser || user.Host.IsOnlineIn(group))
            {
                // handles refreshes
                doc.DocumentElement.SetAttribute("uid", user.ID.ToString());
                // The "did" attribute is added only when a folder is given, which is what marks
                // the search as a folder refresh.
                if (folder != null)
                {
                    doc.DocumentElement.SetAttribute("did", folder.ID.ID.ToString());
                }

                App.AppInstance.ConnManager.StartDownload(user.Host, group, doc);
            }

        }


        #endregion


	}
}
