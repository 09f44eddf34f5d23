/*
 * Managed binding for the interface every timeline node shares. It covers start and stop times,
 * the wrapped sub-object and its class id, user id, name and data, mute and lock flags, and the
 * dirty range. It also gives links back to the owning timeline and group. Most time accessors come
 * in pairs, with a long form and a double form, and the two forms in each pair change the same
 * value.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// Common part of every timeline node. Times are in 100-nanosecond units; the "2" forms take
    /// seconds. PropertySetter takes the Get/SetPropertySetter slots, getter first.
    /// </summary>
    [ComImport, Guid("78530B77-61F9-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineObj
    {
        void GetStartStop(out long pStart, out long pStop);
        void GetStartStop2(out double pStart, out double pStop);
        void FixTimes(ref long pStart, ref long pStop);
        void FixTimes2(ref double pStart, ref double pStop);
        void SetStartStop(long Start, long Stop);
        void SetStartStop2(double Start, double Stop);
        IPropertySetter PropertySetter { get; set; }
        /// <summary>
        /// The sub-object crosses as a raw IUnknown, so callers cast the returned object to
        /// whatever interface they need.
        /// </summary>
        void GetSubObject([MarshalAs(UnmanagedType.IUnknown)] out object ppVal);
        void SetSubObject([MarshalAs(UnmanagedType.IUnknown)] object newVal);
        /// <summary>
        /// SetSubObjectGUID takes the class id as a Guid. The B form takes the same id as a BSTR
        /// string.
        /// </summary>
        void SetSubObjectGUID(Guid newVal);
        void SetSubObjectGUIDB([MarshalAs(UnmanagedType.BStr)] string newVal);
        void GetSubObjectGUID(out Guid pVal);
        void GetSubObjectGUIDB([MarshalAs(UnmanagedType.BStr)] out string pVal);
        void GetSubObjectLoaded(out int pVal);
        /// <summary>
        /// The major type says which kind of node this is, such as group, track, source, effect or
        /// transition.
        /// </summary>
        void GetTimelineType(out TIMELINE_MAJOR_TYPE pVal);
        void SetTimelineType(TIMELINE_MAJOR_TYPE newVal);
        void GetUserID(out int pVal);
        void SetUserID(int newVal);
        void GetGenID(out int pVal);
        void GetUserName([MarshalAs(UnmanagedType.BStr)] out string pVal);
        void SetUserName([MarshalAs(UnmanagedType.BStr)] string newVal);
        void GetUserData(out byte pData, out int pSize);
        void SetUserData(ref byte pData, int Size);
        /// <summary>
        /// Muted and locked flags travel as ints, where non-zero means set.
        /// </summary>
        void GetMuted(out int pVal);
        void SetMuted(int newVal);
        void GetLocked(out int pVal);
        void SetLocked(int newVal);
        /// <summary>
        /// The dirty range marks the span that changed. ClearDirty resets it.
        /// </summary>
        void GetDirtyRange(out long pStart, out long pStop);
        void GetDirtyRange2(out double pStart, out double pStop);
        void SetDirtyRange(long Start, long Stop);
        void SetDirtyRange2(double Start, double Stop);
        void ClearDirty();
        void Remove();
        void RemoveAll();
        void GetTimelineNoRef(out IAMTimeline ppResult);
        void GetGroupIBelongTo(out IAMTimelineGroup ppGroup);
        void GetEmbedDepth(out int pVal);
    }
}
