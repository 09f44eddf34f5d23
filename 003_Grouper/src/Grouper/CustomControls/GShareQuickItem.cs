/*
 * Holds one folder with an indent level and paints it as a row. The paint order is background
 * fill, then a selection band behind the name, then a local or remote icon centred vertically,
 * then the folder name. The four icons live in static fields loaded by the first constructor call,
 * and DrawQuickItem reads them, so an item must have been constructed before any drawing. The text
 * format is also built once and shared.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BriraRex.Browsing;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public class GShareQuickItem
	{
		public IBrowseFolder folder;
		public int indent = 0;

		public const int kIDENT = 16;
		public const int kICON_SPACING = 6;
		
		protected static Image localFolderSmall;
		protected static Image localFolderLarge;
		protected static Image remoteFolderSmall;
		protected static Image remoteFolderLarge;

		public GShareQuickItem(IBrowseFolder f, int i)
		{
			folder = f;
			indent = i;

			// Only the small local icon is checked, because all four icons are loaded together.
			if (localFolderSmall == null)
			{
				localFolderSmall = Resources.Manager.GetBitmap("EbtnLocal16.png");
				localFolderLarge = Resources.Manager.GetBitmap("EbtnLocal32.png");
				remoteFolderSmall = Resources.Manager.GetBitmap("EbtnRemote16.png");
				remoteFolderLarge = Resources.Manager.GetBitmap("EbtnRemote32.png");
			}
		}

		public static void DrawQuickItem
		(
			Graphics g, 
			Font f, 
			Rectangle r, 
			Color backColor, 
			Color textColor, 
			Color selectionColor,
			bool  selected, 
			GShareQuickItem qi, 
			bool showIndent, 
			bool large
		)
		{
			// get width
			int bw = large ? localFolderLarge.Width : localFolderSmall.Width;

			// set rendering scheme.
			g.SmoothingMode = SmoothingMode.None;
			g.CompositingMode = CompositingMode.SourceOver;

			// background
			if (backColor != Color.Transparent)
			{
				using (SolidBrush bh2=new SolidBrush( backColor ) )
					g.FillRectangle( bh2, r );
			}

			// Rounded up so the selection band covers the whole measured name.
			int twidth = (int)Math.Ceiling((double)(g.MeasureString(qi.folder.Name, f).Width));

			// indent
			int i = showIndent ? qi.indent * kIDENT : 0;

			// selected?
			if (selected)
			{
				// The band starts at the icon's right edge. For example, with indent 2, i is 32,
				// so a 16-pixel icon puts the band at x = 48. The band is one pixel shorter than
				// the row.
				using (SolidBrush sel = new SolidBrush(UIPalette.Singleton.kSELECTION_COLOR))
					g.FillRectangle(sel, new RectangleF(i + bw, r.Top, twidth+kICON_SPACING, r.Height-1));
			}


			// draw text

			g.CompositingMode = CompositingMode.SourceOver;
			Image img = large ? localFolderLarge : localFolderSmall;
			if (qi.folder is RemoteFolder)
				img = large ? remoteFolderLarge : remoteFolderSmall;

			// Centres the icon vertically. A 24-pixel row with a 16-pixel icon draws it 4 pixels
			// below r.Top.
			g.DrawImage(img, new Point(i, r.Top + (r.Height/2 - img.Height/2)));
			
			g.CompositingMode = CompositingMode.SourceOver;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			g.SmoothingMode = SmoothingMode.HighQuality;
			using (SolidBrush tx = new SolidBrush(textColor))
			{
				// Text starts 6 pixels after the icon. The 1024-wide box lets long names run on,
				// with EllipsisPath trimming at the box edge.
				g.DrawString(qi.folder.Name, f, tx, 
					new RectangleF(i + bw + kICON_SPACING,r.Top, 1024, r.Height - 1), SFormat());
			}
		}

		// string alignment settings
		protected static StringFormat sf;
		protected static StringFormat SFormat()
		{
			// singleton support
			if (sf == null)
			{
				// Cloned so the settings below do not change the shared GenericTypographic format.
				sf = (StringFormat.GenericTypographic).Clone() as StringFormat;
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisPath;
				sf.FormatFlags |= StringFormatFlags.FitBlackBox;
			}

			return sf;
		}
	}
}
