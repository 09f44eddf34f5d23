/*
 * Shows one group's G-Log as a scrolling list of threads, each of which can be expanded to show
 * its replies. LoadGlogChildren reads GlogEntry records from the current user's membership glog
 * and wraps them as GlogItem objects: threads go in the sorted items list and replies in each
 * thread's children. mapItems ties entry IDs to those objects so that a reload updates existing
 * items instead of adding duplicates. UpdateLayout flattens the threads and expanded replies into
 * activeItems with stacked bounds, OnPaint draws them from firstVisibleItem down, and the mouse
 * and key handlers map input back to rows through visibleItems. Posting, replying, modifying and
 * deleting write entries through DBCon and then broadcast a sync to the group. Thumbnails and
 * avatars load asynchronously and return through events or the message queue that messageTimer
 * polls, and each arrival ends in a repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Collections;
using System.Windows.Forms;
using BriraRex;
using BriraRex.Browsing;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Glog;
using BriraRex.ProfileCache;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.WebClientUtils;
using Resources;
using Win32NameSpace;

namespace Grouper.CustomControls
{
	public partial class GlogViewer : UIBaseControl, IMouseWheelConsumer, Grouper.CustomControls.Threading.IThreadMessageQueue
	{
        #region Variables

        /// <summary>
        /// the current group
        /// </summary>
        protected Grouper.Network.Group group;

        /// <summary>
        /// shadow behind avatar in 3D
        /// </summary>
        protected static Bitmap shadowImage;

        #region ctor's & finalize

        /// <summary>
        /// Owns the three timers created in InitializeComponent, and Dispose disposes it.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Ticks every 60000 ms into OnTrickleRefresh.
        /// </summary>
        private System.Windows.Forms.Timer trickleRefresh;
        /// <summary>
        /// Vertical bar docked on the right. Its value is a row index into activeItems, not a pixel
        /// offset, and firstVisibleItem mirrors it.
        /// </summary>
        private GScroll scroll;
        /// <summary>
        /// Ticks every 250 ms into OnMessageTimerTick, which drains thumbnail results that the
        /// image loader posts back to tmq.
        /// </summary>
        private System.Windows.Forms.Timer messageTimer;

		
		/// <summary>
		/// SetGroup clears this map. LoadGlogChildren, OnNewThreadCreated and OnReplyCreated fill
		/// it, and deletes prune it. Lookups of unknown IDs give null through the "as GlogItem"
		/// casts, and LoadGlogChildren relies on that to tell new entries from known ones.
		/// </summary>
		private Hashtable mapItems = new Hashtable();	// maps entry ids to their glog items

		/// <summary>
		/// Built on first use in GetItemFromReference and then reused for every later tooltip
		/// lookup.
		/// </summary>
		protected AsyncCallback _callbackOnFindItemsForToolTip;
        #endregion ctor's & finalize

        #region Properties

        #endregion Properties

        /// <summary>
        /// Raised by Ctrl+N in OnKeyDown. Subscribers are expected to start the new-thread flow,
        /// because this control raises the event and does nothing else.
        /// </summary>
        public event System.EventHandler OnNewThread;
        /// <summary>
        /// Raised by the Modify Entry menu element. The editing itself happens in subscribers,
        /// which then call FireModifyEntry.
        /// </summary>
        public event System.EventHandler OnModifyThread;
        /// <summary>
        /// Raised by SetSelected(int) on every call, even when the selection is unchanged. It
        /// passes null when no row is selected.
        /// </summary>
        [DefaultValue((string)null)]
        [Description("An item was selected")]
        [Category("Grouper")]
        public event GlogViewer.SelectDelegate OnSelectItem;
        /// <summary>
        /// Raised by a Reply mouse action from an item and by Ctrl+R. The reply dialog is left to
        /// subscribers.
        /// </summary>
        public event System.EventHandler ReplySelection;

        #region Dispose
        /// <summary>
        /// Teardown. It first marks the control as disposed and releases its own resources, then
        /// detaches the application-wide handlers joined in OnLoad.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Set before anything else so that SetGroup and UpdateLayout, if reached during
            // teardown, return at once.
            gdisposed = true;
            if (disposing)
            {
                if (glogImage != null)
                    glogImage.Dispose();

                // With tmq null, OnMessageTimerTick returns immediately, and GetThreadMessageQueue
                // hands out null to any later image request.
                tmq = null;
                if (components != null)
                    components.Dispose();

                // The App, BrowseManager and ProfileCache events joined in OnLoad outlive this
                // control. Left joined, they would keep it alive and call into it after disposal.
                if (!DesignMode)
                {
                    App.AppInstance.BrowseManager.ThumbnailAddedEvent -= new BriraRex.Browsing.BrowseManager.OnThumbnailAddedHandler(BrowseManager_ThumbnailAddedEvent);
                    App.AppInstance.BrowseManager.RemoteGlogEntryEvent -= new BriraRex.Browsing.BrowseManager.OnRemoteGlogEntry(OnRemoteGlogEntry);
                    ProfileCache.Singleton.OnUserImageUpdated -= new ProfileCache.UserImageUpdatedDelegate(UserImageChanged);
                    App.AppInstance.UserLeaveGroupEvent -= new BriraRex.Core.UserLeaveGroupEventHandler(AppInstance_UserLeaveGroupEvent);
                    App.AppInstance.HostOnlineStatusChangedEvent -= new BriraRex.Core.HostOnlineStatusChangedEventHandler(AppInstance_HostOnlineStatusChangedEvent);
                }
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Variables and Properties

        /// <summary>
        /// cached thumbnails of the shared items shown in the log
        /// </summary>
        protected Hashtable imageHash = new Hashtable();

        /// <summary>
        /// prevent repeat calls on disposal
        /// </summary>
        bool gdisposed = false;


        #endregion Variables and Properties

        #endregion Variables

        #region Properties

        /// <summary>
        /// Recomputed on every read by FindSelected, which walks all threads and their replies.
        /// Null when nothing is selected.
        /// </summary>
        public GlogItem SelectedItem
        {
            get { return FindSelected(); }
        }

        /// <summary>
        /// every browse manager controls
        /// has a group handle
        /// </summary>
        public Group Group
        {
            // Routed through SetGroup, which only clears and reloads when the group actually
            // changes.
            set { SetGroup(value); }
            get { return group; }
        } 
        #endregion

		/// <summary>
		/// Collects remote thumbnail requests that GetThumbnail makes during painting. OnPaint
		/// sends them in one batch after drawing the rows, then sets this back to null.
		/// </summary>
		MembershipFactorizer _factorizer = null;

        #region EventHandlers

        /// <summary>
        /// Drops everything the departing user posted in the shown group and any references to
        /// their files.
        /// </summary>
        private void AppInstance_UserLeaveGroupEvent(object sender, Grouper.Network.User user, Group group)
        {
            PurgeUser(group, user);
        }

        /// <summary>
        /// Only events for the shown group matter. When a host goes offline, the selected item
        /// narrows its file selection to online members' items, then the whole control repaints.
        /// </summary>
        private void AppInstance_HostOnlineStatusChangedEvent(object sender, Grouper.Network.Host host, Group group, bool fOnline)
        {
            if (group == Group)
            {
                if(SelectedItem != null && !fOnline)
                    SelectedItem.SelectItemsForOnlineMembersOnly();
                Invalidate(true);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// The comparer decides the thread order used by layout, painting and key navigation. Each
        /// item is stored as both key and value.
        /// </summary>
        public GlogViewer()
        {
            items = new SortedList(new GlogItemComparer());

            // Opaque, AllPaintingInWmPaint and the empty OnPaintBackground make OnPaint
            // responsible for every pixel. DoubleBuffer keeps repaints from flickering.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.UserMouse, true);
            // ResizeRedraw stays off because OnSizeChanged relayouts and invalidates itself.
            SetStyle(ControlStyles.ResizeRedraw, false);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, true);


            // Creates the scrollbar, the timers and the menu elements that the rest of the class
            // assumes exist.
            InitializeComponent();

            // The message queue is only created when DesignMode reports false. Otherwise tmq stays
            // null, and OnMessageTimerTick and GetThumbnail's loader requests have no queue.
            if (!base.DesignMode)
                tmq = new Grouper.CustomControls.Threading.ThreadMessageQueue();
        }

        #endregion Constructor

        #region Log Item Removal

        /// <summary>
        /// Once a user is nuked, we need to go find their items (and all their shared 
        /// references) and clean them up as well
        /// </summary>
        /// <param name="u"></param>
        public void PurgeUser(Group g, Grouper.Network.User u)
        {
            // Only the shown group is purged. Events for other groups are ignored.
            if (g != group)
                return;
            bool invalidate = false;
            // Iterates over a copy because RemoveItem deletes keys from items during the loop.
            // Removing a thread also drops its replies, since they live in its children list.
            foreach (GlogItem gi in new ArrayList(items.Keys))
            {
                if (gi.user == u)
                {
                    RemoveItem(gi);
                    invalidate = true;
                }
                else
                {
                    // Also copied, because RemoveItem removes replies from gi.children.
                    foreach (GlogItem gi2 in new ArrayList(gi.children.Keys))
                    {
                        if (gi2.user == u)
                        {
                            RemoveItem(gi2);
                            invalidate = true;
                        }
                    }
                }

                // Runs for every thread regardless of the author check, including one removed just
                // above. It drops shared-file references whose owners are no longer group members.
                if (RemoveItemReferencesForExtantMembers(gi))
                    invalidate = true;
            }

            // Taken out of users so that avatar updates for this user stop causing repaints.
            if (users.Contains(u))
                users.Remove(u);

            // Relayout only when something was removed. Rows and heights changed, so the selection
            // is scrolled back into view before the repaint.
            if (invalidate)
            {
                UpdateLayout();
                if (SelectedItem != null) MakeVisible(SelectedItem);
                Invalidate(true);
            }
        }

        /// <summary>
        /// When a user is annihilated, their G-Log entry may still contain references to files they
        /// shared from their local library.  Here is where we go find those references,
        /// and do a little house cleaning.
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        protected bool RemoveItemReferencesForExtantMembers(GlogItem g)
        {
            // Works only on this item's own shared files, not on its replies. Returns true if at
            // least one reference was removed.
            bool invalidate = false;
            // Iterates over a clone because matching references are removed from g.sharedItems
            // inside the loop.
            foreach (ItemReference ir in g.sharedItems.Clone() as ArrayList)
            {
                // References with no item are skipped and stay in the list.
                if (ir.item == null) continue;
                User owner = null;
                // For a SharedItemReference, the owner is looked up by TargetOwnerID through
                // SharingManager. Other items report their Owner directly.
                if (ir.item is SharedItemReference)
                    owner = App.AppInstance.SharingManager.GetUser((ir.item as SharedItemReference).TargetOwnerID);
                else
                    owner = ir.item.Owner;

                // An owner that can't be resolved is treated the same as one who has left the
                // group: the reference is dropped.
                if (owner == null)
                {
                    g.sharedItems.Remove(ir);
                    invalidate = true;
                }
                else if (!owner.IsMemberOf(group))
                {
                    g.sharedItems.Remove(ir);
                    invalidate = true;
                }
            }
            return invalidate;
        }

        #endregion Log Item Removal

        #region Log Select Handling

        /// <summary>
        /// selects an entry in the log
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool SetSelected(GlogItem item)
        {
            // Selecting the already-selected item returns false and raises no event. This includes
            // passing null while nothing is selected, since FindSelected then returns null too.
            if (item == FindSelected())
                return false;

            // A row present in activeItems (a thread, or a reply of an expanded thread) is
            // selected by its index, and the method returns false.
            int index = activeItems.IndexOf(item);
            if (index >= 0) // it's already visible
            {
                SetSelected(index);
                return false;
            }

            // Otherwise the item is searched for among each thread's replies, and each thread's
            // children are reloaded from storage before they are checked.
            bool expanded = false;
            foreach (GlogItem gi in items.Keys)
            {
                LoadGlogChildren(gi.glogEntry);
                if (gi.children.Contains(item))
                {
                    // If the owning thread is already expanded but the item still has no row, the
                    // search stops and nothing is selected.
                    if (gi.expanded)
                        break;

                    // Expands the owning thread and selects the thread row, not the reply itself.
                    // A true result tells the caller the layout changed.
                    SetExpanded(gi, true);
                    SetSelected(activeItems.IndexOf(gi));
                    expanded = true;
                    break;
                }
            }
            return expanded;
        }

        /// <summary>
        /// finds the currently selected item
        /// </summary>
        /// <returns></returns>
        protected GlogItem FindSelected()
        {
            // Checks in display order, each thread before its replies. The first selected item
            // found wins. Replies of collapsed threads are checked as well.
            foreach (GlogItem gi in items.Keys)
            {
                if (gi.selected)
                    return gi;

                foreach (GlogItem gi2 in gi.children.Keys)
                {
                    if (gi2.selected)
                        return gi2;
                }
            }
            return null;
        }

        /// <summary>
        /// sets the selected item by index
        /// </summary>
        /// <param name="index"></param>
        protected void SetSelected(int index)
        {
            // Clears the previous selection, including its selected files, before choosing the new
            // row.
            GlogItem gi = FindSelected();
            if (gi != null)
            {
                gi.selected = false;
                gi.UnSelectFiles();
            }

            GlogItem toselect = null;
            // An out-of-range index, such as -1 from IndexOf on a missing row, leaves nothing
            // selected, and OnSelectItem then receives null.
            if (index >= 0 && index < activeItems.Count)
            {
                toselect = activeItems[index] as GlogItem;
                toselect.selected = true;
            }

            if (OnSelectItem != null)
                OnSelectItem(toselect);
        }

        /// <summary>
        /// expand or contract a item
        /// </summary>
        /// <param name="gi"></param>
        /// <param name="val"></param>
        public void SetExpanded(GlogItem gi, bool val)
        {
            // Only threads held in items can expand. Passing a reply does nothing.
            if (!items.Contains(gi))
                return;

            gi.expanded = val;
            // UpdateLayout rebuilds activeItems, so the replies appear or disappear as rows, and
            // it also repaints.
            UpdateLayout();
        }
        #endregion Log Select Handling

        #region members

        /// <summary>
        /// a collection of G-Log entries representing active group traffic
        /// </summary>
        protected SortedList items = null;

        /// <summary>
        /// Flattened rows built by UpdateLayout: each thread, followed by its replies when it is
        /// expanded. Scroll values and firstVisibleItem index into this list. It is null until the
        /// first UpdateLayout.
        /// </summary>
        protected ArrayList activeItems;

        /// <summary>
        /// the users whose avatars are shown in the log
        /// </summary>
        protected Grouper.WebClientUtils.Set users = new Grouper.WebClientUtils.Set();

        /// <summary>
        /// index of the first item shown at the top of the view
        /// </summary>
        protected int firstVisibleItem;

        /// <summary>
        /// stores the glog image
        /// </summary>
        protected System.Drawing.Image glogImage;

        /// <summary>
        /// Written by OnFindItemsForToolTip on the finder's callback, and read by
        /// GetItemFromReference after its wait ends.
        /// </summary>
        protected Sharing.IBrowseItem foundItem = null;
        #endregion members


        #region rollover states

        /// <summary>
        /// currently displayed items
        /// </summary>
        protected ArrayList visibleItems = new ArrayList();

        /// <summary>
        /// if we are faking the mouse to the control
        /// </summary>
        private bool fakeMouse = false;

        /// <summary>
        /// last move point of the mouse
        /// </summary>
        protected System.Drawing.Point lastMove = System.Drawing.Point.Empty;

        /// <summary>
        /// the currently focused item
        /// </summary>
        protected GlogItem mouseItem = null;

        /// <summary>
        /// Milliseconds handed to TrackMouseEvent in SetHoverTime, so OnMouseHover runs once the
        /// cursor has rested for 1.5 seconds.
        /// </summary>
        protected const int kHOVER = 1500;
        #endregion 

        #region Log Data State Management

        /// <summary>
        /// Filters the batch to group members, prunes their stale file references, then adds them
        /// all, links them to this view and registers their authors for avatars.
        /// </summary>
        public void AddItems(ICollection c)
        {
            ArrayList members = new ArrayList();
            foreach (GlogItem gi in c)
            {
                // Items by authors who are not members of the shown group are dropped without
                // notice.
                if (gi.user.IsMemberOf(group))
                {
                    RemoveItemReferencesForExtantMembers(gi);
                    members.Add(gi);
                }
            }

            // SortedList.Add throws if the comparer finds an equal key already present, so a batch
            // that repeats a loaded item fails here.
            foreach (GlogItem gi in members)
                items.Add(gi, gi);

            // Replies already attached to a thread are linked to this view along with it.
            foreach (GlogItem gi in members)
            {
                gi.view = this;
                foreach (GlogItem child in gi.children.Keys)
                    child.view = this;
            }

            // Caps the log at kSUBSEQUENT_INTERVAL (100) threads by removing those that sort last.
            // For example, 103 threads leave the last three out.
            while (items.Count > kSUBSEQUENT_INTERVAL)
                items.RemoveAt(items.Count - 1);

            // add all users to the set so as to link avatars to actual posters
            foreach (GlogItem gi in members)
                AddUser(gi.user);
        }

        /// <summary>
        /// Single-item form of AddItems, with the same membership check, pruning, cap and avatar
        /// registration.
        /// </summary>
        public void AddItem(GlogItem gi)
        {
            // A non-member's item is ignored.
            if (!gi.user.IsMemberOf(group))
                return;

            RemoveItemReferencesForExtantMembers(gi);

            // Throws if an equal key is already in items, as SortedList.Add does.
            items.Add(gi, gi);
            gi.view = this;
            foreach (GlogItem child in gi.children.Keys)
                child.view = this;

            // Same 100-thread cap as AddItems, applied after the insert.
            while (items.Count > kSUBSEQUENT_INTERVAL)
                items.RemoveAt(items.Count - 1);

            AddUser(gi.user);
        }

        /// <summary>
        /// adds a collection of child elements to the specified parent element
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="c"></param>
        public void AddChildren(GlogItem parent, System.Collections.ICollection c)
        {
            // Every incoming item is linked to this view, including ones the membership filter
            // below leaves out.
            foreach (GlogItem gi in c)
                gi.view = this;


            // Despite its name, this list holds the member-authored items that will be attached.
            ArrayList removed = new ArrayList();
            foreach (GlogItem gi in c)
            {
                if (gi.user.IsMemberOf(group))
                {
                    RemoveItemReferencesForExtantMembers(gi);
                    removed.Add(gi);
                }
            }

            // Attached after filtering. The parent's ChildCount is not changed here;
            // LoadGlogChildren sets it.
            foreach (GlogItem child in removed)
                parent.children.Add(child, child);
        }

        public void AddChild(GlogItem parent, GlogItem child)
        {
            // Replies by non-members are not attached.
            if (!child.user.IsMemberOf(group))
                return;

            RemoveItemReferencesForExtantMembers(child);

            child.view = this;
            // SortedList.Add throws on a duplicate, so attaching the same reply twice fails.
            parent.children.Add(child, child);
        }

        /// <summary>
        /// Removes a thread together with its replies, or a single reply from whichever thread
        /// holds it, and unlinks it from this view.
        /// </summary>
        public void RemoveItem(GlogItem gi)
        {
            if (items.Contains(gi))
            {
                items.Remove(gi);
                gi.view = null;

                if (imageHash.ContainsKey(gi)) imageHash.Remove(gi);
            }
            else
            {
                // Not a thread, so the reply is searched for in each thread's children. The search
                // stops after the first thread that holds it.
                foreach (GlogItem child in items.Keys)
                {
                    if (child.children.Contains(gi))
                    {
                        child.children.Remove(gi);
                        gi.view = null;

                        if (imageHash.ContainsKey(gi)) imageHash.Remove(gi);
                        // An expanded thread whose ChildCount reports zero is collapsed, so it
                        // does not stay expanded with nothing under it.
                        if (child.expanded)
                        {
                            if (child.ChildCount == 0)
                                child.expanded = false;
                        }
                        return;
                    }
                }
            }
        }
        #endregion Log Data State Management

        #region Avatar Control

        /// <summary>
        /// adds a user to the set of browsed users and makes sure that the
        /// avatar (thumb) is prepared for use
        /// </summary>
        /// <param name="u"></param>
        protected void AddUser(User u)
        {
            // Only the first appearance of a user does anything. A profile image is requested only
            // when ProfileCache has none loaded, and pr_OnImageReady repaints when it arrives.
            if (!users.Contains(u))
            {
                users.Add(u);
                if (ProfileCache.Singleton.GetLoadedProfileImage(u) == null)
                {
                    ProfileRequest pr = new ProfileRequest();
                    pr.user = u;
                    pr.OnImageReady += new ProfileRequest.ProfileImageReadyDelegate(pr_OnImageReady);
                    ProfileCache.Singleton.GetProfileImage(pr);
                }
            }
        }
        #endregion Avatar Control

        #region User Control

        
        /// <summary>
        /// scrolls the view so that the item is visible
        /// </summary>
        /// <param name="gi"></param>
        public bool MakeVisible(GlogItem gi)
        {
            // Returns true when the layout or the scroll position may have changed, false for null
            // or for a reply whose thread is not shown.
            if (gi == null) return false;

            bool onward = false;
            // A reply can only be shown inside its thread, so a collapsed thread is expanded
            // first. Every reply sets onward.
            if (gi.parent != null)
            {
                if (!items.Contains(gi.parent))
                    return false;

                if (!gi.parent.expanded)
                    SetExpanded(gi.parent, true);

                onward = true;
            }

            // Scrolling is only needed while the bar is enabled, which UpdateLayout sets when the
            // rows are taller than the control.
            if (scroll.Enabled)
            {
                // Nothing moves when the item is already the top row or has no row.
                int index = activeItems.IndexOf(gi);
                if (index >= 0 && index != firstVisibleItem)
                {
                    // determine if gi is on the current view, and if not,
                    // then set a new item to make visible
                    Rectangle fvi = (activeItems[firstVisibleItem] as GlogItem).bounds;
                    // Converts the item's layout bounds into view coordinates by subtracting the
                    // top row's Y.
                    Rectangle giFrame = new Rectangle(gi.bounds.X, gi.bounds.Y - fvi.Y, gi.bounds.Width, gi.bounds.Height);

                    // The visible area excludes the scrollbar's width. Only an item that does not
                    // fit entirely inside it causes a scroll.
                    if (!new Rectangle(0, 0, this.Width - scroll.Width, this.Height).Contains(giFrame))
                    {
                        onward = true;
                        // An item above the view becomes the new top row.
                        if (index < firstVisibleItem)
                            firstVisibleItem = index;
                        else
                        {
                            // get the targetted item into view
                            int height = gi.bounds.Height;
                            firstVisibleItem = index;
                            while (height < this.Height && firstVisibleItem > 0)
                            {
                                GlogItem item = activeItems[firstVisibleItem - 1] as GlogItem;
                                if (height + item.bounds.Height > this.Height)
                                    break;

                                height += item.bounds.Height;
                                firstVisibleItem--;
                            }
                        }
                    }
                }
            }

            // The scrollbar is synced to firstVisibleItem whether or not it moved.
            scroll.SetValue(firstVisibleItem);
            return onward;
        }

        /// <summary>
        /// Disposes every non-null cached image, including those stored by OnMessageTimerTick and
        /// ThumbnailAddedInternal. Null placeholders are skipped.
        /// </summary>
        protected void ResetImageHash()
        {
            foreach (System.Drawing.Image i in imageHash.Values)
            {
                if (i != null)
                    i.Dispose();
            }
            imageHash.Clear();
        }

        #endregion

        #region helpers

        /// <summary>
        /// grabs a thumbnail for shared items
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public System.Drawing.Image GetThumbnail(Sharing.IBrowseItem item)
        {
            // Returns a thumbnail now, or null while one is missing or loading. Requests are
            // started at most once per key, because a null placeholder is cached before each load.
            if (item == null)
                return null;

            // Only shared-item references with a nonzero TargetID can have thumbnails.
            Sharing.SharedItemReference sir = item as Sharing.SharedItemReference;
            if (sir == null) return null;

            if (sir.TargetID.ID == (ItemIDValue)0)
                return null;

            User u = App.AppInstance.SharingManager.GetUser(sir.TargetOwnerID);
            if (u == null)
                return null;

            // Cache key: the owner's host ID combined with the target ID.
            ItemUID ip = new ItemUID(u.Host.ID, sir.TargetID);
            // A cached null means a load was already started, so it is returned without asking
            // again.
            if (imageHash.ContainsKey(ip))
                return imageHash[ip] as System.Drawing.Image;

            // References with no group, or whose owner is not in the shown group, get no
            // thumbnail.
            if (sir.Group == null)
                return null;

            if (!u.IsMemberOf(group))
                return null;

            // get local thumbnail for item
            System.Drawing.Image thumb = App.AppInstance.SharingManager.GetThumbnail((ItemID)ip);
            if (thumb != null)
                return thumb;

            IBrowseMembership m = App.AppInstance.BrowseManager.GetMembership(sir.TargetOwnerID, sir.TargetGroupID);
            if (m == null)
                return null;

            // For a remote membership, nothing is cached while its host is offline, so a later
            // paint can try again.
            if (m is RemoteMembership)
            {
                RemoteMembership rm = m as RemoteMembership;
                if (!rm.IsOnline)
                    return null;

                // The placeholder goes in first. The request is queued in _factorizer, which
                // OnPaint sends in a batch, and ThumbnailAddedInternal replaces the placeholder
                // when a matching thumbnail is reported.
                imageHash.Add(ip, null);
                if (_factorizer == null)
                    _factorizer = new MembershipFactorizer();

                _factorizer.Add(m, new ItemLUID((ItemRootIDValue)0, ip.ID));
            }
            else
            {
                // The placeholder is stored before the checks below. If the membership or file is
                // missing, later calls get the cached null and do not retry.
                imageHash.Add(ip, null);
                Sharing.Membership rm = m as Sharing.Membership;
                if (rm == null)
                    return null;

                SharedFile f = rm.FindFile((ItemLUID)ip);
                if (f == null)
                    return null;

                // Message ID 1 is the one OnMessageTimerTick handles. Tag carries the cache key
                // back, and ReturnQueue routes the result to this control's tmq.
                ImageLoaderMessage d = new ImageLoaderMessage(1, f.LocalPath, System.Guid.NewGuid());
                d.ImageType = ImageLoaderMessage.ImageTypes.LocalSharedFile;
                d.Tag = ip;
                d.ReturnQueue = this.GetThreadMessageQueue();
                ImageLoader.GetImageLoader().GetThreadMessageQueue().Enqueue(d);
            }
            // Every request path returns null for now, and the image appears on a later paint.
            return null;
        }

        /// <summary>
        /// returns the item from a remote browsemembership
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public IBrowseItem GetItemFromReference(Grouper.Sharing.IBrowseItem item)
        {
            // Resolves a shared-item reference to the item it points at, for the hover preview.
            // This uses the same owner and membership checks as GetThumbnail but no cache.
            if (item == null)
                return null;

            Sharing.SharedItemReference sir = item as Sharing.SharedItemReference;
            if (sir == null) 
                return null;

            User u = App.AppInstance.SharingManager.GetUser(sir.TargetOwnerID);
            if (u == null)
                return null;

            ItemUID ip = new ItemUID(u.Host.ID, sir.TargetID);
            if (sir.Group == null)
                return null;

            if (!u.IsMemberOf(group))
                return null;

            IBrowseMembership m = App.AppInstance.BrowseManager.GetMembership(sir.TargetOwnerID, sir.TargetGroupID);
            if (m == null)
                return null;

            // A local membership is searched directly.
            if(m is Sharing.Membership)
                return m.FindItem((ItemLUID)ip);

            // A remote membership is queried through the item finder for this one target.
            if (m is RemoteMembership)
            {
                BrowseManager.UserGroupFactorizer fact = new BriraRex.Browsing.BrowseManager.UserGroupFactorizer(App.AppInstance.BrowseManager);
                fact.Add(sir.TargetOwnerID, sir.TargetGroupID, sir.TargetID);

                IAsyncResult result;
                foreach (IBrowseMembership bm in fact.Memberships)
                {
                    // Reset so that a result from an earlier hover cannot be returned for this
                    // one.
                    foundItem = null;
                    if (_callbackOnFindItemsForToolTip == null)
                        _callbackOnFindItemsForToolTip = new AsyncCallback(this.OnFindItemsForToolTip);

                    // Begins the asynchronous find. OnFindItemsForToolTip fills foundItem when
                    // results arrive.
                    result = App.AppInstance.BrowseManager.ItemFinder.BeginFind(bm, fact.GetTagsFor(bm), _callbackOnFindItemsForToolTip, null);
                    // Blocks the calling thread, which is the UI thread when reached from
                    // OnMouseHover, for up to 5000 ms. If the find has not finished by then,
                    // foundItem is still null.
                    result.AsyncWaitHandle.WaitOne(5000, false);
                    // Returns after the first membership, which is the only one added to the
                    // factorizer.
                    return foundItem;
                }
            }

            return null;
        }

        /// <summary>
        /// handle the browsemembership if it's remote
        /// </summary>
        /// <param name="iar"></param>
        protected void OnFindItemsForToolTip(System.IAsyncResult iar)
        {
            // Completes the find started in GetItemFromReference. With several results, foundItem
            // ends as the last one; with none, it stays null.
            ICollection items = App.AppInstance.BrowseManager.ItemFinder.EndFind(iar);
            if (items == null) return;
            foreach (Sharing.IBrowseItem i in items)
            {
                foundItem = i;
            }
        }

        /// <summary>
        /// Public entry point for a thread built outside this control, such as by a poster dialog.
        /// </summary>
        public void FireNewThreadCreated(GlogItem gi)
        {
            OnNewThreadCreated(gi);
        }
        #endregion helpers

        #region Response handles

        /// <summary>
        /// makes a new glog entry
        /// </summary>
        /// <param name="gi"></param>
        private void OnNewThreadCreated(BriraRex.Glog.GlogItem gi)
        {
            // Writes the thread under the poster's membership glog, using a single DBCon
            // connection for the entry and its file references.
            Grouper.Sharing.Membership m = App.AppInstance.SharingManager.GetMembership(gi.user, group);
            Sharing.GlogEntry ge;
            using(DBCon con = DBCon.GetConnection())
            {
                ge = Sharing.GlogEntry.CreateNew(						// create the G-Log thread
                    con, m.Glog, gi.title, gi.text, gi.user.ID);

                int invertedIndex = 0;
                // Each attached file gets a stored SharedItemReference numbered 0, 1, 2 in list
                // order. ir.item is then repointed at that stored reference.
                foreach (ItemReference ir in gi.sharedItems)			// create references for all the items posted in the thread
                {
                    Sharing.SharedItemReference item = Sharing.SharedItemReference.CreateNew(
                        con, ge, ir.item, invertedIndex);

                    ge.AddChild(item);
                    ir.item = item;
                    invertedIndex++;
                }
                
                // Re-sorts the file list, with the item itself as the comparer, after the
                // references were replaced.
                using (new CodeTimer("Sort 5"))
                    gi.sharedItems.Sort(gi);
            }

            // The item is linked to its stored entry before the entry joins the glog and the post
            // is broadcast.
            gi.glogEntry = ge;
            m.Glog.AddChild(ge);
            App.AppInstance.SharingManager.GlogPropagator.BroadcastGlogSync(				// broadcast new post
                gi.user, group, Sharing.GlogPropagator.GlogSyncType.Update);

            // Registered in mapItems before AddItem, so a reload finds this item instead of
            // creating a second one for the same entry.
            mapItems[ge.ID] = gi;
            // AddItem skips the item if its author is not a member of the group, even though the
            // entry is already stored and broadcast.
            AddItem(gi);
            UpdateLayout();
            MakeVisible(gi);
            SetSelected(gi);
            this.Invalidate(true);
            // Counts the post in the host's statistics.
            App.AppInstance.HostSettings.Stats.IncrGlogEntriesPosted();
        }

        /// <summary>
        /// called when a post is created.
        /// </summary>
        /// <param name="gi"></param>
        public void FireReplyEntry(GlogItem gi)
        {
            // Replies to whatever is selected. With no selection, nothing is posted.
            if (SelectedItem != null)
                OnReplyCreated(SelectedItem, gi);
        }

        public void FireModifyEntry(GlogItem gi)
        {
            OnModifyEntry(gi);
        }

        /// <summary>
        /// responds to a new reply being added to a thread
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="gi"></param>
        private void OnReplyCreated(GlogItem parent, GlogItem gi)
        {
            // Walks up to the thread. Replies are always stored under the thread entry, even when
            // a reply is selected.
            for (; parent.parent != null; parent = parent.parent) ;

            // A collapsed thread's replies are reloaded first, so existing replies are in place
            // before the new one is attached.
            if (!parent.expanded)
                LoadGlogChildren(parent.glogEntry);

            Sharing.GlogEntry ge;
            using (DBCon con = DBCon.GetConnection())
            {
                // Created under the thread's entry, with its own file references numbered from 0
                // as in OnNewThreadCreated.
                ge = Sharing.GlogEntry.CreateNew(			// creates the new glog entry
                    con, parent.glogEntry, gi.title, gi.text, gi.user.ID);

                int invertedIndex = 0;
                foreach (ItemReference ir in gi.sharedItems)	// creates all item references
                {
                    Sharing.SharedItemReference item = Sharing.SharedItemReference.CreateNew(
                        con, ge, ir.item, invertedIndex);

                    ge.AddChild(item);
                    ir.item = item;
                    invertedIndex++;
                }
                gi.sharedItems.Sort(gi);
            }

            gi.glogEntry = ge;
            // Attaches the stored entry to the thread's entry before the broadcast.
            parent.glogEntry.AddChild(ge);

            // broadcast updates
            App.AppInstance.SharingManager.GlogPropagator.BroadcastGlogSync(
                gi.user, group, Sharing.GlogPropagator.GlogSyncType.Update);

            for (; parent.parent != null; parent = parent.parent) ;

            // Attached to the view after storage and broadcast. AddChild skips non-member authors
            // and throws if the reply is already present.
            AddChild(parent, gi);
            mapItems[ge.ID] = gi;
            UpdateLayout();
            // MakeVisible expands the thread if needed so the new reply gets a row, and then it is
            // selected.
            MakeVisible(gi);
            SetSelected(gi);
            this.Invalidate(true);
            App.AppInstance.HostSettings.Stats.IncrGlogEntriesPosted();
        }

        /// <summary>
        /// called when a g-log thread is modified
        /// scenario
        ///	1)	remove all children that are ItemReferences
        ///	2)	create new ItemReferences for all IR's that are identified
        ///		in our local collection.
        /// </summary>
        /// <param name="gi"></param>
        private void OnModifyEntry(GlogItem gi)
        {
            // update the host-bound G-Log
            gi.glogEntry.Description = gi.text;
            // Edits the stored entry in place from the item's current title and text.
            gi.glogEntry.Name = gi.title;

            // remove all already existing links ....  
            // these will be updated below as necessary
            ArrayList tcc = new ArrayList(gi.glogEntry.Children);			
            // Iterates over a copy because RemoveChild changes Children. Only file references are
            // removed; reply entries stay attached.
            foreach (SharedItem i in tcc)
            {
                if (i is Sharing.SharedItemReference)
                    gi.glogEntry.RemoveChild(i);
            }

            //	recreate the references for the current items
            using (DBCon con = DBCon.GetConnection())
            {
                // References are recreated from the current sharedItems, numbered from 0 in list
                // order. Unlike a new post, ir.item is left as it was.
                int invertedIndex = 0;
                foreach (ItemReference ir in gi.sharedItems)
                {
                    gi.glogEntry.AddChild(
                        Sharing.SharedItemReference.CreateNew(con, gi.glogEntry, ir.item, invertedIndex));
                    invertedIndex++;
                }
            }

            // A Modify sync, in contrast to the Update sent for new posts.
            App.AppInstance.SharingManager.GlogPropagator.BroadcastGlogSync(
                gi.user, group, Sharing.GlogPropagator.GlogSyncType.Modify);

            UpdateLayout();
            this.Invalidate(true);
        }

        /// <summary>
        /// deletes the selected glog entry
        /// </summary>
        public void FireDeleteEntry()
        {
            // Deletes the selection after confirmation. With no selection, nothing happens.
            if (SelectedItem != null)
                OnDeleteItem(SelectedItem);
        }

        /// <summary>
        /// delete a glog item
        /// </summary>
        /// <param name="gi"></param>
        private void OnDeleteItem(GlogItem gi)
        {
            // Asks before deleting. A thread's prompt also states its ChildCount when it has
            // replies.
            string msg = string.Empty;
            if (gi.parent == null)
            {
                msg = "Are you sure you want to delete this thread ?";
                if (gi.ChildCount > 0)
                    msg += string.Format("\r\n\r\nThe thread currently contains {0} reply(s)", gi.ChildCount);

            }
            else
                msg = "Are you sure you want to delete this reply ?";

            // Nothing changes unless the user answers Yes.
            if (EWM.MessageBox(msg, "Delete Glog Entry ?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Moves the selection to the previous row before the item disappears.
                if (gi == SelectedItem)
                    PreviousItem();

                RemoveItem(gi);
                mapItems.Remove(gi.glogEntry.ID);

                // The entry is marked Deleted rather than erased, and a thread also deletes its
                // descendants. Loads skip entries marked this way.
                gi.glogEntry.Deleted = true;
                if (gi.parent == null)
                    gi.glogEntry.DeleteDescendants();

                // Cleared after use, because the item no longer has a stored entry.
                gi.glogEntry = null;

                App.AppInstance.SharingManager.GlogPropagator.BroadcastGlogSync(
                    gi.user, group, Sharing.GlogPropagator.GlogSyncType.Delete);

                UpdateLayout();
                this.Invalidate(true);
            }
        }
        #endregion Response handle

        #region Glog Navigation

        /// <summary>
        /// sets the selected group
        /// </summary>
        /// <param name="g"></param>
        protected void SetGroup(Group g)
        {
            // A repaint or property set can arrive after disposal, and this stops it from
            // reloading.
            if (gdisposed)
                // pending redraw on disposed control
                return;

            // Setting the same group again keeps the current view and its expansion state.
            if (group == g)
                return;

            // Empties the view and the ID map. A null group leaves the control empty.
            Clear();
            mapItems.Clear();

            group = g;
            if (g == null)
                return;

            // load new glog
            Sharing.Membership m = App.AppInstance.SharingManager.GetMembership(App.AppInstance.CurrentUser, group);
            LoadGlogChildren(m.Glog);
        }

        /// <summary>
        /// Called with a Glog it loads top-level threads and counts their replies; called with a
        /// GlogEntry it loads that thread's replies at every depth. Entries are handled level by
        /// level, and GlogEntry children found at one level become the next level's input. Nested
        /// replies are attached to the root thread, so the view stays two levels deep. Entries that
        /// are deleted, or whose author is unknown or outside the group, are removed from the view
        /// if present.
        /// </summary>
        internal void LoadGlogChildren(Sharing.ContainerItem glogParent)
		{
            using (DBCon.GetReuseContext())
            {
                // Maps each processed entry's ID to the number of its live, member-authored
                // replies.
                Hashtable threadCount = new Hashtable();
                ArrayList unsolvedOrphans = new ArrayList();

                // Counts every entry kept across all levels. It becomes the thread's ChildCount
                // when a single thread is loaded.
                int threadChildren = 0;

                foreach (SharedItem si in glogParent.Children)
                {
                    Sharing.GlogEntry ge = si as Sharing.GlogEntry;
                    if (ge == null)
                        continue;

                    // Deleted entries are skipped only at the first level. Deeper levels take all
                    // child entries, and the removal branch below handles those.
                    if (ge.Deleted)
                        continue;

                    unsolvedOrphans.Add(ge);
                }

                int level = 0;
                while (unsolvedOrphans.Count > 0)
                {
                    ArrayList slots = new ArrayList();
                    // Threads and replies are ordered by different date comparers before items are
                    // created, so they are created in date order.
                    if (glogParent is Sharing.Glog)
                        unsolvedOrphans.Sort(new GlogEntryDateComparer());
                    else
                        unsolvedOrphans.Sort(new GlogReplyDateComparer());

                    foreach (Sharing.GlogEntry ge in unsolvedOrphans)
                    {
                        // get the root of this item
                        ItemUID itemuid = ge.ID;
                        Sharing.GlogEntry root = ge;
                        GlogItem parent = null;
                        // parent becomes the item of the nearest ancestor entry known to mapItems,
                        // and root walks on up to the topmost ancestor entry.
                        while (root.ParentFolder is Sharing.GlogEntry)
                        {
                            if (parent == null)
                                parent = mapItems[(root.ParentFolder as SharedItem).ID] as GlogItem;

                            root = root.ParentFolder as Sharing.GlogEntry;
                        }

                        User u = App.AppInstance.SharingManager.GetUser(ge.AuthorID);
                        GlogItem item = mapItems[itemuid] as GlogItem;
                        // A deleted root also hides every reply beneath it, even one not marked
                        // deleted itself.
                        if (root.Deleted || ge.Deleted || u == null || !u.IsMemberOf(group))
                        {
                            if (item != null)
                            {
                                RemoveItem(item);
                                mapItems.Remove(itemuid);
                            }
                        }
                        else
                        {
                            if (item == null)
                            {
                                // Replies attach to the thread, never to another reply. When no
                                // ancestor has an item, the entry is added as a top-level thread.
                                if (parent != null)
                                {
                                    for (; parent.parent != null; parent = parent.parent) ;
                                }

                                item = new GlogItem(u, ge, parent);
                                if (parent == null) AddItem(item);
                                else AddChild(parent, item);
                            }
                            else
                            {
                                // A known item is refreshed from the entry, and its file list is
                                // rebuilt below from the entry's current children.
                                item.InitializeFrom(ge);
                                item.sharedItems.Clear();
                            }

                            int childCount = 0;
                            foreach (SharedItem si in ge.Children)
                            {
                                if (si is Sharing.SharedItemReference)
                                {
                                    ItemReference ir = new ItemReference();
                                    ir.item = si as Sharing.SharedItemReference;
                                    item.sharedItems.Add(ir);
                                }
                                else if (si is Sharing.GlogEntry)
                                {
                                    Sharing.GlogEntry re = si as Sharing.GlogEntry;
                                    User author = App.AppInstance.SharingManager.GetUser(re.AuthorID);

                                    // only add children if they exist still
                                    if (!re.Deleted && author != null && author.IsMemberOf(Group))
                                        childCount++;

                                    slots.Add(si);
                                }
                            }

                            // Example: a thread with three live replies and one deleted reply
                            // records 3.
                            threadCount[itemuid] = childCount;
                            item.sharedItems.Sort(item);
                            threadChildren++;
                            // Stored for new and refreshed items alike, so later levels and later
                            // reloads find them as parents.
                            mapItems[itemuid] = item;
                        }
                    }

                    level++;
                    unsolvedOrphans = slots;
                    // A Glog load stops after the top level, leaving replies unloaded until a
                    // thread is loaded on its own.
                    if (!(glogParent is Sharing.GlogEntry))
                        break;
                }

                if (glogParent is Sharing.Glog)
                {
                    // Applies the recorded reply counts to every thread loaded from the glog.
                    foreach (ItemUID i in threadCount.Keys)
                    {
                        GlogItem gi = mapItems[i] as GlogItem;
                        if (gi != null)
                        {
                            gi.ChildCount = (int)threadCount[i];
                        }
                    }
                }
                else if (glogParent.ParentFolder is Sharing.Glog)
                {
                    // For a single thread, ChildCount is the number of entries kept at all levels.
                    // Example: two replies, one of which has its own reply, give 2 at the first
                    // level plus 1 at the next, so 3.
                    GlogItem toupdate = mapItems[glogParent.ID] as GlogItem;
                    if (toupdate != null)
                        toupdate.ChildCount = threadChildren;
                }

                UpdateLayout();
                this.Invalidate(true);
            }
		}

        /// <summary>
        /// redraw stale images every minute
        /// </summary>
        private void OnTrickleRefresh(object sender, System.EventArgs e)
        {
            // Skips the repaint while hidden or before the window handle exists.
            if (Created && Visible)
                Invalidate(true);
        }

        #endregion Network


        #region Log Data State Management

        /// <summary>
        /// removes all imforamtion in the display (public because of browse tab change
        /// handle).
        /// </summary>
        public void Clear()
        {
            // Empties threads, rows, the hover item, the avatar set and the image cache. The
            // selection goes with the items. mapItems is cleared separately by SetGroup.
            this.items.Clear();
            this.activeItems.Clear();
            this.mouseItem = null;
            this.users.Clear();

            ResetImageHash();

            // With no rows, UpdateLayout disables the bar and resets firstVisibleItem to 0.
            UpdateLayout();
            Invalidate(true);
        }

        #endregion Log Data State Management


        #region Property Overrides

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // painting happens in OnPaint
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Rebuilt on every paint. GetItemAt hit-tests against these rows, so clicks map to
            // what was last drawn.
            visibleItems.Clear();

            using (SolidBrush sb = new SolidBrush(UIPalette.Singleton.LightStripe))
            {
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                // SourceCopy overwrites the area with the stripe color, so nothing from an earlier
                // frame shows through.
                e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                e.Graphics.FillRectangle(sb, ClientRectangle);
            }

            if (activeItems != null && activeItems.Count > 0)
            {
                // Rows are stacked from the top starting at firstVisibleItem until the client
                // height is filled, each placed at the running height.
                int panStart = firstVisibleItem;

                int height = 0;
                Rectangle offset = (activeItems[firstVisibleItem] as GlogItem).bounds;
                while (panStart < activeItems.Count && height < ClientRectangle.Height)
                {
                    GlogItem gi = activeItems[panStart] as GlogItem;

                    //render the item
                    visibleItems.Add(gi);

                    Rectangle giFrame = new Rectangle(gi.bounds.X, gi.bounds.Y - offset.Y, gi.bounds.Width, gi.bounds.Height);
                    // Rows that meet the clip rectangle are rendered. The others are only
                    // measured, so the rows below them keep their positions.
                    if (Rectangle.Intersect(e.ClipRectangle, giFrame).Width > 0 &&
                        Rectangle.Intersect(e.ClipRectangle, giFrame).Height > 0)
                    {
                        int requiredHeight = gi.Render(e.Graphics, gi.bounds.X, height, gi.bounds.Width);
                        height += requiredHeight;
                    }
                    else
                    {
                        height += gi.GetRequiredHeight(e.Graphics, gi.bounds.Width);
                    }
                    panStart++;
                }

                // Sends the remote thumbnail requests that GetThumbnail queued during rendering,
                // one batch per membership, then discards the batch.
                if (_factorizer != null)
                {
                    foreach (RemoteMembership rm in _factorizer.Memberships)
                    {
                        if (rm != null)
                            rm.GetThumbnailsForItems(_factorizer.GetTagsFor(rm));

                    }
                    _factorizer = null;
                }

            }

            // default style elements...
            if (items.Count == 0)
            {
                // An empty log shows the GlogEntry.png image at (5,5). It is loaded once, kept in
                // glogImage, and disposed in Dispose.
                if (glogImage == null) glogImage = Resources.Manager.GetBitmap("GlogEntry.png");
                // Switched to SourceOver so the image's transparency blends with the stripe.
                e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

                Rectangle target = new Rectangle(5, 5, glogImage.Width, glogImage.Height);
                Rectangle source = new Rectangle(0, 0, glogImage.Width, glogImage.Height);
                e.Graphics.DrawImage(glogImage, target, source, System.Drawing.GraphicsUnit.Pixel);
                return;
            }
        }

        /// <summary>
        /// clips an item to its proper location
        /// </summary>
        /// <param name="gi"></param>
        /// <returns></returns>
        protected Rectangle GetItemBounds(GlogItem gi)
        {
            // Items without a row get Rectangle.Empty, which contains no point, so they are never
            // hit.
            if (activeItems == null) return Rectangle.Empty;
            if (!activeItems.Contains(gi)) return Rectangle.Empty;

            // Subtracts the top row's Y. Example: a top row at Y 300 and an item at Y 360 give the
            // item a view Y of 60.
            Rectangle offset = (activeItems[firstVisibleItem] as GlogItem).bounds;
            return new Rectangle(gi.bounds.X, gi.bounds.Y - offset.Y, gi.bounds.Width, gi.bounds.Height);
        }

        /// <summary>
        /// converts to item coords
        /// </summary>
        /// <param name="item"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        protected Point PointToItem(GlogItem item, Point p)
        {
            // Translates a control point into the item's own coordinates, for the item's mouse
            // handlers.
            Rectangle b = GetItemBounds(item);
            return new Point(p.X - b.X, p.Y - b.Y);
        }

        /// <summary>
        /// need to relayout
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            // Layout is skipped while hidden. OnVisibleChanged catches up when the control is
            // shown again.
            if (this.Visible) 
            {
                UpdateLayout();
                Invalidate();
            }
            base.OnSizeChanged (e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Relayout on every visibility change, since sizes may have changed while hidden.
            base.OnVisibleChanged (e);
            UpdateLayout();
            Invalidate();
        }
        #endregion Property Overrides 


        #region Eventhandlers

        /// <summary>
        /// hands off a plea for redrawing on the avatars we own
        /// </summary>
        /// <param name="u"></param>
        private void UserImageChanged(User u)
        {
            // Ignores users whose avatars are not shown here.
            if (users.Contains(u))
                InvokeInvalidate(Rectangle.Empty, false);
        }

        /// <summary>
        /// posts a new thread with the given files attached
        /// </summary>
        /// <param name="items"></param>
        public void PostNew(System.Collections.ArrayList items)
        {
            // Needs a group. Without one, no dialog opens.
            if (Group == null)
                return;

            using (GlogPoster gp = new GlogPoster())
            {
                gp.Group = Group;
                // The dialog starts with the given files attached. Cancelling posts nothing, and
                // OK posts through OnNewThreadCreated.
                gp.AddFiles(items);

                if (UIUtility.Singleton.ShowDialogSmart(gp) != DialogResult.OK)
                    return;

                GlogItem gi = gp.GetGlogItem();
                OnNewThreadCreated(gi);
            }
        }

        /// <summary>
        /// eventhandler for the new element in the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNewElementClicked(object sender, System.EventArgs e)
        {
            // Same flow as PostNew, without preset files.
            if (Group == null)
                return;

            using (GlogPoster gp = new GlogPoster())
            {
                gp.Group = Group;
                if (UIUtility.Singleton.ShowDialogSmart(gp) != DialogResult.OK)
                    return;

                GlogItem gi = gp.GetGlogItem();
                OnNewThreadCreated(gi);
            }
        }

        /// <summary>
        /// eventhandler for the reply element in the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReplyElementClicked(object sender, System.EventArgs e)
        {
            if (SelectedItem == null)
                return;

            using (GlogPoster gp = new GlogPoster())
            {
                gp.Group = Group;
                // The dialog is told the thread even when a reply is selected. OnReplyCreated
                // walks to the thread as well.
                gp.ReplyTo(SelectedItem.parent == null ? SelectedItem : SelectedItem.parent);
                if (UIUtility.Singleton.ShowDialogSmart(gp) != DialogResult.OK)
                    return;

                GlogItem gi = gp.GetGlogItem();
                OnReplyCreated(SelectedItem, gi);
            }
        }

        /// <summary>
        /// called when the user deletes something from their log
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeleteElementClicked(object sender, System.EventArgs e)
        {
            OnDeleteItem(SelectedItem);
        }

        private void OnModifyElementClicked(object sender, System.EventArgs e)
        {
            // Only raises OnModifyThread. Subscribers do the editing and call FireModifyEntry.
            if (OnModifyThread != null)
                OnModifyThread(this, System.EventArgs.Empty);
        }

        private void OnExpandClicked(object sender, System.EventArgs e)
        {
            // Only threads with replies are expanded, so empty threads keep no expanded state.
            foreach (GlogItem gi in items.Keys)
            {
                if (gi.ChildCount > 0)
                    gi.expanded = true;
            }

            // Relayout first, so MakeVisible scrolls using the new rows.
            UpdateLayout();
            MakeVisible(SelectedItem);
            Invalidate();
        }

        private void OnCollapseAll(object sender, System.EventArgs e)
        {
            // A selected reply is about to lose its row, so its thread is selected first.
            if (SelectedItem != null && SelectedItem.parent != null)
                SetSelected(SelectedItem.parent);

            foreach (GlogItem gi in items.Keys)
            {
                gi.expanded = false;
            }


            UpdateLayout();
            MakeVisible(SelectedItem);
            Invalidate();
        }

        private void OnSizeElementClicked(object sender, System.EventArgs e)
        {
            // largeMode is static, so this changes the size of every GlogItem. Heights change,
            // hence the relayout.
            GlogItem.largeMode = !GlogItem.largeMode;
            UpdateLayout();
            MakeVisible(SelectedItem);
            Invalidate();
        }

        protected override void OnDoubleClick(System.EventArgs e)
        {
            // EventArgs carries no position, so the cursor is read and converted to client
            // coordinates.
            System.Drawing.Point p = PointToClient(Control.MousePosition);
            GlogItem gi = GetItemAt(p);
            if (gi != null)
            {
                using (Graphics graphics = CreateGraphics())
                    ProcessMouseAction(gi, gi.MouseLeftDoubleClick(graphics, PointToItem(gi, p)));
            }
            base.OnDoubleClick(e);
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            // The left button is passed to the item in its own coordinates, and the item's
            // MouseAction flags are collected.
            if (e.Button == MouseButtons.Left)
            {
                System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
                GlogItem gi = GetItemAt(p);
                if (gi != null)
                {
                    BriraRex.Glog.GlogItem.MouseAction ma = BriraRex.Glog.GlogItem.MouseAction.None;
                    if (gi != null)
                    {
                        using (System.Drawing.Graphics graphics = this.CreateGraphics())
                        {
                            ma |= gi.MouseLeftDown(graphics, this.PointToItem(gi, p));
                        }
                    }

                    // Selecting may change row heights, hence the relayout and the forced redraw.
                    if (!gi.selected)
                    {
                        SetSelected(gi);
                        UpdateLayout();
                        ma |= GlogItem.MouseAction.Redraw;
                    }
                    ProcessMouseAction(gi, ma);

                    // Starts auto-repeat at 750 ms. OnAutoRepeatTimer then replays this handler
                    // every 100 ms until the button is released, the mouse leaves or focus is
                    // lost.
                    if (!autoRepeatTimer.Enabled)
                    {
                        autoRepeatTimer.Interval = kINITIAL_INTERVAL;
                        autoRepeatTimer.Enabled = true;
                    }
                }
            }
            // A right click selects the row under the cursor so the context menu acts on it.
            if (e.Button == MouseButtons.Right)
            {
                System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
                GlogItem gi = GetItemAt(p);
                if (gi != null && !gi.selected)
                {
                    SetSelected(gi);
                    Invalidate();
                }
            }

            // Replayed presses skip this, so subscribers do not see synthetic MouseDown events and
            // focus is not grabbed again.
            if (!this.fakeMouse)
            {
                base.OnMouseDown(e);
                this.Select();
                this.Focus();
            } 

        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the left button ends auto-repeat.
            if (e.Button == MouseButtons.Left)
                autoRepeatTimer.Enabled = false;

            base.OnMouseUp(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            // The item's MouseMove reports a file reference under the cursor in tt, or else
            // tooltip text.
            System.Drawing.Point pt = PointToClient(Control.MousePosition);
            GlogItem g = GetItemAt(pt);
            if (g != null)
            {
                using (Graphics graphics = this.CreateGraphics())
                {
                    IBrowseItem tt = null;
                    Rectangle coords = Rectangle.Empty;
                    string toolTip = null;
                    ProcessMouseAction(g, g.MouseMove(graphics, this.PointToItem(g, pt), ref tt, ref coords, ref toolTip));

                    if (tt != null)
                    {
                        // Resolving a remote reference can block for up to 5 seconds inside
                        // GetItemFromReference.
                        IBrowseItem si = GetItemFromReference(tt);

                        if (si != null)
                        {
                            GSmartTip.ShowSmartTip(this.PointToScreen(pt),
                                new GShareBrowserPreview(si, (PublicMembership)null), true,
                                this.TopLevelControl as Form, "Glogged Item");
                        }
                    }
                    else if (toolTip != null)
                    {
                        BriraRex.Forms.GToolTip.ShowToolTip(toolTip);
                    }
                }
            }
        }

        /// <summary>
        /// gets a tooltip for an item when hovering over it in the glog
        /// view
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected string GetFileToolTip(IBrowseItem item)
        {
            // Builds the item name, followed by a line "Owner: " and the nickname when the owner
            // can be resolved.
            string tooltip = string.Empty;

            tooltip = item.Name;

            User owner = null;
            // Owner lookup matches RemoveItemReferencesForExtantMembers: the target owner for
            // references, Owner for other items.
            if (item is SharedItemReference)
                owner = App.AppInstance.SharingManager.GetUser((item as SharedItemReference).TargetOwnerID);
            else
                owner = item.Owner;

            if (owner != null)
                tooltip += string.Format("\nOwner: {0}", owner.Nickname);

            return tooltip;
        }

        /// <summary>
        /// called when the mouse enters the glog view
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            // Hover tracking is requested again each time the mouse enters, and the control
            // becomes the mouse wheel target.
            SetHoverTime();

            MouseWheelTracker.Singleton.SetMouseWheel(this);
        }

        /// <summary>
        /// requests a hover notification after kHOVER milliseconds
        /// </summary>
        protected void SetHoverTime()
        {
            // Win32 requires the structure size to be filled in. TME_HOVER asks for one hover
            // notice after hoverTime ms, which reaches OnMouseHover.
            W32.TRACKMOUSEEVENT tme = default(W32.TRACKMOUSEEVENT);
            tme.size = Marshal.SizeOf(typeof(W32.TRACKMOUSEEVENT));
            tme.flags = W32.TME_HOVER;
            tme.handle = this.Handle;
            tme.hoverTime = kHOVER;

            W32.TrackMouseEvent(ref tme);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving stops auto-repeat, lets the hovered item reset its state, hides the tooltip
            // and releases the mouse wheel.
            autoRepeatTimer.Enabled = false;
            if (mouseItem != null)
            {
                ProcessMouseAction(mouseItem, mouseItem.MouseLeave());
                mouseItem = null;
            }

            BriraRex.Forms.GToolTip.HideToolTip();
            base.OnMouseLeave(e);

            MouseWheelTracker.Singleton.SetMouseWheel(null);
        }
        #endregion Eventhandlers

        #region Rollover state helpers


        /// <summary>
        /// returns the item that the mouse cursor is currently over
        /// in the log view
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        protected GlogItem GetItemAt(Point p)
        {
            // Only rows drawn in the last paint are tested. The first row containing the point
            // wins, and the result is null between rows or below them.
            foreach (GlogItem gi in visibleItems)
            {
                if (GetItemBounds(gi).Contains(p.X, p.Y))
                    return gi;
            }
            return null;
        }

        /// <summary>
        /// processes a G-Log item for a click action and determine
        /// whether or not we need to respond.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected void ProcessMouseAction(GlogItem item, GlogItem.MouseAction mh)
        {
            // Flags can combine and are handled in a fixed order: expand, activate, instant
            // message, reply, redraw. Expand toggles, and SetExpanded ignores replies.
            if ((mh & GlogItem.MouseAction.Expand) != 0)
                SetExpanded(item, !item.expanded);

            if ((mh & GlogItem.MouseAction.ActivateItems) != 0)
                item.ActivateItems();

            if ((mh & GlogItem.MouseAction.IM) != 0)
                App.AppInstance.Commands.IMUser(item.user);

            if ((mh & GlogItem.MouseAction.Reply) != 0)
            {
                if (ReplySelection != null)
                    ReplySelection(this, EventArgs.Empty);
            }

            if ((mh & GlogItem.MouseAction.Redraw) != 0)
                Invalidate();
        }
        #endregion Rollover state helpers

        #region AutoRepeat Timer

        /// <summary>
        /// First auto-repeat delay in ms. kSUBSEQUENT_INTERVAL below is both the later repeat delay
        /// in ms and the thread cap in AddItem and AddItems.
        /// </summary>
        const int kINITIAL_INTERVAL = 750;
        const int kSUBSEQUENT_INTERVAL = 100;

        private Timer autoRepeatTimer;

        /// <summary>
        /// handles the timing for scroll button autorepeat
        /// 
        /// when the timer fires, it is reset.  we need to do this because
        /// our data model can change the view at any time and so it can
        /// potentially invalidatae the mouse.  So, when the timer fires, 
        /// we fake a mouse move, process it, and then reset the timer.
        /// 
        /// The advantage to this approach is we don't need to process 
        /// hits unless the user is holding down on the button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAutoRepeatTimer(object sender, EventArgs e)
        {
            autoRepeatTimer.Interval = kSUBSEQUENT_INTERVAL;
            Point pt = PointToClient(Control.MousePosition);
            MouseEventArgs ea = new MouseEventArgs(MouseButtons.Left, 0, pt.X, pt.Y, 0);
            // fakeMouse is true only while the replayed press runs, so OnMouseDown skips the base
            // call and focus.
            this.fakeMouse = true;
            this.OnMouseDown(ea);
            fakeMouse = false;
        }
        #endregion AutoRepeat

        #region Key nav handles

        /// <summary>
        /// moves forwards to the next valid item
        /// </summary>
        private void NextItem()
        {
            // With nothing selected, the first thread is chosen. At the last row, the selection
            // stays put.
            GlogItem gi = SelectedItem;
            if (gi == null)
            {
                if (items.Count > 0)
                    SelectAndMakeVisibleAndRedraw(items.GetByIndex(0) as GlogItem);
                return;
            }

            // parent or first child
            if (gi.parent != null)
            {
                // Steps to the next reply. ChildCount is the bound, and after the last reply the
                // next thread is chosen.
                int childIdx = gi.parent.children.IndexOfKey(gi);
                if (childIdx < gi.parent.ChildCount - 1)
                {
                    SelectAndMakeVisibleAndRedraw(gi.parent.children.GetByIndex(childIdx + 1) as GlogItem);
                    return;
                }

                int parentIdx = items.IndexOfKey(gi.parent);
                if (parentIdx < items.Count - 1)
                    SelectAndMakeVisibleAndRedraw(items.GetByIndex(parentIdx + 1) as GlogItem);

                return;
            }

            // An expanded thread moves into its first reply; a collapsed one moves to the next
            // thread.
            if (gi.expanded)
            {
                SelectAndMakeVisibleAndRedraw(gi.children.GetByIndex(0) as GlogItem);
                return;
            }

            int parentIndex = items.IndexOfKey(gi);
            if (parentIndex < items.Count - 1)
                SelectAndMakeVisibleAndRedraw(items.GetByIndex(parentIndex + 1) as GlogItem);

        }

        /// <summary>
        /// selects the previous item
        /// </summary>
        private void PreviousItem()
        {
            // With nothing selected, the first thread is chosen. On the first thread, the
            // selection stays put.
            GlogItem gi = SelectedItem;
            if (gi == null)
            {
                if (items.Count > 0)
                    SelectAndMakeVisibleAndRedraw(items.GetByIndex(0) as GlogItem);
                return;
            }

            // parent or first child
            if (gi.parent != null)
            {
                // Steps to the previous reply, or up to the thread from its first reply.
                int childIdx = gi.parent.children.IndexOfKey(gi);
                if (childIdx > 0)
                    SelectAndMakeVisibleAndRedraw(gi.parent.children.GetByIndex(childIdx - 1) as GlogItem);
                else
                    SelectAndMakeVisibleAndRedraw(gi.parent);

                return;
            }

            int parentIndex = items.IndexOfKey(gi);
            if (parentIndex > 0)
            {
                GlogItem previousItem = items.GetByIndex(parentIndex - 1) as GlogItem;
                // Coming up from a thread lands on the previous thread's last reply (index
                // ChildCount - 1) when that thread is expanded.
                if (previousItem.expanded)
                    SelectAndMakeVisibleAndRedraw(previousItem.children.GetByIndex(previousItem.ChildCount - 1) as GlogItem);
                else
                    SelectAndMakeVisibleAndRedraw(previousItem);
            }
        }

        /// <summary>
        /// selects the next file for viewing in the item
        /// </summary>
        private void NextFile()
        {
            GlogItem gi = SelectedItem;
            if (gi != null && gi.sharedItems.Count > 0)
            {
                // Scrolls the item's file strip one file forward, capped at maxFirstItem. Example:
                // with firstItem 2 and maxFirstItem 2, nothing changes and no repaint happens.
                int firstItem = System.Math.Min(gi.maxFirstItem, gi.firstItem + 1);
                if (firstItem != gi.firstItem)
                {
                    gi.firstItem = firstItem;
                    Invalidate(true);
                }
            }
        }

        /// <summary>
        /// selects the previous file for viewing in the item
        /// </summary>
        private void PreviousFile()
        {
            GlogItem gi = SelectedItem;
            if (gi != null && gi.sharedItems.Count > 0)
            {
                // Scrolls one file back, floored at 0.
                int firstItem = System.Math.Max(0, gi.firstItem - 1);
                if (firstItem != gi.firstItem)
                {
                    gi.firstItem = firstItem;
                    Invalidate(true);
                }
            }
        }

        /// <summary>
        /// helper handle
        /// </summary>
        /// <param name="gi"></param>
        private void SelectAndMakeVisibleAndRedraw(GlogItem gi)
        {
            // Select, then MakeVisible, which may expand the thread and move firstVisibleItem,
            // then relayout so the rows match.
            SetSelected(gi);
            MakeVisible(gi);
            UpdateLayout();
            Invalidate();
        }
        #endregion Nav

        #region Constructor/Destructor helpers
        /// <summary>
        /// Designer-style setup. The scrollbar starts disabled with placeholder range values that
        /// UpdateLayout replaces. The trickle and message timers start running at once, and the
        /// menu elements' clicks are wired to their handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.scroll = new Grouper.CustomControls.GScroll();
            this.trickleRefresh = new System.Windows.Forms.Timer(this.components);
            this.autoRepeatTimer = new System.Windows.Forms.Timer(this.components);
            this.messageTimer = new System.Windows.Forms.Timer(this.components);
            this.newElement = new Grouper.CustomControls.GUIElement();
            this.replyElement = new Grouper.CustomControls.GUIElement();
            this.modifyElement = new Grouper.CustomControls.GUIElement();
            this.deleteElement = new Grouper.CustomControls.GUIElement();
            this.expandElement = new Grouper.CustomControls.GUIElement();
            this.collapseElement = new Grouper.CustomControls.GUIElement();
            this.cMenu = new System.Windows.Forms.ContextMenu();
            this.sizeElement = new Grouper.CustomControls.GUIElement();
            this.SuspendLayout();
            // 
            // scroll
            // 
            this.scroll.Dock = System.Windows.Forms.DockStyle.Right;
            this.scroll.Enabled = false;
            this.scroll.LargeChange = 10;
            this.scroll.Location = new System.Drawing.Point(215, 0);
            this.scroll.Maximum = 100;
            this.scroll.Minimum = 0;
            this.scroll.Name = "scroll";
            this.scroll.Orient = Grouper.CustomControls.GScroll.Orientation.Vertical;
            this.scroll.Size = new System.Drawing.Size(13, 224);
            this.scroll.SmallChange = 1;
            this.scroll.TabIndex = 0;
            this.scroll.Value = 0;
            this.scroll.valueChanged += new Grouper.CustomControls.GScroll.OnValueChanged(this.OnScrollMoved);
            // 
            // trickleRefresh
            // 
            this.trickleRefresh.Enabled = true;
            this.trickleRefresh.Interval = 60000;
            this.trickleRefresh.Tick += new System.EventHandler(this.OnTrickleRefresh);
            // 
            // autoRepeatTimer
            // 
            this.autoRepeatTimer.Tick += new System.EventHandler(this.OnAutoRepeatTimer);
            // 
            // messageTimer
            // 
            this.messageTimer.Enabled = true;
            this.messageTimer.Interval = 250;
            this.messageTimer.Tick += new System.EventHandler(this.OnMessageTimerTick);
            // 
            // newElement
            // 
            this.newElement.Description = null;
            this.newElement.DrawOnlyTextRegionIcon = false;
            this.newElement.ImageBorder = 0;
            this.newElement.Region = null;
            this.newElement.RollOver = false;
            this.newElement.Tag = null;
            this.newElement.Text = "New Entry...";
            this.newElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.newElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnNewElementClicked);
            // 
            // replyElement
            // 
            this.replyElement.Description = null;
            this.replyElement.DrawOnlyTextRegionIcon = false;
            this.replyElement.ImageBorder = 0;
            this.replyElement.Region = null;
            this.replyElement.RollOver = false;
            this.replyElement.Tag = null;
            this.replyElement.Text = "Reply...";
            this.replyElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.replyElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnReplyElementClicked);
            // 
            // modifyElement
            // 
            this.modifyElement.Description = null;
            this.modifyElement.DrawOnlyTextRegionIcon = false;
            this.modifyElement.ImageBorder = 0;
            this.modifyElement.Region = null;
            this.modifyElement.RollOver = false;
            this.modifyElement.Tag = null;
            this.modifyElement.Text = "Modify Entry";
            this.modifyElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.modifyElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnModifyElementClicked);
            // 
            // deleteElement
            // 
            this.deleteElement.Description = null;
            this.deleteElement.DrawOnlyTextRegionIcon = false;
            this.deleteElement.ImageBorder = 0;
            this.deleteElement.Region = null;
            this.deleteElement.RollOver = false;
            this.deleteElement.Tag = null;
            this.deleteElement.Text = "Delete Entry";
            this.deleteElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.deleteElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnDeleteElementClicked);
            // 
            // expandElement
            // 
            this.expandElement.Description = null;
            this.expandElement.DrawOnlyTextRegionIcon = false;
            this.expandElement.ImageBorder = 0;
            this.expandElement.Region = null;
            this.expandElement.RollOver = false;
            this.expandElement.Tag = null;
            this.expandElement.Text = "Expand all Entries";
            this.expandElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.expandElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnExpandClicked);
            // 
            // collapseElement
            // 
            this.collapseElement.Description = null;
            this.collapseElement.DrawOnlyTextRegionIcon = false;
            this.collapseElement.ImageBorder = 0;
            this.collapseElement.Region = null;
            this.collapseElement.RollOver = false;
            this.collapseElement.Tag = null;
            this.collapseElement.Text = "Collapse all Entries";
            this.collapseElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.collapseElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnCollapseAll);
            // 
            // cMenu
            // 
            this.cMenu.Popup += new System.EventHandler(this.OnContextMenuPopup);
            // 
            // sizeElement
            // 
            this.sizeElement.Description = null;
            this.sizeElement.DrawOnlyTextRegionIcon = false;
            this.sizeElement.ImageBorder = 0;
            this.sizeElement.Region = null;
            this.sizeElement.RollOver = false;
            this.sizeElement.Tag = null;
            this.sizeElement.Text = "Large / Small";
            this.sizeElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.sizeElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnSizeElementClicked);
            // 
            // GlogViewer
            // 
            this.Size = new System.Drawing.Size(232, 224);
            this.ContextMenu = cMenu;
            this.Controls.Add(this.scroll);
            this.Name = "GlogViewer";
            this.ResumeLayout(false);

        }

        protected override void OnLoad(EventArgs e)
        {
            // In the designer, no app events are joined and no menu is built.
            if (base.DesignMode) return;

            // when thumbnails get added, we need to be notified so we can invalidate
            App.AppInstance.BrowseManager.ThumbnailAddedEvent += new BriraRex.Browsing.BrowseManager.OnThumbnailAddedHandler(BrowseManager_ThumbnailAddedEvent);
            // Remote entries may arrive on another thread; OnRemoteGlogEntry marshals them.
            App.AppInstance.BrowseManager.RemoteGlogEntryEvent += new BriraRex.Browsing.BrowseManager.OnRemoteGlogEntry(OnRemoteGlogEntry);

            ProfileCache.Singleton.OnUserImageUpdated += new ProfileCache.UserImageUpdatedDelegate(UserImageChanged);
            App.AppInstance.UserLeaveGroupEvent += new BriraRex.Core.UserLeaveGroupEventHandler(AppInstance_UserLeaveGroupEvent);
            App.AppInstance.HostOnlineStatusChangedEvent += new BriraRex.Core.HostOnlineStatusChangedEventHandler(AppInstance_HostOnlineStatusChangedEvent);

            // Menu order: new and reply, delete, expand and collapse, then size, with separators
            // between the groups.
            cMenu.MenuItems.Add(newElement.GetMenuItem());
            cMenu.MenuItems.Add(replyElement.GetMenuItem());
            cMenu.MenuItems.Add("-");
            cMenu.MenuItems.Add(deleteElement.GetMenuItem());
            cMenu.MenuItems.Add("-");
            cMenu.MenuItems.Add(expandElement.GetMenuItem());
            cMenu.MenuItems.Add(collapseElement.GetMenuItem());
            cMenu.MenuItems.Add("-");
            cMenu.MenuItems.Add(sizeElement.GetMenuItem());

            base.OnLoad(e);
        }

        /// <summary>
        /// gets the current shadow image
        /// </summary>
        public static System.Drawing.Bitmap ShadowImage
        {
            // Loaded on first use and kept in a static field, so all viewers share one bitmap.
            get 
            {
				if (shadowImage == null)
                    shadowImage = Resources.Manager.GetBitmap("UserIntrinsic_Shadow.png");
                return shadowImage;
            }
        }

        #endregion Constructor/Destructor
        
        
        #region UI Eventhandlers	

        #region ContextMenu Items

        private Grouper.CustomControls.GUIElement newElement;
        private Grouper.CustomControls.GUIElement replyElement;
        private Grouper.CustomControls.GUIElement modifyElement;
        private Grouper.CustomControls.GUIElement deleteElement;
        private Grouper.CustomControls.GUIElement expandElement;
        private Grouper.CustomControls.GUIElement collapseElement;
        private ContextMenu cMenu;
        private Grouper.CustomControls.GUIElement sizeElement;
        #endregion ContextMenu

        /// <summary>
        /// Used by OnRemoteGlogEntry to marshal an entry to the UI thread.
        /// </summary>
        private delegate void RemoveGlogEntryInternalDelegate(Sharing.GlogEntry glogEntry);


        /// <summary>
        /// Signature of OnSelectItem. It receives null when the selection is cleared.
        /// </summary>
        public delegate void SelectDelegate(GlogItem gi);

        #region ContextMenu Handles
        private void OnContextMenuPopup(object sender, System.EventArgs e)
        {
            // The label names the mode a click switches to, not the current one.
            sizeElement.Text = GlogItem.largeMode ? "Small Items" : "Large Items";
            // With no group, every entry is disabled.
            if (Group == null)
            {
                this.newElement.Enabled =
                    this.replyElement.Enabled =
                    this.deleteElement.Enabled =
                    this.expandElement.Enabled =
                    this.collapseElement.Enabled =
                    this.modifyElement.Enabled =
                    this.sizeElement.Enabled = false;
                return;
            }

            this.newElement.Enabled = true;
            this.replyElement.Enabled = items.Count > 0;

            GlogItem gi = SelectedItem;
            // Modify and Delete need a selected item written by the current user, the same check
            // Ctrl+D uses.
            this.modifyElement.Enabled =
                this.deleteElement.Enabled = gi != null && gi.user == App.AppInstance.CurrentUser;

            // Reply, expand, collapse and size need at least one thread.
            this.expandElement.Enabled = this.collapseElement.Enabled = items.Count > 0;

            this.sizeElement.Enabled = items.Count > 0;
        }

        /// <summary>
        /// Lays the log out: the threads in order, each followed by its replies when expanded,
        /// stacked at their required heights across the width left of the scrollbar. The
        /// scrollbar counts items (one step each) and is on only when they do not all fit.
        /// </summary>
        protected void UpdateLayout()
        {
            // Nothing to lay out before items exists or after disposal.
            if (items == null || gdisposed || IsDisposed)
                return;
            ArrayList active = new ArrayList();
            foreach (GlogItem gi in items.Keys)
            {
                active.Add(gi);
                if (gi.expanded)
                    foreach (GlogItem child in gi.children.Keys)
                        active.Add(child);
            }
            // Width excludes the scrollbar even while it is disabled, and never goes below zero.
            int width = Math.Max(0, ClientRectangle.Width - (scroll != null ? scroll.Width : 0));
            int y = 0;
            using (Graphics g = CreateGraphics())
            {
                foreach (GlogItem gi in active)
                {
                    int h = gi.GetRequiredHeight(g, width);
                    gi.bounds = new Rectangle(0, y, width, h);
                    y += h;
                }
            }
            activeItems = active;
            // Scrolling needs both overflow and more than one row, since a single row cannot be
            // scrolled by whole items.
            bool needScroll = y > ClientRectangle.Height && active.Count > 1;
            // An index past the end, or no need to scroll, resets the top row: to 0 if everything
            // fits, else to the last row. Example: with 5 rows and a top index of 7 after a
            // collapse, it becomes 4.
            if (firstVisibleItem >= active.Count || !needScroll)
                firstVisibleItem = needScroll ? active.Count - 1 : 0;
            if (scroll != null)
            {
                scroll.Minimum = 0;
                // The range covers one step per row.
                scroll.Maximum = Math.Max(0, active.Count - 1);
                scroll.Value = Math.Max(0, firstVisibleItem);
                scroll.Enabled = needScroll;
            }
            Invalidate(true);
        }

        /// <summary>
        /// called when the scrollbar is moved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="newValue"></param>
        private void OnScrollMoved(object sender, int newValue)
        {
            // Rows move under the cursor, so any tooltip is hidden.
            BriraRex.Forms.GToolTip.HideToolTip();
            firstVisibleItem = newValue;
            Invalidate(true);
        }

        /// <summary>
        /// scrolls the view up or down based off of the values
        /// of the delta
        /// </summary>
        /// <param name="delta"></param>
        public void ConsumeMouseWheel(int delta)
        {
            // Scrolls one row per wheel event whatever the delta's size. A positive delta such as
            // 120 moves up a row, a negative one down, clamped to the bar's range.
            if (scroll != null && this.scroll.Enabled)
            {
                int val = this.scroll.Value;
                val -= System.Math.Sign(delta);
                val = System.Math.Max(0, System.Math.Min(this.scroll.Maximum, val));
                this.scroll.Value = val;

                Point p = PointToClient(Control.MousePosition);
                fakeMouse = true;
                // A synthetic move at the unchanged cursor position lets hover state follow the
                // rows that slid underneath it.
                this.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
                fakeMouse = false;
            }
        }

        #endregion Contextmenu


        #region ProfileRequest Handling
        /// <summary>
        /// called when a user image has become ready
        /// </summary>
        /// <param name="pr"></param>
        private void pr_OnImageReady(ProfileRequest pr)
        {
            // Profile images can arrive on another thread. This re-enters on the UI thread with
            // BeginInvoke.
            if (base.InvokeRequired)
            {
                ProfileRequest.ProfileImageReadyDelegate d = new ProfileRequest.ProfileImageReadyDelegate(this.pr_OnImageReady);
                base.BeginInvoke(d, new object[] { pr });
                return;
            }

            // Repaints only if the user is still shown, so a late image after a group change is
            // ignored.
            if (users.Contains(pr.user))
                this.Invalidate();
        }
        #endregion ProfileRequest handles

        #region Thumbnail eventhandling
        /// <summary>
        /// Handed to the image loader as the return queue. Null in the designer and after disposal.
        /// </summary>
        public Grouper.CustomControls.Threading.ThreadMessageQueue GetThreadMessageQueue()
        {
            return tmq;
        }

        private Grouper.CustomControls.Threading.ThreadMessageQueue tmq;

        /// <summary>
        /// check for completed thumbnails so that
        /// they can be shown in the g-log
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageTimerTick(object sender, System.EventArgs e)
        {
            // Drains every pending message without blocking, then repaints once if anything was
            // stored.
            if (tmq == null)
                return;
            bool invalidate = false;
            while (true)
            {
                ImageLoaderMessage o = tmq.Dequeue(false) as ImageLoaderMessage;
                if (o == null) break;
                // ID 1 matches the local thumbnail requests made in GetThumbnail.
                if (o.MessageID == 1)
                {
                    // A result is kept only when its key is still in the cache, so images for keys
                    // dropped by ResetImageHash are not stored.
                    if (o.Image != null &&
                        imageHash.ContainsKey(o.Tag) &&
                        o.Image is System.Drawing.Image)
                    {
                        imageHash.Remove(o.Tag);
                        imageHash.Add(o.Tag, o.Image);

                        // kill the message before the disposable destroys it
                        o.Image = null;
                        invalidate = true;
                    }
                    o.Dispose();
                }
            }

            if (invalidate)
                Invalidate(true);
        }

        /// <summary>
        /// called when a thumbnail has been added; hands it to the UI thread
        /// </summary>
        /// <param name="id"></param>
        /// <param name="image"></param>
        private void BrowseManager_ThumbnailAddedEvent(ItemID id, System.Drawing.Image image)
        {
            // Thumbnails may be reported on another thread, so they are marshalled to the UI
            // thread before the cache is touched.
            if (base.InvokeRequired)
            {
                ThumbnailInternalDelegate d =
                    new ThumbnailInternalDelegate(this.ThumbnailAddedInternal);
                base.BeginInvoke(d, new object[] { id, image });
            }
            else
                this.ThumbnailAddedInternal(id, image);
        }

        private delegate void ThumbnailInternalDelegate(ItemID id, System.Drawing.Image i);

        /// <summary>
        /// helper method
        /// </summary>
        /// <param name="id"></param>
        private void ThumbnailAddedInternal(ItemID id, System.Drawing.Image image)
        {
            // Each cache key is converted to ItemID for the comparison. The first match gets the
            // image.
            foreach (ItemUID key in imageHash.Keys)
            {
                if ((ItemID)key == id)
                {
                    imageHash.Remove(key);
                    imageHash.Add(key, image);
                    Invalidate();
                    // Returns right after changing the Hashtable, because continuing to enumerate
                    // it after a change would throw.
                    return;
                }
            }
        }
        #endregion Thumbnail eventhandling

        /// <summary>
        /// called when a glog entry arrives from a remote member
        /// </summary>
        /// <param name="glogEntry"></param>
        private void OnRemoteGlogEntry(Sharing.GlogEntry glogEntry)
        {
            // Marshals remote entries to the UI thread before any item or layout state is touched.
            if (base.InvokeRequired)
            {
                this.BeginInvoke(
                    new RemoveGlogEntryInternalDelegate(this.OnRemoteGlogEntryInternal), new object[] { glogEntry });
            }
            else
                OnRemoteGlogEntryInternal(glogEntry);
        }

        #endregion UI E/H

        #region Helper Eventhandles

        private void OnRemoteGlogEntryInternal(Sharing.GlogEntry glogEntry)
        {
            // Ignores entries for other groups, or when there is no app or current user yet.
            if( App.AppInstance == null ||
                App.AppInstance.CurrentUser == null ||
                glogEntry == null || 
                glogEntry.Group != group)
                return;

            // update the glogs
            Sharing.GlogEntry root = glogEntry;
            GlogItem parent = null;
            // Finds the nearest ancestor entry that already has an item, and the topmost entry
            // above it.
            while (root.ParentFolder is Sharing.GlogEntry)
            {
                if (parent == null)
                    parent = mapItems[(root.ParentFolder as SharedItem).ID] as GlogItem;

                root = root.ParentFolder as Sharing.GlogEntry;
            }

            // A reply to a known thread reloads only that thread.
            if (parent != null)
            {
                for (; parent.parent != null; parent = parent.parent) ;
                LoadGlogChildren(parent.glogEntry);
            }
            else
            {
                // A new thread, or a reply whose thread is unknown, reloads the whole glog.
                Membership m = App.AppInstance.SharingManager.GetMembership(App.AppInstance.CurrentUser, group);
                LoadGlogChildren(m.Glog);
            }

            GlogItem item = mapItems[glogEntry.ID] as GlogItem;
            UpdateLayout();

            // The view only scrolls to the entry when it is a reply inside an expanded thread.
            if (item != null && parent != null && parent.expanded)
                MakeVisible(item);

            this.Invalidate(true);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus ends auto-repeat, as releasing the button does.
            autoRepeatTimer.Enabled = false;
            base.OnLostFocus (e);
        }

        #endregion

        protected override bool IsInputKey(Keys k)
        {
            // Marks arrows and Tab as input so they reach OnKeyDown instead of moving focus.
            switch (k)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Down:
                case Keys.Up:
                case Keys.Tab:
                    return true;
            }
            return base.IsInputKey(k);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            GlogItem item = SelectedItem;

            switch (e.KeyCode)
            {
                // Left and Right page through the selected item's files; Up and Down move between
                // rows.
                case Keys.Left: this.PreviousFile(); BriraRex.Forms.GToolTip.HideToolTip(); break;
                case Keys.Right: this.NextFile(); BriraRex.Forms.GToolTip.HideToolTip(); break;
                case Keys.Up: this.PreviousItem(); BriraRex.Forms.GToolTip.HideToolTip(); break;
                case Keys.Down:
                // Tab moves to the next row, the same as Down.
                case Keys.Tab: this.NextItem(); BriraRex.Forms.GToolTip.HideToolTip(); break;
                case Keys.Enter:
                    {
                        if (item == null) break;
                        item.ActivateItems();

                        break;
                    }
                // Space toggles expansion of an item that has replies.
                case Keys.Space:
                    {
                        if (item == null || item.ChildCount <= 0) break;

                        item.expanded = !item.expanded;
                        UpdateLayout();
                        this.Invalidate(true);
                        BriraRex.Forms.GToolTip.HideToolTip();
                        break;
                    }
                case Keys.A:
                    {
                        // Ctrl must be the only modifier, so Ctrl+Shift+A does nothing. It marks
                        // all of the item's files selected.
                        if (item == null ||
                            item.sharedItems.Count <= 0 ||
                            Control.ModifierKeys != Keys.Control)
                            break;

                        foreach (BriraRex.Glog.ItemReference ir in item.sharedItems)
                            ir.selected = true;
                        this.Invalidate(true);
                        BriraRex.Forms.GToolTip.HideToolTip();
                        break;
                    }
                case Keys.D:
                    {
                        // removes the selected item if it belongs to us
                        if (item == null || item.user != App.AppInstance.CurrentUser) break;
                        if (Control.ModifierKeys != Keys.Control) break;

                        // Ctrl+D still asks for confirmation in OnDeleteItem, and it checks
                        // authorship above the way the menu does.
                        OnDeleteItem(item);
                        BriraRex.Forms.GToolTip.HideToolTip();
                        break;
                    }

                // Ctrl+N only raises OnNewThread; subscribers open the poster.
                case Keys.N:
                    {
                        if (Control.ModifierKeys != Keys.Control)
                            break;

                        if (OnNewThread != null)
                                OnNewThread(this, System.EventArgs.Empty);

                        BriraRex.Forms.GToolTip.HideToolTip();
                        break;
                    }
                case Keys.R:
                    {
                        // Ctrl+R needs a selection and leaves the reply flow to ReplySelection
                        // subscribers.
                        if (item == null || Control.ModifierKeys != Keys.Control)
                            break;

                        if (ReplySelection != null)
                            ReplySelection(this, EventArgs.Empty);

                        BriraRex.Forms.GToolTip.HideToolTip();
                        break;
                    }
                // Ctrl+X expands every thread that has replies, like the Expand menu entry.
                case Keys.X:
                    {
                        if (Control.ModifierKeys != Keys.Control)
                            break;

                        foreach (GlogItem gi in items.Keys)
                        {
                            if (gi.ChildCount > 0)
                                gi.expanded = true;
                        }

                        UpdateLayout();
                        MakeVisible(SelectedItem);
                        Invalidate(true);
                        BriraRex.Forms.GToolTip.HideToolTip();
                        break;
                    }
                // Plus keys expand a collapsed item that has replies.
                case Keys.Add:
                case Keys.Oemplus:
                    {
                        if (item != null && item.ChildCount > 0 && !item.expanded)
                        {
                            item.expanded = true;
                            UpdateLayout();
                            this.Invalidate(true);
                            BriraRex.Forms.GToolTip.HideToolTip();
                        }
                        break;
                    }
                // Minus keys collapse an expanded item that has replies.
                case Keys.Subtract:
                case Keys.OemMinus:
                    {
                        if (item != null && item.ChildCount > 0 && item.expanded)
                        {
                            item.expanded = false;
                            UpdateLayout();
                            this.Invalidate(true);
                            BriraRex.Forms.GToolTip.HideToolTip();
                        }
                        break;
                    }
                // Ctrl+C collapses every thread. Unlike OnCollapseAll, it leaves the selection
                // where it is.
                case Keys.C:
                    {
                        if (Control.ModifierKeys != Keys.Control)
                            break;

                        foreach (GlogItem gi in items.Keys)
                        {
                            gi.expanded = false;
                        }

                        UpdateLayout();
                        MakeVisible(SelectedItem);
                        Invalidate(true);

                        BriraRex.Forms.GToolTip.HideToolTip();
                        break;
                    }
            }
            // The base handler runs for every key, handled or not.
            base.OnKeyDown(e);
        }
    }
}
