/*
 * Lets the user drag a vertical bar sideways to divide its parent into a left and a right area. A
 * left-button press captures the mouse and starts a drag; each move turns the pointer into a new X
 * in the parent's coordinates, and Clamp keeps that X inside the parent and within Xmin..Xmax. The
 * OnVSplitMove event reports the two areas beside the bar when a drag ends, on every move if
 * DragEvents is true, and whenever Split or ContainerResized changes the position. Painting uses
 * the "background" and "gripper" zones of a skin bitmap, or plain BackColor when there is no skin.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Serves as a vertical splitter.
	/// </summary>
	public class VSplitter : UIBaseControl
	{
		public VSplitter() : base()
		{
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.Selectable, false);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Cursor = Cursors.VSplit;
		}

		/// <summary>
		/// The zone list and skin name are cleared together with the bitmap, so OnPaint falls back
		/// to BackColor if the control is painted again.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( skinBitmap != null )
				{
					skinBitmap.Dispose();
					skinBitmap = null;
					skin = null;
					z = null;
				}
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Public Properties
		[
				Browsable(true),
				Category("Grouper"),
				Description("If true the client is updated as the splitter is moved. Otherwise, only when it is released"),
		]
		public bool DragEvents
		{
			get 
			{ 
				return dragEvents;
			}
			set
			{
				dragEvents = value;
			}
		}
		[
			Browsable(true),
			Category("Grouper"),
			Description("Skin for horizontal splitter")
		]
		public string Skin
		{
			get
			{
				return skin;
			}
			set
			{
				SetSkin(value);
			}
		}

		[
			Browsable(true),
			Category("Grouper"),
			Description("Minimum X position of splitter")
		]
		public int Xmin
		{
			get
			{
				return xmin;
			}
			set
			{
				xmin = value;
			}
		}

		[
			Browsable(true),
			Category("Grouper"),
			Description("Max X Position of splitter")
		]
		public int Xmax
		{
			get
			{
				return xmax;
			}
			set
			{
				xmax = value;
			}
		}

		public delegate void OnVSplitMoved(object sender, Rectangle left, Rectangle right);

		[
		Category("Grouper"),
		DefaultValue(null),
		Description("Whent the v splitter is moved by the user")
		]
		public event OnVSplitMoved OnVSplitMove;
		#endregion

		// <summary>
		// Required designer variable.
		// </summary>
		private System.ComponentModel.Container components = null;

		protected string skin;
		protected bool dragEvents = false;
		protected int xmin = 0;
		protected int xmax = 2000;

		protected System.Collections.ArrayList z;
		protected Bitmap skinBitmap;

		private bool dragging = false;
		private int dragX;
		private int dragY;

		protected void SetSkin(string s)
		{
			skin = s;
			if( s != null )
			{
				bool status = Zone.ReadZones(skin, ref z, ref skinBitmap);
			}
		}

		/// <summary>
		/// Left empty because both branches of OnPaint cover the whole area.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Zone gripper;

			if( skinBitmap != null && z != null )
			{
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				
				Zone.StretchZone(e.Graphics, skinBitmap, Zone.FindZone(z, "background"), ClientRectangle);
				gripper = Zone.FindZone(z, "gripper");
				// The gripper sits at the left edge and is centred vertically: with a height of
				// 400 and a gripper 40 high, it is drawn at y 180.
				Zone.DrawZone(e.Graphics, skinBitmap, gripper, 0, ClientRectangle.Height/2 - gripper.Bounds.Height/2);
			}
			else
			{
				SolidBrush b = new SolidBrush(BackColor);
				try
				{
					e.Graphics.FillRectangle( b, e.Graphics.VisibleClipBounds );
				}
				finally
				{
					if( b != null )
						b.Dispose();
				}
			}
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The press offset is kept so the bar stays at the same place under the pointer while
			// it moves; BringToFront draws it above its siblings during the drag.
			if (e.Button == MouseButtons.Left)
			{
				// tell us when the mouse up happens even if it is outside our range
				Capture = true;

				dragging = true;
				dragX = e.X;
				dragY = e.Y;
				BringToFront();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (dragging)
			{
				// Subtracting the press offset gives the control's new top-left corner in its own
				// coordinates, which is then mapped to the parent's; only X is used, so the bar
				// never moves vertically.
				Point np = PointToScreen(new Point(e.X-dragX, e.Y-dragY));
				Point np1 = Parent.PointToClient(np);
				Location = Clamp(new Point(np1.X, Location.Y));
				if (dragEvents)
					FireMovedEvent();
				Parent.Update();
				Refresh();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && dragging)
			{
				Capture = false;
				dragging = false;
				FireMovedEvent();
				Refresh();
			}
		}

		/// <summary>
		/// Losing focus in the middle of a drag ends it in the same way as a button release, so the
		/// client still gets the final position.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			if (dragging)
			{
				Capture = false;
				dragging = false;
				FireMovedEvent();
				Refresh();
			}
		}

		// Adjust p into allowed coordinate range (inside the parent bounds and the max/min constraints)
		protected Point Clamp(Point p)
		{
			if (Parent == null)
				return p;

			int x = p.X; // new location
			// The parent bounds are applied first and Xmin/Xmax last, so Xmin and Xmax win on
			// conflict: with a parent width of 800, a width of 5 and x 900, the result is 794;
			// with Xmin 100 and x -20, 0 becomes 100.
			x = Math.Max(0, Math.Min(Parent.ClientRectangle.Width - 1-Width, x));
			x = Math.Max(xmin, Math.Min(xmax, x));
			return new Point(x, p.Y);
		}

		public void FireMovedEvent()
		{
			if (OnVSplitMove != null)
			{
				// With a parent of 800 by 600, X 300 and a width of 5, the areas are (0,0,300,600)
				// on the left and (305,0,495,600) on the right.
				Rectangle left = new Rectangle(0, 0, Location.X, Parent.ClientRectangle.Height);
				Rectangle right = new Rectangle(Location.X + Width, 0, Parent.ClientRectangle.Width - (Location.X + Width), Parent.ClientRectangle.Height);
				OnVSplitMove(this, left, right);
			}
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// VSplitter
			// 
			this.Name = "VSplitter";

		}

		public void ContainerResized()
		{
			// While the form is minimized nothing is clamped, so the position is not changed to
			// fit the parent's size at that time.
			if( FindForm() != null && FindForm().WindowState == FormWindowState.Minimized )
				return;

			Point p = Clamp(Location);
			if (p.X != Location.X)
			{
				Location = p;
				FireMovedEvent();
			}
		}

		private void MoveTo(int split)
		{
			if (Parent == null)
				return;
			Point pNewLoc = new Point(split, Location.Y); // new location
			Point p = Clamp(pNewLoc);
			// The event is raised only when clamping leaves a real change in X.
			if (p.X != Location.X)
			{
				Location = p;
				FireMovedEvent();
			}
		}

		public int Split
		{
			get { return Location.X; }
			set { MoveTo(value); }
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// ResizeRedraw is off, so without this call a resize would not stretch the skin again.
			Invalidate();
		}
	}
}
