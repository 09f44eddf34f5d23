/*
 * Keeps transcoded copies of source media files in a cache directory, indexed by a
 * binary-serialized Hashtable from ItemID to CacheItem. The constructor reloads that index and
 * drops entries whose file is gone, or empties the directory when the index can't be read.
 * GetStream serves a cached file if one exists. Otherwise it wraps a Transcoder in a CachingStream
 * whose output goes to the directory, and _mapTranscodings holds it until OnComplete adds it to
 * _mapCache and saves, or OnClose drops it.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using Grouper.Network;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Grouper.Sharing.Transcoder
{
	public class Cache
	{
		public Cache(string strCacheDir, string strCacheFileName, string strProfileFileName)
		{
			// Stored so OnComplete can unsubscribe the same delegate instance that GetStream
			// attached.
			_callbackOnStreamClose = new NotificationStream.OnCompleteCallback(OnComplete);

			// Otherwise _strProfileName stays null, opening it in ProfileStream throws, and the
			// embedded resource is used instead.
			if (strProfileFileName != null && File.Exists(strProfileFileName))
			{
				_strProfileName = strProfileFileName;
			}
		
			if (!Directory.Exists(strCacheDir))
			{
				Directory.CreateDirectory(strCacheDir);
			}
		
			_strCacheDir = strCacheDir;
			_strCacheFile = strCacheFileName;

			_mapCache = null;
			// Any failure reading or casting the saved index leaves _mapCache null, which leads to
			// the wipe below.
			if (File.Exists(strCacheFileName))
			{
				try
				{
					Hashtable mapLastCache;
					using (Stream stm = new FileStream(strCacheFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						BinaryFormatter bf = new BinaryFormatter();
						mapLastCache = (Hashtable) bf.Deserialize(stm);
					}

					Hashtable mapValid = new Hashtable();
					foreach (DictionaryEntry de in mapLastCache)
					{
						ItemID? id = de.Key as ItemID?;
						CacheItem item = de.Value as CacheItem;
						if (id != null && item != null && File.Exists(Path.Combine(strCacheDir, item.CachedFile)))
						{
							mapValid.Add(id, item);
						}
						else if (item != null)
						{
							File.Delete(Path.Combine(strCacheDir, item.CachedFile));
						}
					}
					_mapCache = mapValid;
				}
				catch
				{
				}
			}

			// Without an index the files can't be matched to IDs, so every file directly in the
			// directory is deleted and the cache starts empty.
			if (_mapCache == null)
			{
				string[] rgasz = Directory.GetFiles(strCacheDir);
				foreach (string strFile in rgasz)
				{
					File.Delete(strFile);
				}
		
				_mapCache = new Hashtable();
			}
		}

		private void SaveSettings()
		{
			// Monitor locks are reentrant, so callers that already hold _mapCache can call this;
			// FileMode.Create rewrites the whole index each time.
			lock (_mapCache)
			{
				using (Stream stm = new FileStream(_strCacheFile, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(stm, _mapCache);
				}
			}
		}
		
		private bool ContainsFile(ItemID idFile)
		{
			return _mapCache.ContainsKey(idFile);
		}

		public Stream GetStream(ItemID idFile, string strPath)
		{		
			lock (_mapCache)
			{
				CacheItem item = (CacheItem) _mapCache[idFile];
				if (item != null)
				{
					string strCachedFile = Path.Combine(_strCacheDir, item.CachedFile);
					if (File.Exists(strCachedFile))
					{
						return new FileStream(strCachedFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 0x8000, true);
					}

					// An entry whose file has vanished is dropped and the index saved before the
					// source is transcoded again.
					_mapCache.Remove(idFile);
					SaveSettings();
				}
			}

			// The source file is opened outside the map lock, so two requests for the same ID can
			// both transcode; only the first writes the cache file.
			return GetStream(new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 0x8000, true), idFile);
		}
		
		public Stream GetStream(FileStream fsLocal, ItemID idFile)
		{
			Transcoder transcoder = new Transcoder(fsLocal);
			// ProfileStream returns one shared MemoryStream rewound on each get, so two
			// initializations must not read it at once.
			lock (_lockProfile)
			{
				transcoder.Initialize(ProfileStream);
			}

			string strFile = idFile.ToString() + ".wma";
			FileInfo fi = new FileInfo(Path.Combine(_strCacheDir, strFile));

			lock (_mapTranscodings)
			{
				// While a transcode of this ID writes its cache file, another one is streamed
				// without caching.
				foreach (CacheItem itemPending in _mapTranscodings.Values)
				{
					if (itemPending.ID == idFile)
						return transcoder;
				}

				CachingStream stream = new CachingStream(fi, transcoder);
				stream.OnComplete += _callbackOnStreamClose;
				stream.OnClose += new NotificationStream.OnCompleteCallback(OnClose);

				// Keyed by the stream because OnComplete and OnClose receive only the stream and
				// must find this entry.
				_mapTranscodings[stream] = new CacheItem(idFile, DateTime.UtcNow, strFile);
				return stream;
			}
		}

		private void OnClose(NotificationStream stream)
		{
			// A transcode closed before its end is pending no more, so the next one of its ID
			// writes the cache file.
			lock (_mapTranscodings)
			{
				_mapTranscodings.Remove(stream);
			}
		}

		/// <summary>
		/// Unsubscribing first lets this run only once per stream. Locks are taken as
		/// _mapTranscodings then _mapCache, and no method here nests them the other way.
		/// </summary>
		private void OnComplete(NotificationStream stream)
		{
			stream.OnComplete -= _callbackOnStreamClose;

			CacheItem item;
			lock (_mapTranscodings)
			{
				item = (CacheItem) _mapTranscodings[stream];
				_mapTranscodings.Remove(stream);
				
				lock (_mapCache)
				{
					_mapCache[item.ID] = item;
					SaveSettings();
				}
			}
		}

		private Stream _streamProfile = null;
		private object _lockProfile = new object();
		/// <summary>
		/// Loads the profile once, from _strProfileName or else from the embedded resource, and
		/// rewinds it on every get; it stays null if both fail, so the next get retries.
		/// </summary>
		private Stream ProfileStream
		{
			get
			{
				if (_streamProfile == null)
				{
					try
					{
						using (FileStream fs = new FileStream(_strProfileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						{
							_streamProfile = new MemoryStream();
							AsyncStreamCopier.SyncCopy(fs, _streamProfile);
						}
					}
					catch
					{
						try
						{
							using (Stream stm = this.GetType().Assembly.GetManifestResourceStream("Priteren.Sharing.Transcoder.Priteren.prx"))
							{
								_streamProfile = new MemoryStream();
								AsyncStreamCopier.SyncCopy(stm, _streamProfile);
							}
						}
						catch
						{
						}
					}
				}
				
				if (_streamProfile != null)
				{
					_streamProfile.Seek(0, SeekOrigin.Begin);
				}
				return _streamProfile;
			}
		}
		
		private string _strCacheDir;
		private string _strCacheFile;
		private string _strProfileName;
		private Hashtable _mapTranscodings = new Hashtable();
		private Hashtable _mapCache;
		private NotificationStream.OnCompleteCallback _callbackOnStreamClose;

		/// <summary>
		/// Serializable because instances live in the Hashtable that SaveSettings writes;
		/// CachedFile is a name relative to the cache directory.
		/// </summary>
		[Serializable]
		private class CacheItem
		{
			public CacheItem(ItemID id, DateTime dateCached, string strCachedFile)
			{
				_id = id;
				_dateCached = dateCached;
				_strCachedFile = strCachedFile;
			}

			public ItemID ID
			{
				get
				{
					return _id;
				}
			}

			public DateTime DateCached
			{
				get
				{
					return _dateCached;
				}
			}

			public string CachedFile
			{
				get	
				{
					return _strCachedFile;
				}
			}

			private ItemID _id;
			private DateTime _dateCached;
			private string _strCachedFile;
		}
	}
}
