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

		public override void GetStartStop(out long pStart, out long pStop)
		{
			GetSpan(VTracks, out pStart, out pStop);
		}

		public void VTrackInsBefore(IAMTimelineObj pVirtualTrack, int Priority)
		{
			InsertAt(VTracks, pVirtualTrack, Priority);
		}

		public void VTrackGetCount(out int pVal) { throw new NotImplementedException(); }
		public void GetVTrack(out IAMTimelineObj ppVirtualTrack, int Which) { throw new NotImplementedException(); }
		public void VTrackSwapPriorities(int VirtualTrackA, int VirtualTrackB) { throw new NotImplementedException(); }
		public void GetCountOfType(out int pVal, out int pValWithComps, TIMELINE_MAJOR_TYPE MajorType) { throw new NotImplementedException(); }
		public void GetRecursiveLayerOfType(out IAMTimelineObj ppVirtualTrack, int WhichLayer, TIMELINE_MAJOR_TYPE Type) { throw new NotImplementedException(); }
		public void GetRecursiveLayerOfTypeI(out IAMTimelineObj ppVirtualTrack, ref int pWhichLayer, TIMELINE_MAJOR_TYPE Type) { throw new NotImplementedException(); }
		public void GetNextVTrack(IAMTimelineObj pVirtualTrack, out IAMTimelineObj ppNextVirtualTrack) { throw new NotImplementedException(); }
	}
}
