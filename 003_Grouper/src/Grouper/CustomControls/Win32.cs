using System;
using System.Runtime.InteropServices;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The user32 painting calls and structures the custom tree view uses to paint a window itself.
	/// </summary>
	public class Win32
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// The field order and sizes must match the native PAINTSTRUCT for BeginPaint and EndPaint
		/// to fill it correctly.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public IntPtr hdc;
			public int fErase;
			public RECT rcPaint;
			public int fRestore;
			public int fIncUpdate;
			/// <summary>
			/// The 32 reserved bytes complete the native size of the structure.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		/// <summary>
		/// This returns nonzero when an update region exists. It must be called before BeginPaint,
		/// which validates that region.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int GetUpdateRect(IntPtr hWnd, ref RECT rect, bool bErase);

		/// <summary>
		/// Each BeginPaint must be paired with an EndPaint on the same window and structure.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT ps);

		[DllImport("user32.dll")]
		public static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT ps);
	}
}
