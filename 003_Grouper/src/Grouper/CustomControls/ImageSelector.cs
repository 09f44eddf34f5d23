using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Shows the chosen picture; a click (when AllowSelection) opens a menu of the pictures to
	/// choose from, with "Browse..." to take a picture from the disk (when AllowBrowse). A choice
	/// made by the user raises OnSelectionChanged.
	/// </summary>
	public class ImageSelector : UIBaseControl
	{
		public delegate void SelectionChanged(ImageSelector sender);

		public event SelectionChanged OnSelectionChanged;

		protected ImageItemCollection items = new ImageItemCollection();
		protected int selectedIndex = -1;
		protected Size imageSize = new Size(100, 100);
		protected Size menuItemSize = Size.Empty;
		protected bool allowBrowse = true;
		protected bool allowSelection = true;

		public ImageSelector()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		#region Properties
		[Browsable(false)]
		public ImageItemCollection Items
		{
			get { return items; }
		}

		/// <summary>
		/// The chosen picture's position in Items; -1 for none. Setting it does not raise
		/// OnSelectionChanged.
		/// </summary>
		[Category("Grouper"), DefaultValue(-1)]
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				selectedIndex = (value >= 0 && value < items.Count) ? value : -1;
				Invalidate();
			}
		}

		[Browsable(false)]
		public ImageItem SelectedItem
		{
			get { return selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null; }
		}

		[Browsable(false)]
		public bool IsImageSelected
		{
			get { return SelectedItem != null && SelectedItem.Image != null; }
		}

		[Category("Grouper")]
		public Size ImageSize
		{
			get { return imageSize; }
			set { imageSize = value; Invalidate(); }
		}

		/// <summary>
		/// Size of the pictures in the menu; empty takes ImageSize.
		/// </summary>
		[Category("Grouper")]
		public Size MenuItemSize
		{
			get { return menuItemSize; }
			set { menuItemSize = value; }
		}

		[Category("Grouper"), DefaultValue(true)]
		public bool AllowBrowse
		{
			get { return allowBrowse; }
			set { allowBrowse = value; }
		}

		[Category("Grouper"), DefaultValue(true)]
		public bool AllowSelection
		{
			get { return allowSelection; }
			set
			{
				allowSelection = value;
				Cursor = value ? Cursors.Hand : Cursors.Default;
			}
		}
		#endregion

		#region Items
		public void ClearItems()
		{
			// Only a picture from the disk belongs to its item; the built-in and server pictures
			// are kept by ProfileImage for every selector.
			foreach (ImageItem i in items)
				if (i.ItemType == ImageItem.ImageItemType.Browse)
					i.Dispose();
			items.Clear();
			selectedIndex = -1;
		}

		public ImageItem AddProfileImage(ProfileImage p, object tag)
		{
			ImageItem i = new ImageItem(this);
			i.Tag = tag;
			items.Add(i);
			i.ProfileImage = p;
			return i;
		}

		public ImageItem AddBrowseItem()
		{
			ImageItem i = new ImageItem(this);
			i.ItemType = ImageItem.ImageItemType.Browse;
			items.Add(i);
			return i;
		}

		/// <summary>
		/// A menu entry was chosen: a browse entry first asks for a picture file. The entry
		/// becomes the selection and OnSelectionChanged is raised.
		/// </summary>
		public void ItemClicked(ImageItem item)
		{
			int index = items.IndexOf(item);
			if (index < 0)
				return;
			if (item.ItemType == ImageItem.ImageItemType.Browse)
			{
				using (OpenFileDialog d = new OpenFileDialog())
				{
					d.Filter = "Pictures|*.jpg;*.jpeg;*.png;*.gif;*.bmp|All files|*.*";
					if (d.ShowDialog(FindForm()) != DialogResult.OK)
						return;
					try
					{
						using (Image loaded = Image.FromFile(d.FileName))
						{
							item.Image = new Bitmap(loaded);
						}
					}
					catch (Exception)
					{
						return;
					}
				}
			}
			selectedIndex = index;
			Invalidate();
			if (OnSelectionChanged != null)
				OnSelectionChanged(this);
		}
		#endregion

		#region Menu
		/// <summary>
		/// Shows the menu of pictures at (x, y), a new column started where the next picture would
		/// pass the bottom of the screen's working area (less the menu's border): menus don't scroll
		/// under Mono.
		/// </summary>
		public void RunSelection(int x, int y)
		{
			if (!allowSelection || items.Count == 0)
				return;
			ContextMenu m = new ContextMenu();
			int rows = (Screen.FromControl(this).WorkingArea.Height - 6) / (ThumbSize.Height + 8);
			foreach (ImageItem i in items)
			{
				if (i.ItemType == ImageItem.ImageItemType.Browse && !allowBrowse)
					continue;
				MenuItem mi = new MenuItem(i.ItemType == ImageItem.ImageItemType.Browse && i.Image == null ? "Browse..." : "");
				mi.OwnerDraw = true;
				mi.BarBreak = m.MenuItems.Count > 0 && m.MenuItems.Count % rows == 0;
				mi.Click += new EventHandler(i.Clicked);
				mi.MeasureItem += new MeasureItemEventHandler(OnMeasureMenuItem);
				mi.DrawItem += new DrawItemEventHandler(OnDrawMenuItem);
				m.MenuItems.Add(mi);
			}
			m.Show(this, new Point(x, y));
		}

		protected Size ThumbSize
		{
			get { return menuItemSize.IsEmpty ? imageSize : menuItemSize; }
		}

		private void OnMeasureMenuItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemWidth = ThumbSize.Width + 8;
			e.ItemHeight = ThumbSize.Height + 8;
		}

		private void OnDrawMenuItem(object sender, DrawItemEventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			ImageItem item = MenuImageItem(mi.Index);
			bool selected = (e.State & DrawItemState.Selected) != 0;
			using (SolidBrush b = new SolidBrush(selected ? SystemColors.Highlight : SystemColors.Menu))
			{
				e.Graphics.FillRectangle(b, e.Bounds);
			}
			Rectangle r = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 4, ThumbSize.Width, ThumbSize.Height);
			if (item != null && item.Image != null)
				DrawFitted(e.Graphics, item.Image, r);
			else
				using (StringFormat sf = new StringFormat())
				{
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					e.Graphics.DrawString(mi.Text, GUIElement.MF(), SystemBrushes.MenuText, r, sf);
				}
		}

		private ImageItem MenuImageItem(int menuIndex)
		{
			int n = 0;
			foreach (ImageItem i in items)
			{
				if (i.ItemType == ImageItem.ImageItemType.Browse && !allowBrowse)
					continue;
				if (n == menuIndex)
					return i;
				n++;
			}
			return null;
		}
		#endregion

		#region Painting and mouse
		protected static void DrawFitted(Graphics g, Image image, Rectangle r)
		{
			float scale = Math.Min((float)r.Width / image.Width, (float)r.Height / image.Height);
			int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(image, new Rectangle(r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ImageItem item = SelectedItem;
			Rectangle r = new Rectangle(0, 0, Math.Min(Width, imageSize.Width), Math.Min(Height, imageSize.Height));
			if (item != null && item.Image != null)
				DrawFitted(e.Graphics, item.Image, r);
			if (borderColor.A > 0)
				using (Pen p = new Pen(borderColor))
				{
					e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
				}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
				RunSelection(e.X, e.Y);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				ClearItems();
			base.Dispose(disposing);
		}
		#endregion
	}
}
