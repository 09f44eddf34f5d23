/*
 * Holds an unordered set of objects as the keys of a Hashtable whose values are all null. Adding a
 * duplicate leaves one entry, and membership follows each object's Equals and GetHashCode.
 */
using System;
using System.Collections.Generic;

namespace Grouper.Network
{
    public class Set : System.Collections.ICollection
    {
        private System.Collections.Hashtable _mapValues = new System.Collections.Hashtable();

        public Set() { }
        public Set(System.Collections.ICollection rgValues)
        {
            AddRange(rgValues);
        }

        public void Add(object val)
        {
            // The indexer is used here rather than Hashtable.Add, so a duplicate overwrites
            // instead of throwing; a null val throws ArgumentNullException.
            _mapValues[val] = null;
        }
        public void AddRange(System.Collections.ICollection rgValues)
        {
            foreach (object o in rgValues)
            {
                Add(o);
            }
        }
        public void Remove(object val)
        {
            // Removing a value that is not present does nothing.
            _mapValues.Remove(val);
        }
        public void RemoveRange(System.Collections.ICollection rgValues)
        {
            foreach (object o in rgValues)
            {
                Remove(o);
            }
        }
        public void Clear()
        {
            _mapValues.Clear();
        }
        public bool Contains(object val)
        {
            // Checks the keys only, since every stored value is null.
            return _mapValues.ContainsKey(val);
        }
        /// <summary>
        /// Read-only: set[x] is true exactly when x has been added and not removed since.
        /// </summary>
        public bool this[object val]
        {
            get
            {
                return Contains(val);
            }
        }

        #region ICollection Members

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            get { return _mapValues.Count; }
        }

        public void CopyTo(Array array, int index)
        {
            // Copies the elements in the Hashtable's internal order, which is unspecified.
            _mapValues.Keys.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return null; }
        }

        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            // If the set is changed during enumeration, the next MoveNext throws
            // InvalidOperationException.
            return _mapValues.Keys.GetEnumerator();
        }

        #endregion
    }
}
