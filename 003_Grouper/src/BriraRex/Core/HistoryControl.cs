namespace BriraRex.Core
{
    using System;
    using System.Windows.Forms;
    using Grouper.Sharing;

    /// <summary>
    /// Represent a browse history
    /// </summary>
    public class BrowseHistory
    {
        public delegate void HistoryChangedDelegate();
        public event HistoryChangedDelegate HistoryChangedEvent;

        /// <summary>
        /// Both lists keep the most recent entry at index 0. For back, that is the previous folder.
        /// </summary>
        protected System.Collections.ArrayList back = new System.Collections.ArrayList();
        protected System.Collections.ArrayList forward = new System.Collections.ArrayList();

        public BrowseHistory()
        {
            Reset();
        }

        protected void FireChangeEvent()
        {
            if ( HistoryChangedEvent != null )
                HistoryChangedEvent();
        }

        public void Reset()
        {
            back.Clear();
            forward.Clear();

            FireChangeEvent();
        }

        public bool CanGoBack()
        {
            return (back.Count > 0);
        }

        public bool CanGoForward()
        {
            return (forward.Count > 0);
        }

        /// <summary>
        /// AddHistory: Add a history record at the same time
        /// remove all old forward record.
        /// 
        /// </summary>
        /// <param name="item"></param>
        public void AddHistory(BrowseHistoryFolder item)
        {
            /* don't add it if it equals the current item */
            if ( back.Count > 0 &&
                ((BrowseHistoryFolder)back[0]).Folder != null && 
                ((BrowseHistoryFolder)back[0]).Folder == item.Folder && 
                ((BrowseHistoryFolder)back[0]).showGlog == item.showGlog )
                return;

            forward.Clear();

            // Entries without a folder are not stored, but forward has already been cleared and
            // the change event still fires.
            if ( item != null && item.Folder != null )
                back.Insert(0, item);

            FireChangeEvent();
        }

        /// <summary>
        /// ContainsFolder: Determine whether a history record contains a specified folder;
        /// return null if it does not.
        /// </summary>
        /// <param name="ibf"></param>
        /// <returns></returns>
        public BrowseHistoryFolder ContainsFolder(IBrowseFolder ibf)
        {
            foreach(BrowseHistoryFolder b in back)
                if ( b.Folder == ibf )
                    return b;

            foreach(BrowseHistoryFolder f in forward)
                if ( f.Folder == ibf )
                    return f;

            return null;
        }

        /// <summary>
        /// Change from one history folder to the specified
        /// one
        /// </summary>
        /// <param name="ibf"></param>
        /// <param name="current"></param>
        /// <param name="sg"></param>
        public void Go(IBrowseFolder ibf, IBrowseFolder current, bool sg)
        {
            BrowseHistoryFolder bhi = ContainsFolder(ibf);
            if ( bhi != null )
                Go(bhi, current, sg);
        }

        /// <summary>
        /// Change from one history folder to the
        /// one (previous to or proceeding) specified.
        /// </summary>
        /// <param name="bhi"></param>
        /// <param name="current"></param>
        /// <param name="sg"></param>
        public void Go(BrowseHistoryFolder bhi, IBrowseFolder current, bool sg)
        {
            System.Collections.ArrayList from = null;
            System.Collections.ArrayList to = null;

            if ( back.Contains(bhi) )
            {
                from = back;
                to = forward;
            }
            else
            {
                from = forward;
                to = back;
            }

            if ( current != null )
                to.Insert(0, new BrowseHistoryFolder( current, sg ) );

            while ( true )
            {
                BrowseHistoryFolder tmp = (BrowseHistoryFolder)from[0];
                from.RemoveAt(0);

                if ( tmp == bhi )
                {
                    FireChangeEvent();
                    return;
                }
                else
                    to.Insert(0, tmp);
            }
        }

        /// <summary>
        /// Remove a specific BrowseHistoryFolder record 
        /// from either the back- or forward-list.
        /// </summary>
        /// <param name="bhi">BrowseHistoryFolder</param>
        public void Remove(BrowseHistoryFolder bhi)
        {
            // Checks both lists, so the event can fire twice if the same record is in each.
            if ( back.Contains(bhi) )
            {
                back.Remove(bhi);
                FireChangeEvent();
            }

            if ( forward.Contains(bhi) )
            {
                forward.Remove(bhi);
                FireChangeEvent();
            }
        }

        /// <summary>
        /// current goes to forward before the pop, so GoBack followed by GoForward returns to it.
        /// </summary>
        public BrowseHistoryFolder GoBack(BrowseHistoryFolder current)
        {
            if ( !CanGoBack() )
                return null;

            if ( current != null )
                forward.Insert(0, current);

            BrowseHistoryFolder item = PopTop(back);
            FireChangeEvent();

            return item;
        }

        public BrowseHistoryFolder GoForward(BrowseHistoryFolder current)
        {
            if ( !CanGoForward() )
                return null;

            if ( current != null )
                back.Insert(0, current);

            BrowseHistoryFolder item = PopTop(forward);
            FireChangeEvent();

            return item;
        }

        /// <summary>
        /// Precondition: a is not empty. Callers check CanGoBack or CanGoForward first.
        /// </summary>
        protected BrowseHistoryFolder PopTop(System.Collections.ArrayList a)
        {
            BrowseHistoryFolder item = (BrowseHistoryFolder)a[0];
            a.RemoveAt(0);
            return item;
        }

        /// <summary>
        /// Return a shallow copy of the back stack.
        /// </summary>
        /// <returns></returns>
        public System.Collections.ArrayList GetBackItems()
        {
            return (System.Collections.ArrayList) back.Clone();
        }

        /// <summary>
        /// Return a shallow copy of the forward stack.
        /// </summary>
        /// <returns></returns>
        public System.Collections.ArrayList GetForwardItems()
        {
            return (System.Collections.ArrayList)forward.Clone();
        }
    }

    public class BrowseHistoryFolder
    {
        protected string strDispName;
        protected IBrowseFolder folder;
        public bool showGlog;

        public string DisplayName
        {
            get
            {
                // DisplayName and Address throw if folder is null.
                return folder.ToString();
            }
        }

        public string Address
        {
            get
            {
                return folder.Name;
            }
        }

        public IBrowseFolder Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
            }
        }

        public BrowseHistoryFolder(IBrowseFolder folder, bool sg)
        {
            this.folder = folder;
            this.showGlog = sg;
        }
    }
}
