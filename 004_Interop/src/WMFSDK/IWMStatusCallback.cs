using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("6D7CDC70-9888-11D3-8EDC-00C04F6109CF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMStatusCallback
    {
        /// <summary>
        /// pValue points at a value of type dwType that is valid only during the call.
        /// </summary>
        unsafe void OnStatus([In] WMT_STATUS Status, [In] int hr, [In] WMT_ATTR_DATATYPE dwType, [In] byte* pValue, [In] IntPtr pvContext);
    }
}
