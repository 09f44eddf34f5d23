// Stand-in for qedit.dll's timeline (DirectShow Editing Services, stubs/DirectShow): makes the
// empty nodes (groups, compositions, tracks, sources, transitions, effects) and keeps the groups;
// its length is the end of the longest group.
using System;
using System.Collections;

namespace Interop.QEditLib
{
	public class AMTimelineClass : IAMTimeline
	{
		private ArrayList mGroups = new ArrayList();

		public void CreateEmptyNode(out IAMTimelineObj ppObj, TIMELINE_MAJOR_TYPE Type)
		{
			switch (Type)
			{
			case TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_GROUP:
				ppObj = new AMTimelineGroup();
				break;
			case TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_COMPOSITE:
				ppObj = new AMTimelineComp();
				break;
			case TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRACK:
				ppObj = new AMTimelineTrack();
				break;
			case TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_SOURCE:
				ppObj = new AMTimelineSrc();
				break;
			case TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRANSITION:
				ppObj = new AMTimelineTrans();
				break;
			case TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_EFFECT:
				ppObj = new AMTimelineObj();
				break;
			default:
				throw new ArgumentException("unknown timeline object type", "Type");
			}
		}

		public void AddGroup(IAMTimelineObj pGroup)
		{
			if (!(pGroup is AMTimelineGroup))
			{
				throw new ArgumentException("not a group", "pGroup");
			}
			mGroups.Add(pGroup);
		}

		public void GetGroup(out IAMTimelineObj ppGroup, int WhichGroup)
		{
			ppGroup = (IAMTimelineObj)mGroups[WhichGroup];
		}

		public int GroupCount
		{
			get { return mGroups.Count; }
		}

		public void ClearAllGroups()
		{
			mGroups.Clear();
		}

		public void GetDuration(out long pDuration)
		{
			pDuration = 0;
			foreach (AMTimelineGroup group in mGroups)
			{
				long start, stop;
				group.GetStartStop(out start, out stop);
				pDuration = Math.Max(pDuration, stop);
			}
		}

		public double Duration2
		{
			get
			{
				long duration;
				GetDuration(out duration);
				return (double)duration / 10000000;
			}
		}

		/// <summary>
		/// The groups in order, for the XML writer (Xml2DexClass).
		/// </summary>
		internal ArrayList Groups
		{
			get { return mGroups; }
		}

		/// <summary>
		/// These members throw NotImplementedException in this stub, while the qedit.dll timeline
		/// implements them.
		/// </summary>
		public void RemGroupFromList(IAMTimelineObj pGroup) { throw new NotImplementedException(); }
		public void SetDefaultFPS(double FPS) { throw new NotImplementedException(); }
		public void GetDefaultFPS(out double pFPS) { throw new NotImplementedException(); }
		public void GetInsertMode(out int pMode) { throw new NotImplementedException(); }
		public void SetInsertMode(int Mode) { throw new NotImplementedException(); }
		public void EnableTransitions(int fEnabled) { throw new NotImplementedException(); }
		public void TransitionsEnabled(out int pfEnabled) { throw new NotImplementedException(); }
		public void EnableEffects(int fEnabled) { throw new NotImplementedException(); }
		public void EffectsEnabled(out int pfEnabled) { throw new NotImplementedException(); }
		public void SetInterestRange(long Start, long Stop) { throw new NotImplementedException(); }
		public void IsDirty(out int pDirty) { throw new NotImplementedException(); }
		public void GetDirtyRange(out long pStart, out long pStop) { throw new NotImplementedException(); }
		public void GetCountOfType(int Group, out int pVal, out int pValWithComps, TIMELINE_MAJOR_TYPE MajorType) { throw new NotImplementedException(); }
		public void ValidateSourceNames(int ValidateFlags, IMediaLocator pOverride, int NotifyEventHandle) { throw new NotImplementedException(); }
		public void SetDefaultTransition(ref Guid pGuid) { throw new NotImplementedException(); }
		public void GetDefaultTransition(out Guid pGuid) { throw new NotImplementedException(); }
		public void SetDefaultEffect(ref Guid pGuid) { throw new NotImplementedException(); }
		public void GetDefaultEffect(out Guid pGuid) { throw new NotImplementedException(); }
		public void SetDefaultTransitionB(string pGuid) { throw new NotImplementedException(); }
		public void GetDefaultTransitionB(out string pGuid) { throw new NotImplementedException(); }
		public void SetDefaultEffectB(string pGuid) { throw new NotImplementedException(); }
		public void GetDefaultEffectB(out string pGuid) { throw new NotImplementedException(); }
	}
}
