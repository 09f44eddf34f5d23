using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// The capture graph builder COM class (qcap.dll); cast it to ICaptureGraphBuilder2.
    /// </summary>
    [ComImport]
    [Guid("BF87B6E1-8C27-11D0-B3F0-00AA003761C5")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CaptureGraphBuilder2
    {
    }
}
