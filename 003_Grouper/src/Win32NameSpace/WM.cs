using System;

namespace Win32NameSpace
{
	/// <summary>
	/// Window message numbers the program's forms look for in WndProc (Message.Msg).
	/// </summary>
	public enum WM
	{
		NCMOUSEMOVE = 0x00A0,
		NCLBUTTONDBLCLK = 0x00A3,
		MOUSEMOVE = 0x0200,
		SIZING = 0x0214,
		MOVING = 0x0216
	}
}
