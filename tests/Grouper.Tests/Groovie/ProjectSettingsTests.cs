/*
 * One test saves a SlideShowManager holding a title clip and a trimmed video clip to a temporary
 * .gpj file. It then loads that file into a fresh manager and checks the clip order and each
 * field. The other two tests expect SaveTo to throw for a folder that doesn't exist and LoadFrom
 * to throw for a file holding plain text.
 */
using System;
using System.Drawing;
using System.IO;
using Grouper.GroovieLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class ProjectSettingsTests
	{
		[Fact]
		public void SavedProjectLoadsBackWithItsClipsInOrder()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".gpj");
			SlideShowManager saved = new SlideShowManager("medium", null);
			// The trailing space is kept in Title but trimmed by GetFirstTitleTextOrDefault.
			GroovieMediaTitleClip title = new GroovieMediaTitleClip("title.bmp", "Summer 2006 ", new Size(320, 240),
				new Font("Arial", 15), Color.White, Color.Black);
			GroovieMediaClip video = new GroovieMediaClip();
			video.Filename = "beach.avi";
			video.FullDuration = 12.0;
			video.StartTime = 2.0;
			video.EndTime = 9.5;
			video.VolumePercent = 35;
			video.MediaSize = new Size(640, 480);
			ClipStyleParams kb = new ClipStyleParams();
			kb.Id = "medium";
			kb.kbStartRect = new Rectangle(10, 20, 300, 200);
			video.AddSettingsForStyle(kb);
			saved.InsertExistingMedia(0, video);
			// Inserting the title at 0 after the video pushes the video to index 1.
			saved.InsertExistingMedia(0, title);
			try
			{
				saved.SaveTo(path);
				SlideShowManager loaded = new SlideShowManager("medium", null);
				loaded.LoadFrom(path);

				Assert.Equal(2, loaded.Clips.Count);
				GroovieMediaTitleClip loadedTitle = Assert.IsType<GroovieMediaTitleClip>(loaded.Clips[0]);
				Assert.Equal("Summer 2006 ", loadedTitle.Title);
				Assert.Equal("Summer 2006", loaded.GetFirstTitleTextOrDefault());
				GroovieMediaClip loadedVideo = Assert.IsType<GroovieMediaClip>(loaded.Clips[1]);
				Assert.Equal("beach.avi", loadedVideo.Filename);
				// 9.5 - 2.0 = 7.5 s between the in and out points.
				Assert.Equal(7.5, loadedVideo.DurationInToOut);
				Assert.Equal(35, loadedVideo.VolumePercent);
				Assert.Equal(new Size(640, 480), loadedVideo.MediaSize);
				// The style settings are stored under Id "medium" and must load back under that
				// Id.
				Assert.Equal(new Rectangle(10, 20, 300, 200), loadedVideo.GetSettingsForStyle("medium").kbStartRect);
			}
			finally
			{
				File.Delete(path);
			}
		}

		// the hidden Alt-click save panel of the Groovie editor, its file in a folder that isn't there
		[Fact]
		public void SavingToAFolderThatIsNotThereFails()
		{
			SlideShowManager show = new SlideShowManager("medium", null);
			// The GUID folder is never created, so saving into it must throw.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "trip.groovie");
			Assert.Throws<DirectoryNotFoundException>(() => show.SaveTo(path));
		}

		// the hidden Alt-click load panel of the Groovie editor, given a file that is no project
		[Fact]
		public void LoadingAFileThatIsNoProjectFails()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".groovie");
			File.WriteAllText(path, "not a Groovie");
			try
			{
				SlideShowManager show = new SlideShowManager("medium", null);
				Assert.Throws<InvalidOperationException>(() => show.LoadFrom(path));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
