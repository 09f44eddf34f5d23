/*
 * Uint-backed enums for sample flags that combine as bits and for including or excluding extracted
 * audio or video.
 */
namespace Interop.WMFSDK
{
  using System;

  // --------------------------------------------------------------------
  [Flags]
  public enum WM_SF : uint
  {
    NONE          = 0x00000000,
    CLEANPOINT    = 0x00000001,
    DISCONTINUITY = 0x00000002,
    DATALOSS      = 0x00000004,
  }
  
  // --------------------------------------------------------------------
  public enum WM_AETYPE : uint
  {
    /// <summary>
    /// The values are explicit and out of order, so EXCLUDE is 101, not 106.
    /// </summary>
    INCLUDE = 105,          // Include the extracted audio/video.
    EXCLUDE = 101,          // Exclude the extracted audio/video.
  }
}
