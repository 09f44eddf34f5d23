using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// The media detector COM class of qedit.dll that reads a file's streams and grabs frames;
    /// cast it to IMediaDet.
    /// </summary>
    [ComImport, Guid("65BD0711-24D2-4FF7-9324-ED2E5D3ABAFA"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MediaDetClass
    {
    }
}
