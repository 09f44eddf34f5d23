/*
 * Managed binding for a Windows Media file header. It reads and writes attributes by index or
 * name, and it lists, adds and removes markers and scripts, each with a time in 100-nanosecond
 * units. Variable-length results go into caller buffers whose sizes are passed by reference, so a
 * read is usually a size query followed by a fill call.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    /// <summary>
    /// Attributes (metadata) of a file; stream number 0 means the whole file.
    /// </summary>
    [ComImport]
    [Guid("96406BDA-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMHeaderInfo
    {
        /// <summary>
        /// The count arrives as the return value, mapped from the COM out parameter. A failing
        /// HRESULT throws instead.
        /// </summary>
        uint GetAttributeCount([In] ushort wStreamNum);
        /// <summary>
        /// Call with null arrays first to read the name length and value size, then again with
        /// buffers of those sizes.
        /// </summary>
        void GetAttributeByIndex([In] ushort wIndex, [In, Out] ref ushort pwStreamNum, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] char[] pwszName, [In, Out] ref ushort pcchNameLen, [Out] out WMT_ATTR_DATATYPE pType, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 6)] byte[] pValue, [In, Out] ref ushort pcbLength);
        /// <summary>
        /// pcbLength is the buffer size going in and the value size coming out. Pass a null pValue
        /// first to learn the size.
        /// </summary>
        void GetAttributeByName([In, Out] ref ushort pwStreamNum, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [Out] out WMT_ATTR_DATATYPE pType, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] pValue, [In, Out] ref ushort pcbLength);
        void SetAttribute([In] ushort wStreamNum, [In, MarshalAs(UnmanagedType.LPWStr)] string pszName, [In] WMT_ATTR_DATATYPE Type, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] pValue, [In] ushort cbLength);
        ushort GetMarkerCount();
        /// <summary>
        /// Marker names use the same two-call pattern. A null array returns the needed length in
        /// pcchMarkerNameLen.
        /// </summary>
        void GetMarker([In] ushort wIndex, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] char[] pwszMarkerName, [In, Out] ref ushort pcchMarkerNameLen, [Out] out ulong pcnsMarkerTime);
        void AddMarker([In, MarshalAs(UnmanagedType.LPWStr)] string pwszMarkerName, [In] ulong cnsMarkerTime);
        void RemoveMarker([In] ushort wIndex);
        ushort GetScriptCount();
        /// <summary>
        /// Type and command each have their own buffer and length, and both follow the same
        /// size-query-then-fill pattern.
        /// </summary>
        void GetScript([In] ushort wIndex, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] char[] pwszType, [In, Out] ref ushort pcchTypeLen, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] char[] pwszCommand, [In, Out] ref ushort pcchCommandLen, [Out] out ulong pcnsScriptTime);
        void AddScript([In, MarshalAs(UnmanagedType.LPWStr)] string pwszType, [In, MarshalAs(UnmanagedType.LPWStr)] string pwszCommand, [In] ulong cnsScriptTime);
        void RemoveScript([In] ushort wIndex);
    }
}
