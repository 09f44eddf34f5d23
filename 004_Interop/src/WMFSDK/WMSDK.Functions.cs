using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    /// <summary>
    /// Entry points of the Windows Media Format runtime (WMVCore.dll) that create the profile
    /// manager, reader and writer. They return the HRESULT, so a negative value is a failure.
    /// </summary>
    public static class WMSDK
    {
        [DllImport("WMVCore.dll", EntryPoint = "WMCreateProfileManager", PreserveSig = true)]
        public static extern int CreateProfileManager(out IWMProfileManager ppProfileManager);

        /// <summary>
        /// pUnkCert is null for an application without a certificate; dwRights is a WMT_RIGHTS
        /// combination, 0 for plain playback.
        /// </summary>
        [DllImport("WMVCore.dll", EntryPoint = "WMCreateReader", PreserveSig = true)]
        public static extern int CreateReader([MarshalAs(UnmanagedType.IUnknown)] object pUnkCert, uint dwRights, out IWMReader ppReader);

        [DllImport("WMVCore.dll", EntryPoint = "WMCreateWriter", PreserveSig = true)]
        public static extern int CreateWriter([MarshalAs(UnmanagedType.IUnknown)] object pUnkCert, out IWMWriter ppWriter);
    }
}
