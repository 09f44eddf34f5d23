using System;
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// Media type of a pin connection or stream. It is a class so that a null reference can stand
    /// for "no media type"; the format block lives in native memory at formatPtr.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }
}
