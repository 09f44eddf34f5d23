using System.Runtime.InteropServices;

namespace Interop.NetFwPublicTypeLib
{
    /// <summary>
    /// A new authorized application entry COM class; cast it to INetFwAuthorizedApplication.
    /// </summary>
    [ComImport, Guid("EC9846B3-2762-4A6B-A214-6ACB603462D2"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class NetFwAuthorizedApplicationClass
    {
    }
}
