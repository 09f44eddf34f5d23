/*
 * Draws a framed panel with a vertical three-color gradient caption strip at the top, a flat body
 * fill below it, and the control's Text centered in the caption over a one-pixel offset shadow.
 * The styles set in the constructor send all painting through OnPaint, and OnPaintBackground is
 * left empty. Text changes and resizes both invalidate the whole control, and the caption font is
 * built once on first paint and then reused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	public class PrimaryPanel : UIBaseControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Height in pixels of the gradient caption; the body fill starts at this y offset.
		/// </summary>
		protected int kCAPTION_HEIGHT = 19;
		protected Font titleFont;

		public PrimaryPanel()
		{
			SetStyle( ControlStyles.Opaque, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, false );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.DoubleBuffer, true );
			// ResizeRedraw is off, so OnResize invalidates explicitly instead.
			SetStyle( ControlStyles.ResizeRedraw, false );
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged (e);
			// The caption text is drawn in OnPaint, so a new Text needs a repaint to appear.
			Invalidate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawRectangle( Pens.Black, 0, 0, Width - 1, Height - 1 );

			// With the default 136x136 size the caption covers x 1 to 134 and y 1 to 19, just
			// inside the black border drawn above.
			Rectangle r = new Rectangle( 1, 1, Width - 2, kCAPTION_HEIGHT );
			// An angle of 90 runs the gradient top to bottom; the ColorBlend replaces the
			// White/Black end colors with three stops at the top, middle and bottom.
			using ( LinearGradientBrush b = new LinearGradientBrush( r, Color.White, Color.Black, 90, false ) )
			{
				ColorBlend cb = new ColorBlend(3);
				cb.Colors = new Color[3] { Color.FromArgb( 229, 230, 234 ), Color.FromArgb( 176, 185, 224 ), Color.FromArgb( 78, 103, 204 ) };
				cb.Positions = new float[3] { 0F, 0.5F, 1F };
				b.InterpolationColors = cb;
				e.Graphics.FillRectangle( b, r );
			}
			using ( SolidBrush fb = new SolidBrush( Color.FromArgb(229, 230, 234) ) )
				e.Graphics.FillRectangle( fb, 2, kCAPTION_HEIGHT, Width - 4, Height - 2 - kCAPTION_HEIGHT );

			if (Text != null && Text.Length > 0)
				using ( StringFormat format = StringFormat.GenericTypographic.Clone() as StringFormat )
				{
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Near;
					format.Trimming = StringTrimming.EllipsisWord;
					format.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.FitBlackBox;

					Rectangle rect = new Rectangle( 0, 2, Width, 19 );
					Rectangle shadow = rect;
					shadow.Offset( 1, 1 );

                    e.Graphics.CompositingMode = CompositingMode.SourceOver;
                    e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

					// The shadow copy goes first, one pixel right and down, so the dark text drawn
					// next lands on top of it.
					using ( SolidBrush sb = new SolidBrush( Color.FromArgb( 229, 230, 234 ) ) )
						e.Graphics.DrawString( Text, GetFont() , sb, shadow, format );

					using ( SolidBrush sb = new SolidBrush( Color.FromArgb( 0, 14, 128 ) ) )
						e.Graphics.DrawString( Text, GetFont(), sb, rect, format);

				}

		}


		protected Font GetFont()
		{
			// The font is built on first use and kept in titleFont; if building it throws, the
			// control's own Font is cached instead, so later paints do not try again.
			if (titleFont == null)
			{
				try
				{

					Client.Core.App.FixFPU();
					titleFont = new Font( "Arial", 12, FontStyle.Italic | FontStyle.Bold, GraphicsUnit.Pixel, 0 );
				}
				catch
				{
					titleFont = Font;
				}
			}
			return titleFont;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// do NOT call base class here to prevent background from clearing !
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			Invalidate();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{			
			this.Name = "PrimaryPanel";
			this.Size = new System.Drawing.Size(136, 136);
		}
		#endregion
	}
}
