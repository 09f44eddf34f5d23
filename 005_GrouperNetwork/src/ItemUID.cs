/*
 * Identifies an item by host, root value and item value together, combining the parts of ItemID
 * and ItemLUID. Constructors build it from those smaller identifiers, and implicit conversions
 * project it back down by dropping the host, the root or both. Equality and hashing use all three
 * fields, and CompareTo orders by host, then root, then item value.
 */
namespace Grouper.Network {
    using System;
    using Grouper.Network.UsersService;
    
    [Serializable]
    public struct ItemUID : IComparable{
        public readonly HostID HostID;
        public readonly ItemRootIDValue RootID;
        public readonly ItemIDValue ID;

        static public readonly ItemUID Invalid;

        public ItemUID(HostID idHost, ItemRootIDValue idRoot, ItemIDValue id) {
            HostID = idHost;
            ID = id;
            RootID = idRoot;
        }

        public ItemUID(HostID idHost, ItemRootIDValue idRoot, ItemLID id)
            : this(idHost, idRoot, id.ID) {
        }

        public ItemUID(HostID idHost, ItemLUID luid)
            : this(idHost, luid.RootID, luid.ID) {
        }

        public ItemUID(ItemID luid, ItemRootIDValue idRoot)
            : this(luid.HostID, idRoot, luid.ID) {
        }

        static public implicit operator ItemLID(ItemUID my) {
            return new ItemLID(my.ID);
        }

        /// <summary>
        /// Drops the host, so ToLUIDString and this conversion carry the same two fields.
        /// </summary>
        static public implicit operator ItemLUID(ItemUID my) {
            return new ItemLUID(my.RootID, my.ID);
        }

        static public implicit operator ItemID(ItemUID my) {
            return new ItemID(my.HostID, my.ID);
        }

        static public bool operator ==(ItemUID o1, ItemUID o2) {
            return o1.ID == o2.ID && o1.RootID == o2.RootID && o1.HostID == o2.HostID;
        }

        static public bool operator !=(ItemUID o1, ItemUID o2) {
            return !(o1 == o2);
        }

        // Required for comparer in dictionaries to work
        public override Int32 GetHashCode() {
            return HostID.GetHashCode() ^ ID.GetHashCode() ^ RootID.GetHashCode();
        }

        // Required for comparer in dictionaries to work
        public override bool Equals(object obj) {
            if (!(obj is ItemUID)) return false;
            ItemUID my = (ItemUID)obj;
            return ID == my.ID && HostID == my.HostID && RootID == my.RootID;
        }

        public string ToLUIDString() {
            // Writes the same numeric "root!id" text as ItemLUID.ToString, so ItemLUID.Parse can
            // read it back, but the host is left out.
            return ((int)RootID).ToString() + "!" + ((int)ID).ToString();
        }

        public bool IsValid {
            // As in ItemID, RootID plays no part in validity.
            get { return HostID.IsValid && ID != ItemIDValue.Invalid; }
        }

        public int CompareTo(object obj) {
            // Null or any other type makes this instance sort after it.
            if (!(obj is ItemUID)) return 1;
            ItemUID other = (ItemUID)obj;

            // Hosts are compared through their Value. Two IDs on the same host fall through to the
            // root comparison and then to the item value.
            int result = HostID.Value.CompareTo(other.HostID.Value);
            if (result != 0) return result;

            result = RootID.CompareTo(other.RootID);
            if (result != 0) return result;

            return ID.CompareTo(other.ID);
        }
    }
}
