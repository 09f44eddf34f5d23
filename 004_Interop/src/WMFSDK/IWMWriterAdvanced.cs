/*
 * Managed binding for the writer's advanced controls. It manages the sinks that receive written
 * output and writes samples by stream number. It also marks a source as live, and reports writer
 * time, per-stream statistics and a sync tolerance in milliseconds.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("96406BE3-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMWriterAdvanced
    {
        uint SinkCount { get; }
        IWMWriterSink GetSink([In] uint dwSinkNum);
        void AddSink([In] IWMWriterSink pSink);
        void RemoveSink([In] IWMWriterSink pSink);
        /// <summary>
        /// Two time units meet here: cns values are in 100-nanosecond units, while msSampleSendTime
        /// is in milliseconds.
        /// </summary>
        void WriteStreamSample([In] ushort wStreamNum, [In] ulong cnsSampleTime, [In] uint msSampleSendTime, [In] ulong cnsSampleDuration, [In] uint dwFlags, [In] INSSBuffer pSample);
        void SetLiveSource([In, MarshalAs(UnmanagedType.Bool)] bool fIsLiveSource);
        void IsRealTime([Out, MarshalAs(UnmanagedType.Bool)] out bool pfRealTime);
        void GetWriterTime([Out] out ulong pcnsCurrentTime);
        void GetStatistics([In] ushort wStreamNum, [Out] out _WMWriterStatistics pStats);
        void SetSyncTolerance([In] uint msWindow);
        void GetSyncTolerance([Out] out uint pmsWindow);
    }
}
