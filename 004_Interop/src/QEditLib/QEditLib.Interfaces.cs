/*
 * Declares COM interfaces and enums through which managed code calls native timeline editing,
 * rendering, media detection and sample grabbing objects. The runtime builds callable wrappers
 * from these declarations, so the code here holds no state or logic. Interfaces marked IUnknown
 * are bound by vtable slot, which makes the order of their declarations the binding itself.
 * IXml2Dex is reached through IDispatch by its DispId numbers instead. Types from AXExtendLib
 * supply the media type, pin, filter and clock definitions used in the signatures, and
 * documentation warnings are switched off for these public members.
 */
#pragma warning disable CS1591

namespace Interop.QEditLib
{


    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Members must stay in exactly this order. Each method, and each property accessor, takes the
    /// next native vtable slot after the three IUnknown methods, so inserting, removing or
    /// reordering a member sends every later call to the wrong native method.
    /// </summary>
    [ComImport, Guid("56A8689A-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IMediaSample
    {
        System.IntPtr GetPointer { [return: MarshalAs(UnmanagedType.I4)][return: ComConversionLoss] get; }
        /// <summary>
        /// PreserveSig hands back the native return code as the int result instead of turning a
        /// failure code into an exception, so the caller has to check the value itself; the other
        /// PreserveSig members here work the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)] int GetSize();
        /// <summary>
        /// Without PreserveSig, a failure code from the native side is raised as an exception, so
        /// the two out values are read only after a successful call.
        /// </summary>
        void GetTime(out long pTimeStart, out long pTimeEnd);
        void SetTime([In] ref long pTimeStart, [In] ref long pTimeEnd);
        [MethodImpl(MethodImplOptions.PreserveSig)] int IsSyncPoint();
        void SetSyncPoint(int bIsSyncPoint);
        [MethodImpl(MethodImplOptions.PreserveSig)] int IsPreroll();
        void SetPreroll(int bIsPreroll);
        [MethodImpl(MethodImplOptions.PreserveSig)] int GetActualDataLength();
        void SetActualDataLength(int __MIDL_0012);
        void GetMediaType([MarshalAs(UnmanagedType.I4)][ComConversionLoss] System.IntPtr ppMediaType);
        void SetMediaType(ref AXExtendLib.AMMediaType pMediaType);
        [MethodImpl(MethodImplOptions.PreserveSig)] void IsDiscontinuity();
        void SetDiscontinuity(int bDiscontinuity);
        void GetMediaTime(out long pTimeStart, out long pTimeEnd);
        void SetMediaTime([In] ref long pTimeStart, [In] ref long pTimeEnd);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0), Guid("288581E0-66CE-11D2-918F-00C0DF10D434")]
    public interface IMediaLocator
    {
        /// <summary>
        /// pOutput is marshalled both ways: the caller's string is sent in, and whatever string the
        /// native side stores there replaces it after the call.
        /// </summary>
        void FindMediaFile([MarshalAs(UnmanagedType.BStr)][In] string Input, [MarshalAs(UnmanagedType.BStr)][In] string FilterString, [MarshalAs(UnmanagedType.BStr)][In][Out] ref string pOutput, int Flags);
        void AddFoundLocation([MarshalAs(UnmanagedType.BStr)][In] string DirectoryName);
    }

    [ComImport, Guid("AE9472BD-B0C3-11D2-8D24-00A0C9441E20"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IPropertySetter
    {
        void LoadXML([MarshalAs(UnmanagedType.IUnknown)] object pxml);
        void PrintXML(out sbyte pszXML, int cbXML, out int pcbPrinted, int indent);
        void CloneProps(out Interop.QEditLib.IPropertySetter ppSetter, long rtStart, long rtStop);
        /// <summary>
        /// LPArray with a Struct subtype marshals paValue as a C-style array of structs and passes
        /// the native method a pointer to its first element.
        /// </summary>
        void AddProp(Interop.QEditLib.DEXTER_PARAM Param, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct)] DEXTER_VALUE[] paValue);
        void GetProps(out int pcParams, [MarshalAs(UnmanagedType.I4)][ComConversionLoss] System.IntPtr paParam, [MarshalAs(UnmanagedType.I4)][ComConversionLoss] System.IntPtr paValue);
        void FreeProps(int cParams, [In] ref Interop.QEditLib.DEXTER_PARAM paParam, [In] ref Interop.QEditLib.DEXTER_VALUE paValue);
        void ClearProps();
        void SaveToBlob(out int pcSize, [MarshalAs(UnmanagedType.I4)][ComConversionLoss] System.IntPtr ppb);
        /// <summary>
        /// ref byte passes the address of a single byte, so the caller passes the first element of
        /// a byte array holding cSize bytes and the native side reads onward from there.
        /// </summary>
        void LoadFromBlob(int cSize, [In] ref byte pb);
        void SetProps([MarshalAs(UnmanagedType.IUnknown)] object pTarget, long rtNow);
        void PrintXMLW(out ushort pszXML, int cchXML, out int pcchPrinted, int indent);
    }

    [ComImport, Guid("0000010C-0000-0000-C000-000000000046"), TypeLibType((short)0), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersist
    {
        /// <summary>
        /// This getter fills the native slot that returns the class id through an out pointer; the
        /// runtime turns that out value into the property result and a failure code into an
        /// exception.
        /// </summary>
        System.Guid ClassID { get; }
    }

    [ComImport, Guid("6BEE3A81-66C9-11D2-918F-00C0DF10D434"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IRenderEngine
    {
        /// <summary>
        /// Each property accessor takes its own vtable slot, so TimelineObject and FilterGraph take
        /// two slots each, four in all, before SetInterestRange.
        /// </summary>
        Interop.QEditLib.IAMTimeline TimelineObject { get; set; }
        AXExtendLib.IGraphBuilder FilterGraph { get; set; }
        /// <summary>
        /// The long pair and the double pair below are separate native methods in separate slots,
        /// so they cannot be merged into one managed overload.
        /// </summary>
        void SetInterestRange(long Start, long Stop);
        void SetInterestRange2(double Start, double Stop);
        void SetRenderRange(long Start, long Stop);
        void SetRenderRange2(double Start, double Stop);
        Interop.AXExtendLib.IPin GetGroupOutputPin(int Group);
        void ScrapIt();
        void RenderOutputPins();
        string GetVendorString { [return: MarshalAs(UnmanagedType.BStr)] get; }
        void ConnectFrontEnd();
        void SetSourceConnectCallback(IGrfCache pCallback);
        void SetDynamicReconnectLevel(int Level);
        void DoSmartRecompression();
        void UseInSmartRecompressionGraph();
        void SetSourceNameValidation([MarshalAs(UnmanagedType.BStr)] string FilterString, Interop.QEditLib.IMediaLocator pOverride, int Flags);
        void Commit();
        void Decommit();
        /// <summary>
        /// Because this method is not PreserveSig, the int returned is the native out value, not a
        /// status code.
        /// </summary>
        int GetCaps(int Index);
    }

    [ComImport, Guid("65BD0710-24D2-4FF7-9324-ED2E5D3ABAFA"), TypeLibType((short)0), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaDet
    {
        /// <summary>
        /// Marshalled as IUnknown, so any COM object can be passed in, and the getter returns the
        /// native object typed only as object; the caller casts it to the interface it needs.
        /// </summary>
        object Filter { [return: MarshalAs(UnmanagedType.IUnknown)] get; [param: MarshalAs(UnmanagedType.IUnknown)]set; }

        int OutputStreams { get; }
        int CurrentStream { get; set; }
        System.Guid StreamType { get; }

        string StreamTypeB { [return: MarshalAs(UnmanagedType.BStr)] get; }

        double StreamLength { get; }

        string Filename { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// pBufferSize goes in and can come back changed, and pBuffer is marked Out, so the
        /// marshaller copies the native bytes back into the managed array after the call.
        /// </summary>
        void GetBitmapBits(double StreamTime, ref int pBufferSize, [MarshalAs(UnmanagedType.LPArray), Out] byte[] pBuffer, int Width, int Height);
        void WriteBitmapBits(double StreamTime, int Width, int Height, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        void get_StreamMediaType([Out] Interop.AXExtendLib.AMMediaType pVal);
        Interop.QEditLib.ISampleGrabber SampleGrabber { get; }
        double FrameRate { get; }
        void EnterBitmapGrabMode(double SeekTime);
    }

    [ComImport, Guid("6B652FFF-11FE-4FCE-92AD-0266B5D7C78F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface ISampleGrabber
    {
        /// <summary>
        /// A write-only property maps to a single setter slot; it has no getter slot to read back.
        /// </summary>
        int SetOneShot { set; }
        Interop.AXExtendLib.AMMediaType MediaType { get; set; }
        int BufferSamples { set; }
        /// <summary>
        /// pBuffer points to the caller's buffer of pBufferSize bytes, which receives the whole
        /// sample.
        /// </summary>
        void GetCurrentBuffer([In][Out] ref int pBufferSize, System.IntPtr pBuffer);
        Interop.QEditLib.IMediaSample CurrentSample { get; }
        void SetCallback(Interop.QEditLib.ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    [ComImport, TypeLibType((short)0), Guid("0579154A-2B53-4994-B0D0-E773148EFF85"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISampleGrabberCB
    {
        void SampleCB(double SampleTime, Interop.QEditLib.IMediaSample pSample);
        /// <summary>
        /// pBuffer refers to the first byte of a native buffer that is BufferLen bytes long.
        /// </summary>
        void BufferCB(double SampleTime, ref byte pBuffer, int BufferLen);
    }

    [ComImport, Guid("56A86899-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IMediaFilter
    {
        System.Guid ClassID { get; }
        void Stop();
        void Pause();
        void Run(long tStart);
        /// <summary>
        /// The native out parameter becomes the FilterState return value, and a failure code is
        /// thrown as an exception.
        /// </summary>
        AXExtendLib.FilterState GetState(uint dwMilliSecsTimeout);
        Interop.AXExtendLib.IReferenceClock SetSyncSource { get; set; }
    }

    [ComImport, Guid("F03FA8CE-879A-4D59-9B2C-26BB1CF83461"), TypeLibType((short)0), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISmartRenderEngine
    {
        void SetGroupCompressor(int Group, Interop.AXExtendLib.IBaseFilter pCompressor);
        /// <summary>
        /// ref lets the native side replace the interface reference the caller passes in, so the
        /// result arrives in pCompressor.
        /// </summary>
        void GetGroupCompressor(int Group, ref Interop.AXExtendLib.IBaseFilter pCompressor);
        void SetFindCompressorCB(Interop.QEditLib.IFindCompressorCB pCallback);
    }


    [TypeLibType((short)0)]
    public enum RESIZEF
    {
        RESIZEF_STRETCH = 0,
        RESIZEF_CROP = 1,
        RESIZEF_PRESERVEASPECTRATIO = 2,
        RESIZEF_PRESERVEASPECTRATIO_NOLETTERBOX = 3,
    }

    [TypeLibType((short)0)]
    public enum TIMELINE_MAJOR_TYPE
    {
        /// <summary>
        /// Each value is a distinct single bit, so types can be combined with | and tested with
        /// &amp;: COMPOSITE | SOURCE gives 5, and 5 &amp; SOURCE is 4, which is nonzero.
        /// </summary>
        TIMELINE_MAJOR_TYPE_COMPOSITE = 1,
        TIMELINE_MAJOR_TYPE_TRACK = 2,
        TIMELINE_MAJOR_TYPE_SOURCE = 4,
        TIMELINE_MAJOR_TYPE_TRANSITION = 8,
        TIMELINE_MAJOR_TYPE_EFFECT = 16,
        TIMELINE_MAJOR_TYPE_GROUP = 128,
    }

    /// <summary>
    /// This interface is reached through IDispatch, so each call is routed by its DispId rather
    /// than by its position. Changing a DispId sends the call to a different native method, while
    /// reordering the members does not matter.
    /// </summary>
    [ComImport, Guid("18C628ED-962A-11D2-8D08-00A0C9441E20"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IXml2Dex
    {
        [DispId(1)]
        void CreateGraphFromFile([MarshalAs(UnmanagedType.IUnknown)] out object ppGraph, [MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(2)]
        void WriteGrfFile([MarshalAs(UnmanagedType.IUnknown)][In] object pGraph, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(3)]
        void WriteXMLFile([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(5)]
        void ReadXMLFile([MarshalAs(UnmanagedType.IUnknown)] object pTimeline, [MarshalAs(UnmanagedType.BStr)][In] string XMLName);
        [DispId(6)]
        void Delete([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, double dEnd);
        [DispId(7)]
        void WriteXMLPart([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, double dEnd, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(8)]
        void PasteXMLFile([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(9)]
        void CopyXML([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, double dEnd);
        [DispId(10)]
        void PasteXML([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart);
        [DispId(11)]
        void Reset();
        [DispId(12)]
        void ReadXML_NOTIMPLEMENTEDBYMICROSOFT([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.IUnknown)][In] object pxml);
        [DispId(13)]
        void WriteXML([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.BStr)] ref string pbstrXML);
    }

    [TypeLibType((short)0)]
    public enum __MIDL___MIDL_itf_qedit_0000_0008
    {
        DEXTERF_BOUNDING = -1,
        DEXTERF_EXACTLY_AT = 0,
        DEXTERF_FORWARDS = 1,
    }


    [TypeLibType((short)0)]
    public enum __MIDL___MIDL_itf_qedit_0000_0012
    {
        DXTKEY_RGB = 0,
        DXTKEY_NONRED = 1,
        DXTKEY_LUMINANCE = 2,
        DXTKEY_ALPHA = 3,
        DXTKEY_HUE = 4,
    }


    [TypeLibType((short)0)]
    public enum __MIDL___MIDL_itf_qedit_0490_0001
    {
        /// <summary>
        /// Negative values have the sign bit set, which in HRESULT form marks a failure, so the
        /// five E_ values are consecutive error codes. S_WARN_OUTPUTRESET is positive and therefore
        /// a success code that carries a warning.
        /// </summary>
        E_NOTINTREE = -2147220480,
        E_RENDER_ENGINE_IS_BROKEN = -2147220479,
        E_MUST_INIT_RENDERER = -2147220478,
        E_NOTDETERMINED = -2147220477,
        E_NO_TIMELINE = -2147220476,
        S_WARN_OUTPUTRESET = 40404,
    }
}
