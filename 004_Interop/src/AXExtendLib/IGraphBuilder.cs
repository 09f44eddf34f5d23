/*
 * Declares the DirectShow graph builder interface, which adds filters, connects pins and builds
 * the rest of a graph from an output pin or a file. Every method returns void, so a failing call
 * throws.
 */
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// The IFilterGraph members are declared again first, in the base order, because COM interop
    /// does not carry a base interface's slots into a derived one.
    /// </summary>
    [ComImport]
    [Guid("56A868A9-0AD4-11CE-B03A-0020AF0BA770")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGraphBuilder : IFilterGraph
    {
        /// <summary>
        /// The eight inherited slots come directly after IUnknown's three; the builder's own
        /// methods start right after the eighth.
        /// </summary>
        new void AddFilter([In] IBaseFilter pFilter, [In, MarshalAs(UnmanagedType.LPWStr)] string pName);
        new void RemoveFilter([In] IBaseFilter pFilter);
        new void EnumFilters(out IEnumFilters ppEnum);
        new void FindFilterByName([In, MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);
        new void ConnectDirect([In] IPin ppinOut, [In] IPin ppinIn, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        new void Reconnect([In] IPin ppin);
        new void Disconnect([In] IPin ppin);
        new void SetDefaultSyncSource();

        /// <summary>
        /// IFilterGraph2 repeats these seven with new in the same order, so any change here must be
        /// made there too.
        /// </summary>
        void Connect([In] IPin ppinOut, [In] IPin ppinIn);
        void Render([In] IPin ppinOut);
        /// <summary>
        /// lpcwstrPlayList is reserved and is passed as null.
        /// </summary>
        void RenderFile([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFile, [In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrPlayList);
        void AddSourceFilter([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFileName, [In, MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFilterName, out IBaseFilter ppFilter);
        void SetLogFile(System.IntPtr hFile);
        void Abort();
        void ShouldOperationContinue();
    }
}
