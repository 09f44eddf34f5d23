/*
 * Builds a 30x30 skin-coloured picture with a red pupil at its centre, a white glint inside the
 * pupil and two stray red pixels, one inside the selection and one outside. It then applies the
 * red eye tool to a 20x20 selection through its panel. The checks are that the pupil turns dark
 * while the glint, the skin and both stray pixels keep their colours.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BriraRex.Forms;
using BriraRex.Picture;
using Xunit;

namespace Grouper.Tests.Screens
{
	// The red eye tool on a selection around one eye.
	public class RedEyeTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-redeye-" + Guid.NewGuid().ToString("N"));

		public RedEyeTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		[Fact]
		public void TheRedPupilLosesItsRedAndTheRestStays()
		{
			Color skin = Color.FromArgb(255, 220, 170, 140);
			Color pupil = Color.FromArgb(255, 200, 30, 30);
			using (Bitmap b = new Bitmap(30, 30, PixelFormat.Format32bppArgb))
			{
				for (int y = 0; y < 30; y++)
					for (int x = 0; x < 30; x++)
					{
						int dx = x - 15, dy = y - 15;
						// A disc of radius 4 around (15,15): for example (17,15) gives 4 and
						// (15,12) gives 9, both at most 16.
						b.SetPixel(x, y, (dx * dx + dy * dy <= 16) ? pupil : skin);
					}
				b.SetPixel(15, 15, Color.White);    // the glint, inside the pupil
				b.SetPixel(6, 6, pupil);            // a small red speck apart from the pupil
				b.SetPixel(2, 2, pupil);            // red outside the selection

				using (BriraRex.Picture.Picture p = PhotoToolTests.Load(_dir, b))
				{
					int changed = 0;
					p.PictureChanged += delegate { changed++; };
					RedEyeTool tool = new RedEyeTool();
					tool.Activate(p);
					RedEyeControl rc = (RedEyeControl)tool.GetInterface();
					// Covers x and y from 5 to 24, so (6,6) falls inside and (2,2) outside.
					tool.SelectionChanged(new Rectangle(5, 5, 20, 20));
					PhotoToolTests.Press(rc, rc.applyButton);

					// The pupil's green and blue at 30, with red brought to the same 30.
					Color dark = Color.FromArgb(255, 30, 30, 30);
					// One apply raises PictureChanged once.
					Assert.Equal(1, changed);
					Assert.Equal(dark.ToArgb(), p.Bitmap.GetPixel(17, 15).ToArgb());
					Assert.Equal(dark.ToArgb(), p.Bitmap.GetPixel(15, 12).ToArgb());
					Assert.Equal(Color.White.ToArgb(), p.Bitmap.GetPixel(15, 15).ToArgb());
					Assert.Equal(skin.ToArgb(), p.Bitmap.GetPixel(22, 22).ToArgb());
					Assert.Equal(pupil.ToArgb(), p.Bitmap.GetPixel(6, 6).ToArgb());
					Assert.Equal(pupil.ToArgb(), p.Bitmap.GetPixel(2, 2).ToArgb());
				}
			}
		}
	}
}
