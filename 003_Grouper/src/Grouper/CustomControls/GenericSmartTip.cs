using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A smart tip showing a text (monospaced, as dumps are) and optionally a picture above it,
	/// sized to fit both.
	/// </summary>
	public class GenericSmartTip : UIBaseControl
	{
		protected const int kMARGIN = 6;
		protected const int kMAX_WIDTH = 600;

		protected string tipText;
		protected Font tipFont = new Font(FontFamily.GenericMonospace, 11F, FontStyle.Regular, GraphicsUnit.Pixel);

		public GenericSmartTip(string text, Image image)
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);
			tipText = text == null ? "" : text;
			if (image != null)
				SetPicture(image);
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
			// Text wraps at 600 pixels at most; the height is unbounded.
			Size textSize = TextRenderer.MeasureText(tipText, tipFont, new Size(kMAX_WIDTH, int.MaxValue), TextFormatFlags.WordBreak);
			int w = Math.Max(textSize.Width, image == null ? 0 : image.Width);
			// The margin between picture and text is added only when there is a picture.
			int h = textSize.Height + (image == null ? 0 : image.Height + kMARGIN);
			Size = new Size(w + kMARGIN * 2, h + kMARGIN * 2);
		}

		public string TipText
		{
			get { return tipText; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush b = new SolidBrush(BackColor))
			{
				e.Graphics.FillRectangle(b, ClientRectangle);
			}
			int y = kMARGIN;
			if (picture != null)
			{
				e.Graphics.DrawImage(picture, kMARGIN, y, picture.Width, picture.Height);
				y += picture.Height + kMARGIN;
			}
			TextRenderer.DrawText(e.Graphics, tipText, tipFont,
				new Rectangle(kMARGIN, y, ClientRectangle.Width - kMARGIN * 2, ClientRectangle.Height - y - kMARGIN),
				ForeColor, TextFormatFlags.WordBreak);
			using (Pen p = new Pen(SystemColors.WindowFrame))
			{
				// Width - 1 and Height - 1 keep the right and bottom edges inside the control.
				e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The font belongs to the tip and is released with it.
			if (disposing)
				tipFont.Dispose();
			base.Dispose(disposing);
		}
	}
}
