using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Win32NameSpace
{
	/// <summary>
	/// The Windows calls the program makes, as P/Invoke declarations, with the structures,
	/// messages and constants they take.
	/// </summary>
	public class W32
	{
		public const int MAX_PATH = 260;

		public const int WM_WINDOWPOSCHANGING = 0x0046;
		public const int WM_COPYDATA = 0x004A;

		public const int SW_SHOWNOACTIVATE = 4;
		public const int SW_RESTORE = 9;

		public const int SWP_SHOWWINDOW = 0x0040;
		public const int SWP_HIDEWINDOW = 0x0080;

		public const uint GA_PARENT = 1;
		public const uint GA_ROOT = 2;

		public const int TME_HOVER = 0x00000001;

		public const int FLASHW_STOP = 0;

		public enum Msgs
		{
			WM_GETMINMAXINFO = 0x0024,
			WM_NCHITTEST = 0x0084,
			WM_NCLBUTTONDOWN = 0x00A1
		}

		public enum HitTest
		{
			HTCLIENT = 1,
			HTCAPTION = 2
		}

		public enum CSIDL
		{
			PERSONAL = 0x0005,
			MYVIDEO = 0x000e,
			MYPICTURES = 0x0027
		}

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

		[StructLayout(LayoutKind.Sequential)]
		public struct MINMAXINFO
		{
			public POINT ptReserved;
			public POINT ptMaxSize;
			public POINT ptMaxPosition;
			public POINT ptMinTrackSize;
			public POINT ptMaxTrackSize;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct WINDOWPOS
		{
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int x;
			public int y;
			public int cx;
			public int cy;
			public int flags;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct TRACKMOUSEEVENT
		{
			public int size;
			public int flags;
			public IntPtr handle;
			public int hoverTime;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct FLASHINFO
		{
			public int size;
			public IntPtr hwnd;
			public int dwFlags;
			public int count;
			public int dwTimeout;
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern uint RegisterWindowMessage(string lpString);

		[DllImport("user32.dll")]
		public static extern bool BringWindowToTop(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr SetActiveWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// user32's ShowWindow for the program's own windows, which under Mono are not native
		/// windows the Win32 stand-in could show: the window is shown here (SW_RESTORE also gives a
		/// minimized form its normal state). Mono's Form gives the keyboard focus to each form it
		/// shows; for SW_SHOWNOACTIVATE the window is disabled while it is shown, so it takes none.
		/// </summary>
		public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
		{
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return false;
			bool fWasVisible = c.Visible;
			bool fEnabled = c.Enabled;
			if (nCmdShow == SW_SHOWNOACTIVATE)
				c.Enabled = false;
			c.Visible = true;
			c.Enabled = fEnabled;
			if (nCmdShow == SW_RESTORE && c is Form)
				((Form)c).WindowState = FormWindowState.Normal;
			return fWasVisible;
		}

		/// <summary>
		/// user32's IsWindowVisible for the program's own windows (see ShowWindow): whether the
		/// window and its parents are visible.
		/// </summary>
		public static bool IsWindowVisible(IntPtr hWnd)
		{
			Control c = Control.FromHandle(hWnd);
			return c != null && c.Visible;
		}

		/// <summary>
		/// user32's IsIconic for the program's own windows (see ShowWindow): whether the form is
		/// minimized.
		/// </summary>
		public static bool IsIconic(IntPtr hWnd)
		{
			Form f = Control.FromHandle(hWnd) as Form;
			return f != null && f.WindowState == FormWindowState.Minimized;
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetAncestor(IntPtr hWnd, uint gaFlags);

		[DllImport("user32.dll")]
		public static extern IntPtr GetCapture();

		[DllImport("user32.dll")]
		public static extern bool UpdateWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

		[DllImport("user32.dll")]
		public static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);

		[DllImport("user32.dll")]
		public static extern bool FlashWindowEx(ref FLASHINFO pwfi);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern uint GlobalGetAtomName(ushort nAtom, StringBuilder lpBuffer, int nSize);

		[DllImport("kernel32.dll")]
		public static extern ushort GlobalDeleteAtom(ushort nAtom);


		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern uint GetDriveType(string lpRootPathName);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);
	}
}
