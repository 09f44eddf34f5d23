using System.Runtime.InteropServices;

namespace Interop.NetFwPublicTypeLib
{
    /// <summary>
    /// The Windows Firewall manager COM class; cast it to INetFwMgr.
    /// </summary>
    [ComImport, Guid("304CE942-6E39-40D8-943A-B913C40C9CD4"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class NetFwMgrClass
    {
    }
}
