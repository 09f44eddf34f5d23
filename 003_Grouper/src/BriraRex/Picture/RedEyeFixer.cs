using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BriraRex.Picture
{
	/// <summary>
	/// Takes the red out of a pupil. The sub-image is the part of the picture the user selected
	/// around one eye: its red pixels (by the CIELab a* axis) make a mask, holes in the mask (the
	/// glint) are filled, only the largest red island is kept, and in it the red channel is brought
	/// down to the mean of green and blue.
	/// </summary>
	public class RedEyeFixer
	{
		// a* above this counts as red (skin is about 10 to 20, a red pupil 40 and more)
		private const double kMIN_REDNESS = 30.0;

		public RedEyeFixer()
		{
		}

		/// <summary>
		/// Returns a new image of the sub-image's size with the red eye fixed; the caller disposes it.
		/// </summary>
		public Image ProcessSubImage(Image src)
		{
			Bitmap result = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				g.DrawImage(src, new Rectangle(0, 0, src.Width, src.Height), 0, 0, src.Width, src.Height, GraphicsUnit.Pixel);
			}

			// red pixels white, others black
			GrayMap redness = new GrayMap(result.Width, result.Height, 0);
			for (int y = 0; y < result.Height; y++)
			{
				for (int x = 0; x < result.Width; x++)
				{
					CIELab lab = RGBToLab(result.GetPixel(x, y));
					redness.SetPixel(x, y, (byte) Math.Max(0, Math.Min(255, (int) (lab.a * 2.0))));
				}
			}
			redness.Threshold((byte) (kMIN_REDNESS * 2.0));

			using (Bitmap mask = redness.GetBitmap())
			{
				// fill the holes of the red area (the glint) by filling the enclosed islands of its inverse
				BlobMap.InvertImage(mask);
				BlobMap holes = new BlobMap(mask);
				holes.FillHoles(mask);
				BlobMap.InvertImage(mask);

				// keep the pupil only
				BlobMap pupils = new BlobMap(mask);
				pupils.RemoveIslands(mask);

				for (int y = 0; y < result.Height; y++)
				{
					for (int x = 0; x < result.Width; x++)
					{
						Color m = mask.GetPixel(x, y);
						if ((m.R + m.G + m.B) > 0)
						{
							Color c = result.GetPixel(x, y);
							int r = Math.Min(c.R, (c.G + c.B) / 2);
							result.SetPixel(x, y, Color.FromArgb(c.A, r, c.G, c.B));
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// sRGB to CIELab (D65 white).
		/// </summary>
		private static CIELab RGBToLab(Color c)
		{
			double r = Linear(c.R / 255.0);
			double g = Linear(c.G / 255.0);
			double b = Linear(c.B / 255.0);

			double x = (r * 0.4124 + g * 0.3576 + b * 0.1805) / 0.95047;
			double y = (r * 0.2126 + g * 0.7152 + b * 0.0722) / 1.00000;
			double z = (r * 0.0193 + g * 0.1192 + b * 0.9505) / 1.08883;

			double fx = LabF(x);
			double fy = LabF(y);
			double fz = LabF(z);

			return new CIELab(116.0 * fy - 16.0, 500.0 * (fx - fy), 200.0 * (fy - fz));
		}

		private static double Linear(double v)
		{
			return (v <= 0.04045) ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
		}

		private static double LabF(double t)
		{
			return (t > 0.008856) ? Math.Pow(t, 1.0 / 3.0) : (7.787 * t + 16.0 / 116.0);
		}
	}
}
