// Stand-in for a qedit.dll source (DirectShow Editing Services, stubs/DirectShow): keeps the media
// file's name, the span taken from it (media times), its length, frame rate, stretch mode, stream
// number and its effects.
using System;

namespace Interop.QEditLib
{
	public class AMTimelineSrc : AMTimelineObj, IAMTimelineSrc, IAMTimelineEffectable
	{
		private string mMediaName = "";
		private long mMediaStart;
		private long mMediaStop;
		private long mMediaLength;
		private int mStreamNumber;
		private double mDefaultFPS;
		private RESIZEF mStretchMode = RESIZEF.RESIZEF_STRETCH;

		internal AMTimelineSrc(AMTimelineClass timeline) : base(timeline, TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_SOURCE)
		{
		}

		public void GetMediaTimes(out long pStart, out long pStop)
		{
			pStart = mMediaStart;
			pStop = mMediaStop;
		}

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

		public void SetMediaTimes2(double Start, double Stop)
		{
			SetMediaTimes((long)(Start * 10000000), (long)(Stop * 10000000));
		}

		public void SetMediaLength(long Length)
		{
			mMediaLength = Length;
		}

		public void SetMediaLength2(double Length)
		{
			mMediaLength = (long)(Length * 10000000);
		}

		public void GetMediaLength(out long pLength)
		{
			pLength = mMediaLength;
		}

		public void GetMediaLength2(out double pLength)
		{
			pLength = (double)mMediaLength / 10000000;
		}

		public void GetMediaName(out string pVal)
		{
			pVal = mMediaName;
		}

		public void SetMediaName(string newVal)
		{
			mMediaName = newVal == null ? "" : newVal;
		}

		public void GetStreamNumber(out int pVal)
		{
			pVal = mStreamNumber;
		}

		public void SetStreamNumber(int Val)
		{
			mStreamNumber = Val;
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

		public void ModifyStopTime(long Stop) { throw new NotImplementedException(); }
		public void ModifyStopTime2(double Stop) { throw new NotImplementedException(); }
		public void FixMediaTimes(ref long pStart, ref long pStop) { throw new NotImplementedException(); }
		public void FixMediaTimes2(ref double pStart, ref double pStop) { throw new NotImplementedException(); }
		public void SpliceWithNext(IAMTimelineObj pNext) { throw new NotImplementedException(); }
		public void IsNormalRate(out int pVal) { throw new NotImplementedException(); }
		public void EffectSwapPriorities(int PriorityA, int PriorityB) { throw new NotImplementedException(); }
	}
}
