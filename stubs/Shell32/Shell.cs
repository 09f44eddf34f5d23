// Stand-in for the Shell32 COM library's Shell object (Shell32 stand-in, stubs/Shell32):
// NameSpace opens a folder of the file system by path or by special folder number.
using System;
using System.IO;

namespace Shell32
{
	public class Shell
	{
		public Folder NameSpace(object vDir)
		{
			string strPath;

			if (vDir is string)
			{
				strPath = (string) vDir;
			}
			else if (vDir != null && (vDir is Enum || vDir is int || vDir is short || vDir is long))
			{
				strPath = SpecialFolderPath(Convert.ToInt32(vDir));
				if (strPath == null)
					return new Folder2(null, ((ShellSpecialFolderConstants) Convert.ToInt32(vDir)).ToString());
			}
			else
			{
				return null;
			}

			strPath = Folder.ResolvePath(strPath);
			if (strPath == null || !Directory.Exists(strPath))
				return null;

			return new Folder2(strPath, null);
		}

		internal static string SpecialFolderPath(int nFolder)
		{
			string strHome = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

			switch ((ShellSpecialFolderConstants) nFolder)
			{
				case ShellSpecialFolderConstants.ssfDESKTOP:
				case ShellSpecialFolderConstants.ssfDESKTOPDIRECTORY:
					string strDesktop = Path.Combine(strHome, "Desktop");
					return Directory.Exists(strDesktop) ? strDesktop : strHome;
				case ShellSpecialFolderConstants.ssfPERSONAL:
				case ShellSpecialFolderConstants.ssfPROFILE:
					return strHome;
				case ShellSpecialFolderConstants.ssfMYPICTURES:
					return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				case ShellSpecialFolderConstants.ssfDRIVES:
					return "/";
				case ShellSpecialFolderConstants.ssfFAVORITES:
					return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
				case ShellSpecialFolderConstants.ssfPROGRAMFILES:
					return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				// The shell gives the Windows directory for ssfWINDOWS; this stub gives the system
				// folder for all three.
				case ShellSpecialFolderConstants.ssfWINDOWS:
				case ShellSpecialFolderConstants.ssfSYSTEM:
				case ShellSpecialFolderConstants.ssfSYSTEMx86:
					return Environment.GetFolderPath(Environment.SpecialFolder.System);
			}

			return null;
		}
	}

	public class ShellClass : Shell
	{
	}
}
