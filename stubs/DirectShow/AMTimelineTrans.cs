// Stand-in for a qedit.dll transition (DirectShow Editing Services, stubs/DirectShow): keeps its
// cut point, whether its inputs are swapped and whether it only cuts.
using System;

namespace Interop.QEditLib
{
	public class AMTimelineTrans : AMTimelineObj, IAMTimelineTrans
	{
		private long mCutPoint;
		private bool mSwapInputs;
		private int mCutsOnly;

		internal AMTimelineTrans(AMTimelineClass timeline) : base(timeline, TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_TRANSITION)
		{
		}

		public void GetCutPoint(out long pTLTime)
		{
			pTLTime = mCutPoint;
		}

		public void GetCutPoint2(out double pTLTime)
		{
			pTLTime = (double)mCutPoint / 10000000;
		}

		public void SetCutPoint(long TLTime)
		{
			mCutPoint = TLTime;
		}

		public void SetCutPoint2(double TLTime)
		{
			mCutPoint = (long)(TLTime * 10000000);
		}

		public bool SwapInputs
		{
			get { return mSwapInputs; }
			set { mSwapInputs = value; }
		}

		public void GetCutsOnly(out int pVal)
		{
			pVal = mCutsOnly;
		}

		public void SetCutsOnly(int Val)
		{
			mCutsOnly = Val;
		}
	}
}
