using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Windows;
using Grouper.MediaLib;

namespace Grouper.GroovieLib {
	public class GroovieUtils {
		const string sTempSubdirName="GrouperVideo";
		public static string CreateTempBmpFromBitmapResource(string destFilename,
				bool clobberExisting, string resourceName) {
			// The resource name is formed from a fixed namespace prefix plus the given name, so a
			// name that is not embedded makes the Bitmap constructor throw.
			string embeddedBmpName="Grouper.GroovieLib.Resources."+resourceName;
			string destResourceBmpName=GroovieUtils.GetTempImagePath(destFilename);
			// An existing copy is reused unless the caller asks for it to be overwritten.
			if(clobberExisting || !File.Exists(destResourceBmpName)) {
				// ready to copy... append image to tempdir...
				Assembly a=Assembly.GetExecutingAssembly();
				using(Stream s=a.GetManifestResourceStream(embeddedBmpName)) {
					using(Bitmap bmp=new Bitmap(s)) {
						bmp.Save(destResourceBmpName, System.Drawing.Imaging.ImageFormat.Bmp);
					}
				}
			}
			return destResourceBmpName;
		}

		// this one is dumb
		public static string GetTempImagePath(string name) {
			string ret="";
			try {
				// Find a proper temp file to store stuff.
				string tempDir=Path.Combine(Path.GetTempPath(), GroovieUtils.sTempSubdirName);
				if(!Directory.Exists(tempDir))
					Directory.CreateDirectory(tempDir);
				ret=Path.Combine(tempDir, name);
			} catch {
			}
			return ret;
		}

		public static SlideShowPreviewTimeline CreateTranscoder(string filename,
				Size maxSize, double fMaxDurationOrZero, string profileText, string watermarkFile,
				out string strTempPath, bool limitCpuLoad) {
			// CreateFromFile returns null on failure, so the result is checked before use.
			GroovieMediaClip c=GroovieMediaClip.CreateFromFile(filename);
			if(c==null) {
				throw new Exception("Unable to share "+Path.GetFileName(filename)+", it could not be opened.");
			}

			// we scale down to <upsample_limit>=max size
			Size upsample_limit=maxSize;

			// Media that already fits keeps its own size, so small media is never upscaled.
			if(c.MediaSize.Width<=maxSize.Width && c.MediaSize.Height<=maxSize.Height) {
				// the media already fits, keep its own size
				upsample_limit=c.MediaSize;
			} else {
				// Larger media is scaled down to fit maxSize while keeping its aspect ratio.
				Rectangle rectLetterbox=MediaUtils.LetterboxInFrame(c.MediaSize, maxSize);
				upsample_limit.Width=rectLetterbox.Width;
				upsample_limit.Height=rectLetterbox.Height;
			}

			// Dimensions are made even, because the video stream size in the profile must match
			// the size of the core.
			MediaUtils.MakeDimensionsEven(ref upsample_limit);

			// A limit of zero or less means no limit; a positive limit trims only media that is
			// longer than it.
			if(c.FullDuration>fMaxDurationOrZero && fMaxDurationOrZero>0) {
				c.EndTime=fMaxDurationOrZero;
			} else {
				c.EndTime=c.FullDuration;
			}
			// These checks come after EndTime is set, but they still run before any core is built,
			// so a failure creates nothing.
			if(c.FullDuration<=0) {
				throw new Exception("Unable to share "+Path.GetFileName(filename)+", it has no duration.");
			}

			if(!c.HasVideo) {
				throw new Exception("Unable to share "+Path.GetFileName(filename)+", it has no video.");
			}

			// create a slideshow core
			SlideShowCore ssc=new SlideShowCore(upsample_limit.Width, upsample_limit.Height,
				32, 1.0, c.HasAudio, c.HasVideo, false);
			ssc.SetSlideShowMedia(c, false, true);

			// hack: SetWatermark's signature is not what it does.
			if(watermarkFile!=null)
				ssc.SetWatermark(watermarkFile, 0, c.EndTime, 1.0);

			// encode Profile for size X and y
			profileText=MediaUtils.SetProfileVideoStreamSize(profileText, upsample_limit);

			// need a place to render to...
			strTempPath=System.IO.Path.Combine(
				System.Environment.GetEnvironmentVariable("TEMP"),
				System.Guid.NewGuid().ToString()+".wmv");

				// in this case we didn't need to do an upsample..
				bool upsample_happens=false;
				SlideShowPreviewTimeline ssp=ssc.CreateSlideShow(null,
					false, limitCpuLoad, strTempPath,
				profileText, SlideShowPreviewTimeline.Output.Wmv, upsample_happens);
			return ssp;
		}

	}
}
