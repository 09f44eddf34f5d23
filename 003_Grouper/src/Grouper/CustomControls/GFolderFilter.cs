/*
 * Builds a set of shell folder paths that a folder browser should hide, and answers whether a
 * given folder or path is in that set. The constructor fills a Hashtable keyed by each folder's
 * Self.Path with the built-in system, recycle, printer, Windows and control panel folders.
 * Depending on its flags, it also adds the network folders and every logical drive that is not
 * fixed. It also adds the shared global folder whenever the app and its sharing manager exist and
 * that directory is present. After construction the set is only read.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

using Shell32;

using BriraRex.Core;

namespace Grouper.CustomControls
{
	public class GFolderFilter
	{
		/// <summary>
		/// Maps a folder path to its Folder; only the presence of a key is ever checked, never the
		/// stored value.
		/// </summary>
		protected Hashtable		map= new Hashtable();


		public GFolderFilter(bool ignoreRemovable, bool ignoreNetwork)
		{
			//--------------------------------------------
			// Filter the ugly desktop specials
			//
			Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfSYSTEM));
			Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfBITBUCKET));
			Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfPRINTERS));
			Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfPRINTHOOD));
			Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfSYSTEMx86));
			Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfWINDOWS));
			Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfCONTROLS));
			
			//--------------------------------------------
			// Ignore network stuff?
			//
			if(ignoreNetwork)
			{
				Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfNETHOOD));
				Add(UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfNETWORK));
			}

			//--------------------------------------------
			// Ignore Groups Global (they will get handled
			// by the filter string generator
			//
			if( (App.AppInstance != null) && (App.AppInstance.SharingManager != null ))
			{
                string globalFolder= App.AppInstance.SharingManager.PathGrouperGlobal;
				if(globalFolder != null && Directory.Exists(globalFolder))
				{
                    Add(UIUtility.Singleton.NameSpace(globalFolder));
				}
            }

            if(ignoreRemovable)
            {
                string[] drives= System.Environment.GetLogicalDrives();
                foreach(string d in drives)
                {
                    // Reduces each drive string to its root directory so GetDriveType gets a root
                    // path.
                    string dr= System.IO.Directory.GetDirectoryRoot(d);
                    uint type=Win32NameSpace.W32.GetDriveType(dr);
                    // not DRIVE_FIXED
                    if(type != 3)
                    {
                        Add(UIUtility.Singleton.NameSpace(d));
                    }
                }
            }
		}
		
		/// <summary>
		/// A null folder is skipped, which covers special folders that NameSpace could not open.
		/// The null check before map.Add keeps a duplicate path from throwing, since Hashtable.Add
		/// rejects existing keys.
		/// </summary>
		protected void Add(Folder f)
		{
			if(f == null)	return;
			string path= (f as Folder2).Self.Path;
			if(map[path] == null)
				map.Add(path, f);
		}
		
		/// <summary>
		/// A null folder counts as filtered. Any path ending in ".zip", in any letter case, is also
		/// filtered because the shell exposes zip files as folders. All other paths need an exact,
		/// case-sensitive match in the map.
		/// </summary>
		public bool ShouldFilter(Folder f)
		{
			if(f == null)	return true;
			string path= (f as Folder2).Self.Path;

            // sneaky zip files
            string lp= path.ToLower();
            if(lp.EndsWith(".zip"))
                return true;

            return (map[path] != null);
		}
		
		/// <summary>
		/// Same rule as the Folder overload, except that a plain path gets no zip check.
		/// </summary>
		public bool ShouldFilter(string path)
		{
			if(path == null)	return true;
			return (map[path] != null);
		}
	}
}
