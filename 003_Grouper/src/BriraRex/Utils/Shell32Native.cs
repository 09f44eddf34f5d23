/*
 * Declares the two shell32 entry points used for icons: SHGetFileInfo, for an item's icon handle
 * or type name by flags, and ExtractIconEx, for numbered icons from a DLL.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BriraRex.Utils
{
	public class Shell32Native
	{
		[DllImport("Shell32.dll")]
		public static extern IntPtr SHGetFileInfo(string strPath, FILE_ATTRIBUTES dwFileAttributes,
			out SHFILEINFO psfi, int cbfileInfo, SHGFI uFlags);

        [DllImport("Shell32.dll", SetLastError=false, CharSet=CharSet.Auto)]
        public static extern uint ExtractIconEx(string lpszFile, int nIconIndex,
            IntPtr[] phiconLarge,IntPtr[] phiconSmall, uint nIcons);
    }
}
