/*
 * Declares managed views of unmanaged COM interfaces for a media pipeline: pins, filters, samples,
 * allocators, seeking, event delivery, overlays, monikers, persistence, property bags and resource
 * arbitration. None of them has a body. The runtime uses each Guid to query the native object for
 * the interface, then calls its vtable slots in the order the members are declared here. The types
 * refer to one another: IPin hands out media-type enumerators, IMemAllocator hands out and takes
 * back IMediaSample, and IMediaFilter holds an IReferenceClock. Methods without PreserveSig turn a
 * failing HRESULT into an exception, while PreserveSig methods return the HRESULT as an int for
 * the caller to check.
 */
namespace Interop.AXExtendLib {
    
    
    /// <summary>
    /// ComImport with InterfaceIsIUnknown means the managed members map, in declaration order, to
    /// the slots that follow QueryInterface, AddRef and Release. Reordering, inserting or removing
    /// a member shifts every later slot and makes calls land on the wrong native method.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("B8E8BD60-0BFE-11D0-AF91-00AA00B67A42")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IIPDVDec {
        
        /// <summary>
        /// A read/write property takes two consecutive slots, getter first and then setter. The
        /// native getter's out parameter becomes the property value, and a failing HRESULT from
        /// either accessor is thrown as an exception.
        /// </summary>
        int IPDisplay {
            get;
            set;
        }
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("31EFAC30-515C-11D0-A9AA-00AA0061BE93")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IKsPropertySet {
        
        /// <summary>
        /// Each ref byte is pinned and passed as a pointer to that byte, and the following uint
        /// gives the callee the byte count to read from there. The caller must lay out at least
        /// that many bytes starting at the referenced element, for example by passing ref buffer[0]
        /// with buffer.Length.
        /// </summary>
        void RemoteSet([System.Runtime.InteropServices.InAttribute()] ref System.Guid guidPropSet, uint dwPropID, [System.Runtime.InteropServices.InAttribute()] ref byte pInstanceData, uint cbInstanceData, [System.Runtime.InteropServices.InAttribute()] ref byte pPropData, uint cbPropData);
        
        /// <summary>
        /// The instance data goes in as in RemoteSet. pPropData is written through a pointer,
        /// cbPropData tells the callee how much room lies behind it, and pcbReturned receives the
        /// number of bytes actually written.
        /// </summary>
        void RemoteGet([System.Runtime.InteropServices.InAttribute()] ref System.Guid guidPropSet, uint dwPropID, [System.Runtime.InteropServices.InAttribute()] ref byte pInstanceData, uint cbInstanceData, out byte pPropData, uint cbPropData, out uint pcbReturned);
        
        /// <summary>
        /// The guid is passed by reference as a pointer to the caller's GUID. The support flags
        /// come back through pTypeSupport as a raw uint.
        /// </summary>
        void QuerySupported([System.Runtime.InteropServices.InAttribute()] ref System.Guid guidPropSet, uint dwPropID, out uint pTypeSupport);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D0E04C47-25B8-4369-925A-362A01D95444")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IMPEG2StreamIdMap {
        
        /// <summary>
        /// The four values are passed by value with no checking on the managed side, and a failing
        /// HRESULT throws.
        /// </summary>
        void MapStreamId(uint ulStreamId, uint MediaSampleContent, uint ulSubstreamFilterValue, int iDataOffset);
        
        /// <summary>
        /// culStreamId is a count and pulStreamId refers to the first of that many uint values. The
        /// callee reads culStreamId entries starting at that reference, so they must be laid out
        /// contiguously, as in ref ids[0] with ids.Length.
        /// </summary>
        void UnmapStreamId(uint culStreamId, [System.Runtime.InteropServices.InAttribute()] ref uint pulStreamId);

        /// <summary>
        /// A get-only property: the native out pointer to the enumerator is returned as the
        /// property value.
        /// </summary>
        IEnumStreamIdMap EnumStreamIdMap {
            get;
        }
    }
    
    /// <summary>
    /// InterfaceIsDual places these slots after the IDispatch members, so the vtable starts later
    /// than for the IUnknown-only interfaces here. Every member except FreeEventParams is
    /// PreserveSig, so a timeout or failure comes back as a nonzero HRESULT instead of an
    /// exception.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("56a868b6-0ad4-11ce-b03a-0020af0ba770")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IMediaEvent {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEventHandle(out System.IntPtr hEvent);
        
        /// <summary>
        /// Fills the event code and two int parameters. Because of PreserveSig the out values are
        /// only meaningful when the returned HRESULT indicates success, so callers must test the
        /// int before reading them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEvent(out Interop.AXExtendLib.EventCode lEventCode, out int lParam1, out int lParam2, [System.Runtime.InteropServices.InAttribute()] int msTimeout);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int WaitForCompletion([System.Runtime.InteropServices.InAttribute()] int msTimeout, out Interop.AXExtendLib.EventCode pEvCode);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int CancelDefaultHandling([System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.EventCode lEvCode);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RestoreDefaultHandling([System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.EventCode lEvCode);
        
        /// <summary>
        /// Unlike the other members, this one has no PreserveSig: a failing HRESULT is thrown as an
        /// exception and any success code is discarded.
        /// </summary>
        void FreeEventParams([System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.EventCode lEvCode, [System.Runtime.InteropServices.InAttribute()] int lParam1, [System.Runtime.InteropServices.InAttribute()] int lParam2);
    }
    
    /// <summary>
    /// COM interop lays out only the members declared directly on an interface, so the six
    /// IMediaEvent members are declared again here, first and in the same order. That keeps the
    /// three added members in the slots after them. Here FreeEventParams is PreserveSig and returns
    /// its HRESULT, unlike the base declaration.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("56a868c0-0ad4-11ce-b03a-0020af0ba770")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IMediaEventEx : Interop.AXExtendLib.IMediaEvent {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEventHandle(out System.IntPtr hEvent);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEvent(out Interop.AXExtendLib.EventCode lEventCode, out int lParam1, out int lParam2, [System.Runtime.InteropServices.InAttribute()] int msTimeout);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int WaitForCompletion([System.Runtime.InteropServices.InAttribute()] int msTimeout, out Interop.AXExtendLib.EventCode pEvCode);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int CancelDefaultHandling([System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.EventCode lEvCode);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RestoreDefaultHandling([System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.EventCode lEvCode);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int FreeEventParams([System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.EventCode lEvCode, [System.Runtime.InteropServices.InAttribute()] int lParam1, [System.Runtime.InteropServices.InAttribute()] int lParam2);
        
        /// <summary>
        /// The window handle, message number and instance value are handed to the native side
        /// unchanged. IntPtr keeps the handle and instance value pointer-sized on both 32- and
        /// 64-bit processes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetNotifyWindow([System.Runtime.InteropServices.InAttribute()] System.IntPtr hwnd, [System.Runtime.InteropServices.InAttribute()] int lMsg, [System.Runtime.InteropServices.InAttribute()] System.IntPtr lInstanceData);
        
        /// <summary>
        /// The flags enum is marshaled as its underlying integer, so its values must match the
        /// native constants exactly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetNotifyFlags([System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.NotifyFlags lNoNotifyFlags);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetNotifyFlags(out Interop.AXExtendLib.NotifyFlags lplNoNotifyFlags);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("56A868A2-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IMediaEventSink {
        
        /// <summary>
        /// All three arguments are plain ints passed by value. A failing HRESULT throws because the
        /// method returns void.
        /// </summary>
        void Notify(int EventCode, int EventParam1, int EventParam2);
    }
    
    /// <summary>
    /// IMediaFilter extends IPersist, so ClassID is declared again first for the same slot-layout
    /// reason as in IMediaEventEx. The state methods and SyncSource follow in their native order.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("56A86899-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaFilter : Interop.AXExtendLib.IPersist {
        
        System.Guid ClassID {
            get;
        }

        void Stop();

        void Pause();

        /// <summary>
        /// tStart is passed by value as a 64-bit integer. Any failure surfaces as an exception.
        /// </summary>
        void Run(long tStart);

        /// <summary>
        /// The timeout goes in by value and the state comes back as the FilterState enum. Because
        /// the return is void, only failing HRESULTs reach the caller, as exceptions. A success
        /// code other than zero is not returned.
        /// </summary>
        void GetState(uint dwMilliSecsTimeout, out Interop.AXExtendLib.FilterState State);

        /// <summary>
        /// Getter and setter occupy two consecutive slots. Setting passes the clock as an interface
        /// pointer to the native object.
        /// </summary>
        Interop.AXExtendLib.IReferenceClock SyncSource {
            get;
            set;
        }
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("6025A880-C0D5-11D0-BD4E-00A0C911CE86")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaPropertyBag {
        
        /// <summary>
        /// Both arguments are ref object marked In and Out, so each travels as a VARIANT in both
        /// directions. The caller's values go in, and whatever the callee writes replaces them on
        /// return.
        /// </summary>
        void EnumProperty(uint iProperty, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref object pvarPropertyName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref object pvarPropertyValue);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("56A8689A-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaSample {
        
        void GetPointer([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.IntPtr ppBuffer);
        
        /// <summary>
        /// PreserveSig makes the native return value itself the result, so the int here is the
        /// method's direct return and not an HRESULT wrapped in an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetSize();
        
        void GetTime(out long pTimeStart, out long pTimeEnd);
        
        /// <summary>
        /// The two longs are passed as pointers to the caller's variables. In means the marshaler
        /// does not copy anything back into them.
        /// </summary>
        void SetTime([System.Runtime.InteropServices.InAttribute()] ref long pTimeStart, [System.Runtime.InteropServices.InAttribute()] ref long pTimeEnd);
        
        /// <summary>
        /// The return is void, so a failing HRESULT throws and any success code is dropped. The
        /// answer carried by a non-failing code is not visible to managed callers.
        /// </summary>
        void IsSyncPoint();
        
        /// <summary>
        /// The int acts as a Win32 BOOL: zero is false and any nonzero value is true. The same
        /// convention applies to the other int flag parameters in this namespace.
        /// </summary>
        void SetSyncPoint(int bIsSyncPoint);
        
        void IsPreroll();

        void SetPreroll(int bIsPreroll);
        
        /// <summary>
        /// Like GetSize, this returns the native int directly because of PreserveSig.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetActualDataLength();
        
        void SetActualDataLength(int __MIDL_0010);
        
        void GetMediaType([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.IntPtr ppMediaType);
        
        /// <summary>
        /// The media type struct is passed by reference, so its layout must match the native
        /// structure field for field.
        /// </summary>
        void SetMediaType(ref Interop.AXExtendLib.AMMediaType pMediaType);
        
        void IsDiscontinuity();
        
        void SetDiscontinuity(int bDiscontinuity);
        
        /// <summary>
        /// Mirrors GetTime, but for the second pair of times the sample carries. Both values come
        /// back through out longs.
        /// </summary>
        void GetMediaTime(out long pTimeStart, out long pTimeEnd);
        
        void SetMediaTime([System.Runtime.InteropServices.InAttribute()] ref long pTimeStart, [System.Runtime.InteropServices.InAttribute()] ref long pTimeEnd);
    }
    
    [System.Runtime.InteropServices.GuidAttribute("36b73880-c2c8-11cf-8b46-00805f6cef60")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaSeeking {
        
        /// <summary>
        /// The capability flags come back as the enum's integer value.
        /// </summary>
        void GetCapabilities(out Interop.AXExtendLib.AMSeekingSeekingCapabilities pCapabilities);
        
        /// <summary>
        /// The caller passes in the capabilities to test, and the same variable then holds the
        /// value the callee wrote back.
        /// </summary>
        void CheckCapabilities([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref Interop.AXExtendLib.AMSeekingSeekingCapabilities pCapabilities);
        
        /// <summary>
        /// UnmanagedType.LPStruct on a Guid passes a pointer to a GUID built from the managed
        /// value, which is what a native GUID pointer parameter expects.
        /// </summary>
        void IsFormatSupported([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] System.Guid pFormat);
        
        void QueryPreferredFormat(out System.Guid pFormat);
        
        void GetTimeFormat(out System.Guid pFormat);
        
        void IsUsingTimeFormat([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] System.Guid pFormat);
        
        void SetTimeFormat([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] System.Guid pFormat);
        
        /// <summary>
        /// Duration, stop and current position each come back through an out long. Their units
        /// depend on the time format selected with SetTimeFormat.
        /// </summary>
        void GetDuration(out long pDuration);
        
        void GetStopPosition(out long pStop);
        
        void GetCurrentPosition(out long pCurrent);
        
        void ConvertTimeFormat(out long pTarget, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.Guid pTargetFormat, [System.Runtime.InteropServices.InAttribute()] long Source, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.Guid pSourceFormat);
        
        /// <summary>
        /// The current and stop positions are pointers that are both read and written, and each has
        /// its own flags value. After the call, the two longs hold whatever the callee wrote back.
        /// </summary>
        void SetPositions([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref long pCurrent, [System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.AMSeekingSeekingFlags dwCurrentFlags, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref long pStop, [System.Runtime.InteropServices.InAttribute()] Interop.AXExtendLib.AMSeekingSeekingFlags dwStopFlags);
        
        void GetPositions(out long pCurrent, out long pStop);
        
        /// <summary>
        /// Returns the earliest and latest positions through two out longs in one call.
        /// </summary>
        void GetAvailable(out long pEarliest, out long pLatest);
        
        /// <summary>
        /// The rate is passed by value as a double.
        /// </summary>
        void SetRate([System.Runtime.InteropServices.InAttribute()] double dRate);
        
        void GetRate(out double pdRate);
        
        void GetPreroll(out long pllPreroll);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("56A8689C-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMemAllocator {
        
        /// <summary>
        /// The requested properties go in by reference, and what the callee settles on is written
        /// to pActual. Callers should read pActual rather than assume the request was applied
        /// unchanged.
        /// </summary>
        void SetProperties([System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.AllocatorProperties pRequest, out Interop.AXExtendLib.AllocatorProperties pActual);
        
        /// <summary>
        /// The native out parameter is surfaced as the return value, so the struct comes back
        /// directly, and a failure throws.
        /// </summary>
        Interop.AXExtendLib.AllocatorProperties GetProperties();
        
        /// <summary>
        /// Commit and Decommit are separate slots with no arguments, and either throws on a failing
        /// HRESULT.
        /// </summary>
        void Commit();
        
        void Decommit();
        
        /// <summary>
        /// The sample is returned through ppBuffer, and the two times are passed as pointers that
        /// are not copied back. The flags are handed through as a raw uint.
        /// </summary>
        void GetBuffer(out Interop.AXExtendLib.IMediaSample ppBuffer, [System.Runtime.InteropServices.InAttribute()] ref long pStartTime, [System.Runtime.InteropServices.InAttribute()] ref long pEndTime, uint dwFlags);
        
        /// <summary>
        /// Takes back a sample obtained from GetBuffer, passing it as an interface pointer.
        /// </summary>
        void ReleaseBuffer(Interop.AXExtendLib.IMediaSample pBuffer);
    }
    
    /// <summary>
    /// Each IMoniker method is declared with the same argument order as its native slot. pbc and
    /// pmkToLeft recur across binding, running-state, timestamp and display-name calls.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0000000F-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMoniker {
        
        /// <summary>
        /// The interface id is passed by reference. The result is marshaled as IUnknown, so the
        /// caller gets a plain object and must cast it to the interface named by riidResult.
        /// </summary>
        void RemoteBindToObject(Interop.AXExtendLib.IBindCtx pbc, Interop.AXExtendLib.IMoniker pmkToLeft, [System.Runtime.InteropServices.In] ref System.Guid riidResult, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] [System.Runtime.InteropServices.Out] out object ppvResult);

        void RemoteBindToStorage(Interop.AXExtendLib.IBindCtx pbc, Interop.AXExtendLib.IMoniker pmkToLeft, [System.Runtime.InteropServices.In] ref System.Guid riid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] [System.Runtime.InteropServices.Out] out object ppvObj);

        /// <summary>
        /// ppmkToLeft is both read and written, so the caller's variable may be replaced by the
        /// callee. The reduced moniker comes back separately through ppmkReduced.
        /// </summary>
        void Reduce(Interop.AXExtendLib.IBindCtx pbc, uint dwReduceHowFar, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref Interop.AXExtendLib.IMoniker ppmkToLeft, out Interop.AXExtendLib.IMoniker ppmkReduced);
        
        /// <summary>
        /// The int flag follows the BOOL convention. The combined moniker is returned through
        /// ppmkComposite.
        /// </summary>
        void ComposeWith(Interop.AXExtendLib.IMoniker pmkRight, int fOnlyIfNotGeneric, out Interop.AXExtendLib.IMoniker ppmkComposite);
        
        /// <summary>
        /// fForward follows the BOOL convention, and the enumerator comes back through an out
        /// parameter.
        /// </summary>
        void Enum(int fForward, out Interop.AXExtendLib.IEnumMoniker ppenumMoniker);
        
        /// <summary>
        /// Returns void, so a failing HRESULT throws and a non-failing result code is not visible
        /// to the caller.
        /// </summary>
        void IsEqual(Interop.AXExtendLib.IMoniker pmkOtherMoniker);
        
        /// <summary>
        /// A get-only property: the native out uint becomes the property value.
        /// </summary>
        uint Hash {
            get;
        }

        void IsRunning(Interop.AXExtendLib.IBindCtx pbc, Interop.AXExtendLib.IMoniker pmkToLeft, Interop.AXExtendLib.IMoniker pmkNewlyRunning);
        
        /// <summary>
        /// The time comes back as the interop FILETIME struct, whose two 32-bit halves must be
        /// combined to form the full 64-bit value.
        /// </summary>
        void GetTimeOfLastChange(Interop.AXExtendLib.IBindCtx pbc, Interop.AXExtendLib.IMoniker pmkToLeft, out System.Runtime.InteropServices.FILETIME pfiletime);

        Interop.AXExtendLib.IMoniker Inverse {
            get;
        }

        void CommonPrefixWith(Interop.AXExtendLib.IMoniker pmkOther, out Interop.AXExtendLib.IMoniker ppmkPrefix);
        
        void RelativePathTo(Interop.AXExtendLib.IMoniker pmkOther, out Interop.AXExtendLib.IMoniker ppmkRelPath);
        
        /// <summary>
        /// The native wide string is converted to a managed string. The marshaler then frees the
        /// native buffer with CoTaskMemFree, so the callee must allocate it with the COM task
        /// allocator.
        /// </summary>
        void GetDisplayName(Interop.AXExtendLib.IBindCtx pbc, Interop.AXExtendLib.IMoniker pmkToLeft, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] out string ppszDisplayName);
        
        /// <summary>
        /// The display name is passed in as a wide string. pchEaten reports how many characters
        /// were consumed, and the resulting moniker comes back through ppmkOut.
        /// </summary>
        void ParseDisplayName(Interop.AXExtendLib.IBindCtx pbc, Interop.AXExtendLib.IMoniker pmkToLeft, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszDisplayName, out uint pchEaten, out Interop.AXExtendLib.IMoniker ppmkOut);
        
        uint IsSystemMoniker {
            get;
        }
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("436EEE9C-264F-4242-90E1-4E330C107512")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IMpeg2Demultiplexer {
        
        /// <summary>
        /// Creates a pin from a media type passed by reference and a wide-string name, and returns
        /// the new pin. The other two methods identify pins by the same name string.
        /// </summary>
        void CreateOutputPin([System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.AMMediaType pMediaType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPinName, out Interop.AXExtendLib.IPin ppIPin);
        
        void SetOutputPinMediaType([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPinName, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.AMMediaType pMediaType);

        void DeleteOutputPin([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPinName);
    }
    
    /// <summary>
    /// The explicit values are what crosses to native code, so they must not be renumbered or
    /// reordered.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public enum INTERLEAVE {
        
        NONE = 0,
        
        CAPTURE = 1,
        
        FULL = 2,
        
        NONE_BUFFERED = 3,
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("56A868A1-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IOverlay {
        
        void GetPalette(out uint pdwColors, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.IntPtr ppPalette);
        
        /// <summary>
        /// dwColors is a count and pPalette refers to the first entry. The callee reads that many
        /// PALETTEENTRY structs starting there, so they must be contiguous, for example ref
        /// palette[0].
        /// </summary>
        void SetPalette(uint dwColors, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.PALETTEENTRY pPalette);

        /// <summary>
        /// Get-only, so it takes a single slot. The next property has both accessors and takes two.
        /// </summary>
        Interop.AXExtendLib.COLORKEY DefaultColorKey {
            get;
        }

        /// <summary>
        /// Despite the property form, the getter and setter occupy consecutive slots and exchange
        /// the COLORKEY struct by value.
        /// </summary>
        Interop.AXExtendLib.COLORKEY GetColorKey {
            get;
            set;
        }

        void GetWindowHandle([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.IntPtr pHwnd);
        
        void GetClipList(out Interop.AXExtendLib.RECT pSourceRect, out Interop.AXExtendLib.RECT pDestinationRect, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.IntPtr ppRgnData);
        
        /// <summary>
        /// Both rectangles come back through out parameters as RECT structs.
        /// </summary>
        void GetVideoPosition(out Interop.AXExtendLib.RECT pSourceRect, out Interop.AXExtendLib.RECT pDestinationRect);
        
        /// <summary>
        /// Registers an IOverlayNotify sink together with an interests mask. Unadvise takes no
        /// argument, so the registration it ends is not identified by a cookie as in
        /// IReferenceClock.
        /// </summary>
        void Advise(Interop.AXExtendLib.IOverlayNotify pOverlayNotify, uint dwInterests);
        
        void Unadvise();
    }
    
    /// <summary>
    /// A managed class can implement this interface and be passed to IOverlay.Advise. The native
    /// side then calls these methods with pointers to its own structs.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("56A868A0-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IOverlayNotify {
        
        void OnPaletteChange(uint dwColors, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.PALETTEENTRY pPalette);
        
        /// <summary>
        /// All three structs arrive by reference and are marked In, so changes an implementer makes
        /// to them are not copied back to the caller.
        /// </summary>
        void OnClipChange([System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.RECT pSourceRect, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.RECT pDestinationRect, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.RGNDATA pRgnData);
        
        void OnColorKeyChange([System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.COLORKEY pColorKey);
        
        void OnPositionChange([System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.RECT pSourceRect, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.RECT pDestinationRect);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("680EFA10-D535-11D1-87C8-00A0C9223196")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOverlayNotify2 {
        
        /// <summary>
        /// Declared independently, not derived from IOverlayNotify, so its single method sits
        /// directly after the IUnknown slots.
        /// </summary>
        void OnDisplayChange([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)] [System.Runtime.InteropServices.ComConversionLossAttribute()] System.IntPtr hMonitor);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0000010C-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersist {
        
        /// <summary>
        /// The class identifier is exposed as a get-only property whose native out parameter
        /// becomes the returned Guid.
        /// </summary>
        System.Guid ClassID {
            get;
        }
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("5738E040-B67F-11D0-BD4D-00A0C911CE86")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IPersistMediaPropertyBag {
        
        void InitNew();
        
        /// <summary>
        /// Load and Save take the media property bag declared above plus an error log, both as
        /// interface pointers.
        /// </summary>
        void Load(Interop.AXExtendLib.IMediaPropertyBag pPropBag, Interop.AXExtendLib.IErrorLog pErrorLog);

        /// <summary>
        /// Both int flags follow the BOOL convention.
        /// </summary>
        void Save(Interop.AXExtendLib.IMediaPropertyBag pPropBag, int fClearDirty, int fSaveAllProperties);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.GuidAttribute("00000109-0000-0000-C000-000000000046")]
    public interface IPersistStream {
        
        void IsDirty();

        /// <summary>
        /// Load and Save take the stream as an interface pointer. Save's int flag follows the BOOL
        /// convention.
        /// </summary>
        void Load(Interop.AXExtendLib.IStream pstm);

        void Save(Interop.AXExtendLib.IStream pstm, int fClearDirty);

        /// <summary>
        /// The native out ULARGE_INTEGER surfaces as a 64-bit unsigned property value.
        /// </summary>
        ulong SizeMax {
            get;
        }
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("56A86891-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public interface IPin {
        
        /// <summary>
        /// The media type is passed as a pointer to the caller's struct and marked In, so nothing
        /// is copied back into it.
        /// </summary>
        void Connect(Interop.AXExtendLib.IPin pReceivePin, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.AMMediaType pmt);

        void ReceiveConnection(Interop.AXExtendLib.IPin pConnector, [System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.AMMediaType pmt);

        void Disconnect();
        
        /// <summary>
        /// PreserveSig returns the HRESULT instead of throwing. Callers must check it before using
        /// ppPin, since an unconnected pin is reported through that code rather than an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ConnectedTo(out Interop.AXExtendLib.IPin ppPin);
        
        /// <summary>
        /// The connection's media type is copied into the caller's AMMediaType through an out
        /// parameter.
        /// </summary>
        void ConnectionMediaType(out Interop.AXExtendLib.AMMediaType pmt);

        /// <summary>
        /// Both properties are get-only and return a struct or enum through the native out
        /// parameter.
        /// </summary>
        Interop.AXExtendLib.PinInfo PinInfo {
            get;
        }

        Interop.AXExtendLib.PinDirection Direction {
            get;
        }
        
        /// <summary>
        /// The return-value marshaling converts the native wide string and frees it with
        /// CoTaskMemFree, so the pin must allocate it with the COM task allocator.
        /// </summary>
        string Id {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            get;
        }
        
        void QueryAccept([System.Runtime.InteropServices.InAttribute()] ref Interop.AXExtendLib.AMMediaType pmt);

        Interop.AXExtendLib.IEnumMediaTypes EnumMediaTypes {
            get;
        }
        
        /// <summary>
        /// nPin goes in as the caller's capacity and comes back as the count reported by the
        /// callee. apPin is declared as a single out pin, not an array.
        /// </summary>
        void QueryInternalConnections(out Interop.AXExtendLib.IPin apPin, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref uint nPin);

        void EndOfStream();

        void BeginFlush();

        void EndFlush();
        
        /// <summary>
        /// The segment start and stop go in as 64-bit values and the rate as a double, all by
        /// value.
        /// </summary>
        void NewSegment(long tStart, long tStop, double dRate);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("55272A00-42CB-11CE-8135-00AA004BB851")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyBag {
        
        /// <summary>
        /// The value comes back as a VARIANT converted to object. pUnkObj is passed as a raw
        /// IUnknown, and varType is a plain uint handed to the callee.
        /// </summary>
        void RemoteRead([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPropName, [System.Runtime.InteropServices.OutAttribute()] out object pVar, Interop.AXExtendLib.IErrorLog pErrorLog, uint varType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pUnkObj);
        
        /// <summary>
        /// pVar is passed as a pointer to a VARIANT built from the managed object and is not copied
        /// back.
        /// </summary>
        void Write([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszPropName, [System.Runtime.InteropServices.InAttribute()] ref object pVar);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.GuidAttribute("56A868A5-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IQualityControl {
        
        /// <summary>
        /// The Quality struct is passed by value, so its layout must match the native struct
        /// exactly.
        /// </summary>
        void Notify(Interop.AXExtendLib.IBaseFilter pSelf, Interop.AXExtendLib.Quality q);
        
        /// <summary>
        /// Hands another IQualityControl to the callee as an interface pointer.
        /// </summary>
        void SetSink(Interop.AXExtendLib.IQualityControl piqc);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("56A86897-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IReferenceClock {
        
        /// <summary>
        /// Reading Time calls the native getter each time and returns its 64-bit value.
        /// </summary>
        long Time {
            get;
        }

        /// <summary>
        /// Each advise call returns a cookie through pdwAdviseCookie. That cookie is the only
        /// argument Unadvise takes, so callers must keep it to cancel the request.
        /// </summary>
        void AdviseTime(long baseTime, long streamTime, uint hEvent, out uint pdwAdviseCookie);

        void AdvisePeriodic(long startTime, long periodTime, uint hSemaphore, out uint pdwAdviseCookie);
        
        void Unadvise(uint dwAdviseCookie);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.GuidAttribute("7B3A2F01-0751-48DD-B556-004785171C54")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRegisterServiceProvider {
        
        /// <summary>
        /// The service guid is passed by reference and the object as a raw IUnknown pointer.
        /// </summary>
        void RegisterService([System.Runtime.InteropServices.InAttribute()] ref System.Guid guidService, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punkObject);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.GuidAttribute("56A868AD-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IResourceConsumer {
        
        /// <summary>
        /// Both methods take a resource id as an int and throw on a failing HRESULT.
        /// </summary>
        void AcquireResource(int idResource);
        
        void ReleaseResource(int idResource);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("56A868AC-0AD4-11CE-B03A-0020AF0BA770")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IResourceManager {

        /// <summary>
        /// Registers a name with a count and returns an int token through plToken.
        /// </summary>
        void Register([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pName, int cResource, out int plToken);

        /// <summary>
        /// cResource is a count and palTokens refers to the first of that many int tokens. The
        /// callee reads them contiguously from that reference, for example ref tokens[0], and
        /// returns a new token through plToken.
        /// </summary>
        void RegisterGroup([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pName, int cResource, [System.Runtime.InteropServices.InAttribute()] ref int palTokens, out int plToken);

        /// <summary>
        /// The focus object is passed as a raw IUnknown and the consumer as the IResourceConsumer
        /// interface declared above.
        /// </summary>
        void RequestResource(int idResource, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pFocusObject, Interop.AXExtendLib.IResourceConsumer pConsumer);
        
        /// <summary>
        /// hr is passed as a uint, so a failing HRESULT value, which has the high bit set, must be
        /// cast from int with unchecked conversion before the call.
        /// </summary>
        void NotifyAcquire(int idResource, Interop.AXExtendLib.IResourceConsumer pConsumer, uint hr);
        
        /// <summary>
        /// bStillWant follows the BOOL convention.
        /// </summary>
        void NotifyRelease(int idResource, Interop.AXExtendLib.IResourceConsumer pConsumer, int bStillWant);
        
        void CancelRequest(int idResource, Interop.AXExtendLib.IResourceConsumer pConsumer);

        /// <summary>
        /// SetFocus and ReleaseFocus both take the focus object as a raw IUnknown pointer.
        /// </summary>
        void SetFocus([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pFocusObject);

        void ReleaseFocus([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pFocusObject);
    }
}
