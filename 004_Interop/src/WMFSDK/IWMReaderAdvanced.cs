/*
 * Managed binding for the reader's advanced controls: a user-driven clock, manual stream
 * selection, delivery of compressed stream samples, caller-side buffer allocation, statistics and
 * maximum sample sizes. These settings change which IWMReaderCallbackAdvanced methods the reader
 * calls, such as OnTime, OnStreamSample and the Allocate methods.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("96406BEA-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMReaderAdvanced
    {
        /// <summary>
        /// With a user-provided clock the reader delivers samples only up to the time given to
        /// DeliverTime.
        /// </summary>
        void SetUserProvidedClock([In, MarshalAs(UnmanagedType.Bool)] bool fUserClock);
        void GetUserProvidedClock([Out, MarshalAs(UnmanagedType.Bool)] out bool pfUserClock);
        void DeliverTime([In] ulong cnsTime);
        void SetManualStreamSelection([In, MarshalAs(UnmanagedType.Bool)] bool fSelection);
        void GetManualStreamSelection([Out, MarshalAs(UnmanagedType.Bool)] out bool pfSelection);
        /// <summary>
        /// cStreamCount gives the length of two parallel arrays, each passed by reference to its
        /// first element: the stream numbers and the selection for each.
        /// </summary>
        void SetStreamsSelected([In] ushort cStreamCount, [In] ref ushort pwStreamNumbers, [In] ref WMT_STREAM_SELECTION pSelections);
        void GetStreamSelected([In] ushort wStreamNum, [Out] out WMT_STREAM_SELECTION pSelection);
        void SetReceiveSelectionCallbacks([In, MarshalAs(UnmanagedType.Bool)] bool fGetCallbacks);
        void GetReceiveSelectionCallbacks([Out, MarshalAs(UnmanagedType.Bool)] out bool pfGetCallbacks);
        /// <summary>
        /// When this is on for a stream, that stream's compressed samples arrive through
        /// OnStreamSample instead of as decoded output.
        /// </summary>
        void SetReceiveStreamSamples([In] ushort wStreamNum, [In, MarshalAs(UnmanagedType.Bool)] bool fReceiveStreamSamples);
        void GetReceiveStreamSamples([In] ushort wStreamNum, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfReceiveStreamSamples);
        void SetAllocateForOutput([In] uint dwOutputNum, [In, MarshalAs(UnmanagedType.Bool)] bool fAllocate);
        void GetAllocateForOutput([In] uint dwOutputNum, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAllocate);
        void SetAllocateForStream([In] ushort wStreamNum, [In, MarshalAs(UnmanagedType.Bool)] bool fAllocate);
        void GetAllocateForStream([In] ushort dwSreamNum, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAllocate);
        /// <summary>
        /// Both pointers are raw and unmarshaled, so the caller must allocate and keep the
        /// structure alive for the call.
        /// </summary>
        void GetStatistics([In, Out] IntPtr pStatistics);
        void SetClientInfo([In] IntPtr pClientInfo);
        void GetMaxOutputSampleSize([In] uint dwOutput, [Out] out uint pcbMax);
        void GetMaxStreamSampleSize([In] ushort wStream, [Out] out uint pcbMax);
        void NotifyLateDelivery([In] ulong cnsLateness);
    }
}
