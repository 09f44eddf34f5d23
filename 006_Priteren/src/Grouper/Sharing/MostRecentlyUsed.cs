using System;
using System.Collections;

namespace Grouper.Sharing
{
	/// <summary>
	/// A cache of at most a given number of entries by key. Looking an entry up makes it the most
	/// recently used; adding past the limit drops the least recently used and tells
	/// OnPurgedFromCache about it.
	/// </summary>
	public class MostRecentlyUsed
	{
		public delegate void PurgedFromCacheDelegate(object key, object value);

		public event PurgedFromCacheDelegate OnPurgedFromCache;

		private readonly int _cMax;
		private readonly Hashtable _mapItems = new Hashtable();
		private readonly DoubleLinkedList _list = new DoubleLinkedList();

		public MostRecentlyUsed(int cMax)
		{
			_cMax = cMax;
		}

		public int Count
		{
			get { return _mapItems.Count; }
		}

		/// <summary>
		/// The DoubleLinkedList.LinkItem of each entry.
		/// </summary>
		public ICollection Values
		{
			get { return _mapItems.Values; }
		}

		public bool Contains(object key)
		{
			return _mapItems.ContainsKey(key);
		}

		public object this[object key]
		{
			get
			{
				DoubleLinkedList.LinkItem li = (DoubleLinkedList.LinkItem) _mapItems[key];

				if (li == null)
					return null;

				_list.MoveToHead(li);
				return li.Item;
			}
		}

		public void Add(object key, object value)
		{
			DoubleLinkedList.LinkItem li = (DoubleLinkedList.LinkItem) _mapItems[key];

			if (li != null)
			{
				li.Item = value;
				_list.MoveToHead(li);
				return;
			}

			li = new DoubleLinkedList.LinkItem(key, value);
			_mapItems[key] = li;
			_list.AddHead(li);

			while (_list.Count > _cMax)
			{
				DoubleLinkedList.LinkItem liOld = _list.Tail;

				_list.Remove(liOld);
				_mapItems.Remove(liOld.Key);

				PurgedFromCacheDelegate callback = OnPurgedFromCache;
				if (callback != null)
					callback(liOld.Key, liOld.Item);
			}
		}

		public void Remove(object key)
		{
			DoubleLinkedList.LinkItem li = (DoubleLinkedList.LinkItem) _mapItems[key];

			if (li == null)
				return;

			_list.Remove(li);
			_mapItems.Remove(key);
		}
	}
}
