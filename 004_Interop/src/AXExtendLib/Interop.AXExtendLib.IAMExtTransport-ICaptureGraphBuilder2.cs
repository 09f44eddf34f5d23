/*
 * Declares managed bindings for a set of COM interfaces covering media capture, tuning, timecode,
 * stream control, filters and the capture graph builders that wire them together. Each interface
 * is a ComImport declaration keyed by its IID, so casting a COM object to it makes the runtime
 * call QueryInterface with that Guid and throw InvalidCastException if the object refuses. After
 * the cast, each call goes through the native vtable in declaration order. Every interface but
 * IBasicAudio is laid out as a plain IUnknown interface. Unless a member has PreserveSig, the
 * runtime checks the native HRESULT and turns any failure code into an exception.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// Vtable slots follow member order exactly, and each property accessor takes its own slot in
    /// the order written (get before set here). Moving, adding or removing any member shifts every
    /// later call onto the wrong native function.
    /// </summary>
    [ComImport]
    [Guid("A03CD5F0-3045-11cf-8C44-00AA006B6814")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    public interface IAMExtTransport
    {
        /// <summary>
        /// The void return means the native method returns only its status HRESULT. Both out values
        /// arrive through pointers that the marshaller supplies for the call.
        /// </summary>
        void GetCapability(int Capability, out int pValue, out double pdblValue);
        /// <summary>
        /// The getter's int is the native method's trailing out parameter, which the runtime turns
        /// into the return value. The setter passes the int by value.
        /// </summary>
        int MediaState { get; set; }
        int LocalControl { get; set; }
        void GetStatus(int StatusItem, out int pValue);
        /// <summary>
        /// The native string comes back as an LPWStr. The marshaller copies it into a managed
        /// string and frees the native buffer with CoTaskMemFree, so the callee has to allocate it
        /// that way.
        /// </summary>
        void GetTransportBasicParameters(int Param, out int pValue, [MarshalAs(UnmanagedType.LPWStr)] out string ppszData);
        /// <summary>
        /// pszData is sent as a temporary null-terminated UTF-16 copy that lives only for the
        /// duration of the call.
        /// </summary>
        void SetTransportBasicParameters(int Param, int Value, [MarshalAs(UnmanagedType.LPWStr)] string pszData);
        void GetTransportVideoParameters(int Param, out int pValue);
        void SetTransportVideoParameters(int Param, int Value);
        void GetTransportAudioParameters(int Param, out int pValue);
        void SetTransportAudioParameters(int Param, int Value);
        int Mode { get; set; }
        double Rate { get; set; }
        void GetChase(out int pEnabled, out int pOffset, out uint phEvent);
        void SetChase(int Enable, int Offset, uint hEvent);
        void GetBump(out int pSpeed, out int pDuration);
        void SetBump(int Speed, int Duration);
        int AntiClogControl { get; set; }
        void GetEditPropertySet(int EditID, out int pState);
        /// <summary>
        /// With [In, Out] ref, the caller's value is sent and whatever the callee writes is copied
        /// back, so pEditID can change across the call.
        /// </summary>
        void SetEditPropertySet([In, Out] ref int pEditID, int State);
        void GetEditProperty(int EditID, int Param, out int pValue);
        void SetEditProperty(int EditID, int Param, int Value);
        int EditStart { get; set; }
    }

    [Guid("2DD74950-A890-11D1-ABE8-00A0C905F375")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    public interface IAMFilterMiscFlags
    {
        /// <summary>
        /// PreserveSig turns off HRESULT translation. The uint the native method returns reaches
        /// the caller unchanged, and no value of it raises an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetMiscFlags();
    }

    /// <summary>
    /// Managed code can implement this interface and pass the object to native code. The runtime
    /// then wraps it in a COM callable wrapper, and any exception thrown by SelectedFilter or
    /// CreatedFilter goes back to the native caller as a failing HRESULT.
    /// </summary>
    [Guid("4995F511-9DDB-4F12-BD3B-F04611807B79")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    public interface IAMGraphBuilderCallback
    {
        void SelectedFilter(IMoniker pMon);
        void CreatedFilter(IBaseFilter pFil);
    }

    [ComImport]
    [Guid("632105FA-072E-11D3-8AF9-00C04FB6BD3D")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMGraphStreams
    {
        void FindUpstreamInterface(IPin pPin, [In]ref Guid riid, [MarshalAs(UnmanagedType.I4)] IntPtr ppvInterface, uint dwFlags);
        void SyncUsingStreamOffset(int bUseStreamOffset);
        void SetMaxGraphLatency(long rtMaxGraphLatency);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    [Guid("62EA93BA-EC62-11D2-B770-00C04FB6BD3D")]
    public interface IAMLatency
    {
        /// <summary>
        /// A get-only property takes a single vtable slot, for its getter.
        /// </summary>
        long Latency { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("8E1C39A1-DE53-11CF-AA63-0080C744528D")]
    [TypeLibType((TypeLibTypeFlags)0)]
    public interface IAMOpenProgress
    {
        void QueryProgress(out long pllTotal, out long pllCurrent);
        void AbortOperation();
    }

    [ComImport]
    [Guid("62FAE250-7E65-4460-BFC9-6398B322073C")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMOverlayFX
    {
        /// <summary>
        /// This uint return has no PreserveSig, unlike GetMiscFlags. The runtime therefore treats
        /// it as the native method's final out parameter, and the real native return value is the
        /// HRESULT it checks.
        /// </summary>
        uint QueryOverlayFXCaps();
        uint OverlayFX { get; set; }
    }

    [Guid("F938C991-3029-11cf-8C44-00AA006B6814")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    public interface IAMPhysicalPinInfo
    {
        void GetPhysicalType(out int pType, [MarshalAs(UnmanagedType.LPWStr)] out string ppszType);
    }

    [ComImport]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("F185FE76-E64E-11D2-B76E-00C04FB6BD3D")]
    public interface IAMPushSource
    {
        /// <summary>
        /// Each of these three properties takes two consecutive slots, getter then setter. The long
        /// values are always 64-bit, whatever the process bitness.
        /// </summary>
        uint PushSourceFlags { get; set; }
        long StreamOffset { get; set; }
        long MaxStreamOffset { get; set; }
    }

    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("8389D2D0-77D7-11D1-ABE6-00A0C905F375")]
    public interface IAMResourceControl
    {
        void Reserve(uint dwFlags, [MarshalAs(UnmanagedType.I4)] IntPtr pvReserved);
    }

    [Guid("C6E13340-30AC-11d0-A18C-00A0C9118956")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IAMStreamConfig
    {
        /// <summary>
        /// pmt is passed by pointer with [In], so the callee reads the caller's struct, but nothing
        /// it writes is copied back.
        /// </summary>
        void SetFormat([In]ref AMMediaType pmt);
        void GetFormat([MarshalAs(UnmanagedType.I4)] IntPtr ppmt);
        void GetNumberOfCapabilities(out int piCount, out int piSize);
        void GetStreamCaps(int iIndex, [MarshalAs(UnmanagedType.I4)] IntPtr ppmt, out byte pSCC);
    }

    [TypeLibType((TypeLibTypeFlags)0)]
    [Guid("36B73881-C2C8-11CF-8B46-00805F6CEF60")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMStreamControl
    {
        /// <summary>
        /// The start time is passed by pointer as a 64-bit value and not copied back. dwCookie is
        /// passed by value.
        /// </summary>
        void StartAt([In]ref long ptStart, uint dwCookie);
        void StopAt([In]ref long ptStop, int bSendExtra, uint dwCookie);
        /// <summary>
        /// The struct return is the native trailing out parameter. The runtime reserves room for
        /// it, checks the HRESULT, then returns the filled struct.
        /// </summary>
        AM_STREAM_INFO GetInfo();
    }

    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("C1960960-17F5-11d1-ABE1-00A0C905F375")]
    public interface IAMStreamSelect
    {
        /// <summary>
        /// Count is a method rather than a property, but it still takes one slot, and its int is
        /// the native out parameter, not the HRESULT.
        /// </summary>
        int Count();
        void Info(int lIndex, [MarshalAs(UnmanagedType.I4)] IntPtr ppmt, out uint pdwFlags, out uint plcid, out uint pdwGroup, [MarshalAs(UnmanagedType.I4)] IntPtr ppszName, [MarshalAs(UnmanagedType.IUnknown)] out object ppObject, [MarshalAs(UnmanagedType.IUnknown)] out object ppunk);
        void Enable(int lIndex, uint dwFlags);
    }

    [Guid("83EC1C30-23D1-11D1-99E6-00A0C9560266")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    public interface IAMTVAudio
    {
        int HardwareSupportedTVAudioModes { get; }
        int AvailableTVAudioModes { get; }
        int TVAudioMode { get; set; }
        /// <summary>
        /// IAMTVAudio and IAMTuner both take IAMTunerNotification here, so one implementation of
        /// its OnEvent can be registered with either interface.
        /// </summary>
        void RegisterNotificationCallBack(IAMTunerNotification pNotify, int lEvents);
        void UnRegisterNotificationCallBack(IAMTunerNotification pNotify);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    [Guid("83EC1C33-23D1-11D1-99E6-00A0C9560266")]
    [ComImport]
    public interface IAMTVAudioNotification
    {
        /// <summary>
        /// The enum argument is marshalled as its underlying integer value.
        /// </summary>
        void OnEvent(AMTVAudioEventType Event);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("211A8766-03AC-11D1-8D13-00AA00BD8339")]
    [TypeLibType((TypeLibTypeFlags)0)]
    public interface IAMTVTuner
    {
        int AvailableTVFormats { get; }
        int TVFormat { get; }
        void AutoTune(int lChannel, out int plFoundSignal);
        void StoreAutoTune();
        int NumInputConnections { get; }
        /// <summary>
        /// A named C# property cannot take an index, so the indexed InputType accessors are written
        /// as the methods put_InputType and get_InputType. They still occupy two consecutive slots
        /// in this order.
        /// </summary>
        void put_InputType(int lIndex, TunerInputType InputType);
        /// <summary>
        /// The enum return is the native trailing out parameter, marshalled as its underlying
        /// integer.
        /// </summary>
        TunerInputType get_InputType(int lIndex);
        int ConnectInput { get; set; }
        int VideoFrequency { get; }
        int AudioFrequency { get; }
    }

    [ComImport]
    [Guid("9B496CE2-811B-11cf-8C77-00AA006B6814")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMTimecodeDisplay
    {
        int TCDisplayEnable { get; set; }
        void GetTCDisplay(int Param, out int pValue);
        void SetTCDisplay(int Param, int Value);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    [Guid("9B496CE0-811B-11cf-8C77-00AA006B6814")]
    [ComImport]
    public interface IAMTimecodeGenerator
    {
        void GetTCGMode(int Param, out int pValue);
        void SetTCGMode(int Param, int Value);
        int VITCLine { get; set; }
        void SetTimecode([In]ref TIMECODE_SAMPLE pTimecodeSample);
        TIMECODE_SAMPLE GetTimecode();
    }

    [Guid("9B496CE1-811B-11cf-8C77-00AA006B6814")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMTimecodeReader
    {
        void GetTCRMode(int Param, out int pValue);
        void SetTCRMode(int Param, int Value);
        /// <summary>
        /// IAMTimecodeReader and IAMTimecodeGenerator both declare VITCLine, but each interface has
        /// its own IID and vtable. A call therefore goes through whichever interface the object was
        /// cast to.
        /// </summary>
        int VITCLine { get; set; }
        TIMECODE_SAMPLE GetTimecode();
    }

    [TypeLibType((TypeLibTypeFlags)0)]
    [Guid("211A8761-03AC-11D1-8D13-00AA00BD8339")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IAMTuner
    {
        /// <summary>
        /// put_Channel and get_Channel are methods because they move three values together.
        /// get_Channel fills all three through out parameters in one call.
        /// </summary>
        void put_Channel(int lChannel, int lVideoSubChannel, int lAudioSubChannel);
        void get_Channel(out int plChannel, out int plVideoSubChannel, out int plAudioSubChannel);
        void ChannelMinMax(out int lChannelMin, out int lChannelMax);
        int CountryCode { get; set; }
        int TuningSpace { get; set; }
        void Logon([MarshalAs(UnmanagedType.I4)] IntPtr hCurrentUser);
        void Logout();
        /// <summary>
        /// The int is the native out parameter, not the HRESULT, so a failing call throws instead
        /// of returning a value.
        /// </summary>
        int SignalPresent();
        /// <summary>
        /// put_Mode precedes get_Mode here, so the setter's slot comes first, in the reverse of the
        /// get-then-set order the runtime gives a property.
        /// </summary>
        void put_Mode(AMTunerModeType lMode);
        AMTunerModeType get_Mode();
        int AvailableModes { get; }
        void RegisterNotificationCallBack(IAMTunerNotification pNotify, int lEvents);
        void UnRegisterNotificationCallBack(IAMTunerNotification pNotify);
    }

    [Guid("211A8760-03AC-11D1-8D13-00AA00BD8339")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IAMTunerNotification
    {
        void OnEvent(AMTunerEventType Event);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D8D715A0-6E5E-11D0-B3F0-00AA003761C5")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    public interface IAMVfwCaptureDialogs
    {
        void HasDialog(int iDialog);
        /// <summary>
        /// The handle struct is passed by pointer with [In] only, so the callee cannot change the
        /// caller's copy.
        /// </summary>
        void ShowDialog(int iDialog, [In] ref RemotableHandle hwnd);
        void SendDriverMessage(int iDialog, int uMsg, int dw1, int dw2);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    [Guid("D8D715A3-6E5E-11D0-B3F0-00AA003761C5")]
    [ComImport]
    public interface IAMVfwCompressDialogs
    {
        void ShowDialog(int iDialog, [In] ref RemotableHandle hwnd);
        /// <summary>
        /// pcbState is sent in and copied back, so the caller passes a size and reads whatever
        /// value the callee writes there.
        /// </summary>
        void GetState([MarshalAs(UnmanagedType.I4)] IntPtr pState, [In, Out] ref int pcbState);
        void SetState([MarshalAs(UnmanagedType.I4)] IntPtr pState, int cbState);
        void SendDriverMessage(int uMsg, int dw1, int dw2);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("C6E13343-30AC-11d0-A18C-00A0C9118956")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    public interface IAMVideoCompression
    {
        /// <summary>
        /// Each of these four properties takes two slots, getter then setter, in the order listed.
        /// </summary>
        int KeyFrameRate { get; set; }
        int PFramesPerKeyFrame { get; set; }
        double Quality { get; set; }
        /// <summary>
        /// ulong keeps the full unsigned 64-bit width in both directions.
        /// </summary>
        ulong WindowSize { get; set; }
        void GetInfo(out ushort pszVersion, [In, Out] ref int pcbVersion, [MarshalAs(UnmanagedType.LPWStr)] string pszDescription, [In, Out] ref int pcbDescription, out int pDefaultKeyFrameRate, out int pDefaultPFramesPerKey, out double pDefaultQuality, out int pCapabilities);
        void OverrideKeyFrame(int FrameNumber);
        void OverrideFrameSize(int FrameNumber, int Size);
    }

    [Guid("6A2E0670-28E4-11D0-A18C-00A0C9118956")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IAMVideoControl
    {
        void GetCaps(IPin pPin, out int pCapsFlags);
        void SetMode(IPin pPin, int mode);
        void GetMode(IPin pPin, out int mode);
        void GetCurrentActualFrameRate(IPin pPin, out long ActualFrameRate);
        /// <summary>
        /// System.Drawing.Size is passed by value as a struct of two 32-bit ints. The frame rate
        /// comes back through a 64-bit out parameter.
        /// </summary>
        void GetMaxAvailableFrameRate(IPin pPin, int iIndex, Size Dimensions, out long MaxAvailableFrameRate);
        void GetFrameRateList(IPin pPin, int iIndex, Size Dimensions, out int ListSize, [MarshalAs(UnmanagedType.I4)] IntPtr FrameRates);
    }

    [Guid("60D32930-13DA-11d3-9EC6-C4FCAEF5C7BE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    public interface IAMVideoDecimationProperties
    {
        DECIMATION_USAGE QueryDecimationUsage();
        void SetDecimationUsage(DECIMATION_USAGE Usage);
    }

    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("C6E13360-30AC-11d0-A18C-00A0C9118956")]
    [ComImport]
    public interface IAMVideoProcAmp
    {
        /// <summary>
        /// One call fills all six out values for the given Property.
        /// </summary>
        void GetRange(int Property, out int pMin, out int pMax, out int pSteppingDelta, out int pDefault, out int pCapsFlags);
        void Set(int Property, int lValue, int Flags);
        void Get(int Property, out int lValue, out int Flags);
    }

    [Guid("56A868AA-0AD4-11CE-B03A-0020AF0BA770")]
    [ComImport]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAsyncReader
    {
        /// <summary>
        /// pProps is sent by pointer and not copied back. The allocator actually used comes back
        /// through ppActual as a runtime callable wrapper.
        /// </summary>
        void RequestAllocator(IMemAllocator pPreferred, [In] ref AllocatorProperties pProps, out IMemAllocator ppActual);
        void Request(IMediaSample pSample, uint dwUser);
        /// <summary>
        /// Only failure HRESULTs become exceptions. A success code other than zero is dropped and
        /// never reaches the caller, so this signature cannot tell apart the success results a wait
        /// may return.
        /// </summary>
        void WaitForNext(uint dwTimeout, out IMediaSample ppSample, out uint pdwUser);
        void SyncReadAligned(IMediaSample pSample);
        void SyncRead(long llPosition, int lLength, out byte pBuffer);
        void Length(out long pTotal, out long pAvailable);
        void BeginFlush();
        void EndFlush();
    }

    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    [Guid("211A8765-03AC-11D1-8D13-00AA00BD8339")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBPCSatelliteTuner
    {
        void get_DefaultSubChannelTypes(out int plDefaultVideoType, out int plDefaultAudioType);
        void put_DefaultSubChannelTypes(int lDefaultVideoType, int lDefaultAudioType);
        /// <summary>
        /// The answer to this check travels only in the HRESULT. A failure code surfaces as an
        /// exception, and any success code is lost.
        /// </summary>
        void IsTapingPermitted();
    }

    /// <summary>
    /// COM interop does not place an inherited interface's members into a derived ComImport
    /// interface's vtable. That is why the members of the listed base interfaces are redeclared
    /// here ahead of this interface's own ones, in the native layout's order. Removing or
    /// reordering them would shift EnumPins and everything after it onto the wrong slots.
    /// </summary>
    [ComImport]
    [Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770")]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBaseFilter : IMediaFilter, IPersist
    {
        Guid ClassID { get; }
        void Stop();
        void Pause();
        void Run(long tStart);
        void GetState(uint dwMilliSecsTimeout, out FilterState State);
        IReferenceClock SyncSource { get; set; }
        /// <summary>
        /// The getter returns a runtime callable wrapper built from the native out parameter.
        /// </summary>
        IEnumPins EnumPins { get; }
        /// <summary>
        /// Id goes in as a temporary UTF-16 string, and the pin found comes back as a wrapper. If
        /// the lookup fails, the failure HRESULT is thrown.
        /// </summary>
        IPin FindPin([MarshalAs(UnmanagedType.LPWStr)] string Id);
        FilterInfo QueryFilterInfo { get; }
        void JoinFilterGraph(IFilterGraph pGraph, [MarshalAs(UnmanagedType.LPWStr)] string pName);
        /// <summary>
        /// The vendor string is copied into a managed string, and its native buffer is freed with
        /// CoTaskMemFree.
        /// </summary>
        void QueryVendorInfo([MarshalAs(UnmanagedType.LPWStr)] out string pVendorInfo);
    }

    /// <summary>
    /// Like the other interfaces here this one has ComImport, so the runtime treats it as a COM
    /// interface and a COM object can be cast to it.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("56a868b3-0ad4-11ce-b03a-0020af0ba770")]
    public interface IBasicAudio
    {
        /// <summary>
        /// Because the interface is dual, its vtable holds the four IDispatch slots after the three
        /// IUnknown ones, and the Volume accessors start after those. Declaring it as IUnknown
        /// instead would send every call to the wrong slot.
        /// </summary>
        int Volume { get; set; }
        int Balance { get; set; }
    }

    [ComImport]
    [TypeLibType((TypeLibTypeFlags)0)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000000e-0000-0000-c000-000000000046")]
    public interface IBindCtx
    {
        /// <summary>
        /// MarshalAs IUnknown passes any object as a bare IUnknown pointer. A managed object is
        /// first wrapped in a COM callable wrapper.
        /// </summary>
        void RegisterObjectBound([MarshalAs(UnmanagedType.IUnknown)]object pUnk);
        void RevokeObjectBound([MarshalAs(UnmanagedType.IUnknown)]object pUnk);
        void ReleaseBoundObjects();
        void RemoteSetBindOptions([In] ref BIND_OPTS2 pbindopts);
        /// <summary>
        /// Here the struct travels both ways: the caller's contents are sent and the callee's
        /// changes are copied back into it.
        /// </summary>
        void RemoteGetBindOptions([In, Out] ref BIND_OPTS2 pbindopts);
        IRunningObjectTable RunningObjectTable { get; }
        void RegisterObjectParam([MarshalAs(UnmanagedType.LPWStr)] string pszKey, [MarshalAs(UnmanagedType.IUnknown)]object pUnk);
        /// <summary>
        /// The parameter found comes back untyped as an object wrapping the native IUnknown.
        /// </summary>
        void GetObjectParam([MarshalAs(UnmanagedType.LPWStr)] string pszKey, [MarshalAs(UnmanagedType.IUnknown)]out object ppunk);
        /// <summary>
        /// The enumerator is the native trailing out parameter, returned as a wrapper.
        /// </summary>
        IEnumString EnumObjectParam();
        void RevokeObjectParam([MarshalAs(UnmanagedType.LPWStr)] string pszKey);
    }

    [Guid("BF87B6E0-8C27-11D0-B3F0-00AA003761C5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((TypeLibTypeFlags)0)]
    [ComImport]
    public interface ICaptureGraphBuilder
    {
        IGraphBuilder Filtergraph { get; set; }
        /// <summary>
        /// One call returns two wrappers: the filter and its file-sink interface.
        /// </summary>
        void SetOutputFileName([In] ref Guid pType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrFile, out IBaseFilter ppf, out IFileSinkFilter ppSink);
        void RemoteFindInterface([In] ref Guid pCategory, IBaseFilter pf, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppint);
        void RenderStreamUNTESTED([In] ref Guid pCategory, [MarshalAs(UnmanagedType.IUnknown)] object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
        /// <summary>
        /// pstart and pstop are 64-bit values passed by pointer and not copied back. The two
        /// cookies are 16-bit values passed directly.
        /// </summary>
        void ControlStream([In] ref Guid pCategory, IBaseFilter pFilter, [In] ref long pstart, [In] ref long pstop, ushort wStartCookie, ushort wStopCookie);
        void AllocCapFile([MarshalAs(UnmanagedType.LPWStr)] string lpstr, ulong dwlSize);
        /// <summary>
        /// fAllowEscAbort is an int, not a bool, so no bool conversion takes place. pCallback can
        /// be a managed implementation, which is passed through a COM callable wrapper.
        /// </summary>
        void CopyCaptureFile([MarshalAs(UnmanagedType.LPWStr)] string lpwstrOld, [MarshalAs(UnmanagedType.LPWStr)] string lpwstrNew, int fAllowEscAbort, IAMCopyCaptureFileProgress pCallback);
    }

    /// <summary>
    /// Repeats the members of ICaptureGraphBuilder, but adds a pType Guid after pCategory in
    /// RemoteFindInterface, RenderStreamUNTESTED and ControlStream, and adds FindPin at the end. It
    /// has its own IID and vtable, so an object that answers only ICaptureGraphBuilder's IID cannot
    /// be cast to it.
    /// </summary>
    [TypeLibType((TypeLibTypeFlags)0)]
    [Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICaptureGraphBuilder2
    {
        IGraphBuilder Filtergraph { get; set; }
        void SetOutputFileName([In] ref Guid pType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrFile, out IBaseFilter ppf, out IFileSinkFilter ppSink);
        /// <summary>
        /// Both Guids and riid are passed by pointer and not copied back. The interface found comes
        /// back as an untyped object, which the caller casts to the type named by riid.
        /// </summary>
        void RemoteFindInterface([In] ref Guid pCategory, [In] ref Guid pType, IBaseFilter pf, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppint);
        void RenderStreamUNTESTED([In] ref Guid pCategory, [In] ref Guid pType, [MarshalAs(UnmanagedType.IUnknown)] object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
        void ControlStream([In] ref Guid pCategory, [In] ref Guid pType, IBaseFilter pFilter, [In] ref long pstart, [In] ref long pstop, ushort wStartCookie, ushort wStopCookie);
        void AllocCapFile([MarshalAs(UnmanagedType.LPWStr)] string lpstr, ulong dwlSize);
        void CopyCaptureFile([MarshalAs(UnmanagedType.LPWStr)] string lpwstrOld, [MarshalAs(UnmanagedType.LPWStr)] string lpwstrNew, int fAllowEscAbort, IAMCopyCaptureFileProgress pCallback);
        /// <summary>
        /// FindPin comes last, so it takes the slot after CopyCaptureFile. pSource accepts any
        /// object as IUnknown, pindir is marshalled as its underlying integer, and fUnconnected is
        /// an int flag.
        /// </summary>
        void FindPin([MarshalAs(UnmanagedType.IUnknown)] object pSource, PinDirection pindir, [In] ref Guid pCategory, [In] ref Guid pType, int fUnconnected, int num, out IPin ppPin);
    }
}
