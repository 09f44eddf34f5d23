using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// The DirectShow filter graph manager COM class (quartz.dll).
    /// </summary>
    [ComImport]
    [Guid("E436EBB3-524F-11CE-9F53-0020AF0BA770")]
    [ClassInterface(ClassInterfaceType.None)]
    public class FilterGraph
    {
    }
}
