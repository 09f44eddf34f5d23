using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// The smart render engine COM class of qedit.dll; cast it to IRenderEngine or
    /// ISmartRenderEngine.
    /// </summary>
    [ComImport, Guid("498B0949-BBE9-4072-98BE-6CCAEB79DC6F"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class SmartRenderEngineClass
    {
    }
}
