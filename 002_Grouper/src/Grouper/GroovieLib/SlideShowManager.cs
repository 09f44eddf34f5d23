/*
 * Keeps a slide show project and drives its previews and its rendering to a file. The clips and
 * the soundtrack live in a GroovieProjectSettings object, which is the only state that SaveTo and
 * LoadFrom write and read. The insert methods give each clip per-style parameters and subscribe to
 * its change event, whose handler rebuilds the timeline. RebuildTimeline disposes any old
 * SlideShowCore, appends every clip with transitions clamped to its neighbours' lengths, and can
 * attach a paused preview at the old position. CreateOutputBegin rebuilds without a preview and
 * starts a render whose completion swaps in a preview of the output file. SlideShowPreviewProxy
 * forwards ISlideShowPreview calls to whichever preview is attached and carries owner, bounds,
 * size and position from one preview to the next.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Grouper.MediaLib;
using Microsoft.Win32;

namespace Grouper.GroovieLib
{
	/// <summary>
	/// This controls the Preview, the Timeline, and lots of other stuff
	/// </summary>
	public class SlideShowManager : IDisposable
	{
		/// <summary>
		/// Every available style, searched by id in the constructor and walked when clips are
		/// randomized for all styles.
		/// </summary>
		private GroovieStyles mStyles;
		/// <summary>
		/// The clip list and the soundtrack; LoadFrom replaces this object wholesale.
		/// </summary>
		private GroovieProjectSettings mSettings;
		/// <summary>
		/// Style used by RebuildTimeline for transitions, still durations and portrait treatment;
		/// SetStyle replaces it without rebuilding.
		/// </summary>
		private GroovieStyle mCurrentStyle;

		/// <summary>
		/// To make sure old preview gets disposed properly
		/// </summary>
		private SlideShowPreviewProxy mSlideShowPreviewHolder; 

		/// <summary>
		/// A manager creates and stops the actual slideshow and timeline previews, including their audio hooks
		/// </summary>
		/// <remarks>
		/// The style params will change over time when a clip is put on a timeline, but the saved params
		/// from the settings must always be used when a output file is created.
		/// </remarks>
		private SlideShowCore mSlideShowCore;

		/// <summary>
		/// Timeline length of each non-title image clip; it starts at the style's still duration.
		/// </summary>
		private double mKBDuration;
		/// <summary>
		/// Upper bound for the transitions placed after image and title clips; transitions after
		/// clips with their own duration are bounded by the style's value instead.
		/// </summary>
		private double mTransitionDuration;

		private string mDescription;
		private string mAuthor;
		private string mTitle;
		private string mProfile;

		private string mWatermarkSource;

		/// <summary>
		/// Name as passed to CreateOutputBegin, before the extension is changed to match the output
		/// type.
		/// </summary>
		private string mOutputFilename;
		/// <summary>
		/// One generator shared by all style randomization, so successive clips get different
		/// values.
		/// </summary>
		private Random mRandom;
		/// <summary>
		/// Size every clip is laid out for; it is never changed here, so it stays at the default.
		/// </summary>
		private Size mCanvasSize;

		/// <summary>
		/// Passed to the SlideShowCore on the next rebuild, so SetBuildTracksFor has no effect
		/// until then.
		/// </summary>
		private bool mBuildAudioTrack;
		private bool mBuildVideoTrack;

		/// <summary>
		/// Clips made by CreateTitles; both share mDefaultTitleText.
		/// </summary>
		private GroovieMediaTitleClip mTitleClip;
		private GroovieMediaTitleClip mCreditsClip;
		private string mDefaultTitleText;

		/// <summary>
		/// Size the slide show is laid out and rendered at when it holds only photos and titles.
		/// </summary>
		private static readonly Size sDefaultCanvasSize = new Size(320, 240);

		/// <summary>
		/// Starts an empty project in the style with the given id, previewing into previewControl.
		/// The still and transition durations start at the style's own.
		/// </summary>
		public SlideShowManager(string styleId, Control previewControl)
		{
			// If no style has the given id, the current style stays null and both durations stay
			// zero.
			mStyles = new GroovieStyles();
			mSettings = new GroovieProjectSettings();
			mRandom = new Random();
			mCanvasSize = sDefaultCanvasSize;
			mBuildAudioTrack = true;
			mBuildVideoTrack = true;

			mCurrentStyle = mStyles.FindStyleById(styleId);
			if (mCurrentStyle != null)
			{
				mSettings.StyleName = mCurrentStyle.Id;
				mKBDuration = mCurrentStyle.StillDuration;
				mTransitionDuration = mCurrentStyle.TransitionDuration;
			}

			mSlideShowPreviewHolder = new SlideShowPreviewProxy();
			mSlideShowPreviewHolder.Owner = previewControl;
		}

		/// <summary>
		/// Each of these four setters marks the project dirty, even when the value does not change.
		/// </summary>
		public string Description
		{
			get { return mDescription; }
			set { IsDirty = true; mDescription = value; }
		}
		public string Author
		{
			get { return mAuthor; }
			set { IsDirty=true; mAuthor = value; }
		}
		public string Title
		{
			get { return mTitle; }
			set { IsDirty = true; mTitle = value; }
		}
		public string Profile
		{
			get { return mProfile; }
			set { IsDirty = true; mProfile = value; }
		}

		public GroovieMediaClip Soundtrack
		{
			get { return mSettings.Soundtrack; }
		}
		/// <summary>
		/// Returns the empty string, not null, when there is no soundtrack.
		/// </summary>
		public string SoundtrackFilename
		{
			get
			{
				if (mSettings.Soundtrack != null) return mSettings.Soundtrack.Filename; 
				else return "";
			}
			set
			{
				// The old clip is unhooked first so that its changes no longer rebuild the
				// timeline.
				if (mSettings.Soundtrack != null) 
					mSettings.Soundtrack.OnMediaChanged -= new GroovieMediaClip.OnMediaChangedDelegate(clip_OnMediaChanged);

				// A null or empty name clears the soundtrack; a file that CreateFromFile cannot
				// load also leaves it null.
				if (value != null && value.Length > 0)
				{
					mSettings.Soundtrack = GroovieMediaClip.CreateFromFile(value);
					if (mSettings.Soundtrack != null)
					{
						// New soundtracks start at 80 percent volume, which RebuildTimeline uses
						// unless the registry supplies a value.
						mSettings.Soundtrack.VolumePercent = 80;
						mSettings.Soundtrack.OnMediaChanged += new GroovieMediaClip.OnMediaChangedDelegate(clip_OnMediaChanged);
					}
				}
				else
					mSettings.Soundtrack = null;
				IsDirty = true;			
			}
		}

		public ISlideShowPreview Preview
		{
			get { return mSlideShowPreviewHolder; }
		}

		public SlideShowCore SlideShowCore
		{
			get {return mSlideShowCore;}
		}

		public string DestinationFile
		{
			get { return mOutputFilename; }
		}

		/// <summary>
		/// The preview is detached before it is disposed, so the proxy also disposes the attached
		/// preview; the core is disposed after that.
		/// </summary>
		public void Dispose()
		{
			GroovieMediaClip.Cleanup();
			
			if (mSlideShowPreviewHolder != null)
			{
				mSlideShowPreviewHolder.AttachedTo = null;
				mSlideShowPreviewHolder.Dispose();
			}
			mSlideShowPreviewHolder = null;
			
			if (mSlideShowCore != null)
				mSlideShowCore.Dispose();
			mSlideShowCore = null;
		}

		/// <summary>
		/// Writes only mSettings as Unicode XML; title, author, description, profile and durations
		/// are not part of it.
		/// </summary>
		public void SaveTo(String filename)
		{
			XmlTextWriter tw = null;
			try
			{
				XmlSerializer writer = new XmlSerializer(typeof(GroovieProjectSettings));
				tw = new XmlTextWriter(filename, Encoding.Unicode);
				writer.Serialize(tw, mSettings);
			}
			finally
			{
				if (tw != null)
					tw.Close();
			}
		}
		/// <summary>
		/// The reader ignores DTDs and has no resolver, so no external references are fetched. The
		/// loaded clips replace the current list as they are.
		/// </summary>
		public void LoadFrom(String filename)
		{
			TextReader r = null;
			try
			{
				r = File.OpenText(filename);
				XmlSerializer reader = new XmlSerializer(typeof(GroovieProjectSettings));
				XmlReaderSettings readerSettings = new XmlReaderSettings();
				readerSettings.DtdProcessing = DtdProcessing.Ignore;
				readerSettings.XmlResolver = null;
				using (XmlReader xr = XmlReader.Create(r, readerSettings))
				{
					mSettings = (GroovieProjectSettings)reader.Deserialize(xr); 
				}
			}
			finally
			{
				if(r!=null)
					r.Close();
			}
		}

		public GroovieStyles Styles
		{
			get{ return mStyles; }
		}
		public ArrayList Clips
		{
			get{return mSettings.Clips;}
		}

		/// <summary>
		/// Used by RebuildTimeline, which places the watermark after the last clip when it is not
		/// null.
		/// </summary>
		public string WatermarkSource
		{
			set  {mWatermarkSource = value;}
		}

		/// <summary>
		/// Returns false when the file cannot be read, since CreateFromFile exceptions are
		/// swallowed, or when it is neither image nor video. Otherwise it inserts at position,
		/// which ArrayList.Insert requires to be from 0 to Count.
		/// </summary>
		public bool InsertSourceMedia(int position, String filename)
		{
			GroovieMediaClip newClip = null;
			try
			{
				newClip = GroovieMediaClip.CreateFromFile(filename);
			}
			catch{}

			if (newClip != null)
			{
				if (newClip.MediaType == DesMediaType.Image || newClip.MediaType == DesMediaType.Video)
				{
					if (newClip is GroovieMediaImageClip)
					{
						GroovieMediaImageClip imgClip = newClip as GroovieMediaImageClip;
						// Image clips get two new temporary file names and the canvas size for
						// their imported letterboxed and squished copies.
						imgClip.SetImportedImageParams(GroovieMediaClip.MakeTempImageFilename("ltr"), GroovieMediaClip.MakeTempImageFilename("ana"), mCanvasSize);
					}

					// for all styles, calculate the "best fit" params for this clip,
					RandomizeClipForAllStyles(newClip, true);

					newClip.OnMediaChanged+=new GroovieMediaClip.OnMediaChangedDelegate(clip_OnMediaChanged);
					mSettings.Clips.Insert(position, newClip);
					// Raised after the clip is in the list, so handlers see it at the given index.
					FireMediaInserted(position, newClip);

					IsDirty = true;		
				}
				else
					return false;
			}
			return (newClip != null);
		}

		/// <summary>
		/// Inserts the clip as it is, keeping whatever style parameters it already has; the project
		/// is marked dirty even when clip is null.
		/// </summary>
		public void InsertExistingMedia(int position, GroovieMediaClip clip)
		{
			IsDirty = true;		
			
			if (clip != null)
			{
				clip.OnMediaChanged += new GroovieMediaClip.OnMediaChangedDelegate(clip_OnMediaChanged);
				mSettings.Clips.Insert(position, clip);
			
				FireMediaInserted(position, clip);
			}
		}

		public delegate void OnMediaInsertedDelegate(int position, GroovieMediaClip clip);
		public event OnMediaInsertedDelegate OnMediaInserted;

		private void FireMediaInserted(int position, GroovieMediaClip clip)
		{
			// Set before the event is raised and never cleared here.
			ThingsAdded = true;
			if (OnMediaInserted!=null)
			{
				OnMediaInserted(position, clip);
			}
		}

		/// <summary>
		/// Clips not in the list are ignored and leave the dirty flag alone.
		/// </summary>
		public void RemoveMedia(GroovieMediaClip media)
		{
			if (mSettings.Clips.Contains(media))
			{
				IsDirty = true;
				mSettings.Clips.Remove(media);
				media.OnMediaChanged -= new GroovieMediaClip.OnMediaChangedDelegate(clip_OnMediaChanged); 
			}
		}
		/// <summary>
		/// Clips removed this way keep their change subscription; ArrayList.RemoveRange throws when
		/// the range is outside the list.
		/// </summary>
		public void RemoveRange(int start, int count)
		{
			IsDirty = true;
			mSettings.Clips.RemoveRange(start, count);
		}

		public void SetStyle(GroovieStyle style)
		{
			IsDirty = true;
			mCurrentStyle = style;
		}

		/// <summary>
		/// Neither setter rebuilds the timeline or marks the project dirty; the new values apply on
		/// the next rebuild.
		/// </summary>
		public double KBDuration
		{set{mKBDuration = value;}}
		public double TransitionDuration
		{set{mTransitionDuration = value;}}

		public void SetPreviewWindow(Control control)
		{
		}

		public event EventHandler RenderComplete;

		/// <summary>
		/// Throws InvalidOperationException when there are no clips. The timeline is rebuilt with
		/// no preview, and then the finished render is played into the preview owner.
		/// </summary>
		public void CreateOutputBegin(string filename, bool previewVideo)
		{
			mOutputFilename = filename;
			if (mSettings.Clips.Count > 0)
			{
				RebuildTimeline(false);

				// Profile may already be set from DVD project
				string profile = Profile;

				if (profile == null)
				{
					// The encoder profile is read from an embedded resource unless Profile is
					// already set.
					using (StreamReader sr2 = new StreamReader( this.GetType().Assembly.GetManifestResourceStream(@"Priteren.GroovieLib.EncoderPresets.high.prx")))
					{
						profile = sr2.ReadToEnd();
					}
				}

				// Video profile may already be set from DVD project menu profile
				string clipProfile = Profile;

				if (clipProfile == null)
				{
					using (StreamReader sr = new StreamReader( this.GetType().Assembly.GetManifestResourceStream(@"Priteren.GroovieLib.EncoderPresets.vhigh.prx")))
					{
						clipProfile = sr.ReadToEnd();
					}
				}

				// Profile frame size: the canvas size for photos and titles only. With any video
				// it is 320x240, or 400x300 with upscaling when the largest video is exactly
				// 640x480 or 768x576.
				Size overallProfileSize = new Size(mCanvasSize.Width, mCanvasSize.Height);

				bool willUpscaleToStandard = false;
				if (this.HasAnyVideo())
				{
					overallProfileSize = new Size(320,240);
					Size largestSourceVideo = GetLargestSourceVideo();

					// Width and height are the maxima taken separately, so a 640x360 clip and a
					// 480x480 clip count as 640x480.
					if (largestSourceVideo.Width == 640 && largestSourceVideo.Height == 480 ||
						largestSourceVideo.Width == 768 && largestSourceVideo.Height == 576)
					{
						overallProfileSize = new Size(400,300);
						willUpscaleToStandard = true;
					}
				}

				GroovieLib.SlideShowPreviewTimeline.Output outputType = GroovieLib.SlideShowPreviewTimeline.Output.Wmv;
				try
				{
					// Registry values may replace the profile with a file's contents and choose
					// the output type; any failure here is ignored, keeping the embedded profile
					// and Wmv.
					RegistryKey hklm = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Priteren");

					if( hklm != null && hklm.GetValue ("gprofile") != null)
					{
						string profileName = (string) hklm.GetValue("gprofile");
            
						using (TextReader tr = File.OpenText(profileName))
						{
							profile = tr.ReadToEnd();
						}
					}

					if( hklm != null && hklm.GetValue ("gout") != null)
					{
						string outputText = hklm.GetValue("gout") as string;
						if (outputText != null)
							outputType = (GroovieLib.SlideShowPreviewTimeline.Output) System.Enum.Parse(typeof(GroovieLib.SlideShowPreviewTimeline.Output), outputText, true);
					}
				}
				catch (Exception)
				{
				}
		
				profile = MediaUtils.SetProfileVideoStreamSize(profile, overallProfileSize);
				// The extension follows the output type, so Wmv gives ".wmv"; DestinationFile
				// still returns the name as it was passed in.
				filename = Path.ChangeExtension(filename, outputType.ToString().ToLower());

				// When the video is previewed, play is not requested at creation; Play is called
				// below either way.
				bool doPlay = !previewVideo;
				SlideShowPreviewTimeline preview = mSlideShowCore.CreateSlideShow(mSlideShowPreviewHolder.GetOwner(),
					previewVideo, doPlay, filename, profile, outputType, willUpscaleToStandard);
				mSlideShowPreviewHolder.AttachedTo = preview;

				// Title, author and description are embedded only for Wmv output.
				if (outputType == GroovieLib.SlideShowPreviewTimeline.Output.Wmv)
				{
					preview.SetMetadata("Title", Title);
					preview.SetMetadata("Author", Author);
					preview.SetMetadata("Description", Description);
				}

				// RenderToFileCompleted runs when the transcode ends; CancelRenderOutputMedia
				// removes this handler.
				preview.TranscodeDone+=new EventHandler(RenderToFileCompleted);
				preview.Play();
			}
			else
				throw new InvalidOperationException("There is nothing in this Groovie to create.");
		}

		/// <summary>
		/// Shows the finished file paused in the preview when it exists. Any error in that step is
		/// ignored, but RenderComplete is still raised and the dirty flag cleared.
		/// </summary>
		private void RenderToFileCompleted(object sender, EventArgs e)
		{
			try 
			{
				SlideShowPreviewTimeline timeline = (SlideShowPreviewTimeline)sender;
				string content = timeline.OutputFilename;
			
				if (content	!= null && File.Exists(content))
				{
					// go to the new preview so it will cleanup the last temp one
					mSlideShowPreviewHolder.AttachedTo = null;
					// Detaching first disposes the render preview before the file preview is
					// created.
					SlideShowPreviewTimeline p = new SlideShowPreviewTimeline(content, mSlideShowPreviewHolder.GetOwner(), Rectangle.Empty);
					mSlideShowPreviewHolder.AttachedTo = p;
					p.Pause();
				}
			}
			catch (Exception) 
			{
				// okay
			}
			
			if (RenderComplete!=null)
				RenderComplete(this, EventArgs.Empty);
			IsDirty = false;
		}

		/// <summary>
		/// Stops a running render without raising RenderComplete, then rebuilds the timeline with a
		/// preview so editing can go on.
		/// </summary>
		public void CancelRenderOutputMedia()
		{
			if (mSlideShowPreviewHolder.AttachedTo != null)
			{
				mSlideShowPreviewHolder.AttachedTo.TranscodeDone -= new EventHandler(RenderToFileCompleted);
				(mSlideShowPreviewHolder.AttachedTo as SlideShowPreviewTimeline).FullStop();
				RebuildTimeline(true);
			}
		}
		
		private void RandomizeClipForAllStyles(GroovieMediaClip clip, bool clobberExistingParams)
		{
			foreach (GroovieStyle style in mStyles.Styles)
				RandomizeClipWithStyle(clip, style, clobberExistingParams);
		}

		/// <summary>
		/// With clobberExistingParams false, a clip that already has parameters for the style keeps
		/// them; otherwise new values are made from the canvas size, the clip's rotated native size
		/// and the shared generator, and stored.
		/// </summary>
		private void RandomizeClipWithStyle(GroovieMediaClip clip, GroovieStyle style, bool clobberExistingParams)
		{
			// don't change stored values unless asked (but still randomize for the preview)
			if (clip.HasSettingsForStyle(style.Id) && !clobberExistingParams)
				return;

			IsDirty = true;
			
			ClipStyleParams clipStyleParams = null;
			// always make stable image params, just in case
			clipStyleParams = style.MakeValuesFor(mCanvasSize, clip.GetNativeMediaSizeRotated(), mRandom);
			clip.AddSettingsForStyle(clipStyleParams);
		}

		/// <summary>
		/// True when the start rectangle is wider than the end one.
		/// </summary>
		private static bool IsZoomIn(Rectangle start, Rectangle end)
		{
			if (start.Width > end.Width)
				return true;
			return false;
		}

		public static double Min3(double a, double b, double c)
		{
			return Math.Min(a, Math.Min(b, c));
		}

		public void SetBuildTracksFor(bool audio, bool video)
		{
			mBuildAudioTrack = audio;
			mBuildVideoTrack = video;
		}

		/// <summary>
		/// Recreates the whole timeline from the clip list in order. Callers that edit clips, the
		/// style or durations must call it for the preview or output to change.
		/// </summary>
		public void RebuildTimeline(bool buildPreview)
		{
			// If we have an existing preview and we are re-creating the DS objects...
			// grab the current position for a future preview, set up a "proxy" preview (using the image)
			
			double currentPosition = 0;

			// Here we are checking mSlideShow preview not the proxy
			// We do not need to recreate SlideShowCore if we are building preview.
			// So I need to check we rebuilding MPC or not.
			// Otherwise just rebuild preview
			
			if (mSlideShowPreviewHolder != null)
			{
				// Taken before the old preview is detached, so the new preview can resume near the
				// same time.
				currentPosition = mSlideShowPreviewHolder.Position;
			}
			
			if (mSlideShowCore != null)
			{
				// Detaching before the core is disposed lets the proxy dispose the preview while
				// its core still exists.
				if (mSlideShowPreviewHolder != null)
					mSlideShowPreviewHolder.AttachedTo = null;
				mSlideShowCore.Dispose();
			}
			mSlideShowCore = null;
			
			using (QTFileRegistration reg = new QTFileRegistration()) // Just make MPC timeline compatible
			{
				// Built with the canvas size, 32 and 1.0, the track flags and whether a preview
				// will be made.
				mSlideShowCore = new SlideShowCore(mCanvasSize.Width, mCanvasSize.Height, 32, 1.0, mBuildAudioTrack, mBuildVideoTrack, buildPreview);

				double transitionDuration=0.0;

				foreach (GroovieMediaClip clip in mSettings.Clips)
				{
					// A transition is picked at random from the style's list for each clip; with
					// an empty list it stays Guid.Empty.
					Guid chosenEffect = Guid.Empty;
					if (mCurrentStyle.TransitionGuids.Count > 0)
					{
						int index = mSlideShowCore.RandomGenerator.Next(0, mCurrentStyle.TransitionGuids.Count);
						chosenEffect = (Guid) mCurrentStyle.TransitionGuids[index];
					}
					
					double transInDur = mTransitionDuration;
					double transOutDur = mCurrentStyle.TransitionDuration;

					bool isLast = false;

					double clipDuration = clip.DurationInToOut;
					// With no next clip this stays at MaxValue, so only the current clip's length
					// limits the transition.
					double nextClipDuration = double.MaxValue;

					if (!clip.HasDuration)
						clipDuration = mCurrentStyle.StillDuration;
			
					// IndexOf finds the first equal entry, so the same clip listed twice gets the
					// neighbour of its first place.
					int thisClipIndex = mSettings.Clips.IndexOf(clip);
					int nextClipIndex = thisClipIndex+1;

					if (mSettings.Clips.Count > nextClipIndex)
					{
						GroovieMediaClip nextClip = mSettings.Clips[nextClipIndex] as GroovieMediaClip;
						nextClipDuration = nextClip.DurationInToOut;

						if (!nextClip.HasDuration)
							nextClipDuration = mCurrentStyle.StillDuration;
					}
					else // it is the last clip, trim the transition out
					{
						isLast = true;
					}

					double minClipLen = SlideShowCore.sMinClipWithoutTrans;
					// Each transition is capped so both clips keep at least the minimum length.
					// For example, with a 2 s transition, a 4 s clip, a 3 s next clip and a 0.5 s
					// minimum: Min3(2, 1.5, 1.0) = 1.0 s.
					transInDur = Min3(mTransitionDuration, clipDuration/2.0 - minClipLen, nextClipDuration/2.0 - minClipLen);
					transOutDur = Min3(mCurrentStyle.TransitionDuration, clipDuration/2.0 - minClipLen, nextClipDuration/2.0 - minClipLen);

					// Clips shorter than twice the minimum would give negative caps, so these are
					// raised to zero.
					transInDur = Math.Max(0, transInDur);
					transOutDur = Math.Max(0, transOutDur);

					// Clips with their own duration run from start to end time at their own
					// volume, and their transition uses the style's duration cap.
					if (clip.HasDuration)
					{
						double volumePercent = clip.VolumePercent;

						// For example, a clip from 5.0 to 5.05 s is extended to end at 5.1 s.
						double outTime = clip.EndTime;
						// To special case the case of having a start==stop
						// move the end out by one frame
						if (clip.DurationInToOut <= 0.100)
							outTime = clip.StartTime + 0.100;

						clip.LocationOnTimeline = mSlideShowCore.AppendSlideShowMedia(clip.Filename, clip.StartTime, outTime, volumePercent, false,
							Rectangle.Empty, Rectangle.Empty, chosenEffect, transOutDur, isLast);

						// TransitionInDuration gets the previous clip's outgoing transition, so
						// the first clip gets zero.
						clip.TransitionInDuration=transitionDuration;
						transitionDuration = transOutDur;
					}
					else if (clip.IsTitleClip) 
					{
						// Title clips last the style's still duration, with no volume and no
						// motion rectangles.
						clip.LocationOnTimeline = mSlideShowCore.AppendSlideShowMedia(clip.Filename, 0, mCurrentStyle.StillDuration,
							0, false, Rectangle.Empty, Rectangle.Empty, chosenEffect, transInDur, isLast);


						clip.TransitionInDuration=transitionDuration;
						transitionDuration = transInDur;
					}
					else
					{
						// These parameters come from insertion or from the change handler; a clip
						// with none for this style would fail here.
						ClipStyleParams styleValues = clip.GetSettingsForStyle(mCurrentStyle.Id);
						Rectangle kbRectStart =styleValues.kbStartRect;
						Rectangle kbRectEnd = styleValues.kbEndRect;

						GroovieMediaImageClip imageClip = (GroovieMediaImageClip) clip;
						// Letterboxed styles use the letterboxed copy with no motion; other styles
						// use the squished copy, the true flag and the stored start and end
						// rectangles.
						if (mCurrentStyle.PortraitImageTreatment == GroovieStyle.PortraitTreatment.Letterboxed)
						{
							clip.LocationOnTimeline = mSlideShowCore.AppendSlideShowMedia(imageClip.ImportedLetterboxImageFilename, 0, mKBDuration,
								0, false, Rectangle.Empty, Rectangle.Empty, chosenEffect, transInDur, isLast);
						}
						else
						{
							clip.LocationOnTimeline = mSlideShowCore.AppendSlideShowMedia(imageClip.ImportedSquishedImageFilename, 0, mKBDuration,
								0, true, kbRectStart, kbRectEnd, chosenEffect, transInDur, isLast);
						}

						clip.TransitionInDuration=transitionDuration;
						transitionDuration = transInDur;
					}				
				}

				if (mWatermarkSource != null && mSettings.Clips.Count > 0)
				{
					GroovieMediaClip lastClip = (GroovieMediaClip) mSettings.Clips[mSettings.Clips.Count-1];
					// Placed from the last clip's seek time for one still duration, using the
					// style's transition duration.
					mSlideShowCore.SetWatermark(mWatermarkSource, lastClip.SeekToTime, mCurrentStyle.StillDuration, mCurrentStyle.TransitionDuration);
				}
				
				if (mSettings.Soundtrack != null && mSettings.Soundtrack.Filename.Length > 0)
				{
					// A registry value, when present, replaces the soundtrack's own volume.
					int soundtrackVolume = (int) mSettings.Soundtrack.VolumePercent;
					RegistryKey hklm = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Priteren");
					if( hklm != null && hklm.GetValue ("gvolumestrack") != null)
					{
						soundtrackVolume = (int) hklm.GetValue("gvolumestrack");
					}

					mSlideShowCore.SetSoundtrack(mSettings.Soundtrack.Filename,
						mSettings.Soundtrack.StartTime, mSettings.Soundtrack.EndTime,
						true, true, mCurrentStyle.TransitionDuration/2.0, soundtrackVolume);
				}

				// we don't always need to do all this at all
				if (buildPreview)
				{
					SlideShowPreviewTimeline preview = mSlideShowCore.CreateTimelinePreview(mSlideShowPreviewHolder.GetOwner());
					mSlideShowPreviewHolder.AttachedTo = preview;
					preview.Pause();
					// The saved position is clamped to the new duration, since clips may have been
					// removed.
					currentPosition = Math.Max(0.0, Math.Min(currentPosition, mSlideShowPreviewHolder.Duration));
					mSlideShowPreviewHolder.Position = currentPosition;
				}
			}
		}
		
		/// <summary>
		/// Only whether each image argument is non-empty matters: the title goes at index 0 and the
		/// credits at the end of the list.
		/// </summary>
		public void CreateTitles(string userName, string titleImage, string creditsImage)
		{
			Font f = new Font("Arial", 15);

			// The credits clip is inserted at the end, after the title and any clips, and takes the
			// same default text.
			mDefaultTitleText = "Groovie\r\nby\r\n"+userName;

			if (titleImage !=null && titleImage.Length> 0)
				mTitleClip = CreateTitle(0, mDefaultTitleText, f, Color.White, Color.Black);
			if (creditsImage !=null && creditsImage.Length> 0)
				mCreditsClip = CreateTitle(mSettings.Clips.Count, mDefaultTitleText, f, Color.White, Color.Black);
		}

		/// <summary>
		/// Returns the first title clip text that is not null, or the default text, with line
		/// breaks as spaces; "Groovie\r\nby\r\nX" gives "Groovie by X".
		/// </summary>
		public string GetFirstTitleTextOrDefault()
		{
			string title = mDefaultTitleText;
			
			if (mSettings!=null)
				foreach (GroovieMediaClip c in mSettings.Clips)
				{
					GroovieMediaTitleClip tc = c as GroovieMediaTitleClip;
					if (tc != null)
					{
						if (tc.Title != null)
						{
							title = tc.Title;
							break;
						}
					}
				}
			return title.Replace("\r\n", " ").Trim();
		}

		/// <summary>
		/// The title is drawn into a bitmap of the canvas size, saved as BMP to a new temporary
		/// file, and inserted and announced like any other clip.
		/// </summary>
		public GroovieMediaTitleClip CreateTitle(int insertAt, String title, Font font, Color fontColor, Color backColor)
		{
			String titleName = GroovieMediaClip.MakeTempImageFilename("title");
			GroovieMediaTitleClip titleClip = new GroovieMediaTitleClip(titleName, title, mCanvasSize, font, fontColor, backColor);

			using (Bitmap b = new Bitmap (mCanvasSize.Width, mCanvasSize.Height))
			{
				titleClip.Recreate(b);
				titleClip.Save(b, System.Drawing.Imaging.ImageFormat.Bmp);
			}

			titleClip.OnMediaChanged+=new GroovieMediaClip.OnMediaChangedDelegate(clip_OnMediaChanged);
			mSettings.Clips.Insert(insertAt, titleClip);
			FireMediaInserted(insertAt, titleClip);

			return titleClip;
		}

		private bool HasAnyVideo()
		{
			foreach (GroovieMediaClip c in mSettings.Clips)
			{
				if (c.MediaType == DesMediaType.Video)
					return true;
			}

			return false;
		}

		private Size GetLargestSourceVideo()
		{
			int maxWidth = 0;
			int maxHeight = 0;

			foreach (GroovieMediaClip c in mSettings.Clips)
			{
				if (c.MediaType == DesMediaType.Video)
				{
					if (c.MediaSize.Width > maxWidth)
						maxWidth = c.MediaSize.Width;
					if (c.MediaSize.Height > maxHeight)
						maxHeight = c.MediaSize.Height;
				}
			}

			return new Size(maxWidth, maxHeight);
		}

		/// <summary>
		/// Runs whenever a subscribed clip changes. Image clips left with an empty parameter list
		/// get new parameters for every style, then the timeline and preview are rebuilt; errors
		/// are ignored.
		/// </summary>
		private void clip_OnMediaChanged(GroovieMediaClip clip)
		{
			try
			{
				// if we're a non-title, empty the params
				if (clip.StyleParameters != null && clip.StyleParameters.Count == 0 &&
					clip is GroovieMediaImageClip)
					RandomizeClipForAllStyles(clip, true);
				RebuildTimeline(true);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Image clips are split into title and plain image counts; audio clips are not counted.
		/// </summary>
		public void GetKindsOfMediaInTimeline(out int imageClips, out int titleClips, out int videoClips)
		{
			imageClips=0; titleClips=0; videoClips=0;
			foreach (GroovieMediaClip c in mSettings.Clips)
			{
				switch (c.MediaType)
				{
					case DesMediaType.Video: videoClips++; break;
					case DesMediaType.Image: 
						if (c is GroovieMediaTitleClip)
							titleClips++;
						else
							imageClips++;
						break;
					case DesMediaType.Audio: break;
				}
			}
		}

		/// <summary>
		/// Set when any clip is inserted; never reset by this class.
		/// </summary>
		public bool ThingsAdded
		{
			get { return thingsAdded; }
			set { thingsAdded = value; }
		}
		/// <summary>
		/// Set by most edits and cleared after a render finishes.
		/// </summary>
		public bool IsDirty
		{
			get { return isDirty; }
			set { isDirty = value; }
		}

		private bool isDirty; //to ask user to save
		private bool thingsAdded; //to disable Add buttons
	}

	/// <summary>
	/// Stands in for whichever preview is current, so callers keep one object while previews are
	/// replaced. It stores owner, bounds and size so that they can be applied to each new preview.
	/// </summary>
	public class SlideShowPreviewProxy : ISlideShowPreview, IDisposable	{

		/// <summary>
		/// Position is important when switching from imagepreview to full preview
		/// and from sizeable preview to mpc
		/// </summary>
		public ISlideShowPreview AttachedTo
		{
			get
			{
				return mCurrentPreview;
			}
			// The new preview is stored before the old one is disposed. The old one is unhooked,
			// hidden and disposed, and its position is copied to the new one.
			set
			{
				double oldPosition=0.0;

				ISlideShowPreview doomedObject = mCurrentPreview;
				mCurrentPreview = value;

				if (doomedObject != null) // doomed
				{
					doomedObject.PlayStateChanged -= new EventHandler(Preview_PlayStateChanged);
					doomedObject.TranscodeDone -= new EventHandler(Preview_TranscodeDone);

					oldPosition = doomedObject.Position;
					doomedObject.Visible = false;
					doomedObject.Dispose();
				}

				// The new preview gets the stored owner, bounds and, if set, size before it is
				// shown.
				if (mCurrentPreview != null) // we bought you time, but carpe diem!
				{
					mCurrentPreview.PlayStateChanged += new EventHandler(Preview_PlayStateChanged);
					mCurrentPreview.TranscodeDone += new EventHandler(Preview_TranscodeDone);

					mCurrentPreview.Owner = mOwner;
					mCurrentPreview.SetBounds(mLastPreviewBounds);
					mCurrentPreview.Visible = true;
					if (!mLastSize.IsEmpty)
						mCurrentPreview.Resize(mLastSize);

					// older, slower DirectShow objects may not be ready for "non zero" seek, so allow an exception here
					try {
						// Clamped to the new duration; a seek failure is ignored.
						mCurrentPreview.Position = Math.Min(oldPosition, mCurrentPreview.Duration);
					} catch (Exception) {}
				}
			}
		}

		public void Pause()
		{
			if (mCurrentPreview!=null)
				mCurrentPreview.Pause();
		}

		public void Play()
		{
			if (mCurrentPreview!=null)
				mCurrentPreview.Play();
		}
		
		public void Stop()
		{
			if (mCurrentPreview!=null)
				mCurrentPreview.Stop();
		}

		public bool IsPlaying
		{
			get
			{
				if (mCurrentPreview!=null)
					return mCurrentPreview.IsPlaying;
				return false;
			}
		}

		/// <remarks>QT</remarks>
		public double VolumeZeroToOne
		{
			get
			{
				if (mCurrentPreview!=null)
					return mCurrentPreview.VolumeZeroToOne;
				return 0.0;
			}
			set
			{
				if (mCurrentPreview!=null)
					mCurrentPreview.VolumeZeroToOne = value;
			}
		}
		
		public bool Mute
		{
			get
			{
				if (mCurrentPreview!=null)
					return mCurrentPreview.Mute;
				return false;
			}
			set
			{
				if (mCurrentPreview!=null)
					mCurrentPreview.Mute = value;
			}
		}

		/// <summary>
		/// Stored so previews attached later get the same size.
		/// </summary>
		public void Resize(Size newSize)
		{
			mLastSize = newSize;
			if (mCurrentPreview!=null)
				mCurrentPreview.Resize(newSize);
		}

		/// <summary>
		/// Stored so previews attached later get the same bounds.
		/// </summary>
		public void SetBounds(Rectangle newRect)
		{
			mLastPreviewBounds = newRect;
			if (mCurrentPreview!=null)
				mCurrentPreview.SetBounds(newRect);
		}

		public event EventHandler PlayStateChanged;
		public event EventHandler TranscodeDone;

		/// <summary>
		/// Re-raised with the inner preview as sender, not the proxy.
		/// </summary>
		private void Preview_PlayStateChanged(object sender, EventArgs e)
		{
			if (PlayStateChanged != null)
				PlayStateChanged(sender, e);
		}

		private void Preview_TranscodeDone(object sender, EventArgs e)
		{
			if (TranscodeDone != null)
				TranscodeDone(sender, e);
		}

		public double Position
		{
			get
			{
				if (mCurrentPreview!=null)
					return mCurrentPreview.Position;
				return 0;
			}
			set
			{
				if (mCurrentPreview!=null)
					mCurrentPreview.Position = value;
			}
		}

		public double StopPosition
		{
			set
			{
				if (mCurrentPreview!=null)
					mCurrentPreview.StopPosition = value;
			}
		}

		public double Duration
		{
			get
			{
				if (mCurrentPreview!=null)
					return mCurrentPreview.Duration;
				return 0;
			}
		}

		public bool HasPlayPauseSetPosControls
		{
			get	
			{
				if (mCurrentPreview!=null)
					return mCurrentPreview.HasPlayPauseSetPosControls;
				return false;
			}
		}

		public bool Visible
		{
			set
			{
				if (mCurrentPreview!=null)
					mCurrentPreview.Visible = value;
			}
		}

		public Control Owner
		{
			set
			{
				mOwner = value;
				if (mCurrentPreview!=null)
					mCurrentPreview.Owner = value;
			}
		}

		public Control GetOwner()
		{
			return mOwner;
		}

		/// <summary>
		/// Setting AttachedTo to null disposes the current preview, so it is not disposed again
		/// here.
		/// </summary>
		public void Dispose()
		{
			AttachedTo = null;

			// don't dispose, we would have handled this above (DS base class could also do something here)
			mCurrentPreview = null;
			mOwner = null;
		}

		private ISlideShowPreview mCurrentPreview;
		private Control mOwner;
		private Size mLastSize;
		private Rectangle mLastPreviewBounds;
	}
}
