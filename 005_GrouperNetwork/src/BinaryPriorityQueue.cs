using System;
using System.Collections;

namespace Grouper.Network
{
	/// <summary>
	/// Priority queue on a binary heap of IComparable items: Pop gives the smallest item first
	/// (items that compare equal come out in no set order).
	/// </summary>
	public class BinaryPriorityQueue
	{
		private ArrayList _heap = new ArrayList();

		public int Count
		{
			get { return _heap.Count; }
		}

		public void Push(IComparable item)
		{
			_heap.Add(item);
			int n = _heap.Count - 1;
			while (n > 0)
			{
				int nParent = (n - 1) / 2;
				if (Compare(n, nParent) >= 0)
					break;
				Swap(n, nParent);
				n = nParent;
			}
		}

		public object Peek()
		{
			if (_heap.Count == 0)
				return null;
			return _heap[0];
		}

		public object Pop()
		{
			if (_heap.Count == 0)
				return null;

			object top = _heap[0];
			int nLast = _heap.Count - 1;
			_heap[0] = _heap[nLast];
			_heap.RemoveAt(nLast);

			int n = 0;
			while (true)
			{
				int nLeft = 2 * n + 1;
				if (nLeft >= _heap.Count)
					break;
				int nSmall = nLeft;
				if (nLeft + 1 < _heap.Count && Compare(nLeft + 1, nLeft) < 0)
					nSmall = nLeft + 1;
				if (Compare(nSmall, n) >= 0)
					break;
				Swap(n, nSmall);
				n = nSmall;
			}
			return top;
		}

		public void Clear()
		{
			_heap.Clear();
		}

		private int Compare(int i, int j)
		{
			return ((IComparable)_heap[i]).CompareTo(_heap[j]);
		}

		private void Swap(int i, int j)
		{
			object o = _heap[i];
			_heap[i] = _heap[j];
			_heap[j] = o;
		}
	}
}
