/*
 * Managed binding for extra callbacks the reader makes when advanced options are on. These cover
 * compressed stream samples, clock ticks, stream selection changes and output format changes. They
 * also include requests for the implementer to allocate sample buffers for a stream or an output,
 * returning a buffer for cbBuffer bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("96406BEB-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMReaderCallbackAdvanced
    {
        void OnStreamSample([In] ushort wStreamNum, [In] ulong cnsSampleTime, [In] ulong cnsSampleDuration, [In] uint dwFlags, [In] INSSBuffer pSample, [In] IntPtr pvContext);
        void OnTime([In] ulong cnsCurrentTime, [In] IntPtr pvContext);
        void OnStreamSelection([In] ushort wStreamCount, [In] ref ushort pStreamNumbers, [In] ref WMT_STREAM_SELECTION pSelections, [In] IntPtr pvContext);
        void OnOutputPropsChanged([In] uint dwOutputNum, [In] ref _WMMediaType pMediaType, [In] IntPtr pvContext);
        void AllocateForStream([In] ushort wStreamNum, [In] uint cbBuffer, [Out] out INSSBuffer ppBuffer, [In] IntPtr pvContext);
        void AllocateForOutput([In] uint dwOutputNum, [In] uint cbBuffer, [Out] out INSSBuffer ppBuffer, [In] IntPtr pvContext);
    }
}
