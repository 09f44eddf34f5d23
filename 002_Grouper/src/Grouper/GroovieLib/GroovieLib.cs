/*
 * Models slideshow media as XML-serializable clip objects: a base clip for audio and video, plus
 * image and title subclasses, and a project settings holder that lists them. CreateFromFile asks
 * SlideShowCore.ImportMedia to classify a file and builds the matching clip, choosing a default
 * volume by media type. Image clips count clockwise quarter turns. Each rotation clears the clip's
 * per-style settings and renders two preview bitmaps, one letterboxed and one stretched, into the
 * filenames given to SetImportedImageParams, then raises OnMediaChanged. Temp paths made by
 * MakeTempImageFilename go into a static list shared by all clips, which Cleanup deletes.
 */
using System;
using System.Collections;
using System.Windows;
using System.IO;
using System.Reflection.Emit;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;

using Grouper.MediaLib;

namespace Grouper.GroovieLib {
	[Serializable]
	public class GroovieMediaClip {

#region Xml Serialized Fields

		public int MajorVersion=1;
		public int MinorVersion=1;

		/// <summary>
		/// Neither timeline field is written to XML, so both are zero after a project is loaded
		/// until something sets them again.
		/// </summary>
		[XmlIgnore()]
		public double LocationOnTimeline=0;
		[XmlIgnore()]
		public double TransitionInDuration=0;

		[XmlElement("Filename")]
		public string Filename=System.String.Empty;
		/// <summary>
		/// StartTime and EndTime are the in and out points inside FullDuration; for example full
		/// 10, in 2, out 7 gives DurationInToOut 5.
		/// </summary>
		public double FullDuration=0;
		public double StartTime=0;
		public double EndTime=0;
		/// <summary>
		/// CreateFromFile replaces this default by type: images get 0, video gets 20 or the
		/// registry value, and audio gets 100.
		/// </summary>
		public double VolumePercent=20;

		public bool HasAudio=false;
		public bool HasVideo=false;

		/// <summary>
		/// Private backing field; only the public MediaSize property is written to XML.
		/// </summary>
		System.Drawing.Size mMediaSize=new Size();
		[XmlElement("MediaSize")]
		public System.Drawing.Size MediaSize {
			get { return mMediaSize; }
			set { mMediaSize = value; }
		}

		/// <summary>
		/// Private with a get-only property, so XmlSerializer never writes it and a deserialized
		/// clip reports Unknown.
		/// </summary>
		DesMediaType mMediaType=DesMediaType.Unknown;

		// We use XmlArray to control whether the </styles> end tag is written
		//	if we use a vanilla ArrayList none of the items get written so we don't
		// 	see any <StyleClass> tags.
		// We use XmlArrayItem to control the name...
		[XmlArray("StyleParameters")]
		[XmlArrayItem("StyleParam", typeof(ClipStyleParams))]
		public ArrayList StyleParameters=new ArrayList();

#endregion //Xml Serialized Fields


		/// <summary>
		/// Static, so every clip shares this list until Cleanup empties it.
		/// </summary>
		[XmlIgnore()]
		private static ArrayList mTempFilesToDelete=new ArrayList();
		private const string sTempSubdirName="GrouperVideo";

		// this one is smart
		public static string MakeTempImageFilename(string baseName) {
			// Find a proper temp file to store stuff.
			string tempDir=Path.Combine(Path.GetTempPath(), GroovieMediaClip.sTempSubdirName);
			if(!Directory.Exists(tempDir))
				Directory.CreateDirectory(tempDir);
			
			string dest="";
			// Names are baseName, a dash and the low 32 bits of the current tick count as eight
			// hex digits, plus .bmp; the loop retries while a file already exists at that path.
			do {
				string randomStr=String.Format("{0}-{1:x8}.bmp", baseName,
					(uint)DateTime.Now.Ticks);
				dest=Path.Combine(tempDir, randomStr);
			} while(File.Exists(dest));
			// The path is recorded even though nothing has created the file yet; Cleanup skips
			// paths that do not exist.
			mTempFilesToDelete.Add(dest);
			return dest;
		}

		public static void Cleanup() {
			foreach(string tempFile in mTempFilesToDelete) {
				if(File.Exists(tempFile)) {
					// A failed delete is ignored and the list is cleared anyway, so that file is
					// never retried.
					try {
						File.Delete(tempFile);
					} catch(Exception) {
					}
				}
			}
			mTempFilesToDelete.Clear();
		}

		public bool HasSettingsForStyle(string styleId) {
			if(GetSettingsForStyle(styleId)!=null)
				return true;
			return false;
		}

		/// <summary>
		/// Linear scan that returns the first entry whose Id matches, or null when none does.
		/// </summary>
		public ClipStyleParams GetSettingsForStyle(string styleId) {
			ClipStyleParams retVal=null;
			foreach(ClipStyleParams csp in StyleParameters) {
				if(csp.Id==styleId) {
					retVal=csp;
					break;
				}
			}
			return retVal;
		}

		public void AddSettingsForStyle(ClipStyleParams styleParams) {
			// A second entry for the same style Id is dropped silently, so the first settings stay
			// until RemoveAllStyleSettings clears the list.
			if(HasSettingsForStyle(styleParams.Id))
				return;
			StyleParameters.Add(styleParams);
		}

		protected void RemoveAllStyleSettings() {
			StyleParameters.Clear();
		}

#region Externally visible properties / methods
		/// <summary>
		/// Time corresponding to the start time of this clip in the final slideshow.
		/// </summary>
		/// 
		[XmlIgnore()]
		public double SeekToTime {
			// Example: a clip placed at 10 s with a 1.5 s transition in is reached at 11.5 s.
			get { return LocationOnTimeline+TransitionInDuration; }
		}

		// returns media size adjusted for rotation.
		public Size GetNativeMediaSizeRotated() {
			// Size is a struct, so ns is a copy and MediaSize is not changed; a 640x480 image
			// turned 90 or 270 degrees reports 480x640.
			System.Drawing.Size ns=MediaSize;
			switch(RotationsApplied) {
			case RotateFlipType.Rotate90FlipNone:
			case RotateFlipType.Rotate270FlipNone:
				ns.Height=MediaSize.Width;
				ns.Width=MediaSize.Height;
				break;
			}
			return ns;
		}

		/// <summary>
		/// The base clip never rotates; only the image subclass overrides this and the two Rotate
		/// methods.
		/// </summary>
		[XmlIgnore()]
		public virtual System.Drawing.RotateFlipType RotationsApplied {
			get { return RotateFlipType.RotateNoneFlipNone; }
		}

		public virtual void RotateLeft() {

		}
		public virtual void RotateRight() {

		}

		[XmlIgnore()]
		public double DurationInToOut {
			get {
				return EndTime-StartTime;
			}
		}

		// Can't use internal here since XmlSerializer needs a default constructor
		// 	which has to be public
		public GroovieMediaClip() {
		}

		/// <summary>
		/// EndTime starts at the full duration so a new clip plays untrimmed.
		/// </summary>
		internal GroovieMediaClip(string filename, DesMediaType mediaType, double duration) {
			Filename=filename;
			FullDuration=duration;
			mMediaType=mediaType;
			EndTime=duration;
		}

		/// <summary>
		/// Ask Groove what kind of media this is.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static GroovieMediaClip CreateFromFile(string filename) {
			GroovieMediaClip gmc=null;
			try {
				// Make sure Groove thinks this is a legit media file
				Double duration=0;
				DesMediaType dsmt=DesMediaType.Unknown;
				Size s=Size.Empty;

				// ImportMedia takes the name by ref and may replace it; the clip stores whatever
				// name comes back.
				string resultFilename=filename;
				// this guy can alter the filename passed in, credit his preview image, scale it down...
				bool hasAudio, hasVideo;
				dsmt=SlideShowCore.ImportMedia(ref resultFilename, out s, out duration,
					out hasAudio, out hasVideo);
				// An unrecognized type leaves gmc null, so it returns null just as an exception
				// does.
				switch(dsmt) {
				case DesMediaType.Image:
					// Image clips are built with duration 0, so their HasDuration is false.
					gmc=new GroovieMediaImageClip(resultFilename);
					gmc.MediaSize=s;
					gmc.VolumePercent=0;
					gmc.HasVideo=hasVideo; gmc.HasAudio=hasAudio;
					break;
				case DesMediaType.Video:
					gmc=new GroovieMediaClip(resultFilename, dsmt, duration);
					gmc.MediaSize=s;
					gmc.VolumePercent=20;
					gmc.HasVideo=hasVideo; gmc.HasAudio=hasAudio;

					// Overwrite default volume since we know in advance that video
					//	tends to be loud.
					RegistryKey hklm=Registry.LocalMachine;
					RegistryKey sOurStuff=hklm.OpenSubKey(@"SOFTWARE\Grouper");
					if(sOurStuff!=null) {
						if(sOurStuff.GetValue("gvolumeclip")!=null) {
							gmc.VolumePercent=(int)sOurStuff.GetValue("gvolumeclip");
						}
					}
					break;
				case DesMediaType.Audio:
					gmc=new GroovieMediaClip(resultFilename, dsmt, duration);
					gmc.MediaSize=s;
					gmc.VolumePercent=100;
					gmc.HasVideo=hasVideo; gmc.HasAudio=hasAudio;
					break;
				default:
					// unknown media situation
					break;
				}
			} catch {
				gmc=null;
			}
			return gmc;
		}

		/// <summary>
		/// Returns true if the clip has a non-zero initial duration. In preparation for setting
		/// per-clip effects.
		/// </summary>
		[XmlIgnore()]
		public bool HasDuration
		{
			get {
				// Exact comparison; only a duration of exactly zero counts as none.
				if(FullDuration==0)
					return false;
				else
					return true;
			}
		}

		[XmlIgnore()]
		public DesMediaType MediaType {
			get { return mMediaType; }
		}
#endregion //Externally visible properties / methods

		public delegate void OnMediaChangedDelegate(GroovieMediaClip clip);
		private OnMediaChangedDelegate d;
		/// <summary>
		/// The accessors are synchronized on the instance; handlers run on whichever thread calls
		/// FireMediaChanged or MarkInOutChanged.
		/// </summary>
		public event GroovieMediaClip.OnMediaChangedDelegate OnMediaChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { d+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ d-=value; }
		}

		public void FireMediaChanged() {
			if(d!=null)
				d(this);
		}

		/// <summary>
		/// Raises the same event as FireMediaChanged, passing this clip.
		/// </summary>
		public void MarkInOutChanged() {
			if(d!=null)
				d(this);
		}

		public virtual bool IsTitleClip {
			get { return false; }
		}
	}

	[Serializable()]
	public class GroovieMediaImageClip : GroovieMediaClip {
		/// <summary>
		/// Quarter turns clockwise, kept in 0 to 3; it is a public field, so the rotation survives
		/// XML while RotationsApplied is derived from it.
		/// </summary>
		public int RotateRightDegrees=0;

		public GroovieMediaImageClip() : base() {
		}

		internal GroovieMediaImageClip(string filename) : base(filename, DesMediaType.Image, 0) { 
		}

		/// <summary>
		/// 0-3 value indicating multiples of 90 degrees (right clockwise) that we've rotated
		/// this image
		/// </summary>
		[XmlIgnore()]
		public override RotateFlipType RotationsApplied {
			get {
				RotateFlipType rft=RotateFlipType.RotateNoneFlipNone;
				// Any value outside 0 to 3 falls back to no rotation.
				switch(RotateRightDegrees) {
				case 0:
					rft=RotateFlipType.RotateNoneFlipNone;
					break;
				case 1:
					rft=RotateFlipType.Rotate90FlipNone;
					break;
				case 2:
					rft=RotateFlipType.Rotate180FlipNone;
					break;
				case 3:
					rft=RotateFlipType.Rotate270FlipNone;
					break;
				}
				return rft;
			}
		}

		// when we chose an image, we save some consumable images to reference
		// when drawing the UI. We can't save them in the ctor.
		string mImportedLetterboxImageFilename=null;
		System.Drawing.Image mImportedLetterboxImage=null;

		public string ImportedLetterboxImageFilename {
			get { return mImportedLetterboxImageFilename; }
			set {
				mImportedLetterboxImageFilename=value;
			}
		}

		string mImportedSquishedImageFilename=null;
		System.Drawing.Image mImportedSquishedImage=null;
		/// <summary>
		/// The preview size is not serialized, so it is empty after loading until
		/// SetImportedImageParams supplies it again.
		/// </summary>
		System.Drawing.Size mSizeForImportedImages;

		public string ImportedSquishedImageFilename {
			get { return mImportedSquishedImageFilename; }
			set {
				mImportedSquishedImageFilename=value;
			}
		}

		public void SetImportedImageParams(string tempLetterboxFilename, string tempSquishedFilename,
					System.Drawing.Size previewImageSize) {
			// Stores the target size and filenames first, because the render that follows reads
			// all three.
			mSizeForImportedImages=previewImageSize;
			mImportedLetterboxImageFilename=tempLetterboxFilename;
			mImportedSquishedImageFilename=tempSquishedFilename;
			ReloadAndTransformSourceImage();
		}

		public Image ImportedLetterboxImage {
			get { return mImportedLetterboxImage; }
		}
		public Image ImportedSquishedImage {
			get { return mImportedSquishedImage; }
		}

		public override void RotateRight() {
			// Wraps 3 to 0; RotateLeft wraps the other way, so turning left from 0 gives 3, which
			// is 270 degrees.
			RotateRightDegrees++;
			if(RotateRightDegrees>=4)
				RotateRightDegrees=0;
			// Stored pan-and-zoom rectangles were computed for the old orientation and dimensions,
			// so all of them are discarded.
			RemoveAllStyleSettings();
			ReloadAndTransformSourceImage();
		}
		public override void RotateLeft() {
			RotateRightDegrees--;
			if(RotateRightDegrees<0)
				RotateRightDegrees=3;
			RemoveAllStyleSettings();
			ReloadAndTransformSourceImage();
		}

		/// <summary>
		/// Returns null on any failure, such as zero width or height. SourceCopy writes fillColor's
		/// alpha as given instead of blending it.
		/// </summary>
		public static System.Drawing.Bitmap CreateImage(int w, int h,
			PixelFormat pf, Color fillColor) {
			System.Drawing.Bitmap destImage=null;
			try {
				destImage=new System.Drawing.Bitmap(w, h, pf);
				using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(destImage)) {
					g.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.None;
					g.PixelOffsetMode=System.Drawing.Drawing2D.PixelOffsetMode.None;
					using(SolidBrush brush=new SolidBrush(fillColor)) {
						g.FillRectangle(brush, 0, 0, w, h);
					}
				}
				return destImage;
			} catch(Exception) {
			}
			return null;		
		}

		public static Image RotateImage(Image source, int nw, int nh, float angle, 
			PointF center) { 
			// The red background shows wherever the rotated source does not cover the nw by nh
			// canvas; the source is stretched to fill it.
			Image dest=CreateImage(nw, nh, 
				System.Drawing.Imaging.PixelFormat.Format32bppPArgb, Color.Red);
			using(Graphics g=Graphics.FromImage(dest)) {
				g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				g.InterpolationMode=InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode=System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				// Angle is in degrees about center; zero skips the transform entirely.
				if(angle!=0.0f) {
					using(Matrix matrix=new Matrix()) {
						matrix.RotateAt(angle, center, System.Drawing.Drawing2D.MatrixOrder.Prepend);
						g.Transform=matrix;
					}
				}
				g.DrawImage(source, new Rectangle(0, 0, nw, nh),
					new Rectangle(0, 0, source.Width, source.Height),
					GraphicsUnit.Pixel);
			}
			return dest;
		} 

		private void ReloadAndTransformSourceImage() {
			try {
				// The original is rotated in memory only and the file on disk is unchanged; using
				// disposes it after both previews are drawn.
				using(Bitmap original=new Bitmap(this.Filename)) {
					RotateFlipType rotationType=this.RotationsApplied;
					original.RotateFlip(rotationType);

					Bitmap destImage=new Bitmap(
						mSizeForImportedImages.Width, mSizeForImportedImages.Height,
						System.Drawing.Imaging.PixelFormat.Format24bppRgb);
					using(Graphics g=Graphics.FromImage(destImage)) {
						g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						g.InterpolationMode=InterpolationMode.HighQualityBicubic;
						g.PixelOffsetMode=System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
						// Drawn into the aspect-preserving rectangle from LetterboxInFrame; the
						// rest of the bitmap is left as it was created.
						Rectangle dest=MediaUtils.LetterboxInFrame(original.Size, mSizeForImportedImages);
						g.DrawImage(original, dest, 
							new Rectangle(0, 0, original.Width, original.Height),
							GraphicsUnit.Pixel);
					}
					// If Save throws, the catch below skips everything after it, so the old
					// previews stay in place and no event fires.
					destImage.Save(mImportedLetterboxImageFilename, ImageFormat.Bmp);
					mImportedLetterboxImage=destImage;

					// now for squished
					{
						// Stretched to the full preview size whatever the aspect ratio; for
						// example, 640x480 drawn into 160x160 is distorted.
						Bitmap squishImage=new Bitmap(
							mSizeForImportedImages.Width, mSizeForImportedImages.Height,
							System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						using(Graphics g=Graphics.FromImage(squishImage)) {
							g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighQuality;
							g.InterpolationMode=InterpolationMode.HighQualityBicubic;
							g.PixelOffsetMode=System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
							g.DrawImage(original, new Rectangle(0, 0,
								mSizeForImportedImages.Width, mSizeForImportedImages.Height),
								new Rectangle(0, 0, original.Width, original.Height),
								GraphicsUnit.Pixel);
						}
						squishImage.Save(mImportedSquishedImageFilename, ImageFormat.Bmp);
						mImportedSquishedImage=squishImage;
					}
				}
				// Listeners are notified only after both previews are saved.
				this.FireMediaChanged();
			} catch(Exception) {
			}
		}
	}

	[Serializable()]
	public class GroovieMediaTitleClip : GroovieMediaClip {
		// set from the perspective of the Win Form / Dialog
		private string _title;

		public string Title {
			get { return _title; }
			set { _title=value; }
		}
		
		/// <summary>
		/// The font is not written to XML, and Recreate dereferences TitleFont, so it must be set
		/// again after loading.
		/// </summary>
		private System.Drawing.Font _font; // don't serialize this.
		[XmlIgnore()]
		public System.Drawing.Font TitleFont {
			get { return _font; }
			set { _font=value; }
		}

		private System.Drawing.Color _fontColor;
		public System.Drawing.Color TitleColor {
			get { return _fontColor; }
			set { _fontColor=value; }
		}

		private System.Drawing.Color _backColor;
		public System.Drawing.Color BackColor {
			get { return _backColor; }
			set { _backColor=value; }
		}

		public GroovieMediaTitleClip() : base() {
		}

		public GroovieMediaTitleClip(string filename, string title,
				System.Drawing.Size canvasSize, System.Drawing.Font font,
				System.Drawing.Color fontColor, System.Drawing.Color backColor)
				: base(filename, DesMediaType.Image, 0) {
			_title=title;
			_font=font;
			_fontColor=fontColor;
			_backColor=backColor;
		}

		// So we can create it from the binary stream we write out... 
		public System.Drawing.Image Recreate(System.Drawing.Image i) {
			// level_ratio is resultant_width / 320
			float level_ratio=((float)i.Width)/320;
			using(Graphics g=Graphics.FromImage(i)) {
				GraphicsUnit gu=System.Drawing.GraphicsUnit.Pixel;

				// The whole image is painted with BackColor first, so no earlier content shows
				// through.
				g.FillRectangle(
					new SolidBrush(this.BackColor),
					i.GetBounds(ref gu));

				g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighQuality;

				// A copy: the generic default is the one every format-less DrawString uses.
				StringFormat sf=(StringFormat)StringFormat.GenericDefault.Clone();
				// Centering on both axes, with the point at the image centre, places the middle of
				// the text block at the middle of the image.
				sf.Alignment=StringAlignment.Center;
				sf.LineAlignment=StringAlignment.Center;

				using(Font f=new Font(TitleFont.FontFamily.Name,
					TitleFont.Size*level_ratio,
					TitleFont.Style)) {
					g.DrawString(this.Title, f, new SolidBrush(this.TitleColor),
						i.Width/2, i.Height/2, sf);
				}
			}
			// The image passed in is drawn on in place and returned as the same object.
			return i;
		}


		public override bool IsTitleClip {
			get { return true; }
		}

		public void Save(Bitmap b, ImageFormat imageFormat) {
			// Writes to this clip's Filename, then raises OnMediaChanged.
			b.Save(this.Filename, imageFormat);
			this.FireMediaChanged();
		}
	}

	[Serializable()]
	public class GroovieProjectSettings {
		private string mAuthor="";
		private string mStyleName="";

		// a list of GroovieMediaImageClips, GroovieMediaTitleClips, or GroovieMediaClips
		private ArrayList mMediaClips=new ArrayList();

		public int MajorVersion = 1;
		public int MinorVersion = 1;
		
		public string TitleText="";
		public bool ShowTitle=true;

		public string CreditsText="";
		public bool ShowCredits=true;

		public bool BurnWatermarkOnTitle=false;
		public bool BurnWatermarkOnCredits=false;

		public string Author {
			get { return mAuthor; }
			set { mAuthor=value; }
		}

		public string StyleName {
			get { return mStyleName; }
			set { mStyleName=value; }
		}

		/// <summary>
		/// Each runtime type gets its own element name, media, image or title, so a mixed list
		/// deserializes back into the right subclasses.
		/// </summary>
		[XmlArray("Clips")]
		[XmlArrayItem("media", typeof(GroovieMediaClip))]
		[XmlArrayItem("image", typeof(GroovieMediaImageClip))]
		[XmlArrayItem("title", typeof(GroovieMediaTitleClip))]
		public ArrayList Clips {
			// Get-only: XmlSerializer adds deserialized clips to this existing list.
			get { return mMediaClips; }
		}

		GroovieMediaClip mSoundtrack=null;
		public GroovieMediaClip Soundtrack {
			get { return mSoundtrack; }
			set { mSoundtrack=value; }
		}

		/// <summary>
		/// Written under the element name SoundtrackFilename; nothing in this class reads it.
		/// </summary>
		[XmlElement("SoundtrackFilename")]
		public string SoundtrackFilenameIgnored=System.String.Empty;

		/// <summary>
		/// Test code to test XmlSerialization using non-stupid games
		/// </summary>
		public static void SelfTest() {
			GroovieProjectSettings s1=new GroovieProjectSettings();

			TextWriter writer=null;
			try {
				// Serializes a fresh default instance to a string and reads it back with a second
				// serializer, exercising the XML mappings above; exceptions are swallowed.
				XmlSerializer ser=new XmlSerializer(typeof(GroovieProjectSettings));
				writer=new StringWriter();
				ser.Serialize(writer, s1);
				string sMellon=((StringWriter)writer).ToString();
				XmlSerializer des=new XmlSerializer(typeof(GroovieProjectSettings));
				TextReader reader=new StringReader(sMellon);
				GroovieProjectSettings s2=(GroovieProjectSettings)des.Deserialize(reader);

				for(int i=0;i<s1.Clips.Count;i++) {
					GroovieMediaClip c1=(GroovieMediaClip)s1.Clips[i];
					GroovieMediaClip c2=(GroovieMediaClip)s2.Clips[i];
				}
			} catch(Exception) {
			} finally {
				// The writer is closed in every case, including when serialization throws.
				if(writer!=null) writer.Close();
			}
		}
	}
}
