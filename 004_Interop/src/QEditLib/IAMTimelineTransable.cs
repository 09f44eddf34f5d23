/*
 * Managed binding for a timeline object that holds transitions. Transitions are added, counted,
 * walked with an in-out time value, or looked up at a time in a search direction.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    [ComImport, Guid("378FA386-622E-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineTransable
    {
        void TransAdd(IAMTimelineObj pTrans);
        void TransGetCount(out int pCount);
        void GetNextTrans(out IAMTimelineObj ppTrans, ref long pInOut);
        void GetNextTrans2(out IAMTimelineObj ppTrans, ref double pInOut);
        void GetTransAtTime(out IAMTimelineObj ppObj, long Time, int SearchDirection);
        void GetTransAtTime2(out IAMTimelineObj ppObj, double Time, int SearchDirection);
    }
}
