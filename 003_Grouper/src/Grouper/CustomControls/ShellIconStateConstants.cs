using System;

namespace Grouper.CustomControls

{
	/// <summary>
	/// just a part of shelltypelibrary
	/// </summary>
	[FlagsAttribute()]
	public enum ShellIconStateConstants
	{
		ShellIconStateNormal = 0, 
		ShellIconStateLinkOverlay = 32768,
		ShellIconStateSelected = 65536, 
		ShellIconStateOpen = 2,
		ShellIconAddOverlays = 32
	}
}
