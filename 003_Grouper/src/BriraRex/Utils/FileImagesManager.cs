/*
 * Builds and caches small (16 px) and large (32 px) 32-bit ImageLists of shell icons, and hands
 * out ImagesIndexInfo records of list indexes through a shared instance created on first use.
 * Callers ask by GUID with their own images, by file path or extension, or by shell32 icon number.
 * Each request first checks a per-size Hashtable, and only on a miss adds images to the matching
 * list and caches the resulting indexes. File and folder icons come from SHGetFileInfo, called
 * through an FIMControl made in the constructor, so calls from other threads run on the thread
 * that built the manager. Offline variants are gamma-adjusted copies drawn over white, and
 * GetExtension separately caches the shell's type name per suffix.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BriraRex.Utils
{
    public class FileImagesManager: Component
    {
	    private System.Windows.Forms.ImageList _smallImageList;
	    private System.Windows.Forms.ImageList _largeImageList;
        private const int kSMALL = 16;
        private const int kLARGE = 32;

        [DllImport("user32.dll", SetLastError=true)]
        public static extern bool DestroyIcon(IntPtr handle);

        public ImageList SmallImageList
        {
            get { return _smallImageList; }
        }

        public ImageList LargeImageList
        {
            get { return _largeImageList; }
        }

        static FileImagesManager _manager;
        /// <summary>
        /// Per-size caches of ImagesIndexInfo, keyed by GUID string, lowercased folder path,
        /// lowercased extension, or boxed int shell icon number; string and int keys never match
        /// each other in a Hashtable.
        /// </summary>
        private Hashtable _tblSmallImages = new Hashtable();
        private Hashtable _tblLargeImages = new Hashtable();
        /// <summary>
        /// Indexes of the seeded images, set by SeedImages and -1 until then; each list gets three
        /// seeded images in order, so on fresh lists these become 0, 1 and 2, provided each
        /// resource loads as an Image.
        /// </summary>
        public int kLOCAL_SMALL_INDEX = -1;
        public int kLOCAL_LARGE_INDEX = -1;
        public int kREMOTE_SMALL_INDEX = -1;
        public int kREMOTE_LARGE_INDEX = -1;
        public int kREMOTE_OFFLINE_SMALL_INDEX = -1;
        public int kREMOTE_OFFLINE_LARGE_INDEX = -1;

        private FIMControl fimc;
        /// <summary>
        /// Shell type names keyed by lowercased suffix, guarded by locking on this table in
        /// GetExtension.
        /// </summary>
        private Hashtable _mapTypes = new Hashtable();

        public FileImagesManager()
        {
		    _smallImageList = new ImageList();
		    _smallImageList.ColorDepth = ColorDepth.Depth32Bit;
		    _smallImageList.ImageSize = new Size(kSMALL, kSMALL);
		    _smallImageList.TransparentColor = Color.Transparent;
            
		    _largeImageList = new ImageList();
		    _largeImageList.ColorDepth = ColorDepth.Depth32Bit;
		    _largeImageList.ImageSize = new Size(kLARGE, kLARGE);
		    _largeImageList.TransparentColor = Color.Transparent;

            // Seeding runs while the lists are still empty, so the seeded images take the lowest
            // indexes.
            SeedImages();

            // Creating the control here gives it a handle on the constructing thread; GetIconProxy
            // later compares the calling thread with that one to decide whether to marshal.
            this.fimc = new FIMControl();
            this.fimc.CreateControl();
        }

        //
        //  fetch singleton
        //

        public static FileImagesManager ImagesManager
        {
            get
            {
                // Made on first access, so whichever thread first reads this property owns the
                // FIMControl that all later path-based icon queries run on.
                if (_manager == null)
                    _manager = new FileImagesManager();

                return _manager;
            }
        }

        protected void SeedImages()
        {
            kLOCAL_SMALL_INDEX = ImageListAdd(SmallImageList, Resources.Manager.GetBitmap("EbtnLocal16.png"));
            kLOCAL_LARGE_INDEX = ImageListAdd(LargeImageList, Resources.Manager.GetBitmap("EbtnLocal32.png"));

            kREMOTE_SMALL_INDEX = ImageListAdd(SmallImageList, Resources.Manager.GetBitmap("EbtnRemote16.png"));
            kREMOTE_LARGE_INDEX = ImageListAdd(LargeImageList, Resources.Manager.GetBitmap("EbtnRemote32.png"));

            kREMOTE_OFFLINE_SMALL_INDEX = ImageListAdd(SmallImageList, Resources.Manager.GetBitmap("EbtnRemoteFolder16Off.png"));
            kREMOTE_OFFLINE_LARGE_INDEX = ImageListAdd(LargeImageList, Resources.Manager.GetBitmap("EbtnRemote32Offline.png"));
        }

        //
        // Added in custom icon for a guid
        //

        public ImagesIndexInfo AddImage(Guid guid, object image, object openImage, bool fSmallImages)
        {
            // The GUID string is the cache key, so a second call with the same GUID and size
            // returns the first result and ignores the new images.
            Hashtable tblImages = fSmallImages ? _tblSmallImages : _tblLargeImages;
            ImagesIndexInfo ii = (ImagesIndexInfo)tblImages[guid.ToString()];

            if (ii != null)
                return ii;

            ii = new ImagesIndexInfo();
            ImageList imageList = fSmallImages ? _smallImageList : _largeImageList;

            ii.ImageIndex = ImageListAdd(imageList, image);
            ii.OpenImageIndex = ImageListAdd(imageList, openImage);

            // The offline variant is derived from the normal image only; an Icon is turned into a
            // Bitmap first because CreateOfflineIcon takes an Image.
            Image imageOffline = image is Icon ? CreateOfflineIcon(((Icon)image).ToBitmap()) : CreateOfflineIcon((Image)image);
            ii.OfflineImageIndex = ImageListAdd(imageList, imageOffline);

            tblImages[guid.ToString()] = ii;
            return ii;
        }

        //
        //  Given a path, return icons.
        //

        public ImagesIndexInfo GetFileIcons(string strPath, bool fSmallIcon, bool isFolder)
        {
            // Lowercasing makes the keys case-insensitive: "C:\Docs\A.TXT" and "c:\docs\a.txt"
            // share the ".txt" entry.
            strPath = strPath.ToLower();

            Hashtable tblImages = fSmallIcon ? _tblSmallImages : _tblLargeImages;
            ImageList imageList = fSmallIcon ? _smallImageList : _largeImageList;
            ImagesIndexInfo ii;

            string extension = System.IO.Path.GetExtension(strPath);
            // A path with no extension counts as folder-like; for example "c:\docs" yields "", so
            // it is cached under its full path rather than under a suffix.
            bool isItemFolder = (extension == null) || (extension.Length == 0) || (extension == ".");

            if (isItemFolder || isFolder)
            {
                if (tblImages.ContainsKey(strPath))
                    return (ImagesIndexInfo)tblImages[strPath];

                ii = new ImagesIndexInfo();

                // Both icons are fetched before the lock is taken; if either is null, nothing is
                // cached and null is returned, so the next call asks the shell again.
                Icon iconNormal = GetIconFromPath(strPath, fSmallIcon, false);
                Icon iconOpen = GetIconFromPath(strPath, fSmallIcon, true);

                if ((iconNormal != null) && (iconOpen != null))
                {
                    lock (imageList)
                    {
                        // Second check under the lock: another thread may have added this key
                        // since the first check, and adding it again would put duplicate images in
                        // the list.
                        if (tblImages.ContainsKey(strPath))
                            return (ImagesIndexInfo)tblImages[strPath];

                        ii.ImageIndex = ImageListAdd(imageList, iconNormal);
                        ii.OpenImageIndex = ImageListAdd(imageList, iconOpen);

                        tblImages[strPath] = ii;
                        return ii;
                    }
                }

                return null;
            }

            // file, find by suffix
            if (tblImages.ContainsKey(extension))
                return (ImagesIndexInfo)tblImages[extension];

            ii = new ImagesIndexInfo();
            Icon iconType = this.GetIconForType(extension, fSmallIcon, false);

            lock (imageList)
            {
                if (tblImages.ContainsKey(extension))
                    return (ImagesIndexInfo)tblImages[extension];

                // A file icon has no separate open state, so both indexes name the same image; the
                // offline copy is built from the image as stored in the list, so after six images
                // the indexes would be 6 for normal and open and 7 for offline.
                ii.OpenImageIndex = ii.ImageIndex = ImageListAdd(imageList, iconType);
                ii.OfflineImageIndex = ImageListAdd(imageList, CreateOfflineIcon(imageList.Images[ii.ImageIndex]));

                tblImages[extension] = ii;
                return ii;
            }
        }

        private Image CreateOfflineIcon(Image image)
        {
            // Copying first gives a bitmap of the same size; clearing it to white then discards
            // the copied pixels, so only the gamma-adjusted redraw of the original remains, over
            // white.
            Bitmap bitmap = new Bitmap(image);

            using (ImageAttributes ia = new ImageAttributes())
            {
                ia.SetGamma(0.3f);

                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 
                                    0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
                }
            }
            return (Image)bitmap;
        }

        /// <summary>
        /// Returns the index of the last image in the list, which is the new one when image is an
        /// Image or Icon; any other object adds nothing, and the result is then the previous last
        /// index, or -1 on an empty list.
        /// </summary>
        private int ImageListAdd(ImageList imageList, object image)
        {
            if (image is Image)
                imageList.Images.Add((Image)image);
            else if (image is Icon)
                imageList.Images.Add((Icon)image);
            
            return imageList.Images.Count - 1;
        }

        /// <summary>
        /// Call is cheaper than above.
        /// </summary>
        /// <param name="strSuffix">".txt"</param>
        /// <param name="fSmallIcon"></param>
        /// <param name="fOpenIcon"></param>
        /// <returns></returns>
        public Icon GetIconForType(string strSuffix, bool fSmallIcon, bool fOpenIcon)
        {
            return GetIcon(strSuffix, fSmallIcon, fOpenIcon, true);
        }

        public Icon GetIconFromPath(string strPath, bool fSmallIcon, bool fOpenIcon)
        {
            // A path that isn't rooted, such as a bare name or ".txt", is resolved from its name
            // alone through USEFILEATTRIBUTES; a rooted path lets the shell look at the actual
            // item.
            return GetIcon(strPath, fSmallIcon, fOpenIcon, !System.IO.Path.IsPathRooted(strPath));
        }
        
        /// <summary>
        ///  Get the icon.
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="fSmallIcon"></param>
        /// <param name="fOpenIcon"></param>
        /// <returns> Icon, to be destroyed by caller </returns>
        public Icon GetIcon(string strPath, bool fSmallIcon, bool fOpenIcon, bool fUseAttributes)
        {
            // ICON is combined with exactly one size flag, plus OPENICON and USEFILEATTRIBUTES
            // when asked; for example, small, open and by attributes gives
            // ICON|SMALLICON|OPENICON|USEFILEATTRIBUTES.
            SHGFI uFlags = SHGFI.ICON;

            if (fSmallIcon)
                uFlags |= SHGFI.SMALLICON;
            else
                uFlags |= SHGFI.LARGEICON;

            if (fOpenIcon)
                uFlags |= SHGFI.OPENICON;

            if (fUseAttributes)
                uFlags |= SHGFI.USEFILEATTRIBUTES;

            // Goes through the FIMControl so that the shell query runs on the manager's owning
            // thread.
            return fimc.GetIconProxy(strPath, uFlags);
        }

        public Icon GetShellIcon(int iIcon, bool fLarge)
        {
            IntPtr[] shiconLarge = new IntPtr[1];
            IntPtr[] shiconSmall = new IntPtr[1];
            // Extracts one icon at index iIcon from shell32.dll in the system directory, filling
            // both one-element handle arrays; only the requested size is wrapped in an Icon.
            Shell32Native.ExtractIconEx(Environment.SystemDirectory + @"\shell32.dll", iIcon, shiconLarge, shiconSmall, 1);

            if (fLarge)
                return Icon.FromHandle(shiconLarge[0]);
            else
                return Icon.FromHandle(shiconSmall[0]);
        }

        public ImagesIndexInfo GetShellIconIndex(int iIcon, bool fLarge)
        {
            // Here the flag is fLarge, the reverse of the small-size flags used elsewhere; the key
            // is a boxed int, kept apart from the string keys in the same table.
            Hashtable tblImages = fLarge ? _tblLargeImages : _tblSmallImages;
            ImagesIndexInfo ii = (ImagesIndexInfo)tblImages[iIcon];

            if (ii != null)
                return ii;

            ImageList imageList = fLarge ? _largeImageList : _smallImageList;

            ii = new ImagesIndexInfo();
            // A shell icon gets no open or offline variant here, so all three indexes point at the
            // same image.
            ii.OpenImageIndex = ii.ImageIndex = ii.OfflineImageIndex = ImageListAdd(imageList, GetShellIcon(iIcon, fLarge));

            tblImages[iIcon] = ii;
            return ii;
        }

        public Icon GetDesktopIcon(bool large)
        {
            return GetShellIcon(34, large);
        }

        public Icon GetFolderIcon(bool large)
        {
            return GetShellIcon(3, large);
        }

        public Icon GetGenericFileIcon(bool large)
        {
            return GetShellIcon(0, large);
        }
        
        /// <summary>
        /// Get a friendly description
        /// </summary>
        /// <param name="strPath">path or extension</param>
        /// <returns></returns>
        public string GetExtension(string strPath)
        {
            if (strPath == null)
                return null;

            // Path.GetExtension gives "" for a path with no extension, so such a path is looked up
            // as the empty suffix.
            string strSuffix = System.IO.Path.GetExtension(strPath).ToLower();

            if (strSuffix == null)
                return null;

            SHFILEINFO shfi;
            lock(_mapTypes)
            {
                // A cached null reads the same as a miss, so suffixes the shell could not describe
                // are queried again on every call.
                string strReturn = (string)_mapTypes[strSuffix];
                if (strReturn == null)
                {
                    try
                    {
                        // USEFILEATTRIBUTES with TYPENAME asks for the description of the suffix
                        // alone, without any file on disk; the query runs inside the lock, so
                        // concurrent callers wait for it.
                        Shell32Native.SHGetFileInfo(strSuffix,
                            FILE_ATTRIBUTES.NORMAL, out shfi, 
                            Marshal.SizeOf(typeof(SHFILEINFO)),							
			                SHGFI.USEFILEATTRIBUTES | SHGFI.TYPENAME);

                        strReturn = shfi.szTypeName;
                    }
                    catch
                    {
                        strReturn = null;
                    }
                    _mapTypes[strSuffix] = strReturn;
                }
                return strReturn;
            }
        }

        #region IDisposable Members

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

        #endregion
    }

    /// <summary>
    /// Used for its window handle's thread: GetIconProxy runs GetIcon on the thread that created
    /// that handle.
    /// </summary>
    public class FIMControl: Control
    {
        public delegate Icon GetIconDelegate(string path, SHGFI flags);

        public Icon GetIconProxy(string path, SHGFI flags)
        {
            Icon icon;

            // InvokeRequired is true when the caller is on another thread than the one that
            // created the handle; Invoke then blocks until GetIcon has run there and passes its
            // result back.
            if (InvokeRequired)
            {
                object[] args;
                object[] unnamed = { path, flags };
                args = unnamed;
                
                icon = Invoke(new GetIconDelegate(GetIcon), args) as Icon;
            }
            else
                icon = GetIcon(path, flags);

            return icon;
        }

        /// <summary> Synchronous Call </summary>
        protected Icon GetIcon(string path, SHGFI flags)
        {
            SHFILEINFO shfi;

            Shell32Native.SHGetFileInfo(path,
                FILE_ATTRIBUTES.NORMAL, out shfi,
                System.Runtime.InteropServices.Marshal.SizeOf(typeof(SHFILEINFO)),
                flags);

            // A zero handle means the shell found no icon; Icon.FromHandle doesn't take ownership
            // of the handle, so disposing the returned Icon doesn't destroy it.
            if (shfi.hIcon == IntPtr.Zero)
                return null;

            return Icon.FromHandle(shfi.hIcon);
        }
    }

    /// <summary>
    /// Information about which ImageList indexes are appropriate
    /// It doesn't make much sense for this class to be here.  Should
    /// be in FileImages.
    /// </summary>
    [Serializable]
    public class ImagesIndexInfo
    {
        /// <summary>
        /// Indexes into the ImageList this record was made for, small or large; any field the
        /// creating method doesn't set keeps its default of 0.
        /// </summary>
        public int ImageIndex;
        public int OpenImageIndex;
        public int OfflineImageIndex;
    }
}
