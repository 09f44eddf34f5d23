using System.Drawing;
using Grouper.CustomControls;
using Grouper.GroovieLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class TitleClipTests
	{
		// A title made in the Groovie Creator, then a box's caption ("Share Your Groovie?"): the
		// caption's text starts at its left (the title's centred format is its own).
		[Fact]
		public void ATitleLeavesTheCaptionsTextWhole()
		{
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				using (Font f = new Font("Arial", 20F))
				{
					show.CreateTitle(0, "Sunny Day", f, Color.White, Color.Black);
				}
			}
			finally
			{
				show.Dispose();
			}

			using (Font f = new Font("Arial", 13F, FontStyle.Bold, GraphicsUnit.Pixel))
			using (Bitmap caption = UIUtility.Singleton.MakeCaptionImage(f, "Share Your Groovie?", Color.FromArgb(28, 49, 92), Color.White, 5))
			{
				// the text is drawn 5 pixels in (its blur): nothing of it in the first 3 columns
				for (int x = 0; x < 3; x++)
					for (int y = 0; y < caption.Height; y++)
					{
						Color c = caption.GetPixel(x, y);
						Assert.False(c.A > 128 && c.R < 128, "text at " + x + "," + y);
					}
			}
		}
	}
}
