/*
 * Manages the virtual tracks of a composition: it inserts them, swaps them, counts them and
 * fetches them by index. It also walks nested layers of a given type.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// A composition holds virtual tracks; Priority -1 appends at the end, 0 inserts at the front.
    /// </summary>
    [ComImport, Guid("EAE58536-622E-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineComp
    {
        void VTrackInsBefore(IAMTimelineObj pVirtualTrack, int Priority);
        /// <summary>
        /// Swaps two tracks by their priority indexes, which changes their stacking order.
        /// </summary>
        void VTrackSwapPriorities(int VirtualTrackA, int VirtualTrackB);
        void VTrackGetCount(out int pVal);
        /// <summary>
        /// Which counts from 0 to one less than the count from VTrackGetCount.
        /// </summary>
        void GetVTrack(out IAMTimelineObj ppVirtualTrack, int Which);
        void GetCountOfType(out int pVal, out int pValWithComps, TIMELINE_MAJOR_TYPE MajorType);
        /// <summary>
        /// Counts layers through nested compositions as well, so WhichLayer can reach tracks that
        /// GetVTrack cannot.
        /// </summary>
        void GetRecursiveLayerOfType(out IAMTimelineObj ppVirtualTrack, int WhichLayer, TIMELINE_MAJOR_TYPE Type);
        void GetRecursiveLayerOfTypeI(out IAMTimelineObj ppVirtualTrack, ref int pWhichLayer, TIMELINE_MAJOR_TYPE Type);
        void GetNextVTrack(IAMTimelineObj pVirtualTrack, out IAMTimelineObj ppNextVirtualTrack);
    }
}
