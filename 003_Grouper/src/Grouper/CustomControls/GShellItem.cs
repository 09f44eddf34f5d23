/*
 * Captures a shell item's properties into fields at construction, from either a Shell32 FolderItem
 * or a plain file system path, so later reads do not go back to the shell. For links, the
 * FolderItem constructor reads the link target through ShellLink. TargetFolder opens that target
 * lazily, on first access. Dates left at DateTime.MinValue mean no plausible value was found, and
 * size -1 means no size was read. Only Rotation can change after construction.
 */
using System;
using System.IO;
using System.Drawing;

using Shell32;

namespace Grouper.CustomControls
{
	public class GShellItem
	{
		protected FolderItem		fitem;
		protected string			name;
		protected string			path;
		protected string			type;
		protected bool				isFolder;
		protected bool				isLink;
		protected bool				isFileSystem;
		protected DateTime			modifyDate= DateTime.MinValue;
		protected DateTime			creationDate= DateTime.MinValue;
		/// <summary>
		/// Folders built from a FolderItem keep -1, while the path constructor sets 0 on its folder
		/// and failure branches.
		/// </summary>
		protected int				size= -1;
        protected System.Drawing.RotateFlipType             rotation;
        protected string            target;
        protected Shell32.Folder    targetFolder;
        protected bool              targetFolderSet= false;

        public Shell32.FolderItem FolderItem
        {
            get
            {
                return fitem;
            }
        }
        
        public string Name
        {
			get
			{
				return name;
			}
		}

		public string Path
		{
			get
			{
				return path;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
		}

		public bool IsFolder
		{
			get
			{
				return isFolder;
			}
		}

		public bool IsLink
		{
			get
			{
				return isLink;
			}
		}

		public bool IsFileSystem
		{
			get
			{
				return isFileSystem;
			}
		}

		public DateTime ModifyDate
		{
			get
			{
				return modifyDate;
			}
		}

		public DateTime CreationDate
		{
			get
			{
				return creationDate;
			}
		}

		public int Size
		{
			get
			{
				return size;
			}
		}

		public System.Drawing.RotateFlipType Rotation
		{
			get
			{
				return rotation;
			}
			set
			{
				rotation= value;
			}
		}

		public string Target
		{
			get
			{
				return target;
			}
		}

		/// <summary>
		/// The flag is set before the work, so a failed or non-folder lookup is tried only once and
		/// then stays null. The result is non-null only for a link whose target opens as a folder.
		/// </summary>
		public Shell32.Folder TargetFolder
		{
			get
			{
                if(!targetFolderSet)
                {
                    targetFolderSet= true;
                    try
                    {
                        if(IsLink && target != null && target.Length > 0)
                        {
                            targetFolder= UIUtility.Singleton.NameSpace(target);
                            if(targetFolder != null && (targetFolder as Shell32.Folder2).Self.IsFolder == false)
                                targetFolder= null;
                        }
                    }
                    catch{}
                }
				return targetFolder;
			}
		}
		
		public GShellItem(Shell32.FolderItem i)
		{
			fitem= i;
			name= fitem.Name;
			path= fitem.Path;
			type= fitem.Type;
			isFolder= fitem.IsFolder;
			isLink= fitem.IsLink;
			isFileSystem= fitem.IsFileSystem;

            if (IsLink)
            {
                try
                {
                    // If the link cannot be read, target stays null.
                    using(ShellLink sl= new ShellLink(Path))
                    {
                        target= sl.Target;
                    }
                }
                catch
                {}
            }

            DateTime mDate= fitem.ModifyDate;
			// Accepts a modify date only for file system items dated from 1990 up to now. Any
			// other date leaves MinValue.
			if(isFileSystem && mDate.Year >= 1990 && mDate <= DateTime.Now)
				modifyDate= mDate;

			
			try
			{
				if(isFileSystem)
				{
					if(!isFolder)
						size= fitem.Size;
				
					// The creation date is looked up only when the modify date was accepted. For a
					// folder, an implausible creation date also clears the modify date, so both
					// read as unknown together.
					if(modifyDate != DateTime.MinValue)
					{
						if(!isFolder)
						{
							FileInfo fi= new FileInfo(path);
							creationDate= fi.CreationTime;
						}
						else
						{
							DirectoryInfo di= new DirectoryInfo(path);
							if(di.CreationTime.Year >= 1990 && di.CreationTime <= DateTime.Now)
								creationDate= di.CreationTime;
							else
								modifyDate= DateTime.MinValue;
						}
					}
				}
			}
			catch{}
		}
	
		/// <summary>
		/// Builds from a bare path with no FolderItem, leaving isFileSystem false and setting type
		/// to the extension with its dot, such as ".jpg". Dates here are not range-checked.
		/// </summary>
		public GShellItem(string p)
		{
			fitem= null;
			name= System.IO.Path.GetFileName(p);
			path= p;
			type= System.IO.Path.GetExtension(p);
			// A path that does not exist is not a directory, so it takes the file branch.
			isFolder= System.IO.Directory.Exists(p);
			isLink= false;


			if(isFolder)
			{
				DirectoryInfo di= null;
				try
				{
					di= new DirectoryInfo(p);
					if(di != null)
						modifyDate= di.LastWriteTime;
					else
						modifyDate= DateTime.MinValue;
					size= 0;
				}
				catch
				{
					modifyDate= DateTime.MinValue;
					size= 0;
				}
			}
			else
			{
				FileInfo fi= null;
				try
				{
					fi= new FileInfo(p);
					if(fi != null)
						modifyDate= fi.LastWriteTime;
					else
						modifyDate= DateTime.MinValue;
					// For a missing file, Length throws FileNotFoundException, and the catch
					// resets the date to MinValue and the size to 0.
					size= (int)fi.Length;
				}
				catch
				{
					modifyDate= DateTime.MinValue;
					size= 0;
				}
			}
		}
	}
}
