/*
 * Sizes the tooltip to its measured text and footer, places it below its target rectangle or below
 * the mouse, keeps it inside the screen's working area, then shows it and starts the kill timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Forms
{
	/// <summary>
	/// Showing a tip: sized to its text and footer, put under the rectangle it describes (or under
	/// the mouse), kept on the screen, and closed by the kill timer.
	/// </summary>
	public partial class GToolTip
	{
		private const int kMAX_WIDTH = 300;

		private void ShowToolTipInternal(ToolTipInfo tti)
		{
			info = tti;

			// Both texts wrap at the 300-pixel maximum minus the padding on each side.
			int nTextWidth = kMAX_WIDTH - 2 * kSPACE;
			SizeF sizeText = SizeF.Empty;
			SizeF sizeFooter = SizeF.Empty;
			using (Graphics g = this.CreateGraphics())
			{
				if (info.Text != null)
					sizeText = g.MeasureString(info.Text, this.Font, nTextWidth, StringFormat.GenericTypographic);
				if (info.Footer != null)
					sizeFooter = g.MeasureString(info.Footer, footerFont, nTextWidth, StringFormat.GenericTypographic);
			}
			mainTextHeight = (int) Math.Ceiling(sizeText.Height);

			// The width is the wider of text and footer, plus padding on both sides and one pixel.
			// The height stacks the text over the footer in the same way.
			int nWidth = (int) Math.Ceiling(Math.Max(sizeText.Width, sizeFooter.Width)) + 2 * kSPACE + 1;
			int nHeight = mainTextHeight + (int) Math.Ceiling(sizeFooter.Height) + 2 * kSPACE + 1;
			textBounds = new Rectangle(kSPACE, kSPACE, nWidth - 2 * kSPACE, nHeight - 2 * kSPACE);

			// With no target rectangle, the tip goes 20 pixels below the cursor; otherwise it goes
			// 2 pixels below the rectangle.
			Point pt = info.ScreenRect.IsEmpty
				? new Point(Cursor.Position.X, Cursor.Position.Y + 20)
				: new Point(info.ScreenRect.Left, info.ScreenRect.Bottom + 2);
			Rectangle work = Screen.FromPoint(pt).WorkingArea;
			if (pt.X + nWidth > work.Right)
				pt.X = work.Right - nWidth;
			// If the tip would run past the bottom, it is flipped above the cursor or rectangle
			// instead.
			if (pt.Y + nHeight > work.Bottom)
				pt.Y = (info.ScreenRect.IsEmpty ? Cursor.Position.Y : info.ScreenRect.Top) - nHeight - 2;
			// These final clamps keep the top-left corner on the screen even when an earlier shift
			// pushed it off.
			pt.X = Math.Max(work.Left, pt.X);
			pt.Y = Math.Max(work.Top, pt.Y);

			this.Bounds = new Rectangle(pt, new Size(nWidth, nHeight));
			this.Opacity = 1.0;
			this.Show();
			killTimer.Enabled = true;
		}
	}
}
