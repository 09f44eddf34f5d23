/*
 * Lays out the video format block sequentially, so that Marshal.PtrToStructure can read it from a
 * media type's native format pointer.
 */
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    [StructLayout(LayoutKind.Sequential)]
    public struct BITMAPINFOHEADER
    {
        public int biSize;
        public int biWidth;
        /// <summary>
        /// A positive height stores rows bottom-up and a negative one top-down.
        /// </summary>
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public int biCompression;
        public int biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public int biClrUsed;
        public int biClrImportant;
    }

    /// <summary>
    /// Format block of a video media type whose formatType is FORMAT_VideoInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIDEOINFOHEADER
    {
        public RECT rcSource;
        public RECT rcTarget;
        public int dwBitRate;
        public int dwBitErrorRate;
        /// <summary>
        /// The time is in 100-nanosecond units, so 333667 works out to about 29.97 frames per
        /// second.
        /// </summary>
        public long AvgTimePerFrame;
        public BITMAPINFOHEADER bmiHeader;
    }
}
