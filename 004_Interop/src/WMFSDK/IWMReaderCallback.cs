using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    /// <summary>
    /// The reader's callback; OnStatus is declared again first because COM interop does not carry
    /// the base interface's slot over.
    /// </summary>
    [ComImport]
    [Guid("96406BD8-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMReaderCallback : IWMStatusCallback
    {
        new unsafe void OnStatus([In] WMT_STATUS Status, [In] int hr, [In] WMT_ATTR_DATATYPE dwType, [In] byte* pValue, [In] IntPtr pvContext);
        /// <summary>
        /// Sample times are in 100-nanosecond units.
        /// </summary>
        void OnSample([In] uint dwOutputNum, [In] ulong cnsSampleTime, [In] ulong cnsSampleDuration, [In] WM_SF dwFlags, [In] INSSBuffer pSample, [In] IntPtr pvContext);
    }
}
