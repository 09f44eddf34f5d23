using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// The Smart Tee filter COM class (qcap.dll) that splits one stream into capture and preview.
    /// </summary>
    [ComImport]
    [Guid("CC58E280-8AA1-11D1-B3F1-00AA003761C5")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SmartTee
    {
    }
}
