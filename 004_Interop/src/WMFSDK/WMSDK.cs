/*
 * Declares COM interfaces and an enum for exchanging media type blobs, stream and connection
 * names, lists of mutually exclusive streams, sequential stream data and sample buffers with
 * native Windows Media objects. Every call passes straight through a wrapper the runtime builds.
 * The derived props interfaces repeat their base members first so that their vtable slots line up
 * with the native layout.
 */
#pragma warning disable CS1591
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("96406BCE-2B2B-11D3-B36B-00C04F6108FF")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMMediaProps
    {
        System.Guid Type
        {
            get;
        }
        /// <summary>
        /// pType is a raw pointer to the caller's buffer, and pcbType goes in and comes back, so
        /// the callee can read the buffer's capacity and report a byte count.
        /// </summary>
        unsafe void GetMediaType([Out] byte* pType, [In, Out] ref uint pcbType);

        unsafe void SetMediaType([In] byte* pType);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("96406BD7-2B2B-11D3-B36B-00C04F6108FF")]
    [ComImport]
    [TypeLibType((short)0)]
    public interface IWMOutputMediaProps : IWMMediaProps
    {
        /// <summary>
        /// A COM interface derived in .NET does not inherit its base's vtable slots. The three base
        /// members are therefore redeclared with new, in base order, ahead of the added methods;
        /// removing them would shift GetStreamGroupName onto the wrong native slot.
        /// </summary>
        new System.Guid Type
        {
            get;
        }
        new unsafe void GetMediaType([Out] byte* pType, [In, Out] ref uint pcbType);

        new unsafe void SetMediaType([In] byte* pType);

        /// <summary>
        /// SizeParamIndex = 1 makes the marshaller read the element count from pcchName after the
        /// call and copy that many chars back into pwszName. With a pcchName of 10, ten chars are
        /// copied.
        /// </summary>
        void GetStreamGroupName([Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszName, [In, Out] ref ushort pcchName);

        void GetConnectionName([Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszName, [In, Out] ref ushort pcchName);
    }

    [Guid("96406BD5-2B2B-11D3-B36B-00C04F6108FF")]
    [ComVisible(true)]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMInputMediaProps : IWMMediaProps
    {
        new System.Guid Type
        {
            get;
        }
        new unsafe void GetMediaType([Out] byte* pType, [In, Out] ref uint pcbType);

        new unsafe void SetMediaType([In] byte* pType);

        void GetConnectionName([Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszName, [In, Out] ref ushort pcchName);

        void GetGroupName([Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszName, [In, Out] ref ushort pcchName);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("96406BDE-2B2B-11D3-B36B-00C04F6108FF")]
    [ComImport]
    public interface IWMMutualExclusion
    {
        void GetStreams([Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] ushort[] pwStreamNumArray, [In, Out] ref ushort pcStreams);

        void AddStream([In] ushort wStreamNum);

        void RemoveStream([In] ushort wStreamNum);

        System.Guid Type
        {
            get;
        }
        void SetType([In] ref System.Guid guidType);
    }

    public enum DeinterlaceMode : int
    {
        WM_DM_NOTINTERLACED = 0,
        WM_DM_DEINTERLACE_NORMAL = 1,
        WM_DM_DEINTERLACE_HALFSIZE = 2,
        WM_DM_DEINTERLACE_HALFSIZEDOUBLERATE = 3,
        WM_DM_DEINTERLACE_INVERSETELECINE = 4,
        WM_DM_DEINTERLACE_VERTICALHALFSIZEDOUBLERATE = 5
    }

    [ComImport]
    [Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773D")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)0)]
    public interface ISequentialStream
    {
        /// <summary>
        /// Without PreserveSig, the native method's trailing out parameter becomes the uint return
        /// value, the byte count, and a failure code is thrown as an exception.
        /// </summary>
        uint Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb);

        uint Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb);
    }

    [ComImport]
    [Guid("E1CD3524-03D7-11D2-9EED-006097D2D7CF")]
    [ComVisible(true)]
    [TypeLibType((short)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INSSBuffer
    {
        int Length
        {
            get; set;
        }
        int MaxLength { get; }
        System.IntPtr Buffer { get; }
        /// <summary>
        /// The int returned is the native trailing out value, the length, and ppdwBuffer receives
        /// the pointer to the buffer's data.
        /// </summary>
        int GetBufferAndLength(out System.IntPtr ppdwBuffer);
    }
}
