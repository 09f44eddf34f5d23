using System;
using System.Runtime.InteropServices;

namespace BriraRex.Utils {
    /// <summary>
    /// Attribute values passed with USEFILEATTRIBUTES, so the shell can answer without touching the
    /// file on disk.
    /// </summary>
    [Flags]
    public enum FILE_ATTRIBUTES : int {
        NORMAL = 0x00000080,
        DIRECTORY = 0x00000010,
    }
    [Flags]
    public enum SHGFI : int {
        /// <summary>
        /// LARGEICON is zero and is only the absence of SMALLICON; testing for it with a bitwise
        /// AND is always false.
        /// </summary>
        LARGEICON = 0x00000000, // get large icon
        SMALLICON = 0x00000001, // get small icon
        OPENICON = 0x00000002, // get open icon
        SHELLICONSIZE = 0x00000004, // get shell size icon

        PIDL = 0x00000008, // pszPath is a pidl
        USEFILEATTRIBUTES = 0x00000010, // use passed dwFileAttribute

        ICON = 0x00000100, // get icon
        DISPLAYNAME = 0x00000200, // get display name
        TYPENAME = 0x00000400, // get type name
        ATTRIBUTES = 0x00000800, // get attributes
        ICONLOCATION = 0x00001000, // get icon location
        EXETYPE = 0x00002000, // return exe type
        SYSICONINDEX = 0x00004000, // get system icon index
        LINKOVERLAY = 0x00008000, // put a link overlay on icon
        SELECTED = 0x00010000, // show icon in selected state
        ATTR_SPECIFIED = 0x00020000, // get only specified attributes
    }
    /// <summary>
    /// Layout matches the native file information structure; the field order and the fixed 260 and
    /// 80 character sizes must not change, or the marshalled data shifts.
    /// </summary>
    public struct SHFILEINFO {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    };
}
