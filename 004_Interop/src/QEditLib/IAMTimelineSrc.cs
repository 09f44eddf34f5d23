/*
 * Managed binding for a timeline source clip. Besides the timeline start and stop on
 * IAMTimelineObj, it holds the range of the underlying media that plays, the media length, the
 * media name and the stream number. Paired methods take 100-nanosecond longs or double seconds.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    [ComImport, Guid("78530B79-61F9-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineSrc
    {
        void GetMediaTimes(out long pStart, out long pStop);
        void GetMediaTimes2(out double pStart, out double pStop);
        void ModifyStopTime(long Stop);
        void ModifyStopTime2(double Stop);
        void FixMediaTimes(ref long pStart, ref long pStop);
        void FixMediaTimes2(ref double pStart, ref double pStop);
        void SetMediaTimes(long Start, long Stop);
        void SetMediaTimes2(double Start, double Stop);
        void SetMediaLength(long Length);
        void SetMediaLength2(double Length);
        void GetMediaLength(out long pLength);
        void GetMediaLength2(out double pLength);
        void GetMediaName([MarshalAs(UnmanagedType.BStr)] out string pVal);
        void SetMediaName([MarshalAs(UnmanagedType.BStr)] string newVal);
        void SpliceWithNext(IAMTimelineObj pNext);
        void GetStreamNumber(out int pVal);
        void SetStreamNumber(int Val);
        void IsNormalRate(out int pVal);
        /// <summary>
        /// Each property spans a getter and a setter vtable slot, getter first, so neither accessor
        /// may be reordered.
        /// </summary>
        double DefaultFPS { get; set; }
        RESIZEF StretchMode { get; set; }
    }
}
