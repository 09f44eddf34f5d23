using System.Runtime.InteropServices;

namespace Interop.NetFwPublicTypeLib
{
    /// <summary>
    /// One firewall profile. The settings collections other than AuthorizedApplications are
    /// handed out as plain dispatch objects.
    /// </summary>
    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INetFwProfile
    {
        NET_FW_PROFILE_TYPE_ Type { get; }
        bool FirewallEnabled { get; set; }
        bool ExceptionsNotAllowed { get; set; }
        bool NotificationsDisabled { get; set; }
        bool UnicastResponsesToMulticastBroadcastDisabled { get; set; }
        object RemoteAdminSettings { [return: MarshalAs(UnmanagedType.Interface)] get; }
        object IcmpSettings { [return: MarshalAs(UnmanagedType.Interface)] get; }
        object GloballyOpenPorts { [return: MarshalAs(UnmanagedType.Interface)] get; }
        object Services { [return: MarshalAs(UnmanagedType.Interface)] get; }
        INetFwAuthorizedApplications AuthorizedApplications { get; }
    }
}
