// Stand-in for a qedit.dll source (DirectShow Editing Services, stubs/DirectShow): keeps the media
// file's name, the span taken from it (media times), frame rate, stretch mode and its effects.
using System;

namespace Interop.QEditLib
{
	public class AMTimelineSrc : AMTimelineObj, IAMTimelineSrc, IAMTimelineEffectable
	{
		private string mMediaName = "";
		private long mMediaStart;
		private long mMediaStop;
		private double mDefaultFPS;
		private RESIZEF mStretchMode = RESIZEF.RESIZEF_STRETCH;

		public void GetMediaTimes2(out double pStart, out double pStop)
		{
			pStart = (double)mMediaStart / 10000000;
			pStop = (double)mMediaStop / 10000000;
		}

		public void SetMediaTimes(long Start, long Stop)
		{
			mMediaStart = Start;
			mMediaStop = Stop;
		}

		public void GetMediaName(out string pVal)
		{
			pVal = mMediaName;
		}

		public void SetMediaName(string newVal)
		{
			mMediaName = newVal == null ? "" : newVal;
		}

		public double DefaultFPS
		{
			get { return mDefaultFPS; }
			set { mDefaultFPS = value; }
		}

		public RESIZEF StretchMode
		{
			get { return mStretchMode; }
			set { mStretchMode = value; }
		}

		/// <summary>
		/// The 100 ns GetMediaTimes, the seconds-based SetMediaTimes2 and the other members below
		/// throw NotImplementedException in this stub, unlike qedit.dll's source, which implements
		/// them.
		/// </summary>
		public void GetMediaTimes(out long pStart, out long pStop) { throw new NotImplementedException(); }
		public void SetMediaTimes2(double Start, double Stop) { throw new NotImplementedException(); }
		public void SetMediaLength(long Length) { throw new NotImplementedException(); }
		public void SetMediaLength2(double Length) { throw new NotImplementedException(); }
		public void GetMediaLength(out long pLength) { throw new NotImplementedException(); }
		public void GetMediaLength2(out double pLength) { throw new NotImplementedException(); }
		public void GetStreamNumber(out int pVal) { throw new NotImplementedException(); }
		public void SetStreamNumber(int Val) { throw new NotImplementedException(); }
		public void ModifyStopTime(long Stop) { throw new NotImplementedException(); }
		public void ModifyStopTime2(double Stop) { throw new NotImplementedException(); }
		public void FixMediaTimes(ref long pStart, ref long pStop) { throw new NotImplementedException(); }
		public void FixMediaTimes2(ref double pStart, ref double pStop) { throw new NotImplementedException(); }
		public void SpliceWithNext(IAMTimelineObj pNext) { throw new NotImplementedException(); }
		public void IsNormalRate(out int pVal) { throw new NotImplementedException(); }
	}
}
