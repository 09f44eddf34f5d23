// Stand-in for a qedit.dll timeline node (DirectShow Editing Services, stubs/DirectShow): keeps
// its type, start and stop (100 ns units), property setter, sub-object class id, user name and
// the timeline it was made by. Effects are plain nodes; the other types derive from it.
using System;
using System.Collections;

namespace Interop.QEditLib
{
	public class AMTimelineObj : IAMTimelineObj
	{
		private AMTimelineClass mTimeline;
		private TIMELINE_MAJOR_TYPE mType;
		protected long mStart;
		protected long mStop;
		private IPropertySetter mPropertySetter;
		private object mSubObject;
		private Guid mSubObjectGuid = Guid.Empty;
		private string mUserName = "";
		private int mUserID;
		private int mMuted;
		private int mLocked;

		internal AMTimelineObj(AMTimelineClass timeline, TIMELINE_MAJOR_TYPE type)
		{
			mTimeline = timeline;
			mType = type;
		}

		/// <summary>
		/// The node that holds this one (a composition, track, source or group), or null.
		/// </summary>
		internal AMTimelineObj Parent;

		/// <summary>
		/// Effects and transitions put on this node, in priority order (sources, tracks and
		/// compositions take them through IAMTimelineEffectable and IAMTimelineTransable).
		/// </summary>
		internal ArrayList Effects = new ArrayList();
		internal ArrayList Transitions = new ArrayList();

		/// <summary>
		/// Priority -1 (or past the end) appends.
		/// </summary>
		internal static void InsertAt(ArrayList list, AMTimelineObj parent, IAMTimelineObj child, int priority)
		{
			if (priority < 0 || priority > list.Count)
			{
				priority = list.Count;
			}
			list.Insert(priority, child);
			((AMTimelineObj)child).Parent = parent;
		}

		/// <summary>
		/// Transitions are kept in order of their start.
		/// </summary>
		internal void AddTransition(IAMTimelineObj trans)
		{
			long start, stop;
			trans.GetStartStop(out start, out stop);
			int at = 0;
			while (at < Transitions.Count)
			{
				long otherStart, otherStop;
				((IAMTimelineObj)Transitions[at]).GetStartStop(out otherStart, out otherStop);
				if (otherStart > start)
				{
					break;
				}
				at++;
			}
			InsertAt(Transitions, this, trans, at);
		}

		public virtual void GetStartStop(out long pStart, out long pStop)
		{
			pStart = mStart;
			pStop = mStop;
		}

		public void GetStartStop2(out double pStart, out double pStop)
		{
			long start, stop;
			GetStartStop(out start, out stop);
			pStart = (double)start / 10000000;
			pStop = (double)stop / 10000000;
		}

		public void SetStartStop(long Start, long Stop)
		{
			mStart = Start;
			mStop = Stop;
		}

		public void SetStartStop2(double Start, double Stop)
		{
			SetStartStop((long)(Start * 10000000), (long)(Stop * 10000000));
		}

		public IPropertySetter PropertySetter
		{
			get { return mPropertySetter; }
			set { mPropertySetter = value; }
		}

		public void GetSubObject(out object ppVal)
		{
			ppVal = mSubObject;
		}

		public void SetSubObject(object newVal)
		{
			mSubObject = newVal;
		}

		public void SetSubObjectGUID(Guid newVal)
		{
			mSubObjectGuid = newVal;
		}

		public void SetSubObjectGUIDB(string newVal)
		{
			mSubObjectGuid = new Guid(newVal);
		}

		public void GetSubObjectGUID(out Guid pVal)
		{
			pVal = mSubObjectGuid;
		}

		public void GetSubObjectGUIDB(out string pVal)
		{
			pVal = mSubObjectGuid.ToString("B").ToUpper();
		}

		public void GetTimelineType(out TIMELINE_MAJOR_TYPE pVal)
		{
			pVal = mType;
		}

		public void GetUserID(out int pVal)
		{
			pVal = mUserID;
		}

		public void SetUserID(int newVal)
		{
			mUserID = newVal;
		}

		public void GetUserName(out string pVal)
		{
			pVal = mUserName;
		}

		public void SetUserName(string newVal)
		{
			mUserName = newVal == null ? "" : newVal;
		}

		public void GetMuted(out int pVal)
		{
			pVal = mMuted;
		}

		public void SetMuted(int newVal)
		{
			mMuted = newVal;
		}

		public void GetLocked(out int pVal)
		{
			pVal = mLocked;
		}

		public void SetLocked(int newVal)
		{
			mLocked = newVal;
		}

		public void GetTimelineNoRef(out IAMTimeline ppResult)
		{
			ppResult = mTimeline;
		}

		public void GetGroupIBelongTo(out IAMTimelineGroup ppGroup)
		{
			AMTimelineObj node = this;
			while (node != null && !(node is AMTimelineGroup))
			{
				node = node.Parent;
			}
			ppGroup = (AMTimelineGroup)node;
		}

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
