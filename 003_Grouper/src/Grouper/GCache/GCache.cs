using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Text;


namespace Grouper.GCache
{
	//
	//
	// GCache represents a thread-safe cache of thumbnails keyed by file path, backed by a file on disk.
	//
	//

	/// <summary>
	/// GCacheEntry represents an independent cache entry that is itself serializable.
	/// </summary>
	[Serializable]
	public class GCacheEntry
	{
		/// <summary>
		/// The Thumbnail is NonSerialized. On disk, images are held in the cache file at Position,
		/// and -1 means the entry is stale or has no image.
		/// </summary>
		protected string source;
		protected long position=0;
		protected DateTime lastWriteUTC;
		protected DateTime creationUTC;
		protected DateTime lastUsage;
		[NonSerialized] protected Image image;

		/// <summary>
		/// Keys are lower-cased, so lookups ignore case. This throws on a null value.
		/// </summary>
		public string Source{get{return source;}set{source = value.ToLower();}}
		public long Position{get{return position;}set{position = value;}}
		public DateTime LastWriteUTC{get{return lastWriteUTC;}set{lastWriteUTC=value;}}
		public DateTime CreationUTC{get{return creationUTC;}set{creationUTC=value;}}
		public DateTime LastUsage{get{return lastUsage;}set{lastUsage=value;}}
		public Image Thumbnail{get{return image;}set{image=value;}}

		public GCacheEntry(string f, Image i)
		{
			// The source file's timestamps are captured at creation and later compared to spot
			// changes. ReadFileMap overwrites them with the stored values.
			FileInfo info = new FileInfo (f);
			lastWriteUTC = info.LastWriteTimeUtc;
			creationUTC = info.CreationTimeUtc;
			lastUsage = DateTime.UtcNow;
			this.Source = f;
			image = i;
		}
		public override string ToString()
		{
			return string.Format ("Thumbnail Item, Path:{0}, Position:{1}", source, position);
		}
	}


	/// <summary>
	/// GCache is a thread-safe implementtation of a serializable lookup table mapping paths to thumbnails. 
	/// </summary>
	public class GCache : IDisposable
	{
		/// <summary>
		/// The cache holds at most 4096 entries, and each thumbnail may be no larger than 160 x
		/// 160.
		/// </summary>
		protected const int kMAX_ENTRIES=4096;
		public const int kMAX_SIZE=160;
		
		protected string cacheLocation;
		protected Hashtable fileMap;
		protected FileStream cacheStream = null;
		protected BinaryReader cacheReader = null;
		protected bool dirty = false;
		protected static Hashtable imageEncoders;

		public string CacheLocation{get {return cacheLocation;}}
		public Hashtable FileMap{get {return fileMap;}}

		protected long jpegQuality=50L;
		public long JpegQuality {
			get{return jpegQuality;}
			set
			{
				// The quality is clamped to 1..100. For example, 0 becomes 1 and 250 becomes 100.
				jpegQuality = Math.Max (1L,Math.Min(100L, value));
			}
		}

		/// <summary>
		/// Initilaize the cache.
		/// </summary>
		/// <param name="cp">specifies the path to the cache file</param>
		public GCache (string cp)
		{
			cacheLocation = cp;
			Open();
		}


		/// <summary>
		/// Generate a dump of the cache.
		/// </summary>
		/// <returns>freeform text representing the cache.</returns>
		public string Dump()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append ("GCache Debug Report.\n\n");
			sb.Append ("UTC Time Now:"+DateTime.UtcNow+"\n");
			if (fileMap == null)
			{
				sb.Append ("Cache is not open or initialized.");
				return sb.ToString();
			}
			lock(fileMap)
			{
				if (cacheStream == null) 
					sb.Append ("No cache stream is open.\n");
				else
					sb.Append ("Cache streaming from "+cacheLocation+"\nLength:"+cacheStream.Length);

				sb.Append ("\nFiles:"+(fileMap==null?0:fileMap.Count)+"\n\n");
				if (fileMap != null)
				{
					foreach (GCacheEntry gce in fileMap.Values)
					{
						sb.AppendFormat ("{0}\nSize {1} x {2}\n", gce.Source, gce.Thumbnail==null?-1:gce.Thumbnail.Width, gce.Thumbnail==null?-1:gce.Thumbnail.Height);
						sb.Append ("Last Write:"+gce.LastWriteUTC+"\n");
						sb.Append ("Last Reference:"+gce.LastUsage+"\n\n");
					}
				}
				sb.Append ("\n\nEnd Report"); 
				return sb.ToString();
			}
		}

		/// <summary>
		/// Return true if the key P exists in the cache.
		/// </summary>
		public bool Contains (string p)
		{
			lock (fileMap)
			{
				GCacheEntry gce = fileMap [p.ToLower()] as GCacheEntry;
				return ! (gce == null);
			}
		}

		/// <summary>
		/// Retrieve the image for the element indicated by p.
		/// </summary>
		public Image Get (string p)
		{
			lock (fileMap)
			{
				GCacheEntry gce = fileMap [p.ToLower()] as GCacheEntry;
				if (gce == null) return null;
				if (gce.Position != -1)
				{
					FileInfo fi = null;
					try
					{
						fi = new FileInfo (gce.Source);
						// An entry goes stale if the source's last-write or creation time differs
						// from the stored one. If reading the file info throws, the entry is kept.
						if (fi == null && !fi.Exists || (fi.LastWriteTimeUtc != gce.LastWriteUTC || fi.CreationTimeUtc != gce.CreationUTC))
						{
							gce.Position=-1;
						}
					}
					catch
					{
					}
				}
				if (gce.Position ==-1)
				{
					// A stale entry is removed and the map is marked dirty, so the next Write
					// drops it from disk.
					fileMap.Remove (gce.Source);
					this.dirty = true;
					return null;
				}
				if (gce.Thumbnail != null) return gce.Thumbnail;
				if (cacheStream != null && cacheReader != null)
				{
					try
					{
						ExtractImageFromCache (gce);
						gce.LastUsage = DateTime.UtcNow;
						return gce.Thumbnail;
					}
					catch
					{
						// An unreadable image drops the entry. dirty is not set here.
						fileMap.Remove (gce.Source);
						return null;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Add an entry to the cache.
		/// </summary>
		/// <param name="p">Path</param>
		/// <param name="image">Image</param>
		public bool Add (string p, Image image)
		{
			if (image == null || image.Width > kMAX_SIZE || image.Height > kMAX_SIZE) return false;
			lock (fileMap)
			{
				// When the cache is full, the least recently used entries are evicted until there
				// is room. This is a linear scan for each eviction.
				while (fileMap.Count >= kMAX_ENTRIES)
				{
					// Remove oldest element.
					GCacheEntry oldest = null;
					foreach (GCacheEntry gce in fileMap.Values)
					{
						if (oldest == null || gce.LastUsage < oldest.LastUsage)
						{
							oldest = gce;
						}
					}
					if (oldest != null)
						fileMap.Remove (oldest.Source);
				}

				// An existing key is never replaced; the caller must Remove it first.
				if (fileMap.ContainsKey (p.ToLower())) return false;

				GCacheEntry gce2 = new GCacheEntry (p, image);
				fileMap.Add (gce2.Source, gce2);
				dirty=true;
			}
			return true;
		}

		/// <summary>
		/// Remove the entry from the cache.
		/// </summary>
		public void Remove (string p)
		{
			lock (fileMap)
			{
				GCacheEntry gce = fileMap [p.ToLower()] as GCacheEntry;
				if (gce != null)
				{
					fileMap.Remove (gce.Source);
					dirty = true;
				}
			}
		}

		/// <summary>
		/// Write the cache to disk. Also sync. the write to the backing store.
		/// </summary>
		public bool Write()
		{
			if (fileMap == null) return false;
			lock (fileMap)
			{
				if (!dirty) return true;
				// When the cache file is open for reading, it cannot be overwritten, so the new
				// cache goes to a temp file and is moved over the old one afterwards.
				string destination = cacheStream==null ? cacheLocation : Path.GetTempFileName();
				try
				{
					using (FileStream tempFileStream = new FileStream (destination, FileMode.Create))
					{
						BinaryWriter bw = new BinaryWriter (tempFileStream);
						// A first table is written only to reserve space, because positions are
						// not yet known. It has the same byte size as the final table, since each
						// field has a fixed size and Source is unchanged.
						WriteFileMap (bw);
						// now write all the images.
						ImageCodecInfo codec = FindEncoder (ImageFormat.Jpeg);
						foreach (GCacheEntry gce in fileMap.Values)
						{
							// Images not yet loaded are read from the old file. This must happen
							// before that file is closed below.
							if (gce.Thumbnail == null) ExtractImageFromCache (gce);
							if (gce.Thumbnail != null)
							{
								EncoderParameters encoderParameters = new EncoderParameters (1);
								encoderParameters.Param[0] = new EncoderParameter (System.Drawing.Imaging.Encoder.Quality, JpegQuality);
								MemoryStream ms = new MemoryStream();
								try
								{
									gce.Thumbnail.Save (ms, codec, encoderParameters);
									// The writer is flushed before the stream position is read, so
									// that Position points at this image's length prefix.
									bw.Flush();
									gce.Position = tempFileStream.Position;
								
									bw.Write ((int)ms.Length);
									bw.Write (ms.GetBuffer(), 0, (int)ms.Length);
								}
								finally
								{
									ms.Dispose();
								}
							}
							else
								gce.Position = -1;
						}
						
						bw.Flush();
						tempFileStream.Seek (0, SeekOrigin.Begin);

						// The table is written again with the real positions, over the placeholder
						// at offset 0.
						WriteFileMap (bw);
						bw.Flush();
						tempFileStream.Close();
					}
				}
				catch
				{
					return false;
				}
				if (cacheStream != null)
				{
					try
					{
						cacheStream.Close();
						cacheStream=null;
						File.Delete (cacheLocation);
						File.Move (destination, cacheLocation);
					}
					catch
					{
					}
				}

				dirty = false;
				return true;
			}
		}

		/// <summary>
		/// Write the table of entries to the backing store.
		/// </summary>
		protected void WriteFileMap (BinaryWriter bw)
		{
			bw.Write (fileMap.Count);
			foreach (GCacheEntry gce in fileMap.Values)
			{
				bw.Write (gce.Source);
				bw.Write (gce.Position);
				bw.Write (gce.LastWriteUTC.ToBinary());
				bw.Write (gce.CreationUTC.ToBinary());
				bw.Write (gce.LastUsage.ToBinary());
			}
		}

		/// <summary>
		/// Read the table of entries from the backing store.
		/// </summary>
		protected static Hashtable ReadFileMap (BinaryReader br)
		{
			int count = br.ReadInt32();
			Hashtable map = new Hashtable();
			for (int n = 0; n < count; n++)
			{
				string source = br.ReadString();
				GCacheEntry gce = new GCacheEntry (source, null);
				gce.Position = br.ReadInt64();
				gce.LastWriteUTC = DateTime.FromBinary (br.ReadInt64());
				gce.CreationUTC = DateTime.FromBinary (br.ReadInt64());
				gce.LastUsage = DateTime.FromBinary (br.ReadInt64());
				map[gce.Source] = gce;
			}
			return map;
		}

		/// <summary>
		/// Internal routine to extract an image from the cache by pulling  it off the backing store.
		/// </summary>
		/// <param name="gce"></param>
		protected void ExtractImageFromCache (GCacheEntry gce)
		{
			if (cacheStream == null || cacheReader == null) return;
			// Record layout: an Int32 length followed by that many JPEG bytes. A length that is
			// negative or runs past the end of the file throws.
			cacheStream.Seek (gce.Position, SeekOrigin.Begin);
			int length = cacheReader.ReadInt32();
			if (length < 0 || length > cacheStream.Length - cacheStream.Position)
				throw new InvalidDataException();
			MemoryStream ms = new MemoryStream (cacheReader.ReadBytes (length));
			// The MemoryStream is kept open, because the Image still needs its stream after
			// FromStream returns.
			gce.Thumbnail = Image.FromStream (ms, false);
		}
		
		/// <summary>
		/// Open the backing store and restore the cache from it.
		/// </summary>
		protected void Open()
		{
			// Open the stream if needed.
			try
			{
				dirty=false;
				if (File.Exists(cacheLocation))
				{
					cacheStream = new FileStream (cacheLocation, FileMode.Open, FileAccess.Read);
					cacheReader = new BinaryReader (cacheStream);
					fileMap = ReadFileMap (cacheReader);
				}
			}
			catch
			{
				// A corrupt or unreadable file leaves the cache empty and dirty, so the next Write
				// rebuilds it.
				if (cacheStream != null)
				{
					cacheStream.Close();
					cacheStream = null;
					cacheReader = null;
					fileMap = null;
				}
				dirty = true;
			}
			if (fileMap == null)
			{
				fileMap = new Hashtable();
			}
		}

		/// <summary>
		/// Dispose of the cache file.
		/// </summary>
		public void Dispose()
		{
			// This locks on this, not on fileMap, so it does not exclude calls that are in
			// progress on the other methods.
			lock (this)
			{
				if (cacheStream != null)
				{
					try
					{
						cacheStream.Close();
					}
					catch
					{
					}
					cacheStream=null;
				}
				cacheReader = null;
				if (fileMap != null)
				{
					foreach (GCacheEntry gce in fileMap.Values)
					{
						try
						{
							if (gce.Thumbnail != null)
								gce.Thumbnail.Dispose();
						}
						catch
						{
						}
					}
					fileMap.Clear();
					fileMap = null;
				}
			}
		}

		/// <summary>
		/// Cached a codec for a given image format.
		/// </summary>
		protected static ImageCodecInfo FindEncoder(ImageFormat fmt)
		{
			// The encoder is looked up once per format. A format with no encoder returns null and
			// is looked up again on the next call.
			if (imageEncoders==null) imageEncoders=new Hashtable();
			ImageCodecInfo ici = imageEncoders[fmt] as ImageCodecInfo;
			if (ici!=null) return ici;
			// Grab all image encoders.
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

			// find the encoder for the format
			foreach(ImageCodecInfo encoder in encoders)
			{
				if(encoder.FormatID.Equals(fmt.Guid))
				{
					imageEncoders[fmt]=encoder;
					return encoder;
				}
			}
			return null;
		}
	}
}
