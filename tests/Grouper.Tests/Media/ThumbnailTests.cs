using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Grouper.Sharing.Utils;
using Xunit;

namespace Grouper.Tests.Media
{
	public class ThumbnailTests
	{
		/// <summary>
		/// A picture the image library can't read falls back to the shell, which has no thumbnail
		/// here: no thumbnail, not an error (a search's answer lists such files with the rest).
		/// </summary>
		[Fact]
		public void APictureNothingCanReadGivesNoThumbnail()
		{
			string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
			File.WriteAllText(strFile, "not a picture");
			try
			{
				Assert.Null(ThumbnailCreator.GetThumbnail(strFile, 96, 96));
			}
			finally
			{
				File.Delete(strFile);
			}
		}

		/// <summary>
		/// A PNG half red, half transparent: the thumbnail keeps the transparent half transparent.
		/// </summary>
		[Fact]
		public void ATransparentPictureKeepsItsTransparencyInTheThumbnail()
		{
			string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			using (Bitmap bmp = new Bitmap(40, 40, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.Transparent);
					g.FillRectangle(Brushes.Red, 0, 0, 20, 40);
				}
				bmp.Save(strFile, ImageFormat.Png);
			}
			try
			{
				using (Bitmap thumbnail = ThumbnailCreator.GetThumbnail(strFile, 96, 96))
				{
					Assert.Equal(255, thumbnail.GetPixel(5, 20).A);
					Assert.Equal(0, thumbnail.GetPixel(35, 20).A);
				}
			}
			finally
			{
				File.Delete(strFile);
			}
		}
	}
}
