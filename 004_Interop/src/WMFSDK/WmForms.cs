/*
 * Enums for storage access modes, storage element types and stream seek origins, plus an
 * int-backed video mode enum.
 */
namespace Interop.WMFSDK
{
  using System;

  // --------------------------------------------------------------------
  [Flags]
  public enum STGM : uint
  {
    /// <summary>
    /// READ, FAILIFTHERE and DIRECT are all zero, so a bit test cannot detect them, and HasFlag on
    /// any of them is always true.
    /// </summary>
    READ              = 0x00000000,
    WRITE             = 0x00000001,
    READWRITE         = 0x00000002,
    SHARE_DENY_NONE   = 0x00000040,
    /// <summary>
    /// The share modes are not single bits: SHARE_DENY_READ (0x30) equals SHARE_DENY_WRITE (0x20)
    /// OR SHARE_EXCLUSIVE (0x10). Mask the share field and compare it, rather than testing single
    /// bits.
    /// </summary>
    SHARE_DENY_READ   = 0x00000030,
    SHARE_DENY_WRITE  = 0x00000020,
    SHARE_EXCLUSIVE   = 0x00000010,
    PRIORITY          = 0x00040000,
    CREATE            = 0x00001000,
    CONVERT           = 0x00020000,
    FAILIFTHERE       = 0x00000000,
    DIRECT            = 0x00000000,
    TRANSACTED        = 0x00010000,
    NOSCRATCH         = 0x00100000,
    NOSNAPSHOT        = 0x00200000,
    SIMPLE            = 0x08000000,
    DIRECT_SWMR       = 0x00400000,
    DELETEONRELEASE   = 0x04000000,
  };
  // --------------------------------------------------------------------
  public enum STGTY : uint
  {
    STORAGE = 0x00000001,
    STREAM = 0x00000002,
    LOCKBYTES = 0x00000003,
    PROPERTY = 0x00000004,
  };
  // --------------------------------------------------------------------
  public enum STREAM_SEEK : uint
  {
    /// <summary>
    /// These are the origin a seek offset counts from: the start, the current position or the end.
    /// </summary>
    SET = 0,
    CUR = 1,
    END = 2,
  };
  // --------------------------------------------------------------------
  public enum VIDEO_LANTERIO_MODE
  {
    OFF = 0 ,
    QUALITYBASED = 1 ,
    CONSTRAINED = 2 ,
    UNCONSTRAINED = 3
  }
  // --------------------------------------------------------------------
}
