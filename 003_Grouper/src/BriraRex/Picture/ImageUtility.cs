using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace BriraRex.Picture
{
	/// <summary>
	/// Image helpers: loading without keeping the file open, cutting, thumbnail sizes that keep
	/// the aspect ratio, text images, and the colour changes of the photo tools.
	/// </summary>
	public class ImageUtility
	{
		/// <summary>
		/// The picture in the file as a bitmap of the given format; the file is not kept open.
		/// </summary>
		public static Image CreateImage(string strPath, PixelFormat format)
		{
			using (FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (Image src = Image.FromStream(fs))
			{
				Bitmap bmp = new Bitmap(src.Width, src.Height, format);
				using (Graphics g = Graphics.FromImage(bmp))
					g.DrawImage(src, new Rectangle(0, 0, src.Width, src.Height));
				return bmp;
			}
		}

		/// <summary>
		/// A new image holding the part r of the image.
		/// </summary>
		public static Image CreateImage(Image src, Rectangle r)
		{
			Bitmap bmp = new Bitmap(Math.Max(1, r.Width), Math.Max(1, r.Height), PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bmp))
				g.DrawImage(src, new Rectangle(0, 0, r.Width, r.Height), r, GraphicsUnit.Pixel);
			return bmp;
		}

		/// <summary>
		/// The image scaled down (never up) to fit in w x h, keeping its aspect ratio.
		/// </summary>
		public static Image CreateThumbnail(Image src, int w, int h)
		{
			Point size = GetThumbSizeAR(src.Width, src.Height, w, h, false);
			Bitmap bmp = new Bitmap(Math.Max(1, size.X), Math.Max(1, size.Y), PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(src, new Rectangle(0, 0, bmp.Width, bmp.Height));
			}
			return bmp;
		}

		/// <summary>
		/// The size (X width, Y height) of a w x h picture fitted in maxW x maxH with its aspect
		/// ratio kept; a smaller picture keeps its size unless fUpscale.
		/// </summary>
		public static Point GetThumbSizeAR(int w, int h, int maxW, int maxH, bool fUpscale)
		{
			if (w <= 0 || h <= 0)
				return new Point(0, 0);
			if (!fUpscale && w <= maxW && h <= maxH)
				return new Point(w, h);
			double scale = Math.Min((double) maxW / w, (double) maxH / h);
			return new Point(Math.Max(1, (int) Math.Round(w * scale)), Math.Max(1, (int) Math.Round(h * scale)));
		}

		public static void DrawImageWithCorrectAspectRatio(Graphics g, Image img, Rectangle r, Color back, bool fUpscale)
		{
			DrawImageWithCorrectAspectRatio(g, img, r, back, fUpscale, 0f);
		}

		public static void DrawImageWithCorrectAspectRatio(Graphics g, Image img, Rectangle r, Color back, bool fUpscale, bool fGray)
		{
			DrawImageWithCorrectAspectRatio(g, img, r, back, fUpscale, fGray ? -1f : 0f);
		}

		/// <summary>
		/// Draws the image centred in r with its aspect ratio kept, on the background colour.
		/// saturation below 0 takes colour out (-1 gives grey).
		/// </summary>
		public static void DrawImageWithCorrectAspectRatio(Graphics g, Image img, Rectangle r, Color back, bool fUpscale, float saturation)
		{
			if (back != Color.Transparent && back.A != 0)
			{
				using (Brush b = new SolidBrush(back))
					g.FillRectangle(b, r);
			}
			if (img == null)
				return;

			Point size = GetThumbSizeAR(img.Width, img.Height, r.Width, r.Height, fUpscale);
			Rectangle dest = new Rectangle(r.X + (r.Width - size.X) / 2, r.Y + (r.Height - size.Y) / 2, size.X, size.Y);
			if (saturation == 0f)
			{
				g.DrawImage(img, dest, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
				return;
			}
			using (ImageAttributes attr = new ImageAttributes())
			{
				attr.SetColorMatrix(SaturationMatrix(1f + saturation));
				g.DrawImage(img, dest, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);
			}
		}

		private static ColorMatrix SaturationMatrix(float s)
		{
			const float lr = 0.3086f, lg = 0.6094f, lb = 0.0820f;
			float sr = (1 - s) * lr, sg = (1 - s) * lg, sb = (1 - s) * lb;
			return new ColorMatrix(new float[][]
			{
				new float[] { sr + s, sr, sr, 0, 0 },
				new float[] { sg, sg + s, sg, 0, 0 },
				new float[] { sb, sb, sb + s, 0, 0 },
				new float[] { 0, 0, 0, 1, 0 },
				new float[] { 0, 0, 0, 0, 1 }
			});
		}

		/// <summary>
		/// Draws the bitmap onto itself through the attributes (a colour matrix, gamma, ...).
		/// </summary>
		public static void ApplyImageAttributes(Bitmap bmp, ImageAttributes attr)
		{
			using (Bitmap copy = new Bitmap(bmp))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.CompositingMode = CompositingMode.SourceCopy;
				g.DrawImage(copy, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, copy.Width, copy.Height, GraphicsUnit.Pixel, attr);
			}
		}

		/// <summary>
		/// Adds f (-1 to 1) of full white to each colour channel.
		/// </summary>
		public static void SetBrightness(Bitmap bmp, float f)
		{
			using (ImageAttributes attr = new ImageAttributes())
			{
				attr.SetColorMatrix(new ColorMatrix(new float[][]
				{
					new float[] { 1, 0, 0, 0, 0 },
					new float[] { 0, 1, 0, 0, 0 },
					new float[] { 0, 0, 1, 0, 0 },
					new float[] { 0, 0, 0, 1, 0 },
					new float[] { f, f, f, 0, 1 }
				}));
				ApplyImageAttributes(bmp, attr);
			}
		}

		public static void SetGamma(Bitmap bmp, float gamma)
		{
			using (ImageAttributes attr = new ImageAttributes())
			{
				attr.SetGamma(gamma);
				ApplyImageAttributes(bmp, attr);
			}
		}

		/// <summary>
		/// The text in fill colour over an outline of nOutline pixels, on the background colour,
		/// r's size; fWrap lets it wrap onto more lines.
		/// </summary>
		public static Bitmap GetOutlinedText(string strText, Font font, Rectangle r, Color back, Color fill, Color outline, int nOutline, bool fWrap)
		{
			StringFormat format = new StringFormat();
			if (!fWrap)
				format.FormatFlags |= StringFormatFlags.NoWrap;
			format.Trimming = StringTrimming.EllipsisCharacter;
			return GetTextImage(strText, font, r, back, fill, outline, nOutline, nOutline, nOutline, format);
		}

		/// <summary>
		/// The text in fill colour with an outline of nOutline pixels, moved by (dx, dy) from the
		/// top left of an image of r's size, laid out with the format.
		/// </summary>
		public static Bitmap GetTextImage(string strText, Font font, Rectangle r, Color back, Color fill, Color outline,
			int nOutline, int dx, int dy, StringFormat format)
		{
			Bitmap bmp = new Bitmap(Math.Max(1, r.Width), Math.Max(1, r.Height), PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(back);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				if (strText == null || strText.Length == 0)
					return bmp;
				RectangleF layout = new RectangleF(dx, dy, Math.Max(1, r.Width - 2 * dx), Math.Max(1, r.Height - 2 * dy));
				using (GraphicsPath path = new GraphicsPath())
				{
					path.AddString(strText, font.FontFamily, (int) font.Style, g.DpiY * font.SizeInPoints / 72f, layout, format);
					if (nOutline > 0)
					{
						using (Pen pen = new Pen(outline, nOutline))
						{
							pen.LineJoin = LineJoin.Round;
							g.DrawPath(pen, path);
						}
					}
					using (Brush b = new SolidBrush(fill))
						g.FillPath(b, path);
				}
			}
			return bmp;
		}

		/// <summary>
		/// Full-range YCbCr (as JPEG uses) of an RGB colour, each 0 to 255.
		/// </summary>
		public static void RGB2YCbCr(int r, int g, int b, ref float y, ref float cb, ref float cr)
		{
			y = 0.299f * r + 0.587f * g + 0.114f * b;
			cb = 128f - 0.168736f * r - 0.331264f * g + 0.5f * b;
			cr = 128f + 0.5f * r - 0.418688f * g - 0.081312f * b;
		}
	}
}
