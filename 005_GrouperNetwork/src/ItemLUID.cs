/*
 * Identifies an item by a root value and an item value without any host. It gives that pair value
 * equality, hashing and a text form of the two numbers joined by '!'. ToString and Parse
 * round-trip: RootID 3 and ID 17 print as "3!17", and Enum.Parse reads the numeric parts back.
 */
namespace Grouper.Network {
    using System;
    
    // this is a uid on the master network PC (that's why there's no HostID)
    // LUID: Local Unique ID
    [Serializable]
    public struct ItemLUID {
        public readonly ItemRootIDValue RootID;
        public readonly ItemIDValue ID;

        static public readonly ItemLUID Invalid;

        public ItemLUID(ItemRootIDValue idRoot, ItemIDValue id) {
            RootID = idRoot;
            ID = id;
        }

        /// <summary>
        /// Takes only ID from the ItemID, so its host is dropped.
        /// </summary>
        public ItemLUID(ItemRootIDValue idRoot, ItemID id)
            : this(idRoot, id.ID) {
        }

        /// <summary>
        /// Keeps only ID, so RootID is lost in the conversion.
        /// </summary>
        static public implicit operator ItemLID(ItemLUID my) {
            return new ItemLID(my.ID);
        }

        static public bool operator ==(ItemLUID o1, ItemLUID o2) {
            return o1.ID == o2.ID && o1.RootID == o2.RootID;
        }

        static public bool operator !=(ItemLUID o1, ItemLUID o2) {
            return !(o1 == o2);
        }

        // Required for comparer in dictionaries to work
        public override Int32 GetHashCode() {
            return ID.GetHashCode() ^ RootID.GetHashCode();
        }

        // Required for comparer in dictionaries to work
        public override bool Equals(object obj) {
            if (!(obj is ItemLUID)) return false;
            ItemLUID my = (ItemLUID)obj;
            return ID == my.ID && RootID == my.RootID;
        }

        static public ItemLUID Parse(string str) {
            try {
                string[] a = str.Split('!');
                return new ItemLUID((ItemRootIDValue)Enum.Parse(typeof(ItemRootIDValue), a[0]), (ItemIDValue)Enum.Parse(typeof(ItemIDValue), a[1]));
            } catch (Exception) {
                // Unlike ItemID.Parse, this rethrows the original exception, so text with no '!'
                // surfaces as an IndexOutOfRangeException rather than a FormatException.
                throw;
            }
        }

        public override string ToString() {
            return ((int)RootID).ToString() + "!" + ((int)ID).ToString();
        }

        public bool IsValid {
            // Only ID is checked, so RootID never affects validity.
            get { return ID != ItemIDValue.Invalid; }
        }
    }
}
