/*
 * Managed binding for a timeline track, which holds source clips placed in time. Sources are
 * added, walked in order or looked up at a time. Space can be inserted or zeroed, or everything
 * can be shifted from a start time. Long forms use 100-nanosecond units and double forms use
 * seconds.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    [ComImport, Guid("EAE58538-622E-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineTrack
    {
        void SrcAdd(IAMTimelineObj pSource);
        /// <summary>
        /// pInOut is both read and written, so a loop can feed each result back into the next call.
        /// </summary>
        void GetNextSrc(out IAMTimelineObj ppSrc, ref long pInOut);
        void GetNextSrc2(out IAMTimelineObj ppSrc, ref double pInOut);
        void MoveEverythingBy(long Start, long MoveBy);
        void MoveEverythingBy2(double Start, double MoveBy);
        void GetSourcesCount(out int pVal);
        void AreYouBlank(out int pVal);
        void GetSrcAtTime(out IAMTimelineObj ppSrc, long Time, int SearchDirection);
        void GetSrcAtTime2(out IAMTimelineObj ppSrc, double Time, int SearchDirection);
        void InsertSpace(long rtStart, long rtEnd);
        void InsertSpace2(double rtStart, double rtEnd);
        void ZeroBetween(long rtStart, long rtEnd);
        void ZeroBetween2(double rtStart, double rtEnd);
        void GetNextSrcEx(IAMTimelineObj pLast, out IAMTimelineObj ppNext);
    }
}
