/*
 * Holds one 64-bit flag set for popups: the low 32 bits are per-category user settings, such as
 * sign-in, downloads and glog changes, and the bits from 0x100000000 up describe how a single
 * popup request is shown. Several names share one bit, so testing for one alias also matches the
 * others. A value that ORs settings bits with display bits splits back apart by masking with
 * 0xFFFFFFFF.
 */
using System;

namespace Grouper.Sharing
{
  /// <summary>
  /// With aliases, the type does not fix which of the names sharing a bit ToString reports.
  /// </summary>
  [Flags]
	public enum PopupFlags : long
	{
    /// <summary>
    /// A bit mask: each value is a single bit, so settings can be combined with |.
    /// </summary>
    None                 = 0x00000000,
    NeverShow            = 0x00000001,
    ShowWhenVisible      = 0x00000002,
    
    // Convenience flags
    Groups               = 0x00000004,
    Invites              = 0x00000008,
    SignInOut            = 0x00000010,
    ProfileChanges       = 0x00000020,
    FilesBrowsed         = 0x00000040,
    FilesDownloaded      = 0x00000080,
    FilesStreamed        = 0x00000100,
    FileDownloadStarted  = 0x00000200,
    FileDownloadEnded    = 0x00000400,
    OnlineStatus         = 0x00000800,

    // More Convenience flags
    InviteReceived       = 0x00001000,
    GlogChanged          = 0x00002000,
    PublicUpload         = 0x00004000,

    // Debug/internal
    DesktopAlerts        = 0x40000000,

    // Names the program's screens use for the settings bits above
    PFHide                     = NeverShow,
    /// <summary>
    /// Same value as PFHide and NeverShow, so these three names cannot be told apart once stored.
    /// </summary>
    PopupUnconditionallyPopup  = NeverShow,
    PFShowAlertIfAppVisible    = ShowWhenVisible,
    PopupWhenMainWindowShowing = ShowWhenVisible,
    PFBrowse                   = FilesBrowsed,
    PFDownload                 = FilesDownloaded,
    PFStreamed                 = FilesStreamed,
    PFStartDownload            = FileDownloadStarted,
    PFEndDownload              = FileDownloadEnded,
    PFContactStatusChange      = OnlineStatus,
    PFInviteStatusChange       = InviteReceived,
    PFGlogModified             = GlogChanged,
    /// <summary>
    /// Uses bit 30, apart from the category bits 0 to 14.
    /// </summary>
    PFShowDesktopAlert         = DesktopAlerts,
    /// <summary>
    /// Combines two bits, so (x &amp; CategoryOnlineOffline) != 0 matches either one; for example,
    /// SignInOut alone (0x10) masks to 0x10, not 0x810.
    /// </summary>
    CategoryOnlineOffline      = SignInOut | OnlineStatus,
    // A request filtered by the user's category settings
    SessionFlags               = 0x00008000,

    // How one request is shown (not kept in the settings, above the 32 settings bits)
    Default              = None,
    /// <summary>
    /// Bit 32 fits only because the enum's base type is long.
    /// </summary>
    CloseButton          = 0x0000000100000000,
    ShowIfMinimized      = 0x0000000200000000,
    ShowIfBackground     = 0x0000000400000000,
    Critical             = 0x0000000800000000,
    logoMessage          = 0x0000001000000000,
    ToastMessage         = 0x0000002000000000,
    Success              = 0x0000004000000000,
    Sound                = 0x0000008000000000,
    SmartTip             = 0x0000010000000000,
    Silent               = 0x0000020000000000,
    Popup                = 0x0000040000000000,
    Busy                 = 0x0000080000000000,
    AlwaysNoHide         = 0x0000100000000000,
    Warning              = 0x0000200000000000,
    SuppressIfFocus      = 0x0000400000000000,
    Queue                = 0x0000800000000000,
    PriorityHigh         = 0x0001000000000000,
    /// <summary>
    /// Alias of PriorityHigh, bit 48.
    /// </summary>
    HighPriority         = PriorityHigh,
    Modal                = 0x0002000000000000,
    Info                 = 0x0004000000000000,
    HideAfterDelay       = 0x0008000000000000,
    Force                = 0x0010000000000000,
    Error                = 0x0020000000000000,
    DoNotTrack           = 0x0040000000000000,
    /// <summary>
    /// The highest bit used is 55, leaving bits 56 to 63 free for new display flags.
    /// </summary>
    AbleToHide           = 0x0080000000000000
	}
}
