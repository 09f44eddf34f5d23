/*
 * Identifies an item by pairing a host with an item value, and gives that pair value equality,
 * hashing and a text form. ToString joins the host and the value with '@', and Parse splits on
 * that sign to rebuild the pair.
 */
namespace Grouper.Network {
    using System;
    using Grouper.Network.UsersService;
    
    public struct ItemID {
        public readonly HostID HostID;
        public readonly ItemIDValue ID;

        static public readonly ItemID Invalid;

        public ItemID(HostID idHost, ItemIDValue id) {
            HostID = idHost;
            ID = id;
        }

        public ItemID(HostID idHost, ItemLID id)
            : this(idHost, id.ID) {
        }

        /// <summary>
        /// Keeps only ID, so the host is lost in the conversion.
        /// </summary>
        static public implicit operator ItemLID(ItemID my) {
            return new ItemLID(my.ID);
        }

        static public bool operator ==(ItemID o1, ItemID o2) {
            return o1.ID == o2.ID && o1.HostID == o2.HostID;
        }

        static public bool operator !=(ItemID o1, ItemID o2) {
            return !(o1 == o2);
        }

        // Required for comparer in dictionaries to work
        public override Int32 GetHashCode() {
            return HostID.GetHashCode() ^ ID.GetHashCode();
        }

        // Required for comparer in dictionaries to work
        public override bool Equals(object obj) {
            // Null or a boxed value of any other type compares unequal.
            if (!(obj is ItemID)) return false;
            ItemID my = (ItemID)obj;
            return ID == my.ID && HostID == my.HostID;
        }

        static public ItemID Parse(string str) {
            try {
                // Only the first two pieces are read, so text after a second '@' is ignored. Text
                // with no '@' makes a[1] throw, and Enum.Parse accepts either a member name or a
                // number.
                string[] a = str.Split('@');
                return new ItemID(new HostID(a[0]),
                    (ItemIDValue)Enum.Parse(typeof(ItemIDValue), a[1]));
            } catch (Exception) {
                // The original exception is discarded, so callers see only a FormatException
                // without its cause.
                throw new FormatException();
            }
        }

        public override string ToString() {
            return String.Format("{0}@{1}", HostID, ID);
        }

        public bool IsValid {
            // Both parts must be valid.
            get { return HostID.IsValid && ID != ItemIDValue.Invalid; }
        }
    }
}
