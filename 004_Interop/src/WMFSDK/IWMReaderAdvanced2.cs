/*
 * Managed binding for the second version of the reader's advanced interface. COM interop gives a
 * derived interface no slots from its base, so every IWMReaderAdvanced method is declared again
 * with new before the added ones. The added methods cover play mode, buffering, download and
 * save-as progress, protocol name, starting at a marker, per-output settings, preroll, client-id
 * logging and opening from a stream.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("AE14A945-B90C-4D0D-9127-80D665F7D73E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMReaderAdvanced2 : IWMReaderAdvanced
    {
        /// <summary>
        /// These redeclarations must keep exactly the base order. A moved line would call the wrong
        /// native slot, and every later method would shift.
        /// </summary>
        new void SetUserProvidedClock([In, MarshalAs(UnmanagedType.Bool)] bool fUserClock);
        new void GetUserProvidedClock([Out, MarshalAs(UnmanagedType.Bool)] out bool pfUserClock);
        new void DeliverTime([In] ulong cnsTime);
        new void SetManualStreamSelection([In, MarshalAs(UnmanagedType.Bool)] bool fSelection);
        new void GetManualStreamSelection([Out, MarshalAs(UnmanagedType.Bool)] out bool pfSelection);
        new void SetStreamsSelected([In] ushort cStreamCount, [In] ref ushort pwStreamNumbers, [In] ref WMT_STREAM_SELECTION pSelections);
        new void GetStreamSelected([In] ushort wStreamNum, [Out] out WMT_STREAM_SELECTION pSelection);
        new void SetReceiveSelectionCallbacks([In, MarshalAs(UnmanagedType.Bool)] bool fGetCallbacks);
        new void GetReceiveSelectionCallbacks([Out, MarshalAs(UnmanagedType.Bool)] out bool pfGetCallbacks);
        new void SetReceiveStreamSamples([In] ushort wStreamNum, [In, MarshalAs(UnmanagedType.Bool)] bool fReceiveStreamSamples);
        new void GetReceiveStreamSamples([In] ushort wStreamNum, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfReceiveStreamSamples);
        new void SetAllocateForOutput([In] uint dwOutputNum, [In, MarshalAs(UnmanagedType.Bool)] bool fAllocate);
        new void GetAllocateForOutput([In] uint dwOutputNum, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAllocate);
        new void SetAllocateForStream([In] ushort wStreamNum, [In, MarshalAs(UnmanagedType.Bool)] bool fAllocate);
        new void GetAllocateForStream([In] ushort dwSreamNum, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAllocate);
        new void GetStatistics([In, Out] IntPtr pStatistics);
        new void SetClientInfo([In] IntPtr pClientInfo);
        new void GetMaxOutputSampleSize([In] uint dwOutput, [Out] out uint pcbMax);
        new void GetMaxStreamSampleSize([In] ushort wStream, [Out] out uint pcbMax);
        new void NotifyLateDelivery([In] ulong cnsLateness);

        /// <summary>
        /// The added methods start here, after the last base slot.
        /// </summary>
        void SetPlayMode([In] WMT_PLAY_MODE Mode);
        void GetPlayMode([Out] out WMT_PLAY_MODE pMode);
        /// <summary>
        /// Reports buffering progress as a percent and as a time in 100-nanosecond units.
        /// </summary>
        void GetBufferProgress([Out] out uint pdwPercent, [Out] out ulong pcnsBuffering);
        void GetDownloadProgress([Out] out uint pdwPercent, [Out] out ulong pqwBytesDownloaded, [Out] out ulong pcnsDownload);
        void GetSaveAsProgress([Out] out uint pdwPercent);
        void SaveFileAs([In, MarshalAs(UnmanagedType.LPWStr)] string pwszFilename);
        /// <summary>
        /// The protocol name comes back through a caller buffer. A null array first returns the
        /// needed length in pcchProtocol.
        /// </summary>
        void GetProtocolName([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszProtocol, [In, Out] ref uint pcchProtocol);
        /// <summary>
        /// Starts playback at the marker with this index, with duration, rate and context as in
        /// IWMReader.Start.
        /// </summary>
        void StartAtMarker([In] ushort wMarkerIndex, [In] ulong cnsDuration, [In] float fRate, [In] IntPtr pvContext);
        /// <summary>
        /// Uses the same size-in, size-out buffer pattern as the header attributes, with settings
        /// kept separately for each output number.
        /// </summary>
        void GetOutputSetting([In] uint dwOutputNum, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [Out] out WMT_ATTR_DATATYPE pType, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] pValue, [In, Out] ref ushort pcbLength);
        /// <summary>
        /// cbLength is the byte count of pValue, and Type tells how those bytes are read.
        /// </summary>
        void SetOutputSetting([In] uint dwOutputNum, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [In] WMT_ATTR_DATATYPE Type, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] pValue, [In] ushort cbLength);
        /// <summary>
        /// Takes the same start, duration and rate as Start.
        /// </summary>
        void Preroll([In] ulong cnsStart, [In] ulong cnsDuration, [In] float fRate);
        void SetLogClientID([In, MarshalAs(UnmanagedType.Bool)] bool fLogClientID);
        void GetLogClientID([Out, MarshalAs(UnmanagedType.Bool)] out bool pfLogClientID);
        void StopBuffering();
        /// <summary>
        /// Opens the content through a caller-supplied IStream instead of a URL.
        /// </summary>
        void OpenStream([In] IStream pStream, [In] IWMReaderCallback pCallback, [In] IntPtr pvContext);
    }
}
