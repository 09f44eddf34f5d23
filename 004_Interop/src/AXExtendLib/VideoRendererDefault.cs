using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// The default video renderer COM class of DirectShow.
    /// </summary>
    [ComImport]
    [Guid("6BC1CFFA-8FC1-4261-AC22-CFB4CC38DB50")]
    [ClassInterface(ClassInterfaceType.None)]
    public class VideoRendererDefault
    {
    }
}
