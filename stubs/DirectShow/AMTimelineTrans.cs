// Stand-in for a qedit.dll transition (DirectShow Editing Services, stubs/DirectShow): keeps
// whether its inputs are swapped.
using System;

namespace Interop.QEditLib
{
	/// <summary>
	/// Keeps only the swap flag; every cut-point and cuts-only call throws, where DES stores them.
	/// </summary>
	public class AMTimelineTrans : AMTimelineObj, IAMTimelineTrans
	{
		private bool mSwapInputs;

		public bool SwapInputs
		{
			get { return mSwapInputs; }
			set { mSwapInputs = value; }
		}

		public void GetCutPoint(out long pTLTime) { throw new NotImplementedException(); }
		public void GetCutPoint2(out double pTLTime) { throw new NotImplementedException(); }
		public void SetCutPoint(long TLTime) { throw new NotImplementedException(); }
		public void SetCutPoint2(double TLTime) { throw new NotImplementedException(); }
		public void GetCutsOnly(out int pVal) { throw new NotImplementedException(); }
		public void SetCutsOnly(int Val) { throw new NotImplementedException(); }
	}
}
