using System.Drawing;
using System.Windows.Forms;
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

		// titles made for a show that already holds a clip: the title goes first, the credits last
		[Fact]
		public void CreditsGoAfterTheClips()
		{
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				GroovieMediaClip video = new GroovieMediaClip();
				show.InsertExistingMedia(0, video);
				show.CreateTitles("Alice", "title.jpg", "credits.jpg");
				Assert.Equal(3, show.Clips.Count);
				Assert.Same(video, show.Clips[1]);
			}
			finally
			{
				show.Dispose();
			}
		}

		// The Groovie Title Editor, as a title item of the timeline opens it: the preview on the
		// screen follows the text as it is typed.
		[Fact]
		public void TheTitleEditorsPreviewFollowsTheText()
		{
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				using (Font f = new Font("Arial", 40F))
				using (GVideoTitleEditor editor = new GVideoTitleEditor(new Size(320, 240), show.CreateTitle(0, "Groovie by Alice", f, Color.White, Color.Black)))
				{
					editor.Show();
					BitmapPanel preview = Find<BitmapPanel>(editor);
					Bitmap before = OnScreen(preview);
					Find<GTextBox>(editor).Text = "Summer Trip";
					Bitmap after = OnScreen(preview);
					bool changed = false;
					for (int x = 0; x < before.Width; x++)
						for (int y = 0; y < before.Height; y++)
							changed |= before.GetPixel(x, y) != after.GetPixel(x, y);
					Assert.True(changed);
				}
			}
			finally
			{
				show.Dispose();
			}
		}

		// what the screen shows of c once its paints are done
		internal static Bitmap OnScreen(Control c)
		{
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
			Bitmap b = new Bitmap(c.Width, c.Height);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.CopyFromScreen(c.PointToScreen(Point.Empty), Point.Empty, c.Size);
			}
			return b;
		}

		// the black pixels the screen shows of r (in c) but in besides, once c's paints are done
		internal static int Black(Control c, Rectangle r, Rectangle besides)
		{
			int n = 0;
			using (Bitmap b = OnScreen(c))
				for (int x = r.Left; x < r.Right; x++)
					for (int y = r.Top; y < r.Bottom; y++)
						if (b.GetPixel(x, y).ToArgb() == Color.Black.ToArgb() && !besides.Contains(x, y))
							n++;
			return n;
		}

		static T Find<T>(Control c) where T : Control
		{
			foreach (Control child in c.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
