/*
 * Managed binding for a cache of filters and pin connections, recorded by id against an optional
 * chained cache. It is declared dual, so IDispatch slots come before these methods in the vtable.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    [ComImport, Guid("AE9472BE-B0C3-11D2-8D24-00A0C9441E20"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType((short)0)]
    public interface IGrfCache
    {
        void AddFilter(IGrfCache ChainedCache, long ID, Interop.AXExtendLib.IBaseFilter pFilter, [MarshalAs(UnmanagedType.LPWStr)] string pName);
        void ConnectPins(IGrfCache ChainedCache, long PinID1, Interop.AXExtendLib.IPin pPin1, long PinID2, Interop.AXExtendLib.IPin pPin2);
        void SetGraph(Interop.AXExtendLib.IGraphBuilder pGraph);
        void DoConnectionsNow();
    }
}
