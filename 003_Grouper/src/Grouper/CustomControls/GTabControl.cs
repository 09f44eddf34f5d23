/*
 * A tab strip that hosts GTabItem pages, each page's Control sitting below a header band
 * headerHeight pixels tall. AddTab and CloseTab change the tabs list, UpdateTabs lays the headers
 * out as overlapping slanted shapes ending before the close button, and OnPaint draws them from
 * three-slice bitmaps with the selected tab on top. Mouse handlers hit-test with the same
 * trapezoid outlines to track hoverItem and to call SelectTab, which clears every Selected flag,
 * sets one, shows its control, hides the old one and fires the item's lifecycle events. The
 * closeButton built in InitializeComponent must exist before UpdateTabs or OnSizeChanged runs,
 * because both read its position.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using BriraRex.Forms;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	public class GTabControl : UIBaseControl
	{
        const int kSHADOW_OFFSET_X = 2;
        const int kSHADOW_OFFSET_Y = 2;
        const uint kBLUR = 1;
        /// <summary>
        /// Pixels by which each tab overlaps the next one, and also the horizontal width of the
        /// slanted right edge in GetTabOutline.
        /// </summary>
        const int kCAP = 17;
        /// <summary>
        /// Upper limit on a tab's width, so a few tabs do not stretch across the whole strip.
        /// </summary>
        const int kMAX_WIDTH = 200;
        const int kCLOSE_SPACE = 3;
        /// <summary>
        /// Inset and height of the selection bar drawn under the selected tab, running from its
        /// right edge to the end of the control.
        /// </summary>
        const int kCALL_INDENT = 4;
        const int kCALL_HEIGHT = 5;

        private BitmapButton closeButton;

        Color kSHADOW_COLOR = Color.FromArgb(36,54,148);
        Color kTEXT_COLOR_SELECTED = Color.White;
        Color kTEXT_COLOR_UNSELECTED = Color.FromArgb(144,168,255);

        /// <summary>
        /// Static, so one set of default tab bitmaps is shared by every GTabControl; they are
        /// loaded on the first DrawItem call, when tabUp is still null.
        /// </summary>
        protected static Image tabUp = null;
        protected static Image tabDown = null;
        protected static Image tabUpOver = null;
        protected static Image tabDownOver = null;
        protected static Image tabBar = null;

		public delegate void TabSelectedDelegate();		

		// public properties
		[Browsable(true), Category("Grouper")]
		[Description("Height to tab headers")]
        public int HeaderHeight { get { return headerHeight; } set { headerHeight = value; UpdateTabs(); } }
		
		// private members
		private event TabSelectedDelegate TabSelectedEvent;

		/// <summary>
		/// List order sets left-to-right position, paint stacking and hit-test order.
		/// </summary>
		protected ArrayList tabs = new ArrayList();
        protected int headerHeight = 27;
        /// <summary>
        /// The tab under the mouse, or null; it picks the hover bitmap and icon and is cleared when
        /// the mouse leaves.
        /// </summary>
        protected GTabItem hoverItem = null;
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// ResizeRedraw makes a resize repaint the whole control, and DoubleBuffer with
		/// AllPaintingInWmPaint keeps the repaints from flickering.
		/// </summary>
		public GTabControl()
		{
			SetStyle(ControlStyles.Opaque, false );
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);			
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, true);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
			
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

        /// <summary>
        /// The page control is added hidden, fills the area under the header and is anchored on all
        /// four sides so it follows later resizes; OnAddPage handlers run before any show event.
        /// </summary>
        public void AddTab(GTabItem item)
        {
            Client.Core.App.FixFPU();
            tabs.Add(item);
            item.Control.Visible = false;
            this.Controls.Add(item.Control);
            item.Control.SetBounds(0, headerHeight, Width, Height - headerHeight);
            item.Control.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);
            item.FireAddPage();

            // Only the first tab added is selected automatically; later tabs stay hidden until
            // selected.
            if (tabs.Count == 1)
            {
                SelectTab(item);
            }

            UpdateTabs();
        }

        /// <summary>
        /// don't draw background (let base class do it) so we don't 
        /// have to repaint every time, even for tab selection changes
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// draw tabs
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // OnPaintBackground does nothing, so this fill is what clears the area behind the
            // tabs.
            using (SolidBrush b = new SolidBrush(Color.FromArgb(11,28,132)))
            {
                e.Graphics.FillRectangle(b, ClientRectangle);
            }

            GTabItem selectedItem = null;
            // Unselected tabs are painted from last to first, so a tab ends up covering the
            // kCAP-wide left edge of the tab after it; the selected tab is held back and painted
            // last so it sits on top of both neighbours.
            for (int i = tabs.Count - 1; i >= 0; i--)
            {
                GTabItem item = tabs[i] as GTabItem;
                if (item.Selected)
                {
                    selectedItem = item;
                }
                else
                {
                    DrawItem(e.Graphics, item);
                }
            }
            if (selectedItem != null)
            {
                DrawItem(e.Graphics, selectedItem);
            }
        }

        /// <summary>
        /// Draws one tab with its per-item bitmaps when it has them, otherwise with the shared
        /// ones, choosing the selected or unselected image and its hover variant.
        /// </summary>
        protected void DrawItem(Graphics g, GTabItem item)
        {
            if (tabUp == null)
            {
                tabUp = Resources.Manager.GetBitmap("TabUP.png");
                tabDown = Resources.Manager.GetBitmap("TabDownover.png");
                tabUpOver = Resources.Manager.GetBitmap("TabUPover.png");
                tabDownOver = Resources.Manager.GetBitmap("TabDown.png");
                tabBar = Resources.Manager.GetBitmap("Tabbar.png");
            }

            Image bitmap = null;
            // Only TabUp is tested, which relies on GTabItem.TabBackgroundImages setting all four
            // images or clearing all four.
            if (item.TabUp == null)
            {
                if (item.Selected)
                {
                    bitmap = ((hoverItem == item) ? tabUpOver : tabUp);
                }
                else
                {
                    bitmap = ((hoverItem == item) ? tabDownOver : tabDown);
                }
            }
            else
            {
                if (item.Selected)
                {
                    bitmap = ((hoverItem == item) ? item.TabUpOver : item.TabUp);
                }
                else
                {
                    bitmap = ((hoverItem == item) ? item.TabDownOver : item.TabDown);
                }
            }

            g.CompositingMode = CompositingMode.SourceOver;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.CompositingQuality = CompositingQuality.HighQuality;

            // draw left cap
            Rectangle destRect = new Rectangle(item.Bounds.X, item.Bounds.Y, bitmap.Width / 3, bitmap.Height);
            // Three-slice drawing: with a 60-pixel-wide bitmap, the left and right 20 pixels are
            // drawn unscaled at each end of the tab, and the middle 20 source pixels are stretched
            // to Bounds.Width minus 40, which is 160 for a 200-wide tab.
            Rectangle srcRect = new Rectangle(0, 0, bitmap.Width / 3, bitmap.Height);
            g.DrawImage(bitmap, destRect, srcRect, GraphicsUnit.Pixel);

            // draw right cap
            destRect = new Rectangle(item.Bounds.Right - bitmap.Width / 3, item.Bounds.Y, bitmap.Width / 3, bitmap.Height);
            srcRect = new Rectangle(bitmap.Width - bitmap.Width / 3, 0, bitmap.Width / 3, bitmap.Height);
            g.DrawImage(bitmap, destRect, srcRect, GraphicsUnit.Pixel);

            // draw middle (stretched)
            destRect = new Rectangle(item.Bounds.X + bitmap.Width / 3, item.Bounds.Y, item.Bounds.Width - (bitmap.Width / 3) * 2, item.Bounds.Height);
            srcRect = new Rectangle(bitmap.Width / 3, 0, bitmap.Width - (bitmap.Width / 3) * 2, bitmap.Height);
            g.DrawImage(bitmap, destRect, srcRect, GraphicsUnit.Pixel);

            // do icon
            int xoff = item.Bounds.X;
            // The icon box leaves out the slanted right kCAP strip, and, for every tab but the
            // first, also the left kCAP strip covered by the previous tab; a second tab at X 183
            // and width 200 gives a box from 200 that is 166 wide, centred at 283.
            int width = item.Bounds.Width - kCAP;
            if (tabs.IndexOf(item) != 0)
            {
                xoff += kCAP;
                width -= kCAP;
            }

            Rectangle textBox = new Rectangle(xoff, item.Bounds.Y, width, item.Bounds.Height);
            // The up icon is used for the selected tab and for the hovered one, the down icon
            // otherwise.
            Image icon = ((item.Selected || item==hoverItem) ? item.UpImage : item.DownImage);
            Rectangle iconRect = new Rectangle(textBox.X + textBox.Width / 2 - icon.Width / 2, textBox.Y + textBox.Height / 2 - icon.Height / 2, icon.Width, icon.Height);
            Rectangle iconSrc = new Rectangle(0, 0, icon.Width, icon.Height);
            g.DrawImage(icon, iconRect, iconSrc, GraphicsUnit.Pixel);

            // bottom selection bar
            if (item.Selected)
            {
                // The bar runs from kCALL_INDENT pixels inside the tab's right edge to the
                // control's right edge along the bottom of the header; when the tab reaches that
                // edge the rectangle is empty and nothing is drawn.
                Rectangle r = Rectangle.FromLTRB(item.Bounds.Right - kCALL_INDENT, item.Bounds.Bottom - kCALL_HEIGHT, this.ClientRectangle.Right, item.Bounds.Bottom);
                if (r.Width > 0 && r.Height > 0)
                {
                    Rectangle src = new Rectangle(0, 0, tabBar.Width, tabBar.Height);
                    g.DrawImage(tabBar, r, src, GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>
        /// resize the closebutton on size changes
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Keeps the close button kCLOSE_SPACE pixels from the right edge, centred vertically
            // in the header minus the selection bar; with headerHeight 27 and a 13-pixel button, Y
            // = (27 - 5) / 2 - 13 / 2 = 11 - 6 = 5.
            closeButton.Location = new Point(this.ClientRectangle.Width - closeButton.Width - kCLOSE_SPACE, (headerHeight - kCALL_HEIGHT) / 2 - closeButton.Height / 2);
            UpdateTabs();
            Invalidate();
            Update();
        }

        /// <summary>
        /// return a GraphicsPath in the shape of the tab
        /// </summary>
        protected GraphicsPath GetTabOutline(GTabItem i)
        {
            // get tab perimiter 
            GraphicsPath outline = new GraphicsPath();
            // Trapezoid: straight left edge, a top edge that stops kCAP short of the right, and a
            // slanted edge down to the bottom-right corner, matching the overlap that UpdateTabs
            // leaves between neighbours.
            PointF[] p = new PointF[]
                {
                    new PointF(i.Bounds.X, i.Bounds.Y),
                    new PointF(i.Bounds.Right - kCAP, i.Bounds.Y),
                    new PointF(i.Bounds.Right, i.Bounds.Bottom),
                    new PointF(i.Bounds.X, i.Bounds.Bottom)
                };
            outline.AddPolygon(p);

            return outline;
        }

        /// <summary>
        /// recalcs tab widths and positions
        /// </summary>
        protected void UpdateTabs()
        {
            if (tabs == null || tabs.Count == 0) return;

            // n tabs overlapping by kCAP span n*w - (n-1)*kCAP, which must fit before the close
            // button; solving for w gives this width, capped at kMAX_WIDTH. With closeButton.Left
            // 281 and 3 tabs: (278 + 34) / 3 = 104, so tabs start at 0, 87 and 174 and the last
            // ends at 278.
            int max = Math.Min(kMAX_WIDTH, (this.closeButton.Left - kCLOSE_SPACE + (tabs.Count - 1) * kCAP) / tabs.Count);
            int acc = 0;
            foreach (GTabItem item in tabs)
            {
                item.Bounds = new Rectangle(acc, 0, max, headerHeight);
                // The next tab starts kCAP pixels before this tab's right edge, so neighbours
                // overlap.
                acc += item.Bounds.Width - kCAP;
            }
            Invalidate();
            Update();
        }

        /// <summary>
        /// get selected tab
        /// </summary>
        public GTabItem GetSelectedTab()
        {
            // Returns the first tab in list order whose Selected flag is set, or null.
            if (tabs == null || tabs.Count == 0 ) return null;
            foreach (GTabItem item in tabs)
            {
                if (item.Selected) return item;
            }
            return null;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            closeButton = new BitmapButton();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.None;
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            this.closeButton.Location = new System.Drawing.Point(281, 3);
            this.closeButton.Name = "closeButton";
            this.closeButton.PictureID = "smallclose.png";
            this.closeButton.Size = new System.Drawing.Size(13, 13);
            this.closeButton.TabIndex = 3;
            this.closeButton.Text = "X";
            this.closeButton.Text = "X";
            this.closeButton.UserClicked += new System.EventHandler(this.OnClosePageClicked);
            // 
            // GTabControl
            // 
            this.Controls.Add(closeButton);
            this.Name = "GTabControl";
            this.Size = new System.Drawing.Size(300, 19);
            this.ResumeLayout(false);

        }
        #endregion

        // public interface
        [Category("Grouper")]
        [Description("Fires when a different tab has been selected.")]
        [DefaultValue(null)]
        public event TabSelectedDelegate TabSelected
        {
            // The public event only forwards subscriptions to the private TabSelectedEvent, which
            // SelectTab raises.
            add
            {
                this.TabSelectedEvent += value;
            }
            remove
            {
                this.TabSelectedEvent -= value;
            }
        }

        /// <summary>
        /// Selects the tab represented by the GTabItem info.
        /// </summary>
        public void SelectTab(GTabItem item)
        {
            Client.Core.App.FixFPU();
            // The previous selection must be captured before the loop below clears every flag.
            GTabItem oldSelected = this.GetSelectedTab();

            //deselect all tabs
            foreach (GTabItem i in tabs)
            {
                i.Selected = false;
            }

            if (item != null)
            {
                item.Selected = true;
                // The page is resized to the current client area each time it is shown, since
                // HeaderHeight or the size may have changed while it was hidden.
                item.Control.SetBounds(0, headerHeight, Width, Height - headerHeight);
                item.FireBeforeShowPage();
                // The close button follows the newly selected page's Closeable flag and is hidden
                // when nothing is selected.
                this.closeButton.Visible = item.Closeable;
                // An exception while showing or raising the page is discarded, and OnAfterShowPage
                // still fires.
                try
                {
                    item.Control.Visible = true;
                    item.Control.BringToFront();
                }
                catch { }                
                item.FireAfterShowPage();
            }
            else
            {
                closeButton.Visible = false;
            }
            // The old page is hidden, and OnHidePage fired, only when a different tab was selected
            // before; selecting the current tab again leaves it shown.
            if (oldSelected != null && oldSelected != item)
            {
                oldSelected.Control.Visible = false;
                oldSelected.FireHidePage();
            }
            // TabSelected is raised only when the selection actually changes, including a change
            // to nothing.
            if (oldSelected != item && TabSelectedEvent != null) TabSelectedEvent();
            Invalidate();
            Update();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            GToolTip.HideToolTip();
            if (hoverItem != null)
            {
                hoverItem = null;
            }
            // Repaints so the tab that was under the mouse goes back to its non-hover bitmap and
            // icon.
            Invalidate(); Update();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                GTabItem item = this.GetItemAt(new Point(e.X, e.Y));
                // Only a left-button release over a tab other than the selected one changes the
                // selection.
                if (item != GetSelectedTab() && item != null)
                {
                    SelectTab(item);
                    Invalidate(); Update();
                }
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            GTabItem i = GetItemAt(new Point(e.X, e.Y));
            // Tooltip and repaint work happens only when the mouse crosses into another tab or off
            // all tabs, not on every move.
            if (i != hoverItem)
            {
                hoverItem = i;
                if (i != null)
                {
                    GToolTip.ShowToolTip(i.TooltipText);
                }
                else
                {
                    GToolTip.HideToolTip();
                }
                Invalidate(); Update();
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// The selected tab is tested first because it is painted on top of its neighbours; the
        /// others are tested in list order, the same order in which earlier tabs cover later ones.
        /// Returns null when the point is over no outline.
        /// </summary>
        private GTabItem GetItemAt(Point p)
        {
            GTabItem selTab = this.GetSelectedTab();
            if (selTab != null)
            {
                using (GraphicsPath outsideShape = GetTabOutline(selTab))
                {
                    using (Region r = new Region(outsideShape))
                    {
                        if (r.IsVisible(p))
                            return selTab;
                    }
                }
            }

            foreach (GTabItem i in tabs)
            {
                if (!i.Selected)
                {
                    using (GraphicsPath outsideShape = GetTabOutline(i))
                    {
                        using (Region r = new Region(outsideShape))
                        {
                            if (r.IsVisible(p))
                            {
                                return i;
                            }
                        }
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// user wants to close a page so fire close messages
        /// </summary>
        private void OnClosePageClicked(object sender, EventArgs e)
        {
            // Closing works only on the selected tab, and only when it is closeable.
            GTabItem item = GetSelectedTab();
            if (item != null && item.Closeable)
            {
                CloseTab(item);
            }
        }

        /// <summary>
        /// OnHidePage and then OnClosePage fire before the tab leaves the list, and its control is
        /// removed from Controls.
        /// </summary>
        public void CloseTab(GTabItem item)
        {
            int oldPos = tabs.IndexOf(item);
            item.FireHidePage();
            item.FireClosePage();
            tabs.Remove(item);
            item.Control.Visible = false;
            this.Controls.Remove(item.Control);
            if (tabs.Count == 0)
            {
                SelectTab(null);
            }
            else
            {
                // The tab now at the closed tab's index is selected, or the last tab if the closed
                // one was last. Closing C in [A, B, C] selects B, and closing A selects B; the
                // closed item is no longer in tabs, so SelectTab does not hide it a second time.
                SelectTab((tabs[Math.Max(0, Math.Min(tabs.Count - 1, oldPos))]) as GTabItem);
            }
            UpdateTabs();
        }

	}
}
