using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// The WM ASF Writer filter COM class (qasf.dll) that writes Windows Media files.
    /// </summary>
    [ComImport]
    [Guid("7C23220E-55BB-11D3-8B16-00C04FB6BD3D")]
    [ClassInterface(ClassInterfaceType.None)]
    public class WMAsfWriter
    {
    }
}
