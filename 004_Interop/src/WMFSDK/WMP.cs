/*
 * Uint-backed enums for network protocol and play mode values passed to native code.
 */
namespace Interop.WMFSDK
{
  // --------------------------------------------------------------------
  public enum WMT_NET_PROTOCOL : uint
  {
    HTTP = 0,
  };
  // --------------------------------------------------------------------
  public enum WMT_PLAY_MODE : uint
  {
    AUTOSELECT = 0,
    /// <summary>
    /// Unnumbered members count up from AUTOSELECT's zero, so LOCAL is 1 and STREAMING is 3.
    /// </summary>
    LOCAL,
    DOWNLOAD,
    STREAMING,
  };
  // --------------------------------------------------------------------
}
