using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// The timeline COM class of DirectShow Editing Services (qedit.dll); cast it to IAMTimeline.
    /// </summary>
    [ComImport, Guid("78530B75-61F9-11D2-8CAD-00A024580902"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class AMTimelineClass
    {
    }
}
