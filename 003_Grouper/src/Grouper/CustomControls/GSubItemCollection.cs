using System;
using System.Collections;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The sub items (cells) of a GItem. Reading a position past the end adds empty sub items up
	/// to it, so callers fill the columns in any order.
	/// </summary>
	public class GSubItemCollection : IEnumerable
	{
		protected GItem owner;
		protected ArrayList subItems = new ArrayList();

		public GSubItemCollection(GItem owner)
		{
			this.owner = owner;
		}

		public GItem Owner
		{
			get { return owner; }
		}

		public int Count
		{
			get { return subItems.Count; }
		}

		public GSubItem this[int index]
		{
			get
			{
				while (subItems.Count <= index)
					AddInternal(new GSubItem());
				return (GSubItem)subItems[index];
			}
			set
			{
				while (subItems.Count <= index)
					AddInternal(new GSubItem());
				value.Owner = this;
				value.Index = index;
				subItems[index] = value;
				SubItemChanged(value, true);
			}
		}

		public int Add(GSubItem s)
		{
			int i = AddInternal(s);
			SubItemChanged(s, true);
			return i;
		}

		private int AddInternal(GSubItem s)
		{
			s.Owner = this;
			s.Index = subItems.Count;
			return subItems.Add(s);
		}

		public void Clear()
		{
			subItems.Clear();
			if (owner != null)
				owner.SubItemChanged(0, true);
		}

		/// <summary>
		/// A sub item's tag is about to change; the list keeps its tag lookup in step.
		/// </summary>
		public void SubItemTagChanging(GSubItem s, object newTag)
		{
			if (owner != null)
				owner.SubItemTagChanging(s, newTag);
		}

		public void SubItemChanged(GSubItem s, bool sort)
		{
			if (owner != null)
				owner.SubItemChanged(s.Index, sort);
		}

		public IEnumerator GetEnumerator()
		{
			return subItems.GetEnumerator();
		}
	}
}
