// Stand-in for the Windows Script Host's WshShell object (IWshRuntimeLibrary stand-in, stubs/IWshRuntimeLibrary):
// hands out shortcut objects for .lnk files.
using System;

namespace IWshRuntimeLibrary
{
	public class WshShell
	{
		/// <summary>
		/// Returns the shortcut object for the given .lnk path; an existing file is read in, so its
		/// properties start from what it holds. Nothing is written until Save.
		/// </summary>
		public object CreateShortcut(string PathLink)
		{
			return new IWshShortcut_Class(PathLink);
		}
	}
}
