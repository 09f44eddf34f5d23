// Stand-in for a qedit.dll timeline node (DirectShow Editing Services, stubs/DirectShow): keeps
// its start and stop (100 ns units), property setter, sub-object class id and user name, and the
// effects and transitions put on it. Effects are plain nodes; the other types derive from it.
using System;
using System.Collections;

namespace Interop.QEditLib
{
	public class AMTimelineObj : IAMTimelineObj
	{
		private long mStart;
		private long mStop;
		private IPropertySetter mPropertySetter;
		private Guid mSubObjectGuid = Guid.Empty;
		private string mUserName = "";

		/// <summary>
		/// Effects and transitions put on this node, in priority order (sources, tracks and
		/// compositions take them through IAMTimelineEffectable and IAMTimelineTransable).
		/// </summary>
		internal ArrayList Effects = new ArrayList();
		internal ArrayList Transitions = new ArrayList();

		/// <summary>
		/// Priority -1 (or past the end) appends.
		/// </summary>
		internal static void InsertAt(ArrayList list, IAMTimelineObj child, int priority)
		{
			if (priority < 0 || priority > list.Count)
			{
				priority = list.Count;
			}
			list.Insert(priority, child);
		}

		/// <summary>
		/// Sources and transitions are kept in order of their start.
		/// </summary>
		internal static void InsertByStart(ArrayList list, IAMTimelineObj child)
		{
			long start, stop;
			child.GetStartStop(out start, out stop);
			int at = 0;
			while (at < list.Count)
			{
				long otherStart, otherStop;
				((IAMTimelineObj)list[at]).GetStartStop(out otherStart, out otherStop);
				if (otherStart > start)
				{
					break;
				}
				at++;
			}
			list.Insert(at, child);
		}

		/// <summary>
		/// A track or composition starts at 0 and ends where the last of its children ends.
		/// </summary>
		internal static void GetSpan(ArrayList children, out long pStart, out long pStop)
		{
			pStart = 0;
			pStop = 0;
			foreach (IAMTimelineObj child in children)
			{
				long start, stop;
				child.GetStartStop(out start, out stop);
				pStop = Math.Max(pStop, stop);
			}
		}

		public virtual void GetStartStop(out long pStart, out long pStop)
		{
			pStart = mStart;
			pStop = mStop;
		}

		public void SetStartStop(long Start, long Stop)
		{
			mStart = Start;
			mStop = Stop;
		}

		public IPropertySetter PropertySetter
		{
			get { return mPropertySetter; }
			set { mPropertySetter = value; }
		}

		public void SetSubObjectGUID(Guid newVal)
		{
			mSubObjectGuid = newVal;
		}

		public void GetSubObjectGUID(out Guid pVal)
		{
			pVal = mSubObjectGuid;
		}

		public void GetUserName(out string pVal)
		{
			pVal = mUserName;
		}

		public void SetUserName(string newVal)
		{
			mUserName = newVal == null ? "" : newVal;
		}

		/// <summary>
		/// IAMTimelineEffectable (sources, tracks, compositions) and IAMTimelineTransable (tracks,
		/// compositions).
		/// </summary>
		public void EffectInsBefore(IAMTimelineObj pFX, int priority)
		{
			InsertAt(Effects, pFX, priority);
		}

		public void TransAdd(IAMTimelineObj pTrans)
		{
			InsertByStart(Transitions, pTrans);
		}

		/// <summary>
		/// These members throw NotImplementedException in this stub, while qedit.dll's timeline
		/// objects implement them.
		/// </summary>
		public void EffectGetCount(out int pCount) { throw new NotImplementedException(); }
		public void GetEffect(out IAMTimelineObj ppFx, int Which) { throw new NotImplementedException(); }
		public void EffectSwapPriorities(int PriorityA, int PriorityB) { throw new NotImplementedException(); }
		public void TransGetCount(out int pCount) { throw new NotImplementedException(); }
		public void GetNextTrans(out IAMTimelineObj ppTrans, ref long pInOut) { throw new NotImplementedException(); }
		public void GetNextTrans2(out IAMTimelineObj ppTrans, ref double pInOut) { throw new NotImplementedException(); }
		public void GetTransAtTime(out IAMTimelineObj ppObj, long Time, int SearchDirection) { throw new NotImplementedException(); }
		public void GetTransAtTime2(out IAMTimelineObj ppObj, double Time, int SearchDirection) { throw new NotImplementedException(); }

		/// <summary>
		/// In this stub, the seconds-based time accessors and the other node members below throw
		/// NotImplementedException, unlike qedit.dll's objects, which implement them.
		/// </summary>
		public void GetStartStop2(out double pStart, out double pStop) { throw new NotImplementedException(); }
		public void SetStartStop2(double Start, double Stop) { throw new NotImplementedException(); }
		public void GetSubObject(out object ppVal) { throw new NotImplementedException(); }
		public void SetSubObject(object newVal) { throw new NotImplementedException(); }
		public void SetSubObjectGUIDB(string newVal) { throw new NotImplementedException(); }
		public void GetSubObjectGUIDB(out string pVal) { throw new NotImplementedException(); }
		public void GetTimelineType(out TIMELINE_MAJOR_TYPE pVal) { throw new NotImplementedException(); }
		public void GetUserID(out int pVal) { throw new NotImplementedException(); }
		public void SetUserID(int newVal) { throw new NotImplementedException(); }
		public void GetMuted(out int pVal) { throw new NotImplementedException(); }
		public void SetMuted(int newVal) { throw new NotImplementedException(); }
		public void GetLocked(out int pVal) { throw new NotImplementedException(); }
		public void SetLocked(int newVal) { throw new NotImplementedException(); }
		public void GetTimelineNoRef(out IAMTimeline ppResult) { throw new NotImplementedException(); }
		public void GetGroupIBelongTo(out IAMTimelineGroup ppGroup) { throw new NotImplementedException(); }
		public void FixTimes(ref long pStart, ref long pStop) { throw new NotImplementedException(); }
		public void FixTimes2(ref double pStart, ref double pStop) { throw new NotImplementedException(); }
		public void GetSubObjectLoaded(out int pVal) { throw new NotImplementedException(); }
		public void SetTimelineType(TIMELINE_MAJOR_TYPE newVal) { throw new NotImplementedException(); }
		public void GetGenID(out int pVal) { throw new NotImplementedException(); }
		public void GetUserData(out byte pData, out int pSize) { throw new NotImplementedException(); }
		public void SetUserData(ref byte pData, int Size) { throw new NotImplementedException(); }
		public void GetDirtyRange(out long pStart, out long pStop) { throw new NotImplementedException(); }
		public void GetDirtyRange2(out double pStart, out double pStop) { throw new NotImplementedException(); }
		public void SetDirtyRange(long Start, long Stop) { throw new NotImplementedException(); }
		public void SetDirtyRange2(double Start, double Stop) { throw new NotImplementedException(); }
		public void ClearDirty() { throw new NotImplementedException(); }
		public void Remove() { throw new NotImplementedException(); }
		public void RemoveAll() { throw new NotImplementedException(); }
		public void GetEmbedDepth(out int pVal) { throw new NotImplementedException(); }
	}
}
