/*
 * Holds one command's state (text, enabled, visible, checked, shortcut, tooltip) and pushes each
 * change to every place the command shows. Those places are its one shared menu item, all cloned
 * menu items and the controls bound with AddControl. Menu items are owner-drawn with a shared font
 * and format, sized by OnMeasureMenuItem and painted by OnDrawMenuItem. Clicks from menu items and
 * bound controls all end in FireElementClicked, which hands clickArgs to ElementClicked only while
 * the element is enabled. Dispose unbinds every bound control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A command shown in several places at once: menu items (drawn by the element), text regions,
	/// buttons and other controls bound with AddControl. Text, Enabled, Visible and Checked are
	/// kept in step on every place it is shown, and a click on any of them raises ElementClicked.
	/// </summary>
	[TypeConverter(typeof(GUIElementConverter)), ToolboxItem(false), DesignTimeVisible(false)]
	public class GUIElement : Component
	{
		public delegate void ClickDelegate(object sender, EventArgs e);

		/// <summary>
		/// While non-zero, menu items measure to this width (drop-downs set it to their own width).
		/// </summary>
		public static int MenuItemWidthOverload = 0;

		private const int kMENU_ICON = 16;
		private const int kMENU_HEIGHT = 22;

		/// <summary>
		/// Shared by all elements and created on first use by MF and SF.
		/// </summary>
		private static Font menuFont;
		private static StringFormat menuFormat;

		private string text = "";
		private object tag;
		private string description;
		private string tooltipText = "";
		private bool enabled = true;
		private bool visible = true;
		private bool isChecked = false;
		/// <summary>
		/// RollOver, ImageBorder, the text region size and picture, and the two flags below are
		/// copied only when GetTextRegion builds a region. Later changes do not reach regions
		/// already made.
		/// </summary>
		private bool rollOver = false;
		private bool drawOnlyTextRegionIcon = false;
		private bool isTextBitmapped = false;
		private bool topLevelMenuItem = false;
		private int imageBorder = 0;
		private Shortcut shortcut = Shortcut.None;
		private Region region;
		private Size textRegionSize = Size.Empty;
		private string textRegionPictureID;
		private string menuItemPictureID;
		private Image menuItemPicture;
		/// <summary>
		/// Handed to every handler in place of the click's own arguments; EventArgs.Empty unless
		/// the constructor was given others.
		/// </summary>
		private EventArgs clickArgs = EventArgs.Empty;

		/// <summary>
		/// menuItem is made once, by GetMenuItem. Every item from GetClonedMenuItem stays in
		/// clonedMenuItems, so the setters keep updating it for as long as the element lives.
		/// </summary>
		private MenuItem menuItem;
		private ArrayList clonedMenuItems = new ArrayList();
		private ArrayList controls = new ArrayList();

		public event ClickDelegate ElementClicked;

		#region Construction
		public GUIElement()
		{
		}

		public GUIElement(string text)
		{
			// Null text is stored as an empty string, so Length checks and menu captions never see
			// null.
			this.text = text == null ? "" : text;
		}

		public GUIElement(string text, ClickDelegate cd) : this(text)
		{
			if (cd != null)
				ElementClicked += cd;
		}

		public GUIElement(string text, string menuPictureID, ClickDelegate cd) : this(text, cd)
		{
			MenuItemPictureID = menuPictureID;
		}

		/// <summary>
		/// The given arguments are handed to the handlers in place of the click's own.
		/// </summary>
		public GUIElement(string text, ClickDelegate cd, EventArgs args) : this(text, cd)
		{
			clickArgs = args == null ? EventArgs.Empty : args;
		}
		#endregion

		#region Properties
		[Category("Grouper")]
		public string Text
		{
			get { return text; }
			set
			{
				text = value == null ? "" : value;
				foreach (MenuItem mi in AllMenuItems())
					mi.Text = text;
				foreach (Control c in controls)
					c.Text = text;
			}
		}

		[Browsable(false)]
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		[Category("Grouper")]
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		[Category("Grouper")]
		public string TooltipText
		{
			get { return tooltipText; }
			set
			{
				tooltipText = value == null ? "" : value;
				// Only the two custom control types carry a tooltip; other bound controls are left
				// alone.
				foreach (Control c in controls)
				{
					if (c is UIBaseControl)
						((UIBaseControl)c).TooltipText = tooltipText;
					else if (c is BitmapButton)
						((BitmapButton)c).TooltipText = tooltipText;
				}
			}
		}

		[Category("Grouper"), DefaultValue(true)]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				foreach (MenuItem mi in AllMenuItems())
					mi.Enabled = value;
				foreach (Control c in controls)
					c.Enabled = value;
			}
		}

		[Category("Grouper"), DefaultValue(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				foreach (MenuItem mi in AllMenuItems())
					mi.Visible = value;
				foreach (Control c in controls)
					c.Visible = value;
			}
		}

		[Category("Grouper"), DefaultValue(false)]
		public bool Checked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				foreach (MenuItem mi in AllMenuItems())
					mi.Checked = value;
				// Among bound controls, only BitmapButtons show Checked, as a held-down state.
				foreach (Control c in controls)
				{
					BitmapButton b = c as BitmapButton;
					if (b != null)
						b.ForceDown = value;
				}
			}
		}

		[Category("Grouper")]
		public Shortcut Shortcut
		{
			get { return shortcut; }
			set
			{
				shortcut = value;
				// Shortcut reaches only the menu items, not the bound controls.
				foreach (MenuItem mi in AllMenuItems())
					mi.Shortcut = value;
			}
		}

		[Category("Grouper")]
		public bool RollOver
		{
			get { return rollOver; }
			set { rollOver = value; }
		}

		[Category("Grouper")]
		public int ImageBorder
		{
			get { return imageBorder; }
			set { imageBorder = value; }
		}

		[Browsable(false)]
		public Region Region
		{
			get { return region; }
			set { region = value; }
		}

		[Category("Grouper")]
		public Size TextRegionSize
		{
			get { return textRegionSize; }
			set { textRegionSize = value; }
		}

		[Category("Grouper")]
		public bool DrawOnlyTextRegionIcon
		{
			get { return drawOnlyTextRegionIcon; }
			set { drawOnlyTextRegionIcon = value; }
		}

		[Category("Grouper")]
		public bool IsTextBitmapped
		{
			get { return isTextBitmapped; }
			set { isTextBitmapped = value; }
		}

		[Category("Grouper")]
		public bool TopLevelMenuItem
		{
			get { return topLevelMenuItem; }
			set { topLevelMenuItem = value; }
		}

		[Category("Grouper")]
		public string TextRegionPictureID
		{
			get { return textRegionPictureID; }
			set { textRegionPictureID = value; }
		}

		[Category("Grouper")]
		public string MenuItemPictureID
		{
			get { return menuItemPictureID; }
			set
			{
				menuItemPictureID = value;
				// The old picture is dropped first. An empty ID or a failed load therefore leaves
				// no picture, and the menu item then shows a check mark when checked, or no icon.
				menuItemPicture = null;
				if (value != null && value.Length > 0)
				{
					try
					{
						menuItemPicture = global::Resources.Manager.GetBitmap(value);
					}
					catch (Exception)
					{
						menuItemPicture = null;
					}
				}
			}
		}

		[Browsable(false)]
		public Image MenuItemPicture
		{
			get { return menuItemPicture; }
		}
		#endregion

		#region Bound controls
		/// <summary>
		/// Shows the element through c: c takes the element's state, and a user click on it
		/// (UserClicked of the custom controls, Click of others) raises ElementClicked.
		/// </summary>
		public void AddControl(Control c)
		{
			// A control bound twice would get the click handler twice, so duplicates are ignored.
			if (c == null || controls.Contains(c))
				return;
			controls.Add(c);
			c.Enabled = enabled;
			c.Visible = visible;
			// An empty element text leaves the control's own text in place.
			if (text.Length > 0)
				c.Text = text;
			UIBaseControl u = c as UIBaseControl;
			BitmapButton b = c as BitmapButton;
			// The click event is picked by type: UserClicked for UIBaseControl and BitmapButton,
			// Click for the rest. RemoveControl makes the same tests, so the same handler is
			// removed.
			if (u != null)
			{
				if (tooltipText.Length > 0)
					u.TooltipText = tooltipText;
				u.UserClicked += new EventHandler(OnControlClicked);
			}
			else if (b != null)
			{
				if (tooltipText.Length > 0)
					b.TooltipText = tooltipText;
				b.UserClicked += new EventHandler(OnControlClicked);
			}
			else
				c.Click += new EventHandler(OnControlClicked);
		}

		public void RemoveControl(Control c)
		{
			if (c == null || !controls.Contains(c))
				return;
			controls.Remove(c);
			UIBaseControl u = c as UIBaseControl;
			BitmapButton b = c as BitmapButton;
			if (u != null)
				u.UserClicked -= new EventHandler(OnControlClicked);
			else if (b != null)
				b.UserClicked -= new EventHandler(OnControlClicked);
			else
				c.Click -= new EventHandler(OnControlClicked);
		}

		private void OnControlClicked(object sender, EventArgs e)
		{
			// The control's own sender and arguments are dropped; handlers get the element and
			// clickArgs, as for a menu click.
			FireElementClicked(this, clickArgs);
		}

		/// <summary>
		/// A text region that shows this element and clicks it.
		/// </summary>
		public TextRegion GetTextRegion()
		{
			TextRegion tr = new TextRegion();
			tr.RollOver = rollOver;
			tr.ImageBorder = imageBorder;
			tr.DrawOnlyIcon = drawOnlyTextRegionIcon;
			tr.IsTextBitmapped = isTextBitmapped;
			if (!textRegionSize.IsEmpty)
				tr.Size = textRegionSize;
			if (textRegionPictureID != null && textRegionPictureID.Length > 0)
				tr.PictureID = textRegionPictureID;
			// Binding the region makes it follow later state changes and report its clicks.
			AddControl(tr);
			return tr;
		}
		#endregion

		#region Menu items
		/// <summary>
		/// The element's own menu item; the same item is returned on each call.
		/// </summary>
		public MenuItem GetMenuItem()
		{
			if (menuItem == null)
				menuItem = MakeMenuItem();
			return menuItem;
		}

		/// <summary>
		/// A new menu item for this element, for menus that may not share the element's own item.
		/// </summary>
		public MenuItem GetClonedMenuItem()
		{
			MenuItem mi = MakeMenuItem();
			clonedMenuItems.Add(mi);
			return mi;
		}

		private MenuItem MakeMenuItem()
		{
			MenuItem mi = new MenuItem(text);
			mi.Enabled = enabled;
			mi.Visible = visible;
			mi.Checked = isChecked;
			mi.Shortcut = shortcut;
			// Top-level items and the separator caption "-" keep the system drawing. Every other
			// item is measured and painted by the handlers below.
			mi.OwnerDraw = !topLevelMenuItem && text != "-";
			mi.Click += new EventHandler(OnMenuItemClick);
			mi.MeasureItem += new MeasureItemEventHandler(OnMeasureMenuItem);
			mi.DrawItem += new DrawItemEventHandler(OnDrawMenuItem);
			return mi;
		}

		private IEnumerable AllMenuItems()
		{
			// A fresh list, so the setters loop over a snapshot of the items.
			ArrayList all = new ArrayList(clonedMenuItems);
			if (menuItem != null)
				all.Add(menuItem);
			return all;
		}

		private void OnMenuItemClick(object sender, EventArgs e)
		{
			FireElementClicked(this, clickArgs);
		}

		public void SetMenuPicture(Image i)
		{
			// Bypasses MenuItemPictureID; the next assignment of that ID replaces this picture.
			menuItemPicture = i;
		}

		/// <summary>
		/// Button images hold their states side by side; the first (normal) state becomes the menu picture.
		/// </summary>
		public void SetMenuPictureFromButtonImage(Image i)
		{
			if (i == null)
			{
				menuItemPicture = null;
				return;
			}
			// An image at least twice as wide as high is taken as four states side by side: 64 x
			// 16 gives w = 16, its left quarter. A 16 x 16 image is copied whole. Such a wide
			// image under 4 pixels wide gives w = 0, and the whole width is used instead.
			int w = i.Width >= i.Height * 2 ? i.Width / 4 : i.Width;
			if (w <= 0)
				w = i.Width;
			Bitmap b = new Bitmap(w, i.Height);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.DrawImage(i, new Rectangle(0, 0, w, i.Height), new Rectangle(0, 0, w, i.Height), GraphicsUnit.Pixel);
			}
			menuItemPicture = b;
		}

		private void OnMeasureMenuItem(object sender, MeasureItemEventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			SizeF sz = e.Graphics.MeasureString(mi.Text, MF(), PointF.Empty, SF());
			// Width is the text plus the icon square plus 24 pixels of padding, plus 60 more for a
			// shortcut. Example: 80-pixel text gives 120, or 180 with a shortcut.
			int w = (int)Math.Ceiling(sz.Width) + kMENU_ICON + 24;
			if (shortcut != Shortcut.None)
				w += 60;
			// A non-zero MenuItemWidthOverload replaces the measured width, so every item of a
			// drop-down takes its width.
			e.ItemWidth = MenuItemWidthOverload > 0 ? MenuItemWidthOverload : w;
			e.ItemHeight = kMENU_HEIGHT;
		}

		private void OnDrawMenuItem(object sender, DrawItemEventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			Graphics g = e.Graphics;
			bool selected = (e.State & DrawItemState.Selected) != 0;
			// Disabled items never show the highlight, even when selected.
			Color back = selected && mi.Enabled ? SystemColors.Highlight : SystemColors.Menu;
			using (SolidBrush b = new SolidBrush(back))
			{
				g.FillRectangle(b, e.Bounds);
			}
			Rectangle icon = new Rectangle(e.Bounds.X + 3, e.Bounds.Y + (e.Bounds.Height - kMENU_ICON) / 2, kMENU_ICON, kMENU_ICON);
			// A picture wins over the check mark, so a checked item with a picture shows no check.
			if (menuItemPicture != null)
				g.DrawImage(menuItemPicture, icon);
			else if (mi.Checked)
				ControlPaint.DrawMenuGlyph(g, icon, MenuGlyph.Checkmark);
			// The text starts 6 pixels right of the icon and fills the rest of the row.
			Rectangle r = new Rectangle(icon.Right + 6, e.Bounds.Y, e.Bounds.Width - icon.Right - 6, e.Bounds.Height);
			Color fore = !mi.Enabled ? SystemColors.GrayText : selected ? SystemColors.HighlightText : SystemColors.MenuText;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			using (SolidBrush tb = new SolidBrush(fore))
			{
				g.DrawString(mi.Text, MF(), tb, r, SF());
			}
		}
		#endregion

		/// <summary>
		/// Raises ElementClicked when the element is enabled.
		/// </summary>
		public void FireElementClicked(object sender, EventArgs e)
		{
			// Clicks from every source (menu items, bound controls, direct calls) pass this gate,
			// so a disabled element raises nothing.
			if (!enabled)
				return;
			if (ElementClicked != null)
				ElementClicked(sender, e);
		}

		/// <summary>
		/// The menu font.
		/// </summary>
		public static Font MF()
		{
			if (menuFont == null)
				menuFont = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
			return menuFont;
		}

		/// <summary>
		/// The menu string format: one line, vertically centred, mnemonic shown, ellipsis when cut.
		/// </summary>
		public static StringFormat SF()
		{
			if (menuFormat == null)
			{
				menuFormat = new StringFormat(StringFormatFlags.NoWrap);
				menuFormat.LineAlignment = StringAlignment.Center;
				menuFormat.Alignment = StringAlignment.Near;
				// HotkeyPrefix.Show draws an & mnemonic as an underline instead of showing the
				// ampersand.
				menuFormat.HotkeyPrefix = HotkeyPrefix.Show;
				menuFormat.Trimming = StringTrimming.EllipsisCharacter;
			}
			return menuFormat;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A copy is walked because RemoveControl takes each control out of the list.
				foreach (Control c in (ArrayList)controls.Clone())
					RemoveControl(c);
			}
			base.Dispose(disposing);
		}
	}
}
