/*
 * Hosts several views behind a row of skinned tabs, with a toolbar strip, a search bar and a balls
 * control below the tabs, and the selected view filling the rest. Tab and toolbar rectangles come
 * from skin zones loaded in the constructor. UpdateTabRects and CustomLayout recompute these
 * rectangles, and OnPaint draws from them. Mouse handlers run a small press-capture state machine
 * that ends in Select. The arrow keys call NextTab and PreviousTab, which also go through Select.
 * Select swaps the visible child view, clears the toolbar and raises OnTabSelected.
 */
namespace Grouper.CustomControls
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using Resources;

	public class GTabbedBrowser : UIBaseControl
	{
		/// <summary>
		/// None is idle. Capture lasts from a left press on a tab until the button is released,
		/// with captured holding that tab.
		/// </summary>
		public enum States
		{
			None,
			Capture,
		}

		/// <summary>
		/// When OnPaint picks a skin zone, Down is checked before Selected, then Up.
		/// </summary>
		[Flags] public enum TabState
		{
			Up = 0x01,
			Down = 0x02,
			Selected = 0x04,
		}

		public delegate void TabSelectedDelegate(GTabbedView t);
		/// <summary>
		/// Synchronized add and remove guard the bm delegate. Subscribers receive the newly
		/// selected view, which can be null.
		/// </summary>
		public event TabSelectedDelegate OnTabSelected
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { bm += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bm -= value; }
		}

		/// <summary>
		/// kPAD is the padding on each side of a tab's text; kFR insets the keyboard focus
		/// rectangle inside the tab.
		/// </summary>
		protected const int kPAD = 9;
		protected const int kFR = 3;
 
		private System.ComponentModel.Container components = null;

		protected GToolBar toolbar;
		private GSearchBar searchbar;
		private GBalls balls;

		protected ArrayList views = new ArrayList();
		protected GTabbedView selected;
		protected GTabbedView hover;
		protected GTabbedView captured;
		private TabSelectedDelegate bm;

		protected States state = States.None;

		protected ArrayList	tabzones;
		protected Bitmap tabskin;
		protected Bitmap toolbarskin;

		protected bool tabsVisible = true;
		public bool TabsVisible
		{
			get 
			{ 
				return tabsVisible; 
			}
			set 
			{ 
				if( tabsVisible != value )
				{
					tabsVisible = value;
					CustomLayout();
					Invalidate();
				}
			}
		}

		protected bool showBalls = true;
		public bool ShowBalls
		{
			set
			{
				showBalls = balls.Visible = value;
				CustomLayout();
			}
			get
			{
				return showBalls;
			}
		}

		public GTabbedBrowser()
		{
			SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
			SetStyle( ControlStyles.ResizeRedraw, true );

			bool found = Zone.ReadZones("ShareWindowTabs.xml", ref tabzones, ref tabskin);
	
            toolbarskin = Resources.Manager.GetBitmap("ShareWindowToolBckgrnd.png");

			InitializeComponent();

			// Hooked before the search bar is hidden, so a visibility change re-runs CustomLayout
			// and the toolbar stretches to the next visible control on its right.
			searchbar.VisibleChanged += new System.EventHandler(searchbar_VisibleChanged);
			CustomLayout();

			searchbar.Visible = false;

			balls.prad = 27;
		}

		///
		/// Clean up any resources being used.
		/// 
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Left empty because OnPaint covers the tabs, the toolbar and, when nothing is selected,
		/// the view area itself. Together with double buffering, this avoids erase flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) 
		{
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
			if( e.ClipRectangle.Width <= 0 || e.ClipRectangle.Height < 0 )
				return;

			if( tabsVisible )
			{
				// tab background
				Zone tabBackground = Zone.FindZone(tabzones, "TabBackground");

				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				Zone.StretchZone(e.Graphics, tabskin, tabBackground, GetTabsRect());
	
				// tabs
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;

				// Tabs with an empty rect did not fit in UpdateTabRects and are skipped, as are
				// tabs outside the clip.
				foreach( GTabbedView tab in views )
				{
					if( tab.TabRect.IsEmpty )
						continue;
				
					if( !UIUtility.Singleton.Intersects( tab.TabRect, e.ClipRectangle ) )
						continue;
        
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
					e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
					e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				
					string zonename = String.Empty;
					// Hover adds a Hover variant to Selected and Up; for example, a selected tab
					// under the mouse uses TabSelectedHover.
					if( (tab.State & TabState.Down) != 0 )
						zonename = "TabDown";
					else if( (tab.State & TabState.Selected) != 0 )
						zonename = ( hover == tab ? "TabSelectedHover" : "TabSelected");
					else
						zonename = (hover == tab ? "TabHover" : "TabUp");
			
					Zone tabBg = Zone.FindZone(tabzones, zonename);
					Zone.StretchZone( e.Graphics, tabskin, tabBg, tab.TabRect );

					Zone seperator = Zone.FindZone( tabzones, "Divider" );
					Zone.DrawZone( e.Graphics, tabskin, seperator, tab.TabRect.Right - seperator.Bounds.Width, tab.TabRect.Y );
			
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
					e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

					Image txt = (selected == tab ? tab.SelectedTextImage : tab.TextImage);
					// Centers the text image. Tab width is text width plus 2*kPAD, so a 42 px text
					// in a 60 px tab at x 0 starts at 0 + 30 - 21 = 9, which equals kPAD.
					e.Graphics.DrawImage( txt, tab.TabRect.X + tab.TabRect.Width/2-txt.Width/2, tab.TabRect.Y + tab.TabRect.Height/2-txt.Height/2 );

					// The focus rectangle is drawn only on the selected tab, while this control
					// has focus and the system reports keyboard cues on.
					if( selected == tab && this.Focused )
					{
						bool showKeyboardCues = false;
						bool enableFocusRectangles = false;
						UIUtility.Singleton.GetUIState(this.Handle, ref showKeyboardCues, ref enableFocusRectangles);

						if( showKeyboardCues )
						{
							Rectangle focusRect = new Rectangle( tab.TabRect.X + kFR, tab.TabRect.Y + 1 + kFR, tab.TabRect.Width - kFR*2 - 1, tab.TabRect.Height - kFR*2 );
							UIUtility.Singleton.DrawFocusRectangle(e.Graphics, focusRect);
						}
					}
				}
			}

			// toolbar
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
			e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
			Zone.DrawStretched( e.Graphics, toolbarskin, GetToolBarRect(), new Rectangle( 0, 0, toolbarskin.Width, toolbarskin.Height) );

			// fill in epty space
			if( this.selected == null )
			{
				using( Brush b = new SolidBrush( UIPalette.Singleton.kLIGHT_STRIPE ) )
				{
					e.Graphics.FillRectangle( b, GetViewRect() );
				}
			}
			// SourceOver again: a transparent child's fill, painted after this, would wipe the skin (see ProfileImageProvider).
			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if( this.TabsVisible )
			{
				// Plain Left/Right count only when the message targets this control itself, so
				// arrow keys in child views keep working. Alt+Left/Right switch tabs from anywhere
				// inside. Returning true consumes the key.
				if( (keyData == Keys.Left && msg.HWnd == this.Handle) || keyData == (Keys.Alt | Keys.Left) )
				{
					PreviousTab(true);
					return true;
				}
				else if( (keyData == Keys.Right && msg.HWnd == this.Handle) || keyData == (Keys.Alt | Keys.Right))
				{
					NextTab(true);
					return true;
				}
			}
		
			return base.ProcessCmdKey (ref msg, keyData);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Left && state == States.None)
			{
				foreach ( GTabbedView tab in views )
				{
					// Pressing the already selected tab starts no capture. Any other tab becomes
					// Down and takes mouse capture, so the release is seen even outside the
					// control.
					if ( tab.TabRect.Contains( e.X, e.Y ) && tab != selected )
					{
						state = States.Capture;
						tab.State = TabState.Down;
						captured = tab;
						Invalidate( tab.TabRect );
						Capture = true;
					}
				}
			}

			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// While captured, moving off the tab restores its normal look and moving back shows it
			// Down again, so releasing outside cancels the click.
			if ( state == States.Capture )
			{
				bool isDown = captured.TabRect.Contains( e.X, e.Y );

				if( isDown )
				{
					if( captured.State != TabState.Down )
					{
						captured.State = TabState.Down;
						Invalidate( captured.TabRect );
					}
				}
				else 				
				{
					if( captured.State != TabState.Up )
					{
						captured.State = ( selected == captured ? TabState.Selected : TabState.Up );
						Invalidate( captured.TabRect );
					}
				}
			}

			// track hover
			GTabbedView hovered = null;
			foreach( GTabbedView tab in views )
			{
				if ( tab.TabRect.Contains( e.X, e.Y ) )
				{
					hovered = tab;
					break;
				}
			}

			if( hovered != hover )
			{
				if ( hover != null ) Invalidate( hover.TabRect );
				hover = hovered;
				if ( hover != null ) Invalidate( hover.TabRect );
			}

			base.OnMouseMove (e);
		}

		protected override void OnMouseLeave( EventArgs e)
		{
			if ( hover != null ) 
			{
				Invalidate( hover.TabRect );
				hover = null;
			}
			
			base.OnMouseLeave (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Left && state == States.Capture )
			{
				bool isDown = captured.TabRect.Contains( e.X, e.Y );
				if ( isDown )
				{
					Select( captured, true ); // select might overide this state
				}
				else 				
				{
					captured.State = ( captured == selected ? TabState.Selected : TabState.Up );
				}

				hover = null;
				Invalidate( captured.TabRect );

				captured = null;
				state = States.None;
				Capture = false;
			}

			base.OnMouseUp (e);
		}

		protected Rectangle GetTabsRect()
		{
			if( !tabsVisible )
				return Rectangle.Empty;

			Zone tabBackground = Zone.FindZone(tabzones, "TabBackground");
			if( tabBackground == null )
				return Rectangle.Empty;
			else
				return new Rectangle( 0, 0, this.ClientRectangle.Width, tabBackground.Bounds.Height);
		}

		/// <summary>
		/// Every rect is cleared first, so tabs that no longer fit keep an empty rect and are
		/// neither drawn nor hit. Tabs are laid out left to right at text width plus 2*kPAD. The
		/// loop stops at the first tab that does not intersect the client area, leaving it and all
		/// later tabs empty.
		/// </summary>
		protected void UpdateTabRects()
		{
			foreach ( GTabbedView tab in views )
			{
				tab.TabRect = Rectangle.Empty;
			}

			if(!tabsVisible )
				return;

			int x = 0;

			Rectangle tabRect = GetTabsRect();

			foreach ( GTabbedView tab in views )
			{
				int tabWidth = tab.TextImage.Width + kPAD*2;
				Rectangle tabLoc = new Rectangle( x, tabRect.Top, tabWidth, tabRect.Height );

				if( !UIUtility.Singleton.Intersects( tabLoc, this.ClientRectangle ) )
					break;

				tab.TabRect = tabLoc;
				x += tabWidth;
			}
		}

		/// <summary>
		/// Sits directly below the tab strip, or at the top when tabs are hidden, with the toolbar
		/// skin's height. Empty if a needed zone or the skin is missing.
		/// </summary>
		protected Rectangle GetToolBarRect()
		{
			int offset = 0;

			if(tabsVisible)
			{
				Zone tabBackground = Zone.FindZone(tabzones, "TabBackground");
				if( tabBackground == null )
					return Rectangle.Empty;

				offset = tabBackground.Bounds.Height;
			}

			if ( toolbarskin == null )
				return Rectangle.Empty;

			return new Rectangle( 0, offset, this.ClientRectangle.Width, toolbarskin.Height );
		}

		/// <summary>
		/// The area below the toolbar. It is the whole client area when there is no toolbar rect,
		/// and empty when nothing is left.
		/// </summary>
		protected Rectangle GetViewRect()
		{
			Rectangle tb = GetToolBarRect();

			if(tb.IsEmpty)
				return this.ClientRectangle;

			Rectangle viewArea = new Rectangle( 0, tb.Bottom, this.ClientRectangle.Width, this.ClientRectangle.Height - tb.Bottom );

			if( viewArea.Width <= 0 || viewArea.Height <= 0 )
				return Rectangle.Empty;

			return viewArea;
		}

		/// <summary>
		/// The search flag only marks the search bar as searching; the balls start in either case.
		/// </summary>
		public void BeginBalls( bool search )
		{
			if( search)
			{
				searchbar.SearchStarted = true;
			}
		
			{
				balls.BeginBalls();
			}
		}

		public void EndBalls()
		{
			searchbar.SearchStarted = false;
			balls.EndBalls();
		}

		// Browser methods
		public void Add( GTabbedView v )
		{
			// New views start hidden and are shown only by Select; adding does not select.
			views.Add( v );
			v.View.Visible = false;
			v.View.CreateControl();
			v.View.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.Add( v.View );

			UpdateTabRects(); 
		}

		/// <summary>
		/// Setting true requires a selected view. It passes that view to the search bar if it
		/// implements ISearchBar, otherwise null.
		/// </summary>
		public bool Search
		{
			set
			{
				searchbar.SearchBar = (value ? selected.View as ISearchBar : null );
			}
		}

		/// <summary>
		/// The new view is sized, shown and brought to front before the old one is hidden, so the
		/// area is never blank between steps. The toolbar is then cleared of non-persistent items,
		/// and the tabs and toolbar are repainted synchronously by Update. Only then is
		/// OnTabSelected raised.
		/// </summary>
		public void Select( GTabbedView v, bool fireEvent )
		{
			GTabbedView prevSelected = selected;
		
			if( prevSelected != null )
			{
				prevSelected.State -= TabState.Selected;
				prevSelected.BeforeHide();
			}
        
			selected = v;

			if( selected != null )
			{
				selected.View.Bounds = GetViewRect();
				selected.State = TabState.Selected;
				selected.BeforeShow();
				selected.View.Visible = true;
				selected.View.BringToFront();
			}
			if( prevSelected != null )
			{
				prevSelected.View.Visible = false;
			}
		
			toolbar.ClearExceptPersistent();	

			Invalidate( this.GetTabsRect() );
			Invalidate( this.GetToolBarRect() );
			Update();

			if( fireEvent && bm != null )
				bm(selected);
		}

		/// <summary>
		/// Wraps around: with three views, the one after index 2 is index 0. With nothing selected,
		/// it starts from index 0 and lands on 1. Does nothing with fewer than two views.
		/// </summary>
		public void NextTab( bool fireEvent )
		{
			if( this.views.Count > 1 )
			{
				int index;
				if( selected == null )
					index = 0;
				else
					index = views.IndexOf(selected);
			
				if( index == views.Count-1)
					index = 0;
				else
					++index;

				this.Select( views[index] as GTabbedView, fireEvent);
			}
		}
	
		/// <summary>
		/// Mirror of NextTab: index 0 wraps to the last view, and with nothing selected the last
		/// view is chosen.
		/// </summary>
		public void PreviousTab( bool fireEvent )
		{
			if( this.views.Count > 1 )
			{
				int index;
				if( selected == null )
					index = 0;
				else
					index = views.IndexOf(selected);
			
				if( index == 0 )
					index = views.Count-1;
				else
					--index;

				this.Select( views[index] as GTabbedView, fireEvent);
			}
		}

		/// <summary>
		/// Skipped in the designer. The toolbar runs from x 4 to 4 px short of the search bar, the
		/// balls or the right edge, whichever is first visible. The search bar and balls are
		/// centered vertically in the toolbar rect; for example, top 30, height 40 and a search bar
		/// 29 high give y = 30 + 20 - 14 = 36.
		/// </summary>
		protected void CustomLayout()
		{
			if(this.DesignMode )
				return;

			UpdateTabRects();

			Rectangle tb = GetToolBarRect();

			int width;
			if(searchbar.Visible)
				width = searchbar.Left - 4;
			else if(balls.Visible)
				width = balls.Left - 4;
			else
				width = this.ClientRectangle.Right - 4;

			toolbar.Bounds = new Rectangle( 4, tb.Top, width, tb.Bottom );
			toolbar.Location = new Point( toolbar.Left, tb.Top );

			searchbar.Location = new Point( searchbar.Left, tb.Top + tb.Height/2 - searchbar.Height/2 );			
			balls.Location = new Point( balls.Left, tb.Top + tb.Height/2 - balls.Height/2 );

			if ( selected != null )
			{
				selected.View.Bounds = GetViewRect();
			}
		}
	
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout (e);
			CustomLayout();
		}

		private void searchbar_VisibleChanged(object sender, System.EventArgs e)
		{
			CustomLayout();
		}

		private void InitializeComponent()
		{
			this.toolbar = new Grouper.CustomControls.GToolBar();
			this.searchbar = new Grouper.CustomControls.GSearchBar();
			this.balls = new Grouper.CustomControls.GBalls();
			this.SuspendLayout();
			// 
			// toolbar
			// 
			this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.toolbar.BackColor = System.Drawing.Color.Transparent;
			this.toolbar.Location = new System.Drawing.Point(8, 9);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(368, 34);
			this.toolbar.TabIndex = 0;
			this.toolbar.Text = "";
			// 
			// searchbar
			// 
			this.searchbar.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.searchbar.BackColor = System.Drawing.Color.Transparent;
			this.searchbar.Location = new System.Drawing.Point(407, 5);
			this.searchbar.Name = "searchbar";
			this.searchbar.Size = new System.Drawing.Size(198, 29);
			this.searchbar.TabIndex = 0;
			this.searchbar.Text = "";
			// 
			// balls
			// 
			this.balls.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.balls.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.balls.Location = new System.Drawing.Point(609, 2);
			this.balls.Name = "balls";
			this.balls.PictureID = "ShareWindowToolBckgrnd.png";
			this.balls.Size = new System.Drawing.Size(34, 34);
			this.balls.TabIndex = 1;
			this.balls.Text = "";
			// 
			// GTabbedBrowser
			// 
			this.Controls.Add(this.balls);
			this.Controls.Add(this.searchbar);
			this.Controls.Add(this.toolbar);
			this.Name = "GTabbedBrowser";
			this.Size = new System.Drawing.Size(645, 217);
			this.ResumeLayout(false);

		}
	}
}
