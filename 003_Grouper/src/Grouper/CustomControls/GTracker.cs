/*
 * Draws a horizontal slider whose integer value stays within minimum..maximum, with optional in
 * and out markers drawn as arrows over the track. On mouse-down the control tries the in marker,
 * then the out marker, then the thumb; if none is hit, a click on the track jumps the value there.
 * A drag runs while state is Holding and ends through EndTrack on mouse-up or focus loss. Setters
 * keep the rules through ClampAll, and UpdateLayout recomputes workingArea and the valid flag that
 * GetThumbRect and OnPaint use.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;

namespace Grouper.CustomControls
{
	public partial class GTracker : UIBaseControl
	{
		/// <summary>
		/// Value, in and out change events pass the new value after clamping.
		/// </summary>
		public delegate void OnValueChangedDelegate(int val);
		public event OnValueChangedDelegate OnValueChanged;
		public event OnValueChangedDelegate OnMarkInChanged;
		public event OnValueChangedDelegate OnMarkOutChanged;
		public event EventHandler OnStartTrack;
		public event EventHandler OnEndTrack;
		public event EventHandler OnStartMarkIn;
		public event EventHandler OnEndMarkIn;
		public event EventHandler OnStartMarkOut;
		public event EventHandler OnEndMarkOut;
		public delegate string OnGetTipTextDelegate();
		public event OnGetTipTextDelegate OnGetTipText;

		/// <summary>
		/// Names what a drag holds; the same values in lastClick pick which item gets the red focus
		/// dot.
		/// </summary>
		public enum TrackerHeld { Nothing, Thumb, In, Out };
		/// <summary>
		/// Up is idle, Holding lasts from a left press on an item until EndTrack, and Hover means
		/// the pointer is over the thumb.
		/// </summary>
		protected enum TrackerStates { Up, Holding, Hover };
		/// <summary>
		/// kINSET is the margin at each end of the track; kSH is the track strip height, used for
		/// the slider rectangle and the marker tips.
		/// </summary>
		protected const int kINSET = 8;
		protected const int kSH = 12;

		protected TrackerStates state = TrackerStates.Up;
		/// <summary>
		/// Starts at Thumb, so the thumb carries the focus dot until a marker is clicked.
		/// </summary>
		protected TrackerHeld lastClick = TrackerHeld.Thumb;
		public TrackerHeld LastClick{
			get{return lastClick;}
			// Update after Invalidate repaints at once rather than waiting for the message queue.
			set{lastClick = value; Invalidate(); Update();}
		}

		protected TrackerHeld held = TrackerHeld.Nothing;
		/// <summary>
		/// Pointer x minus the grabbed item's left edge, taken at mouse-down; OnMouseMove subtracts
		/// it so the item does not jump under the pointer.
		/// </summary>
		protected int holdOffset = 0;
		
		/// <summary>
		/// Track art: the dark bitmap is drawn when markers are shown, and the normal bitmap is
		/// then redrawn only between the markers.
		/// </summary>
		protected ArrayList backgroundZones = null;
		protected Bitmap backgroundImage = null;
		protected Bitmap backgroundImageDark = null;
		/// <summary>
		/// Thumb art, looked up by the zone names Up, Down, Hover and Disabled.
		/// </summary>
		protected ArrayList zones = null;
		protected Bitmap image = null;
		System.ComponentModel.Container components = null;
		protected bool keysLocal = true;
		[DefaultValue(true), Browsable(true), Description("If true various keys are handled internally. If false then they are allows to propogate. This is useful for contexts like GSimpleVideoControl"), Category("Grouper")]
		public bool KeysLocal{
			get{return keysLocal;}
			set{keysLocal = value;}
		}
		protected bool showInOut = false;
		[Category("Grouper"),Description("Show and allow user to edit in/out points"),DefaultValue(false),Browsable(true)]
		public bool ShowInOut{
			get{return showInOut;}
			set{showInOut = value; Invalidate();}
		}

		protected int minimum = 0;
		[Browsable(true), DefaultValue(0), Description("Minimum range"), Category("Grouper")]
		public int Minimum{
			get{return minimum;}
			// ClampAll may lower minimum to maximum, and val is not clamped again here.
			set{minimum = value; ClampAll(); UpdateLayout();}
		}
		
		protected int maximum = 100;
		[Description("Minimum range"), Browsable(true), DefaultValue(100), Category("Grouper")]
		public int Maximum{
			get{return maximum;}
			set{maximum = value; ClampAll(); UpdateLayout();}
		}

		protected int val = 0;
		[Description("Current value"), Browsable(true), DefaultValue(0), Category("Grouper")]
		public int Value{
			get{return val;}
			set
			{
				// Out-of-range input is clamped: with range 0..100, setting 150 stores 100, and
				// setting it again raises no event.
				int v = Math.Max(minimum, Math.Min(maximum, value));
				if(val != v)
				{
					val = v;
					UpdateLayout();
					if(OnValueChanged != null)
						OnValueChanged(val);
				}
			}
		}

		/// <summary>
		/// The test is inclusive: IsNear(14, 8, 6) is true because 14 lies in 2..14.
		/// </summary>
		bool IsNear(int val1, int val2, int tolerance)
		{
			if(val1 < val2 - tolerance ||
				val1 > val2 + tolerance)
					return false;
			return true;
		}

		/// <summary>
		/// Same clamping as Value, but OnValueChanged is not raised, so the host can set the
		/// position without the change echoing back.
		/// </summary>
		public void SetValue(int v)
		{
			int n = Math.Max(minimum, Math.Min(maximum, v));
			if(val != n)
			{
				val = n;
				UpdateLayout();
			}
		}

		protected int inPos = 0;
		public int InPos{
			get{return inPos;}
			// The event fires on every set, even with no change, and carries inPos after ClampAll;
			// ClampAll may also push outPos up without raising OnMarkOutChanged.
			set{inPos = value; ClampAll(); Invalidate();
				if(OnMarkInChanged != null)
					OnMarkInChanged(inPos);
			}
		}
		/// <summary>
		/// Silent form of InPos; raises no event.
		/// </summary>
		public void SetInPos(int v)
		{
			inPos = v;
			ClampAll(); 
			Invalidate();
		}

		protected int outPos = 0;
		public int OutPos{
			get{return outPos;}
			set{outPos = value; ClampAll(); Invalidate();
				if(OnMarkOutChanged != null)
					OnMarkOutChanged(outPos);
			}
		}
		/// <summary>
		/// Silent form of OutPos; raises no event.
		/// </summary>
		public void SetOutPos(int v)
		{
			outPos = v;
			ClampAll(); 
			Invalidate();
		}
		
		/// <summary>
		/// The marker image; its size also places the focus dot on a marker.
		/// </summary>
		protected Image arrow = null;
		/// <summary>
		/// Both are set only by UpdateLayout; valid is false until it has found the thumb art.
		/// </summary>
		protected Rectangle workingArea = Rectangle.Empty;
		protected bool valid = false;

		/// <summary>
		/// Frees the bitmaps this control holds and nulls them.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if(backgroundImage != null)
				{
					backgroundImage.Dispose();
					backgroundImage = null;
				}

				if(backgroundImageDark != null)
				{
					backgroundImageDark.Dispose();
					backgroundImageDark = null;
				}

				if(image != null)
				{
					image.Dispose();
					image = null;
				}

				if(arrow != null)
				{
					arrow.Dispose();
					arrow = null;
				}

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		/// <summary>
		/// Returns Empty when valid is false, so hit tests miss and OnPaint skips the thumb.
		/// </summary>
		protected Rectangle GetThumbRect()
		{
			if(valid == false)
				return Rectangle.Empty;

			Zone z = Zone.FindZone(zones, "Up");

			// The Up zone's size stands for the thumb in every state.
			int w = z.Bounds.Width;

			int r = workingArea.Width - w;
				
			// Maps val linearly onto the track width minus the thumb width, so the thumb stays
			// inside the track at both ends. With workingArea.Width 200, thumb width 12, range
			// 0..100 and val 50, t = 188 * 50 / 100 = 94. maximum equal to minimum puts the
			// thumb at the left end.
			int t = r * (val - minimum) / Math.Max(1, maximum - minimum);

			return new Rectangle(workingArea.X + t, workingArea.Top, w, workingArea.Top + z.Bounds.Height);
		}

		/// <summary>
		/// Recomputes the track (the client area less kINSET at each end) and whether the thumb
		/// can be placed (its images loaded, a range to map, room for the thumb), then repaints.
		/// </summary>
		protected void UpdateLayout()
		{
			// A client width of 216 gives a track at x 8 of width 200; a width under 16 gives
			// width 0, which makes valid false.
			workingArea = new Rectangle(kINSET, 0, Math.Max(0, ClientRectangle.Width - kINSET * 2), ClientRectangle.Height);
			Zone z = zones == null ? null : Zone.FindZone(zones, "Up");
			// An empty range fails here because maximum must be strictly above minimum.
			valid = z != null && maximum > minimum && workingArea.Width > z.Bounds.Width;
			Invalidate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			UpdateLayout();
			base.OnSizeChanged(e);
		}

		protected override void OnGotFocus( EventArgs e )
		{
			Invalidate();
			base.OnGotFocus (e);
		}

		protected override void OnLostFocus( EventArgs e )
		{
			// Ends a drag that loses focus, so the matching end event still fires.
			if(state == TrackerStates.Holding)
				EndTrack();

			base.OnLostFocus (e);
		}
		/// <summary>
		/// Raises only the end event that matches held, and only while Holding; held keeps its last
		/// value after state goes back to Up.
		/// </summary>
		protected void EndTrack()
		{
			if(state == TrackerStates.Holding && held == TrackerHeld.Thumb && OnEndTrack != null)
				OnEndTrack(this, EventArgs.Empty);
			if(state == TrackerStates.Holding && held == TrackerHeld.In && OnEndMarkIn != null)
				OnEndMarkIn(this, EventArgs.Empty);
			if(state == TrackerStates.Holding && held == TrackerHeld.Out && OnEndMarkOut != null)
				OnEndMarkOut(this, EventArgs.Empty);
			state = TrackerStates.Up;
			Invalidate();

		}
		protected override void OnMouseDown( MouseEventArgs e )
		{
			if(e.Button == MouseButtons.Left)
			{
				Rectangle r;
				// Markers are tested only when shown, and the in marker first, so where the two
				// overlap the in marker wins.
				if(state != TrackerStates.Holding && showInOut)
				{
					r = GetMarkerBounds(inPos);
					if(r.Contains(e.X, e.Y))
					{
						lastClick = TrackerHeld.In;
						state = TrackerStates.Holding;
						held = TrackerHeld.In;
						// Records where in the item the press landed, for OnMouseMove.
						holdOffset = e.X - r.X;
						Invalidate();
						if(OnStartMarkIn != null)
							OnStartMarkIn(this, EventArgs.Empty);
					}
					if(state != TrackerStates.Holding)
					{
						r = GetMarkerBounds(outPos);
						if(r.Contains(e.X, e.Y))
						{
							lastClick = TrackerHeld.Out;
							state = TrackerStates.Holding;
							held = TrackerHeld.Out;
							holdOffset = e.X - r.X;
							Invalidate();
							if(OnStartMarkOut != null)
								OnStartMarkOut(this, EventArgs.Empty);
						}
					}
				}

				if(state != TrackerStates.Holding)
				{
					r = GetThumbRect();
					if(r.Contains(e.X, e.Y))
					{
						lastClick = TrackerHeld.Thumb;
						state = TrackerStates.Holding;
						held = TrackerHeld.Thumb;
						holdOffset = e.X - r.X;
						Invalidate();
						if(OnStartTrack != null)
							OnStartTrack(this, EventArgs.Empty);
					}
				}
			
				Rectangle sr = GetSliderRect();
				// A press on the track that grabbed nothing jumps the value: with width 200, range
				// 0..100 and x offset 50, 50 / (200 / 100) = 25. It goes through Value, so
				// OnValueChanged fires but OnStartTrack does not.
				if(state != TrackerStates.Holding && sr.Contains(e.X, e.Y))
				{
					int newx = e.X - sr.X;
					float units = Math.Abs(maximum - minimum);
					float scaleW = sr.Width;
					newx = Math.Max(0, Math.Min(sr.Width, newx));
					Value = minimum + (int)Math.Round((newx/(scaleW/units)));
				}

			}

			base.OnMouseDown (e);
		}
		/// <summary>
		/// Afterwards minimum &lt;= maximum, inPos &gt;= minimum, outPos &lt;= maximum and outPos
		/// &gt;= inPos, with the last rule applied last: in 60 and out 40 gives out 60.
		/// </summary>
		protected void ClampAll()
		{
			minimum = Math.Min(minimum, maximum);
			inPos = Math.Max(minimum, inPos);
			outPos = Math.Min(maximum, outPos);
			outPos = Math.Max(inPos, outPos);
		}
		protected override void OnMouseMove( MouseEventArgs e )
		{
			if(state == TrackerStates.Holding)
			{
				// A thumb drag snaps to a marker when the pointer is within 6 pixels of it.
				if(held == TrackerHeld.Thumb)
				{
					Rectangle sr = GetSliderRect();
					int newx = e.X - holdOffset;
					float units = Math.Abs(maximum - minimum);
					float scaleW = sr.Width;
					
					newx = Math.Max(0, Math.Min(sr.Width, newx));
					// Marker pixels are InPos or OutPos times pixels per unit: width 200, range
					// 0..100 and in 30 give xIn 60, so a pointer at 58 yields value 30.
					int xIn = (int)(InPos * sr.Width / units);
					int xOut = (int)(OutPos * sr.Width / units);
					
					int vVal = 0;
					// The in snap is skipped when OutPos equals minimum, and the out snap when
					// OutPos equals maximum; otherwise the value comes from the pointer as in a
					// track click.
					if(IsNear(newx, xIn, 6) && OutPos != minimum)
						vVal = inPos;
					else if(IsNear(newx, xOut, 6) && OutPos != maximum)
						vVal = outPos;
					else
						vVal = minimum + (int)Math.Round((newx/(scaleW/units)));

					Value = vVal;
				}
				else
				{
					Rectangle sr = GetSliderRect();
					int newx = e.X - holdOffset;
					float units = Math.Abs(maximum - minimum);
					float scaleW = sr.Width;
					newx = Math.Max(0, Math.Min(sr.Width, newx));
					int vVal = minimum + (int)Math.Round((newx/(scaleW/units)));
					if(held == TrackerHeld.In)
						InPos = vVal;
					else
					{
						// Dragging the out marker below the in marker first lowers InPos to match,
						// so the in marker is pushed along; dragging in past out raises outPos
						// through ClampAll.
						InPos = Math.Min(inPos, vVal);
						OutPos = vVal;
					}

					Invalidate();
				}
			}
			else
			{
				TrackerStates old = state;

				// Outside a drag only the thumb shows hover; a repaint happens only when the state
				// changes.
				Rectangle r = GetThumbRect();
				if(r.Contains(e.X, e.Y))
					state = TrackerStates.Hover;
				else
					state = TrackerStates.Up;

				if(state != old)
					Invalidate();
			}
			base.OnMouseMove (e);
		}
		protected override void OnMouseUp( MouseEventArgs e )
		{
			// Only the left button ends a drag, matching the button that starts one in
			// OnMouseDown.
			if(state == TrackerStates.Holding && e.Button == MouseButtons.Left)
			{
				EndTrack();
			}

			base.OnMouseUp (e);
		}
		protected override void OnMouseLeave( EventArgs e )
		{
			// Clears hover only; a drag in progress keeps going.
			if(state == TrackerStates.Hover)
			{
				state = TrackerStates.Up;
				Invalidate();
			}
			base.OnMouseLeave (e);
		}
		protected override bool IsInputKey(Keys keyData)
		{
			// Claims these keys as input so they reach OnKeyDown instead of moving focus; with
			// keysLocal false they go to the base handling.
			if(keysLocal)
			{
				switch(keyData)
				{
					case Keys.Left:
					case Keys.Right:
					case Keys.Home:
					case Keys.End:
						return true;
					default:
						break;
				}
			}
			return base.IsInputKey(keyData);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{				
			if(keysLocal && state != TrackerStates.Holding)
			{
				bool ctrl = ((Control.ModifierKeys & Keys.Control) != 0);
										
				switch(e.KeyCode)
				{
					case Keys.Left:
						Value = Math.Max(minimum, ctrl ? val - 10 : val - 1000);
						// Repaints the whole form at once so anything tied to OnValueChanged shows
						// the new position.
						TopLevelControl.Update();
						break;
					case Keys.Right:
						Value = Math.Min(maximum, ctrl ? val + 10 : val + 1000);
						TopLevelControl.Update();
						break;
					case Keys.End:
						Value = maximum;
						break;
					
					case Keys.I:
						InPos = Value;
						break;
					case Keys.O:
						OutPos = Value;
						break;
				}
			}
			
			base.OnKeyDown (e);

		}
		/// <summary>
		/// Left empty so the system does not erase the background; OnPaint draws it itself, which
		/// avoids flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}
		protected override void OnPaint(PaintEventArgs e)
		{	
			base.OnPaintBackground(e);

			// The tracker's skin (its zone document and art) is not among the project's files, so
			// without it only the background is drawn.
			if(backgroundZones == null)
				return;
			Zone leftSide = Zone.FindZone(backgroundZones, "LeftSide");
			Zone rightSide = Zone.FindZone(backgroundZones, "RightSide");
			// Paints nothing more when the client is too narrow for both end caps.
			if((leftSide.Bounds.Width + rightSide.Bounds.Width) > ClientRectangle.Width)
				return;

			e.Graphics.SmoothingMode = SmoothingMode.None;
			e.Graphics.CompositingMode = CompositingMode.SourceOver;
			e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			
			// Paints the whole track dark when markers are shown, then redraws the span between
			// the markers in normal art under a clip, so that span stands out.
			Bitmap backImage = ShowInOut ? backgroundImageDark : backgroundImage;

			Zone.DrawZone(e.Graphics, backImage, leftSide, workingArea.X, workingArea.Y);
			Zone.DrawZone(e.Graphics, backImage, rightSide, workingArea.Right - (rightSide.Bounds.Width ), 0);

			// stretch
			Zone centerStretch = Zone.FindZone(backgroundZones, "Center");
			Zone.StretchZone(e.Graphics, backImage, centerStretch, new Rectangle(
				workingArea.X + (leftSide.Bounds.Width), workingArea.Y,
				(workingArea.Width - (leftSide.Bounds.Width + rightSide.Bounds.Width)), centerStretch.Bounds.Height));


			Rectangle r = GetInOutRect();

			if(!(r.IsEmpty))
			{
				e.Graphics.SetClip(r, CombineMode.Replace);

				Zone.DrawZone(e.Graphics, backgroundImage, leftSide, workingArea.X, workingArea.Y);
				Zone.DrawZone(e.Graphics, backgroundImage, rightSide, workingArea.Right - (rightSide.Bounds.Width ), 0);

				// stretch
				Zone.StretchZone(e.Graphics, backgroundImage, centerStretch, new Rectangle(
					workingArea.X + (leftSide.Bounds.Width), workingArea.Y,
					(workingArea.Width - (leftSide.Bounds.Width + rightSide.Bounds.Width)), centerStretch.Bounds.Height));
			
				e.Graphics.ResetClip();
			}

			if(valid)
			{
				Rectangle thumbRect = GetThumbRect();
			
				if(!thumbRect.IsEmpty)
				{
					// Disabled is the default; when Enabled, the state picks the zone, and holding
					// a marker leaves the thumb drawn as Up.
					Zone z = Zone.FindZone(zones, "Disabled");

					if(Enabled)
					{
						switch(state)
						{
							case TrackerStates.Up:
								z = Zone.FindZone(zones, "Up");
								break;
							case TrackerStates.Holding:
								if(held == TrackerHeld.Thumb)
									z = Zone.FindZone(zones, "Down");
								else
									z = Zone.FindZone(zones, "Up");
								break;
							case TrackerStates.Hover:
								z = Zone.FindZone(zones, "Hover");
								break;
						}
					}
					Zone.DrawZone(e.Graphics, image, z, thumbRect.X, thumbRect.Y);
					// The focus dot marks the last-clicked item; DrawFocus draws nothing unless
					// markers are shown.
					if(lastClick == TrackerHeld.Thumb || lastClick == TrackerHeld.Nothing)
						DrawFocus(e.Graphics, thumbRect.X, thumbRect.Y, z.Bounds.Width, z.Bounds.Height);
				}
			}
			if(ShowInOut)
			{
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				e.Graphics.SmoothingMode = SmoothingMode.None;
				Point p = GetMarkerPosition(inPos);

				e.Graphics.DrawImage(arrow, p.X, p.Y);
				if(lastClick == TrackerHeld.In)
				{
					DrawFocus(e.Graphics, p.X, p.Y, arrow.Width - 1, arrow.Height - 1);
				}

				p = GetMarkerPosition(outPos);
				e.Graphics.DrawImage(arrow, p.X, p.Y);
				if(lastClick == TrackerHeld.Out)
				{
					DrawFocus(e.Graphics, p.X, p.Y, arrow.Width - 1, arrow.Height - 1 );
				}
			}
			if(ContainsFocus)
			{
				bool bFocused = false, bHideFocused = false;
				// A focus rectangle around the whole control is drawn only when GetUIState reports
				// bFocused.
				UIUtility.Singleton.GetUIState(Handle, ref bFocused, ref bHideFocused);

				if(bFocused == true)
				{	
					UIUtility.Singleton.DrawFocusRectangle(e.Graphics, ClientRectangle);
				}
			}
		}

		protected void DrawFocus(Graphics g, int x, int y, int w, int h)
		{
			// Draws a red dot of 4 pixels centered on the box, so x 100, y 0, w 12, h 12 gives the
			// rectangle (104, 4, 4, 4). Save and Restore keep the smoothing change from reaching
			// later drawing.
			if(!showInOut)
				return;
			GraphicsState s = g.Save();
			
			int size = 4;
			g.SmoothingMode = SmoothingMode.HighQuality;
			g.CompositingMode = CompositingMode.SourceOver;

			Rectangle r = new Rectangle(x + w / 2 - size / 2, y + h / 2 - size / 2, size, size);
			g.FillEllipse(Brushes.Red, r);

			g.Restore(s);
		}

		protected Point GetMarkerPosition(int v)
		{
			int scale = (workingArea.Width);
			
			// Maps v across the full track width, unlike the thumb, and then subtracts the kHOT
			// hotspot so the arrow's tip sits on the value at the bottom of the strip. With track
			// x 8, width 200, range 0..100 and v 50, this gives X 100 and Y -3.
			int t = scale * (v - minimum) / Math.Max(1, maximum - minimum);

			return new Point(workingArea.X + t - kHOT.X, workingArea.Y + kSH - kHOT.Y);

		}

		/// <summary>
		/// kHOT is the tip's offset inside the arrow image; kMARKER is the hit box used to grab a
		/// marker.
		/// </summary>
		protected Point kHOT = new Point(8, 15);
		protected Size kMARKER = new Size(20, 15);

		protected Rectangle GetInOutRect()
		{
			if(!ShowInOut)
				return Rectangle.Empty;
			
			Point inP = GetMarkerPosition(inPos);
			Point outP = GetMarkerPosition(outPos);

			// Adding kHOT.X back gives the tip x values, so the strip runs from tip to tip with
			// height kSH.
			return Rectangle.FromLTRB(inP.X + kHOT.X, workingArea.Y, outP.X + kHOT.X, workingArea.Y + kSH);
		}

		protected Rectangle GetSliderRect()
		{
			// workingArea.Y is always 0, so the height works out to kSH.
			return new Rectangle(workingArea.X, workingArea.Y, workingArea.Width, (workingArea.Y + kSH));
		}

		protected Rectangle GetMarkerBounds(int v)
		{
			// The hit box starts at the arrow image's top-left corner, not at its tip.
			Point p = GetMarkerPosition(v);
			return new Rectangle(p.X, p.Y, kMARKER.Width, kMARKER.Height);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
