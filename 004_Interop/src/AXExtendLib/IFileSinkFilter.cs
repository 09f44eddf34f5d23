using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    [ComImport]
    [Guid("A2104830-7C70-11CF-8BCE-00AA00A3F1A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType((short)0)]
    public interface IFileSinkFilter
    {
        /// <summary>
        /// pmt may be null, in which case the filter picks the media type itself.
        /// </summary>
        void SetFileName([In, MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [In] ref AMMediaType pmt);
        void GetCurFile([MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName, out AMMediaType pmt);
    }
}
