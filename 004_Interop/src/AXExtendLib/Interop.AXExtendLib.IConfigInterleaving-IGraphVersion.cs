/*
 * Declares managed views of COM interfaces so .NET code can call objects that implement them
 * through their vtables. Each interface is marked InterfaceIsIUnknown, so the runtime binds each
 * member by position after the three IUnknown slots, and the order of members, property accessors
 * included, must match the native layout exactly. No method uses PreserveSig, so the runtime
 * checks every returned HRESULT: failure codes become exceptions, while success codes, S_FALSE
 * included, return normally with no value. The enumerators hand out items through Next-style
 * calls, and IntPtr parameters carry raw buffers whose memory the caller manages.
 */
namespace Interop.AXExtendLib
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The Guid is the interface identifier that QueryInterface receives when a COM object is cast
    /// to this type; casting an object that lacks the interface throws InvalidCastException.
    /// </summary>
    [ComImport, Guid("BEE3D220-157B-11D0-BD23-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IConfigInterleaving
    {
        /// <summary>
        /// The setter and getter are declared as two plain methods, not a property, so each keeps
        /// its own vtable slot in this exact order; swapping them would call the wrong native
        /// entry.
        /// </summary>
        void put_Mode(INTERLEAVE mode);
        INTERLEAVE get_Mode();
        /// <summary>
        /// [In] ref passes the addresses of the two 64-bit values so the callee can read them; any
        /// change it makes is not copied back.
        /// </summary>
        void put_Interleaving([In] ref long prtInterleave, [In] ref long prtPreroll);
        void get_Interleaving(out long prtInterleave, out long prtPreroll);
    }
    /// ICodecAPI
    [ComImport, Guid("901DB4C7-31CE-41A2-85DC-8FA0BF41B8DA"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface ICodecAPI
    {
    	/// <summary>
    	/// The answer comes only through the HRESULT, so a failure code surfaces as an exception
    	/// and a success code returns normally.
    	/// </summary>
    	void IsSupported([In] ref Guid Api);
    	/// <summary>
    	/// Three slots share this line, and their order is significant. The range values arrive as
    	/// VARIANTs converted to object, so callers must cast them to the type the Api GUID uses.
    	/// </summary>
    	void IsModifiable([In] ref Guid Api);    	void GetParameterRange([In] ref Guid Api, out object ValueMin, out object ValueMax, out object SteppingDelta);    	void GetParameterValues([In] ref Guid Api,
    		[MarshalAs(UnmanagedType.I4), ComConversionLoss] IntPtr Values,
    		out uint ValuesCount);

    	/// <summary>
    	/// Value is an out VARIANT that the marshaler converts to a boxed managed value, or to null
    	/// for an empty VARIANT.
    	/// </summary>
    	void GetDefaultValue([In] ref Guid Api,
    		out object Value);

    	void GetValue([In] ref Guid Api,
    		out object Value);    	void SetValue([In] ref Guid Api,
    		[In] ref object Value);
    	/// <summary>
    	/// userData is passed through as a 32-bit value, so it cannot carry a full pointer in a
    	/// 64-bit process.
    	/// </summary>
    	void RegisterForEvent([In] ref Guid Api, int userData);
    	void UnregisterForEvent([In] ref Guid Api);
    	void SetAllDefaults();
    	/// <summary>
    	/// ChangedParam is a raw pointer the caller supplies; the marshaler does not allocate or
    	/// read it, and ChangedParamCount reports how many entries the callee wrote.
    	/// </summary>
    	void SetValueWithNotify([In] ref Guid Api,
    		[In] ref object Value,
    		[MarshalAs(UnmanagedType.I4), ComConversionLoss] IntPtr ChangedParam,
    		out uint ChangedParamCount);
    	void SetAllDefaultsWithNotify([MarshalAs(UnmanagedType.I4), ComConversionLoss] IntPtr ChangedParam,
    		out uint ChangedParamCount);
    	/// <summary>
    	/// The property takes two consecutive vtable slots, the getter first and then the setter,
    	/// between SetAllDefaultsWithNotify and SetAllSettingsWithNotify.
    	/// </summary>
    	IStream AllSettings
    	{
    		get;
    		set;
    	}
    	void SetAllSettingsWithNotify(IStream __MIDL_0018,
    		[MarshalAs(UnmanagedType.I4), ComConversionLoss] IntPtr ChangedParam,
    		out uint ChangedParamCount);
    }
    /// IConfigAsfWriter
    [Guid("45086030-F7E4-486a-B504-826BB5792A3B"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IConfigAsfWriter
    {
    	/// <summary>
    	/// Unlike the other attribute lists here, this interface has no ComImport and no
    	/// TypeLibType attribute.
    	/// </summary>
    	void ConfigureFilterUsingProfileId([In] int dwProfileId);
    	void GetCurrentProfileId(out int pdwProfileId);
    	/// <summary>
    	/// LPStruct makes the marshaler pass a pointer to a copy of the Guid, even though the
    	/// managed signature takes it by value.
    	/// </summary>
    	void ConfigureFilterUsingProfileGuid([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidProfile);
    	void GetCurrentProfileGuid(out Guid pProfileGuid);
    	void ConfigureFilterUsingProfile([In] Interop.WMFSDK.IWMProfile pProfile);
    	/// <summary>
    	/// The getter is a single read-only slot that returns the profile as a runtime-callable
    	/// wrapper.
    	/// </summary>
    	Interop.WMFSDK.IWMProfile CurrentProfile
    	{
    		get;
    	}
    	/// <summary>
    	/// UnmanagedType.Bool marshals as a 4-byte Win32 BOOL, with false sent as 0 and true as 1.
    	/// </summary>
    	void SetIndexMode([In, MarshalAs(UnmanagedType.Bool)] bool bIndexFile);
    	void GetIndexMode([Out, MarshalAs(UnmanagedType.Bool)] out bool pbIndexFile);
    }
    /// ICreateDevEnum
    [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface ICreateDevEnum
    {
    	/// <summary>
    	/// The enumerator comes back through an out parameter; when the callee returns a success
    	/// code other than S_OK, the out value may be null and must be checked before use.
    	/// </summary>
    	void CreateClassEnumerator([In] ref Guid clsidDeviceClass,
    		out IEnumMoniker ppenumMoniker,
    		uint dwFlags);
    }
    /// IDVEnc
    [ComImport, Guid("D18E17A0-AACB-11D0-AFB0-00AA00B67A42"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IDVEnc
    {
    	/// <summary>
    	/// fDVInfo is a by-value byte, while sDVInfo is filled in by the callee and copied back
    	/// into the caller's struct.
    	/// </summary>
    	void get_IFormatResolution(out int VideoFormat, out int DVFormat, out int Resolution, byte fDVInfo,
    		out DVINFO sDVInfo);
    	void put_IFormatResolution(int VideoFormat, int DVFormat, int Resolution, byte fDVInfo,
    		[In] ref DVINFO sDVInfo);
    }
    /// IDVRGB219
    [ComImport, Guid("58473A19-2BC8-4663-8012-25F81BABDDD1"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IDVRGB219
    {
    	void SetRGB219(int bState);
    }
    /// IDVSplitter
    [ComImport, Guid("92A3A302-DA7C-4A1F-BA7E-1802BB5D2D02"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IDVSplitter
    {
    	void DiscardAlternateVideoFrames(int nDiscard);
    }
    /// IDecimateVideoImage
    [ComImport, Guid("2E5EA3E0-E924-11D2-B6DA-00A0C995E8DF"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IDecimateVideoImage
    {
    	/// <summary>
    	/// Both dimensions are passed as 32-bit signed ints with no managed-side range check.
    	/// </summary>
    	void SetDecimationImageSize(int lWidth, int lHeight);
    	void ResetDecimationImageSize();
    }
    /// IDistributorNotify
    [ComImport, Guid("56A868AF-0AD4-11CE-B03A-0020AF0BA770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IDistributorNotify
    {
    	void Stop();
    	void Pause();
    	/// <summary>
    	/// tStart is passed as a signed 64-bit value.
    	/// </summary>
    	void Run(long tStart);
    	void SetSyncSource(IReferenceClock pClock);
    	void NotifyGraphChange();
    }
    /// IDrawVideoImage
    [ComImport, Guid("48EFB120-AB49-11D2-AED2-00A0C995E8D5"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IDrawVideoImage
    {
    	void DrawVideoImageBegin();
    	void DrawVideoImageEnd();
    	/// <summary>
    	/// All three structures are passed by address and are read-only to the callee.
    	/// </summary>
    	void DrawVideoImageDraw([In] ref RemotableHandle hdc, [In] ref RECT lprcSrc, [In] ref RECT lprcDst);
    }
    /// IEncoderAPI
    [ComImport, Guid("70423839-6ACC-4B23-B079-21DBF08156A5"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IEncoderAPI
    {
    	void IsSupported([In] ref Guid Api);
    	void IsAvailable([In] ref Guid Api);
    	void GetParameterRange([In] ref Guid Api, out object ValueMin, out object ValueMax, out object SteppingDelta);
    	/// <summary>
    	/// Values is an unmanaged buffer the caller allocates; ValuesCount tells how many entries
    	/// the callee placed in it.
    	/// </summary>
    	void GetParameterValues([In] ref Guid Api,
    		[MarshalAs(UnmanagedType.I4), ComConversionLoss] IntPtr Values,
    		out uint ValuesCount);
    	void GetDefaultValue([In] ref Guid Api,
    		out object Value);
    	void GetValue([In] ref Guid Api,
    		out object Value);
    	void SetValue([In] ref Guid Api,
    		[In] ref object Value);
    }
    /// IEnumFilters
    [ComImport, Guid("56A86893-0AD4-11CE-B03A-0020AF0BA770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IEnumFilters
    {
    	/// <summary>
    	/// Only one filter can be received through the single out parameter, so each call asks for
    	/// 1 and checks pcFetched. A result of 0 marks the end, because the S_FALSE status returns
    	/// normally without an exception.
    	/// </summary>
    	void Next(uint cFilters, out IBaseFilter ppFilter, out uint pcFetched);
    	void Skip(uint cFilters);
    	void Reset();
    	IEnumFilters Clone();
    }
    /// IEnumMediaTypes
    [Guid("89C31040-846B-11CE-97D3-00AA0055595A"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumMediaTypes
    {
    	/// <summary>
    	/// The caller allocates ppMediaTypes with at least cMediaTypes slots, and pcFetched says
    	/// how many were filled. For example, a request for 4 with 3 types left gives pcFetched 3
    	/// and a null fourth slot; each filled pointer refers to a callee-allocated structure the
    	/// caller must release.
    	/// </summary>
    	void Next([In] int cMediaTypes,
    		[Out, MarshalAs(UnmanagedType.LPArray)] IntPtr[] ppMediaTypes,
    		out int pcFetched);
    	void Skip([In] int cMediaTypes);
    	void Reset();
    	/// <summary>
    	/// Unlike the other enumerators here, Clone returns the copy through an out parameter
    	/// instead of a return value.
    	/// </summary>
    	void Clone(out IEnumMediaTypes ppEnum);
    }
    /// IEnumMoniker
    [ComImport,
    Guid("00000102-0000-0000-C000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IEnumMoniker
    {
    	/// <summary>
    	/// Declared under the remote name, this slot is called like Next: one moniker per call,
    	/// with pceltFetched falling to 0 at the end.
    	/// </summary>
    	void RemoteNext(uint celt, out IMoniker rgelt,
    		out uint pceltFetched);
    	void Skip(uint celt);
    	void Reset();
    	IEnumMoniker Clone();
    }
    /// IEnumPins
    [ComImport, Guid("56A86892-0AD4-11CE-B03A-0020AF0BA770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IEnumPins
    {
    	void Next(uint cPins, out IPin ppPins, out uint pcFetched);
    	void Skip(uint cPins);
    	void Reset();
    	IEnumPins Clone();
    }
    /// IEnumRegFilters
    [ComImport, Guid("56A868A4-0AD4-11CE-B03A-0020AF0BA770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IEnumRegFilters
    {
    	/// <summary>
    	/// apRegFilter is a raw pointer to the caller's output array; the marshaler does not touch
    	/// its contents.
    	/// </summary>
    	void Next(uint cFilters, [MarshalAs(UnmanagedType.I4), ComConversionLoss] IntPtr apRegFilter, out uint pcFetched);
    	void Skip(uint cFilters);
    	void Reset();
    	IEnumRegFilters Clone();
    }
    /// IEnumStreamIdMap
    [ComImport, Guid("945C1566-6202-46FC-96C7-D87F289C6534"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IEnumStreamIdMap
    {
    	/// <summary>
    	/// The single struct is marshaled both ways, so the storage it provides backs a cRequest of
    	/// 1.
    	/// </summary>
    	void Next(uint cRequest, [In, Out] ref STREAM_ID_MAP pStreamIdMap, out uint pcReceived);
    	void Skip(uint cRecords);
    	void Reset();
    	IEnumStreamIdMap Clone();
    }
    /// IEnumString
    [ComImport,
    Guid("00000101-0000-0000-C000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IEnumString
    {
    	/// <summary>
    	/// The marshaler converts the returned wide string to a managed string and frees the native
    	/// copy with CoTaskMemFree.
    	/// </summary>
    	void RemoteNext(uint celt, [MarshalAs(UnmanagedType.LPWStr)] out string rgelt,
    		out uint pceltFetched);
    	void Skip(uint celt);
    	void Reset();
    	IEnumString Clone();
    }
    /// IErrorLog
    [ComImport, Guid("3127CA40-446E-11CE-8135-00AA004BB851"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IErrorLog
    {
    	void AddError([MarshalAs(UnmanagedType.LPWStr)] string pszPropName, [In] ref EXCEPINFO pExcepInfo);
    }
    /// IFileSourceFilter
    [ComImport, Guid("56A868A6-0AD4-11CE-B03A-0020AF0BA770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IFileSourceFilter
    {
    	void Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [In] ref AMMediaType pmt);
    	/// <summary>
    	/// Both values are outputs; the file name is converted from a task-allocated wide string.
    	/// </summary>
    	void GetCurFile([Out, MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName,
    		out AMMediaType pmt);
    }
    /// IFilterGraph
    [Guid("56a8689f-0ad4-11ce-b03a-0020af0ba770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFilterGraph
    {
    	void AddFilter([In] IBaseFilter pFilter, [In, MarshalAs(UnmanagedType.LPWStr)] string pName);
    	void RemoveFilter([In] IBaseFilter pFilter);
    	void EnumFilters(out IEnumFilters ppEnum);
    	void FindFilterByName([In, MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);
    	void ConnectDirect([In] IPin ppinOut,
    		[In] IPin ppinIn,
    		[In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] AMMediaType pmt);
    	/// <summary>
    	/// The attribute only makes calls raise a compile warning; the member stays because
    	/// removing it would shift every later slot.
    	/// </summary>
    	[Obsolete("This method is obsolete; use the IFilterGraph2.ReconnectEx method instead.")]
    	void Reconnect([In] IPin ppin);
    	void Disconnect([In] IPin ppin);
    	void SetDefaultSyncSource();
    }
    /// IFilterMapper
    [ComImport, Guid("56A868A3-0AD4-11CE-B03A-0020AF0BA770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IFilterMapper
    {
    	void RegisterFilter(Guid Clsid, [MarshalAs(UnmanagedType.LPWStr)] string Name, uint dwMerit);
    	void RegisterFilterInstance(Guid Clsid, [MarshalAs(UnmanagedType.LPWStr)] string Name, [Out] out Guid MRId);
    	/// <summary>
    	/// The int flags are passed as 32-bit values, so callers supply 0 or 1.
    	/// </summary>
    	void RegisterPin(Guid Filter, [MarshalAs(UnmanagedType.LPWStr)] string Name, int bRendered, int bOutput, int bZero, int bMany, Guid ConnectsToFilter, [MarshalAs(UnmanagedType.LPWStr)] string ConnectsToPin);
    	void RegisterPinType(Guid clsFilter, [MarshalAs(UnmanagedType.LPWStr)] string strName, Guid clsMajorType, Guid clsSubType);
    	void UnregisterFilter(Guid Filter);
    	void UnregisterFilterInstance(Guid MRId);
    	void UnregisterPin(Guid Filter, [MarshalAs(UnmanagedType.LPWStr)] string Name);
    	void EnumMatchingFilters(out IEnumRegFilters ppEnum, uint dwMerit, int bInputNeeded, Guid clsInMaj, Guid clsInSub, int bRender, int bOututNeeded, Guid clsOutMaj, Guid clsOutSub);
    }
    /// IFilterMapper2
    [ComImport, Guid("B79BB0B0-33C1-11D1-ABE1-00A0C905F375"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IFilterMapper2
    {
    	void CreateCategory([In] ref Guid clsidCategory, uint dwCategoryMerit, [MarshalAs(UnmanagedType.LPWStr)] string Description);
    	/// <summary>
    	/// szInstance is a ref to one ushort, so the callee receives the address of that one
    	/// character.
    	/// </summary>
    	void UnregisterFilter([In] ref Guid pclsidCategory, [In] ref ushort szInstance, [In] ref Guid Filter);
    	void RegisterFilter([In] ref Guid clsidFilter, [MarshalAs(UnmanagedType.LPWStr)] string Name,
    		[In, Out] ref IMoniker ppMoniker,
    		[In] ref Guid pclsidCategory,
    		[In] ref ushort szInstance,
    		[In] ref REGFILTER2 prf2);
    	/// <summary>
    	/// Each count gives how many GUIDs the callee reads starting at the matching ref Guid; a
    	/// single ref Guid provides storage for a count of 1.
    	/// </summary>
    	void EnumMatchingFilters(out IEnumMoniker ppEnum,
    		uint dwFlags,
    		int bExactMatch,
    		uint dwMerit,
    		int bInputNeeded,
    		uint cInputTypes,
    		ref Guid pInputTypes,
    		[In] ref REGPINMEDIUM pMedIn,
    		[In] ref Guid pPinCategoryIn,
    		int bRender,
    		int bOutputNeeded,
    		uint cOutputTypes,
    		ref Guid pOutputTypes,
    		[In] ref REGPINMEDIUM pMedOut,
    		[In] ref Guid pPinCategoryOut);
    }
    /// IFilterMapper3
    [ComImport, Guid("B79BB0B1-33C1-11D1-ABE1-00A0C905F375"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IFilterMapper3
    {
    	/// <summary>
    	/// The property maps to one getter slot that returns the enumerator interface.
    	/// </summary>
    	ICreateDevEnum GetICreateDevEnum
    	{
    		get;
    	}
    }
    /// IGetCapabilitiesKey
    [ComImport, Guid("A8809222-07BB-48EA-951C-33158100625B"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IGetCapabilitiesKey
    {
    	/// <summary>
    	/// pHKey is the address where the callee writes a key handle; the caller owns that storage.
    	/// </summary>
    	void GetCapabilitiesKey([MarshalAs(UnmanagedType.I4), ComConversionLoss] IntPtr pHKey);
    }
    /// IGraphVersion
    [ComImport, Guid("56A868AB-0AD4-11CE-B03A-0020AF0BA770"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    TypeLibType((short)0)]
    public interface IGraphVersion
    {
    	/// <summary>
    	/// The version is written back through ref, so the caller's int holds the new value after
    	/// the call.
    	/// </summary>
    	void QueryVersion(ref int pVersion);
    }
}
