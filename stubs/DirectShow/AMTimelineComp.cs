// Stand-in for a qedit.dll composition (DirectShow Editing Services, stubs/DirectShow): keeps its
// virtual tracks in priority order, its transitions and effects; it starts at 0 and ends where its
// longest track ends.
using System;
using System.Collections;

namespace Interop.QEditLib
{
	public class AMTimelineComp : AMTimelineObj, IAMTimelineComp, IAMTimelineTransable, IAMTimelineEffectable
	{
		internal ArrayList VTracks = new ArrayList();

		internal AMTimelineComp(AMTimelineClass timeline, TIMELINE_MAJOR_TYPE type) : base(timeline, type)
		{
		}

		public override void GetStartStop(out long pStart, out long pStop)
		{
			pStart = 0;
			pStop = 0;
			foreach (IAMTimelineObj track in VTracks)
			{
				long start, stop;
				track.GetStartStop(out start, out stop);
				pStop = Math.Max(pStop, stop);
			}
		}

		public void VTrackInsBefore(IAMTimelineObj pVirtualTrack, int Priority)
		{
			InsertAt(VTracks, this, pVirtualTrack, Priority);
		}

		public void VTrackGetCount(out int pVal)
		{
			pVal = VTracks.Count;
		}

		public void GetVTrack(out IAMTimelineObj ppVirtualTrack, int Which)
		{
			ppVirtualTrack = (IAMTimelineObj)VTracks[Which];
		}

		public void TransAdd(IAMTimelineObj pTrans)
		{
			AddTransition(pTrans);
		}

		public void TransGetCount(out int pCount)
		{
			pCount = Transitions.Count;
		}

		public void EffectInsBefore(IAMTimelineObj pFX, int priority)
		{
			InsertAt(Effects, this, pFX, priority);
		}

		public void EffectGetCount(out int pCount)
		{
			pCount = Effects.Count;
		}

		public void GetEffect(out IAMTimelineObj ppFx, int Which)
		{
			ppFx = (IAMTimelineObj)Effects[Which];
		}

		public void VTrackSwapPriorities(int VirtualTrackA, int VirtualTrackB) { throw new NotImplementedException(); }
		public void GetCountOfType(out int pVal, out int pValWithComps, TIMELINE_MAJOR_TYPE MajorType) { throw new NotImplementedException(); }
		public void GetRecursiveLayerOfType(out IAMTimelineObj ppVirtualTrack, int WhichLayer, TIMELINE_MAJOR_TYPE Type) { throw new NotImplementedException(); }
		public void GetRecursiveLayerOfTypeI(out IAMTimelineObj ppVirtualTrack, ref int pWhichLayer, TIMELINE_MAJOR_TYPE Type) { throw new NotImplementedException(); }
		public void GetNextVTrack(IAMTimelineObj pVirtualTrack, out IAMTimelineObj ppNextVirtualTrack) { throw new NotImplementedException(); }
		public void GetNextTrans(out IAMTimelineObj ppTrans, ref long pInOut) { throw new NotImplementedException(); }
		public void GetNextTrans2(out IAMTimelineObj ppTrans, ref double pInOut) { throw new NotImplementedException(); }
		public void GetTransAtTime(out IAMTimelineObj ppObj, long Time, int SearchDirection) { throw new NotImplementedException(); }
		public void GetTransAtTime2(out IAMTimelineObj ppObj, double Time, int SearchDirection) { throw new NotImplementedException(); }
		public void EffectSwapPriorities(int PriorityA, int PriorityB) { throw new NotImplementedException(); }
	}
}
