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

		internal AMTimelineTrack(AMTimelineClass timeline) : base(timeline, TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRACK)
		{
		}

		public override void GetStartStop(out long pStart, out long pStop)
		{
			pStart = 0;
			pStop = 0;
			foreach (IAMTimelineObj source in Sources)
			{
				long start, stop;
				source.GetStartStop(out start, out stop);
				pStop = Math.Max(pStop, stop);
			}
		}

		public void SrcAdd(IAMTimelineObj pSource)
		{
			if (!(pSource is AMTimelineSrc))
			{
				throw new ArgumentException("not a source", "pSource");
			}
			long start, stop;
			pSource.GetStartStop(out start, out stop);
			int at = 0;
			while (at < Sources.Count)
			{
				long otherStart, otherStop;
				((IAMTimelineObj)Sources[at]).GetStartStop(out otherStart, out otherStop);
				if (otherStart > start)
				{
					break;
				}
				at++;
			}
			InsertAt(Sources, this, pSource, at);
		}

		public void GetSourcesCount(out int pVal)
		{
			pVal = Sources.Count;
		}

		public void AreYouBlank(out int pVal)
		{
			pVal = Sources.Count == 0 ? 1 : 0;
		}

		/// <summary>
		/// The next source starting at or after pInOut; pInOut moves to its stop.
		/// </summary>
		public void GetNextSrc(out IAMTimelineObj ppSrc, ref long pInOut)
		{
			ppSrc = null;
			foreach (IAMTimelineObj source in Sources)
			{
				long start, stop;
				source.GetStartStop(out start, out stop);
				if (start >= pInOut)
				{
					ppSrc = source;
					pInOut = stop;
					return;
				}
			}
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
		public void GetNextTrans(out IAMTimelineObj ppTrans, ref long pInOut) { throw new NotImplementedException(); }
		public void GetNextTrans2(out IAMTimelineObj ppTrans, ref double pInOut) { throw new NotImplementedException(); }
		public void GetTransAtTime(out IAMTimelineObj ppObj, long Time, int SearchDirection) { throw new NotImplementedException(); }
		public void GetTransAtTime2(out IAMTimelineObj ppObj, double Time, int SearchDirection) { throw new NotImplementedException(); }
		public void EffectSwapPriorities(int PriorityA, int PriorityB) { throw new NotImplementedException(); }
	}
}
