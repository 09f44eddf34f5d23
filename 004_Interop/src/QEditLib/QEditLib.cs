/*
 * Defines enumerations and structures for a native editing library's COM types so their values
 * cross the interop boundary intact. DEXTERF and DEXTER_AUDIO repeat the same values, and
 * DEXTER_VALUE is packed to 8 bytes with its object marshaled as a VARIANT.
 */
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    [TypeLibType((short)0)]
    public enum DEXTERF : int
    {
        JUMP = 0,
        INTERPOLATE = 1,
    }

    [TypeLibType((short)0)]
    public enum DEXTERF_TRACK_SEARCH_FLAGS : int
    {
        DEXTERF_BOUNDING = -1,
        DEXTERF_EXACTLY_AT = 0,
        DEXTERF_FORWARDS = 1,
    }

    [TypeLibType((short)0)]
    public enum DEXTER_AUDIO : int
    {
        JUMP = 0,
        INTERPOLATE = 1,
    }

    [TypeLibType((short)0)]
    public struct DEXTER_AUDIO_VOLUMEENVELOPE
    {
        public long rtEnd;
        public double dLevel;
        public int bMethod;
    }

    [TypeLibType((short)0)]
    public struct DEXTER_PARAM
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        public int dispID;
        public int nValues;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct DEXTER_VALUE
    {
        /// <summary>
        /// UnmanagedType.Struct on an object field marshals it as a VARIANT, so only
        /// VARIANT-compatible values fit.
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)]
        public object v;
        public long rt;
        public uint dwInterp;
    }
}
