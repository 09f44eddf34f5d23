using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// Callback the smart render engine asks for a compressor that produces pCompType from pType.
    /// </summary>
    [ComImport, Guid("F03FA8DE-879A-4D59-9B2C-26BB1CF83461"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IFindCompressorCB
    {
        void GetCompressor([In] Interop.AXExtendLib.AMMediaType pType, [In] Interop.AXExtendLib.AMMediaType pCompType, out Interop.AXExtendLib.IBaseFilter ppFilter);
    }
}
