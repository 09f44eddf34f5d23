using System.Runtime.InteropServices;

namespace Interop.NetFwPublicTypeLib
{
    [ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INetFwAuthorizedApplications
    {
        int Count { get; }
        void Add(INetFwAuthorizedApplication app);
        void Remove([MarshalAs(UnmanagedType.BStr)] string imageFileName);
        INetFwAuthorizedApplication Item([MarshalAs(UnmanagedType.BStr)] string imageFileName);
        object _NewEnum { [return: MarshalAs(UnmanagedType.IUnknown)] get; }
    }
}
