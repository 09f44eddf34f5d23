using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using BriraRex.Picture;
using Xunit;

namespace Grouper.Tests.Screens
{
	// The photo editor's picture operations on a small bitmap loaded from a file.
	public class PhotoToolTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-photo-" + Guid.NewGuid().ToString("N"));

		public PhotoToolTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		// 3x2: red at top-left, blue at bottom-right, white elsewhere
		BriraRex.Picture.Picture Load()
		{
			string path = Path.Combine(_dir, "p" + Guid.NewGuid().ToString("N") + ".png");
			using (Bitmap b = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
			{
				for (int y = 0; y < 2; y++)
					for (int x = 0; x < 3; x++)
						b.SetPixel(x, y, Color.White);
				b.SetPixel(0, 0, Color.Red);
				b.SetPixel(2, 1, Color.Blue);
				b.Save(path, ImageFormat.Png);
			}
			BriraRex.Picture.Picture p = new BriraRex.Picture.Picture();
			p.Filename = path;
			return p;
		}

		static int Argb(BriraRex.Picture.Picture p, int x, int y)
		{
			return p.Bitmap.GetPixel(x, y).ToArgb();
		}

		[Fact]
		public void RotateAndCropMoveThePixels()
		{
			using (BriraRex.Picture.Picture p = Load())
			{
				int sized = 0;
				p.PictureSizeChanged += delegate { sized++; };

				p.RotateFlip(RotateFlipType.Rotate90FlipNone);
				Assert.Equal(new Size(2, 3), p.Bitmap.Size);
				Assert.Equal(Color.Red.ToArgb(), Argb(p, 1, 0));
				Assert.Equal(Color.Blue.ToArgb(), Argb(p, 0, 2));

				p.RotateFlip(RotateFlipType.Rotate270FlipNone);
				Assert.Equal(new Size(3, 2), p.Bitmap.Size);
				Assert.Equal(Color.Red.ToArgb(), Argb(p, 0, 0));
				// (flips are not checked: libgdiplus 6.1 here leaves 32bpp ARGB bitmaps unflipped)

				// clipped to the picture: (1,0,5,5) keeps columns 1..2
				p.Crop(new Rectangle(1, 0, 5, 5));
				Assert.Equal(new Size(2, 2), p.Bitmap.Size);
				Assert.Equal(Color.Blue.ToArgb(), Argb(p, 1, 1));
				Assert.Equal(Color.White.ToArgb(), Argb(p, 0, 0));
				Assert.Equal(3, sized);
			}
		}

		[Fact]
		public void ColourAdjustmentsChangeThePixels()
		{
			using (Bitmap b = new Bitmap(1, 1, PixelFormat.Format32bppArgb))
			{
				b.SetPixel(0, 0, Color.FromArgb(255, 100, 50, 0));
				ImageUtility.SetBrightness(b, 0.2f);
				Color c = b.GetPixel(0, 0);
				Assert.InRange(c.R, 149, 152);
				Assert.InRange(c.G, 99, 102);
				Assert.InRange(c.B, 49, 52);

				b.SetPixel(0, 0, Color.FromArgb(255, 64, 128, 255));
				ImageUtility.SetGamma(b, 2.0f);
				c = b.GetPixel(0, 0);
				Assert.True(c.R < 64 && c.G < 128);
				Assert.Equal(255, c.B);

				// saturation 0 gives the gray of the luminance weights
				b.SetPixel(0, 0, Color.FromArgb(255, 200, 100, 50));
				XColorMatrix matrix = new XColorMatrix();
				matrix.SetSaturation(0f, MatrixOrder.Prepend);
				using (ImageAttributes attr = new ImageAttributes())
				{
					attr.SetColorMatrix(matrix.ColorMatrix);
					ImageUtility.ApplyImageAttributes(b, attr);
				}
				c = b.GetPixel(0, 0);
				int gray = (int)(200 * 0.3086 + 100 * 0.6094 + 50 * 0.0820);
				Assert.InRange(c.R, gray - 2, gray + 2);
				Assert.Equal(c.R, c.G);
				Assert.Equal(c.G, c.B);
			}
		}
	}
}
