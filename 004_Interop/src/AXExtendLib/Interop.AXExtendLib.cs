/*
 * Declares managed mirrors of COM enums, structures and IUnknown-based interfaces so .NET code can
 * call native COM objects through runtime-callable wrappers. The enums and structs carry values
 * across calls, and the interfaces take or return them. For example, IAMBufferNegotiation
 * exchanges AllocatorProperties, and IAMCertifiedOutputProtection passes the AMCOPP structures.
 * The interfaces hold no state of their own: each call reaches the native object behind a wrapper
 * obtained by casting a COM object, which issues QueryInterface with that interface's Guid. Member
 * declaration order fixes vtable slots, so members must not be reordered, inserted or removed.
 */
namespace Interop.AXExtendLib
{
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ADVISE is a bit-flag set in which each nonzero member has its own bit, so members combine,
    /// e.g. CLIPPING | POSITION = 1 + 8 = 9; NONE (0) means no bit is set. TypeLibTypeAttribute
    /// with 0 records that no type-library flags apply, as it does on every type here.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum ADVISE
    {
        
        NONE = 0,
        
        CLIPPING = 1,
        
        PALETTE = 2,
        
        COLORKEY = 4,
        
        POSITION = 8,
        
        DISPLAY_CHANGE = 16,
    }

    /// <summary>
    /// The fixed fields plus the declared array length add up to 4096 bytes: two 16-byte Guids, two
    /// 4-byte uints and 4056 bytes of CommandData. This struct goes to ProtectionCommand by
    /// reference.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct AMCOPPCommand
    {
        
        public System.Guid macKDI;
        
        public System.Guid guidCommandID;
        
        public uint dwSequence;
        
        public uint cbSizeData;
        
        [MarshalAsAttribute(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=4056)]
        public byte[] CommandData;
    }

    /// <summary>
    /// Wraps a single array declared at 256 bytes, handed by reference to SessionSequenceStart.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct AMCOPPSignature
    {
        
        [MarshalAsAttribute(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=256)]
        public byte[] Signature;
    }

    /// <summary>
    /// Uses the same 4096-byte total as AMCOPPCommand (16 + 16 + 4 + 4 + 4056) and is the input
    /// side of ProtectionStatus.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct AMCOPPStatusInput
    {
        
        public System.Guid rApp;
        
        public System.Guid guidStatusRequestID;
        
        public uint dwSequence;
        
        public uint cbSizeData;
        
        [MarshalAsAttribute(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=4056)]
        public byte[] StatusData;
    }

    /// <summary>
    /// The output side of ProtectionStatus has one Guid and one uint, which leaves 4076 bytes, so
    /// the total is again 4096 (16 + 4 + 4076).
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct AMCOPPStatusOutput
    {
        
        public System.Guid macKDI;
        
        public uint cbSizeData;
        
        [MarshalAsAttribute(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=4076)]
        public byte[] COPPStatus;
    }

    /// <summary>
    /// Each nonzero member is a distinct power of two starting at 2, so ORed values such as
    /// MIRRORLEFTRIGHT | DEINTERLACE = 10 stay decodable. The enum has no FlagsAttribute, so such
    /// combinations print as plain numbers.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMOVERLAYFX
    {
        
        NOFX = 0,
        
        MIRRORLEFTRIGHT = 2,
        
        MIRRORUPDOWN = 4,
        
        DEINTERLACE = 8,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMPROPERTY_PIN
    {
        
        CATEGORY = 0,
        
        MEDIUM = 1,
    }

    /// <summary>
    /// RESERVE is zero, so it means the UNRESERVE bit is absent. Test it with (value &amp;
    /// UNRESERVE) == 0, because HasFlag(RESERVE) is true for every value.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum AMRESCTL_RESERVEFLAGS
    {
        
        RESERVE = 0,
        
        UNRESERVE = 1,
    }

    [FlagsAttribute()]
    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMSTREAMSELECTENABLEFLAGS
    {
        
        ENABLE = 1,
        
        ENABLEALL = 2,
    }

    [FlagsAttribute()]
    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMSTREAMSELECTINFOFLAGS
    {
        
        ENABLED = 1,
        
        EXCLUSIVE = 2,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMTVAudioEventType
    {
        
        CHANGED = 1,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMTunerEventType
    {
        
        CHANGED = 1,
    }

    /// <summary>
    /// DEFAULT is 0 and each other mode is a single bit, so a mask such as TV | FM_RADIO equals 3.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum AMTunerModeType
    {
        
        DEFAULT = 0,
        
        TV = 1,
        
        FM_RADIO = 2,
        
        AM_RADIO = 4,
        
        DSS = 8,
    }

    /// <summary>
    /// The values are signed. Read into a uint, HASNOSIGNALSTRENGTH (-1) becomes 4294967295, so
    /// compare it as an int.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMTunerSignalStrength
    {
        
        HASNOSIGNALSTRENGTH = -1,
        
        NOSIGNAL = 0,
        
        SIGNALPRESENT = 1,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum AMTunerSubChannel
    {
        
        NO_TUNE = -2,
        
        DEFAULT = -1,
    }

    /// <summary>
    /// The members run from 1 to 12 without gaps. IAMAudioRendererStats.GetStatParam takes them as
    /// uint, so cast each one, e.g. (uint)JITTER is 12.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public enum AM_AUDIO_RENDERER_STAT_PARAM
    {
        
        BREAK_COUNT = 1,
        
        SLAVE_MODE = 2,
        
        SILENCE_DUR = 3,
        
        LAST_BUFFER_DUR = 4,
        
        DISCONTINUITIES = 5,
        
        SLAVE_RATE = 6,
        
        SLAVE_DROPWRITE_DUR = 7,
        
        SLAVE_HIGHLOWERROR = 8,
        
        SLAVE_LASTHIGHLOWERROR = 9,
        
        SLAVE_ACCUMERROR = 10,
        
        BUFFERFULLNESS = 11,
        
        JITTER = 12,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum AM_FILE
    {
        
        OVERWRITE = 1,
    }

    /// <summary>
    /// AM_FILESINK_FLAGS.AM_FILE_OVERWRITE and AM_FILE.OVERWRITE both equal 1, so a cast between
    /// the two enums keeps the member.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public enum AM_FILESINK_FLAGS
    {
        
        AM_FILE_OVERWRITE = 1,
    }

    [FlagsAttribute()]
    [TypeLibTypeAttribute(((short)(0)))]
    public enum AM_FILTER_MISC_FLAGS
    {
        
        IS_RENDERER = 1,
        
        IS_SOURCE = 2,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum AM_INTF_SEARCH_FLAGS
    {
        
        INPUT_PIN = 1,
        
        OUTPUT_PIN = 2,
        
        FILTER = 4,
    }

    /// <summary>
    /// The low bits 1, 2 and 4 sit beside the high bits 65536 (0x10000) and 131072 (0x20000). For
    /// example, INTERNAL_RM | USE_STREAM_CLOCK gives 65537.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum AM_PUSHSOURCE_FLAGS
    {
        
        INTERNAL_RM = 1,
        
        NOT_LIVE = 2,
        
        PRIVATE_CLOCK = 4,
        
        USE_STREAM_CLOCK = 65536,
        
        USE_CLOCK_CHAIN = 131072,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum AM_RENSDEREXFLAGS
    {
        
        RENDERTOEXISTINGRENDERERS = 1,
    }

    /// <summary>
    /// The assigned values are 1, 2, 4 and 16, and bit 8 is not used. AM_STREAM_INFO_FLAGS repeats
    /// the same numbers under prefixed names, so a cast between the two enums preserves each
    /// member.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum AM_STREAM_INFO
    {
        
        START_DEFINED = 1,
        
        STOP_DEFINED = 2,
        
        DISCARDING = 4,
        
        STOP_SEND_EXTRA = 16,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum AM_STREAM_INFO_FLAGS
    {
        
        AM_STREAM_INFO_START_DEFINED = 1,
        
        AM_STREAM_INFO_STOP_DEFINED = 2,
        
        AM_STREAM_INFO_DISCARDING = 4,
        
        AM_STREAM_INFO_STOP_SEND_EXTRA = 16,
    }

    /// <summary>
    /// Holds four int fields laid out in order. GetAllocatorProperties returns one by value, and
    /// SuggestAllocatorProperties reads one passed by reference.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct AllocatorProperties
    {
        
        public int cBuffers;
        
        public int cbBuffer;
        
        public int cbAlign;
        
        public int cbPrefix;
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum CK
    {
        
        NOCOLORKEY = 0,
        
        INDEX = 1,
        
        RGB = 2,
    }

    /// <summary>
    /// Each pointer field is followed by its own length field. The pointers are raw IntPtr values,
    /// so the marshaler copies only the address and never allocates or frees the memory behind it.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct COAUTHIDENTITY
    {
        
        [MarshalAsAttribute(UnmanagedType.I4)]
        [ComConversionLoss()]
        public System.IntPtr User;
        
        public uint UserLength;
        
        [MarshalAsAttribute(UnmanagedType.I4)]
        [ComConversionLoss()]
        public System.IntPtr Domain;
        
        public uint DomainLength;
        
        [MarshalAsAttribute(UnmanagedType.I4)]
        [ComConversionLoss()]
        public System.IntPtr Password;
        
        public uint PasswordLength;
        
        public uint Flags;
    }

    /// <summary>
    /// pwszServerPrincName marshals as a null-terminated UTF-16 string. pAuthIdentityData is a raw
    /// pointer, so a COAUTHIDENTITY must first be placed in unmanaged memory, for example with
    /// Marshal.StructureToPtr, and its address stored here.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct COAUTHINFO
    {
        
        public uint dwAuthnSvc;
        
        public uint dwAuthzSvc;
        
        [MarshalAsAttribute(UnmanagedType.LPWStr)]
        public string pwszServerPrincName;
        
        public uint dwAuthnLevel;
        
        public uint dwImpersonationLevel;
        
        [MarshalAsAttribute(UnmanagedType.I4)]
        [ComConversionLoss()]
        public System.IntPtr pAuthIdentityData;
        
        public uint dwCapabilities;
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public struct COLORKEY
    {
        
        /// <summary>
        /// KeyType is a raw uint rather than CK, so a caller casts, e.g. (uint)CK.RGB is 2.
        /// </summary>
        public uint KeyType;
        
        public uint PaletteIndex;
        
        public uint LowColorValue;
        
        public uint HighColorValue;
    }

    /// <summary>
    /// These values travel as the int Flags argument of IAMCameraControl.Set and come back from Get
    /// and GetRange, so they are cast to int, e.g. (int)Manual is 2.
    /// </summary>
    [FlagsAttribute()]
    [TypeLibTypeAttribute(((short)(0)))]
    public enum CameraControlFlags
    {
        
        Auto = 1,
        
        Manual = 2,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public struct CodecAPIEventData
    {
        
        public System.Guid guid;
        
        public uint dataLength;
        
        [MarshalAsAttribute(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=3)]
        public uint[] reserved;
    }

    /// <summary>
    /// Each capability is a single bit, so a mask of CanQuality | CanKeyFrame is 5.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    [FlagsAttribute()]
    public enum CompressionCaps
    {
        
        CanQuality = 1,
        
        CanCrunch = 2,
        
        CanKeyFrame = 4,
        
        CanBFrame = 8,
        
        CanWindow = 16,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum DECIMATION_USAGE
    {
        
        LEGACY = 0,
        
        USE_DECODER_ONLY = 1,
        
        USE_VIDEOPORT_ONLY = 2,
        
        USE_OVERLAY_ONLY = 3,
        
        DEFAULT = 4,
    }

    /// <summary>
    /// DVDECODERRESOLUTION reuses 1000 to 1003, the same numbers as DVRESOLUTION, so members at the
    /// same position cast to each other. The encoder enums below use the separate 2000 range.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public enum DVDECODERRESOLUTION
    {
        
        _720x480 = 1000,
        
        _360x240 = 1001,
        
        _180x120 = 1002,
        
        _88x60 = 1003,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum DVENCODERFORMAT
    {
        
        DVSD = 2007,
        
        DVHD = 2008,
        
        DVSL = 2009,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum DVENCODERRESOLUTION
    {
        
        _720x480 = 2012,
        
        _360x240 = 2013,
        
        _180x120 = 2014,
        
        _88x60 = 2015,
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum DVENCODERVIDEOFORMAT
    {
        
        NTSC = 2000,
        
        PAL = 2001,
    }

    /// <summary>
    /// Six uint fields are followed by an array that SizeConst declares with 2 elements.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct DVINFO
    {
        
        public uint dwDVAAuxSrc;
        
        public uint dwDVAAuxCtl;
        
        public uint dwDVAAuxSrc1;
        
        public uint dwDVAAuxCtl1;
        
        public uint dwDVVAuxSrc;
        
        public uint dwDVVAuxCtl;
        
        [MarshalAsAttribute(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=2)]
        public uint[] dwDVReserved;
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum DVRESOLUTION
    {
        
        FULL = 1000,
        
        HALF = 1001,
        
        QUARTER = 1002,
        
        DC = 1003,
    }
    
    /// <summary>
    /// achName is declared as 128 ushort values rather than char, so building a string requires
    /// casting each element to char. pGraph marshals as a COM interface pointer.
    /// </summary>
    [TypeLibTypeAttribute(((short)(0)))]
    public struct FilterInfo
    {
        
        [MarshalAsAttribute(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=128)]
        public ushort[] achName;
        
        public IFilterGraph pGraph;
    }

    [TypeLibTypeAttribute(((short)(0)))]
    public enum FilterState
    {
        
        Stopped = 0,
        
        Paused = 1,
        
        Running = 2,
    }

    /// <summary>
    /// InterfaceTypeAttribute with 1 is InterfaceIsIUnknown: there is no IDispatch, and calls use
    /// vtable slots after the three IUnknown methods, in declaration order. Each accessor takes one
    /// slot, get before set, so AvailableTVFormats uses one slot and TVFormat two. No member sets
    /// PreserveSig, so a failing HRESULT throws a COMException.
    /// </summary>
    [GuidAttribute("C6E13350-30AC-11D0-A18C-00A0C9118956")]
    [TypeLibTypeAttribute(((short)(0)))]
    [InterfaceTypeAttribute(((short)(1)))]
    [ComImport()]
    public interface IAMAnalogVideoDecoder
    {
        
        int AvailableTVFormats
        {
            get;
        }
        
        int TVFormat
        {
            get;
            set;
        }
        
        int HorizontalLocked
        {
            get;
        }
        
        int VCRHorizontalLocking
        {
            get;
            set;
        }
        
        int NumberOfLines
        {
            get;
        }
        
        int OutputEnable
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The four properties occupy seven slots: one getter followed by three get/set pairs. Moving
    /// CopyProtection would shift CCEnable's slots as well.
    /// </summary>
    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("C6E133B0-30AC-11D0-A18C-00A0C9118956")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMAnalogVideoEncoder
    {
        
        int AvailableTVFormats
        {
            get;
        }
        
        int TVFormat
        {
            get;
            set;
        }
        
        int CopyProtection
        {
            get;
            set;
        }
        
        int CCEnable
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Seven read-write properties and two read-only ones give sixteen slots, in this order.
    /// MixLevel, Pan, Treble and Bass are doubles, while Enable, Mono and Loudness are ints.
    /// </summary>
    [GuidAttribute("54C39221-8380-11D0-B3F0-00AA003761C5")]
    [TypeLibTypeAttribute(((short)(0)))]
    [InterfaceTypeAttribute(((short)(1)))]
    [ComImport()]
    public interface IAMAudioInputMixer
    {
        
        int Enable
        {
            get;
            set;
        }
        
        int Mono
        {
            get;
            set;
        }
        
        double MixLevel
        {
            get;
            set;
        }
        
        double Pan
        {
            get;
            set;
        }
        
        int Loudness
        {
            get;
            set;
        }
        
        double Treble
        {
            get;
            set;
        }
        
        double TrebleRange
        {
            get;
        }
        
        double Bass
        {
            get;
            set;
        }
        
        double BassRange
        {
            get;
        }
    }

    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("22320CB2-D41A-11D2-BF7C-D7CB9DF0BF93")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMAudioRendererStats
    {
        
        /// <summary>
        /// Both results come back through out uints. Failures surface as exceptions, and any
        /// success code returns normally with the out values filled.
        /// </summary>
        void GetStatParam(
                    uint dwParam, 
            out     uint pdwParam1, 
            out     uint pdwParam2);
    }

    [GuidAttribute("56ED71A0-AF5F-11D0-B3F0-00AA003761C5")]
    [TypeLibTypeAttribute(((short)(0)))]
    [InterfaceTypeAttribute(((short)(1)))]
    [ComImport()]
    public interface IAMBufferNegotiation
    {
        
        /// <summary>
        /// [In] ref passes the struct's address without copying anything back, so the caller's copy
        /// is unchanged after the call.
        /// </summary>
        void SuggestAllocatorProperties(
                [In] ref AllocatorProperties pprop);
        
        /// <summary>
        /// The native out parameter is surfaced as the return value, so a failing HRESULT throws
        /// instead of yielding a default struct.
        /// </summary>
        AllocatorProperties GetAllocatorProperties();
    }

    [GuidAttribute("C6E13370-30AC-11D0-A18C-00A0C9118956")]
    [TypeLibTypeAttribute(((short)(0)))]
    [InterfaceTypeAttribute(((short)(1)))]
    [ComImport()]
    public interface IAMCameraControl
    {
        
        /// <summary>
        /// Property, the values and the capability flags are all plain ints. Flag bits come from
        /// CameraControlFlags cast to int.
        /// </summary>
        void GetRange(
                    int Property, 
            out     int pMin, 
            out     int pMax, 
            out     int pSteppingDelta, 
            out     int pDefault, 
            out     int pCapsFlags);
        
        void Set(
                    int Property, 
                    int lValue, 
                    int Flags);
        
        /// <summary>
        /// Get uses the same Property selector as Set and returns both the current value and its
        /// flags through out parameters.
        /// </summary>
        void Get(
                    int Property, 
            out     int lValue, 
            out     int Flags);
    }

    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("6FEDED3E-0FF1-4901-A2F1-43F7012C8515")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMCertifiedOutputProtection
    {
        
        /// <summary>
        /// A Guid and a length come back through out parameters, while the certificate location
        /// goes in as a raw IntPtr whose memory the marshaler does not manage.
        /// </summary>
        void KeyExchange(
            out     System.Guid pRandom, 
                    [MarshalAs(UnmanagedType.I4)]
                    [ComConversionLoss()]
                    System.IntPtr VarLenCertGH, 
            out     uint pdwLengthCertGH);
        
        void SessionSequenceStart(
                [In] ref AMCOPPSignature pSig);
        
        void ProtectionCommand(
                [In] ref AMCOPPCommand cmd);
        
        /// <summary>
        /// The status request goes in by reference, and the reply struct is filled through the out
        /// parameter.
        /// </summary>
        void ProtectionStatus(
                [In] ref AMCOPPStatusInput pStatusInput, 
            out     AMCOPPStatusOutput pStatusOutput);
    }
    
    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("4D5466B0-A49C-11D1-ABE8-00A0C905F375")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMClockAdjust
    {
        
        /// <summary>
        /// A set-only property adds a single vtable slot.
        /// </summary>
        long ClockDelta
        {
            set;
        }
    }
    
    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("9FD52741-176D-4B36-8F51-CA8F933223BE")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMClockSlave
    {
        
        uint ErrorTolerance
        {
            get;
            set;
        }
    }
    
    /// <summary>
    /// get_PinCounts and get_CrossbarPinInfo are declared as plain methods, so C# calls them by
    /// those names. IsRoutedTo's native out result becomes its int return value.
    /// </summary>
    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("C6E13380-30AC-11D0-A18C-00A0C9118956")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMCrossbar
    {
        
        void get_PinCounts(
            out     int OutputPinCount, 
            out     int InputPinCount);
        
        /// <summary>
        /// CanRoute reports only through its HRESULT. A failure throws, and any success code,
        /// including S_FALSE, returns normally.
        /// </summary>
        void CanRoute(
                    int OutputPinIndex, 
                    int InputPinIndex);
        
        void Route(
                    int OutputPinIndex, 
                    int InputPinIndex);
        
        int IsRoutedTo(
                    int OutputPinIndex);
        
        void get_CrossbarPinInfo(
                    int IsInputPin, 
                    int PinIndex, 
            out     int PinIndexRelated, 
            out     int PhysicalType);
    }

    /// <summary>
    /// The ref byte parameters pass the address of a single managed byte. To hand over a buffer,
    /// pass ref to its first element, e.g. ref buffer[0], which stays pinned for the call.
    /// </summary>
    [ComImport()]
    [GuidAttribute("C6545BF0-E76B-11D0-BD52-00A0C911CE86")]
    [TypeLibTypeAttribute(((short)(0)))]
    [InterfaceTypeAttribute(((short)(1)))]
    public interface IAMDevMemoryAllocator
    {
        
        void GetInfo(
            out     uint pdwcbTotalFree, 
            out     uint pdwcbLargestFree, 
            out     uint pdwcbTotalMemory, 
            out     uint pdwcbMinimumChunk);
        
        void CheckMemory(
                [In] ref byte pBuffer);
        
        /// <summary>
        /// pdwcbBuffer is in/out: the caller's value is sent and the callee's value is copied back
        /// into the same variable.
        /// </summary>
        void Alloc(
                    [MarshalAs(UnmanagedType.I4)]
                    [ComConversionLoss()]
                    System.IntPtr ppBuffer, 
            [In] [Out] ref uint pdwcbBuffer);
        
        void Free(
                [In] ref byte pBuffer);
        
        /// <summary>
        /// The out parameter comes before the input, and both marshal as IUnknown pointers rather
        /// than IDispatch.
        /// </summary>
        void GetDevMemoryObject(
                    [MarshalAs(UnmanagedType.IUnknown)] 
            out     object ppUnkInnner, 
                    [MarshalAs(UnmanagedType.IUnknown)] 
                    object pUnkOuter);
    }

    /// <summary>
    /// Two methods are followed by a read-only property, and the slots follow that order.
    /// </summary>
    [GuidAttribute("C6545BF1-E76B-11D0-BD52-00A0C911CE86")]
    [TypeLibTypeAttribute(((short)(0)))]
    [InterfaceTypeAttribute(((short)(1)))]
    [ComImport()]
    public interface IAMDevMemoryControl
    {
        
        void QueryWriteSync();
        
        void WriteSync();
        
        uint DevId
        {
            get;
        }
    }

    [GuidAttribute("F90A6130-B658-11D2-AE49-0000F8754B99")]
    [TypeLibTypeAttribute(((short)(0)))]
    [InterfaceTypeAttribute(((short)(1)))]
    [ComImport()]
    public interface IAMDeviceRemoval
    {
        
        /// <summary>
        /// The class Guid comes back through out, while pwszSymbolicLink is passed as a raw IntPtr.
        /// </summary>
        void DeviceInfo(
            out     System.Guid pclsidInterfaceClass, 
                    [MarshalAs(UnmanagedType.I4)]
                    [ComConversionLoss()]
                    System.IntPtr pwszSymbolicLink);
        
        void Reassociate();
        
        void Disassociate();
    }
    
    /// <summary>
    /// The properties and GetDroppedInfo are interleaved, so the vtable order is NumDropped,
    /// NumNotDropped, GetDroppedInfo, AverageFrameSize. The method cannot be grouped after the
    /// properties.
    /// </summary>
    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("C6E13344-30AC-11D0-A18C-00A0C9118956")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMDroppedFrames
    {
        
        int NumDropped
        {
            get;
        }
        
        int NumNotDropped
        {
            get;
        }
        
        void GetDroppedInfo(
                    int lSize, 
            out     int plArray, 
            out     int plNumCopied);
        
        int AverageFrameSize
        {
            get;
        }
    }

    /// <summary>
    /// GetCapability yields both an int and a double per query. The string getters marshal a
    /// returned LPWStr: the marshaler builds a managed string from the UTF-16 text and frees the
    /// native buffer with CoTaskMemFree.
    /// </summary>
    [InterfaceTypeAttribute(((short)(1)))]
    [GuidAttribute("B5730A90-1A2C-11CF-8C23-00AA006B6814")]
    [TypeLibTypeAttribute(((short)(0)))]
    [ComImport()]
    public interface IAMExtDevice
    {
        
        void GetCapability(
                    int Capability, 
            out     int pValue, 
            out     double pdblValue);
        
        string ExternalDeviceID
        {
            [return: MarshalAs(UnmanagedType.LPWStr)]
            get;
        }
        
        string ExternalDeviceVersion
        {
            [return: MarshalAs(UnmanagedType.LPWStr)]
            get;
        }
        
        int DevicePower
        {
            get;
            set;
        }
        
        /// <summary>
        /// hEvent is taken as a uint and mode as an int, and pStatus comes back through an out int.
        /// </summary>
        void Calibrate(
                    uint hEvent, 
                    int mode, 
            out     int pStatus);
        
        int DevicePort
        {
            get;
            set;
        }
    }
}
