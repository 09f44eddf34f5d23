/*
 * Builds a DirectShow Editing Services timeline for a slide show and then exports it as XTL or
 * hands it to SlideShowPreviewTimeline for preview or rendering. The constructor creates the
 * timeline with optional root video and audio groups, a ring of "ping-pong" clusters (a
 * composition wrapping one video track, plus one audio track), and, at 32 bits per pixel with
 * video, a watermark track. AppendSlideShowMedia puts each clip on the next cluster in turn and
 * moves a shared build cursor forward by the clip length minus the transition length. Consecutive
 * clips therefore overlap, and a transition placed on a composition can blend them. Ken Burns
 * motion, blur, audio envelopes and watermark alpha ramps are added as effect or transition nodes
 * whose property setters hold keyframes in 100-ns units. SetSoundtrack reads the duration of the
 * media already on the timeline, so it only fills time that earlier appends have laid out.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Windows.Forms;

using Interop.QEditLib;

namespace Grouper.GroovieLib
{
  /// <summary>
  /// SlideShowCore - A library for automating the generation of a slide show timeline
  ///
  /// This library uses the filtergraph libraries from DexterLib.dll, and the timeline 
  /// libraries from QEdit.dll.
  /// </summary>
  public partial class SlideShowCore : IDisposable
  {
    /// <summary>
    /// Default ctor. The constructor sets up the size and settings of this slide 
    /// show.
    /// 
    /// The <see cref="EffectForKB"/> property can be set to change the effect
    /// used to implement the Ken Burns effect.
    /// </summary>
    /// <remarks>
    /// A note on performance, whatever sampling rate you choose here, the final
    /// output is tuned to balance the cost of sampling against the gain in
    /// smoothing for transitions.  The result will tend in the direction of the
    /// requested sampling rate, but will rarely match it.
    /// </remarks>
    /// <param name="width">the number of pixels wide</param>
    /// <param name="height">the number of pixels high</param>
    /// <param name="bitsPerPixel">use 24 bits per pixel for no alpha transparency,
    /// use 32 bits per pixel to include alpha transparency.  asking for 32 will 
    /// slow the transition processing about 2.5 times, while 24 bit processing is 
    ///quite fast</param>
    /// <param name="overSamplingMultiplier">The number of samples used from
    /// the source image for each pixel in the output image.  A value of 1.0 will
    /// produce a ramged KB effect, while a higher number will product a smooh KB
    /// effect.</param>  
    /// <remarks>
    /// <seealso cref="EffectForKB" />
    /// </remarks>
    public SlideShowCore(int width, int height, int bitsPerPixel, 
      double overSamplingMultiplier, bool hasAudio, bool hasVideo, bool isInteractive)
    {      
      // The canvas is the requested output size scaled by the multiplier and truncated to int. For
      // example, 640x480 with 1.5 gives 960x720. The video group is set up from these values, and
      // the matrix Ken Burns path divides them by the rectangle sizes.
      mCanvasWidth  = (int) ( width * overSamplingMultiplier );
      mCanvasHeight = (int) ( height * overSamplingMultiplier );
      mOverSamplingMultiplier = overSamplingMultiplier;

      // An odd width or height only raises a debug assertion. Construction goes on unchanged, and
      // the sizes are never rounded.
      if( 0 != width % 2 || 0 != height % 2 )
      {
        System.Diagnostics.Debug.Fail("viewer's pixel width and height are not evenly divisible by 2.");
      }

      mBitsPerPixel = bitsPerPixel;

      // Interactive use selects the compositor transition for Ken Burns, and non-interactive use
      // selects the matrix effect. EffectForKB can overwrite this later, but
      // InsertKenBurnsEffectRaw only acts on these two GUIDs and adds nothing for any other value.
      if( isInteractive )
      {
        mEffectToUseForKB = sDxtCompositor;
      }
      else
      {
        mEffectToUseForKB   = sIEMatrixFxGuid;
      }

      // This must come after the canvas size and mBitsPerPixel are assigned, because
      // CreateTimelineAndTracks reads them. It also sets mTimeline, the root groups and the
      // watermark track as side effects. With mPingPongCount at 2, two clusters are built.
      mPingPongClusters = CreateTimelineAndTracks(mPingPongCount, hasAudio, 
        hasVideo);
    }


    /// <summary>
    /// Seed a random object to have repeatable random effects.
    /// </summary>
    public Random RandomGenerator
    {
      // Returns the single Random instance created with the field using the parameterless
      // constructor. There is no setter, so every caller draws from that same instance.
      get { return mRandom; }
    }

    /// <summary>
    /// Some image aspect ratios may distort the image normally.  This offers an
    /// alternative to squash and stretch, it will preserve the aspect ratio of the
    /// source image and fill in black in the surround pixels.
    /// </summary>
    public bool LetterboxPortraitImages
    {
      // InsertImageSource reads this flag each time it adds a source, so changing it only affects
      // media appended afterward.
      get { return mLetterboxPortraitImages; }
      set { mLetterboxPortraitImages = value; }
    }

    protected double VideoDuration
    {
      get
      {
        // Both times start at zero, so without a video group the result is 0.0 seconds.
        long startTime = 0, endTime = 0;
        if( null != mRootVideoGroup )
        {
          mRootVideoGroup.GetStartStop(out startTime, out endTime);
        }
        // Converts 100-ns ticks to seconds. For example, a group spanning 0 to 150,000,000 ticks
        // reports 15.0.
        double duration = ((double) (endTime - startTime))/SlideShowCore.k100nsTicksInASecond;
        return duration;
      }
    }

    protected double AudioDuration
    {
      get
      {
        // As with VideoDuration, a missing audio group gives 0.0. SetSoundtrack falls back to this
        // value when there is no video group.
        long startTime = 0, endTime = 0;
        if( null != mRootAudioGroup )
        {
          mRootAudioGroup.GetStartStop(out startTime, out endTime);
        }
        double duration = ((double) (endTime - startTime))/SlideShowCore.k100nsTicksInASecond;
        return duration;
      }
    }

    /// <summary>
    /// Allows for a soft image effect where the source image is enlarged from the
    /// source dimension to a larger dimension for backing purposes and allows on a
    /// soft edge to the thumbnail
    /// </summary>
    public bool BlurStills
    {
      // Only consulted inside AppendSlideShowMedia when applyKenBurns is true. The blur then spans
      // the same output interval as the clip.
      get { return mBlurStills; }
      set { mBlurStills = value; }
    }

    /// <summary>
    /// Write-only property. It changes the choice for later InsertKenBurnsEffectRaw calls and
    /// leaves effects already placed untouched.
    /// </summary>
    public System.Guid EffectForKB
    {
      set
      {
        mEffectToUseForKB = value;
      }
    }

    /// <summary>
    /// Hands the live timeline to other code in the assembly. This class keeps releasing it, and
    /// Dispose sets the field to null.
    /// </summary>
    internal Interop.QEditLib.IAMTimeline Timeline
    {
      get { return mTimeline; }
    }

    /// <summary>
    /// Clears the cluster list, then removes all groups from the timeline, then releases the
    /// timeline and root video group COM wrappers. Afterward mTimeline is null, so the instance can
    /// no longer build or export.
    /// </summary>
    public void Dispose()
    {
      mPingPongClusters.Clear();
      if (null != mTimeline)
        mTimeline.ClearAllGroups();

      if (null != mTimeline)
        if (Marshal.IsComObject(mTimeline)) Marshal.ReleaseComObject(mTimeline);
      mTimeline = null;
      if (null != mRootVideoGroup)
        if (Marshal.IsComObject(mRootVideoGroup)) Marshal.ReleaseComObject(mRootVideoGroup);
      mRootVideoGroup = null;
    }



    /// <summary>
    /// Appends one clip at the build cursor with full audio mix, no Ken Burns motion, a 1-second
    /// transition length, and isLastSource set. fadeClipOut only chooses between sFadeTransition
    /// and Guid.Empty. With Guid.Empty no transition node is added, yet the cursor still overlaps
    /// the next clip by 1 s whenever the clip is longer than 2 s. The return value is always 0.0,
    /// not the insert time.
    /// </summary>
    public double SetSlideShowMedia(GroovieMediaClip clip, bool fadeClipIn,
      bool fadeClipOut)
    {
      if (fadeClipOut)
      {
        this.AppendSlideShowMedia(clip.Filename, clip.StartTime, clip.EndTime,
          100.0, false, Rectangle.Empty, Rectangle.Empty, SlideShowCore.sFadeTransition, 1.0, true);
      } 
      else
      {
        this.AppendSlideShowMedia(clip.Filename, clip.StartTime, clip.EndTime,
          100.0, false, Rectangle.Empty, Rectangle.Empty, System.Guid.Empty, 1.0, true);
      }

      // The fade-in is added only for clips longer than 1 s. It is hard-wired to cluster 0's
      // composition at output time 0–1 s with inputs not swapped. That matches the first append on
      // a fresh instance, whose cursor starts at cluster 0 and time 0. The append runs first, so
      // the cursor has already moved on by the time this happens.
      if
      (
        fadeClipIn
        && clip.DurationInToOut > 1.0
      )
      {
        IAMTimelineObj timelineObj = ((PingPongCluster) mPingPongClusters[0]).fComposition;

        InsertTransition(
          timelineObj,
          /*editTimeLine        */ 0.0,
          /*duration            */ 1.0,
          SlideShowCore.sFadeTransition,
          false);
      }

      return 0.0;
    }

    /// <summary>
    /// Places one media file on the timeline and returns its output start time in seconds. It picks
    /// the cluster under the cursor and advances the cursor cyclically. Then it adds the video
    /// source with optional Ken Burns and blur, and optionally the audio source with a volume
    /// envelope. Finally it moves the insert time forward so the next clip overlaps by the
    /// transition length, and adds the fade-out transition when one is requested.
    /// </summary>
    public double AppendSlideShowMedia(
      string filename,
      double timeStart,
      double timeEnd,
      double audioMixPercent,
      bool applyKenBurns,
      Rectangle kbStart,
      Rectangle kbEnd,
      Guid fadeOutTransitionGuid,
      double transitionDurationOrZero,
      bool isLastSource)
    {
      // The cluster is taken before the increment, so with two clusters successive appends use 0,
      // 1, 0, 1. The previous index is kept to decide where the transition goes.
      PingPongCluster nextClip = ((PingPongCluster) 
        mPingPongClusters[mBuildCursor.fPingOrPong]);
      int lastPingPongToAttachToSequence = mBuildCursor.fPingOrPong;

      // Increment the cursor to the next sequence of tracks to use
      mBuildCursor.fPingOrPong++;
      // Wraps the cursor back to the first cluster after the last one.
      if( mBuildCursor.fPingOrPong >= mPingPongClusters.Count )
      {
        mBuildCursor.fPingOrPong = 0;
      }


      // The clip keeps its length on the output timeline. For example, with the cursor at 8.0 and
      // media times 3.0–8.0, the clip occupies output 8.0–13.0.
      double mediaDuration = timeEnd - timeStart;
      double outputTimeLineBeginTime = mBuildCursor.fInsertNextMediaTime;
      double outputTimeLineEndTime = outputTimeLineBeginTime + mediaDuration;

      // The transition is dropped when it would take half the clip or more. For example, a 2 s
      // clip with a 1 s transition gives 2 <= 2, so the transition becomes 0. That zero also
      // removes the overlap, the audio fades and the transition node below.
      if( mediaDuration <= transitionDurationOrZero * 2.0 )
      {
        transitionDurationOrZero = 0.0; // turn off transition, it's longer than the clip
      }
      
      double srcFPS;
      Size imageSize;

      bool hasAudio;
      bool hasVideo;
      // ImportMedia can replace filename with a temporary BMP path when the file's format is not
      // recognised. Every later source here therefore uses the rewritten name. The returned
      // mediaType decides whether InsertImageSource sets media times.
      DesMediaType mediaType = ImportMedia(ref filename, out imageSize,
        out srcFPS, out hasAudio, out hasVideo);

      // The video track is null when the instance was built without video. In that case no visual
      // source, Ken Burns effect or blur is added.
      if (nextClip.fVideoMediaTrack != null)
      {
        IAMTimelineSrc  timelineSrc = this.InsertImageSource(
          filename, mediaType, nextClip.fVideoMediaTrack, 
          timeStart, timeEnd, outputTimeLineBeginTime);

        // The Ken Burns effect and the blur both cover the same output interval as the source just
        // inserted.
        if( applyKenBurns )
        {
          InsertKenBurnsEffectRaw(nextClip.fVideoMediaTrack, 
            timelineSrc, outputTimeLineBeginTime, outputTimeLineEndTime, kbStart, kbEnd);

          if( mBlurStills )
          {
            AddBlur( nextClip.fVideoMediaTrack, 
              outputTimeLineBeginTime, outputTimeLineEndTime);
          }
        }
      }
      
      // Audio is added only when the mix percent is positive, the file reports audio, and the
      // cluster has an audio track. Fades are switched on exactly when a non-zero transition
      // survived the check above, and they ramp over that same length.
      if(  0 < audioMixPercent)
      {
        if( hasAudio && null != nextClip.fAudioMediaTrack )
        {
          bool fadeInOut = true;
          if( transitionDurationOrZero == 0.0 )
          {
            fadeInOut = false;
          }

          InsertAudioSource(filename, nextClip.fAudioMediaTrack, timeStart, timeEnd,
            outputTimeLineBeginTime, audioMixPercent, 
            fadeInOut, transitionDurationOrZero);              
        }
      }

      // Continuing the example, a clip at 8.0 lasting 5 s with a 1 s transition puts the next clip
      // at 12.0. The transition below is then placed at 12.0–13.0, exactly the overlap.
      // fDurationOfSlideShow records the end of the latest clip.
      mBuildCursor.fInsertNextMediaTime += mediaDuration - transitionDurationOrZero; ;
      mBuildCursor.fDurationOfSlideShow = outputTimeLineEndTime;

      // A transition node is added only when the length survived the check and a transition GUID
      // was given.
      if( transitionDurationOrZero > 0.0 && fadeOutTransitionGuid != System.Guid.Empty )
      {
        /////
        //  set up a transition
        /////

        // the second input is swapped if we are actually switching tracks to
        // a track that doesn't already have media on it.
        bool fSwapInputs = false;
        // Wrap-around is detected by the cursor now being below the index just used. With two
        // clusters, a clip on 0 puts the transition unswapped on cluster 1's composition, which
        // receives the next clip. A clip on 1 wraps, so the transition goes swapped on cluster 1
        // as well. A last source always lands on its own cluster with inputs swapped.
        if( lastPingPongToAttachToSequence > mBuildCursor.fPingOrPong || isLastSource )
        {
          fSwapInputs = true;
        }

        Interop.QEditLib.IAMTimelineObj compositionOrVideoTrack = null;
        if( lastPingPongToAttachToSequence > mBuildCursor.fPingOrPong || isLastSource )
        {
          compositionOrVideoTrack = ((PingPongCluster) 
            mPingPongClusters[lastPingPongToAttachToSequence]).fComposition;
        }
        else
        {
          compositionOrVideoTrack = ((PingPongCluster) 
            mPingPongClusters[mBuildCursor.fPingOrPong]).fComposition;
        }

        InsertTransition(
          compositionOrVideoTrack, 
          outputTimeLineEndTime - transitionDurationOrZero, 
          transitionDurationOrZero,
          fadeOutTransitionGuid,
          fSwapInputs);
      }

      // Callers get the output-timeline start of this clip, not its end.
      return outputTimeLineBeginTime;
    }

    /// <summary>
    /// Adds a new audio track at index 0 of the root audio group and fills it by repeating the
    /// chosen media segment until it reaches the current video duration, or the audio duration when
    /// there is no video group. Nothing happens without an audio group. Called before any media is
    /// appended, the duration is 0 and only an empty track is added.
    /// </summary>
    public void SetSoundtrack(string filename, double mediaTimeStart, double mediaTimeEnd,
      bool loopToFitDuration, bool fadeInAndFadeOut, double fadeInOutDur,
      double mixPercent)
    {
      // Any failure while building the soundtrack is passed on to the caller; the timeline can be
      // left holding only part of the soundtrack.
      try
      {
        if( null != mRootAudioGroup )
        {
          {
            IAMTimelineObj timelineObject = null;
            mTimeline.CreateEmptyNode(out timelineObject, TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRACK);
            IAMTimelineTrack audioTrack = (IAMTimelineTrack) timelineObject;
                    
            IAMTimelineEffectable aTrackEffectable = (IAMTimelineEffectable) timelineObject;
            IAMTimelineComp rootAudioComposition = (IAMTimelineComp) mRootAudioGroup;
            rootAudioComposition.VTrackInsBefore(timelineObject, 0);

            // If mediaTimeEnd is not after mediaTimeStart this is zero or negative, and the clamp
            // below is skipped. One piece then covers the whole length.
            double sourceTimeLineDuration = mediaTimeEnd - mediaTimeStart;
            double seekedMediaTime = 0.0;
            double backgroundAudioEndTime = 0.0;
            if( null != mRootVideoGroup )
            {
              backgroundAudioEndTime = VideoDuration;
            }
            else
            {
              backgroundAudioEndTime = AudioDuration;
            }

            // For example, a 0–30 s segment against a 70 s video inserts pieces at 0, 30 and 60,
            // lasting 30, 30 and 10 s. Each piece gets its own volume envelope, so fades repeat at
            // every loop boundary when requested.
            while( seekedMediaTime < backgroundAudioEndTime )
            {
              double loopClipDuration = backgroundAudioEndTime - seekedMediaTime;
              // Each piece is shortened to the segment length but never beyond the time remaining.
              if( loopClipDuration > sourceTimeLineDuration && sourceTimeLineDuration > 0.0 )
              {
                loopClipDuration = sourceTimeLineDuration;
              }
              InsertAudioSource(filename, audioTrack, mediaTimeStart, 
                mediaTimeStart+loopClipDuration, seekedMediaTime, mixPercent, fadeInAndFadeOut, 
                fadeInOutDur);

              seekedMediaTime += loopClipDuration;
            }
          }
        }
      } catch( Exception )
      {
        throw;
      }
    }

    public string RawXtl
    {
      get
      {
        // Holds the XTL text that WriteXML fills in.
        string xtl = "";

        // A new serializer is created for each read of RawXtl and released straight after writing,
        // so every call re-serializes the whole current timeline.
        Xml2DexClass scriptWriterCOM = new Xml2DexClass();
        scriptWriterCOM.WriteXML(mTimeline, ref xtl);
        if (Marshal.IsComObject(scriptWriterCOM)) Marshal.ReleaseComObject(scriptWriterCOM);

        return xtl;
      }
    }

    public void SetWatermark(string watermarkFilename, double startTime,
      double duration, double fadeDuration)
    {
      // The watermark track exists only for 32 bits per pixel with video. Otherwise this call does
      // nothing and reports nothing.
      if( null != this.mWatermarkMediaTrack )
      {
        InsertAlphaSetterFilter(this.mWatermarkMediaTrack, watermarkFilename,
          startTime, duration, fadeDuration);
      }
    }

    public void SaveXtlTo(string filename)
    {
      // Writes the same XTL as RawXtl, but directly to the given file, using a serializer released
      // right after.
      Xml2DexClass xml2Dex = new Xml2DexClass();

      xml2Dex.WriteXMLFile( mTimeline, filename );

      if (Marshal.IsComObject(xml2Dex)) Marshal.ReleaseComObject(xml2Dex);
    }

    public SlideShowPreviewTimeline CreateTimelinePreview(Control owner)
    {
      // Passes the timeline, the owner control and an empty Rectangle to the preview object.
      SlideShowPreviewTimeline previewNLE 
        = new SlideShowPreviewTimeline(mTimeline, owner,
        new Rectangle());
      return previewNLE;
    }

    public SlideShowPreviewTimeline CreateSlideShow(Control owner,
      bool previewVideo, bool limitCpuLoad,      
      string filename, string profileString, SlideShowPreviewTimeline.Output create,
      bool deinterlace
      )
    {
      // Forwards the rendering options together with the timeline and an empty Rectangle. The
      // create argument selects the kind of output SlideShowPreviewTimeline produces.
      SlideShowPreviewTimeline previewNLE 
        = new SlideShowPreviewTimeline(mTimeline, owner, 
          previewVideo, limitCpuLoad,
          filename, profileString, new Rectangle(), create,
          deinterlace);
      return previewNLE;
    }

    #region Private Implementation

    /// <summary>
    /// Builds the node tree. Each optional root group is added to the timeline. Each cluster's
    /// composition holds one video track and is appended to the root video group, while each audio
    /// track is inserted at index 0 of the root audio group. Clusters are returned in creation
    /// order, which is the order AppendSlideShowMedia cycles through.
    /// </summary>
    private ArrayList CreateTimelineAndTracks(int pingPongCount,
      bool hasAudio, bool hasVideo)
    {
      ArrayList pingPongClusters = new ArrayList();
      mTimeline  = (Interop.QEditLib.IAMTimeline) (new Interop.QEditLib.AMTimelineClass()); 


      Interop.QEditLib.IAMTimelineGroup supportVideoGroup = null;
      if( hasVideo )
      {
        mTimeline.CreateEmptyNode(out mRootVideoGroup, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_GROUP);
        supportVideoGroup = (IAMTimelineGroup) mRootVideoGroup;
        IAMTimelineComp rootVideoComposition = (IAMTimelineComp) mRootVideoGroup;
        // The group is set up from the oversampled canvas size, not the requested output size.
        InitVideoGroup(supportVideoGroup, mCanvasWidth, mCanvasHeight, mBitsPerPixel, 30.0);
        mTimeline.AddGroup(mRootVideoGroup);
      }
      
      Interop.QEditLib.IAMTimelineGroup supportAudioGroup = null;
      if( hasAudio )
      {
        mTimeline.CreateEmptyNode(out mRootAudioGroup, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_GROUP);
        supportAudioGroup = (IAMTimelineGroup) mRootAudioGroup;
        IAMTimelineComp rootAudioComposition = (IAMTimelineComp) mRootAudioGroup;
        InitAudioGroup(supportAudioGroup);
        mTimeline.AddGroup(mRootAudioGroup);
      }

      // create the ping pong tracks
      for( int i = 0; i < pingPongCount; i++ )
      {
        Interop.QEditLib.IAMTimelineObj compositionTrack = null;
        Interop.QEditLib.IAMTimelineObj videoTrack = null;

        if( hasVideo )
        {
          // The video track sits inside its own composition because transitions are attached to
          // fComposition. A transition there blends this cluster with what lies below it in the
          // group.
          mTimeline.CreateEmptyNode(out compositionTrack,  Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_COMPOSITE);
          IAMTimelineComp maybeCompositionTrack = (IAMTimelineComp) compositionTrack;

          mTimeline.CreateEmptyNode(out videoTrack,  Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRACK);
          // -1 appends the track at the end of the composition, and the composition is likewise
          // appended at the end of the root group.
          maybeCompositionTrack.VTrackInsBefore(videoTrack, /*add to end*/ -1);
          IAMTimelineComp mainVideoGroupComposition = (IAMTimelineComp) mRootVideoGroup;
          mainVideoGroupComposition.VTrackInsBefore(compositionTrack, -1);
        }
        
        Interop.QEditLib.IAMTimelineObj audioTrack = null;
        if( hasAudio )
        {
          // Index 0 puts each new audio track before the earlier ones, so audio clusters end up in
          // reverse creation order within the group.
          mTimeline.CreateEmptyNode(out audioTrack,  Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRACK);
          IAMTimelineComp mainAudioGroupComposition = (IAMTimelineComp) mRootAudioGroup;
          mainAudioGroupComposition.VTrackInsBefore(audioTrack,
            /*add to begin*/0);
        }

        // When video or audio is off, the matching fields stay null. AppendSlideShowMedia checks
        // those nulls before using a track.
        PingPongCluster ppc = new PingPongCluster(compositionTrack,
          (IAMTimelineTrack) videoTrack, (audioTrack as IAMTimelineTrack));
        pingPongClusters.Add(ppc);
      }

      ///// 
      // Watermark or Graphics Track


      Interop.QEditLib.IAMTimelineObj watermarkTrack = null;
      // The watermark track is created only for 32 bits per pixel with video. It is appended after
      // every cluster, so it is the last track in the root video group.
      if( mBitsPerPixel == 32 )
      {
        if( hasVideo )
        {
          mTimeline.CreateEmptyNode(out watermarkTrack,  Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRACK);
          watermarkTrack.SetUserName("watermark track");
          mWatermarkMediaTrack = (IAMTimelineTrack) watermarkTrack;
        }
      }
      if( null != watermarkTrack )
      {
        IAMTimelineComp mainVideoGroupComposition = (IAMTimelineComp) mRootVideoGroup;
        mainVideoGroupComposition.VTrackInsBefore(watermarkTrack, /*add to end*/ -1);
      }
      return pingPongClusters;
    }

    /// <summary>
    /// Converts seconds to 100-ns ticks and adds a source node. For example, media 2–7 s inserted
    /// at 10 s gives output 100,000,000–170,000,000 and media times 20,000,000–70,000,000. Only
    /// video gets media times; other types get DefaultFPS 0. The source is returned even when
    /// videoTrack is null and nothing was added.
    /// </summary>
    private IAMTimelineSrc InsertImageSource(string filename, DesMediaType mediaType,
      Interop.QEditLib.IAMTimelineTrack videoTrack, 
      double timeStart, double timeEnd, double insertMediaAt)
    {
      long mediaStartTime = (long) (timeStart * 10000000.0f);
      long mediaEndTime = (long) (timeEnd * 10000000.0f);

      double sourceDuration = (timeEnd - timeStart);
      long sourceStartTime  = (long) (insertMediaAt * 10000000.0f);
      long sourceEndTime    = (long) ((insertMediaAt + sourceDuration)
        * 10000000.0f);

      IAMTimelineObj imageTimelineObject;
      mTimeline.CreateEmptyNode(out imageTimelineObject,    Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_SOURCE);
      IAMTimelineSrc timelineSrc = (IAMTimelineSrc) imageTimelineObject;

      imageTimelineObject.SetStartStop(sourceStartTime, sourceEndTime);
      if( mediaType == DesMediaType.Video )
      {
        timelineSrc.SetMediaTimes(mediaStartTime, mediaEndTime);
      }
      else
      {
        timelineSrc.DefaultFPS = 0.0;
      }

      // Preserve-aspect-ratio fills the uncovered area with black; stretch fills the canvas and
      // ignores the source proportions.
      if( mLetterboxPortraitImages )
      {
        timelineSrc.StretchMode = Interop.QEditLib.RESIZEF.RESIZEF_PRESERVEASPECTRATIO;
      }
      else
      {
        timelineSrc.StretchMode = Interop.QEditLib.RESIZEF.RESIZEF_STRETCH;
      }
      
      // Naming the media and adding the source both run inside a QTFileRegistration scope that is
      // disposed straight after.
      using( QTFileRegistration qtFix = new QTFileRegistration() )
      {
        timelineSrc.SetMediaName(filename);
        if( null != videoTrack )
        {
          videoTrack.SrcAdd(imageTimelineObject);
        }
      }


      return timelineSrc;
    }

    private void AddBlur( Interop.QEditLib.IAMTimelineTrack videoTrack, 
      double startTime, double endTime)
    {

      // The blur node uses absolute output times because it sits on the track. Effects placed on a
      // source in this file instead start at 0.
      Interop.QEditLib.IAMTimelineObj transTimelineObject = null;
      mTimeline.CreateEmptyNode(out transTimelineObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_EFFECT);
      transTimelineObject.SetSubObjectGUID(sIEBlurGuid);
      transTimelineObject.SetStartStop((long) (startTime * 10000000.0), (long) (endTime * 10000000.0));

      IAMTimelineEffectable transableComposition = (IAMTimelineEffectable) videoTrack;
      transableComposition.EffectInsBefore(transTimelineObject, -1);
    }

    /// <summary>
    /// Caps the fade at half the duration minus sMinClipWithoutTrans and never below 0. For
    /// example, a 4 s watermark asking for a 3 s fade with a 0.01 margin gets 1.99. It then adds
    /// the image on the watermark track, an alpha-setter effect on that source, and a key
    /// transition on the track over the same span.
    /// </summary>
    private void InsertAlphaSetterFilter( Interop.QEditLib.IAMTimelineTrack videoTrack, 
      string watermarkFile, double insertMediaAt, double duration, double fadeDuration)
    {
      if( duration/2.0  - sMinClipWithoutTrans < fadeDuration )
      {
        fadeDuration = duration/2.0  - sMinClipWithoutTrans;
      }
      if( fadeDuration < 0.0 )
      {
        fadeDuration = 0.0;
      }

      // set up an image source
      double sourceStart = insertMediaAt;
      double sourceEnd = sourceStart + duration;
      long duration100ns = (long) ((sourceEnd - sourceStart) * 10000000.0f);
      IAMTimelineSrc timelineSrc = InsertImageSource(watermarkFile, 
        DesMediaType.Image, videoTrack, 0.0, duration, insertMediaAt);


      /////
      // set the props
      IPropertySetter transSetter = new PropertySetterClass();

      // Keyframe times run relative to the source start. For a 10 s watermark with a 2 s fade they
      // are 0, 20,000,000, 80,000,000 and 100,000,000 ticks, with AlphaRamp values 0, 1, 1, 0.
      long i100ns_0_00 = 0;
      long i100ns_0_33 =  (long) (10000000 * (0.0 + fadeDuration));
      long i100ns_0_66 = (long) (10000000 * (duration - fadeDuration));
      long i100ns_1_00 = (long) (10000000 * (duration));

      DEXTER_PARAM dep;
      dep.Name       = "AlphaRamp";
      dep.dispID     = 0;
      dep.nValues    = -99;

      // A positive fade ramps alpha up and back down; otherwise alpha holds at 1.0 across the
      // whole duration with two keyframes.
      if( fadeDuration > 0.0 )
      {
        dep.nValues    = 4;
        DEXTER_VALUE[] dp = new DEXTER_VALUE[4];
        {
          dp[0].v = 0.0;
          dp[0].rt = i100ns_0_00;
          dp[0].dwInterp = 1;
          dp[1].v = 1.0;
          dp[1].rt = i100ns_0_33;
          dp[1].dwInterp = 1;
          dp[2].v = 1.0;
          dp[2].rt = i100ns_0_66;
          dp[2].dwInterp = 1;
          dp[3].v = 0.0;
          dp[3].rt = i100ns_1_00;
          dp[3].dwInterp = 1;
        }
        transSetter.AddProp(dep, dp);
      }
      else
      {
        dep.nValues    = 2;
        DEXTER_VALUE[] dpSimple = new DEXTER_VALUE[2];
        {
          dpSimple[0].v = 1.0;
          dpSimple[0].rt = i100ns_0_00;
          dpSimple[0].dwInterp = 1;
          dpSimple[1].v = 1.0;
          dpSimple[1].rt = i100ns_1_00;
          dpSimple[1].dwInterp = 1;
        }
        transSetter.AddProp(dep, dpSimple);
      }

      // The alpha setter is attached to the source, so its start–stop runs from 0 to the watermark
      // length rather than in output time.
      IAMTimelineEffectable transableComposition = (IAMTimelineEffectable) timelineSrc;
      IAMTimelineObj transTimelineObject = null;
      mTimeline.CreateEmptyNode(out transTimelineObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_EFFECT);
      transTimelineObject.SetSubObjectGUID(sDxtAlphaSetter);
      transTimelineObject.SetUserName("alpha setter for watermark");
      transTimelineObject.SetStartStop(
        0,
        duration100ns
        );
      transTimelineObject.PropertySetter = transSetter;
      transableComposition.EffectInsBefore(transTimelineObject, -1);

      IPropertySetter transKey = new PropertySetterClass();
      // The key transition's property setter gets KeyType as a single integer keyframe at time 0.
      SetEffectParamInt(transKey, 0.0, "KeyType", 3);
      
      // The key transition sits on the track, so it uses absolute output times covering the same
      // span as the watermark source.
      long imageStart = (long) (insertMediaAt * 10000000.0);
      long imageEnd = imageStart + duration100ns;

      IAMTimelineTransable transableKeyComposition = (IAMTimelineTransable) videoTrack;
      IAMTimelineObj transKeyTimelineObject = null;
      mTimeline.CreateEmptyNode(out transKeyTimelineObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRANSITION);
      transKeyTimelineObject.SetSubObjectGUID(sDxtKey);
      transKeyTimelineObject.SetUserName("DxtKey");
      transKeyTimelineObject.SetStartStop(imageStart, imageEnd);      
      transKeyTimelineObject.PropertySetter = transKey;
      transableKeyComposition.TransAdd(transKeyTimelineObject);

    }

    private void InsertRotationFilter(
      Interop.QEditLib.IAMTimelineSrc clip,
      double clipDuration,
      int rotateRight90x)
    {
      // The Rotation value is a single integer keyframe at time 0, so it holds for the whole
      // effect.
      IPropertySetter transSetter = new PropertySetterClass();
      SetEffectParamInt(transSetter, clipDuration, "Rotation", rotateRight90x);

      // The effect is attached to the clip itself and spans 0 to clipDuration in source-relative
      // time.
      IAMTimelineEffectable transableComposition = (IAMTimelineEffectable) clip;
      IAMTimelineObj transTimelineObject = null;
      mTimeline.CreateEmptyNode(out transTimelineObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_EFFECT);
      transTimelineObject.SetSubObjectGUID(sIEBasicImageFxGuid);
      transTimelineObject.SetUserName("Rotate Right!");
      transTimelineObject.SetStartStop(
        0,
        (long) (clipDuration * 10000000.0)
        );
      transTimelineObject.PropertySetter = transSetter;
      transableComposition.EffectInsBefore(transTimelineObject, -1);
    }

    /// <summary>
    /// Adds a transition node over editTimeLine to editTimeLine plus duration, converted to 100-ns
    /// ticks. Objects that do not support transitions are skipped silently. The user name records
    /// whether inputs were swapped, and SwapInputs is set only when requested, so the other case
    /// keeps the node's default.
    /// </summary>
    public void InsertTransition(Interop.QEditLib.IAMTimelineObj compositionTrackOrVideoTrack, 
      double editTimeLine, double duration, System.Guid transitionGuid,
      bool fSwapInputs)
    {
      IAMTimelineTransable transableComposition = 
        compositionTrackOrVideoTrack as IAMTimelineTransable;

      if( null != transableComposition )
      {
        long startTime = (long) (editTimeLine * 10000000.0);
        long stopTime = (long) ((editTimeLine + duration) * 10000000.0);
        IAMTimelineObj transTimelineObject = null;
        mTimeline.CreateEmptyNode(out transTimelineObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRANSITION);

        if( fSwapInputs )
        {
          transTimelineObject.SetUserName("video fade (swapped inputs)");
        }
        else
        {
          transTimelineObject.SetUserName("video fade (not swapped inputs)");
        }

        transTimelineObject.SetSubObjectGUID(transitionGuid);
        transTimelineObject.SetStartStop(startTime, stopTime);
        IAMTimelineTrans transform = transTimelineObject as IAMTimelineTrans;

        if( fSwapInputs )
        {
          transform.SwapInputs = true; 
        }

        transableComposition.TransAdd(transTimelineObject);
      }
    }

    /// <summary>
    /// Places the media segment at insertMediaAt on the audio track, then adds a volume-envelope
    /// effect to the whole track over the same output span. For example, media 0–5 s at 8 s
    /// occupies 80,000,000–130,000,000 ticks.
    /// </summary>
    private void InsertAudioSource(string filename,
      Interop.QEditLib.IAMTimelineTrack audioTrack, 
      double mediaTimeStart, double mediaTimeEnd, double insertMediaAt,
      double audioMixPercent,
      bool fadeInAndOut, double transitionDurationOrZero)
    {
      long mediaStart = (long) (mediaTimeStart * 10000000.0f);
      long mediaEnd = (long) (mediaTimeEnd * 10000000.0f);

      double videoDuration = (mediaTimeEnd - mediaTimeStart);
      long videoStart = (long) (insertMediaAt * 10000000.0f);
      long videoEnd = (long) ((insertMediaAt + videoDuration) * 10000000.0f);

      /////
      // Audio
      IAMTimelineObj audioTimelineObject;
      mTimeline.CreateEmptyNode(out audioTimelineObject,    Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_SOURCE);
      IAMTimelineSrc timelineSrc = (IAMTimelineSrc) audioTimelineObject;
      audioTimelineObject.SetStartStop(videoStart, videoEnd);
        
      using( QTFileRegistration qtFix = new QTFileRegistration() )
      {
        timelineSrc.SetMediaName(filename);
        timelineSrc.SetMediaTimes(mediaStart, mediaEnd);
        audioTrack.SrcAdd(audioTimelineObject);
      }

      // Fades are applied at both ends or not at all; the envelope length is the transition
      // length.
      if( fadeInAndOut )
      {
        SetAudioEnvelope(audioTrack, /*volume percent*/ audioMixPercent, true, true,
          insertMediaAt, videoDuration, transitionDurationOrZero);                        
      }
      else
      { 
        SetAudioEnvelope(audioTrack, /*volume percent*/ audioMixPercent, false, false,
          insertMediaAt, videoDuration, transitionDurationOrZero);
      }
    }

    private enum FadeInOrOut
    {
      In = 0,
      Out = 1
    }

    /// <summary>
    /// Adds an audio mixer effect over the given output span. It ramps Vol from 0 up to volume for
    /// In, or from volume down to 0 for Out. Unlike SetAudioEnvelope, volume is used as given and
    /// not divided by 100.
    /// </summary>
    private void AddAudioFade(IAMTimelineEffectable timelineEffectableTrack, 
      double volume, FadeInOrOut fadeType,
      double startTime, double endTime)
    {

      long i100nsStart = (long) (startTime * 10000000.0);
      long i100nsEnd = (long) (endTime * 10000000.0);

      IAMTimelineObj audioEffectObject;
      mTimeline.CreateEmptyNode(out audioEffectObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_EFFECT);
      audioEffectObject.SetStartStop(i100nsStart, i100nsEnd);
      audioEffectObject.SetSubObjectGUID(SubObjectGuids.CLSID_AudMixer);
      audioEffectObject.SetUserName("audio fade");

      timelineEffectableTrack.EffectInsBefore(audioEffectObject, /*add to end */ -1);

      double beginVolume = 0.0;
      double endVolume = volume;
      if( fadeType == FadeInOrOut.Out )
      {
        beginVolume = volume;
        endVolume   = 0.0;
      }
      IPropertySetter audioFade = new PropertySetterClass();

      DEXTER_PARAM dep;
      dep.Name       = "Vol";
      dep.dispID     = 0;
      dep.nValues    = 2;
      DEXTER_VALUE[] dp = new DEXTER_VALUE[2];
      {
        dp[0].v = beginVolume;
           // force this to be 0 because we are operating on a seeked stream
        dp[0].rt = 0;   
        dp[0].dwInterp = 1;
        dp[1].v = endVolume;
        // The ramp ends at the effect's length, so keyframe times are relative to its start.
        dp[1].rt = i100nsEnd - i100nsStart;
        dp[1].dwInterp = 1;
      }
      audioFade.AddProp(dep, dp);
      audioEffectObject.PropertySetter = audioFade;
    }

    /// <summary>
    /// Converts the percent to a fraction and adds one mixer effect for the span. For example, a
    /// start of 8 s, a length of 5 s, a 1 s transition and 80% give keys at 0, 10,000,000,
    /// 40,000,000 and 50,000,000 ticks. Their values are 0.8 throughout, except 0 at the first key
    /// when fading in and 0 at the last when fading out.
    /// </summary>
    private void SetAudioEnvelope(IAMTimelineTrack audioTrack, double volumePercent, 
      bool fadeIn, bool fadeOut,
      double beginTime, double duration, double transitionDurationOrZero)
    {
      IAMTimelineEffectable timelineEffectableTrack = audioTrack as IAMTimelineEffectable;

      long i100nsStart = (long) (beginTime * 10000000.0);
      long i100nsEnd = (long) ((beginTime + duration) * 10000000.0);

      IAMTimelineObj audioEffectObject;
      mTimeline.CreateEmptyNode(out audioEffectObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_EFFECT);
      audioEffectObject.SetStartStop(i100nsStart, i100nsEnd); 

      audioEffectObject.SetSubObjectGUID(SubObjectGuids.CLSID_AudMixer);
      audioEffectObject.SetUserName("audio envelope");

      timelineEffectableTrack.EffectInsBefore(audioEffectObject, /*add to end */ -1);

      double zeroPercent = 0.0;
      long totalDuration = i100nsEnd - i100nsStart;
      double percent = volumePercent / 100.0;
      // With a zero transition and fades requested, the middle keys fall on the first and last
      // times, so the level jumps rather than ramps.
      if( fadeIn || fadeOut )
      {
        DEXTER_PARAM dep;
        dep.Name       = "Vol";
        dep.dispID     = 0;
        dep.nValues    = 4;
        DEXTER_VALUE[] dp = new DEXTER_VALUE[4];
        {
          if( fadeIn )
            dp[0].v = zeroPercent;
          else
            dp[0].v = percent;
          dp[0].rt = 0;   
             // force this to be 0 because we are operating on a seeked stream
          dp[0].dwInterp = 1;


          dp[1].v = percent;
          dp[1].rt = (long) (transitionDurationOrZero * 10000000.0);  
          dp[1].dwInterp = 1;
                    

          dp[2].v = percent;
          dp[2].rt = (long) (totalDuration - transitionDurationOrZero * 10000000.0);
          dp[2].dwInterp = 1;


          if( fadeOut )
            dp[3].v = zeroPercent;
          else
            dp[3].v = percent;
          dp[3].rt = totalDuration;
          dp[3].dwInterp = 1;

        }
        IPropertySetter audioFadeInFadeOut = new PropertySetterClass();
        audioFadeInFadeOut.AddProp(dep, dp);

        audioEffectObject.PropertySetter = audioFadeInFadeOut;
      }
      else
      {
        DEXTER_PARAM dep;
        dep.Name       = "Vol";
        dep.dispID     = 0;
        dep.nValues    = 2;
        DEXTER_VALUE[] dp = new DEXTER_VALUE[2];
        {
          dp[0].v = percent;
          dp[0].rt = 0;   
             // force this to be 0 because we are operating on a seeked stream
          dp[0].dwInterp = 1;
          dp[1].v = percent;
          dp[1].rt = totalDuration;
          dp[1].dwInterp = 1;
        }
        IPropertySetter audioNoFadeInFadeOut = new PropertySetterClass();
        audioNoFadeInFadeOut.AddProp(dep, dp);

        audioEffectObject.PropertySetter = audioNoFadeInFadeOut;
      }
    }

    /// <summary>
    /// Writes a linear two-key ramp from beginValue at 0 to endValue at the given duration. Times
    /// are relative to the start of the effect or transition it is attached to.
    /// </summary>
    private void SetEffectParamDouble(IPropertySetter transSetter, double duration,
      string propertyName, double beginValue, double endValue)
    {
      long duration100ns = (long) (duration * 10000000.0);

      DEXTER_PARAM dep;
      dep.Name       = propertyName;
      dep.dispID     = 0;
      dep.nValues    = 2;
      DEXTER_VALUE[] dp = new DEXTER_VALUE[2];
      {
        dp[0].v = beginValue;
        dp[0].rt = 0;
        dp[0].dwInterp = 1;
        dp[1].v = endValue;
        dp[1].rt = duration100ns;
        dp[1].dwInterp = 1;
      }
      transSetter.AddProp(dep, dp);          
    }

    /// <summary>
    /// Writes one keyframe at time 0 with interpolation 0, so the value holds for the whole effect.
    /// The duration argument does not affect the keyframe.
    /// </summary>
    private void SetEffectParamInt(IPropertySetter transSetter, double duration,
      string propertyName, int val)
    {
      DEXTER_PARAM dep;
      dep.Name       = propertyName;
      dep.dispID     = 0;
      dep.nValues    = 1;
      DEXTER_VALUE[] dp = new DEXTER_VALUE[1];
      {
        dp[0].v = val;
        dp[0].rt = 0;
        dp[0].dwInterp = 0;
      }
      transSetter.AddProp(dep, dp);      
    }


    /// <summary>
    /// Classifies the file using the probe's results. Video with zero duration is Image, video with
    /// a duration is Video, audio only is Audio, and anything else is Unknown. An Unknown file is
    /// loaded as a Bitmap, saved as a temporary BMP and probed again, and fileName is rewritten to
    /// that path so callers use the copy.
    /// </summary>
    public static DesMediaType ImportMedia(ref string fileName, 
      out Size videoMediaSize, out double duration, out bool hasAudio, out bool hasVideo)
    {
      DesMediaType mediaType = DesMediaType.Unknown;

      int pBitCount;
      using( QTFileRegistration qtReg = new QTFileRegistration() )
      {
        Interop.AXExtendLib.DexterUtils.GetMediaInfo(fileName, out hasAudio,
          out hasVideo, out videoMediaSize, out pBitCount, out duration);

        if( hasVideo )
        {
          if( duration == 0.0 )
          {
            mediaType = DesMediaType.Image;
          } 
          else
          {
            mediaType = DesMediaType.Video;
          }
        }
        else if( hasAudio )
        {
          mediaType = DesMediaType.Audio;
        }
        else
        {
          mediaType = DesMediaType.Unknown;
        }
      
        if( mediaType == DesMediaType.Unknown )
        {
          // The Bitmap constructor throws when the file cannot be read as an image, so unreadable
          // files end in an exception here rather than an Unknown result.
          Bitmap b = new Bitmap(fileName);
          if( null != b )
          {
            fileName = GroovieMediaClip.MakeTempImageFilename("Frame");
            b.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);

            Interop.AXExtendLib.DexterUtils.GetMediaInfo(fileName, out hasAudio,
              out hasVideo, out videoMediaSize, out pBitCount, out duration);

            mediaType = DesMediaType.Image;
          }
        }
      }

      // Negative width or height values from the probe are made positive before returning.
      videoMediaSize.Width = Math.Abs(videoMediaSize.Width);
      videoMediaSize.Height = Math.Abs(videoMediaSize.Height);
      return mediaType;
    }
    
    /// <summary>
    /// The rectangles' X and Y serve as offsets, and their sizes serve as the visible source
    /// region. The compositor path adds a transition on the track in absolute output time,
    /// animating source width, height and offset. The matrix path adds an effect on the clip in
    /// source-relative time. All parameters move linearly from the start rectangle to the end
    /// rectangle over the clip.
    /// </summary>
    private void InsertKenBurnsEffectRaw(Interop.QEditLib.IAMTimelineTrack videoMediaTrack, 
      Interop.QEditLib.IAMTimelineSrc clipOnTimeline, double timeStart, double timeEnd, 
      Rectangle startRect, Rectangle endRect)
    {
      int kbSizeXStart = startRect.Width, kbSizeXEnd = endRect.Width;
      int kbSizeYStart = startRect.Height, kbSizeYEnd = endRect.Height;
      int kbCenterXStart = startRect.X, kbCenterXEnd = endRect.X;
      int kbCenterYStart = startRect.Y, kbCenterYEnd = endRect.Y;

      Point startXY = new Point(kbCenterXStart, kbCenterYStart);
      Size startWH = new Size(kbSizeXStart, kbSizeYStart);

      Point endXY = new Point(kbCenterXEnd, kbCenterYEnd);
      Size endWH = new Size(kbSizeXEnd, kbSizeYEnd);

      IPropertySetter transSetter = new PropertySetterClass();
      double transDuration = (timeEnd - timeStart);

      if( mEffectToUseForKB == sDxtCompositor )
      {
        SetEffectParamDouble(transSetter, transDuration, "SrcWidth", 
          startWH.Width, endWH.Width);
        SetEffectParamDouble(transSetter, transDuration, "SrcHeight", 
          startWH.Height, endWH.Height);

        SetEffectParamDouble(transSetter, transDuration, "SrcOffsetX", 
          startXY.X, endXY.X);
        SetEffectParamDouble(transSetter, transDuration, "SrcOffsetY", 
          startXY.Y, endXY.Y);

        IAMTimelineTransable transableComposition = (IAMTimelineTransable) videoMediaTrack;
        IAMTimelineObj transTimelineObject = null;
        mTimeline.CreateEmptyNode(out transTimelineObject, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRANSITION);
        transTimelineObject.SetSubObjectGUID(mEffectToUseForKB);
        transTimelineObject.SetUserName("kb effect");
        transTimelineObject.SetStartStop((long) (timeStart * 10000000.0), (long) (timeEnd * 10000000.0));
        transTimelineObject.PropertySetter = transSetter;
        transableComposition.TransAdd(transTimelineObject);
      }
      else if( mEffectToUseForKB == sIEMatrixFxGuid )
      {
        // Offsets are negated so the chosen region's corner moves to the canvas origin.
        double startDx = -startXY.X;
        double endDx = -endXY.X;

        double startDy = -startXY.Y;
        double endDy = - endXY.Y;

        // The scale is canvas size over region size. For a 960-wide canvas, a start width of 480
        // gives 2.0 and an end width of 960 gives 1.0, a zoom out across the clip. Because the
        // division is in double, a zero size gives an infinite scale rather than an exception.
        double startM11 = ((double) mCanvasWidth / (double) startWH.Width);
        double endM11 = ((double) mCanvasWidth / (double) endWH.Width);

        double startM12 = 0.0;
        double endM12 = 0.0;

        double startM21 = 0.0;
        double endM21 = 0.0;

        double startM22 = ((double) mCanvasHeight / (double) startWH.Height);
        double endM22 = ((double) mCanvasHeight / (double) endWH.Height);

        SetEffectParamDouble(transSetter, transDuration, "Dx", 
          startDx, endDx);
        SetEffectParamDouble(transSetter, transDuration, "Dy", 
          startDy, endDy);

        SetEffectParamDouble(transSetter, transDuration, "M11", 
          startM11, endM11);
        SetEffectParamDouble(transSetter, transDuration, "M12", 
          startM12, endM12);

        SetEffectParamDouble(transSetter, transDuration, "M21", 
          startM21, endM21);
        SetEffectParamDouble(transSetter, transDuration, "M22", 
          startM22, endM22);

        IAMTimelineEffectable timelineUnit = (IAMTimelineEffectable) clipOnTimeline;
        IAMTimelineObj effectNode;
        mTimeline.CreateEmptyNode(out effectNode, Interop.QEditLib.TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_EFFECT);
        effectNode.SetSubObjectGUID(mEffectToUseForKB);
        // The node's user name records both rectangles so they can be read back from the exported
        // XTL.
        effectNode.SetUserName(string.Format(
          "Start:x{0},y{1},w{2},h{3} End: x{4},y{5},w{6},h{7}",
          startXY.X, startXY.Y, startWH.Width, startWH.Height,
          endXY.X, endXY.Y, endWH.Width, endWH.Height));
        effectNode.SetStartStop(0, (long) (transDuration * 10000000.0));
        effectNode.PropertySetter = transSetter;
        timelineUnit.EffectInsBefore(effectNode, /* append at end*/ -1);
      }
    }

    #endregion

    #region Private Data

    /// <summary>
    /// Used by VideoDuration and AudioDuration; the other conversions multiply by the same factor
    /// written as a literal.
    /// </summary>
    public const long k100nsTicksInASecond = 10000000;

    /// <summary>
    /// Groups the nodes for one slot. fComposition receives transitions, and the tracks receive
    /// sources and effects. Either track is null when its media kind was off.
    /// </summary>
    private struct PingPongCluster
    {
      public IAMTimelineObj     fComposition;
      public IAMTimelineTrack   fVideoMediaTrack;
      public IAMTimelineTrack   fAudioMediaTrack;

      public PingPongCluster(IAMTimelineObj comp, IAMTimelineTrack videoMediaTrack,
        IAMTimelineTrack audioMediaTrack)
      {
        fComposition      = comp;
        fVideoMediaTrack  = videoMediaTrack;
        fAudioMediaTrack  = audioMediaTrack;
      }
    }
    /// <summary>
    /// The empty list assigned here is replaced by the constructor with the list from
    /// CreateTimelineAndTracks.
    /// </summary>
    private ArrayList     mPingPongClusters = new ArrayList();
    /// <summary>
    /// Read only in the constructor, so the number of clusters is fixed at two.
    /// </summary>
    private int           mPingPongCount = 2;

    private IAMTimeline mTimeline;
    private int       mCanvasWidth;
    private int       mCanvasHeight;
    private int       mBitsPerPixel = 24;
    private double    mOverSamplingMultiplier;

    private IAMTimelineObj  mRootVideoGroup;
    private IAMTimelineObj  mRootAudioGroup;
    private IAMTimelineTrack mWatermarkMediaTrack;

    /// <summary>
    /// Starts zeroed, which means cluster 0 and output time 0. AppendSlideShowMedia updates it in
    /// place through its fields.
    /// </summary>
    private TimelineBuilder mBuildCursor;
    private bool            mBlurStills;
    /// <summary>
    /// The constructor always overwrites this default based on isInteractive.
    /// </summary>
    private System.Guid     mEffectToUseForKB = SlideShowCore.sIEMatrixFxGuid;
    private Random          mRandom = new Random();

    /// <summary>
    /// fPingOrPong is the next cluster index, fInsertNextMediaTime is where the next clip starts in
    /// seconds, and fDurationOfSlideShow is the end of the latest clip.
    /// </summary>
    private struct TimelineBuilder
    {
      public int fPingOrPong;
      public double fInsertNextMediaTime;
      public double fDurationOfSlideShow;
    };

    private bool mLetterboxPortraitImages = false;
    #endregion

    #region Defaults

    // rules
    internal static double  sMinClipWithoutTrans = sMinClipWithoutTranstion();
    #endregion

    #region GUIDs

    public static Guid sIEScaleGuid       = new Guid("4300A5A1-A0E7-11d0-9D3F-00A0C922631E");
    public static Guid sIEBlurGuid        = new Guid("33A62A49-E5B2-4818-BD79-4A4EAF5A9DBA");
    public static Guid sIEEmbossGuid      = new Guid("099180C3-42D0-11d2-87E4-0000F80807C2"); // name is actually DxtColorGlow

    public static Guid sIEMatrixFxGuid    = new Guid("0FB95A98-4572-45f3-AA0B-871C7AC61B0D");
    public static Guid sIEBasicImageFxGuid = new Guid("53987C33-06B9-11D2-8847-0000F80807C2");

    public static Guid sDxtAlphaSetter       = new Guid("0CFDD070-581A-11D2-9CA3-0060B0EC3D39");
    public static Guid sFadeTransition         = new Guid("0CFDD07E-581A-11D2-9CA3-0060B0EC3D39");
    public static Guid sDxtCompositor = new Guid("2383c450-bac5-11d2-9c9d-00a0c922631e");
    public static Guid sDxtKey        = new Guid("431853AB-7BDF-11d2-9CAE-0060B0EC3D39");

    /// <summary>
    /// Computed once when sMinClipWithoutTrans is initialised. InsertAlphaSetterFilter uses it as
    /// the margin kept unfaded at the middle of a watermark.
    /// </summary>
    private static double sMinClipWithoutTranstion()
    {
      double minClip;

      // Returns 0.9 when the OS major version is 3 and 0.01 for every other version.
      if( 3 == Environment.OSVersion.Version.Major )
      {
        minClip = 0.9;
      }
      else
      {
        minClip = 0.01;
      }
      return minClip;
    }
    #endregion

  }
}
