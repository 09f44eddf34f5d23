using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using Resources;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Framed panel with a caption image drawn at its top.
	/// </summary>
	public class BillBoardPanel : BitmapFramePanel
	{
		private System.ComponentModel.Container components = null;
		protected bool			alignLeft		= true;
		public BillBoardPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		/// <summary>
		/// Pixel offset of the caption image from the top edge and from the left or right edge.
		/// </summary>
		const int kCAPTION_XO = 4, kCAPTION_YO = 4;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Release managed resources
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		[Browsable(true), DescriptionAttribute("If true caption image is aligned to the left, otherwise to the right"), CategoryAttribute("Grouper")]
		public bool AlignLeft 
		{
			get 
			{
				return alignLeft;
			}
			set 
			{
				alignLeft = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The caption image is drawn after the base frame so it sits on top; unscaled, so it keeps
		/// its own pixel size.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			if (picture != null)
			{
				e.Graphics.CompositingMode    = CompositingMode.SourceOver;
				e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
				if (alignLeft)
					e.Graphics.DrawImageUnscaled(picture, kCAPTION_XO, kCAPTION_YO);
				else
					e.Graphics.DrawImageUnscaled(picture, Width-picture.Width-kCAPTION_XO, kCAPTION_YO);
			}
		}

		private void InitializeComponent()
		{
			this.Name = "BillBoardPanel";
		}
	}
}
