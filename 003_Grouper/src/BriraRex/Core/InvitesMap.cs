/*
 * Holds the pending invites in a hashtable keyed by the GUID value of each invite's group ID, and
 * tells listeners when invites are added or removed. Every read and write locks the inner
 * dictionary's SyncRoot, which is also exposed so callers can hold it across several calls. Add
 * and Remove raise their events after releasing the lock, while Clear raises one removed event per
 * entry while it still holds the lock. Events are only raised when there are subscribers and an
 * App instance exists, and they always run on the thread that owns App.AppInstance.InvokeForm.
 */
namespace BriraRex.Core
{
    using System;
    using System.Collections;
    using System.Windows.Forms;

    [Serializable()]
    public class InvitesMap : DictionaryBase
    {

        public event InvitesManager.InviteEventHandler InviteAddedEvent;
        /// <summary>
        /// On the UI thread the handlers run directly; from any other thread Invoke marshals the
        /// call and blocks the caller until every handler has returned.
        /// </summary>
        private void FireInviteAddedEvent(InviteInfo lvi)
        {
            if (InviteAddedEvent == null || App.AppInstance == null)
                return;

            if (!App.AppInstance.InvokeForm.InvokeRequired)
            {
                InviteAddedEvent(this, lvi);
            }
            else
            {
                // The delegate wraps the event's current invocation list, so all subscribers still
                // run on the UI thread.
                App.AppInstance.InvokeForm.Invoke(new InvitesManager.InviteEventHandler(this.InviteAddedEvent), new object[2] { this, lvi });
            }
        }

        public event InvitesManager.InviteEventHandler InviteRemovedEvent;
        private void FireInviteRemovedEvent(InviteInfo lvi)
        {
            if (InviteRemovedEvent == null || App.AppInstance == null)
                return;

            if (!App.AppInstance.InvokeForm.InvokeRequired)
            {
                InviteRemovedEvent(this, lvi);
            }
            else
            {
                App.AppInstance.InvokeForm.Invoke(new InvitesManager.InviteEventHandler(this.InviteRemovedEvent), new object[2] { this, lvi });
            }
        }

        /// <summary>
        /// Values are copied to an array first because removing entries while enumerating the live
        /// Values collection would break the enumeration. An empty map returns without raising any
        /// event.
        /// </summary>
        public new void Clear()
        {
           lock (Dictionary.SyncRoot)
            {
                if (this.Dictionary.Count == 0)
                    return;

                InviteInfo[] vals = new InviteInfo[Dictionary.Count];
                Dictionary.Values.CopyTo(vals, 0);
                foreach (InviteInfo lvi in vals)
                {
                    Dictionary.Remove(lvi.idGroup.Value);
                    FireInviteRemovedEvent(lvi);
                }
            }
        }

        /// <summary>
        /// Does a linear scan on the invite's own Id, not on the group key, and returns null when
        /// no invite matches.
        /// </summary>
        public InviteInfo GetInvite(System.Guid id)
        {
            lock (Dictionary.SyncRoot)
            {
                foreach (InviteInfo lvi in Dictionary.Values)
                {
                    if (lvi.Id == id)
                        return lvi;
                }
            }

            return null;
        }

        /// <summary>
        /// The getter yields null for a group with no invite, which Remove relies on. The setter
        /// adds or replaces an entry without raising any event.
        /// </summary>
        public InviteInfo this[Grouper.Network.UsersService.GroupID idGroup]
        {
            get
            {
               lock (Dictionary.SyncRoot)
                {
                    return (InviteInfo)(this.Dictionary[idGroup.Value]);
                }
            }
            set
            {
                lock (Dictionary.SyncRoot)
                {
                    Dictionary[idGroup.Value] = value;
                }
            }
        }

        /// <summary>
        /// Returns the same object that every method here locks, so an outside lock on it excludes
        /// all of them.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return Dictionary.SyncRoot;
            }
        }

        /// <summary>
        /// Throws on a duplicate group ID, and then no event is raised. The event fires after the
        /// lock is let go: from another thread it waits for the UI thread, which may be waiting for
        /// the lock (its own invite check).
        /// </summary>
        public void Add(InviteInfo value)
        {
            lock (Dictionary.SyncRoot)
            {
                Dictionary.Add(value.idGroup.Value, value);
            }
            FireInviteAddedEvent(value);
        }

        /// <summary>
        /// Returns the live collection without locking, so enumerate it only while holding
        /// SyncRoot.
        /// </summary>
        public ICollection Values
        {
            get
            {
                return Dictionary.Values;
            }
        }

        public bool Contains(Grouper.Network.UsersService.GroupID idGroup)
        {
           lock (Dictionary.SyncRoot)
            {
                return Dictionary.Contains(idGroup.Value);
            }
        }

        /// <summary>
        /// Matches on the invite Id rather than the group, so it scans every entry.
        /// </summary>
        public bool Contains(System.Guid key)
        {
          lock (Dictionary.SyncRoot)
            {
                foreach (InviteInfo lvi in Dictionary.Values)
                {
                    if (lvi.Id == key)
                        return true;
                }
            }

            return false;
        }

        public void Remove(InviteInfo lvi)
        {
            // Removes whatever invite is stored under this invite's group, even if it is a
            // different object.
            Remove(lvi.idGroup);
        }


        /// <summary>
        /// Throws InvalidOperationException when the group has no invite, rather than ignoring the
        /// call. The event fires after the lock is let go, as Add's does.
        /// </summary>
        public void Remove(Grouper.Network.UsersService.GroupID idGroup)
        {
            InviteInfo lvi;
            lock (Dictionary.SyncRoot)
            {
                // Locking again inside the indexer is allowed because Monitor locks are re-entrant
                // on the same thread.
                lvi = this[idGroup];
                if (lvi == null)
                    throw new System.InvalidOperationException();
                Dictionary.Remove(idGroup.Value);
            }
            FireInviteRemovedEvent(lvi);
        }
    }
}
