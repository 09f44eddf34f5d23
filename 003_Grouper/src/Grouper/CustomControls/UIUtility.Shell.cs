using System;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The shell folder helpers of UIUtility (Shell32 folders by path or special folder).
	/// </summary>
	public partial class UIUtility
	{
		private Shell32.Shell _shell = null;

		private Shell32.Shell Shell
		{
			get
			{
				if (_shell == null)
					_shell = new Shell32.Shell();
				return _shell;
			}
		}

		/// <summary>
		/// The shell folder of a path or of a ShellSpecialFolderConstants value; null when there is
		/// none.
		/// </summary>
		public Shell32.Folder NameSpace(object vDir)
		{
			return Shell.NameSpace(vDir);
		}

		public Shell32.Folder GetFolder(string strPath)
		{
			return Shell.NameSpace(strPath);
		}

		public Shell32.Folder GetMyVideos()
		{
			return Shell.NameSpace(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
		}
	}
}
