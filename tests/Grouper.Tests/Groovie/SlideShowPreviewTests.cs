using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.GroovieLib;
using Grouper.Tests.Network;
using Grouper.Tests.ShareUI;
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

		// The Groovie editor's timeline, its pictures' thumbnails in: the strip's background and
		// each item's box show around the thumbnails.
		[Fact]
		public void TheTimelineDrawsEachPictureOnItsBox()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			using (SoapListener server = new SoapListener(DownloadPanelTests.Answer))
			{
				// the program's picture cache keeps the timeline's thumbnails
				App app = new App(new string[] { "-test", "-data", Path.Combine(folder, "data"), "-service", server.Url, "-site", "http://127.0.0.1:1/" });
				Assert.Equal(0, app.Start());
				SlideShowManager show = new SlideShowManager("medium", null);
				Form form = new Form();
				try
				{
					GTimeLine timeline = new GTimeLine();
					timeline.BackColor = Color.FromArgb(204, 203, 217);
					timeline.Size = new Size(625, 96);
					form.Controls.Add(timeline);
					form.Show();
					show.OnMediaInserted += delegate(int position, GroovieMediaClip clip) { timeline.InsertItem(position, new GTimeLineItem(clip)); };
					AddPicturesAndMusic(show, folder);
					int loaded = 0;
					for (int t = 0; t < 10000 && loaded < 3; t += 50)
					{
						Application.DoEvents();
						Thread.Sleep(50);
						loaded = 0;
						foreach (GTimeLineItem item in timeline.Items)
							if (item.ThumbnailIndex != -1)
								loaded++;
					}
					Assert.Equal(3, loaded);

					using (Bitmap b = new Bitmap(timeline.Width, timeline.Height))
					{
						timeline.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
						// below the items, and the first item's box above its thumbnail
						Assert.Equal(timeline.BackColor.ToArgb(), b.GetPixel(300, 80).ToArgb());
						Assert.Equal(Color.White.ToArgb(), b.GetPixel(36, 7).ToArgb());
					}
				}
				finally
				{
					form.Dispose();
					show.Dispose();
					app.Shutdown();
					Directory.Delete(folder, true);
				}
			}
		}

		// Pictures dragged over the Groovie editor's timeline: over the empty timeline the preview
		// is not moved; past the last of three pictures it seeks to the last one.
		[Fact]
		public void DraggingPicturesOverTheTimelineSeeksToWhereTheyGo()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			using (SoapListener server = new SoapListener(DownloadPanelTests.Answer))
			{
				App app = new App(new string[] { "-test", "-data", Path.Combine(folder, "data"), "-service", server.Url, "-site", "http://127.0.0.1:1/" });
				Assert.Equal(0, app.Start());
				SlideShowManager show = new SlideShowManager("medium", null);
				Form form = new Form();
				try
				{
					GTimeLine timeline = new GTimeLine();
					timeline.Size = new Size(625, 96);
					form.Controls.Add(timeline);
					form.Show();
					int seekTo = -1;
					timeline.OnPreviewShouldSeekTo += delegate(int pos, GTimeLineItem item) { seekTo = pos; };
					DataObject data = new DataObject(DataFormats.FileDrop, new string[] { Path.Combine(folder, "picture0.png") });
					Action dragOverEnd = delegate
					{
						Point p = timeline.PointToScreen(new Point(400, 40));
						typeof(Control).GetMethod("OnDragOver", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
							.Invoke(timeline, new object[] { new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None) });
					};
					dragOverEnd();
					Assert.Equal(-1, seekTo);

					show.OnMediaInserted += delegate(int position, GroovieMediaClip clip) { timeline.InsertItem(position, new GTimeLineItem(clip)); };
					AddPicturesAndMusic(show, folder);
					dragOverEnd();
					Assert.Equal(2, seekTo);
				}
				finally
				{
					form.Dispose();
					show.Dispose();
					app.Shutdown();
					Directory.Delete(folder, true);
				}
			}
		}

		// Create a Groovie with two pictures (as the picture importer's Create a Groovie opens it,
		// its picker answered Add): the preview's strip under the video, with its tracker and
		// buttons, shows the control's colour, not black. Play counts its time label up while it
		// plays; Stop gives 00:00:00 back.
		[Fact]
		public void TheCreatorsPreviewShowsItsButtonsOnTheControlsColourAndPlayCountsItsTime()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			using (SoapListener server = new SoapListener(DownloadPanelTests.Answer))
			{
				App app = new App(new string[] { "-test", "-data", Path.Combine(folder, "data"), "-service", server.Url, "-site", "http://127.0.0.1:1/" });
				Assert.Equal(0, app.Start());
				EventHandler add = delegate
				{
					foreach (Form f in Application.OpenForms)
						if (f is GFilePicker && f.Visible && ((GFilePicker)f).LocalSelections().Count == 2)
							f.DialogResult = DialogResult.OK;
				};
				Application.Idle += add;
				try
				{
					System.Collections.ArrayList pictures = new System.Collections.ArrayList();
					for (int i = 0; i < 2; i++)
					{
						pictures.Add(Path.Combine(folder, "picture" + i + ".png"));
						using (Bitmap b = new Bitmap(640, 480))
							b.Save((string)pictures[i], ImageFormat.Png);
					}
					app.Commands.CreateVideoEditorCommand(pictures);
					Form editor = Application.OpenForms.OfType<GVideoEditor>().Single();
					Control preview = editor.Controls.Find("previewControl", true)[0];
					int black = TitleClipTests.Black(preview, new Rectangle(0, preview.Height - 60, preview.Width, 60), Rectangle.Empty);
					Control time = preview.Controls.Find("timeLabel", true)[0];
					((Button)preview.Controls.Find("playButton", true)[0]).PerformClick();
					for (int t = 0; t < 1500; t += 50)
					{
						Application.DoEvents();
						Thread.Sleep(50);
					}
					string playing = time.Text;
					((Button)preview.Controls.Find("stopButton", true)[0]).PerformClick();
					TitleClipTests.OnScreen(preview).Dispose();
					string stopped = time.Text;
					editor.Close();
					Assert.InRange(black, 0, 500);
					Assert.Matches("^00:00:0[1-9]$", playing);
					Assert.Equal("00:00:00", stopped);
				}
				finally
				{
					Application.Idle -= add;
					app.Shutdown();
					Directory.Delete(folder, true);
				}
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
