namespace Interop.WMFSDK
{
  using System;

  // --------------------------------------------------------------------
  public enum WMT_ATTR_DATATYPE : uint
  {
    /// <summary>
    /// Values are implicit from zero, so DWORD is 0 and GUID is 6; the order is part of the native
    /// contract and must not change.
    /// </summary>
    WMT_TYPE_DWORD = 0,
    WMT_TYPE_STRING,
    WMT_TYPE_BINARY,
    WMT_TYPE_BOOL,
    WMT_TYPE_QWORD,
    WMT_TYPE_WORD,
    WMT_TYPE_GUID
  }
  // --------------------------------------------------------------------
  /// <summary>
  /// The WMT_STATUS enumeration type contains information about the status of the Windows
  /// Media Player SDK operations as they proceed. Information is also returned in some
  /// condition or error cases. These values are passed back to as part of the
  /// IWMPEvents::MediaError, IWMPEvents::OpenStateChange,
  /// IWMPEvents::PlayStateChange, and IWMPEvents::TransitionNotify methods.
  /// </summary>
  public enum WMT_STATUS : uint
  {
    /// <summary>
    /// An error occurred during the operation.
    /// </summary>
    ERROR = 0,

    /// <summary>
    /// The operation has been completed.
    /// </summary>
    WMT_OPENED = 1,

    /// <summary>
    /// Buffering has started.
    /// </summary>
    BUFFERING_START = 2,

    /// <summary>
    /// Buffering has stopped.
    /// </summary>
    BUFFERING_STOP = 3,

    /// <summary>
    /// The Windows Media Player engine has reached the end of the clip.
    /// </summary>
    WMT_EOF = 4,

    /// <summary>
    /// The Windows Media Player engine in progressive download mode has reached the end of the clip.
    /// Do not use this value; use EOF instead.
    /// </summary>
    END_OF_FILE = 4,

    /// <summary>
    /// The Windows Media Player engine has reached the end of the segment.
    /// </summary>
    END_OF_SEGMENT = 5,

    /// <summary>
    /// The Windows Media Player engine in streaming mode has reached the end of the clip.
    /// Do not use this value; use EOF instead.
    /// </summary>
    END_OF_STREAMING = 6,

    /// <summary>
    /// The Windows Media Player engine is locating the desired clip.
    /// </summary>
    LOCATING = 7,

    /// <summary>
    /// The Windows Media Player engine is connecting to a remote media server.
    /// </summary>
    CONNECTING = 8,

    /// <summary>
    /// No rights to use the media have been found.
    /// </summary>
    NO_RIGHTS = 9,

    /// <summary>
    /// Codec is missing.
    /// </summary>
    MISSING_CODEC = 10,

    /// <summary>
    /// Playback has begun.
    /// </summary>
    WMT_STARTED = 11,

    /// <summary>
    /// Playback has stopped.
    /// </summary>
    WMT_STOPPED = 12,

    /// <summary>
    /// The media clip has been closed.
    /// </summary>
    CLOSED = 13,

    /// <summary>
    /// The Windows Media Player engine is striding.
    /// </summary>
    STRIDING = 14,

    /// <summary>
    /// A timer has expired.
    /// </summary>
    TIMER = 15,

    /// <summary>
    /// Clip indexing is in progress.
    /// </summary>
    INDEX_PROGRESS = 16,

    /// <summary>
    /// The Save As operation has begun.
    /// </summary>
    SAVEAS_START = 17,

    /// <summary>
    /// The Save As operation has ended.
    /// </summary>
    SAVEAS_STOP = 18,

    /// <summary>
    /// A protocol or source type change has occurred.
    /// </summary>
    NEW_SOURCEFLAGS = 19,

    /// <summary>
    /// New metadata, such as author, title, and copyright, is available.
    /// </summary>
    NEW_METADATA = 20,

    /// <summary>
    /// The backup and restore procedure has started.
    /// </summary>
    BACKUPRESTORE_BEGIN = 21,

    /// <summary>
    /// A media source switch has occurred.
    /// </summary>
    SOURCE_SWITCH = 22,

    /// <summary>
    /// License acquisition is complete.
    /// </summary>
    ACQUIRE_LICENSE = 23,

    /// <summary>
    /// Individualization completed.
    /// </summary>
    INDIVIDUALIZE = 24,

    /// <summary>
    /// Individualization needed.
    /// </summary>
    NEEDS_INDIVIDUALIZATION = 25,

    /// <summary>
    /// Insufficient rights to use the media during open.
    /// </summary>
    NO_RIGHTS_EX = 26,

    /// <summary>
    /// The backup and restore procedure has ended.
    /// </summary>
    BACKUPRESTORE_END = 27,

    /// <summary>
    /// The backup and restore procedure is doing backup and restore over the Internet.
    /// </summary>
    BACKUPRESTORE_CONNECTING = 28,

    /// <summary>
    /// The backup and restore procedure is doing backup and restore over the Internet.
    /// </summary>
    BACKUPRESTORE_DISCONNECTING = 29,

    /// <summary>
    /// The Windows Media Player SDK engine encountered an error with a URL.
    /// </summary>
    ERROR_WITHURL = 30,

    /// <summary>
    /// Insufficient rights to use the media.
    /// </summary>
    RESTRICTED_LICENSE = 31,

    /// <summary>
    /// A client is connecting to the server.
    /// </summary>
    CLIENT_CONNECT = 32,

    /// <summary>
    /// A client is disconnecting from the server.
    /// </summary>
    CLIENT_DISCONNECT = 33,

    /// <summary>
    /// Native Output Properties changed.
    /// </summary>
    NATIVE_OUTPUT_PROPS_CHANGED = 34,

    /// <summary>
    /// Reconnect started.
    /// </summary>
    RECONNECT_START = 35,

    /// <summary>
    /// Reconnect ended.
    /// </summary>
    RECONNECT_END = 36,

    /// <summary>
    /// A client is connecting to the server with bit flags and template ID.
    /// </summary>
    CLIENT_CONNECT_EX = 37,

    /// <summary>
    /// A client is disconnecting from the server with template ID.
    /// </summary>
    CLIENT_DISCONNECT_EX = 38,

    /// <summary>
    /// An error corrected container is passed through with the specified span.
    /// </summary>
    SET_FEC_SPAN = 39,

    /// <summary>
    /// PrerollReady.
    /// </summary>
    PREROLL_READY = 40,

    /// <summary>
    /// PrerollComplete.
    /// </summary>
    PREROLL_COMPLETE = 41,

    /// <summary>
    /// ClientProperties.
    /// </summary>
    CLIENT_PROPERTIES = 42,

    /// <summary>
    /// LicenseURLSignatureState.
    /// </summary>
    LICENSEURL_SIGNATURE_STATE = 43,
  };
  // --------------------------------------------------------------------
  public enum WMT_VERSION : uint
  {
    /// <summary>
    /// The major version sits in the upper 16 bits, so 0x00090000 is version 9.0 and these values
    /// compare numerically in version order.
    /// </summary>
    VER_4_0 = 0x00040000,           // For ASF version 0.1
    VER_7_0 = 0x00070000,           // For ASF version 0.2
    VER_8_0 = 0x00080000,           // Introduced with Windows XP
    VER_9_0 = 0x00090000,           // Introduced with Windows XP SP1
  };
  // --------------------------------------------------------------------
  public enum WMT_OFFSET_FORMAT : uint
  {
    /// <summary>
    /// Implicit numbering gives FRAME_NUMBERS 1, PLAYLIST_OFFSET 2 and TIMECODE 3, so members must
    /// stay in this order.
    /// </summary>
    _100NS = 0,                     // 100 nanosecond ticks
    FRAME_NUMBERS,                  // frame numbers
    PLAYLIST_OFFSET,                // ms offset from beginning of playlist with no transitions
    TIMECODE                        // timecode
  }

  // --------------------------------------------------------------------
  public enum WMT_PROXY_SETTINGS : uint
  {
    /// <summary>
    /// MAX equals the count of real settings, so it can bound a range check but is not itself a
    /// setting.
    /// </summary>
    NONE = 0 ,
    MANUAL = 1 ,
    AUTO = 2 ,
    BROWSER = 3 , 
    MAX = 4
  }

  // --------------------------------------------------------------------
  [Flags]
  public enum WMT_RIGHTS : uint
  {
    /// <summary>
    /// Each right is a separate bit, so rights combine with bitwise OR and are tested with AND;
    /// NONE is zero and always passes a HasFlag check.
    /// </summary>
    NONE                    = 0,
    PLAYBACK                = 0x00000001,    // applies to playerlib
    COPY_TO_NON_SDMI_DEVICE = 0x00000002,    // applies to playerlib
    /// <summary>
    /// Bit 0x00000004 is not assigned here, so a value holding it has no named member.
    /// </summary>
    COPY_TO_CD              = 0x00000008,    // permit copy to CD by SDK
    COPY_TO_SDMI_DEVICE     = 0x00000010,    // applies to playerlib
    ONE_TIME                = 0x00000020,
    SAVE_STREAM_PROTECTED   = 0x00000040,    // permit save protected streaming content to file
    // internal usage only
    SDMI_TRIGGER            = 0x00010000,    // applies to playerlib
    SDMI_NOMORECOPIES       = 0x00020000,    // applies to playerlib
  };
  // --------------------------------------------------------------------
  public enum WMT_STREAM_SELECTION : uint
  {
    /// <summary>
    /// The values run 0, 1, 2 by position, so reordering changes what native code receives.
    /// </summary>
    OFF = 0,
    CLEANPOINT_ONLY,
    ON
  };
  // --------------------------------------------------------------------
}
