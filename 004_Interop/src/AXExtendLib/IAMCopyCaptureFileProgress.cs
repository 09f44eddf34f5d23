using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    [ComImport]
    [Guid("670D1D20-A068-11D0-B3F0-00AA003761C5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)0)]
    public interface IAMCopyCaptureFileProgress
    {
        /// <summary>
        /// iProgress is the percentage copied so far, from 0 to 100.
        /// </summary>
        void Progress(int iProgress);
    }
}
