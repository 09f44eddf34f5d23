using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    /// <summary>
    /// Receives the header and data units the writer produces; a managed object can be one.
    /// </summary>
    [ComImport]
    [Guid("96406BE4-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMWriterSink
    {
        void OnHeader([In] INSSBuffer pHeader);
        bool IsRealTime { [return: MarshalAs(UnmanagedType.Bool)] get; }
        INSSBuffer AllocateDataUnit([In] int cbDataUnit);
        void OnDataUnit([In] INSSBuffer pDataUnit);
        void OnEndWriting();
    }
}
