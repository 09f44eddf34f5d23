/*
 * Image helpers. FindEncoder looks up the GDI+ encoder for an ImageFormat and caches it per
 * thread. GetThumbnail draws a bitmap into a box whose size GetThumbSize works out.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for ImageHelper.
	/// </summary>
	public class ImageHelper
	{
		public ImageHelper()
		{
		}

		/// <summary>
		/// ThreadStatic gives each thread its own table, which starts null, so FindEncoder creates
		/// it on that thread's first call.
		/// </summary>
		[ThreadStatic]
		protected static Hashtable imageEncoders;

		public static ImageCodecInfo FindEncoder(ImageFormat fmt)
		{
			if (imageEncoders == null)
			{
				imageEncoders = new Hashtable();
			}

			ImageCodecInfo codec = imageEncoders[fmt] as ImageCodecInfo;
			if (codec != null) 
			{
				return codec;
			}

			// A format with no encoder returns null and is not cached, so each such call scans the
			// encoder list again.
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
			foreach(ImageCodecInfo info in encoders)
			{
				if ( info.FormatID.Equals(fmt.Guid) )
				{
					imageEncoders[fmt] = info;
					return info;
				}
			}
			return null;
		}


		public static Bitmap GetThumbnail(Bitmap src, int kMW, int kMH)
		{
			// Upscale is off, so a source that already fits the box is copied at its own size.
			Size size = GetThumbSize(src.Width, src.Height, kMW, kMH, false);
			// The thumbnail keeps the source pixel format, except that indexed ones become 32bpp ARGB;
			// other formats that Graphics.FromImage cannot draw on throw here.
			Bitmap bmp = new Bitmap(size.Width, size.Height, (src.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : src.PixelFormat);
			using (Graphics g = Graphics.FromImage(bmp)) 
			{
				g.InterpolationMode      = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.SmoothingMode          = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				g.PixelOffsetMode		 = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				g.DrawImage(src, new Rectangle(Point.Empty, size), new Rectangle(Point.Empty, src.Size), GraphicsUnit.Pixel);
			}
			return bmp;
		}

		/// <summary>
		/// Keeps the aspect ratio by fitting to the tighter side. 1000x500 into 200x200: 200/1000 =
		/// 0.2 &lt; 200/500 = 0.4, so the width becomes 200 and the height 500 * 0.2 = 100. The int
		/// casts drop fractions.
		/// </summary>
		public static Size GetThumbSize(int sx, int sy, int mw, int mh, bool upscale) 
		{
			float s_x = (float)sx, s_y = (float)sy;
			float m_w = (float)mw, m_h = (float)mh;

			int nx, ny;
			// Sources that already fit are kept at their size unless upscale is set.
			if (s_x <= m_w && s_y <= m_h && !upscale) 
			{
				nx = sx; 
				ny = sy;
			} 
			else if (m_w/s_x < m_h/s_y) 
			{
				nx = mw;
				ny = (int)(s_y * (m_w / s_x));
			} 
			else 
			{
				ny = mh;
				nx = (int)(s_x * (m_h / s_y));
			}
			return new Size(nx,ny);
		}
	}
}
