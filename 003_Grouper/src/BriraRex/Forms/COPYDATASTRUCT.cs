/*
 * Declares a sequentially laid-out struct whose three fields match the Win32 COPYDATASTRUCT, for
 * marshalling data passed between windows.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BriraRex.Forms
{
	#region Struct
	[StructLayout(LayoutKind.Sequential)]
	public struct	COPYDATASTRUCT
	{
		public IntPtr    dwData;			// function identifier
		public int       cbData;			// string length 
		public IntPtr    lpData;			// string address
	};
	#endregion
}
