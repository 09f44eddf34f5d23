/*
 * Shows the selected GUIElement, its optional picture and its text, over a background stretched
 * from three slices of one image. A left click on the control, or a click on the arrow, rebuilds a
 * ContextMenu from the items' menu items and shows it just below the control. When an element
 * raises ElementClicked, the handler attached in AddItem selects it without raising the event
 * again. While the menu is shown, the static GUIElement.MenuItemWidthOverload holds the control's
 * width less 17.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using Grouper.CustomControls.Geometry;

namespace Grouper.CustomControls {
	public class GDropDown : UIBaseControl {
		#region Fields
		private ArrowControl downArrow;
		private ContextMenu cMenu;
		private System.ComponentModel.Container components = null;

		protected GUIElementCollection items;
		protected Image backImage;

		/// <summary>
		/// Stays null until SelectItem sets it; RemoveItem may also change it.
		/// </summary>
		protected GUIElement selected = null;

		#region Properties

		public GUIElementCollection Items {
			get { return items; }
		}

		#endregion
		#endregion
		#region Construction and Destruction
		public GDropDown() {
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.DoubleBuffer, true);

			InitializeComponent();
			items = new GUIElementCollection();
			backImage = Resources.Manager.GetBitmap("SearchBox.png");
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) 
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Events
		#endregion

		#region Item Operations
		public void AddItem(GUIElement i) {
			items.Add(i);
			// The click handler checks membership, so clicks from elements that have since been
			// removed are ignored.
			i.ElementClicked += new GUIElement.ClickDelegate(i_ElementClicked);

		}

		public void RemoveItem(GUIElement i) {
			if (items.Contains(i)) {
				items.Remove(i);
				// When the selected item is removed, selection falls back to the first remaining
				// item, or to null if none remain.
				if (i == selected) {
					if (items.Count == 0) {
						selected = null;
					}
					else {
						selected = items[0];
					}
				}
			}
		}

		public void ClearItems() {
			items.Clear();
		}

		public void SelectItem(GUIElement item, bool fireEvent) {
			// Items not in the collection are ignored; Refresh repaints before the event fires.
			if (items.Contains(item)) {
				selected = item;
				Refresh();
				if (fireEvent)
					item.FireElementClicked(item, EventArgs.Empty);
			}
		}

		public GUIElement GetSelectedItem() {
			return selected;
		}
		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaintBackground(e);

			e.Graphics.CompositingMode = CompositingMode.SourceOver;
			// The left third of the image is drawn at its own size, the right third is pinned to
			// the right edge, and the middle third is tiled between them; a 30-pixel-wide image on
			// a 312-wide control tiles x = 10 to 302.
			Rectangle sR = new Rectangle(0, 0, backImage.Width / 3, backImage.Height), dR = new Rectangle(0, 0, backImage.Width / 3, backImage.Height);
			e.Graphics.DrawImage(backImage, dR, sR, GraphicsUnit.Pixel);
			sR = new Rectangle(backImage.Width - (backImage.Width / 3), 0, backImage.Width / 3, backImage.Height);
			dR = new Rectangle(Width - (backImage.Width / 3), 0, backImage.Width / 3, backImage.Height);
			e.Graphics.DrawImage(backImage, dR, sR, GraphicsUnit.Pixel);
			dR = new Rectangle(backImage.Width / 3, 0, Width - ((backImage.Width / 3) * 2), backImage.Height);
			sR = new Rectangle(backImage.Width / 3, 0, backImage.Width / 3, backImage.Height);
			// The middle slice is cut into a temporary image that is disposed right after tiling.
			using (Image img = BriraRex.Picture.ImageUtility.CreateImage(backImage, sR)) {
				UIUtility.Singleton.TileImage(e.Graphics, img, dR);
			}


			if (selected != null) {
				// Text is inset 5 pixels on each side; a 16-pixel-wide picture moves the text
				// start to 5 + 18 = 23 and narrows it from 302 to 284.
				Rectangle textRect = new Rectangle(5, 0, Width - 10, Height);
				if (selected.MenuItemPicture != null) {
					Image pic = selected.MenuItemPicture;
					sR = new Rectangle(0, 0, pic.Width, pic.Height);
					dR = new Rectangle(textRect.X, textRect.Y + textRect.Height / 2 - pic.Height / 2, pic.Width, pic.Height);
					e.Graphics.DrawImage(pic, dR, sR, GraphicsUnit.Pixel);
					int pSpace = pic.Width + 2;
					textRect = new Rectangle(textRect.X + pSpace, textRect.Y, textRect.Width - pSpace, textRect.Height);
				}
				e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				e.Graphics.DrawString(selected.Text, GUIElement.MF(), UIPalette.Singleton.ItemTextBrush, textRect, GUIElement.SF());


			}
		}

		#endregion

		#region Misc Handlers
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			Invalidate();
		}		

		protected void RunDropDown() {
			if (items == null || items.Count == 0)
				return;
			// The menu is rebuilt from the current items on each open, so added or removed items
			// show up the next time it opens.
			cMenu.MenuItems.Clear();

			foreach (GUIElement e in items) {
				cMenu.MenuItems.Add(e.GetMenuItem());
			}
			// The width is set only around Show; a 312-wide control gives menu items 295, and the
			// value is reset to 0 afterwards.
			GUIElement.MenuItemWidthOverload = Width - 17;
			cMenu.Show(this, new Point(0, Height));
			GUIElement.MenuItemWidthOverload = 0;
		}
		#endregion

		#region Custom Handlers
		#endregion

		private void InitializeComponent() {
			this.downArrow = new ArrowControl();
			this.cMenu = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// downArrow
			// 
			this.downArrow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.downArrow.ArrowColor = System.Drawing.Color.FromArgb(((int)(((byte)(8)))), ((int)(((byte)(21)))), ((int)(((byte)(74)))));
			this.downArrow.ArrowColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(60)))), ((int)(((byte)(113)))));
			this.downArrow.ArrowColorHover = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(170)))), ((int)(((byte)(97)))));
			this.downArrow.ArrowStyle = Grouper.CustomControls.ArrowControl.ArrowStyles.South;
			this.downArrow.BackColor = System.Drawing.Color.Transparent;
			this.downArrow.Cursor = System.Windows.Forms.Cursors.Hand;
			this.downArrow.Location = new System.Drawing.Point(290, 4);
			this.downArrow.Name = "downArrow";
			this.downArrow.Size = new System.Drawing.Size(15, 11);
			this.downArrow.TabIndex = 0;
			this.downArrow.ArrowClicked += new Grouper.CustomControls.ArrowControl.OnArrowClicked(this.OnArrowClicked);
			// 
			// GDropDown
			// 
			this.Controls.Add(this.downArrow);
			this.Name = "GDropDown";
			this.Size = new System.Drawing.Size(312, 19);
			this.ResumeLayout(false);

		}

		private void OnArrowClicked(object sender, EventArgs e) {
			RunDropDown();
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left)
				RunDropDown();
			base.OnMouseDown(e);
		}

		private void i_ElementClicked(object sender, EventArgs e) {
			if (items.Contains(sender as GUIElement))
				SelectItem(sender as GUIElement, false);
		}
	}
}
