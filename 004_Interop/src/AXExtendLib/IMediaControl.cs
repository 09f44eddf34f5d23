/*
 * Because the interface is dual, interop places IDispatch's methods after IUnknown's, and these
 * members follow them in native order.
 */
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// Dual interface of the filter graph that runs, pauses and stops it.
    /// </summary>
    [ComImport]
    [Guid("56A868B1-0AD4-11CE-B03A-0020AF0BA770")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaControl
    {
        void Run();
        void Pause();
        void Stop();
        /// <summary>
        /// Waits up to msTimeout milliseconds for a pending state change to settle, then returns
        /// the graph's state.
        /// </summary>
        FilterState GetState([In] int msTimeout);
        void RenderFile([In, MarshalAs(UnmanagedType.BStr)] string strFilename);
        void AddSourceFilter([In, MarshalAs(UnmanagedType.BStr)] string strFilename, [MarshalAs(UnmanagedType.IDispatch)] out object ppUnk);
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object FilterCollection();
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object RegFilterCollection();
        /// <summary>
        /// Pauses the graph first so that filters can cue data, and then stops it.
        /// </summary>
        void StopWhenReady();
    }
}
