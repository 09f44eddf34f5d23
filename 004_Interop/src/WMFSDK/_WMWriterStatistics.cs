namespace Interop.WMFSDK
{
  using System;
  using System.Runtime.InteropServices;

  // --------------------------------------------------------------------
  [ StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 8 )]
  public struct _WMWriterStatistics
  {
    /// <summary>
    /// Field order and widths must match the native statistics structure, because the sequential
    /// layout maps each field by position, so reordering or resizing any field misreads every later
    /// one.
    /// </summary>
    public UInt64 qwSampleCount;                    // Number of audio/video samples sent so far
    public UInt64 qwByteCount;                      // Number of audio/video bytes sent so far
    public UInt64 qwDroppedSampleCount;             // Number of audio/video samples dropped so far
    public UInt64 qwDroppedByteCount;               // Number of audio/video bytes dropped so far
    /// <summary>
    /// The bitrate and rate fields are 32 bit while the counters above are 64 bit, so the counters
    /// cannot be narrowed to match them without shifting the layout.
    /// </summary>
    public UInt32 dwCurrentBitrate;                  // Current total bitrate in bits per second
    public UInt32 dwAverageBitrate;                  // Average total bitrate in bits per second
    public UInt32 dwExpectedBitrate;                 // Expected total bitrate in bits per second
    public UInt32 dwCurrentSampleRate;               // Samples sent over the last second - fractional samples are accumulated
    public UInt32 dwAverageSampleRate;               // Average samples sent per second since encoding started
    public UInt32 dwExpectedSampleRate;              // Expected samples per second based on sample durations in the content
  }
  // --------------------------------------------------------------------
}
