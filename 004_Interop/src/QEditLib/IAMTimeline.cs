/*
 * A caller makes a group node with CreateEmptyNode, sets it up and passes it to AddGroup. Later
 * readers then walk the groups by index from 0 to GroupCount - 1, as a render engine does when it
 * asks for each group's output pin. The void methods turn a failing HRESULT into an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// Root of a DirectShow Editing Services timeline: it makes the empty nodes (groups, tracks,
    /// sources, effects, transitions) and holds the groups. Members follow the native vtable order.
    /// </summary>
    [ComImport, Guid("78530B74-61F9-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimeline
    {
        /// <summary>
        /// The new node belongs to no part of the timeline until it is added to a group or track.
        /// </summary>
        void CreateEmptyNode(out IAMTimelineObj ppObj, TIMELINE_MAJOR_TYPE Type);
        void AddGroup(IAMTimelineObj pGroup);
        void RemGroupFromList(IAMTimelineObj pGroup);
        /// <summary>
        /// WhichGroup counts from 0, so the last valid value is GroupCount - 1.
        /// </summary>
        void GetGroup(out IAMTimelineObj ppGroup, int WhichGroup);
        int GroupCount { get; }
        void ClearAllGroups();
        void GetInsertMode(out int pMode);
        void SetInsertMode(int Mode);
        void EnableTransitions(int fEnabled);
        void TransitionsEnabled(out int pfEnabled);
        void EnableEffects(int fEnabled);
        void EffectsEnabled(out int pfEnabled);
        /// <summary>
        /// Start and Stop are in 100-nanosecond units, so five seconds is 50,000,000.
        /// </summary>
        void SetInterestRange(long Start, long Stop);
        /// <summary>
        /// The result is in 100-nanosecond units, while Duration2 gives the same length in seconds
        /// as a double.
        /// </summary>
        void GetDuration(out long pDuration);
        double Duration2 { get; }
        void SetDefaultFPS(double FPS);
        void GetDefaultFPS(out double pFPS);
        void IsDirty(out int pDirty);
        void GetDirtyRange(out long pStart, out long pStop);
        /// <summary>
        /// Group is a group index; pValWithComps also counts compositions, and pVal leaves them
        /// out.
        /// </summary>
        void GetCountOfType(int Group, out int pVal, out int pValWithComps, TIMELINE_MAJOR_TYPE MajorType);
        void ValidateSourceNames(int ValidateFlags, IMediaLocator pOverride, int NotifyEventHandle);
        void SetDefaultTransition(ref Guid pGuid);
        void GetDefaultTransition(out Guid pGuid);
        void SetDefaultEffect(ref Guid pGuid);
        void GetDefaultEffect(out Guid pGuid);
        /// <summary>
        /// These B forms take or return the GUID as a string rather than a Guid.
        /// </summary>
        void SetDefaultTransitionB([MarshalAs(UnmanagedType.BStr)] string pGuid);
        void GetDefaultTransitionB([MarshalAs(UnmanagedType.BStr)] out string pGuid);
        void SetDefaultEffectB([MarshalAs(UnmanagedType.BStr)] string pGuid);
        void GetDefaultEffectB([MarshalAs(UnmanagedType.BStr)] out string pGuid);
    }
}
