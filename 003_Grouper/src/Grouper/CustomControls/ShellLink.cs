using System;
using IWshRuntimeLibrary;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A shortcut (.lnk) file read through the shell's scripting object: where it points.
	/// </summary>
	public class ShellLink : IDisposable
	{
		private string target;

		public ShellLink(string linkPath)
		{
			IWshShortcut shortcut = new WshShell().CreateShortcut(linkPath) as IWshShortcut;
			target = shortcut == null ? null : shortcut.TargetPath;
		}

		/// <summary>
		/// The path the shortcut points to.
		/// </summary>
		public string Target
		{
			get { return target; }
		}

		public void Dispose()
		{
		}
	}
}
