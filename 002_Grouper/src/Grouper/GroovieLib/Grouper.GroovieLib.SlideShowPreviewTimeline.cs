/*
 * Builds and drives a DirectShow filter graph that either plays one media file, previews a
 * DirectShow Editing Services timeline, or transcodes a timeline to a WMV (through the ASF writer)
 * or MP4 file. Each constructor wires up the graph, caches the control, event, seeking, audio and
 * window interfaces through InitFromGraph and InitAudioIntf, and then attaches or hides the video
 * window through ConnectGraphToWindowOrNull. Play and Pause start a background stopper thread that
 * polls the graph for completion. On completion it runs DexterStopperDone on the owner window's
 * thread, or directly when there is no owner, which either rewinds to a paused start or fully
 * stops, signals mRenderDoneEvent and raises TranscodeDone. Dispose joins that thread, stops the
 * graph and releases the cached COM interfaces.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

using Microsoft.Win32;

using Grouper.MediaLib;

using Interop.AXExtendLib;
using Interop.QEditLib;
using Interop.WMFSDK;

namespace Grouper.GroovieLib
{
    /// <summary>
    /// Callers must Dispose an instance so that the stopper thread is joined and the graph is
    /// stopped before its COM interfaces are released.
    /// </summary>
    public class SlideShowPreviewTimeline : ISlideShowPreview, IDisposable
    {
        #region private member variables
        /// <summary>
        /// Set only by the two timeline constructors and null for the file constructor, so
        /// ConnectDexterTo, SaveGraphTo and the transcode paths depend on a timeline constructor
        /// having run.
        /// </summary>
        IRenderEngine               mRenderEngine                       = null;
        /// <summary>
        /// Polled by the stopper thread for graph completion; while it is null, the stopper thread
        /// exits on its first pass.
        /// </summary>
        IMediaEvent                 mEvent                              = null;

        /// <summary>
        /// Background thread running DexterStopperThreadMain. It is created lazily by Play or Pause
        /// and is cleared when the graph completes or the thread is killed.
        /// </summary>
        Thread                      mDexterStopperThread                = null;
        /// <summary>
        /// Every constructor sets this to true, so Play and Pause always start a stopper thread and
        /// the Position getter never calls Stop itself.
        /// </summary>
        bool                        mNeedsStopperThread                 = false;
        /// <summary>
        /// A nonzero value asks the stopper thread to leave its loop. It is incremented with
        /// Interlocked and read atomically on the thread.
        /// </summary>
        int                         mKillDexterCount                    = 0;
        IFilterGraph                mFilterGraph                        = null;
        IGraphBuilder               mGraphBuilder                       = null;
        IMediaControl               mControl                            = null;
        /// <summary>
        /// Stays null in the transcode constructor, and is set to null again in ConnectDexterToAsf.
        /// When it is null, Duration falls back to mTimelineDuration and the Position setter does
        /// nothing.
        /// </summary>
        IMediaSeeking               mSeekingForDuration                 = null;
        /// <summary>
        /// Read by the Position getter and written by the Position setter. In the transcode
        /// constructor it prefers a render engine group output pin over the graph.
        /// </summary>
        IMediaSeeking               mSeekingForPosition                 = null;
        /// <summary>
        /// Only the file constructor sets this, so StopPosition is a no-op for timeline previews
        /// and transcodes.
        /// </summary>
        IMediaSeeking               mSeekingForStopPosition             = null;
        IVideoWindow                mVideoWindow                        = null;
        IBasicAudio                 mBasicAudio                         = null;
        bool                        mConnectVideoPreview                = true;

        /// <summary>
        /// The control that hosts the video. The stopper thread posts completion back to it with
        /// BeginInvoke, and Dispose clears it.
        /// </summary>
        Control                     mWindowOwner                        = null;

        /// <summary>
        /// Only ConnectDexterToAsf assigns this, so the sink and metadata methods work only for a
        /// WMV transcode.
        /// </summary>
        IWMWriterAdvanced2          mWriterAdvanced2                    = null;

        /// <summary>
        /// Timeline length in seconds taken from Duration2. It stays 0.0 for the file constructor
        /// and is the fallback value for Duration.
        /// </summary>
        double                      mTimelineDuration                   = 0.0;

        /// <summary>
        /// Manual-reset event. Play resets it and the FullStop completion path sets it, which
        /// releases WaitUntilRenderDone.
        /// </summary>
        ManualResetEvent            mRenderDoneEvent                    = new ManualResetEvent(false);

        string                      mOutputFilenameOrNull               = null;

        /// <summary>
        /// IBasicAudio volume is in hundredths of a decibel, where 0 is full level and -10000 is
        /// silence, so -1000 means -10 dB.
        /// </summary>
        const int                   kDefaultAudioLevelInt               = -1000;   
        /// <summary>
        /// The level the user last chose. Play, Pause and Stop push it to the graph again after
        /// each transition.
        /// </summary>
        int                         mUserAppliedAudioLevelInt           = kDefaultAudioLevelInt;

        /// <summary>
        /// Position in 100 ns units, passed by reference to SetPositions in SetPositionsWorker.
        /// </summary>
        long                        _positionIn100nsTicks               = 0;

        object                      _tag                                = null;

        /// <summary>
        /// What DexterStopperDone does when the graph signals completion.
        /// </summary>
        enum WhenDone
        {
            /// <summary>
            /// Rewinds to the start and stays paused, which suits previews that can be played
            /// again.
            /// </summary>
            Pause, 
            /// <summary>
            /// Stops the graph, signals mRenderDoneEvent and raises TranscodeDone, which suits
            /// transcodes.
            /// </summary>
            FullStop,
        }
        /// <summary>
        /// Defaults to Pause; only the transcode constructor switches it to FullStop.
        /// </summary>
        WhenDone                    mWhenDexterDone                     = WhenDone.Pause;

        /// <summary>
        /// Null for both preview constructors, and otherwise the path given to the transcode
        /// constructor.
        /// </summary>
        public string OutputFilename { get { return mOutputFilenameOrNull; } }
        #endregion
        /// <summary>
        /// Maps the decibel volume linearly, so -100 dB becomes 0 and 0 dB becomes 1. For example,
        /// VolumeDB of -10 gives (-10+100)/100 = 0.9.
        /// </summary>
        public double VolumeZeroToOne
        {
            get
            {
                double volDB = VolumeDB;
                // When there is no audio interface, VolumeDB reads 0, so this becomes 1.0.
                double volFrac = (volDB+100.0)/100.0;
                double volClamped = Math.Min(1.0, Math.Max(volFrac, 0.0));
                return volClamped;
            }
            set
            {
                // A value of 0.5 becomes -50 dB, which the VolumeDB setter stores as -5000.
                double volDB = value*100 - 100;
                VolumeDB = volDB;
            }
        }

        /// <summary>
        /// Volume in decibels. The getter reads the live graph level, and the setter stores and
        /// applies it in hundredths of a decibel.
        /// </summary>
        public double VolumeDB
        {
            get

            {
                int v = 0;
                if(mBasicAudio != null)
                {
                    v = mBasicAudio.Volume;
                }
                // Converts hundredths to decibels, so -1000 becomes -10.0, and an instance without
                // audio reports 0.0.
                return ((double)v)/100;
            }
            set
            {
                // The cast truncates toward zero, so -12.345 dB is stored as -1234.
                int intVal = (int)((double)value*100);
                mUserAppliedAudioLevelInt = intVal;
                ApplyVolume(intVal);
            }
        }

        // default is mute turned off
        public bool Mute
        {
            get
            {
                // Any route that leaves the level at exactly -10000 counts as muted, including
                // VolumeDB = -100.
                if(mUserAppliedAudioLevelInt == -10000)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if(value)
                {
                    mUserAppliedAudioLevelInt = -10000;
                }
                else
                {
                    // Unmuting restores the default -10 dB level, not the level that was in use
                    // before muting.
                    mUserAppliedAudioLevelInt = kDefaultAudioLevelInt;
                }
                ApplyVolume(mUserAppliedAudioLevelInt);
            }
        }

        /// <summary>
        /// Does nothing when the graph exposes no usable audio interface, so callers may invoke it
        /// freely.
        /// </summary>
        private void ApplyVolume(int val)
        {
            if(mBasicAudio != null)
            {
                try
                {
                    mBasicAudio.Volume = val;
                }
                catch(Exception)
                {
                    // swallow. If the app was not run under an account with write access to HKCU, this will fail.
                }
            }
        }

              
        #region public interface methods
        /// new slide show preview for specified file
        /// <summary>
        /// Create a slide show preview.
        /// </summary>
        /// <param name="sourceFile">Full path to the file being displayed.</param>
        /// <param name="window">Control to host the preview.</param>
        /// <param name="r">Rectangle to display into.</param>
        public SlideShowPreviewTimeline(string sourceFile, Control window, Rectangle r)
        {
            // Opens a single media file. Because all three seeking references point at the same
            // graph, Position, Duration and StopPosition all work on this instance.
            mNeedsStopperThread = true;
            IFilterGraph2 filterGraph    = (IFilterGraph2)new Interop.AXExtendLib.FilterGraph();
            using(QTFileRegistration qtReg = new QTFileRegistration())
            {
                // Lets the filter graph build the whole playback chain for the file. This is done
                // inside the QTFileRegistration scope, which is disposed as soon as the graph is
                // built.
                filterGraph.RenderFile(sourceFile, null);
            }

            // do interface translations
            mSeekingForDuration        = (IMediaSeeking)filterGraph;
            mSeekingForPosition        = (IMediaSeeking)filterGraph;
            mSeekingForStopPosition    = (IMediaSeeking)filterGraph;

            // Must come before ConnectGraphToWindowOrNull, which casts mGraphBuilder to
            // IVideoWindow.
            InitFromGraph(filterGraph);
            InitAudioIntf(filterGraph);

            // With no window, an empty rectangle is passed and the video window is hidden rather
            // than shown top-level.
            if(window != null)
            {
                ConnectGraphToWindowOrNull(window, r);
            }
            else
            {
                ConnectGraphToWindowOrNull(null, Rectangle.Empty);
            }
        }

        /// Create slide show preview for specified timeline. Does not configure Dexter to output to disk.
        /// <summary>
        /// Create a slide show preview.
        /// </summary>
        /// <param name="timeline">IAMTimeline</param>
        /// <param name="window">Control to host the preview.</param>
        /// <param name="r">Rectangle to display into.</param>
        public SlideShowPreviewTimeline(IAMTimeline timeline, Control window, Rectangle r)
        {
            // Previews a timeline through the render engine, without writing to disk.
            mNeedsStopperThread = true;

            mRenderEngine    = (IRenderEngine)new SmartRenderEngineClass();
            mRenderEngine.TimelineObject = timeline;

            using(QTFileRegistration qtReg = new QTFileRegistration())
            {
                mRenderEngine.ConnectFrontEnd();
            }
            // The timeline duration is kept in seconds as the fallback for Duration.
            mTimelineDuration = timeline.Duration2;
            InitFromGraph(mRenderEngine.FilterGraph);

            // Renders every group output pin to its default renderer. This runs after
            // InitFromGraph so the cached interfaces refer to the same graph being rendered.
            mRenderEngine.RenderOutputPins();
            mSeekingForDuration        = (IMediaSeeking)mGraphBuilder;
            mSeekingForPosition        = (IMediaSeeking)mGraphBuilder;
            // Stop positions are not supported on this path, so StopPosition is ignored.
            mSeekingForStopPosition    = null;

            InitAudioIntf(mRenderEngine.FilterGraph);

            if(window != null)
            {
                ConnectGraphToWindowOrNull(window, r);
            }
            else
            {
                ConnectGraphToWindowOrNull(null, Rectangle.Empty);
            }
        }

        /// <summary>
        /// Create a slide show, and transcode it to Output.
        /// </summary>
        public SlideShowPreviewTimeline(IAMTimeline timeline, Control window, bool previewVideo, bool limitCpuLoad, string outputFilename, string profileString, Rectangle r, Output create, bool deinterlace)
        {
            // Builds a transcode graph. The render engine's group outputs feed either 3ivx MP4
            // encoders or the ASF writer, and completion triggers FullStop.
            mNeedsStopperThread = true;

            mRenderEngine    = (IRenderEngine)new SmartRenderEngineClass();
            mRenderEngine.TimelineObject = timeline;

            using(QTFileRegistration qtReg = new QTFileRegistration())
            {
                mRenderEngine.ConnectFrontEnd();
            }

            mTimelineDuration = timeline.Duration2;
            InitFromGraph(mRenderEngine.FilterGraph);

            mOutputFilenameOrNull = outputFilename;

            // Takes the first group output pin that exposes IMediaSeeking and stops looking as
            // soon as one is found. If no pin does, the graph itself is used for position.
            for(int g=0; (g<timeline.GroupCount) && (mSeekingForPosition == null); ++g)
            {
                IPin p = mRenderEngine.GetGroupOutputPin(g);
                if(p != null)
                {
                    mSeekingForPosition = p as IMediaSeeking;
                }
            }
            if(mSeekingForPosition == null)
            {
                mSeekingForPosition    = (IMediaSeeking)mGraphBuilder;
            }
            // Output values not listed here leave the group outputs unconnected to any writer.
            switch(create)
            {
            case Output.Mp4:
                CreateAndConfigureMp4Output(outputFilename);
                break;

            case Output.Wmv:
                // Starts from limitCpuLoad, but an HKLM\SOFTWARE\Grouper "sleeper" value overrides
                // it: nonzero turns it on and zero turns it off. Any read or cast failure keeps
                // the argument's value.
                bool sleeper = limitCpuLoad;
                try
                {
                    // key name and value names are hard-coded to be match existing uninstall values.
                    RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Grouper");
                    if(k != null)
                    {
                        if(k.GetValue("sleeper") != null)
                        {
                            if((int)k.GetValue("sleeper") != 0)
                                sleeper = true;
                            else
                                sleeper = false;
                        }
                    }
                }
                catch(Exception){}
                // With previewVideo set, a smart tee and a video renderer are inserted so the
                // encoded video can be watched.
                if(previewVideo)
                    ConnectDexterToAsf(timeline.GroupCount, outputFilename, profileString, true, sleeper, deinterlace);
                else
                    ConnectDexterToAsf(timeline.GroupCount, outputFilename, profileString, false, sleeper, deinterlace);
                break;
            }
            // Set after the writer is connected so that completion of this graph stops it and
            // reports TranscodeDone.
            mWhenDexterDone = WhenDone.FullStop;

            if(window != null)
            {
                ConnectGraphToWindowOrNull(window, r);
            }
            else
            {
                // The rectangle is passed but ignored, because no window owner means the video
                // window is hidden.
                ConnectGraphToWindowOrNull(null, r);
            }

        }

        /// Remove outputs from the Graph. Only valid when the graph corresponds to a transcode-enabled equation.
        public void ClearAsfSinks()
        {
            // Always removes index 0 until the count is zero, since each removal shifts the
            // remaining sinks down.
            while(mWriterAdvanced2.SinkCount > 0)
            {
                IWMWriterSink sink = mWriterAdvanced2.GetSink(0);
                mWriterAdvanced2.RemoveSink(sink);
            }
        }

        /// Set up to overwrite output. Only valid when the graph corresponds to a transcode-enabled equation.
        public void AddAsfSink(IWMWriterSink customSink)
        {
            // Sinks added after ClearAsfSinks become the only destinations when no output filename
            // was given.
            mWriterAdvanced2.AddSink(customSink);
        }

        /// Set metadata on the output. Only valid when the graph corresponds to a transcode-enabled equation.
        public void SetMetadata(string name, string val)
        {
            // Stream number 0 addresses file-level attributes.
            IWMHeaderInfo  hi = mWriterAdvanced2 as IWMHeaderInfo;
            if(hi != null)
            {
                if(val.Length == 0)
                {
                    // use space if the string is empty, AddAttribute fails with a length-0 string.
                    val = " ";
                }
                System.Text.UnicodeEncoding enc = new System.Text.UnicodeEncoding();
                // UTF-16 little-endian with no terminator, and the length is in bytes, so "ab"
                // becomes 4 bytes.
                byte[] bytes = enc.GetBytes(val);
                hi.SetAttribute((ushort)0, name, WMT_ATTR_DATATYPE.WMT_TYPE_STRING, bytes, (ushort)bytes.Length);
            }
        }
        
        /// <summary>
        /// Optionally resize the graph.
        /// </summary>
        /// <param name="newSize">New size.</param>
        public void Resize(Size newSize)
        {
            // Changes only width and height; the window's position is left as it is.
            if(mVideoWindow != null)
            {
                mVideoWindow.put_Width(newSize.Width);
                mVideoWindow.put_Height(newSize.Height);
            }
        }

        /// Set the position of the graph output window. Does nothing if there is no output window.
        public void SetBounds(Rectangle r)
        {
            if(mVideoWindow != null)
            {
                mVideoWindow.SetWindowPosition(r.X, r.Y, r.Width, r.Height);
            }
        }

        /// Turn on a border and set its color.
        public void SetBackColor(Color c)
        {
            if(mVideoWindow != null)
            {
                // The colour is passed as its ARGB integer.
                mVideoWindow.put_BorderColor(c.ToArgb());
            }
        }

        /// <summary>
        /// Writes the render engine's graph to a .grf file through Xml2Dex. It needs a timeline
        /// constructor, and does nothing when the calling thread is not running a message loop.
        /// </summary>
        public void SaveGraphTo(string filename)
        {
            // must be in an MTA thread so runs on main app thread (setup is unregistered, ignore)
            if(Application.MessageLoop)
            {
                IXml2Dex xml2Dex     = (IXml2Dex)new Xml2DexClass();
                IGraphBuilder g = mRenderEngine.FilterGraph;
                xml2Dex.WriteGrfFile(g, filename);
            }
        }
        #endregion

        #region init/cleanup helpers

        // called by ctors
        void InitFromGraph(IGraphBuilder graphBuilder)
        {
            // Both fields hold the same graph object; the casts below throw if the graph lacks
            // these interfaces.
            mGraphBuilder            = graphBuilder;
            mFilterGraph            = graphBuilder;
            mControl                = (IMediaControl)mGraphBuilder;
            mEvent                    = (IMediaEvent)graphBuilder;
        }

        /// <summary>
        /// Caches IBasicAudio only when its volume can actually be read. Otherwise mBasicAudio
        /// stays null, and every volume call on this instance becomes a no-op.
        /// </summary>
        void InitAudioIntf(IGraphBuilder graphBuilder)
        {
            try
            {
                mBasicAudio = graphBuilder as IBasicAudio;
                if(mBasicAudio != null)
                {
                    // The read is a probe: graphs without a working audio path throw here and land
                    // in the catch below.
                    int v = mBasicAudio.Volume;
                }
            }
            catch
            {
                mBasicAudio = null;
            }

        }

        /// <summary>
        /// Makes the graph's video window a child of the given control, or hides it when there is
        /// none.
        /// </summary>
        private void ConnectGraphToWindowOrNull(System.Windows.Forms.Control window, Rectangle r)
        {
            mWindowOwner = window;
            if(window != null) 
            {
                mConnectVideoPreview = true;
            }
            else
            {
                mConnectVideoPreview = false;
            }

            mVideoWindow            = (IVideoWindow)mGraphBuilder;
            WindowStyle ws;
            mVideoWindow.get_WindowStyle(out ws);

            WindowStyle removeMask = 0;
            WindowStyle addMask = WindowStyle.WS_CHILD | WindowStyle.WS_CLIPCHILDREN;
            // Adds WS_CHILD and WS_CLIPCHILDREN to the current style; removeMask is zero, so
            // nothing is removed.
            WindowStyle finalMask = (ws | addMask) & (~removeMask);
            mVideoWindow.put_WindowStyle(finalMask);

            if(window != null)
            {
                mVideoWindow.put_Owner(window.Handle);

                // An empty rectangle means fill the owner's whole client area, for example 0,0 to
                // 640x480 for a 640x480 control.
                if(r.IsEmpty)
                {
                    mVideoWindow.SetWindowPosition(0, 0, window.Width, window.Height);
                }
                else
                {
                    mVideoWindow.SetWindowPosition(r.X, r.Y, r.Width, r.Height);
                }
            }
            else
            {
                // Turning off AutoShow stops the graph from showing its own top-level window when
                // it runs.
                mVideoWindow.put_AutoShow(OABool.False);
                mVideoWindow.put_Visible(OABool.False);
            }
        }

        /// <summary>
        /// Builds the MP4 path. SetOutputFileName adds the 3ivx mux and a file writer to the graph,
        /// the video and audio encoders are added next to them, and each encoder output is
        /// connected to the mux.
        /// </summary>
        private void CreateAndConfigureMp4Output(string filename)
        {
            // cache IGraphBuilder as IFilterGraph2
            IFilterGraph2 filterGraph    = (IFilterGraph2)mFilterGraph;

            // create (but do not add) writer filter to graph
            ICaptureGraphBuilder2 builder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
            builder.Filtergraph            = mGraphBuilder;

            IBaseFilter muxilter;
            IFileSinkFilter sinker;

            // hard-coding 3ivx: it doesn't fail when writing to a network drive
            Guid muxGuid = Grouper.MediaLib.MediaUtils.Mux3ivxGuid;
            builder.SetOutputFileName(ref muxGuid, filename, out muxilter, out sinker);

            IBaseFilter muxFilter = (IBaseFilter)new Grouper.MediaLib.MediaUtils.VideoEncoder3ivx();

            // insert filter into graph
            mFilterGraph.AddFilter(muxFilter, "Mp4 Video Enc");

            // The group count is fixed at 2. The IsPinConnected checks in ConnectDexterTo let the
            // second call skip group pins that the first call already wired.
            ConnectDexterTo(muxFilter, 2, false, false);

            //
            // connect timeline to filter
            //
            IPin encoderOutputPin = DexterUtils.FindPin(muxFilter, PinDirection.Output, Guid.Empty, true, 0);
            IPin muxFilterInPin = DexterUtils.FindPin(muxilter, PinDirection.Input, Guid.Empty, true, 0);

            filterGraph.Connect(encoderOutputPin, muxFilterInPin);

            // repeat for audio
            IBaseFilter audMuxFilter = (IBaseFilter)new Grouper.MediaLib.MediaUtils.AudioEncoder3ivx();
            mFilterGraph.AddFilter(audMuxFilter, "Mp4 Audio Enc");
            ConnectDexterTo(audMuxFilter, 2, false, false);

            IPin audEncoderOutputPin = DexterUtils.FindPin(audMuxFilter, PinDirection.Output, Guid.Empty, true, 0);
            IPin audMuxFilterInPin = DexterUtils.FindPin(muxilter, PinDirection.Input, Guid.Empty, true, 0);

            filterGraph.Connect(audEncoderOutputPin, audMuxFilterInPin);
        }


        /// <summary>
        /// With a null or empty filename, no file is set and output goes only through writer sinks
        /// added later.
        /// </summary>
        private IBaseFilter CreateAsfWriter(string filename)
        {
            // create (but do not add) writer filter to graph
            IBaseFilter asfWriter = (IBaseFilter)new WMAsfWriter();
            IFileSinkFilter sinker = (IFileSinkFilter)asfWriter;
            AMMediaType mt = null;
            if(filename != null && filename.Length > 0)
            {
                sinker.SetFileName(filename, ref mt);
            }
            return asfWriter;
        }

        // called by ConnectDexterToAsf
        private IWMWriterAdvanced2 ConfigureAsfWriter(IBaseFilter asfWriter, string profileString, bool keepVideoInProfile, bool keepAudioInProfile)
        {
            IWMWriterAdvanced2 advWriter = null;
            
            // get the profile from the container
            IWMProfileManager    pm;
            WMSDK.CreateProfileManager(out pm);
            IWMProfile profile = pm.LoadProfileByData(profileString);
            if(!keepVideoInProfile)
            {
                DexterUtils.RemoveProfileStreamsOfType(profile, MEDIATYPE.Video);
            }
            if(!keepAudioInProfile)
            {
                DexterUtils.RemoveProfileStreamsOfType(profile, MEDIATYPE.Audio);
            }

            IConfigAsfWriter configWriter = (IConfigAsfWriter)asfWriter;
            uint profileVersion = profile.Version;
            // The profile in use before configuring is read here and released after the new one is
            // applied.
            IWMProfile currentProfile = configWriter.CurrentProfile;
            
            // put the new profile in
            configWriter.ConfigureFilterUsingProfile(profile);
            
            // get the IWMWriterAdvanced2 from the filter
            Interop.AXExtendLib.IServiceProvider serviceProvider = asfWriter as Interop.AXExtendLib.IServiceProvider;
            if(serviceProvider != null)
            {
                Guid wmwaGuid = typeof(IWMWriterAdvanced2).GUID;
                advWriter = (IWMWriterAdvanced2)serviceProvider.QueryService(ref wmwaGuid, ref wmwaGuid);
            }
            if(currentProfile != null)
            {
                Marshal.ReleaseComObject(currentProfile);
            }
            currentProfile = null;

            return advWriter;
        }

        /// <summary>
        /// For each timeline group, takes the render engine's output pin and connects it to a
        /// matching input on writer. Video and audio inputs are preferred, with any input as the
        /// fallback. Pins that are already connected are skipped. Video can first pass through the
        /// sleeper filter and can be split by a smart tee into a preview renderer.
        /// </summary>
        private void ConnectDexterTo(IBaseFilter writer, int timelineGroupCount, bool addVideoSleeper, bool previewVideo)
        {
            IFilterGraph2 filterGraph    = (IFilterGraph2)mFilterGraph;

            // for each extra output pin, connect to another group of our intervido service
            for(int i=0; i<timelineGroupCount; i++)
            {
                // get first output pin from render engine
                IPin outPin = mRenderEngine.GetGroupOutputPin(i);
                
                // get IGroupOutputPin's MediaType                
                if(DexterUtils.PinHasMediaOfType(outPin, MEDIATYPE.Video) && !DexterUtils.IsPinConnected(outPin))
                {
                    IPin writerInPin = DexterUtils.FindPin(writer, PinDirection.Input, MEDIATYPE.Video, true, 0);
                    if(writerInPin == null)
                    {
                        writerInPin = DexterUtils.FindPin(writer, PinDirection.Input, Guid.Empty, true, 0);
                    }
                    
                    // Tracks the end of the video chain, so the writer or tee connects after the
                    // sleeper when one is inserted.
                    IPin lastPinBeforeRenderer = outPin;
                    if(writerInPin != null)
                    {
                        if(addVideoSleeper)
                        {
                            IBaseFilter sleeper = (IBaseFilter)new Grouper.MediaLib.MediaUtils.SleepytimeTrans();
                            mFilterGraph.AddFilter(sleeper, "Sleeper");
                            IPin sleeperInPin = DexterUtils.FindPin(sleeper, PinDirection.Input, Guid.Empty, true, 0);
                            IPin sleeperOutPin = DexterUtils.FindPin(sleeper, PinDirection.Output, Guid.Empty, true, 0);
                            filterGraph.Connect(outPin, sleeperInPin);
                            // The graph holds its own reference to added filters, so releasing the
                            // local wrapper leaves the sleeper in the graph.
                            if(sleeper != null) { if(Marshal.IsComObject(sleeper)) Marshal.ReleaseComObject(sleeper); } sleeper = null;
                            if(sleeperInPin != null) { if(Marshal.IsComObject(sleeperInPin)) Marshal.ReleaseComObject(sleeperInPin); } sleeperInPin = null;
                            lastPinBeforeRenderer = sleeperOutPin;
                        }
                        
                        if(!previewVideo)
                        {
                            filterGraph.Connect(lastPinBeforeRenderer, writerInPin);
                        }
                        else
                        {
                            // insert a smart tee so we can see the video preview
                            // create new video renderer
                            IBaseFilter    smartTee        = null;
                            IBaseFilter Video            = null;
                            IPin pin = null;
                            IPin p1 = null;
                            IPin p2 = null;
                            IPin p3 = null;
                            try
                            {
                                smartTee    = (IBaseFilter)new Interop.AXExtendLib.SmartTee();
                                Video            = (IBaseFilter)new VideoRendererDefault();
                            }
                            catch(Exception)
                            {
                            }
                            // If either the tee or the renderer cannot be created, the preview is
                            // skipped and the video goes straight to the writer.
                            if(Video != null && smartTee != null) 
                            {
                                mFilterGraph.AddFilter(smartTee, "Video Tee");
                                mFilterGraph.AddFilter(Video, "Video Renderer");
    
                                pin = DexterUtils.FindPin(smartTee, PinDirection.Input, Guid.Empty, true, 0); 
                                filterGraph.Connect(lastPinBeforeRenderer, pin);
                        
                                // The first tee output found feeds the writer; the renderer is
                                // connected through a second pin query afterwards.
                                p2 = DexterUtils.FindPin(smartTee, PinDirection.Output, Guid.Empty, true, 0);
                                filterGraph.Connect(p2, writerInPin);
    
                                p1 = DexterUtils.FindPin(smartTee, PinDirection.Output, Guid.Empty, true, 0);
                                p3 = DexterUtils.FindPin(Video, PinDirection.Input, Guid.Empty, true, 0);
                                filterGraph.Connect(p1, p3);
                            }
                            else
                            {
                                filterGraph.Connect(lastPinBeforeRenderer, writerInPin);
                            }
                            if(smartTee != null) { if(Marshal.IsComObject(smartTee)) Marshal.ReleaseComObject(smartTee); }    smartTee = null;
                            if(pin != null) { if(Marshal.IsComObject(pin)) Marshal.ReleaseComObject(pin); }    pin = null;
                            if(p1 != null) { if(Marshal.IsComObject(p1)) Marshal.ReleaseComObject(p1); }    p1 = null;
                            if(p3 != null) { if(Marshal.IsComObject(p3)) Marshal.ReleaseComObject(p3); }    p3 = null;
                        }
                    }
                }
                else if(DexterUtils.PinHasMediaOfType(outPin, MEDIATYPE.Audio) && !DexterUtils.IsPinConnected(outPin))
                {
                    IPin writerInPin = DexterUtils.FindPin(writer, PinDirection.Input, MEDIATYPE.Audio, true, 0);
                    if(writerInPin == null)
                    {
                        writerInPin = DexterUtils.FindPin(writer, PinDirection.Input, Guid.Empty, true, 0);
                    }
                    
                    if(writerInPin != null)
                    {
                        filterGraph.Connect(outPin, writerInPin);
                        if(Marshal.IsComObject(writerInPin)) Marshal.ReleaseComObject(writerInPin); writerInPin = null;
                    }
                }
                // Each group's pin is released at the end of its iteration, whether or not it was
                // connected.
                if(outPin != null) { if(Marshal.IsComObject(outPin)) Marshal.ReleaseComObject(outPin); } outPin = null;
            }
        }

        /// <summary>
        /// Builds the WMV path: the ASF writer is added, configured from the profile, optionally
        /// set to deinterlace, and then connected to the group outputs.
        /// </summary>
        private void ConnectDexterToAsf(int timelineGroupCount, string filename, string profileString, bool previewVideo, bool addVideoSleeper, bool deinterlace)
        {
            // indicate that we shouldn't expect to be able to seek before/after running
            mSeekingForDuration = null;
            
            // instantiate filter as configured by render engine
            IBaseFilter asfWriter = CreateAsfWriter(filename);
            mFilterGraph.AddFilter(asfWriter, "Asf Writer");
            
            // determine which streams we expect to include in our profile
            bool hasVideo = false;
            bool hasAudio = false;
            if(DexterUtils.RenderEngineHasOutputOfType(mRenderEngine, MEDIATYPE.Video))
            {
                hasVideo = true;
            }
            if(DexterUtils.RenderEngineHasOutputOfType(mRenderEngine, MEDIATYPE.Audio))
            {
                hasAudio = true;
            }
            // Must run before the deinterlace loop, because the writer's inputs come from the
            // configured profile.
            mWriterAdvanced2 = ConfigureAsfWriter(asfWriter, profileString, hasVideo, hasAudio);
            if(deinterlace)
            {
                IWMWriter writer = (IWMWriter)mWriterAdvanced2;
                for(uint i=0; i<writer.InputCount; ++i)
                {
                    IWMInputMediaProps inProps = writer.GetInputProps(i);
                    Guid majorMediaType = inProps.Type;
                    if(majorMediaType == MEDIATYPE.Video)
                    {
                        // The DWORD setting is passed by reference through a four-byte buffer, with
                        // a declared length of 4 bytes.
                        byte[] val = BitConverter.GetBytes((uint)1);
                        // DeinterlaceMode is set to 1 on each input whose major type is video.
                        mWriterAdvanced2.SetInputSetting(i, "DeinterlaceMode", WMT_ATTR_DATATYPE.WMT_TYPE_DWORD, ref val[0], 4);
                    }
                    if(Marshal.IsComObject(inProps)) Marshal.ReleaseComObject(inProps);
                }
            }

            // if we don't have a filename to write to, look for output sinks.
            if(filename == null || filename.Length == 0)
            {
                ClearAsfSinks();
            }

            ConnectDexterTo(asfWriter, timelineGroupCount, addVideoSleeper, previewVideo);
            // The graph keeps its own reference to the writer, so only the local wrapper is
            // released.
            if(asfWriter != null) { if(Marshal.IsComObject(asfWriter)) Marshal.ReleaseComObject(asfWriter); } asfWriter = null;
        }
        #endregion

        #region public interface methods

        /// <summary>
        /// Kills the stopper thread first, so it cannot poll mEvent or post completion while the
        /// interfaces are being released. It then stops and scraps the graph, hides the window, and
        /// releases each cached interface.
        /// </summary>
        public void Dispose()
        {
            KillDexterThread();
            try
            {
                if(mControl != null)
                    mControl.Stop();
            }
            catch (Exception excp)
            {
                // There seems to be an occasional issue with the Dexter graph.  mControl.Stop() throws
                // an exception telling us that an object has been deleted. No idea why...
                Trace.Write("mControl.Stop has thrown an error in SlideShowPreviewTimeline.Dispose. Message: " + excp.Message);
            }
            if(mRenderEngine != null) 
            {
                mRenderEngine.ScrapIt();
            }
            if(mVideoWindow != null)
            {
                mVideoWindow.put_Visible(OABool.False);
            }

            mWindowOwner = null;

            if(mEvent != null)
            {
                // this interface does not support Add/Remove Event handlers
                if(Marshal.IsComObject(mEvent)) Marshal.ReleaseComObject(mEvent); mEvent = null;
            }
            if(mControl != null)
            {
                if(Marshal.IsComObject(mControl)) Marshal.ReleaseComObject(mControl);
            }
            mControl = null;
            if(mBasicAudio != null)
            {
               if(Marshal.IsComObject(mBasicAudio)) Marshal.ReleaseComObject(mBasicAudio);
            }
            mBasicAudio = null;
            if(mVideoWindow != null) 
            {
               if(Marshal.IsComObject(mVideoWindow)) Marshal.ReleaseComObject(mVideoWindow);
            }
            mVideoWindow = null;
            if(mSeekingForDuration != null)
            {
                if(Marshal.IsComObject(mSeekingForDuration)) Marshal.ReleaseComObject(mSeekingForDuration);
            }
            mSeekingForDuration = null;
            if(mSeekingForPosition != null)
            {
                if(Marshal.IsComObject(mSeekingForPosition)) Marshal.ReleaseComObject(mSeekingForPosition);
            }
            mSeekingForPosition = null;
            if(mWriterAdvanced2 != null)
            {
                if(Marshal.IsComObject(mWriterAdvanced2)) Marshal.ReleaseComObject(mWriterAdvanced2);
            }
            mWriterAdvanced2 = null;
            if(mGraphBuilder != null)
            {
                if(Marshal.IsComObject(mGraphBuilder)) Marshal.ReleaseComObject(mGraphBuilder);
            }
            mGraphBuilder = null;
            if(mFilterGraph != null)
            {
                if(Marshal.IsComObject(mFilterGraph)) Marshal.ReleaseComObject(mFilterGraph);
            }
            mFilterGraph = null;
            if(mRenderEngine != null)
            {
                if(Marshal.IsComObject(mRenderEngine)) Marshal.ReleaseComObject(mRenderEngine); mRenderEngine = null;
            }
        }

        public void Pause()
        {
            // Captured before pausing, because IsPlaying reflects the new state once Pause
            // returns.
            bool wasPlaying = IsPlaying;
            if(mControl != null)
            {
                mControl.Pause();
            }
            if(!wasPlaying)
            {
                // A stopper thread is started only when coming from a non-running state and none
                // exists yet.
                if(mNeedsStopperThread && mDexterStopperThread == null)
                {
                    CreateDexterThread();
                }
             }
            ApplyVolume(mUserAppliedAudioLevelInt);

            // play state changes with pause
            if(wasPlaying)
            {
                if(PlayStateChanged != null)
                {
                    PlayStateChanged(this, EventArgs.Empty);
                }
            }
        }
        public void Play()
        {
            // Reset here so that WaitUntilRenderDone blocks until this run completes.
            mRenderDoneEvent.Reset();
            bool wasPlaying = IsPlaying;
            if(mControl != null)
            {
                if(!wasPlaying)
                {
                    // Transcode graphs skip the pause and go straight to Run.
                    if(mWhenDexterDone != WhenDone.FullStop)
                    {
                        // put Dexter into a known state
                        mControl.Pause();
                    }
                }
                // The level is applied before Run and again after it, and also when there is no
                // control interface.
                ApplyVolume(mUserAppliedAudioLevelInt);
                mControl.Run();
            }
            ApplyVolume(mUserAppliedAudioLevelInt);

            // Play can be called while a stopper thread is already running; a new one is created
            // only if none exists.
            if(mNeedsStopperThread)
            {
                if(mDexterStopperThread == null)
                {
                    CreateDexterThread();
                }
            }
            // play state changes with play
            if(!wasPlaying)
            {
                if(PlayStateChanged != null)
                {
                    PlayStateChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Rewinds by pausing and seeking to zero instead of stopping the graph. It always raises
        /// PlayStateChanged, even when the graph was not running.
        /// </summary>
        public void Stop()
        {
            bool wasPlaying = IsPlaying;
            if(mControl != null)
            {
                mControl.Pause();
                // Goes through the Position setter, which does nothing on transcode instances
                // because mSeekingForDuration is null there.
                Position = 0;
                ApplyVolume(mUserAppliedAudioLevelInt);
            }
            if(PlayStateChanged != null)
            {
                PlayStateChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Stops the graph outright and logs Stop failures instead of throwing. PlayStateChanged is
        /// raised only if the graph had been running.
        /// </summary>
        public void FullStop()
        {
            bool wasPlaying = IsPlaying;
            try
            {
                if(mControl != null)
                    mControl.Stop();
            }
            catch(Exception excp)
            {
                // There seems to be an occasional issue with the Dexter graph.  mControl.Stop() throws
                // an exception telling us that an object has been deleted. No idea why...
                System.Diagnostics.Trace.Write("mControl.Stop has thrown an error in SlideShowPreviewTimeline.FullStop. Message: " + excp.Message);
            }
            // play state changes with stop
            if(wasPlaying)
            {
                if(PlayStateChanged != null)
                {
                    PlayStateChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only the FullStop completion path sets this event, so a preview instance blocks here
        /// with no timeout.
        /// </summary>
        public void WaitUntilRenderDone()
        {
            mRenderDoneEvent.WaitOne();
        }

        public bool IsPlaying
        {
            get
            {
                bool isPlaying = false;
                if(mControl != null)
                {
                    try
                    {
                        // A timeout of 0 returns the current state at once; only Running counts as
                        // playing.
                        isPlaying = (mControl.GetState(0) == FilterState.Running);
                    }
                    catch // graph has probably not been set up yet, and vid was selected
                    {
                        isPlaying = false;
                    }
                }
                return isPlaying;
            }
        }

        public event EventHandler PlayStateChanged;       // eg. when stopstate changes
        public event EventHandler TranscodeDone;

        /// <summary>
        /// Current position in seconds, clamped to Duration.
        /// </summary>
        public double Position
        {
            get
            {
                long posn;
                mSeekingForPosition.GetCurrentPosition(out posn);
                // Converts 100 ns units to seconds, so 25,000,000 becomes 2.5 s.
                double timeInSeconds = ((double)posn / 10000000) ;

                // Clamp to a practical value, since we cannot output results if we run too long
                timeInSeconds = Math.Min(timeInSeconds, Duration);
                // Duration is queried again here, so each Position read makes two duration calls.
                if(IsPlaying && (timeInSeconds >= Duration))
                {
                    // we should stop if we're playing but have hit the end of the timeline
                    if(!mNeedsStopperThread)
                    {
                        Stop();
                    }
                }
                return timeInSeconds;
            }
            set
            {
                double   totalDur;
                long dur;
                long start        = 0;
                totalDur = value;
                // Seconds to 100 ns units, so 1.5 becomes 15,000,000. Only the current position
                // moves; the stop position is left unchanged.
                dur = (long)(totalDur * 10000000);

                // Seeking is skipped whenever no duration interface exists, which covers both
                // transcode paths.
                if(mSeekingForDuration == null) return;

                try
                {
                    mSeekingForPosition.SetPositions(ref dur, AMSeekingSeekingFlags.AbsolutePositioning, ref start,  AMSeekingSeekingFlags.NoPositioning);                
                }
                catch(Exception)
                {
                    // sometimes ignoring an exception is okay
                }
            }
        }

        /// <summary>
        /// Write-only stop time in seconds, converted to 100 ns units like Position. The start
        /// position is left unchanged.
        /// </summary>
        public double StopPosition
        {
            set
            {
                double   dur;
                dur = value;
                long duration;
                long stop = duration = (long)(dur * 10000000);
                long start = 0;
                if(mSeekingForStopPosition == null) return;
                // this call can screw with our current position (!) not sure why or where the bug resides
                try
                {
                    mSeekingForStopPosition.SetPositions(ref start, AMSeekingSeekingFlags.NoPositioning, ref stop,  AMSeekingSeekingFlags.AbsolutePositioning);
                }
                catch(Exception)
                {
                }
            }
        }

	    private void SetPositionsWorker(object o)
        {
            long stop  = 0;
	        mSeekingForPosition.SetPositions(ref _positionIn100nsTicks, AMSeekingSeekingFlags.AbsolutePositioning, ref stop, AMSeekingSeekingFlags.NoPositioning);
        }

        /// <summary>
        /// Duration in seconds, read from the graph when possible.
        /// </summary>
        public double Duration
        {
            get
            {
                double duration = 0.0;
                if(mSeekingForDuration != null)
                {
                    try
                    {
                        long dur =0;
                        mSeekingForDuration.GetDuration(out dur);
                        duration = (double)dur/10000000;
                    }
                    catch(System.Runtime.InteropServices.COMException exc)
                    {
                        // A general failure (E_FAIL) falls back to the timeline duration, which is
                        // 0.0 for the file constructor. Any other COM error is rethrown.
                        if(exc.ErrorCode == unchecked((int)0x80004005))
                        {
                            // GetDuration unhappy but we have a timeline duration, use it.
                            duration = mTimelineDuration;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    // do not have an interface to query for duration, so use timeline duration.
                    duration = mTimelineDuration;
                }
                return duration;
            }
        }

        /// <summary>
        /// A non-empty output filename marks a transcode, which should not show play, pause or seek
        /// controls.
        /// </summary>
        public bool HasPlayPauseSetPosControls
        {
            get
            {
                // Do not display controls if we're transcoding.
                if(mOutputFilenameOrNull != null && mOutputFilenameOrNull.Length > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// True shows the window and false hides it.
        /// </summary>
        public bool Visible
        {
            // Does nothing when there is no video window.
            set
            {
                if(mVideoWindow != null)
                {
                    mVideoWindow.put_Visible(value ? OABool.True : OABool.False);
                }
            }
        }
        /// <summary>
        /// A null owner hides the window and turns off AutoShow before detaching it, so the window
        /// is not left visible without a parent. A non-null owner is attached without being
        /// repositioned or shown. mWindowOwner is not updated, so completion is still posted to the
        /// original owner.
        /// </summary>
        public Control Owner
        {
            set
            {
                if(mVideoWindow != null)
                {
                    if(value == null)
                    {
                        mVideoWindow.put_Visible(OABool.False);
                        mVideoWindow.put_AutoShow(OABool.False);
                        mVideoWindow.put_Owner(IntPtr.Zero);
                    }
                    else
                    {
                        mVideoWindow.put_Owner(value.Handle);
                    }
                }
            }
        }
        
        #region other helpers

        /// Client can set/get an object that is stashed here, and ignored for any other purpose.
        public object Tag { get { return _tag;} set { _tag = value; } }

        /// <summary>
        /// Any live stopper thread is joined first, and the kill count is reset before the new
        /// thread starts so it does not exit at once. The thread is a background thread, so it does
        /// not keep the process alive.
        /// </summary>
        private void CreateDexterThread()
        {
            if(mDexterStopperThread != null)
            {
                if(mDexterStopperThread.IsAlive)
                {
                    KillDexterThread();
                }
                else
                {
                    mDexterStopperThread = null;     // delete thread object -- not yet called start(), thus no delete.
                }
            }
            mKillDexterCount = 0;
            mDexterStopperThread = new Thread(new ThreadStart(DexterStopperThreadMain));
            mDexterStopperThread.Name = "DexterStopper";
            mDexterStopperThread.IsBackground = true;
            mDexterStopperThread.ApartmentState = ApartmentState.MTA; 
            mDexterStopperThread.Start();
        }

        /// <summary>
        /// The field is cleared before joining. The thread is never joined from itself, because
        /// that join would never return. The kill count is reset only after the join, so a later
        /// thread does not see a stale request.
        /// </summary>
        private void KillDexterThread()
        {
            Thread killThread = mDexterStopperThread;
            if(killThread != null)
            {
                mDexterStopperThread = null;
                if(killThread.IsAlive)
                {
                    Interlocked.Increment(ref mKillDexterCount);
                    if(killThread != Thread.CurrentThread)
                    {
                        killThread.Join();
                    }
                }
            }
            mKillDexterCount = 0;
            mDexterStopperThread = null;
        }

        /// <summary>
        /// Each pass sleeps 100 ms and then waits up to 100 ms for completion, so a kill request is
        /// noticed within about 200 ms.
        /// </summary>
        [MTAThread]
        private void DexterStopperThreadMain()
        {
            bool jumpOutOfLoop = false;
            do
            {
                if(mEvent == null)
                {
                    jumpOutOfLoop = true;
                }
                else
                {
                    Thread.Sleep(100);
                    EventCode code;
                    int waitResult = mEvent.WaitForCompletion(100, out code);
                    // WaitForCompletion returns S_OK (0) when the graph has completed; a timeout
                    // returns a failure code, and the loop continues.
                    if(waitResult == 0) // means timelineDone
                    {
                        jumpOutOfLoop = true;
                        if(mWindowOwner != null)
                        {
                            // If the owner's handle is not yet created, completion is dropped and
                            // the thread simply exits.
                            if(mWindowOwner.Created)
                            {
                                // commit is okay, as long as no args really need to be passed
                                mWindowOwner.BeginInvoke(new EventHandler(DexterStopperDone), new object[]{this, EventArgs.Empty});
                            }
                        }
                        else
                        {
                            // With no owner, completion handling runs on this background thread,
                            // including any TranscodeDone handlers.
                            DexterStopperDone(null, EventArgs.Empty);
                        }
                    }
                }

                // CompareExchange with equal values serves as an atomic read of the kill count.
                int copyOfKillCount = Interlocked.CompareExchange(ref mKillDexterCount, 0, 0);
                if(copyOfKillCount != 0)
                {
                    jumpOutOfLoop = true;
                }

            } while(jumpOutOfLoop == false);
        }

        /// <summary>
        /// Clears the thread field so the next Play or Pause starts a fresh stopper, then applies
        /// the mode chosen in mWhenDexterDone.
        /// </summary>
        private void DexterStopperDone(object sender, EventArgs args)
        {
            mDexterStopperThread = null; // fire and forget the thread
            switch(mWhenDexterDone)
            {
            default:
                return ;

            case WhenDone.Pause:
                // Stop pauses and rewinds to zero, so a preview can be played again straight away.
                Stop();	// don't use FullStop!
                return;

            case WhenDone.FullStop:
                FullStop();
                // Set after FullStop so waiting callers resume only once the graph has stopped.
                mRenderDoneEvent.Set();
                if(TranscodeDone != null)
                {
                    TranscodeDone(this, EventArgs.Empty);
                }
                return;
            }
        }

        /// <summary>
        /// Selects the encoder path that the transcode constructor builds: the ASF writer for Wmv,
        /// or the 3ivx mux and encoders for Mp4.
        /// </summary>
        public enum Output
        {
            Wmv,
            Mp4,
        }
        #endregion
        #endregion
    }
}
