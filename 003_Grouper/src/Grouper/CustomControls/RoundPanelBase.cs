using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Base Panel class which draws its outline with rounded corners
	/// </summary>
	[Description("Base Class of all Panels with rounded corners")]
	public class RoundPanelBase : UIBaseControl
	{
		#region Radius
		/// <summary>
		/// Get or Set the radius
		/// </summary>
		[Category("Grouper")]
        [DefaultValue(16)]
		[Description("The Radius of the corners")]
		public int Radius
		{
			set
			{
                // Values below 1 are clamped to 1, so 0 or a negative number from the designer or
                // from code never reaches the outline math.
                radius = Math.Max(value, 1); // Radius must be positive
				// Handlers are told of the change before the repaint is queued. This event fires
				// on every assignment, even when the value does not change.
				if(RadiusChanged != null)
					RadiusChanged(this, new EventArgs());
				Invalidate();
			}
			get
			{
				return radius;
			}
		}
		/// <summary>Delegate to fire when the radius is changed</summary>
		public delegate void OnRadiusChanged(object sender, EventArgs e);
		/// <summary>Event fired when the radius changes</summary>
		[Category("Grouper"),
         Description("Radius of corners was change")]
		public event OnRadiusChanged RadiusChanged;
		#endregion

		private System.ComponentModel.Container components = null;

		/// <summary>The corner radius of the rectangle</summary>
		protected int radius = 5;

		#region Constructor
		/// <summary>
		/// With SupportsTransparentBackColor on and Opaque off, the parent shows through the
		/// corners that the rounded fill leaves uncovered.
		/// </summary>
		public RoundPanelBase()
		{
			// Set styles to create double buffered panel
			SetStyle(System.Windows.Forms.ControlStyles.Selectable, true);
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
            SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(System.Windows.Forms.ControlStyles.ContainerControl, true);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // This is set after InitializeComponent so the designer code cannot override the
            // transparent back colour.
            BackColor = Color.Transparent;
		} // end RoundPanelBase Constructor
		#endregion

		#region OnPaint
        /// <summary>
        /// The background is painted first so the area outside the path shows the parent. The shape
        /// is then filled with ForeColor, not BackColor.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
			using(GraphicsPath g_path = GetPanelOutline())
			{
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				using(SolidBrush b = new SolidBrush(ForeColor))
					e.Graphics.FillPath(b, g_path);
			}
		} // end OnPaint
		#endregion

		#region GetPanelOutline
		/// <summary>
		/// The caller owns the returned path and must dispose it, as OnPaint does with using.
		/// </summary>
		protected GraphicsPath GetPanelOutline()
		{
			GraphicsPath g_path = new GraphicsPath();
			// If the rect is smaller (width or height) than 2 * radius,
			// create a rect GraphicsPath and return it

            if (Width < (radius * 2) || Height < (radius * 2))
                g_path.AddRectangle(new Rectangle(0, 0, this.Width - 1, this.Height - 1));
            else
            {

                // The angle is 0 degrees, so Math.Tan gives 0 and pixel_wicket rounds to 0. That
                // makes lenght_pixel_wicket 0 for any radius.
                double angle = (0 * Math.PI) / 180;      // Radian Format for pixel wicket calculation
                double pixel_wicket = Math.Round(1 * Math.Tan(angle));
                
                float lenght_pixel_wicket = (float)(Math.Round((double)radius * pixel_wicket));

                // The right and bottom edges use Width - 1 and Height - 1 so the outline stays
                // within the last visible pixel column and row.
                float right_side = this.Width - 1;
                float bottom_side = this.Height - 1;
                float curve_radius = radius;

                // With lenght_pixel_wicket at 0, both inner control points of each corner curve
                // sit on the corner point itself. For example, with radius 16 the top-left curve
                // runs from (0,16) to (16,0) and is pulled toward (0,0). The four curves and lines
                // must be added in clockwise order so the figure closes into one outline.
                g_path.AddBezier(0, curve_radius, 0, (curve_radius - lenght_pixel_wicket), lenght_pixel_wicket, 0, curve_radius, 0);

                g_path.AddLine(curve_radius, 0, (right_side - curve_radius), 0);

                g_path.AddBezier((right_side - curve_radius), 0, (right_side - curve_radius + lenght_pixel_wicket), 0, right_side, lenght_pixel_wicket, right_side, curve_radius);

                g_path.AddLine(right_side, curve_radius, right_side, (bottom_side - curve_radius));

                g_path.AddBezier(right_side, (bottom_side - curve_radius), right_side, (bottom_side - curve_radius + lenght_pixel_wicket), (right_side - lenght_pixel_wicket), bottom_side, (right_side - curve_radius), bottom_side);

                g_path.AddLine((right_side - curve_radius), bottom_side, curve_radius, bottom_side);

                g_path.AddBezier(curve_radius, bottom_side, (curve_radius - lenght_pixel_wicket), bottom_side, 0, (bottom_side - lenght_pixel_wicket), 0, (bottom_side - curve_radius));

                g_path.CloseFigure();
            }

			return g_path;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
			if(disposing)
				if(components != null)
					components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// RoundPanelBase
			// 
			this.Name = "RoundPanel";
			this.Size = new System.Drawing.Size(152, 144);

		} // end InitializeComponent
		#endregion

	} // end class RoundPanelBase
} // end namespace Grouper.CustomControls
