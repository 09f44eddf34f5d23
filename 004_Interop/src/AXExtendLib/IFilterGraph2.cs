/*
 * Declares IFilterGraph2, the graph builder extended with three calls: adding a source filter from
 * a moniker, reconnecting a pin with a given media type, and rendering with flags. Like the other
 * interop interfaces, it must list every inherited method again, in native order, before its own.
 * Each method returns void, so a failed HRESULT surfaces as an exception rather than a return
 * code.
 */
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    [ComImport]
    [Guid("36B73882-C2C8-11CF-8B46-00805F6CEF60")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFilterGraph2 : IGraphBuilder
    {
        /// <summary>
        /// These fifteen re-declarations fill the IFilterGraph and IGraphBuilder slots in order;
        /// moving or dropping one shifts every later slot, so calls would reach the wrong native
        /// method.
        /// </summary>
        new void AddFilter([In] IBaseFilter pFilter, [In, MarshalAs(UnmanagedType.LPWStr)] string pName);
        new void RemoveFilter([In] IBaseFilter pFilter);
        new void EnumFilters(out IEnumFilters ppEnum);
        new void FindFilterByName([In, MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);
        new void ConnectDirect([In] IPin ppinOut, [In] IPin ppinIn, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        new void Reconnect([In] IPin ppin);
        new void Disconnect([In] IPin ppin);
        new void SetDefaultSyncSource();
        new void Connect([In] IPin ppinOut, [In] IPin ppinIn);
        new void Render([In] IPin ppinOut);
        new void RenderFile([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFile, [In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrPlayList);
        new void AddSourceFilter([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFileName, [In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFilterName, out IBaseFilter ppFilter);
        new void SetLogFile(System.IntPtr hFile);
        new void Abort();
        new void ShouldOperationContinue();

        /// <summary>
        /// The three IFilterGraph2 methods must stay after all inherited slots and in this order.
        /// </summary>
        void AddSourceFilterForMoniker([In] IMoniker pMoniker, [In] IBindCtx pCtx, [In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFilterName, out IBaseFilter ppFilter);
        void ReconnectEx([In] IPin ppin, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        /// <summary>
        /// pvContext is reserved and is passed as IntPtr.Zero.
        /// </summary>
        void RenderEx([In] IPin pPinOut, [In] int dwFlags, [In] System.IntPtr pvContext);
    }
}
