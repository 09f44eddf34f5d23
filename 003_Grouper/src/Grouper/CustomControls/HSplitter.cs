/*
 * Provides a horizontal bar that the user drags up and down inside its parent to divide the area
 * above from the area below. Mouse-down captures the mouse and records the grab offset. Each move
 * places the bar with its Y limited by Clamp, and releasing the button or losing focus ends the
 * drag. FireMovedEvent then sends subscribers the two rectangles on either side of the bar. Split
 * and ContainerResized move or re-clamp the bar from code. With a skin loaded, painting uses its
 * "background" and "gripper" zones; without one, it fills with BackColor.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Horizontal splitter control.
	/// </summary>
	public class HSplitter : Grouper.CustomControls.UIBaseControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
                /// <summary>
                /// Name of the loaded skin; it is set only through SetSkin and goes back to null
                /// whenever the previous bitmap is dropped.
                /// </summary>
                protected string skin;
                
                /// <summary>
                /// if we event callers that splitter moved
                /// </summary>
                protected bool dragEvents = false;
                [BrowsableAttribute(true), DescriptionAttribute ("If true the client is updated as the splitter is moved. Otherwise, only when it is released"), CategoryAttribute("Grouper")]
                public bool DragEvents
                {
                        get { return dragEvents; }
                        set { dragEvents = value; }
                }

                /// <summary>
                /// rougue control protection
                /// </summary>
                protected int ymin = 0;
                [BrowsableAttribute(true), DescriptionAttribute("Minimum Y position of splitter"), CategoryAttribute("Grouper")]
                public int Ymin
                {
                        get { return ymin; }
                        set { ymin = value; }
                }

                /// <summary>
                /// max
                /// </summary>
                protected int ymax = 2000;
                [BrowsableAttribute(true), DescriptionAttribute("Max"), CategoryAttribute("Grouper")]
                public int Ymax
                {
                        get { return ymax; }
                        set { ymax = value; }
                }
                               

		/// <summary>
		/// skin
		/// </summary>
		[BrowsableAttribute(true), CategoryAttribute("Grouper"), DescriptionAttribute("Skin for horizontal splitter")]
                public string Skin
                {
                        get { return skin; }
                        set { SetSkin(value); }
                }

                public delegate void OnHSplitMoved(object sender, Rectangle above, Rectangle below);
                /// <summary>
                /// Subscriber list behind OnHSplitMove; it is null while nobody is subscribed,
                /// which FireMovedEvent checks before building any rectangles.
                /// </summary>
                private OnHSplitMoved fp;

                /// <summary>
                /// Whent the h splitter is moved by the user
                /// </summary>
		[DefaultValueAttribute(null), CategoryAttribute("Grouper"), DescriptionAttribute("Whent the h splitter is moved by the user")]
		public event OnHSplitMoved OnHSplitMove
		{
			// Synchronized locks on this instance, so handlers added and removed from several
			// threads at once cannot lose a subscription.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fp += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fp -= value; }
		}


		public HSplitter()
		{
			// Opaque and AllPaintingInWmPaint, together with the empty OnPaintBackground, leave
			// all drawing to OnPaint; ResizeRedraw is off because OnResize invalidates instead.
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.Selectable, false);

			InitializeComponent();

			Cursor = Cursors.HSplit;

			// skin is still null at this point, so this call loads nothing and the control paints
			// its fallback until Skin is set.
			SetSkin(skin);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (skinBitmap != null)
				{
					skinBitmap.Dispose(); skinBitmap = null;
					skin = null;
					z = null;
				}

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// we do not want windows to clear out the bkgrnd
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		/// <summary>
		/// OnPaint
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The skin is used only when both the bitmap and the zone list were loaded.
			if (skinBitmap != null && z != null)
			{
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

				Zone.StretchZone(e.Graphics, skinBitmap, Zone.FindZone(z, "background"),ClientRectangle);
                                
                        	Zone gripper = Zone.FindZone(z,"gripper");
				// The gripper zone is centred horizontally, drawn at the top edge and kept at its
				// own size.
				Zone.DrawZone(e.Graphics, skinBitmap, gripper, ClientRectangle.Width / 2 - gripper.Bounds.Width / 2, 0);
			}
			else
			{
				SolidBrush s = new SolidBrush(BackColor);
				try 
				{
					e.Graphics.FillRectangle(s, e.Graphics.VisibleClipBounds);
				}
				finally
				{
					if (s != null) s.Dispose();
				}
				// Without a skin, the grip picture (ResID) is drawn centred.
				if (picture != null)
					e.Graphics.DrawImage(picture, ClientRectangle.Width / 2 - picture.Width / 2, ClientRectangle.Height / 2 - picture.Height / 2, picture.Width, picture.Height);
			}
		}

		/// <summary>
		/// Resource name of the grip picture drawn when no skin is set.
		/// </summary>
		[BrowsableAttribute(true), CategoryAttribute("Grouper")]
		public string ResID
		{
			get { return PictureID; }
			set { PictureID = value; Invalidate(); }
		}

		private int dragX;
		private int dragY;
		private bool dragging = false;

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				Capture = true;
				dragging = true;
				dragX = e.X;
				dragY = e.Y;
				BringToFront();
			}
		}
        
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{

			if  (dragging)
			{
				// e is relative to the control, so subtracting the grab offset gives the control's
				// new top-left; if the bar was grabbed at Y 3 and the mouse is now at Y 10, the
				// bar moves 7 pixels down.
				Point p = PointToScreen(new Point(e.X - dragX, e.Y - dragY));

				Point pp = Parent.PointToClient(p);
				// Only Y follows the mouse; X stays where it was.
				Location = Clamp(new Point(Location.X, pp.Y));

				if (dragEvents)
					FireMovedEvent();
				// Repaints the parent and the bar at once so that areas uncovered during the drag
				// are redrawn immediately.
				Parent.Update();
				Refresh();
			}
		}
		
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left && dragging)
			{
				Capture = false;
				dragging = false;
				// Fired on release even when DragEvents is false, so subscribers always learn the
				// final position.
				FireMovedEvent();
				Refresh();
			}
		}

		/// <summary>
		/// Losing focus in the middle of a drag ends it the same way as releasing the button.
		/// </summary>
		protected override void OnLostFocus(System.EventArgs e)
		{
			if  (dragging)
			{
				Capture = false;
				dragging = false;
				FireMovedEvent();
				Refresh();
			}
		}

		/// <summary>
		/// dont move out of parent or ymin or ymax
		/// </summary>
		protected Point Clamp(Point p)
		{
			int py = p.Y;
			// First keeps the bar inside the parent: for a 300-pixel parent and a 5-pixel bar, Y
			// is held to 0..294; if the bar is taller than the parent, the upper bound becomes 0.
			py = Math.Max(0, Math.Min(Parent.ClientRectangle.Height - 1 - Height, py));
                        // The Ymin/Ymax pass runs last, so where it disagrees with the parent
                        // range it wins.
                        py = Math.Max(ymin, Math.Min(ymax, py));
			return new Point(p.X, py);
		}
		
		public void FireMovedEvent()
		{
			if (fp != null)
			{
				// With Location.Y 100, Height 5 and a parent 300 high, above is (0,0,W,100) and
				// below is (0,105,W,195), where W is the parent's client width.
				Rectangle above = new Rectangle(0, 0, Parent.ClientRectangle.Width, Location.Y);
				Rectangle below = new Rectangle(0, Location.Y + Height, Parent.ClientRectangle.Width, Parent.ClientRectangle.Height - (Location.Y + Height));
				fp(this, above, below);
			}

		}

		private void InitializeComponent()
		{
			// 
			// HSplitter
			// 
                        Name = "HSplitter";
		}

                protected ArrayList z;
                protected System.Drawing.Bitmap skinBitmap;
		/// <summary>
		/// Drops any previous bitmap and zones before loading, so a null or empty name leaves the
		/// control unskinned and OnPaint uses its fallback.
		/// </summary>
		protected void SetSkin(string s)
		{
			if (skinBitmap != null)
			{
				skinBitmap.Dispose(); skinBitmap = null;
				skin = null;
				z = null;
			}

			if (s != null && s.Length > 0)
			{
				skin = s;
				bool b = Grouper.CustomControls.Zone.ReadZones(skin, ref z, ref skinBitmap);
			}
		}

		/// <summary>
		/// a "global" update called after the container is resized so that we can ensure we
		/// are consistent with the container
		/// </summary>
		public void ContainerResized()
		{
			// Leaves the position untouched while the form is minimized.
			if (FindForm() != null && 
				FindForm().WindowState == FormWindowState.Minimized) return;

			Point p = Clamp(Location);

			Location = p;

			// Fires even when the clamp left the position unchanged.
			FireMovedEvent();
		}

		/// <summary>
		/// force the splitter to a coordinate
		/// </summary>
		private void MoveTo(int split)
		{
			if (Parent == null) return;
			Point p = new Point(this.Location.X, split);
			Point pc = Clamp(p);
			// Unlike ContainerResized, this fires only when clamping gives a different Y.
			if (pc.Y != Location.Y)
			{
				Location = pc;
				FireMovedEvent();
			}
		}

		/// <summary>
		/// Gets and sets the bar's top edge in parent client coordinates; a value that is set is
		/// clamped first, so reading it back may give a different number.
		/// </summary>
		public int Split
		{
			set { MoveTo(value); }
			get { return  Location.Y; }
		}

		/// <summary>
		/// invalidate on each size
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Needed because ResizeRedraw is off.
			Invalidate();
		}

	}
}
