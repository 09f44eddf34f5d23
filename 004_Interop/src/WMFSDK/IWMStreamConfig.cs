/*
 * Managed binding for one stream's configuration in a profile: its major type, number, name,
 * connection name, bit rate and buffer window. Each property maps to a getter and a setter slot,
 * getter first.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("96406BDC-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMStreamConfig
    {
        Guid StreamType { get; }
        ushort StreamNumber { get; set; }
        /// <summary>
        /// Call with a null array to get the length (with the terminator) in pcchStreamName.
        /// </summary>
        void GetStreamName([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszStreamName, [In, Out] ref ushort pcchStreamName);
        void SetStreamName([In, MarshalAs(UnmanagedType.LPWStr)] string pwszStreamName);
        /// <summary>
        /// Uses the same null-array length query as GetStreamName.
        /// </summary>
        void GetConnectionName([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszInputName, [In, Out] ref ushort pcchInputName);
        void SetConnectionName([In, MarshalAs(UnmanagedType.LPWStr)] string pwszInputName);
        uint Bitrate { get; set; }
        uint BufferWindow { get; set; }
    }
}
