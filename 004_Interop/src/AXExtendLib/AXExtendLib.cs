/*
 * Declares managed views of COM interfaces, structures and enumerations so that .NET code can call
 * native media and COM services through runtime-callable wrappers. Each interface is called
 * through its vtable, so the order of its methods, not their names, decides which native function
 * a call reaches; reordering or inserting members shifts every later slot. Structs cross the
 * boundary in sequential field order, or at explicit offsets where they overlay storage. Several
 * enums repeat the same numbers under a flagged and an unflagged name, so a value of one can be
 * cast to the other unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// Running object table: Register hands back a cookie in pdwRegister that Revoke and
    /// NoteChangeTime later take. The methods return void, so a failing HRESULT surfaces as an
    /// exception, and success codes such as S_FALSE from IsRunning return normally and cannot be
    /// told apart from S_OK.
    /// </summary>
    [ComImport]
    [Guid("00000010-0000-0000-C000-000000000046")]
    [TypeLibType((short)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRunningObjectTable
    {
        void Register(uint grfFlags, [MarshalAs(UnmanagedType.IUnknown)] object punkObject, IMoniker pmkObjectName, out uint pdwRegister);
        void Revoke(uint dwRegister);
        void IsRunning(IMoniker pmkObjectName);
        void GetObject(IMoniker pmkObjectName, [MarshalAs(UnmanagedType.IUnknown)] out object ppunkObject);
        void NoteChangeTime(uint dwRegister, [In] ref FILETIME pfiletime);
        void GetTimeOfLastChange(IMoniker pmkObjectName, out FILETIME pfiletime);
        /// <summary>
        /// Declared as a property, it still occupies the next vtable slot after
        /// GetTimeOfLastChange, so it must stay last.
        /// </summary>
        IEnumMoniker EnumRunning { get; }
    }

    [ComImport]
    [Guid("36B73883-C2C8-11CF-8B46-00805F6CEF60")]
    [TypeLibType((short)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISeekingPassThru
    {
        /// <summary>
        /// bSupportRendering is an int used as a Win32 BOOL, where any nonzero value is true,
        /// unlike OABool below.
        /// </summary>
        void Init(int bSupportRendering, IPin pPin);
    }

    [ComImport]
    [Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773D")]
    [TypeLibType((short)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISequentialStream
    {
        /// <summary>
        /// cb is the byte count requested; the count actually moved comes back in pcbRead or
        /// pcbWritten and may be smaller.
        /// </summary>
        void RemoteRead(out byte pv, uint cb, out uint pcbRead);
        void RemoteWrite([In] ref byte pv, uint cb, out uint pcbWritten);
    }

    /// <summary>
    /// Inside this namespace the name binds to this interface rather than System.IServiceProvider,
    /// because types declared in the enclosing namespace take precedence over those imported by
    /// using.
    /// </summary>
    [ComImport]
    [Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServiceProvider
    {
        /// <summary>
        /// The returned interface pointer arrives as an object wrapper that the caller casts to the
        /// interface named by riid; a failing HRESULT throws instead.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        object QueryService(ref Guid guidService, ref Guid riid);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)0)]
    [Guid("56A868BF-0AD4-11CE-B03A-0020AF0BA770")]
    public interface IStreamBuilder
    {
        /// <summary>
        /// Render and Backout take the same pin and graph.
        /// </summary>
        void Render(IPin ppinOut, IGraphBuilder pGraph);
        void Backout(IPin ppinOut, IGraphBuilder pGraph);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)0)]
    [Guid("E46A9787-2B71-444D-A4B5-1FAB7B708D6A")]
    public interface IVideoFrameStep
    {
        /// <summary>
        /// bMultiple in CanStep is a Win32 BOOL int; a failing HRESULT from any of these methods
        /// throws.
        /// </summary>
        void Step(uint dwFrames, [MarshalAs(UnmanagedType.IUnknown)] object pStepObject);
        void CanStep(int bMultiple, [MarshalAs(UnmanagedType.IUnknown)] object pStepObject);
        void CancelStep();
    }

    /// <summary>
    /// Dual interface, so its slots follow those of IDispatch; every method keeps PreserveSig and
    /// returns the raw HRESULT, which the caller must check itself because nothing is thrown.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("56a868b4-0ad4-11ce-b03a-0020af0ba770")]
    public interface IVideoWindow
    {
        /// <summary>
        /// Strings are passed as BSTRs, so the native side allocates the one returned by
        /// get_Caption and the marshaler frees it after copying.
        /// </summary>
        [PreserveSig]
        int put_Caption([In] [MarshalAs(UnmanagedType.BStr)] string caption);
        [PreserveSig]
        int get_Caption([MarshalAs(UnmanagedType.BStr)] out string caption);
        [PreserveSig]
        int put_WindowStyle([In] WindowStyle windowStyle);
        [PreserveSig]
        int get_WindowStyle(out WindowStyle windowStyle);
        [PreserveSig]
        int put_WindowStyleEx([In] WindowStyleEx windowStyleEx);
        [PreserveSig]
        int get_WindowStyleEx(out WindowStyleEx windowStyleEx);
        /// <summary>
        /// OABool is sent as a 32-bit value, so True travels as -1 with all bits set rather than 1.
        /// </summary>
        [PreserveSig]
        int put_AutoShow([In] OABool autoShow);
        [PreserveSig]
        int get_AutoShow(out OABool autoShow);
        [PreserveSig]
        int put_WindowState([In] WindowState windowState);
        [PreserveSig]
        int get_WindowState(out WindowState windowState);
        [PreserveSig]
        int put_BackgroundPalette([In] OABool backgroundPalette);
        [PreserveSig]
        int get_BackgroundPalette(out OABool backgroundPalette);
        [PreserveSig]
        int put_Visible([In] OABool visible);
        [PreserveSig]
        int get_Visible(out OABool visible);
        [PreserveSig]
        int put_Left([In] int left);
        [PreserveSig]
        int get_Left(out int left);
        [PreserveSig]
        int put_Width([In] int width);
        [PreserveSig]
        int get_Width(out int width);
        [PreserveSig]
        int put_Top([In] int top);
        [PreserveSig]
        int get_Top(out int top);
        [PreserveSig]
        int put_Height([In] int height);
        [PreserveSig]
        int get_Height(out int height);
        /// <summary>
        /// Window handles are IntPtr, so they keep their full width in a 64-bit process.
        /// </summary>
        [PreserveSig]
        int put_Owner([In] IntPtr owner);
        [PreserveSig]
        int get_Owner(out IntPtr owner);
        [PreserveSig]
        int put_MessageDrain([In] IntPtr drain);
        [PreserveSig]
        int get_MessageDrain(out IntPtr drain);
        /// <summary>
        /// Here the getter precedes the setter, unlike the pairs above; this order fixes their
        /// slots and must be kept.
        /// </summary>
        [PreserveSig]
        int get_BorderColor(out int color);
        [PreserveSig]
        int put_BorderColor([In] int color);
        [PreserveSig]
        int get_FullScreenMode(out OABool fullScreenMode);
        [PreserveSig]
        int put_FullScreenMode([In] OABool fullScreenMode);
        [PreserveSig]
        int SetWindowForeground([In] OABool focus);
        /// <summary>
        /// The wParam and lParam parameters are pointer-sized, so they carry full message values
        /// in a 64-bit process.
        /// </summary>
        [PreserveSig]
        int NotifyOwnerMessage([In] IntPtr hwnd, [In] int msg, [In] IntPtr wParam, [In] IntPtr lParam);
        [PreserveSig]
        int SetWindowPosition([In] int left, [In] int top, [In] int width, [In] int height);
        [PreserveSig]
        int GetWindowPosition(out int left, out int top, out int width, out int height);
        [PreserveSig]
        int GetMinIdealImageSize(out int width, out int height);
        [PreserveSig]
        int GetMaxIdealImageSize(out int width, out int height);
        [PreserveSig]
        int GetRestorePosition(out int left, out int top, out int width, out int height);
        [PreserveSig]
        int HideCursor([In] OABool hideCursor);
        [PreserveSig]
        int IsCursorHidden(out OABool hideCursor);
    }

    /// <summary>
    /// TypeLibType((short)0) sets no type-library flags; the same attribute recurs on most
    /// declarations below.
    /// </summary>
    [TypeLibType((short)0)]
    public enum InterleavingMode : int
    {
        INTERLEAVE_NONE = 0,
        INTERLEAVE_CAPTURE = 1,
        INTERLEAVE_FULL = 2,
        INTERLEAVE_NONE_BUFFERED = 3,
    }

    /// <summary>
    /// None and NoNotify can be combined, though with only one nonzero bit the result is either 0
    /// or 1.
    /// </summary>
    [Flags]
    public enum NotifyFlags : int
    {
        None = 0,
        NoNotify = 1,
    }

    /// <summary>
    /// True is -1, matching VARIANT_TRUE; comparing a returned value against 1 would never match.
    /// </summary>
    public enum OABool : int
    {
        False = 0,
        True = -1,
    }

    /// <summary>
    /// Four bytes in fixed order red, green, blue, flags, matching the native palette entry.
    /// </summary>
    [TypeLibType((short)0)]
    public struct PALETTEENTRY
    {
        public byte peRed;
        public byte peGreen;
        public byte peBlue;
        public byte peFlags;
    }

    [TypeLibType((short)0)]
    public enum PinDirection : int
    {
        Input = 0,
        Output = 1,
    }

    [TypeLibType((short)0)]
    public struct PinInfo
    {
        public IBaseFilter pFilter;
        public PinDirection dir;
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, SizeConst = 128)]
        public ushort[] achName;
    }

    /// <summary>
    /// Late and TimeStamp are 64-bit and Proportion 32-bit, so the field order sets the struct's
    /// padding and size.
    /// </summary>
    [TypeLibType((short)0)]
    public struct Quality
    {
        public QualityMessageType type;
        public int Proportion;
        public long Late;
        public long TimeStamp;
    }

    [TypeLibType((short)0)]
    public enum QualityMessageType : int
    {
        Famine = 0,
        Flood = 1,
    }

    /// <summary>
    /// Edges rather than a size: width is right minus left, so left 10 and right 110 give 100.
    /// </summary>
    [TypeLibType((short)0)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [TypeLibType((short)0)]
    public struct REGFILTER
    {
        public Guid Clsid;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
    }

    /// <summary>
    /// The union in __MIDL_0014 holds either a pin count with pointer or a second count with
    /// pointer at the same address; dwVersion tells native code which layout was filled.
    /// </summary>
    [TypeLibType((short)0)]
    public struct REGFILTER2
    {
        public uint dwVersion;
        public uint dwMerit;
        public __MIDL___MIDL_itf_axextend_0139_0007 __MIDL_0014;
    }

    [TypeLibType((short)0)]
    public struct REGFILTERPINS
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string strName;
        public int bRendered;
        public int bOutput;
        public int bZero;
        public int bMany;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr clsConnectsToFilter;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr strConnectsToPin;
        public uint nMediaTypes;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr lpMediaType;
    }

    [TypeLibType((short)0)]
    public struct REGFILTERPINS2
    {
        public uint dwFlags;
        public uint cInstances;
        public uint nMediaTypes;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr lpMediaType;
        public uint nMediums;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr lpMedium;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr clsPinCategory;
    }

    [TypeLibType((short)0)]
    public struct REGPINMEDIUM
    {
        public Guid clsMedium;
        public uint dw1;
        public uint dw2;
    }

    [TypeLibType((short)0)]
    public struct REGPINTYPES
    {
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr clsMajorType;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr clsMinorType;
    }

    /// <summary>
    /// Bits combine, so a rendered output pin is B_RENDERER | B_OUTPUT = 2 + 8 = 10.
    /// </summary>
    [Flags]
    [TypeLibType((short)0)]
    public enum REG_PINFLAG : int
    {
        B_ZERO = 1,
        B_RENDERER = 2,
        B_MANY = 4,
        B_OUTPUT = 8,
    }

    [TypeLibType((short)0)]
    public struct RGNDATA
    {
        /// <summary>
        /// The header's nCount and nRgnSize describe the data that follows it.
        /// </summary>
        public RGNDATAHEADER rdh;
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, SizeConst = 1)]
        public sbyte[] Buffer;
    }

    [TypeLibType((short)0)]
    public struct RGNDATAHEADER
    {
        public uint dwSize;
        public uint iType;
        public uint nCount;
        public uint nRgnSize;
        /// <summary>
        /// rcBound embeds the RECT inline, so its four ints follow the four uints directly.
        /// </summary>
        public RECT rcBound;
    }

    [TypeLibType((short)0)]
    public struct RemotableHandle
    {
        /// <summary>
        /// The handle value sits in u, whose two fields share storage.
        /// </summary>
        public int fContext;
        public __MIDL_IWinTypes_0009 u;
    }

    [TypeLibType((short)0)]
    public struct STATSTG
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        public uint type;
        /// <summary>
        /// cbSize is unsigned 64-bit, so sizes above 4 GB fit.
        /// </summary>
        public ulong cbSize;
        public FILETIME mtime;
        public FILETIME ctime;
        public FILETIME atime;
        public uint grfMode;
        public uint grfLocksSupported;
        public Guid Clsid;
        public uint grfStateBits;
        public uint reserved;
    }

    [TypeLibType((short)0)]
    public struct STREAM_ID_MAP
    {
        public uint stream_id;
        public uint dwMediaSampleContent;
        public uint ulSubstreamFilterValue;
        public int iDataOffset;
    }

    [TypeLibType((short)0)]
    public struct TIMECODE
    {
        /// <summary>
        /// TIMECODE packs into eight bytes: two 16-bit fields, then one 32-bit field.
        /// </summary>
        public ushort wFrameRate;
        public ushort wFrameFract;
        public uint dwFrames;
    }

    [TypeLibType((short)0)]
    public struct TIMECODE_SAMPLE
    {
        public long qwTick;
        public TIMECODE timecode;
        public uint dwUser;
        public uint dwFlags;
    }

    /// <summary>
    /// Mode bits combine, e.g. STEREO | LANG_A = 2 + 16 = 18.
    /// </summary>
    [Flags]
    [TypeLibType((short)0)]
    public enum TVAudioMode : int
    {
        MONO = 1,
        STEREO = 2,
        LANG_A = 16,
        LANG_B = 32,
        LANG_C = 64,
    }

    [TypeLibType((short)0)]
    public enum TunerInputType : int
    {
        Cable = 0,
        Antenna = 1,
    }

    [TypeLibType((short)0)]
    public enum VIDEOENCODER_BITRATE_MODE : int
    {
        ConstantBitRate = 0,
        VariableBitRateAverage = 1,
        VariableBitRatePeak = 2,
    }

    /// <summary>
    /// Field order places the media type before the video header, and both are embedded inline.
    /// </summary>
    public struct VIDEOINFO
    {
        public AMMediaType typeHeader;
        public VIDEOINFOHEADER videoHeader;
    }

    /// <summary>
    /// Same values as VfwCaptureDialogs, but marked Flags, so Source | Format = 3 is a valid
    /// combination here.
    /// </summary>
    [TypeLibType((short)0)]
    [Flags]
    public enum VfwCaptureDialog : int
    {
        Source = 1,
        Format = 2,
        Display = 4,
    }

    [TypeLibType((short)0)]
    public enum VfwCaptureDialogs : int
    {
        VfwCaptureDialog_Source = 1,
        VfwCaptureDialog_Format = 2,
        VfwCaptureDialog_Display = 4,
    }

    /// <summary>
    /// Bits combine, e.g. Config | QueryConfig = 1 + 4 = 5; VfwCompressDialogs repeats these values
    /// without Flags.
    /// </summary>
    [Flags]
    [TypeLibType((short)0)]
    public enum VfwCompressDialog : int
    {
        Config = 1,
        About = 2,
        QueryConfig = 4,
        QueryAbout = 8,
    }

    [TypeLibType((short)0)]
    public enum VfwCompressDialogs : int
    {
        VfwCompressDialog_Config = 1,
        VfwCompressDialog_About = 2,
        VfwCompressDialog_QueryConfig = 4,
        VfwCompressDialog_QueryAbout = 8,
    }

    /// <summary>
    /// Bits combine, so flipping both ways is FlipHorizontal | FlipVertical = 3.
    /// </summary>
    [Flags]
    [TypeLibType((short)0)]
    public enum VideoControlFlags : int
    {
        FlipHorizontal = 1,
        FlipVertical = 2,
        ExternalTriggerEnable = 4,
        Trigger = 8,
    }

    [TypeLibType((short)0)]
    public enum VideoCopyProtectionMacrovision : int
    {
        Basic = 0,
        CBI = 1,
    }

    [TypeLibType((short)0)]
    public enum VideoCopyProtectionType : int
    {
        VideoCopyProtectionMacrovisionBasic = 0,
        VideoCopyProtectionMacrovisionCBI = 1,
    }

    [Flags]
    [TypeLibType((short)0)]
    public enum VideoProcAmpFlags : int
    {
        Auto = 1,
        Manual = 2,
    }

    /// <summary>
    /// Both fields sit at offset 0 and share the same four bytes, so writing one overwrites the
    /// other.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [TypeLibType((short)0)]
    public struct __MIDL_IWinTypes_0009
    {
        [FieldOffset(0)]
        public int hInproc;
        [FieldOffset(0)]
        public int hRemote;
    }

    /// <summary>
    /// The two members overlay each other at offset 0; only one is meaningful at a time, and the
    /// union is as large as the larger member.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [TypeLibType((short)0)]
    public struct __MIDL___MIDL_itf_axextend_0139_0007
    {
        [FieldOffset(0)]
        public __MIDL___MIDL_itf_axextend_0139_0008 __MIDL_0011;
        [FieldOffset(0)]
        public __MIDL___MIDL_itf_axextend_0139_0009 __MIDL_0012;
    }

    [TypeLibType((short)0)]
    public struct __MIDL___MIDL_itf_axextend_0139_0008
    {
        public uint cPins;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr rgPins;
    }

    [TypeLibType((short)0)]
    public struct __MIDL___MIDL_itf_axextend_0139_0009
    {
        public uint cPins2;
        [MarshalAs(UnmanagedType.I4)]
        [ComConversionLoss]
        public IntPtr rgPins2;
    }

    /// <summary>
    /// Same values as VIDEOENCODER_BITRATE_MODE, so a cast converts between them unchanged.
    /// </summary>
    [TypeLibType((short)0)]
    public enum __MIDL___MIDL_itf_axextend_0370_0001 : int
    {
        ConstantBitRate = 0,
        VariableBitRateAverage = 1,
        VariableBitRatePeak = 2,
    }
}
