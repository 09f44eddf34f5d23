/*
 * Keeps one process-wide table from lowercased keys to state strings, loaded lazily from lfsc.bin
 * in the app's data folder and written back by Persist. Every access locks on the type object. Get
 * and Update do nothing until App.AppInstance exists, then call Create on first use. The file
 * holds an Int32 count followed by, for each entry, a key string, a has-value flag and, when that
 * flag is true, a value string. A missing or unreadable file yields an empty table marked dirty.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

using BriraRex.Core;

namespace Grouper.CustomControls
{
	public class GLocalFolderStateCache
	{
		/// <summary>
		/// Set by every update and by a failed load, so Persist knows the file needs writing.
		/// </summary>
		protected static bool		dirty= false;
		protected static Hashtable	map= null;

		public GLocalFolderStateCache()
		{
		}

		public static string GetLocalFolderState(string key)
		{
			// A null or empty key returns null without loading the table.
			if(key == null || key.Length == 0)	return null;
			
			lock(typeof(GLocalFolderStateCache))
			{
				// if the app isn't even inited... bail
				if(App.AppInstance == null)	return null;

				// if we're not inited, fix it now
				if(map == null)
					Create();
				
				// we've been inited, but something wrong happened. bail.
				if(map == null)	return null;

				// Keys are lowercased on both read and write, so "C:\Photos" and "c:\photos" share
				// one entry.
				return map[key.ToLower()] as string;
			}
		}
		
		public static void UpdateLocalFolderState(string key, string state)
		{
			if(key == null || key.Length == 0)	return;

			lock(typeof(GLocalFolderStateCache))
			{
				// if the app isn't even inited... bail
				if(App.AppInstance == null)	return;

				// if we're not inited, fix it now
				if(map == null)
					Create();
				
				// we've been inited, but something wrong happened. bail.
				if(map == null)	return;

				string k= key.ToLower();
				// Removing first lets Add replace an existing entry, because Hashtable.Add throws
				// on a duplicate key.
				if(map.ContainsKey(k))
					map.Remove(k);

				map.Add(k, state);
				dirty= true;
			}
		}
		
		/// <summary>
		/// Does nothing unless there are changes, a table and an app, and the target directory
		/// already exists. Any I/O error is swallowed.
		/// </summary>
		public static void Persist()
		{
			try
			{
				lock(typeof(GLocalFolderStateCache))
				{
					if(!dirty || map == null || App.AppInstance == null)	return;

					string path= GetPath();
					string dir= System.IO.Path.GetDirectoryName(path);
					if(!Directory.Exists(dir))	return;

					// The old file is deleted first because FileMode.CreateNew throws if the file
					// exists.
					if(File.Exists(path)) File.Delete(path);

					using(System.IO.FileStream stream = 
						new System.IO.FileStream(path, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write)) 
					using(System.IO.BinaryWriter writer= new System.IO.BinaryWriter(stream))
					{
						writer.Write(map.Count);
						foreach(DictionaryEntry entry in map)
						{
							writer.Write(entry.Key as string);
							string value= entry.Value as string;
							writer.Write(value != null);
							if(value != null)
								writer.Write(value);
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads into a local table and assigns map only after every entry has been read. If any
		/// read throws, including when GetPath returns null, map becomes an empty table instead.
		/// </summary>
		protected static void Create()
		{
			try
			{
				using(System.IO.FileStream stream = 
					new System.IO.FileStream(GetPath(), System.IO.FileMode.Open)) 
				using(System.IO.BinaryReader reader= new System.IO.BinaryReader(stream))
				{
					Hashtable loaded= new Hashtable();
					int count= reader.ReadInt32();
					for(int i= 0; i < count; i++)
					{
						string key= reader.ReadString();
						string value= reader.ReadBoolean() ? reader.ReadString() : null;
						loaded[key]= value;
					}
					map= loaded;
				}
			}
			catch
			{
				map= new Hashtable();
				dirty= true;
			}
		}
		
		protected static string GetPath()
		{
			if(App.AppInstance == null)
				return null;
			return System.IO.Path.Combine(App.AppInstance.DataFolderPath, "lfsc.bin");
		}
	}
}
