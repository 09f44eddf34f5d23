/*
 * Implements a collapsible group panel whose caption, drawn from a bitmap, toggles between a
 * caption-only height and a height that fits its list of clickable text items, plus a collection
 * type that raises an event when panels are added, inserted or removed. Items come from GUIElement
 * objects; each also adds cloned menu items to a popup menu and a main menu entry. Mouse handlers
 * hit-test the caption strip and the item regions and drive hover, click and expand/collapse
 * through a small state machine in Transition. Layout, height and the SizeChanging event all
 * depend on the caption bitmap's height. Callers can group many changes between BeginUpdate and
 * EndUpdate.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	[Designer(typeof(CollapsingPanelDesigner))]
	public class CollapsingPanel : System.Windows.Forms.UserControl
	{
		//ui
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Full expanded height computed by CalcHeight; -1 until that has run.
		/// </summary>
		private int controlHeight = -1;
		private bool controlExpanded = true;
		/// <summary>
		/// Count of visible items, kept by Add, tr_VisibleChanged and DoLayout.
		/// </summary>
		private int activeItems = 0;


		private const int CaptionIndentX = 4;
		private const int MinimizedCaptionIndentX = 1;
		private const int ItemIndentX = 14;
		private const int ItemOffset = 2;

		private System.Windows.Forms.ContextMenu minimizeMenu;
		private GUIElement captionText;
		private TextRegion captionTextRegion;
		/// <summary>
		/// Item currently drawn with its hover look, or null when the pointer is over no enabled
		/// item.
		/// </summary>
		private TextRegion activeItem;
		
		/// <summary>
		/// Control the popup menu is shown against when the panel is minimized; set through
		/// PopupMenuOwner.
		/// </summary>
		private UIBaseControl minimizeMenuContext;

		private int captionCurveRadius = 7;
		private Color paneColor = Color.FromArgb(249, 249, 249);

		private Bitmap captionBackground = null;

		private TextRegionCollection _trItems = new TextRegionCollection();
		private System.Windows.Forms.MenuItem _mainMenu;

		public event SizeChangingHandler SizeChanging;

		protected virtual void OnSizeChanging(EventArgs e)
		{
			if(SizeChanging != null)
				SizeChanging(this, e);
		}

		public event VisibleChangingHandler VisibleChanging;

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);

			if(VisibleChanging != null)
				VisibleChanging(this, e);
		}

		private BitmapButton openArrow = null;
		private BitmapButton closeArrow = null;

		private GroupState groupState = GroupState.Expanded;

		private string toolTipTextMinimized = null;

		/// <summary>
		/// True while the constructor runs, so DoLayout does not toggle Enabled or expand/collapse
		/// a half-built panel.
		/// </summary>
		private bool inConstructor = false;

		/// <summary>
		/// Set by BeginUpdate: DoLayout is skipped, and CalcHeight does not raise SizeChanging,
		/// until EndUpdate.
		/// </summary>
		private bool accumulateChanges = false;

		/// <summary>
		/// When minimized, clicks open minimizeMenu instead of toggling or clicking items, and
		/// tooltips come from toolTipTextMinimized.
		/// </summary>
		private bool minimized = false;

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			FireMouseUp(e);
		}
		public void FireMouseDown(MouseEventArgs e)
		{
			if(!minimized && e.Y < this.captionBackground.Height)
			{
				closeArrow.Pressed = true;
				openArrow.Pressed = true;
			}
		}
		/// <summary>
		/// A release at exactly Y == caption height falls in neither branch, so it neither toggles
		/// the panel nor clicks an item.
		/// </summary>
		public void FireMouseUp(MouseEventArgs e)
		{
			openArrow.Pressed = false;
			closeArrow.Pressed = false;


			if (!minimized) // When minimized, the panel is not editable!!
			{

				// The caption strip is the top captionBackground.Height pixels; a release there
				// flips between Expanded and Collapsed.
				if(e.Y < this.captionBackground.Height)
				{
					this.ChangeGBSTate();
				}
				else if(e.Y > this.captionBackground.Height)
				{
					foreach(TextRegion tr in _trItems)
					{
						if(tr.Visible && tr.Enabled)
						{
							Rectangle r = tr.ClientRectangle;
					
							// Converts panel coordinates to item-local ones before testing
							// ClientRectangle; e.g. an item at (14, 32) and a click at (20, 40)
							// give (6, 8). Only the first matching item is clicked.
							Point p = new Point(e.X - tr.Location.X, e.Y-tr.Location.Y);
							if(r.Contains(p))
							{		
					
								tr.FireClick();
								break;
							}
						}
					}
				}
			}
			else
			{
				// The menu opens slightly below and right of the cursor, in the owner control's
				// client coordinates.
				Point p = minimizeMenuContext.PointToClient(new Point(Cursor.Position.X + 8, Cursor.Position.Y + 4));
				minimizeMenu.Show(minimizeMenuContext, p);
			}

		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			FireMouseMove(e);
		}


		/// <summary>
		/// Tracks hover: the caption gives a hand cursor and the arrows' Inside look; over an
		/// enabled item that item becomes activeItem and the panel repaints, over a disabled item
		/// the highlight is cleared but the hand cursor still shows. If no visible item is hit, any
		/// previous highlight is removed at the end.
		/// </summary>
		public void FireMouseMove(MouseEventArgs e)
		{
			bool found = false;

			if(e.Y < this.captionBackground.Height)
			{
				Cursor.Current = Cursors.Hand;
				this.openArrow.Inside = true;
				this.closeArrow.Inside = true;			
			}
			else
			{
				Cursor.Current = Cursors.Default;
				this.openArrow.Inside = false;
				this.closeArrow.Inside = false;
				foreach(TextRegion tr in _trItems)
				{
									
					if(tr.Visible)
					{
						Rectangle r = tr.ClientRectangle;
						Point p = new Point(e.X - tr.Location.X, e.Y-tr.Location.Y);
						if(r.Contains(p))
						{	
							found = true;
							if(tr.Enabled)
							{
								if(activeItem != tr)
								{
									if(activeItem != null) activeItem.MouseIn = false;
							
									activeItem = tr;
									activeItem.MouseIn = true;
							
									this.Invalidate();
								}
							}
							else
							{
								if(activeItem != null)
									activeItem.MouseIn = false;

								activeItem = null;
							}
						
							Cursor.Current = Cursors.Hand;
							break;
						}
					}
				}
			}


			if(!found && activeItem != null)
			{
				activeItem.MouseIn = false;
				activeItem = null;
			}
		}

		public void FireMouseLeave(EventArgs e)
		{
			Cursor.Current = Cursors.Default;
			this.openArrow.Inside = false;
			this.closeArrow.Inside = false;
							
			if(activeItem != null)
			{
				activeItem.MouseIn = false;		
				activeItem = null;
			}		
	
			this.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			FireMouseLeave(e);
		}

		/// <summary>
		/// Stacks visible items below the caption at x = ItemIndentX; with caption height H the
		/// first goes to (14, H + 2) and the next to (14, H + 2 + first item's height). Hidden
		/// items keep their old location and are skipped.
		/// </summary>
		protected void DoLayout()
		{
			if(accumulateChanges == false)
			{
				activeItems = 0;

				//we assume that the image is at 0,0... imposed limitation
				Point itemPoint = new Point(ItemIndentX, this.captionBackground.Height + ItemOffset);

				foreach (TextRegion tr in _trItems)
				{
					if(tr.Visible)
					{
						activeItems++;

						tr.Location = itemPoint;				
						itemPoint.Y += tr.Height;
					}
				}

				if (!inConstructor)
				{
					// Outside construction, and only when not minimized, a panel with no visible
					// items is disabled and collapsed; once an item is visible again it is
					// re-enabled and expanded. Nothing happens if Enabled already matches.
					bool state = (activeItems == 0) ? false : true;

					if (!this.minimized && this.Enabled != state)
					{
						this.Enabled = state;

						if (!this.Enabled)
							this.Collapse();
						else
							this.Expand();

					}// end if        
				} // end if

			} // end if
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout (levent);

			this.DoLayout();
		}

		protected void DrawBackground(PaintEventArgs pevent)
		{


			// The caption bitmap is drawn at (0, 0), which is why layout and hit-testing treat the
			// top captionBackground.Height pixels as the caption.
			if(!this.minimized)
				pevent.Graphics.DrawImage(this.captionBackground, 0, 0);

			//fill the remaining space with a solid color 
			if(Height > this.captionBackground.Height)
			{
				
				int controlWidth = this.Width; 
				
				if (this.captionBackground != null) 
					controlWidth = this.captionBackground.Width;
				

				// Fills the area below the caption with paneColor, 1 pixel in from the left and 4
				// narrower than the caption bitmap.
				Rectangle topBoundedShadow = new Rectangle(1, captionBackground.Height, 
					controlWidth - 4, this.Height - captionBackground.Height);

				SolidBrush sb = new SolidBrush(this.paneColor);

				pevent.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				pevent.Graphics.FillRectangle(sb, topBoundedShadow);

				sb.Dispose();			
			}

		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e);
		}	

		/// <summary>
		/// Left empty: DrawBackground does all background painting inside OnPaint, matching the
		/// AllPaintingInWmPaint style set in the constructor.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		/// <summary>
		/// Each element is drawn at its own Location by restoring the saved transform before each
		/// translation, so offsets do not add up; caption, arrow, then the visible items are drawn
		/// in that order.
		/// </summary>
		public void Draw(PaintEventArgs e)
		{
			DrawBackground(e);
			
			//Draw the caption			
			using(System.Drawing.Drawing2D.Matrix mOrig = e.Graphics.Transform)
			{
				e.Graphics.TranslateTransform(captionTextRegion.Location.X, captionTextRegion.Location.Y);
				captionTextRegion.Draw(e);


				if(this.openArrow.Visible)
				{
					e.Graphics.Transform = mOrig;
					e.Graphics.TranslateTransform(openArrow.Location.X, openArrow.Location.Y);
					openArrow.Draw(e);
				}

				if(this.closeArrow.Visible)
				{
					e.Graphics.Transform = mOrig;
					e.Graphics.TranslateTransform(closeArrow.Location.X, closeArrow.Location.Y);
					closeArrow.Draw(e);
				}

				foreach(TextRegion tr in this._trItems)
				{
					if(tr.Visible)
					{				
						e.Graphics.Transform = mOrig;
						e.Graphics.TranslateTransform(tr.Location.X, tr.Location.Y);
						tr.Draw(e);
					}
				}
			}
		}

		[
		DefaultValue(true),	
		Category("Appearance"),
		Description("Determines if the group is expanded by default at runtime.")
		]
		public bool ControlInitiallyExpanded
		{
			get
			{
				return controlExpanded;
			}
			// Only stores the flag and recalculates height; it does not change groupState. In
			// design mode the height is left alone.
			set
			{
				controlExpanded = value;
				
				if (!this.DesignMode)
				{
					CalcHeight();
					this.Invalidate(true);
				}
			}
		}		

		/// <summary>
		/// Returns the single minimized tooltip when minimized, otherwise the tooltip of the first
		/// visible item under p (disabled items included), or null.
		/// </summary>
		public string ToolTipTextAt(Point p)
		{
			if(minimized)
				return this.toolTipTextMinimized;
			
			foreach(TextRegion tr in _trItems)
			{
				if(tr.Visible)
				{
					Rectangle r = tr.ClientRectangle;
					Point pnt = new Point(p.X - tr.Location.X, p.Y-tr.Location.Y);
					if(r.Contains(pnt))
					{	
						return tr.TooltipText;
					}
				}
			}
			return null;
		}

		public string ToolTipTextMinimized
		{
			set{this.toolTipTextMinimized = value;}
		}
	
		[
		Category("Appearance"),
		Description("Determines the radius of the curves at the top-left and top-right of the control caption."),
		DefaultValue(7)				
		]
		public int CaptionCurveRadius
		{
			get
			{
				return captionCurveRadius;
			}
			set
			{
				captionCurveRadius = value;
				this.Invalidate();
			}
		}

		[
		Category("Appearance"),
		Description("Determines the color of the pane fill.")
		]
		public System.Drawing.Color PaneColor
		{
			get
			{
				return paneColor;
			}
			set
			{
				this.paneColor = value;
				this.Invalidate();
			}
		}

		[Description("The text contained in the caption.")]
		[Category("Appearance")]
		public string CaptionText
		{
			get
			{
				return this.captionText.Text;
			}
			set
			{
				this.captionText.Text = value;
				this.Invalidate();
			}
		}

		[Category("Appearance")]
		[Description("The image contained in the caption.")]
		[System.ComponentModel.Editor(typeof(PictureIDEditor), typeof(UITypeEditor))]
		public string CaptionImageID
		{
			get
			{
				return this.captionText.TextRegionPictureID;
			}
			set
			{
				this.captionText.TextRegionPictureID = value;
				this.Invalidate();
			}
		}		

		/// <summary>
		/// The same GUIElement yields a styled text region in the panel and a cloned menu item in
		/// both the popup menu and the main menu entry.
		/// </summary>
		public void Add(GUIElement gui)
		{
			Add(MakeTextRegion(gui));
			this.minimizeMenu.MenuItems.Add(gui.GetClonedMenuItem());
			_mainMenu.MenuItems.Add(gui.GetClonedMenuItem());
		}

		/// <summary>
		/// Applies the item style. If creating the 11-pixel Arial font throws, the panel's own Font
		/// is used.
		/// </summary>
		private TextRegion MakeTextRegion(GUIElement gui)
		{
			TextRegion tr = gui.GetTextRegion();

			BriraRex.Core.App.FixFPU();
			
			try
			{
				tr.Font = new Font(
					"Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel, 0);  
			}
			catch(Exception)
			{
				tr.Font = this.Font;
			}

			
			tr.ImageBorder = 4;
			tr.ImageSize = new Size(0, 0);
			tr.Location = new Point(0,0);
			tr.BackColor = Color.Transparent;
			tr.TextColor = UIPalette.Singleton.ItemTextBrush.Color;
			tr.TextColorDisabled = Color.DarkGray;
			tr.TextColorHover = UIPalette.Singleton.ItemTextBrush.Color;
			tr.TextColorShadow = Color.FromArgb(64, 0, 0, 0);
			tr.TextColorShadowHover = Color.FromArgb(64, 0, 0, 0);
			tr.HAlign = StringAlignment.Near;
			tr.VAlign = StringAlignment.Center;
			tr.RollOver = true;

			return tr;
		}
		/// <summary>
		/// Counting here and subscribing to VisibleChanged keep activeItems and the height current
		/// when an item is later shown or hidden.
		/// </summary>
		private void Add(TextRegion tr)
		{
			_trItems.Add(tr);
			if(tr.Visible)
				activeItems++;
			tr.VisibleChanged += new EventHandler(tr_VisibleChanged);
		}

		public MenuItem MainMenuItem
		{
			get
			{
				return this._mainMenu;
			}
		}

		public UIBaseControl PopupMenuOwner
		{
			set{this.minimizeMenuContext = value;}
		}


		/// <summary>
		/// Order matters: the caption bitmap is loaded first because sizes and hit-testing read its
		/// height, and captionText must exist before its menu item and text region are taken. At
		/// this point ControlInitiallyExpanded still holds its default true, so the panel starts in
		/// Expanding and Transition moves it to Expanded.
		/// </summary>
		public CollapsingPanel()
		{
			BriraRex.Core.App.FixFPU();

			inConstructor = true;

			captionBackground = Resources.Manager.GetBitmap("LTBbackground.png");			

			openArrow = new BitmapButton();
			closeArrow = new BitmapButton();
			
			// Both arrows share one position; Transition shows only one of them at a time.
			this.openArrow.Location = new System.Drawing.Point(106, 6);
			this.openArrow.Visible = true;
			this.openArrow.PictureID = "LTBarrowExpand.png";
			this.openArrow.BackColor = Color.Transparent;			
			this.openArrow.Name = "browseButton";
			this.openArrow.Size = new System.Drawing.Size(ItemIndentX, ItemIndentX);
			this.openArrow.TabIndex = 1;
			this.openArrow.UserClicked += new EventHandler(captionClickHandler);

			this.closeArrow.PictureID = "LTBarrowClose.png";
			this.closeArrow.Location = new System.Drawing.Point(106, 6);
			this.closeArrow.Visible = true;
			this.closeArrow.BackColor = Color.Transparent;			
			this.closeArrow.Name = "browseButton";
			this.closeArrow.Size = new System.Drawing.Size(ItemIndentX, ItemIndentX);
			this.closeArrow.TabIndex = 1;
			this.closeArrow.UserClicked += new EventHandler(captionClickHandler);

			this.captionText = new GUIElement();
			this.captionText.Description = null;
			this.captionText.ImageBorder = 0;
			this.captionText.Region = null;
			this.captionText.RollOver = false;
			this.captionText.TextRegionSize = new System.Drawing.Size(0, 0);
			this.captionText.TopLevelMenuItem = true;
			this.captionText.ElementClicked+=new Grouper.CustomControls.GUIElement.ClickDelegate(captionClickHandler);
			this.captionText.IsTextBitmapped = true;

			this._mainMenu = captionText.GetMenuItem();

			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			
			this.SetStyle(ControlStyles.ResizeRedraw, true);			
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.ContainerControl, true);
			// Setting a transparent BackColor requires the SupportsTransparentBackColor style, so
			// the styles are set first.
			this.BackColor = System.Drawing.Color.Transparent;

			this.captionTextRegion = this.captionText.GetTextRegion();
			this.captionTextRegion.Size = new System.Drawing.Size(this.captionBackground.Width, this.captionBackground.Height);
			this.captionTextRegion.HAlign = StringAlignment.Near;
			this.captionTextRegion.VAlign = StringAlignment.Center;
			this.captionTextRegion.Location = new System.Drawing.Point(4, 0);
			this.captionTextRegion.Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.captionTextRegion.HoverFont = new System.Drawing.Font("Arial", 12, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.captionTextRegion.TextColor = Color.White;
			this.captionTextRegion.TextColorHover = Color.White;
			this.captionTextRegion.TextColorShadow = Color.FromArgb(0, ItemIndentX, 128);
			this.captionTextRegion.TextColorShadowHover = Color.FromArgb(0, ItemIndentX, 128);

			
			
			// Any change to the item list recalculates the height and repaints.
			this._trItems.CollectionUpdated += new CollectionUpdatedEventHandler(_trItems_CollectionUpdated);
			
			this.groupState = this.ControlInitiallyExpanded ? GroupState.Expanding : GroupState.Collapsing;
			
			Transition();

			inConstructor = false;
		}

		#region Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.minimizeMenu = new System.Windows.Forms.ContextMenu();
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Name = "CollapsingPanel";	
		}

		#endregion

		/// <summary>
		/// Expanding and Collapsing are passed to Transition, which replaces them with Expanded or
		/// Collapsed.
		/// </summary>
		private enum GroupState
		{
			Expanding = 0,
			Expanded  = 1,
			Collapsing = 2,
			Collapsed = 3
		}

		private GroupState preMinimizeState;

		/// <summary>
		/// Applies a pending Expanding or Collapsing state: it sets the height, swaps the visible
		/// arrow and makes item ForeColor opaque (alpha 255) or fully transparent (alpha 0).
		/// SizeChanging is raised and the panel repaints in every case, even when no transition was
		/// pending.
		/// </summary>
		private void Transition()
		{
			switch(this.groupState)
			{
				case GroupState.Expanding:
					//if the height of the control is already set, this can cause some issues
					//such as the expansion to the full height without an animation.
					this.Height = this.controlHeight;
					this.groupState = GroupState.Expanded;

					openArrow.Visible = false;
					closeArrow.Visible = true;

					foreach(TextRegion tr in this._trItems)
					{
						tr.ForeColor = Color.FromArgb(255, tr.ForeColor);
					}
					

					break;
				case GroupState.Collapsing:
					this.Height = this.captionBackground.Height;
					this.groupState = GroupState.Collapsed;

					openArrow.Visible = true;
					closeArrow.Visible = false;
					
					foreach(TextRegion tr in this._trItems)
					{						
						tr.ForeColor = Color.FromArgb(0, tr.ForeColor);
					}
					break;
			}

			OnSizeChanging(new EventArgs());
			
			this.Invalidate();
		}

		/// <summary>
		/// Expanded height is the caption height plus 4 once the first visible item is met, plus
		/// each visible item's height; with a 30-pixel caption and two 20-pixel items it is 30 + 4
		/// + 20 + 20 = 74.
		/// </summary>
		private void CalcHeight()
		{
			this.controlHeight = this.captionBackground.Height;
			
			foreach(TextRegion tr in this._trItems)
			{
				if(tr.Visible)
				{
					if(this.controlHeight == captionBackground.Height) this.controlHeight+=4;
					this.controlHeight += tr.Height;		
				}
			}

			if (this.groupState == GroupState.Collapsed && !this.DesignMode)
			{
				this.Height = this.captionBackground.Height;
			}

			// The new height is applied only when Expanded; SizeChanging is held back during
			// BeginUpdate/EndUpdate.
			if (this.groupState == GroupState.Expanded && this.Height != this.controlHeight)
			{
				this.Height = this.controlHeight;
				if (!this.accumulateChanges)
					OnSizeChanging(new EventArgs());
			}
		}

		public void BeginUpdate()
		{
			this.accumulateChanges = true;
		}

		/// <summary>
		/// Raises SizeChanging once for the whole batch, then runs the layout skipped while
		/// accumulating.
		/// </summary>
		public void EndUpdate()
		{
			this.accumulateChanges = false;
			OnSizeChanging(EventArgs.Empty);
			DoLayout();
		}

		private void _trItems_CollectionUpdated(object sender, EventArgs e)
		{
			CalcHeight();
			Invalidate();
		}
		
		private void ChangeGBSTate()
		{
			
			if(!minimized)
			{	
				if(this.groupState == GroupState.Expanded)
					this.Collapse();
				else
					this.Expand();
			}
		}
	
		/// <summary>
		/// Acts only from Expanded; calls in any other state are ignored. Expand likewise acts only
		/// from Collapsed.
		/// </summary>
		public void Collapse()
		{
			if(this.groupState == GroupState.Expanded)
			{		
				this.groupState = GroupState.Collapsing;	
				this.Transition();
			}
		}

		public void Expand()
		{
			if(this.groupState == GroupState.Collapsed)
			{		
				this.groupState = GroupState.Expanding;	
				this.Transition();
			}
		}

		/// <summary>
		/// Records the state before collapsing so Maximize can restore it, and shifts the caption
		/// text to x = 1.
		/// </summary>
		public void Minimize()
		{
			this.minimized = true;			
			this.preMinimizeState = this.groupState;
			this.captionTextRegion.Location = new Point(1, 0);

			this.Collapse();
		}

		public void Maximize()
		{
			this.minimized = false;
			this.captionTextRegion.Location = new Point(4, 0);

			// Expands again only if the panel was expanded or expanding before Minimize.
			if(this.preMinimizeState == GroupState.Expanded || this.preMinimizeState == GroupState.Expanding)
				this.Expand();
		}

		/// <summary>
		/// Keeps activeItems in step with an item's visibility and resizes to match.
		/// </summary>
		private void tr_VisibleChanged(object sender, EventArgs e)
		{
			if((sender as TextRegion).Visible)
				this.activeItems++;
			else
				this.activeItems--;

			CalcHeight();
		}	

		private void captionClickHandler(object sender, EventArgs e)
		{
			if (!this.minimized)
				ChangeGBSTate();
		}		
	}//class

	/// <summary>
	/// Typed wrapper over CollectionBase whose Add, AddRange, Insert and Remove raise
	/// CollectionUpdated after changing the list; members inherited from CollectionBase such as
	/// Clear and RemoveAt do not raise it.
	/// </summary>
	public class CollapsingPanelCollection : System.Collections.CollectionBase, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		public event CollectionUpdatedEventHandler CollectionUpdated;

		public CollapsingPanel this [ int index ]
		{
			get
			{
				return (CollapsingPanel) List[index];
			}
		}

		/// <summary>
		/// Raises CollectionUpdated once after adding all items, not once per item.
		/// </summary>
		public void AddRange(CollapsingPanel[] items)
		{
			foreach(CollapsingPanel item in items)
				List.Add(item);

			OnCollectionUpdated(new EventArgs());
		}

		public void Add( CollapsingPanel item )
		{								
			List.Add( item );
			
			OnCollectionUpdated(new EventArgs());
		}

		public void Insert( int index, CollapsingPanel item )
		{
			List.Insert( index, item );					
			OnCollectionUpdated(new EventArgs());
		}

		public void CopyTo( CollapsingPanel[] array, int index )
		{
			( (System.Collections.ICollection)List ).CopyTo( array, index );
		}

		public int IndexOf( CollapsingPanel item )
		{
			return List.IndexOf( item );
		}

		public void Remove( CollapsingPanel value )
		{
			List.Remove( value );


			OnCollectionUpdated(new EventArgs());
		}

		public bool Contains( CollapsingPanel  value )
		{
			return List.Contains( value );
		}

		protected virtual void OnCollectionUpdated( EventArgs e )
		{
			if( CollectionUpdated != null )
				CollectionUpdated( this, e );
		}				

	}//class
}
