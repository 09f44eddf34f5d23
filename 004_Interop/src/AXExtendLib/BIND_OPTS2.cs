using System;
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    [StructLayout(LayoutKind.Sequential)]
    [TypeLibType((short)0)]
    public struct BIND_OPTS2
    {
        /// <summary>
        /// cbStruct must hold the size of this structure before it is passed.
        /// </summary>
        public uint cbStruct;
        public uint grfFlags;
        public uint grfMode;
        public uint dwTickCountDeadline;
        public uint dwTrackFlags;
        public uint dwClassContext;
        public uint locale;
        public IntPtr pServerInfo;
    }
}
