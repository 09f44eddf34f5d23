/*
 * Keeps the GList's items in an ArrayList and keeps each item's Owner and Index in step with its
 * place. Attaching sets Owner to the list; detaching clears Owner, Selected and Index. After each
 * change it calls the owner's ItemsChanged: with true after Add, AddRange and the indexer set,
 * which may need a sort, and with false after Insert, Remove and Clear. OnItemAdded is raised for
 * each item added through Add, AddRange or Insert before the list is told.
 */
using System;
using System.Collections;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The items of a GList. Adding and removing tells the list, which keeps indexes, tags,
	/// selection and order in step and repaints.
	/// </summary>
	public class GItemCollection : IEnumerable, ICollection
	{
		public delegate void OnItemAddedDelegate(GItem item);

		public event OnItemAddedDelegate OnItemAdded;

		protected GList owner;
		protected ArrayList items = new ArrayList();

		public GItemCollection(GList owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Setting replaces the item at index (the old one leaves the list).
		/// </summary>
		public GItem this[int index]
		{
			get { return (GItem)items[index]; }
			// Assigning the item already at that index does nothing; otherwise the old item is
			// detached and the new one takes over its index.
			set
			{
				GItem old = (GItem)items[index];
				if (old == value)
					return;
				Detach(old);
				Attach(value);
				items[index] = value;
				value.Index = index;
				if (owner != null)
					owner.ItemsChanged(true);
			}
		}

		public int Add(GItem item)
		{
			Attach(item);
			int i = items.Add(item);
			item.Index = i;
			if (OnItemAdded != null)
				OnItemAdded(item);
			if (owner != null)
				owner.ItemsChanged(true);
			// ArrayList.Add appends, so this is always the last position.
			return item.Index;
		}

		/// <summary>
		/// The list is told only once, after all items are in, so a large batch sorts and lays out
		/// once instead of once per item.
		/// </summary>
		public void AddRange(ICollection c)
		{
			foreach (GItem item in c)
			{
				Attach(item);
				item.Index = items.Add(item);
				if (OnItemAdded != null)
					OnItemAdded(item);
			}
			if (owner != null)
				owner.ItemsChanged(true);
		}

		/// <summary>
		/// Every later item shifts by one, so all indexes are rebuilt; passing false means Insert
		/// does not itself request a sort.
		/// </summary>
		public void Insert(int index, GItem item)
		{
			Attach(item);
			items.Insert(index, item);
			Reindex();
			if (OnItemAdded != null)
				OnItemAdded(item);
			if (owner != null)
				owner.ItemsChanged(false);
		}

		/// <summary>
		/// Items not in the collection are ignored; the list's focus and anchor are left to the
		/// caller (GList.RemoveTag clears them and raises the selection event).
		/// </summary>
		public void Remove(GItem item)
		{
			if (!items.Contains(item))
				return;
			items.Remove(item);
			Detach(item);
			Reindex();
			if (owner != null)
				owner.ItemsChanged(false);
		}

		public void RemoveAt(int index)
		{
			Remove(this[index]);
		}

		public void Clear()
		{
			foreach (GItem item in items)
				Detach(item);
			items.Clear();
			if (owner != null)
				owner.ItemsChanged(false);
		}

		public bool Contains(GItem item)
		{
			return items.Contains(item);
		}

		public int IndexOf(GItem item)
		{
			return items.IndexOf(item);
		}

		/// <summary>
		/// Reorders the items with the comparer (stable), and renumbers them.
		/// </summary>
		public void Sort(IComparer comparer)
		{
			// Sorts a copy and swaps it in without calling ItemsChanged, so the caller lays out
			// afterwards. Example: keys B1, A, B2 give A, B1, B2.
			GItem[] a = (GItem[])items.ToArray(typeof(GItem));
			// insertion sort keeps equal items in their order
			for (int i = 1; i < a.Length; i++)
			{
				GItem v = a[i];
				int j = i - 1;
				while (j >= 0 && comparer.Compare(a[j], v) > 0)
				{
					a[j + 1] = a[j];
					j--;
				}
				a[j + 1] = v;
			}
			items = new ArrayList(a);
			Reindex();
		}

		protected void Reindex()
		{
			for (int i = 0; i < items.Count; i++)
				((GItem)items[i]).Index = i;
		}

		private void Attach(GItem item)
		{
			item.Owner = owner;
		}

		/// <summary>
		/// The item is unselected quietly through SetSelected, so removing a selected item raises
		/// no SelectionChanged here.
		/// </summary>
		private void Detach(GItem item)
		{
			item.Owner = null;
			item.SetSelected(false);
			item.Index = -1;
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public void CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return items.SyncRoot; }
		}
	}
}
