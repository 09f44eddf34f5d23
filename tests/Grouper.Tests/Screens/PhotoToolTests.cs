using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using BriraRex.Forms;
using BriraRex.Picture;
using Xunit;

namespace Grouper.Tests.Screens
{
	// The photo editor's tools (as PEdit lists them) on a small picture loaded from a file, driven
	// through their panels.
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

		internal static BriraRex.Picture.Picture Load(string dir, Bitmap b)
		{
			string path = Path.Combine(dir, "p" + Guid.NewGuid().ToString("N") + ".png");
			b.Save(path, ImageFormat.Png);
			BriraRex.Picture.Picture p = new BriraRex.Picture.Picture();
			p.Filename = path;
			return p;
		}

		// 3x2: red at top-left, blue at bottom-right, white elsewhere
		BriraRex.Picture.Picture Load()
		{
			using (Bitmap b = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
			{
				for (int y = 0; y < 2; y++)
					for (int x = 0; x < 3; x++)
						b.SetPixel(x, y, Color.White);
				b.SetPixel(0, 0, Color.Red);
				b.SetPixel(2, 1, Color.Blue);
				return Load(_dir, b);
			}
		}

		// The panel's buttons are pressed as the editor shows them: on a visible form.
		internal static void Press(Control panel, Button button)
		{
			using (Form f = new Form())
			{
				f.Controls.Add(panel);
				f.Show();
				button.PerformClick();
				f.Controls.Remove(panel);
			}
		}

		[Fact]
		public void RotateAndCropMoveThePixels()
		{
			using (BriraRex.Picture.Picture p = Load())
			{
				int sized = 0;
				p.PictureSizeChanged += delegate { sized++; };

				RotateFlipTool rotate = new RotateFlipTool();
				rotate.Activate(p);
				RotateFlipControl rc = (RotateFlipControl)rotate.GetInterface();
				Press(rc, rc.rightButton);
				Assert.Equal(new Size(2, 3), p.Bitmap.Size);
				Assert.Equal(Color.Red.ToArgb(), p.Bitmap.GetPixel(1, 0).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), p.Bitmap.GetPixel(0, 2).ToArgb());
				Press(rc, rc.leftButton);
				Assert.Equal(new Size(3, 2), p.Bitmap.Size);
				Assert.Equal(Color.Red.ToArgb(), p.Bitmap.GetPixel(0, 0).ToArgb());
				// (flips are not checked: libgdiplus 6.1 here leaves 32bpp ARGB bitmaps unflipped)

				// the selection is clipped to the picture: (1,0,5,5) keeps columns 1..2
				CropTool crop = new CropTool();
				crop.Activate(p);
				CropControl cc = (CropControl)crop.GetInterface();
				crop.SelectionChanged(Rectangle.Empty);
				Assert.False(cc.applyButton.Enabled);
				crop.SelectionChanged(new Rectangle(1, 0, 5, 5));
				Press(cc, cc.applyButton);
				Assert.Equal(new Size(2, 2), p.Bitmap.Size);
				Assert.Equal(Color.Blue.ToArgb(), p.Bitmap.GetPixel(1, 1).ToArgb());
				Assert.Equal(Color.White.ToArgb(), p.Bitmap.GetPixel(0, 0).ToArgb());
				Assert.Equal(3, sized);
			}
		}

		[Fact]
		public void ColourSlidersPreviewTheChangedPixels()
		{
			using (Bitmap b = new Bitmap(1, 1, PixelFormat.Format32bppArgb))
			{
				b.SetPixel(0, 0, Color.FromArgb(255, 200, 100, 50));
				using (BriraRex.Picture.Picture p = Load(_dir, b))
				{
					BrightnessContrastTool bright = new BrightnessContrastTool();
					bright.Activate(p);
					((BrightnessContrastControl)bright.GetInterface()).brightTrack.Value = 20;
					Color c = p.Proxy.GetPixel(0, 0);
					Assert.InRange(c.G, 149, 152);
					Assert.InRange(c.B, 99, 102);
					// the preview leaves the picture itself as it was
					Assert.Equal(100, p.Bitmap.GetPixel(0, 0).G);

					GammaTool gamma = new GammaTool();
					gamma.Activate(p);
					((GammaControl)gamma.GetInterface()).gammaTrack.Value = 2000;
					c = p.Proxy.GetPixel(0, 0);
					Assert.True(c.R < 200 && c.G < 100 && c.B < 50);

					// saturation 0 gives the gray of the luminance weights
					SaturationTool saturation = new SaturationTool();
					saturation.Activate(p);
					((SaturationControl)saturation.GetInterface()).saturationTrack.Value = 0;
					c = p.Proxy.GetPixel(0, 0);
					int gray = (int)(200 * 0.3086 + 100 * 0.6094 + 50 * 0.0820);
					Assert.InRange(c.R, gray - 2, gray + 2);
					Assert.Equal(c.R, c.G);
					Assert.Equal(c.G, c.B);
				}
			}
		}
	}
}
