/*
 * These tests cover SlideShowManager output and nearby media helpers. One renders a full Groovie
 * from three pictures and a soundtrack after a cancelled render has left no file, and two check
 * that CreateOutputBegin throws at once for a missing video or an empty timeline. Another
 * transcodes a handmade AVI into a watermarked preview and a thumbnail, and the last loads a
 * thumbnail through LocalFileImageProvider. Completion events set a ManualResetEvent that the test
 * waits on with a timeout. Output is checked by bytes: Slice compares the metadata line at the
 * start, and IndexOf searches for the source file's bytes inside.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using Grouper.GroovieLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class GroovieOutputTests
	{
		[Fact]
		public void CreateWritesTheGroovieAndCancelWritesNothing()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				// The helper writes picture0..2.png and music.wav into the folder and returns
				// music.wav's path.
				string music = SlideShowPreviewTests.AddPicturesAndMusic(show, folder);
				show.Title = "BlueDay";
				show.Author = "me";
				show.Description = "three pictures";
				show.RebuildTimeline(true);
				ManualResetEvent done = new ManualResetEvent(false);
				show.RenderComplete += delegate { done.Set(); };

				// cancelled half way: no file, and the preview plays again
				string cancelled = Path.Combine(folder, "Cancelled.wmv");
				show.CreateOutputBegin(cancelled, true);
				// Cancel one second into the render, then give it 2.5 s to wind down before
				// checking.
				Thread.Sleep(1000);
				show.CancelRenderOutputMedia();
				Thread.Sleep(2500);
				Assert.False(done.WaitOne(0));
				Assert.False(File.Exists(cancelled));
				// Three 1 s pictures with two 0.25 s overlaps give 3 - 0.5 = 2.5 s, compared to 3
				// decimals.
				Assert.Equal(2.5, show.Preview.Duration, 3);
				show.Preview.Play();
				Assert.True(show.Preview.IsPlaying);
				show.Preview.Stop();

				string groovie = Path.Combine(folder, "BlueDay.wmv");
				show.CreateOutputBegin(groovie, true);
				Assert.True(done.WaitOne(20000));
				// the metadata, then what the timeline played: the soundtrack and the three
				// pictures (made 320x240 bitmaps by the slide show)
				byte[] written = File.ReadAllBytes(groovie);
				byte[] title = Encoding.UTF8.GetBytes("Title: BlueDay\r\n");
				Assert.Equal(title, Slice(written, 0, title.Length));
				// A result above 0 means the soundtrack's bytes were found after the header;
				// IndexOf gives -1 when they are missing.
				Assert.True(IndexOf(written, File.ReadAllBytes(music), 0) > 0);
				// 3 * 320 * 240 * 3 = 691200 bytes: the size of three 320x240 pictures at 3 bytes
				// per pixel.
				Assert.True(written.Length > 3 * 320 * 240 * 3);
			}
			finally
			{
				show.Dispose();
				Directory.Delete(folder, true);
			}
		}

		// Create in the Groovie editor, its video's file moved away since it was added: the render
		// can't be built, and the editor hears so (its creating dialog would wait for the end)
		[Fact]
		public void CreateWithAVideoGoneFails()
		{
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				GroovieMediaClip video = new GroovieMediaClip();
				// A fresh GUID name, never created, so the clip's file is absent.
				video.Filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".avi");
				video.FullDuration = 12.0;
				video.EndTime = 12.0;
				show.InsertExistingMedia(0, video);
				// The failure must come as a throw from CreateOutputBegin itself, not later
				// through a completion event.
				Assert.Throws<FileNotFoundException>(() => show.CreateOutputBegin(Path.Combine(Path.GetTempPath(), "Gone.wmv"), true));
			}
			finally
			{
				show.Dispose();
			}
		}

		// Create in the Groovie editor, its title and credits removed from the timeline and nothing
		// added: there is nothing to render, and the editor hears so (its creating dialog would
		// wait for the end)
		[Fact]
		public void CreateWithNothingInTheGroovieFails()
		{
			SlideShowManager show = new SlideShowManager("medium", null);
			try
			{
				Assert.Throws<InvalidOperationException>(() => show.CreateOutputBegin(Path.Combine(Path.GetTempPath(), "Empty.wmv"), true));
			}
			finally
			{
				show.Dispose();
			}
		}

		[Fact]
		public void AVideoSharedPubliclyGetsItsPreviewAndThumbnail()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			// Windows always sets TEMP
			if (Environment.GetEnvironmentVariable("TEMP") == null)
			{
				Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
			}
			// Stays null unless CreateTranscoder assigns it, so the finally block deletes a
			// preview only when one was made.
			string preview = null;
			try
			{
				// an AVI's header: 320x240, 30 frames at 15 fps, and 2 s of 8 kHz sound
				string video = Path.Combine(folder, "holiday.avi");
				using (BinaryWriter w = new BinaryWriter(File.Create(video)))
				{
					// The RIFF size counts every byte written after it: "AVI " 4, the hdrl list's
					// 8 + 4, avih 8 + 56, two strl lists of 12 + 8 + 56, and movi's 12 + 1000.
					w.Write("RIFF".ToCharArray()); w.Write(4 + 8 + 4 + 8 + 56 + 2 * (12 + 8 + 56) + 12 + 1000); w.Write("AVI ".ToCharArray());
					w.Write("LIST".ToCharArray()); w.Write(4 + 8 + 56 + 2 * (12 + 8 + 56)); w.Write("hdrl".ToCharArray());
					w.Write("avih".ToCharArray()); w.Write(56);
					// Ten ints and 16 zero bytes make the 56-byte avih body.
					w.Write(66666); w.Write(0); w.Write(0); w.Write(0); w.Write(30); w.Write(0); w.Write(2); w.Write(0); w.Write(320); w.Write(240); w.Write(new byte[16]);
					foreach (string type in new string[] { "vids", "auds" })
					{
						w.Write("LIST".ToCharArray()); w.Write(4 + 8 + 56); w.Write("strl".ToCharArray());
						w.Write("strh".ToCharArray()); w.Write(56); w.Write(type.ToCharArray()); w.Write(new byte[16]);
						// 30 frames / 15 = 2 s of video and 16000 / 8000 = 2 s of sound; with the
						// type, 16 bytes, four ints and 20 bytes, the strh body is 56.
						w.Write(1); w.Write(type == "vids" ? 15 : 8000); w.Write(0); w.Write(type == "vids" ? 30 : 16000); w.Write(new byte[20]);
					}
					w.Write("LIST".ToCharArray()); w.Write(4 + 1000); w.Write("movi".ToCharArray()); w.Write(new byte[1000]);
				}
				string profile;
				// The profile text is read from a resource embedded in the assembly that holds
				// Transcoder.Cache.
				using (StreamReader r = new StreamReader(typeof(Grouper.Sharing.Transcoder.Cache).Assembly.GetManifestResourceStream("Priteren.Sharing.Transcoder.Preview.prx")))
				{
					profile = r.ReadToEnd();
				}
				string watermark = GroovieUtils.CreateTempBmpFromBitmapResource("Branding.bmp", false, "VP_CreditsWatermark.png");

				// as the public share's preview is made (PublicMembership.PreviewCreator)
				SlideShowPreviewTimeline timeline = GroovieUtils.CreateTranscoder(video, new Size(320, 240), 1200, profile, watermark, out preview, true);
				ManualResetEvent done = new ManualResetEvent(false);
				timeline.TranscodeDone += delegate { done.Set(); };
				timeline.SetMetadata("Title", "holiday");
				timeline.Play();
				Assert.True(done.WaitOne(20000));
				timeline.Dispose();
				byte[] written = File.ReadAllBytes(preview);
				byte[] title = Encoding.UTF8.GetBytes("Title: holiday\r\n");
				Assert.Equal(title, Slice(written, 0, title.Length));
				Assert.True(IndexOf(written, File.ReadAllBytes(video), 0) > 0);

				using (Bitmap thumbnail = Grouper.Sharing.Utils.ThumbnailCreator.GetThumbnail(video, 128, 96))
				{
					Assert.Equal(new Size(128, 96), thumbnail.Size);
				}
			}
			finally
			{
				if (preview != null)
				{
					File.Delete(preview);
				}
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ATimelinePictureWithCapitalsInItsPathGetsItsThumbnail()
		{
			string folder = Path.Combine(Path.GetTempPath(), "Groovie " + Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			// as GVideoEditor's timeline asks for it, larger than the shared thumbnail cache takes
			Grouper.CustomControls.LocalFileImageProvider provider = new Grouper.CustomControls.LocalFileImageProvider();
			// A limit of 200 is larger than the shared thumbnail cache takes, as the timeline
			// asks.
			provider.MaxImageSize = 200;
			try
			{
				// The capital extension in the path is the case under test.
				string picture = Path.Combine(folder, "Beach.PNG");
				using (Bitmap b = new Bitmap(640, 480))
				{
					b.Save(picture, ImageFormat.Png);
				}
				ManualResetEvent ready = new ManualResetEvent(false);
				int readyIndex = 0;
				provider.OnImageReady += delegate(int index, object item) { readyIndex = index; ready.Set(); };
				provider.Add(picture, null);
				Assert.True(ready.WaitOne(10000));
				// Adding the same path again must return the index that the first load reported.
				Assert.Equal(readyIndex, provider.Add(picture, null));
			}
			finally
			{
				provider.Dispose();
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Copies length bytes from start into a new array; Array.Copy throws if the range runs
		/// past the end.
		/// </summary>
		static byte[] Slice(byte[] bytes, int start, int length)
		{
			byte[] slice = new byte[length];
			Array.Copy(bytes, start, slice, 0, length);
			return slice;
		}

		/// <summary>
		/// Plain search for the first i &gt;= from where part matches. The bound i + part.Length
		/// &lt;= bytes.Length keeps bytes[i + j] in range. For example, bytes {1,2,3,2,3} and part
		/// {2,3} give 1; no match gives -1.
		/// </summary>
		static int IndexOf(byte[] bytes, byte[] part, int from)
		{
			for (int i = from; i + part.Length <= bytes.Length; i++)
			{
				int j = 0;
				while (j < part.Length && bytes[i + j] == part[j])
				{
					j++;
				}
				if (j == part.Length)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
