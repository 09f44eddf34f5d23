// Stand-in for a qedit.dll track (DirectShow Editing Services, stubs/DirectShow): keeps its
// sources in order of their start, its transitions and effects; it starts at 0 and ends where its
// last source ends.
using System;
using System.Collections;

namespace Interop.QEditLib
{
	public class AMTimelineTrack : AMTimelineObj, IAMTimelineTrack, IAMTimelineTransable, IAMTimelineEffectable
	{
		internal ArrayList Sources = new ArrayList();

		public override void GetStartStop(out long pStart, out long pStop)
		{
			GetSpan(Sources, out pStart, out pStop);
		}

		public void SrcAdd(IAMTimelineObj pSource)
		{
			if (!(pSource is AMTimelineSrc))
			{
				throw new ArgumentException("not a source", "pSource");
			}
			InsertByStart(Sources, pSource);
		}

		/// <summary>
		/// These track members throw NotImplementedException in this stub, while qedit.dll's track
		/// implements them.
		/// </summary>
		public void GetSourcesCount(out int pVal) { throw new NotImplementedException(); }
		public void AreYouBlank(out int pVal) { throw new NotImplementedException(); }
		public void GetNextSrc(out IAMTimelineObj ppSrc, ref long pInOut) { throw new NotImplementedException(); }
		public void GetNextSrc2(out IAMTimelineObj ppSrc, ref double pInOut) { throw new NotImplementedException(); }
		public void MoveEverythingBy(long Start, long MoveBy) { throw new NotImplementedException(); }
		public void MoveEverythingBy2(double Start, double MoveBy) { throw new NotImplementedException(); }
		public void GetSrcAtTime(out IAMTimelineObj ppSrc, long Time, int SearchDirection) { throw new NotImplementedException(); }
		public void GetSrcAtTime2(out IAMTimelineObj ppSrc, double Time, int SearchDirection) { throw new NotImplementedException(); }
		public void InsertSpace(long rtStart, long rtEnd) { throw new NotImplementedException(); }
		public void InsertSpace2(double rtStart, double rtEnd) { throw new NotImplementedException(); }
		public void ZeroBetween(long rtStart, long rtEnd) { throw new NotImplementedException(); }
		public void ZeroBetween2(double rtStart, double rtEnd) { throw new NotImplementedException(); }
		public void GetNextSrcEx(IAMTimelineObj pLast, out IAMTimelineObj ppNext) { throw new NotImplementedException(); }
	}
}
