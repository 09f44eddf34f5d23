using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Text;
using Grouper.Sharing.Utils;
using Grouper.Network;
using System.Drawing.Imaging;

namespace Grouper.Sharing {
	/// <summary>
	/// Summary description for ThumbnailCache.
	/// </summary>
	public class ThumbnailCache {

		/// <summary>
		///  The maximum number of images in the cache
		/// </summary>
		private const int __cImagesInCache = 4096;

		/// <summary>
		/// The folder the cached thumbnails are in
		/// </summary>
		private string _strPath;

		/// <summary>
		/// Access the cache
		/// </summary>
		private MostRecentlyUsed _mru = new MostRecentlyUsed(__cImagesInCache);

		/// <summary>
		/// Create a new thumbnail cache
		/// </summary>
		/// <param name="strPath">path to cached thumbnails</param>
		public ThumbnailCache(string strPath) {
			// The folder is created if absent so the scan below always has a directory to read,
			// even on first run.
			_strPath = strPath;
			if (!Directory.Exists(strPath))
				Directory.CreateDirectory(strPath);

			ArrayList rgFiles = new ArrayList();
			DirectoryInfo d = new DirectoryInfo(strPath);
			foreach(FileInfo fi in d.GetFiles("*.jpg"))
				rgFiles.Add(fi);
			// sort the files by timestamp, makes things a bit less cpu when the cache is truncated
			rgFiles.Sort(new FileInfoTimeSorter());
				
			// The purge handler is attached before loading, so files pushed out during this
			// initial load are deleted from disk too.
			_mru.OnPurgedFromCache += new MostRecentlyUsed.PurgedFromCacheDelegate(_mru_OnPurgedFromCache);
			foreach(FileInfo fi in rgFiles) {
				try {
					ThumbnailEntry te = new ThumbnailEntry(fi);
					_mru.Add(te.ID, te);
				} catch(System.FormatException) {
					// A file whose name does not parse as an ItemID can never be looked up, so it
					// is removed rather than kept forever.
					fi.Delete(); // delete any accidental files that won't convert to ids
				}
			}
		}

		/// <summary>
		/// GetCacheDebugReport
		/// </summary>
		public string GetCacheDebugReport() {
			StringBuilder sb = new StringBuilder();
			sb.Append(String.Format("Thumbnail Cache Contains {0} Items\n", _mru.Count));
			foreach(DoubleLinkedList.LinkItem li in _mru.Values) {
				ThumbnailEntry te = li.Item as ThumbnailEntry;
				if (te.Image == null)
					sb.Append(String.Format("File: {0}, \n", te.FileInfo.FullName));
				else sb.Append(String.Format("File: {0}, SZ:{1}x{2}\n", te.FileInfo.FullName, te.Image.Width, te.Image.Height));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Check if an image is cached
		/// </summary>
		public bool HasThumbnail(ItemID id) {
			return _mru.Contains(id);
		}

		/// <summary>
		/// Without fForceLoad this only reports what is already cached and returns null instead of
		/// building a thumbnail.
		/// </summary>
		public Image GetThumbnail(SharedFile sf, int width, int height, bool fForceLoad) {
			ItemID iditem = (ItemID)sf.ID;
			ThumbnailEntry te;
			lock (_mru)
				te = (ThumbnailEntry)_mru[iditem];
			Image imageThumb = null;
			if (te == null) {
				if (!fForceLoad) {
					return null;
				}
				lock (this) {
					// did not find thumbnail in cache - make one
					if (IsExifFile(sf.LocalPath)) {
						imageThumb = ImageFast.GetExifThumbnail(sf.LocalPath, width, height);
					}
					if (imageThumb == null) {
						imageThumb = ThumbnailCreator.GetThumbnail(sf.LocalPath, width, height);
					}
					if (imageThumb != null) {
						imageThumb = AddThumbnail(iditem, imageThumb);
					}
				}
			} else {

				// we found the thumbnail in the mru
				imageThumb = te.Image;
				lock (this) {
					// A cached image is rebuilt only when it is smaller than requested in both
					// dimensions; being too small in just one still counts as good enough.
					if (imageThumb == null || (imageThumb.Width < width && imageThumb.Height < height)) {
						if (!fForceLoad) {
							return null;
						}
						if (IsExifFile(sf.LocalPath)) {
							imageThumb = ImageFast.GetExifThumbnail(sf.LocalPath, width, height);
						}
						if (imageThumb == null || (imageThumb.Width < width && imageThumb.Height < height)) {
							imageThumb = ThumbnailCreator.GetThumbnail(sf.LocalPath, width, height);
						}
						if (imageThumb != null) {
							// refresh it in the cache
							lock (_mru)
								_mru.Remove(iditem);
							imageThumb = AddThumbnail(iditem, imageThumb);
						}
					}
				}
				// Touch is called on the old entry even after it was replaced above, which updates
				// that entry's file timestamp.
				te.Touch();
			}
			return imageThumb;
		}

        /// <summary>
        /// Only the extension is checked; the file's contents are never examined, and a null path
        /// counts as not EXIF.
        /// </summary>
        private bool IsExifFile(String f) {
            if (f == null) return false;
            String s = f.ToLower();
            if (s.EndsWith(".jpg")) return true;
            if (s.EndsWith(".jpeg")) return true;
            if (s.EndsWith(".jpe")) return true;
            if (s.EndsWith(".jfif")) return true;
            if (s.EndsWith(".exif")) return true;
            return false;
        }

		/// <summary>
		/// Check it
		/// </summary>
		public Image GetThumbnail(ItemUID idItem) {
			return GetThumbnail((ItemID)idItem, true);
		}

		/// <summary>
		/// Check it
		/// </summary>
		/// <param name="fForceLoad">if we don't have the image loaded, load it</param>
		public Image GetThumbnail(ItemID id, bool fForceLoad) {
			ThumbnailEntry te;
			lock (_mru)
				te = (ThumbnailEntry)_mru[id];
			if (te == null)
				return null;
			// An entry whose file no longer loads is dropped from the cache, but its null image is
			// still returned to the caller.
			if (te.Image == null) {
				lock (_mru)
					_mru.Remove(id);
			}
			if (!fForceLoad && !te.IsLoaded) {
				return null;
			}
			return te.Image;
		}

		/// <summary>
		/// Add image to cache
		/// </summary>
		/// <returns>the same image passed in</returns>
		internal Image AddThumbnail(ItemID id, Image image) {
			if (image == null)
				return null;
			ThumbnailEntry te;
			lock (_mru)
				te = (ThumbnailEntry)_mru[id];
			if (te != null)
				te.Touch();
			else {
				try {
					string strFile = id.ToString() + ".jpg";
					string strPath = Path.Combine(_strPath, strFile);
					// Any stale file under the same id is deleted first so Save writes a fresh
					// file in its place.
					File.Delete(strPath);

					EncoderParameters enpParms = new EncoderParameters(1);
					// Quality 50 keeps cached thumbnails small on disk.
					enpParms.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 50L);
					ImageCodecInfo iciJpeg = ImageHelper.FindEncoder(ImageFormat.Jpeg);
					image.Save(strPath, iciJpeg, enpParms);

					FileInfo fi = new FileInfo(strPath);
					te = new ThumbnailEntry(fi, id);
					lock (_mru)
						_mru.Add(id, te);
				} catch(Exception) {
				}
			}

			return image;
		}

		/// <remarks>
		/// Occurs when its time to delete the cache file
		/// </remarks>
		private void _mru_OnPurgedFromCache(object key, object value) {
			ThumbnailEntry te = (ThumbnailEntry)value;
			try {
				te.DeleteFile();
			} catch(Exception) {
			}
		}

		/// <remarks>
		/// Garbage popping time, which files are the most recent?
		/// </remarks>
		private class FileInfoTimeSorter : IComparer {
			public int Compare(object o1, object o2) {
				FileInfo fi1 = (FileInfo)o1;
				FileInfo fi2 = (FileInfo)o2;
				return fi1.LastWriteTime.CompareTo(fi2.LastWriteTime);
			}
		}

		/// <summary>
		/// An entry in the cache
		/// </summary>
		private class ThumbnailEntry{
			/// <summary>
			/// the cached file
			/// </summary>
			public readonly FileInfo FileInfo;
			/// <summary>
			/// the cached file ID
			/// </summary>
			public readonly ItemID ID;
			/// <summary>
			/// the cached image
			/// </summary>
			private Image _image;

			/// <summary>
			/// Create a cache entry
			/// </summary>
			/// <param name="fi">File Info of the jpg</param>
			public ThumbnailEntry(FileInfo fi) {
				FileInfo = fi;
				string strid = Path.GetFileNameWithoutExtension(fi.FullName);
				ID = ItemID.Parse(strid);
			}
			/// <summary>
			/// Create a cache entry
			/// </summary>
			/// <param name="fi">File Info of the jpg</param>
			/// <param name="id">the file id</param>
			public ThumbnailEntry(FileInfo fi, ItemID id) {
				FileInfo = fi;
				ID = id;
			}

			/// <summary>
			/// dude, just delete it
			/// </summary>
			public void DeleteFile() {
				FileInfo.Delete();
			}

			/// <summary>
			/// Mark this a recently used file
			/// </summary>
			public void Touch() {
				// The file timestamp is the recency record that survives restarts; the constructor
				// sorts on it to rebuild MRU order.
				FileInfo.LastWriteTime = DateTime.Now;
			}

			/// <summary>
			/// Load the cached image from file
			/// </summary>
			public Image Image {
				get {
					if (_image == null) {
						lock (this) {
							// Checked again under the lock so two threads never both decode the
							// same file.
							if (_image == null) {
								try {
									Image i = ImageFast.FromFile(FileInfo.FullName);
									try {
										// The bitmap is copied and the loaded image disposed so
										// the cache file is not left locked and can later be
										// deleted.
										_image = new Bitmap(i);
									} finally {
										if (i != null) {
											i.Dispose();
										}
									}
								} catch(Exception) {
								}
							}
						}
					}
					return _image;
				}
			}
			/// <summary>
			/// True if the image has already been loaded from file
			/// </summary>
			public bool IsLoaded {
				get {
					return _image != null;
				}
			}
		}
	}
}
