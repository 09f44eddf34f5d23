using System;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// The low bits choose how the position is read (none, absolute, relative, incremental); the
    /// rest are modifiers that can be combined with it.
    /// </summary>
    [Flags]
    public enum AMSeekingSeekingFlags : int
    {
        NoPositioning = 0x00,
        AbsolutePositioning = 0x01,
        RelativePositioning = 0x02,
        IncrementalPositioning = 0x03,
        PositioningBitsMask = 0x03,
        SeekToKeyFrame = 0x04,
        ReturnTime = 0x08,
        Segment = 0x10,
        NoFlush = 0x20,
    }
}
