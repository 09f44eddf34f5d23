/*
 * Draws and drives a custom scroll bar made of two end arrows, a thumb sized from VisibleRange
 * against Maximum−Minimum, and page areas on either side of the thumb. Each part is painted from
 * per-state images read from a layout file chosen by orientation. Every property or size change
 * runs ClampRange and then RecalcuateRegions, which rebuilds the regions rectangles. Painting and
 * mouse hit-testing both read those rectangles. Mouse movement sets a hover, down or disabled
 * state per region and repaints only regions whose state changed. The repeat timer steps Value
 * while the pressed region stays under the cursor, and dragging the thumb turns its pixel position
 * back into Value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Grouper.CustomControls
{
	public partial class GScroll : UIBaseControl, IMouseWheelConsumer
	{
		/// <summary>
		/// Length in pixels of each end arrow along the scroll axis; the track between the arrows
		/// is the control's length minus twice this.
		/// </summary>
		protected const int kTHUMBSIZE = 9;
		/// <summary>
		/// Smallest thumb length, and also the room beyond both arrows that the control needs
		/// before any thumb is laid out or read back.
		/// </summary>
		protected const int kWIDGET_MIN = 12;
		protected const int kWIDGET_TWEAK = 8;
		/// <summary>
		/// Repeat intervals in milliseconds: the first repeat waits 400, and later repeats come
		/// every 50.
		/// </summary>
		protected const int kINITIAL_TIMER = 400;
		protected const int kSUBSEQUENT_TIMER = 50;

		public delegate void OnValueChanged(object sender, int newValue);
		public delegate void OnEndMouse();
		[Category("Grouper")]
		[Description("Whenever the user completes a drag or hold using the mouse")]
		[DefaultValue(null)]
		public event OnEndMouse EndMouse;
		/// <summary>
		/// Backing delegate for valueChanged; the setters invoke it directly, and only when the
		/// clamped value actually moved.
		/// </summary>
		private OnValueChanged valueChangedHandler;
		[Category("Grouper")]
		[Description("Value was changed including programmatic changes.")]
		[DefaultValue(null)]
		public event OnValueChanged valueChanged
		{
			add
			{
				valueChangedHandler += value;
			}
			remove
			{
				valueChangedHandler -= value;
			}
		}

		public enum Orientation
		{
			Vertical,
			Horizontal
		}
		/// <summary>
		/// These values double as indices into regions and regionStates, so their order must match
		/// those arrays; None is the last slot and is kept empty.
		/// </summary>
		protected enum ScrollRegion
		{
			ThumbMin, ThumbMax, Widget, PageMin, PageMax, None
		}
		/// <summary>
		/// These values are the first index into images and must stay in step with the prefix
		/// switch in CreateImages.
		/// </summary>
		protected enum RegionStates
		{
			None, Hover, Down, Disabled
		}
		/// <summary>
		/// These values are the second index into images, matched one to one by the suffix switch
		/// in CreateImages.
		/// </summary>
		protected enum ScrollImage
		{
			ThumbMin, ThumbMax, PageTile, ThumbMinCap, ThumbTile, ThumbMaxCap, ThumbGrip
		}
		
		[BrowsableAttribute(true)]
		[Description("Orientation of scroller")]
		[Category("Grouper")]
		public Orientation Orient
		{
			get { return orient;}
			set
			{
				if ( orient != value )
				{
					// The layout file differs per orientation, so the images are reloaded before
					// the regions are recomputed for the new axis.
					orient = value;
					CreateImages();
					RecalcuateRegions();
					Invalidate( true );
				}
			}
		}

		[Browsable(true)]
		[Category("Grouper")]
		[Description("Minimum value of scroll bar. Must be <= Maximum")]
		public int Minimum
		{
			get { return minimum; }
			set 
			{
				if ( minimum != value )
				{
					// The old value is remembered so the event fires only if ClampRange moved it;
					// raising Minimum to 30 while Value is 10 clamps Value to 30 and raises
					// valueChanged with 30.
					int oldVal = val;
					minimum = value;
					// If the new minimum exceeds Maximum, both collapse: Minimum 150 with Maximum
					// 100 gives minimum = maximum = 100.
					ClampRange();
					RecalcuateRegions();
					Invalidate( true );
					if ( val != oldVal )
						if (valueChangedHandler != null)
						{
							valueChangedHandler(this, val);
						}
				}

			}
		}

		[Browsable(true)]
		[Category("Grouper")]
		[Description("Maxmimum value of scroll bar. Must be >= Minimum")]
		public int Maximum
		{
			get { return maximum; }
			set 
			{
				if ( maximum != value )
				{
					// Same pattern as Minimum; lowering Maximum below Minimum pulls Minimum down
					// to the same number.
					int oldVal = val;
					maximum = value;
					ClampRange();
					RecalcuateRegions();
					Invalidate( true );
					if ( val != oldVal )
						if (valueChangedHandler != null)
						{
							valueChangedHandler(this, val);
						}
				}
			}
		}

		[Category("Grouper")]
		[Description("Small Change value")]
		[Browsable(true)]
		public int SmallChange
		{
			get { return smallChange; }
			set 
			{
				if ( smallChange != value )
				{
					// A negative input is stored as its magnitude, and ClampRange then raises 0 to
					// 1.
					smallChange = System.Math.Abs( value );
					ClampRange();
					RecalcuateRegions();
					Invalidate( true );
				}
			}
		}

		[Category("Grouper")]
		[Description("Small Change value")]
		[Browsable(true)]
		public int LargeChange
		{
			get { return largeChange; }
			set 
			{ 
				if ( largeChange != value )
				{
					// Also stored as its magnitude; ClampRange caps it at Maximum−Minimum and
					// floors it at 1, so on a range of 0 a page step is 1.
					largeChange = System.Math.Abs( value );
					ClampRange();
					RecalcuateRegions();
					Invalidate( true );
				}
			}
		}

		[Category("Grouper")]
		[Description("Value")]
		[Browsable(true)]
		public int Value
		{
			get { return val; }
			set 
			{
				// Regions are recomputed and redrawn on every set, even an unchanged one, but
				// valueChanged fires only when the clamped value differs from the old one.
				int oldVal = val;
				val = value;
				ClampRange();
				RecalcuateRegions();
				Invalidate( true );
				if ( val != oldVal )
					if (valueChangedHandler != null)
					{
						valueChangedHandler(this, val);
					}
			}
		}

		/// <summary>
		/// Clamps and redraws exactly like the Value setter but never raises valueChanged, so
		/// handlers are not notified of this change.
		/// </summary>
		public void SetValue(int v)
		{
			val = v;
			ClampRange();
			RecalcuateRegions();
			Invalidate( true );
		}

		/// <summary>
		/// Returns 0 while hidden, so a hidden bar adds nothing to sums built from these sizes.
		/// </summary>
		public int mWidth
		{
			get
			{
				if ( Visible )
				{
					return Width;
				}
				return 0;
			}
		}

		public int mHeight
		{
			get
			{
				if ( Visible )
				{
					return Height;
				}
				return 0;
			}
		}
		
		/// <summary>
		/// Don't set the value of rangeVisible directly
		/// outside of this class. Use the property VisibleRange instead
		/// </summary>
		private int rangeVisible = 100;
		/// <summary>
		/// The visible span in value units, used only to size the thumb; it is not clamped, and a
		/// value of 0 or less makes the thumb fill the whole track.
		/// </summary>
		public int VisibleRange
		{
			get { return rangeVisible; } 
			set
			{
				if ( rangeVisible != value )
				{
					rangeVisible = value;
					RecalcuateRegions();
					Invalidate( true );
				}
			}
		}

		protected Orientation orient = Orientation.Vertical;
		protected int minimum = 0;
		protected int maximum = 100;
		protected int smallChange = 1;
		protected int largeChange = 10;
		protected int val = 0;
		// Min, Max, Widget, PageUp, PageDown
		protected System.Drawing.Rectangle[] regions = new Rectangle[6];
		/// <summary>
		/// Holds one state per ScrollRegion; the paint methods use it to pick the image row for
		/// each region.
		/// </summary>
		protected RegionStates[] regionStates = new RegionStates[6];
		/// <summary>
		/// Indexed as [RegionStates, ScrollImage], giving 4 states by 7 image kinds; CreateImages
		/// fills it and DisposeImages empties it.
		/// </summary>
		protected Image[,] images = 
			new System.Drawing.Image[4,7];
		protected System.Drawing.Bitmap image;
		protected System.Collections.ArrayList zones;

		/// <summary>
		/// The region of the active press. None switches OnMouseMove to hover tracking and lets the
		/// mouse wheel act.
		/// </summary>
		private ScrollRegion clickRegion = ScrollRegion.None;
		/// <summary>
		/// When true, CalculateWidgetSizeAndLocation keeps the thumb's current rectangle instead of
		/// deriving it from Value.
		/// </summary>
		private bool useExistingWidget = false;
		/// <summary>
		/// The cursor's offset inside the thumb, subtracted during a drag so the thumb's edge does
		/// not jump under the cursor.
		/// </summary>
		private System.Drawing.Point widgetDragOffset;

		#region Constructor
		public GScroll()
		{
			// Opaque together with the empty OnPaintBackground means the control draws its own
			// pixels. ResizeRedraw is off because OnSizeChanged recomputes the regions and
			// invalidates the control itself.
			this.SetStyle( ControlStyles.Opaque, true );
			this.SetStyle( ControlStyles.Selectable, false );
			this.SetStyle( ControlStyles.ContainerControl, false );
			this.SetStyle( ControlStyles.SupportsTransparentBackColor, false );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.UserMouse, true );
			this.SetStyle( ControlStyles.ResizeRedraw, false );
			this.SetStyle( ControlStyles.DoubleBuffer, true );
		
			// Creates repeatTimer and wires its Tick event to OnAutoRepeatTimer; EndDrag and
			// StartAutoRepeatTimer rely on the timer.
			InitializeComponent();

			// Images load for the default vertical orientation; setting Orient later reloads them.
			CreateImages();
		}

		#endregion

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Frees the per-state images and the bitmap read from the layout file.
				DisposeImages();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Event Overrides
		/// <summary>
		/// Left empty so no background is erased before OnPaint draws the regions.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		/// <summary>
		/// Arrows and page areas are painted first and the thumb last, so the thumb's caps and grip
		/// sit on top.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			//other general painting for all states
			PaintThumbMin(e.Graphics);
			PaintThumbMax(e.Graphics);
			PaintPageMin(e.Graphics);
			PaintPageMax(e.Graphics);
			PaintWidget(e.Graphics);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// The regions depend on Width and Height, so they are rebuilt before the invalidate
			// that repaints them.
			RecalcuateRegions();
			Invalidate( true );
			base.OnSizeChanged (e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			// Disabled is applied to every slot, including None. On re-enable, the region under
			// the cursor is read back so hover shows without waiting for a mouse move.
			if ( !Enabled )
			{
				// change all of our states to disabled
				for ( int i = 0; i < regionStates.Length; i++ )
				{
					SetRegionState( (ScrollRegion)i, RegionStates.Disabled );
				}
			}
			else
			{
				// change all of our states back to normal
				for ( int i = 0; i < regionStates.Length; i++ )
				{
					SetRegionState( (ScrollRegion)i, RegionStates.None );
				}
		
				// get the current position of the mouse so we can track Hover
				Point coords = this.PointToClient( 
					new Point( Cursor.Position.X, Cursor.Position.Y ) );
				SetRegionState( RegionFromPoint( coords.X, coords.Y), RegionStates.Hover );

			}
			Invalidate( true );
		}


		protected override void OnMouseMove(MouseEventArgs e)
		{
			ScrollRegion r = RegionFromPoint( e.X, e.Y );

			// if we haven't clicked, then we are just hovering
			if ( clickRegion == ScrollRegion.None )
			{
				// Every state is cleared, then the region under the cursor is marked.
				// SetRegionState invalidates only slots whose state changed, so moving within one
				// region repaints nothing.
				for ( int i = 0; i < regionStates.Length; i++ )
				{
					SetRegionState( (ScrollRegion)i, RegionStates.None );
				}
				SetRegionState( r, RegionStates.Hover );
			}
				// else if we are dragging the widget
			else if ( clickRegion == ScrollRegion.Widget )
			{
				// When the cursor strays off the thumb, the thumb is drawn in its normal state,
				// but the drag still follows the cursor.
				bool down = (clickRegion == r);
				SetRegionState( clickRegion, down ? RegionStates.Down:RegionStates.None );

				switch(clickRegion)
				{
					case ScrollRegion.Widget:
					{
						int newY = 0;
						int newX = 0;
						switch( orient )
						{
							case Orientation.Vertical:
								newY = e.Y - widgetDragOffset.Y;
								// 9 equals kTHUMBSIZE, so the thumb's start stays between the end
								// of the min arrow and Height−9−thumb length; with Height 118 and
								// a 50 px thumb, Y stays within 9..59.
								newY = System.Math.Max(9, newY);
								newY = System.Math.Min(Height-9-regions[(int)ScrollRegion.Widget].Height, newY);
								break;
							case Orientation.Horizontal:
								newX = e.X - widgetDragOffset.X;
								newX = System.Math.Max(9, newX);
								newX = System.Math.Min(Width-9-regions[(int)ScrollRegion.Widget].Width, newX );
								break;
						}
						
						// Both the old and the new rectangle are invalidated, so the vacated
						// pixels and the newly covered pixels repaint.
						Invalidate( regions[(int)ScrollRegion.Widget] );
						regions[(int)ScrollRegion.Widget].Location = new Point( newX, newY );
						Invalidate( regions[(int)ScrollRegion.Widget] );

						// Keeps the dragged pixel position, because the Value setter calls
						// RecalcuateRegions, which would otherwise snap the thumb to the rounded
						// value's spot. The flag is cleared right after, so later layouts derive
						// from Value again.
						useExistingWidget = true;
						SetValueFromWidget();
						useExistingWidget = false;

						break;
					}
				}
			}

			// Paints the invalidated areas now instead of waiting for the next paint message.
			Update();
			
			base.OnMouseMove (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Captured before EndDrag resets clickRegion, so EndMouse fires only when a press was
			// in progress and the control has a parent.
			ScrollRegion lastReg = clickRegion;
			if ( e.Button == MouseButtons.Left )
			{
				EndDrag();

			}
			
			if( lastReg != ScrollRegion.None && EndMouse != null && Parent != null )
			{
				EndMouse();
			}

			base.OnMouseUp (e);
		}

		/// <summary>
		/// Ends any press by clearing all states, stopping the repeat timer and restoring hover
		/// under the cursor. It does nothing when no press is active, so both mouse-up and focus
		/// loss can call it.
		/// </summary>
		protected void EndDrag()
		{
			if ( clickRegion != ScrollRegion.None )
			{
				for ( int i = 0; i < regionStates.Length; i++ )
				{
					SetRegionState( (ScrollRegion)i, RegionStates.None );
				}

				clickRegion = ScrollRegion.None;

				repeatTimer.Enabled = false;

				// get the current position of the mouse so we can track Hover
				Point coords = this.PointToClient( 
					new Point( Cursor.Position.X, Cursor.Position.Y ) );
				SetRegionState( RegionFromPoint( coords.X, coords.Y ), RegionStates.Hover );

				Update();
				
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Clears hover when the cursor leaves, and hands back the wheel target taken in
			// OnMouseEnter.
			for ( int i = 0; i < regions.Length; i++ )
			{
				SetRegionState( (ScrollRegion)i, RegionStates.None );
			}

			Update();
			MouseWheelTracker.Singleton.SetMouseWheel( null );
			base.OnMouseLeave (e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Makes this control the shared tracker's wheel target while the cursor is over it.
			MouseWheelTracker.Singleton.SetMouseWheel( this );
			base.OnMouseEnter (e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			EndDrag();
			base.OnLostFocus (e);
		}
		#endregion

		#region AutoRepeatStuff
		/// <summary>
		/// The first repeat waits kINITIAL_TIMER; OnAutoRepeatTimer then shortens the interval.
		/// </summary>
		protected void StartAutoRepeatTimer()
		{
			repeatTimer.Interval = kINITIAL_TIMER;
			repeatTimer.Enabled = true;
		}

		private void OnAutoRepeatTimer( object sender, System.EventArgs e )
		{
			// Later ticks come every kSUBSEQUENT_TIMER ms until EndDrag disables the timer.
			repeatTimer.Interval = kSUBSEQUENT_TIMER;
			
			// get the current position of the mouse so we can track Hover
			Point coords = this.PointToClient( 
				new Point( Cursor.Position.X, Cursor.Position.Y ) );

			ScrollRegion r = RegionFromPoint( coords.X, coords.Y );

			// Steps only while the cursor is still over the pressed region. Moving off pauses the
			// stepping without stopping the timer, and moving back resumes it. Going through Value
			// clamps the result and raises valueChanged; the thumb has no case here, so it never
			// steps.
			if ( r == clickRegion )
			{
				SetRegionState( clickRegion, RegionStates.Down );
				switch(clickRegion)
				{
					case ScrollRegion.ThumbMin:
						Value-=smallChange;
						break;
					case ScrollRegion.ThumbMax:
						Value+=smallChange;
						break;
					case ScrollRegion.PageMin:
						Value-=largeChange;
						break;
					case ScrollRegion.PageMax:
						Value+=largeChange;
						break;
				}
			}
		}
		#endregion

		#region Internal Helpers
		/// <summary>
		/// Order matters: minimum and maximum are made consistent first, because largeChange is
		/// capped by their difference and val by both. For example, Maximum 100 with largeChange
		/// 500 gives largeChange 100, and a range of 0 gives 1.
		/// </summary>
		protected void ClampRange()
		{
			minimum = System.Math.Min( minimum, maximum );
			maximum = System.Math.Max( minimum, maximum );
			smallChange = System.Math.Max( 1, smallChange );
			largeChange = System.Math.Max( 1, 
				System.Math.Min((maximum-minimum), largeChange) );
			val = System.Math.Max( minimum, System.Math.Min( maximum, val ) );
		}

		/// <summary>
		/// determine the scroll region based on the mouse
		/// coords
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		protected ScrollRegion RegionFromPoint( int x, int y )
		{
			// The first match wins, in ScrollRegion order. An empty page rectangle, such as
			// PageMin with Value at Minimum, contains no point and so never matches.
			for ( int i=0; i < regions.Length; i++ )
			{
				if ( regions[i].Contains(x,y) )
				{
					return (ScrollRegion)i;
				}
			}
			return ScrollRegion.None;
		}

		/// <summary>
		/// alter the value of the scroller based on 
		/// the position of the widget
		/// </summary>
		protected void SetValueFromWidget()
		{
			// Inverts CalculateWidgetSizeAndLocation by dividing the thumb's offset past the min
			// arrow by pixels per unit. With Height 118 and a 50 px thumb there are 50 px of
			// travel for a range of 100, or 0.5 px per unit, so thumb Y 34 is 25 px in and gives
			// Minimum + 50.
			switch( orient )
			{
				case Orientation.Vertical:
					// sanity check just in case, just bail if we screwed up
					// the calculations
					if ( ClientRectangle.Height < (kTHUMBSIZE*2) + kWIDGET_MIN )
					{
						// The control is too small to hold two arrows plus a minimum thumb; no
						// thumb is laid out in that case, so there is nothing to read.
						return;
					}
					if ( regions[(int)ScrollRegion.Widget].IsEmpty )
						// not drawn yet, just get out
					{
						return;
					}

					float myRange = System.Math.Abs(maximum-minimum);
					float availableAreaToScroll = (float)(Height-(kTHUMBSIZE*2)-regions[(int)ScrollRegion.Widget].Height);
					
					float newVy = regions[(int)ScrollRegion.Widget].Y-kTHUMBSIZE;

					// Rounded rather than truncated, so small pixel offsets land on the nearest
					// value; Value then clamps the result and notifies.
					int newV = minimum + 
						(int)System.Math.Round(newVy/(availableAreaToScroll/myRange) );

					Value = newV;

					break;
				case Orientation.Horizontal:
					// sanity check just in case, just bail if we screwed up
					// the calculations
					if ( ClientRectangle.Width < (kTHUMBSIZE*2) + kWIDGET_MIN )
					{
						return;
					}
					if ( regions[(int)ScrollRegion.Widget].IsEmpty )
						// not drawn yet, just get out
					{
						return;
					}


					float myRangeH = System.Math.Abs(maximum-minimum);
					float availableAreaToScrollH = (float)(Width-(kTHUMBSIZE*2)-regions[(int)ScrollRegion.Widget].Width);
					float newVx = regions[(int)ScrollRegion.Widget].X-kTHUMBSIZE;

					// Same mapping along X for the horizontal bar.
					int newVH = minimum + 
						(int)System.Math.Round(newVx/(availableAreaToScrollH/myRangeH) );

					Value = newVH;
					break;
			}
		}

		/// <summary>
		/// Fills ws with the thumb's length and wl with its start along the scroll axis. Both are 0
		/// when the control is too small, which leaves the thumb and page regions empty.
		/// </summary>
		protected  void CalculateWidgetSizeAndLocation( ref int ws, ref int wl )
		{
			if ( useExistingWidget )
			{
				switch( orient )
				{
					case Orientation.Vertical:
						ws = regions[(int)ScrollRegion.Widget].Height;
						wl = regions[(int)ScrollRegion.Widget].Y;
						break;
					case Orientation.Horizontal:
						ws = regions[(int)ScrollRegion.Widget].Width;
						wl = regions[(int)ScrollRegion.Widget].X;
						break;
				}
				return;
			}

			ws = wl = 0;

			int range = System.Math.Abs( Maximum - Minimum );

			switch( orient )
			{
				case Orientation.Vertical:
					if ( ClientRectangle.Height < (kTHUMBSIZE*2) + kWIDGET_MIN )
					{
						return;
					}
					// With no range to scroll, or no visible span, the thumb fills the whole track
					// between the arrows.
					if ( range <= 0 || rangeVisible <=0 )
					{
						ws = Height - (kTHUMBSIZE*2);
						wl = kTHUMBSIZE;
						return;
					}

					// Thumb length is the track times rangeVisible over range+rangeVisible, but at
					// least kWIDGET_MIN; the leftover track is spread over val−Minimum. For Height
					// 118 the track is 100; with range 100 and VisibleRange 100, ws is 50, and
					// Value 50 gives wl = 9 + 50*50/100 = 34.
					int availableAreaToScroll = (Height-(kTHUMBSIZE*2));
					ws = System.Math.Max( kWIDGET_MIN,
						(availableAreaToScroll * rangeVisible) / (range+rangeVisible) );
					wl = kTHUMBSIZE + 
						((availableAreaToScroll-ws) * (val-Minimum)) / range;

					break;
				case Orientation.Horizontal:
					if ( ClientRectangle.Width < (kTHUMBSIZE*2) + kWIDGET_MIN )
					{
						return;
					}
					if ( range <= 0 || rangeVisible <=0 )
					{
						ws = Width - (kTHUMBSIZE*2);
						wl = kTHUMBSIZE;
						return;
					}

					// Same formulas along the width.
					int availableAreaToScrollH = (Width-(kTHUMBSIZE*2));
					ws = System.Math.Max(kWIDGET_MIN,
						(availableAreaToScrollH * rangeVisible) / (range+rangeVisible) );
					wl = kTHUMBSIZE + 
						((availableAreaToScrollH-ws) * (val-Minimum)) / range;

					break;
			}
		}

		/// <summary>
		/// Lays out the arrows at both ends (kTHUMBSIZE each), the thumb from the value and range,
		/// and the page areas between them.
		/// </summary>
		protected void RecalcuateRegions()
		{
			int ws = 0, wl = 0;
			CalculateWidgetSizeAndLocation( ref ws, ref wl );
			switch( orient )
			{
				case Orientation.Vertical:
					regions[(int)ScrollRegion.ThumbMin] = new Rectangle( 0, 0, Width, kTHUMBSIZE );
					regions[(int)ScrollRegion.ThumbMax] = new Rectangle( 0, Height - kTHUMBSIZE, Width, kTHUMBSIZE );
					// The page areas fill the gaps between the arrows and the thumb. When ws is 0,
					// the thumb and both page regions are empty and only the arrows can be hit.
					regions[(int)ScrollRegion.Widget] = ws > 0 ? new Rectangle( 0, wl, Width, ws ) : Rectangle.Empty;
					regions[(int)ScrollRegion.PageMin] = ws > 0 ? new Rectangle( 0, kTHUMBSIZE, Width, wl - kTHUMBSIZE ) : Rectangle.Empty;
					regions[(int)ScrollRegion.PageMax] = ws > 0 ? new Rectangle( 0, wl + ws, Width, Height - kTHUMBSIZE - wl - ws ) : Rectangle.Empty;
					break;
				case Orientation.Horizontal:
					regions[(int)ScrollRegion.ThumbMin] = new Rectangle( 0, 0, kTHUMBSIZE, Height );
					regions[(int)ScrollRegion.ThumbMax] = new Rectangle( Width - kTHUMBSIZE, 0, kTHUMBSIZE, Height );
					regions[(int)ScrollRegion.Widget] = ws > 0 ? new Rectangle( wl, 0, ws, Height ) : Rectangle.Empty;
					regions[(int)ScrollRegion.PageMin] = ws > 0 ? new Rectangle( kTHUMBSIZE, 0, wl - kTHUMBSIZE, Height ) : Rectangle.Empty;
					regions[(int)ScrollRegion.PageMax] = ws > 0 ? new Rectangle( wl + ws, 0, Width - kTHUMBSIZE - wl - ws, Height ) : Rectangle.Empty;
					break;
			}
			// Keeps the None slot empty so RegionFromPoint can never return it as a hit.
			regions[(int)ScrollRegion.None] = Rectangle.Empty;
		}

		/// <summary>
		/// Invalidates only on an actual change, which keeps hover tracking from repainting
		/// unchanged regions.
		/// </summary>
		protected void SetRegionState( ScrollRegion region, RegionStates state )
		{
			if ( regionStates[(int)region] != state )
			{
				regionStates[(int)region] = state;
				this.Invalidate( regions[(int)region] );
			}
		}
		#endregion

		#region Paint Methods
		/// <summary>
		/// Builds the thumb from the images for its current state: a cap at each end, a tiled
		/// middle and a grip centred on the middle.
		/// </summary>
		protected void PaintWidget( Graphics g )
		{
			Rectangle reg = regions[(int)ScrollRegion.Widget];

			g.CompositingMode = CompositingMode.SourceOver;

			int gripSize = 0;
			int thumbMaxSize = 0;
			Rectangle destRec = Rectangle.Empty;
			Rectangle clipRec = new Rectangle( (int)g.ClipBounds.X, 
				(int)g.ClipBounds.Y, 
				(int)g.ClipBounds.Width, 
				(int)g.ClipBounds.Height );
			System.Drawing.Image img = 
				images[(int)(regionStates[(int)ScrollRegion.Widget]), 
				(int)ScrollImage.ThumbMinCap];

			switch( orient )
			{
				case Orientation.Vertical:
					// The cap keeps its image length along the axis and is stretched across the
					// bar's full thickness.
					destRec = new Rectangle( 0, reg.Y, Width, img.Height );
					gripSize = img.Height;
					break;
				case Orientation.Horizontal:
					destRec = new Rectangle( reg.X, 0, img.Width, Height );
					gripSize = img.Width;
					break;
			}
			if ( destRec.Width > 0 || destRec.Height > 0 || destRec.IntersectsWith( clipRec ) )
			{
				Rectangle imgRec = new Rectangle( 0,0,img.Width, img.Height );
				g.DrawImage( img, destRec, imgRec, GraphicsUnit.Pixel );
			}

			img = images[(int)regionStates[(int)ScrollRegion.Widget], 
				(int)ScrollImage.ThumbMaxCap];

			switch( orient )
			{
				case Orientation.Vertical:
					destRec = new Rectangle( 0, reg.Bottom-img.Height, 
						Width, img.Height );
					thumbMaxSize = img.Height;
					break;
				case Orientation.Horizontal:
					destRec = new Rectangle( reg.Right-img.Width,0,
						img.Width, Height );
					thumbMaxSize = img.Width;
					break;
			}

			if ( destRec.Width > 0 || destRec.Height > 0 || destRec.IntersectsWith( clipRec ) )
			{
				Rectangle imgRec = new Rectangle( 0,0,img.Width,img.Height );
				g.DrawImage( img, destRec, imgRec, GraphicsUnit.Pixel );
			}

			// if the widget is maximum height, then we don't need to do anything more
			if ( 
				(orient == Orientation.Vertical && reg.Height <= (gripSize + thumbMaxSize))
				||
				(orient == Orientation.Horizontal && reg.Width <= (gripSize + thumbMaxSize)) )
				return;

			// If the thumb is no longer than its two caps, there is no middle to tile and no grip
			// to place.
			switch( orient )
			{
				case Orientation.Vertical:
					destRec = new Rectangle( 0, reg.Y+gripSize, 
						Width, reg.Height-gripSize-thumbMaxSize );
					break;
				case Orientation.Horizontal:
					destRec = new Rectangle( reg.X+gripSize, 0, 
						reg.Width-gripSize-thumbMaxSize, Height );
					break;
			}

			// start fill in middle portion
			if ( destRec.Width > 0 || destRec.Height > 0 || destRec.IntersectsWith( clipRec ) )
			{
				Image src = 
					images[(int)regionStates[(int)ScrollRegion.Widget], 
					(int)ScrollImage.ThumbTile];
				// The middle image is tiled over the span between the two caps.
				UIUtility.Singleton.TileImage( g, src, destRec );
			}
			// end fill in middle portion

			// draw grip
			System.Drawing.Image imgGrip = 
				images[(int)regionStates[(int)ScrollRegion.Widget], 
				(int)ScrollImage.ThumbGrip];

			// check size first
			if ( orient == Orientation.Vertical && imgGrip.Height > destRec.Height )
				return;
			else if ( orient == Orientation.Horizontal && imgGrip.Width > destRec.Width )
				return;

			// The grip is skipped when it is longer than the middle; otherwise it is centred, so a
			// middle starting at 40 with length 30 and a 6 px grip puts the grip at 40+15−3 = 52.
			Rectangle gripDestRec;
			if ( orient == Orientation.Vertical )
			{
				gripDestRec = new Rectangle( 0, 
					destRec.Y + (destRec.Height/2)-(imgGrip.Height/2), 
					imgGrip.Width, imgGrip.Height );

			}
			else
			{
				gripDestRec = new Rectangle( 
					destRec.X + (destRec.Width/2)-(imgGrip.Width/2), 0, 
					imgGrip.Width, imgGrip.Height );
			}

			g.DrawImage( imgGrip, gripDestRec, 
				new Rectangle( 0,0,imgGrip.Width, imgGrip.Height), 
				GraphicsUnit.Pixel );
		}

		/// <summary>
		/// Tiles the page image over the area after the thumb, skipping the area when it is empty
		/// or outside the clip.
		/// </summary>
		protected void PaintPageMax( Graphics g )
		{
			g.CompositingMode = CompositingMode.SourceOver;
			System.Drawing.Image img = 
				images[(int)regionStates[(int)ScrollRegion.PageMax], 
				(int)ScrollImage.PageTile];
			Rectangle reg = regions[(int)ScrollRegion.PageMax];

			Rectangle clipRec = new Rectangle( (int)g.ClipBounds.X, 
				(int)g.ClipBounds.Y, 
				(int)g.ClipBounds.Width, 
				(int)g.ClipBounds.Height );
			if ( reg.Width <= 0 || reg.Height <= 0 || !reg.IntersectsWith( clipRec ) )
			{
				return;
			}
			UIUtility.Singleton.TileImage( g, img, reg );
		}

		/// <summary>
		/// Tiles the page image over the area before the thumb, with the same empty and clip
		/// checks.
		/// </summary>
		protected void PaintPageMin( Graphics g )
		{
			g.CompositingMode = CompositingMode.SourceOver;
			System.Drawing.Image img = 
				images[(int)regionStates[(int)ScrollRegion.PageMin], 
				(int)ScrollImage.PageTile];
			Rectangle reg = regions[(int)ScrollRegion.PageMin];

			Rectangle clipRec = new Rectangle( (int)g.ClipBounds.X, 
				(int)g.ClipBounds.Y, 
				(int)g.ClipBounds.Width, 
				(int)g.ClipBounds.Height );
			if ( reg.Width <= 0 || reg.Height <= 0 || !reg.IntersectsWith( clipRec ) )
			{
				return;
			}
			UIUtility.Singleton.TileImage( g, img, reg );
		}

		/// <summary>
		/// Stretches the current state's arrow image over the min arrow rectangle when that
		/// rectangle meets the clip.
		/// </summary>
		protected void PaintThumbMin( Graphics g )
		{

			g.CompositingMode = CompositingMode.SourceOver;
			System.Drawing.Image img = 
				images[(int)regionStates[(int)ScrollRegion.ThumbMin], 
				(int)ScrollImage.ThumbMin];
			Rectangle src = new Rectangle( 0, 0, img.Width, img.Height );
			Rectangle dest = regions[(int)ScrollRegion.ThumbMin];
			Rectangle clipRec = new Rectangle( (int)g.ClipBounds.X, 
				(int)g.ClipBounds.Y, 
				(int)g.ClipBounds.Width, 
				(int)g.ClipBounds.Height );
			if ( dest.Width <= 0 || dest.Height <= 0 || !dest.IntersectsWith( clipRec ) )
			{
				return;
			}
			g.DrawImage( img, dest, src, GraphicsUnit.Pixel );
		}

		/// <summary>
		/// Same as PaintThumbMin, for the max arrow.
		/// </summary>
		protected void PaintThumbMax( Graphics g )
		{
			g.CompositingMode = CompositingMode.SourceOver;
			System.Drawing.Image img = 
				images[(int)regionStates[(int)ScrollRegion.ThumbMax], 
				(int)ScrollImage.ThumbMax];
			Rectangle src = new Rectangle( 0, 0, img.Width, img.Height );
			Rectangle dest = regions[(int)ScrollRegion.ThumbMax];
			Rectangle clipRec = new Rectangle( (int)g.ClipBounds.X, 
				(int)g.ClipBounds.Y, 
				(int)g.ClipBounds.Width, 
				(int)g.ClipBounds.Height );
			if ( dest.Width <= 0 || dest.Height <= 0 || !dest.IntersectsWith( clipRec ) )
			{
				return;
			}
			g.DrawImage( img, dest, src, GraphicsUnit.Pixel );
		}
		#endregion

		#region ImageCreation
		protected void CreateImages()
		{
			// Old images are released first, because the Orient setter calls this again on a live
			// control.
			DisposeImages();

			// The layout file is chosen by orientation; ReadZones fills zones and the shared
			// bitmap image.
			string imageName = Orient == Orientation.Horizontal ? 
				"ScrollBarHorizontal.xml" :  "ScrollBarVertical.xml";
			bool success = 
				Zone.ReadZones( imageName, ref zones, ref image );

			// Zone names are a state prefix plus an image suffix, so Hover with ThumbTile gives
			// "HoverThumbTile". The loops cover every RegionStates and ScrollImage value, matching
			// the dimensions of images.
			for ( int x = 0; x < (int)RegionStates.Disabled+1; x++ )
			{
				// figure out the prefix
				string prefix=string.Empty;
				switch ( (RegionStates)x )
				{
					case RegionStates.None:
						prefix="Up";
						break;
					case RegionStates.Hover:
						prefix="Hover";
						break;
					case RegionStates.Down:
						prefix="Down";
						break;
					case RegionStates.Disabled:
						prefix="Disabled";
						break;
				}

				// set up the rest of the zone ids
				string suffix=string.Empty;
				for ( int y = 0; y < (int)ScrollImage.ThumbGrip+1; y++ )
				{
					switch ( (ScrollImage)y )
					{
						case ScrollImage.ThumbMin:
							suffix="ThumbMin";
							break;
						case ScrollImage.ThumbMax:
							suffix="ThumbMax";
							break;
						case ScrollImage.PageTile:
							suffix="Page";
							break;
						case ScrollImage.ThumbMinCap:
							suffix="ThumbMinCap";
							break;
						case ScrollImage.ThumbTile:
							suffix="ThumbTile";
							break;
						case ScrollImage.ThumbMaxCap:
							suffix="ThumbMaxCap";
							break;
						case ScrollImage.ThumbGrip:
							suffix="ThumbGrip";
							break;
					}

					// create the name for the zone and try to get it
					Zone z = Zone.FindZone( zones, prefix+suffix );
					// Each slot holds whatever GetZone returns for the named zone of image.
					images[x,y] = Zone.GetZone( z, image );
				}
			}
		}

		/// <summary>
		/// Slots are set to null after disposal, so a later call from CreateImages or Dispose does
		/// not dispose them twice.
		/// </summary>
		protected void DisposeImages()
		{
			if ( images != null )
			{
				for ( int x = 0; x < (int)RegionStates.Disabled+1; x++ )
				{
					for ( int y = 0; y < (int)ScrollImage.ThumbGrip+1; y++ )
					{
						if ( images[x, y] != null )
						{
							images[x,y].Dispose();
							images[x,y] = null;
						}
					}
				}
			}

			if ( image != null )
			{
				image.Dispose();
				image = null;
			}

		}
		#endregion

		/// <summary>
		/// Moves one SmallChange per call, against the sign of delta and regardless of its size.
		/// With Value 5 and SmallChange 1, a delta of 120 gives 4 and a delta of −240 gives 6. The
		/// call is ignored while a press is active or while the control is hidden, not yet created
		/// or disposed.
		/// </summary>
		public void ConsumeMouseWheel( int delta )
		{
			if ( Created && 
				Visible && 
				!IsDisposed && 
				clickRegion == ScrollRegion.None )
			{
				int newV = Value;
				newV -= System.Math.Sign( delta ) * SmallChange;
				// At Minimum the stepped value still differs, so the setter runs and clamps back
				// without raising valueChanged, yet the tooltip is still hidden.
				if ( Value != newV )
				{
					Value = newV;
					// Hides the shared tooltip after a wheel step.
					BriraRex.Forms.GToolTip.HideToolTip();
				}
			}
		}
	}
}
