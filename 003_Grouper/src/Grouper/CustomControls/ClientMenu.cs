using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The menu bar of the main window: titles side by side, each opening its menu below it when
	/// clicked or when its accelerator (Alt+letter) is pressed. The shortcuts of the menu items
	/// are kept so the window can pass its keys here (HandleKeyData).
	/// </summary>
	public class ClientMenu : UIBaseControl
	{
		protected const int kPAD = 8;

		protected ArrayList items = new ArrayList();
		protected Hashtable shortcuts = new Hashtable();
		protected int hot = -1;

		public ClientMenu()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			Height = 22;
		}

		public void AddClientMenuItem(ClientMenuItem item)
		{
			items.Add(item);
			Invalidate();
		}

		public ArrayList ClientMenuItems
		{
			get { return items; }
		}

		/// <summary>
		/// Collects the shortcut keys of every item of the menus, to run them from HandleKeyData.
		/// </summary>
		public void UpdateShortcuts()
		{
			shortcuts.Clear();
			foreach (ClientMenuItem ci in items)
				if (ci.subMenu != null)
					CollectShortcuts(ci.subMenu.MenuItems);
		}

		private void CollectShortcuts(Menu.MenuItemCollection menuItems)
		{
			foreach (MenuItem mi in menuItems)
			{
				if (mi.Shortcut != Shortcut.None)
					shortcuts[(Keys)mi.Shortcut] = mi;
				if (mi.MenuItems.Count > 0)
					CollectShortcuts(mi.MenuItems);
			}
		}

		/// <summary>
		/// Runs the menu item with this shortcut, or opens the menu with this accelerator.
		/// Returns whether the key was used.
		/// </summary>
		public bool HandleKeyData(Keys keyData)
		{
			MenuItem mi = shortcuts[keyData] as MenuItem;
			if (mi != null)
			{
				if (mi.Enabled && mi.Visible)
					mi.PerformClick();
				return true;
			}
			for (int i = 0; i < items.Count; i++)
			{
				ClientMenuItem ci = (ClientMenuItem)items[i];
				if (ci.accelerator != Keys.None && ci.accelerator == keyData)
				{
					OpenMenu(i);
					return true;
				}
			}
			return false;
		}

		protected Rectangle ItemRect(Graphics g, int index)
		{
			int x = 0;
			for (int i = 0; i <= index; i++)
			{
				string t = ((ClientMenuItem)items[i]).text;
				int w = (int)Math.Ceiling(g.MeasureString(t == null ? "" : t.Replace("&", ""), Font).Width) + kPAD * 2;
				if (i == index)
					return new Rectangle(x, 0, w, Height);
				x += w;
			}
			return Rectangle.Empty;
		}

		protected int ItemAt(Point p)
		{
			using (Graphics g = CreateGraphics())
			{
				for (int i = 0; i < items.Count; i++)
					if (ItemRect(g, i).Contains(p))
						return i;
			}
			return -1;
		}

		public void OpenMenu(int index)
		{
			if (index < 0 || index >= items.Count)
				return;
			ClientMenuItem ci = (ClientMenuItem)items[index];
			if (ci.subMenu == null)
				return;
			Rectangle r;
			using (Graphics g = CreateGraphics())
			{
				r = ItemRect(g, index);
			}
			hot = index;
			Invalidate();
			ci.subMenu.Show(this, new Point(r.Left, r.Bottom));
			hot = -1;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush b = new SolidBrush(BackColor))
			{
				e.Graphics.FillRectangle(b, ClientRectangle);
			}
			e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
			{
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.HotkeyPrefix = HotkeyPrefix.Show;
				for (int i = 0; i < items.Count; i++)
				{
					Rectangle r = ItemRect(e.Graphics, i);
					if (i == hot)
						using (SolidBrush hb = new SolidBrush(SystemColors.Highlight))
						{
							e.Graphics.FillRectangle(hb, r);
						}
					using (SolidBrush tb = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
					{
						e.Graphics.DrawString(((ClientMenuItem)items[i]).text, Font, tb, r, sf);
					}
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int i = ItemAt(new Point(e.X, e.Y));
			if (i != hot)
			{
				hot = i;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hot = -1;
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
				OpenMenu(ItemAt(new Point(e.X, e.Y)));
		}
	}
}
