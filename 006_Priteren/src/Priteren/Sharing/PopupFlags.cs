using System;

namespace Grouper.Sharing
{
  [Flags]
	public enum PopupFlags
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
    DesktopAlerts        = 0x40000000
	}
}
