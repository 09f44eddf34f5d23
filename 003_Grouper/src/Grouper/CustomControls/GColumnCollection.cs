/*
 * Keeps a GList's columns in display order. Add, Remove, Clear and Move change the list, then call
 * the owner's ColumnsChanged when there is an owner.
 */
using System;
using System.Collections;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The columns of a GList, in display order.
	/// </summary>
	public class GColumnCollection : IEnumerable
	{
		protected GList owner;
		protected ArrayList columns = new ArrayList();

		public GColumnCollection(GList owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return columns.Count; }
		}

		public GColumn this[int index]
		{
			get { return (GColumn)columns[index]; }
		}

		public int Add(GColumn c)
		{
			// The column gets its owner first, so later edits to its own properties also reach
			// ColumnsChanged.
			c.Owner = owner;
			int i = columns.Add(c);
			if (owner != null)
				owner.ColumnsChanged();
			return i;
		}

		public void Remove(GColumn c)
		{
			columns.Remove(c);
			c.Owner = null;
			if (owner != null)
				owner.ColumnsChanged();
		}

		public void Clear()
		{
			columns.Clear();
			if (owner != null)
				owner.ColumnsChanged();
		}

		public int IndexOf(GColumn c)
		{
			return columns.IndexOf(c);
		}

		/// <summary>
		/// Moves a column to another display position (column reordering).
		/// </summary>
		public void Move(int from, int to)
		{
			object c = columns[from];
			columns.RemoveAt(from);
			// The target index applies after removal and is capped at the new count: with 4
			// columns, Move(1, 10) inserts at 3, the end.
			columns.Insert(Math.Min(to, columns.Count), c);
			if (owner != null)
				owner.ColumnsChanged();
		}

		public IEnumerator GetEnumerator()
		{
			return columns.GetEnumerator();
		}
	}
}
