/*
 * Replaces the application's files with those from an update folder named by a version number,
 * then relaunches the main executable. Main reads -v (version), -p (process id) and -a (arguments
 * for the relaunch), waits for or kills that process, and moves each current file into a fresh
 * backup folder before moving the new file into place. If a move fails, the recorded backups are
 * moved back. Both folders are then deleted and Restart runs with the arguments kept in the shared
 * static _strCommandLine. ErrorRestart and ErrorFatal show a message and end with
 * Environment.Exit, code 1 and 2 respectively.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace UpdaterApp
{
	
	/// <summary>
	/// Holds P/Invoke signatures for the lz32.dll file calls and kernel32 AttachConsole, plus the
	/// open-style flags and OFSTRUCT layout that LZOpenFile takes.
	/// </summary>
	public class Win32
	{
		[Flags]
		public enum OF
		{
			READ = 0,
			READWRITE = 2,
			SHARE_COMPAT = 0,
			SHARE_DENY_NONE = 0x40,
			SHARE_DENY_READ = 0x30,
			SHARE_DENY_WRITE = 0x20,
			SHARE_EXCLUSIVE = 0x10,
			WRITE = 1,
			CREATE = 4096,
			PROMPT = 8192,
			EXIST = 16384,
			REOPEN = 32768,
			CANCEL = 2048,
			DELETE = 512,
			PARSE = 256,
			VERIFY = 1024
		}
		
		/// <summary>
		/// Sequential layout matching the native structure; the path is marshalled inline as a
		/// fixed 260-character buffer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct OFSTRUCT
		{
			byte cBytes;
			byte fFixedDisk;
			ushort nErrCode;
			ushort Reserved1;
			ushort Reserved2;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			string szPathName;
		}

		[DllImport("lz32.dll", EntryPoint="LZInit")]
		public static extern int LZInit(IntPtr hfSrc);

		[DllImport("lz32.dll", EntryPoint="LZOpenFile", CharSet=CharSet.Auto)]
		public static extern IntPtr LZOpenFile(string lpszFile, 
			ref Win32.OFSTRUCT lpOf, Win32.OF style);

		// This function copies the source file opened by LZInit to the
		// destination file created by LZOpenFile in uncompressed format.
		//
		// hfSource: Source file handle created with LZInit
		// hfDest:   Destination file handle created with LZOpenFile
		// RETURNS:  Length of uncompressed file. LZERROR if operation failed
		[DllImport("lz32.dll", EntryPoint="LZCopy")]
		public static extern int LZCopy(IntPtr hfSource, IntPtr hfDest);

		// This function closes a destination file opened by LZOpenFile
		[DllImport("lz32.dll", EntryPoint="LZClose")]
		public static extern void LZClose(IntPtr hf);

		[DllImport("kernel32", SetLastError=true)]
		public static extern bool AttachConsole(int dwProcessId);


	}
	
	public class UpdaterApp
	{
		const string BACKUP_DIR = "backup";

		/// <summary>
		/// Filled only by the -a option and passed unchanged to grouper.exe by Restart, including
		/// when ErrorRestart relaunches.
		/// </summary>
		static string _strCommandLine = "";

		private static void ErrorFatal(string strMessage)
		{
			MessageBox.Show(
			    "Sorry, there was an unrecoverable error while updating grouper.\n\n"+
			    "    " + strMessage + "\n\n" + 
			    "Please reinstall grouper from the downloads.example website.\n\n" +
			    "Click OK to go to the download page now.",
				"Grouper Update Fatal Error",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			
			Process.Start("http://downloads.example/");
			System.Environment.Exit(2);
		}

		private static void ErrorRestart(string strMessage)
		{
			MessageBox.Show(
			    "Sorry, there was an error while updating grouper.\n\n"+
			    "    " + strMessage + "\n\n" + 
			    "Click OK to restart grouper.",
				"Grouper Update Error",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			
			UpdaterApp.Restart();
			System.Environment.Exit(1);
		}
		
		private static void Restart()
		{
			Process.Start(System.IO.Path.Combine(Application.StartupPath, "grouper.exe"),_strCommandLine);
		}
		
		public static void Main(string[] rgstrArgs)
		{
			try
			{
				// Makes the relative paths "backup" and the version folder resolve against the
				// executable's folder.
				Environment.CurrentDirectory = Application.StartupPath;
			}
			catch
			{
				ErrorRestart("unable to find update directory");
			}
			
			int nextVersion = -1;
			int processID = -1;
			for (int i = 0; i < rgstrArgs.Length; i++)
			{
				string strArg = rgstrArgs[i];
				// Only two-character "-x" arguments are examined; any other argument outside an -a
				// tail is skipped silently.
				if (strArg.StartsWith("-") && strArg.Length == 2)
				{
					switch (strArg[1])
					{
						case 'v':
							// ErrorRestart exits the process, so the int.Parse below is never
							// reached without a following value.
							if (i >= rgstrArgs.Length-1)
							{
							    ErrorRestart("Missing version number.");
							}
							nextVersion = int.Parse(rgstrArgs[++i]);
							break;
						
						case 'p':
							if (i >= rgstrArgs.Length-1)
							{
							    ErrorRestart("Missing process id argument");
							}
							processID = int.Parse(rgstrArgs[++i]);
							break;

						// Takes every remaining argument, joined with spaces. For example, "-v 3
						// -a x y" gives "x y " here and "x y" after the trim below.
						case 'a':
						  if (i >= rgstrArgs.Length-1)
						    {
							ErrorRestart("Missing command line arguments");
						    }
						  i++;
						  while (i < rgstrArgs.Length)
						    {
						      _strCommandLine+=rgstrArgs[i++]+" " ;
						    }
						  break;
					
						default:
						    ErrorRestart("Bad arg: " + strArg);
						    return;
					}
				}
			}

			// A null TrimEnd argument trims trailing whitespace, removing the space that the -a
			// loop adds after the last argument.
			_strCommandLine = _strCommandLine.TrimEnd(null);
			if (nextVersion == -1)
			{
			    ErrorRestart("Invalid command line arguments");
			}
			
			if (processID != -1)
			{
				Process process = null;
				try
				{
					// A process id that is no longer running throws, leaves process null, and the
					// wait is skipped.
					process = Process.GetProcessById(processID);
				}
				catch
				{
				}
				if (process != null)
				{
					try
					{
					 // Waits up to 15000 ms for a normal exit, then kills the process so its files
					 // can be moved.
					 if (process.HasExited == false) process.WaitForExit(15000);
					 if (process.HasExited == false) process.Kill();
					}
					catch (Exception e)
					{
						MessageBox.Show(e.ToString());
						ErrorRestart("Grouper failed to quit");
					}
				}
			}

			try
			{
				// Clears any backup from an earlier run so old files cannot be restored by
				// mistake.
				if (Directory.Exists(BACKUP_DIR))
				{
					Directory.Delete(BACKUP_DIR, true);
				}
				Directory.CreateDirectory(BACKUP_DIR);
			}
			catch
			{
				ErrorRestart("Failed to remove backup files");
			}
			
			string strNextVersion = nextVersion.ToString();
			
			// backup and replace all files with newer versions
			ArrayList backupFiles = new ArrayList();
			try
			{
				DirectoryInfo updateDir = new DirectoryInfo(strNextVersion);
				// Only top-level files of the version folder are moved. Backups are recorded only
				// for files that existed, so a rollback restores only those.
				foreach (FileInfo newFile in updateDir.GetFiles())
				{
					string strFilename = newFile.Name;
					if (File.Exists(strFilename) == true)
					{
						File.Move(strFilename, Path.Combine(BACKUP_DIR, strFilename));
						backupFiles.Add(strFilename);
					}
					
					File.Move(Path.Combine(strNextVersion, strFilename), strFilename);
				}
			}
			catch (Exception)
			{
				// Attempt to undo any changes
				try
				{
					foreach (string backupFile in backupFiles)
					{
						// Deletes the new copy, if it was already moved in, before moving the
						// backup back under the same name.
						if (File.Exists(backupFile) == true)
						{
							File.Delete(backupFile);
						}
						File.Move(Path.Combine(BACKUP_DIR, backupFile), backupFile);
					}
				}
				catch (Exception)
				{
					// THIS IS NOT GOOD
					ErrorFatal("Could not recover backup files");
				}
			}
			
			// Cleanup failures are ignored because the update or rollback has already finished.
			try
			{
				Directory.Delete(BACKUP_DIR, true);
			}
			catch
			{
			}
			
			try
			{
				Directory.Delete(strNextVersion, true);
			}
			catch
			{
			}
			
			// Any exception from starting the executable is reported as fatal rather than retried
			// through ErrorRestart.
			try
			{
				Restart();
			}
			catch (Exception)
			{
				UpdaterApp.ErrorFatal("Could not restart grouper after update");
			}
		}
		
		
	}
}
