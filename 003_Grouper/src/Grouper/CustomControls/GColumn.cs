using System;
using System.Drawing;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A column of a GList in details mode.
	/// </summary>
	public class GColumn
	{
		protected string text;
		protected int width = 100;
		protected int minWidth = 20;
		protected StringAlignment textAlignment = StringAlignment.Near;
		protected object tag;
		protected bool visible = true;
		protected bool enabled = true;
		protected bool checkboxes = false;
		protected bool largeImages = false;
		protected GList owner;

		public GColumn(string text)
		{
			this.text = text;
		}

		public GColumn(string text, int width, StringAlignment align) : this(text)
		{
			this.width = width;
			this.textAlignment = align;
		}

		public GColumn(string text, int width, StringAlignment align, object tag) : this(text, width, align)
		{
			this.tag = tag;
		}

		public GList Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; Changed(); }
		}

		public int Width
		{
			get { return width; }
			set { width = Math.Max(value, minWidth); Changed(); }
		}

		public int MinWidth
		{
			get { return minWidth; }
			set
			{
				minWidth = value;
				if (width < minWidth)
					width = minWidth;
				Changed();
			}
		}

		public StringAlignment TextAlignment
		{
			get { return textAlignment; }
			set { textAlignment = value; Changed(); }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; Changed(); }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Cells of this column draw a check box for the item's Checked state.
		/// </summary>
		public bool Checkboxes
		{
			get { return checkboxes; }
			set { checkboxes = value; Changed(); }
		}

		/// <summary>
		/// In details mode the cells draw the thumbnail-mode images instead of the small ones.
		/// </summary>
		public bool LargeImages
		{
			get { return largeImages; }
			set { largeImages = value; Changed(); }
		}

		protected void Changed()
		{
			if (owner != null)
				owner.ColumnsChanged();
		}
	}
}
