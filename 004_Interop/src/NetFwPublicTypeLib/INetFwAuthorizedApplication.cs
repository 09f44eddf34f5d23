using System.Runtime.InteropServices;

namespace Interop.NetFwPublicTypeLib
{
    /// <summary>
    /// A program allowed through the firewall, named by the full path of its executable.
    /// </summary>
    [ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INetFwAuthorizedApplication
    {
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        string ProcessImageFileName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        NET_FW_IP_VERSION_ IpVersion { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        string RemoteAddresses { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        bool Enabled { get; set; }
    }
}
