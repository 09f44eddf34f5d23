/*
 * Managed binding for the second version of the writer's advanced interface, adding per-input
 * settings. COM interop gives a derived interface no base slots, so every IWMWriterAdvanced member
 * is redeclared with new, in base order, before GetInputSetting and SetInputSetting. Moving any of
 * these lines would make calls land on the wrong native slot.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("962DC1EC-C046-4DB8-9CC7-26CEAE500817")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMWriterAdvanced2 : IWMWriterAdvanced
    {
        new uint SinkCount { get; }
        new IWMWriterSink GetSink([In] uint dwSinkNum);
        new void AddSink([In] IWMWriterSink pSink);
        new void RemoveSink([In] IWMWriterSink pSink);
        new void WriteStreamSample([In] ushort wStreamNum, [In] ulong cnsSampleTime, [In] uint msSampleSendTime, [In] ulong cnsSampleDuration, [In] uint dwFlags, [In] INSSBuffer pSample);
        new void SetLiveSource([In, MarshalAs(UnmanagedType.Bool)] bool fIsLiveSource);
        new void IsRealTime([Out, MarshalAs(UnmanagedType.Bool)] out bool pfRealTime);
        new void GetWriterTime([Out] out ulong pcnsCurrentTime);
        new void GetStatistics([In] ushort wStreamNum, [Out] out _WMWriterStatistics pStats);
        new void SetSyncTolerance([In] uint msWindow);
        new void GetSyncTolerance([Out] out uint pmsWindow);

        /// <summary>
        /// pcbLength holds the buffer size going in and the value size coming out. A null pValue
        /// asks for the size first.
        /// </summary>
        void GetInputSetting([In] uint dwInputNum, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [Out] out WMT_ATTR_DATATYPE pType, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] pValue, [In, Out] ref ushort pcbLength);
        /// <summary>
        /// pValue is the first byte of a value of cbLength bytes, passed by address.
        /// </summary>
        void SetInputSetting([In] uint dwInputNum, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [In] WMT_ATTR_DATATYPE Type, [In] ref byte pValue, [In] ushort cbLength);
    }
}
