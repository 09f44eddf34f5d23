/*
 * Managed binding for the profile manager, which yields IWMProfile objects. It can create an empty
 * profile for a format version, or load one by id, from profile text, or from the system list by
 * an index below GetSystemProfileCount.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("D16679F2-6CA0-472D-8D31-2F5D55AEE155")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMProfileManager
    {
        IWMProfile CreateEmptyProfile([In] WMT_VERSION dwVersion);
        IWMProfile LoadProfileByID([In] ref Guid guidProfile);
        /// <summary>
        /// pwszProfile is the profile's PRX XML text.
        /// </summary>
        IWMProfile LoadProfileByData([In, MarshalAs(UnmanagedType.LPWStr)] string pwszProfile);
        uint GetSystemProfileCount();
        IWMProfile LoadSystemProfile([In] uint dwProfileIndex);
    }
}
