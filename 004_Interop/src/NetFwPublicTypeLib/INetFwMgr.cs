using System.Runtime.InteropServices;

namespace Interop.NetFwPublicTypeLib
{
    /// <summary>
    /// The Windows Firewall manager (hnetcfg.dll). Dual interface: members follow the vtable
    /// order, properties getter first.
    /// </summary>
    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
        NET_FW_PROFILE_TYPE_ CurrentProfileType { get; }
        void RestoreDefaults();
        void IsPortAllowed([MarshalAs(UnmanagedType.BStr)] string imageFileName, NET_FW_IP_VERSION_ IpVersion, int portNumber, [MarshalAs(UnmanagedType.BStr)] string localAddress, NET_FW_IP_PROTOCOL_ ipProtocol, out object allowed, out object restricted);
        void IsIcmpTypeAllowed(NET_FW_IP_VERSION_ IpVersion, [MarshalAs(UnmanagedType.BStr)] string localAddress, byte Type, out object allowed, out object restricted);
    }
}
