/*
 * Draws a container panel as a rounded rectangle with an optional title caption set on its top
 * edge. OnPaint does all the drawing, including the area outside the rounded shape, because
 * OnPaintBackground is left empty. The caption is a cached bitmap that UpdateTextImage rebuilds
 * when the text, font, enabled state, inside color or text color changes; the old bitmap is freed
 * before each rebuild and on dispose. DockPadding keeps docked children inside the outline and
 * below the caption, and focus that lands on the box itself is passed on to a selectable control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Grouper.CustomControls
{
	public class GrouperBox : UIBaseControl
	{
		#region Designer Fields
		private System.ComponentModel.Container components = null;
		#endregion
		#region Private/Protected Fields		
		protected Bitmap textImage;
		protected Color insideColor = Color.White;
		protected Color textColor = Color.FromArgb(28,49,92);

		protected int radius = 6;
		protected Color outside = Color.Transparent;
		protected Color outlineColor = Color.Empty;
		protected float outlineWidth = 1;
		#endregion
		#region Public Properties
		[Category("Grouper")]
		[Description("Color inside of rounded rectangle")]
		[DefaultValue(typeof(System.Drawing.Color), "255,255,255")]
		public Color InsideColor
		{
			get{return insideColor;}
			set
			{
				// The caption bitmap is made with insideColor as one of its colors, so it is
				// rebuilt along with the repaint.
				insideColor = value;
				this.UpdateTextImage();
				this.Invalidate();
			}
		}

		[Category("Grouper")]
		[Description("Color of title text")]
		[DefaultValue(typeof(System.Drawing.Color), "28,49,92")]
		public Color TextColor
		{
			get{return textColor;}
			set
			{
				textColor = value;
				this.UpdateTextImage();
				this.Invalidate();
			}
		}
		[Category("Grouper")]
		[Description("The Radius of the corners")]
		[DefaultValue(6)]
		public int Radius
		{
			get{return radius;}
			set
			{
				// Values below 1 become 1, so 0 or a negative radius still yields a rounded path.
				radius = Math.Max(value,1);
				this.Invalidate();
			}
		}
		[Category("Grouper")]
		[Description("Color of the rounded outline; the title text color when not set")]
		public Color OutlineColor
		{
			// Color.Empty means unset: the outline then follows TextColor, and assigning
			// Color.Empty restores that behavior.
			get{return outlineColor.IsEmpty ? textColor : outlineColor;}
			set
			{
				outlineColor = value;
				this.Invalidate();
			}
		}
		[Category("Grouper")]
		[Description("Width of the rounded outline")]
		[DefaultValue(1F)]
		public float OutlineWidth
		{
			get{return outlineWidth;}
			set
			{
				outlineWidth = value;
				this.Invalidate();
			}
		}
		[Category("Grouper")]
		[Description("Color outside of rounded rectangle")]
		public Color OutsideColor
		{
			get{return outside;}
			set{SetOutside(value);}
		}
		[DefaultValue(typeof(System.Drawing.Font), "Arial, 13px, style=Bold")]
		public override Font Font
		{
			get{return base.Font;}
			set{base.Font = value;}
		}
		[Category("Grouper")]
		[Browsable(true)]
		[DefaultValue(true)]
		[Description("Forward focus to the next control when focused.")]
		public override bool ForwardFocus
		{
			get{return base.ForwardFocus;}
			set{base.ForwardFocus = value;}
		}
        #endregion
		#region Private Properties
		private bool HasText
		{
			get {return this.Text!=null && this.Text!="";}
		}

		#endregion
		#region Constructors
		public GrouperBox():base()
		{
			SetStyle(ControlStyles.ResizeRedraw,true);
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ContainerControl, true);
			SetStyle(ControlStyles.Selectable,true);

			// These paddings hold only until Text first changes; after that, OnTextChanged sets
			// Top to 22 with a caption or 10 without one.
			this.DockPadding.All = 12;
			this.DockPadding.Top = 26;
			InitializeComponent();
			// A transparent back color works only because SupportsTransparentBackColor is set
			// above.
			this.BackColor = Color.Transparent;
			this.ForwardFocus = true;
			this.Font = new System.Drawing.Font("Arial", 13.0F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
		}
		#endregion
		#region Overridables
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp=base.CreateParams;
				cp.ExStyle|=0x00010000;
				return cp;
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				this.DisposeTextImage();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Left empty so the background isn't painted twice; OnPaint paints it first itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// A transparent outside color lets the base class paint what lies behind the control;
			// any other color is copied straight over the visible clip area.
			if (outside==Color.Transparent) 
				base.OnPaintBackground(e);
			else
				using (SolidBrush bk=new SolidBrush(outside))
				{
					e.Graphics.SmoothingMode = SmoothingMode.None;
					e.Graphics.CompositingMode = CompositingMode.SourceCopy;
					e.Graphics.FillRectangle(bk, e.Graphics.VisibleClipBounds);
				}			

			using (GraphicsPath path = GetPanelOutline())
			{
				using (SolidBrush sb = new SolidBrush(this.InsideColor))
				{
					// The inside is filled with SourceCopy and no smoothing, giving hard edges;
					// the outline drawn next uses smoothing and SourceOver to blend over those
					// edges.
					e.Graphics.SmoothingMode = SmoothingMode.None;
					e.Graphics.CompositingMode = CompositingMode.SourceCopy;
					e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
					e.Graphics.FillPath(sb, path);
				}

				using (Pen pen = new Pen(this.OutlineColor, this.OutlineWidth))
				{
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
					e.Graphics.CompositingMode = CompositingMode.SourceOver;
					e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
					e.Graphics.DrawPath(pen, path);
				}

			}

			if (this.HasText && this.textImage != null)
				e.Graphics.DrawImage(this.textImage, this.Font.Height, 0); // Height, because caption should start half way down
		}
		#endregion
		#region Caption Methods
		protected void DisposeTextImage()
		{
			if (this.textImage != null)
			{
				this.textImage.Dispose();
				this.textImage = null;
			}
		}

		protected void UpdateTextImage()
		{
			// Leaves textImage null when there is no text, and OnPaint checks for that before
			// drawing the caption.
			this.DisposeTextImage();
			if (this.Text!=null && this.Text.Length>0)
				this.textImage = UIUtility.Singleton.MakeCaptionImage(Font, this.Text, textColor, insideColor, 5);
		}

		protected GraphicsPath GetPanelOutline()
		{
			// With a caption, the outline's top moves down to three quarters of the font height so
			// the caption crosses it, e.g. Font.Height 16 puts the top at y = 12 and the rectangle
			// height at Height - 14; without a caption the top sits at 1.
			float offset = HasText ? this.Font.Height * 0.75F : 1;

			return UIUtility.Singleton.GetRoundedRect(new RectangleF(1,
				offset,
				(float)this.Width - 2,
				(float)this.Height - 2 - offset),radius);
		}
		#endregion

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		public void SetOutside(Color c)
		{
			outside=c;
			// Before the handle exists, or after disposal, there is nothing to repaint, but the
			// new color is still kept for the first paint.
			if (IsHandleCreated && !IsDisposed)
			{
				this.Invalidate();
			}

		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			DockPadding.Top = HasText ? 22 : 10;
			this.UpdateTextImage();
			this.Invalidate();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			this.UpdateTextImage();
			this.Invalidate();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			this.UpdateTextImage();
			this.Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// SelectNextControl starting from this box looks forward through its own children,
			// wrapping around; if none can take focus, the parent is asked to move on past this
			// box.
			if (!SelectNextControl(this, true, true, true, true) && Parent != null)
			{
				// Current container doesn't have any selectable controls - try the parent's
				Parent.SelectNextControl(this, true, true, true, true);
			}

			base.OnGotFocus (e);
		}


		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new DockPaddingEdges DockPadding 
		{
			get 
			{
				return base.DockPadding;
			}
		}

	}
}
