/*
 * Managed binding for a timeline object's effect list. Effects are inserted at a priority,
 * reordered by swapping two priorities, counted with EffectGetCount, and read back by index
 * through GetEffect.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    [ComImport, Guid("EAE58537-622E-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineEffectable
    {
        /// <summary>
        /// Priority -1 appends the effect after the ones already there.
        /// </summary>
        void EffectInsBefore(IAMTimelineObj pFX, int priority);
        void EffectSwapPriorities(int PriorityA, int PriorityB);
        void EffectGetCount(out int pCount);
        void GetEffect(out IAMTimelineObj ppFx, int Which);
    }
}
