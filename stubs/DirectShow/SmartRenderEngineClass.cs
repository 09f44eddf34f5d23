// Stand-in for qedit.dll's smart render engine (DirectShow Editing Services, stubs/DirectShow):
// keeps its timeline and makes the filter graph (stubs/DirectShow/FilterGraph.cs) the timeline
// plays in, which runs as long as the timeline is. It builds no filters: a group has one output pin
// of its major type (video or audio), which tells the files its sources play, in order of their
// start, and no compressor.
using System;
using System.Collections;
using Interop.AXExtendLib;

namespace Interop.QEditLib
{
	public class SmartRenderEngineClass : IRenderEngine, ISmartRenderEngine
	{
		const int E_NO_TIMELINE = unchecked((int)0x80040404);

		private IAMTimeline mTimeline;
		private IGraphBuilder mGraph;
		private Pin[] mPins = new Pin[0];

		public IAMTimeline TimelineObject
		{
			get { return mTimeline; }
			set { mTimeline = value; }
		}

		public IGraphBuilder FilterGraph
		{
			get { return mGraph; }
			set { mGraph = value; }
		}

		/// <summary>
		/// Makes the graph (unless one was given) and the groups' output pins, and hands the graph
		/// the timeline's length.
		/// </summary>
		public void ConnectFrontEnd()
		{
			if (mTimeline == null)
			{
				throw new System.Runtime.InteropServices.COMException("the render engine has no timeline", E_NO_TIMELINE);
			}
			if (mGraph == null)
			{
				mGraph = new Interop.AXExtendLib.FilterGraph();
			}
			long duration;
			mTimeline.GetDuration(out duration);
			Interop.AXExtendLib.FilterGraph graph = mGraph as Interop.AXExtendLib.FilterGraph;
			if (graph != null)
			{
				graph.SetDuration(duration);
			}
			ArrayList groups = ((AMTimelineClass)mTimeline).Groups;
			mPins = new Pin[groups.Count];
			for (int g = 0; g < groups.Count; g++)
			{
				ArrayList sources = new ArrayList();
				AddSources((AMTimelineComp)groups[g], sources);
				string[] files = new string[sources.Count];
				for (int i = 0; i < files.Length; i++)
				{
					((AMTimelineSrc)sources[i]).GetMediaName(out files[i]);
				}
				mPins[g] = new Pin(null, PinDirection.Output, ((AMTimelineGroup)groups[g]).MajorType);
				mPins[g].Files = files;
			}
		}

		/// <summary>
		/// The sources of a composition's tracks and compositions, in order of their start.
		/// </summary>
		static void AddSources(AMTimelineComp composition, ArrayList sources)
		{
			foreach (IAMTimelineObj node in composition.VTracks)
			{
				if (node is AMTimelineComp)
				{
					AddSources((AMTimelineComp)node, sources);
					continue;
				}
				foreach (IAMTimelineObj source in ((AMTimelineTrack)node).Sources)
				{
					AMTimelineObj.InsertByStart(sources, source);
				}
			}
		}

		/// <summary>
		/// The groups' outputs would go to renderers; there are none to add here.
		/// </summary>
		public void RenderOutputPins()
		{
			if (mGraph == null)
			{
				throw new System.Runtime.InteropServices.COMException("the front end is not connected", unchecked((int)0x80040402));
			}
		}

		public IPin GetGroupOutputPin(int Group)
		{
			return mPins[Group];
		}

		/// <summary>
		/// Stops the graph and lets go of it and of the timeline.
		/// </summary>
		public void ScrapIt()
		{
			IMediaControl control = mGraph as IMediaControl;
			if (control != null)
			{
				control.Stop();
			}
			mGraph = null;
			mTimeline = null;
		}

		public string GetVendorString
		{
			get { throw new NotImplementedException(); }
		}

		public void SetInterestRange(long Start, long Stop) { throw new NotImplementedException(); }
		public void SetInterestRange2(double Start, double Stop) { throw new NotImplementedException(); }
		public void SetRenderRange(long Start, long Stop) { throw new NotImplementedException(); }
		public void SetRenderRange2(double Start, double Stop) { throw new NotImplementedException(); }
		public void SetSourceConnectCallback(IGrfCache pCallback) { throw new NotImplementedException(); }
		public void SetDynamicReconnectLevel(int Level) { throw new NotImplementedException(); }
		public void DoSmartRecompression() { throw new NotImplementedException(); }
		public void UseInSmartRecompressionGraph() { throw new NotImplementedException(); }
		public void SetSourceNameValidation(string FilterString, IMediaLocator pOverride, int Flags) { throw new NotImplementedException(); }
		public void Commit() { throw new NotImplementedException(); }
		public void Decommit() { throw new NotImplementedException(); }
		public int GetCaps(int Index) { throw new NotImplementedException(); }
		public void SetGroupCompressor(int Group, IBaseFilter pCompressor) { throw new NotImplementedException(); }
		public void GetGroupCompressor(int Group, ref IBaseFilter pCompressor) { throw new NotImplementedException(); }
		public void SetFindCompressorCB(IFindCompressorCB pCallback) { throw new NotImplementedException(); }
	}
}
