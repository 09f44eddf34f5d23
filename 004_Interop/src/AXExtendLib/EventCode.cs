/*
 * Names the DirectShow filter graph event codes so a caller can compare a code it reads against
 * named cases instead of bare numbers. The values match the native EC_* codes, so the numbering
 * has gaps such as 0x0F and 0x20 to 0x23.
 */
namespace Interop.AXExtendLib
{
    /// <summary>
    /// Filter graph event codes (EC_*) read through IMediaEvent.
    /// </summary>
    public enum EventCode : int
    {
        /// <summary>
        /// Complete comes once every rendered stream has reached its end, so it is the code to wait
        /// for when a run must finish.
        /// </summary>
        Complete = 0x01,
        UserAbort = 0x02,
        ErrorAbort = 0x03,
        Time = 0x04,
        Repaint = 0x05,
        StreamErrorStopped = 0x06,
        StreamErrorStillPlaying = 0x07,
        ErrorStillPlaying = 0x08,
        PaletteChanged = 0x09,
        VideoSizeChanged = 0x0A,
        QualityChange = 0x0B,
        ShuttingDown = 0x0C,
        ClockChanged = 0x0D,
        Paused = 0x0E,
        OpeningFile = 0x10,
        BufferingData = 0x11,
        FullScreenLost = 0x12,
        Activate = 0x13,
        NeedRestart = 0x14,
        WindowDestroyed = 0x15,
        DisplayChanged = 0x16,
        Starvation = 0x17,
        OleEvent = 0x18,
        NotifyWindow = 0x19,
        StreamControlStopped = 0x1A,
        StreamControlStarted = 0x1B,
        EndOfSegment = 0x1C,
        SegmentStarted = 0x1D,
        LengthChanged = 0x1E,
        DeviceLost = 0x1F,
        StepComplete = 0x24,
        ClockUnset = 0x51,
    }
}
