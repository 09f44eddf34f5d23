/*
 * Each LinkItem carries its own links, so AddHead, Remove and MoveToHead relink in constant time
 * without searching the list.
 */
using System;

namespace Grouper.Sharing
{
	/// <summary>
	/// A list linked both ways; the head is the newest entry, the tail the oldest.
	/// </summary>
	public class DoubleLinkedList
	{
		public class LinkItem
		{
			internal LinkItem _next;
			internal LinkItem _prev;

			public LinkItem(object key, object item)
			{
				Key = key;
				Item = item;
			}

			public object Key;
			public object Item;
		}

		private LinkItem _head;
		private LinkItem _tail;
		private int _count;

		public int Count
		{
			get { return _count; }
		}

		public LinkItem Tail
		{
			get { return _tail; }
		}

		public void AddHead(LinkItem li)
		{
			li._prev = null;
			li._next = _head;

			if (_head != null)
				_head._prev = li;

			_head = li;

			if (_tail == null)
				_tail = li;

			_count++;
		}

		/// <summary>
		/// li must be linked in this list; an item with no neighbours is taken as the only one, so
		/// head and tail both become null.
		/// </summary>
		public void Remove(LinkItem li)
		{
			if (li._prev != null)
				li._prev._next = li._next;
			else
				_head = li._next;

			if (li._next != null)
				li._next._prev = li._prev;
			else
				_tail = li._prev;

			li._next = null;
			li._prev = null;
			_count--;
		}

		public void MoveToHead(LinkItem li)
		{
			// Moving the head is skipped; otherwise Remove then AddHead leaves Count unchanged.
			if (li == _head)
				return;

			Remove(li);
			AddHead(li);
		}
	}
}
