using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Grouper.GroovieLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class SlideShowPreviewTests
	{
		[Fact]
		public void PicturesWithASoundtrackPreviewToTheEndAndRewind()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				AddPicturesAndMusic(show, folder);
				show.RebuildTimeline(true);

				// three 1 s pictures, each overlapping the next by 0.25 s
				Assert.Equal(new Size(640, 480), ((GroovieMediaClip)show.Clips[0]).MediaSize);
				Assert.Equal(1.0, show.Soundtrack.FullDuration, 3);
				Assert.Equal(2.5, show.Preview.Duration, 3);
				int changes = 0;
				ManualResetEvent finished = new ManualResetEvent(false);
				show.Preview.PlayStateChanged += delegate
				{
					if (++changes == 2)
					{
						finished.Set();
					}
				};
				show.Preview.Play();
				Thread.Sleep(1000);
				Assert.True(show.Preview.IsPlaying);
				Assert.InRange(show.Preview.Position, 0.8, 1.6);
				Assert.True(finished.WaitOne(5000));
				Assert.False(show.Preview.IsPlaying);
				Assert.Equal(0.0, show.Preview.Position);
			}
			finally
			{
				show.Dispose();
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Three 640x480 pictures of 1 s, overlapping by 0.25 s, and a soundtrack of one second of
		/// 8 kHz 8-bit mono (music.wav in folder), as the editor adds them; the soundtrack's path.
		/// </summary>
		internal static string AddPicturesAndMusic(SlideShowManager show, string folder)
		{
			for (int i = 0; i < 3; i++)
			{
				string picture = Path.Combine(folder, "picture" + i + ".png");
				using (Bitmap b = new Bitmap(640, 480))
				{
					b.Save(picture, ImageFormat.Png);
				}
				Assert.True(show.InsertSourceMedia(i, picture));
			}
			// one second of 8 kHz 8-bit mono
			string music = Path.Combine(folder, "music.wav");
			using (BinaryWriter w = new BinaryWriter(File.Create(music)))
			{
				w.Write("RIFF".ToCharArray()); w.Write(36 + 8000); w.Write("WAVEfmt ".ToCharArray());
				w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
				w.Write("data".ToCharArray()); w.Write(8000); w.Write(new byte[8000]);
			}
			show.SoundtrackFilename = music;
			show.KBDuration = 1.0;
			show.TransitionDuration = 0.25;
			return music;
		}
	}
}
