using System;

namespace Grouper.CustomControls
{
	/// <summary>
	/// One row (details) or tile (thumbnails) of a GList: its sub items hold the text and images
	/// of each column, Tag the object it stands for.
	/// </summary>
	public class GItem
	{
		protected GSubItemCollection subItems;
		protected object tag;
		protected GList owner;
		protected int index = -1;
		protected bool selected = false;
		protected bool isChecked = false;
		protected bool visible = true;
		protected bool painted = false;

		public GItem()
		{
			subItems = new GSubItemCollection(this);
		}

		public GItem(string text) : this()
		{
			subItems[0].Text = text;
		}

		public GItem(string text, object tag) : this(text)
		{
			this.tag = tag;
		}

		public GSubItemCollection SubItems
		{
			get { return subItems; }
		}

		/// <summary>
		/// The text of the first sub item.
		/// </summary>
		public string Text
		{
			get { return subItems[0].Text; }
			set { subItems[0].Text = value; }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>
		/// The list that shows the item, or null.
		/// </summary>
		public GList Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// Position in the list's items (kept up to date by the list).
		/// </summary>
		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		public bool Selected
		{
			get { return selected; }
			set
			{
				if (selected == value)
					return;
				selected = value;
				if (owner != null)
					owner.ItemSelectionChanged(this);
			}
		}

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				if (owner != null)
					owner.ItemCheckChanged(this);
			}
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				if (owner != null)
					owner.ItemChanged(this, false);
			}
		}

		/// <summary>
		/// Whether the list has painted the item once (the list raises OnItemFirstPaint the first time).
		/// </summary>
		public bool Painted
		{
			get { return painted; }
			set { painted = value; }
		}

		internal void SetSelected(bool value)
		{
			selected = value;
		}

		internal void SetCheckedQuiet(bool value)
		{
			isChecked = value;
		}

		/// <summary>
		/// A sub item changed: the list repaints the item and, when sort is set, sorts again.
		/// </summary>
		public void SubItemChanged(int subItemIndex, bool sort)
		{
			if (owner != null)
				owner.ItemChanged(this, sort);
		}

		public void SubItemTagChanging(GSubItem s, object newTag)
		{
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
