/*
 * Keeps one process-wide table that maps browse folders to saved view state strings, keyed by
 * folder ID or, for MemberGroups, by the owner's ID. The instance is built lazily on first access.
 * On construction it loads the signed-in user's table and subscribes to login events, so a logout
 * writes the table to folders.bin in that user's settings directory and a login reads that user's
 * table back. Reads go through FolderStateBinder, which throws on any type outside its short list.
 * Any failure while loading leaves the table null, and errors while saving are swallowed.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using BriraRex.Browsing;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public class FolderStateCache
	{
		// singleton support
		protected static FolderStateCache singleton;
		/// <summary>
		/// Creation happens inside a lock on the type, so two threads asking at once still share
		/// one instance.
		/// </summary>
		public static FolderStateCache Singleton
		{
			get
			{
				lock ( typeof(FolderStateCache) )
				{
					if ( FolderStateCache.singleton == null )
						FolderStateCache.singleton = new FolderStateCache();

					return FolderStateCache.singleton;
				}
			}
		}
		
		// member data
		protected Hashtable ht;

		// internals
		private FolderStateCache()
		{
			// restore the cache for the signed in user, and/or wait for user login/out events
			if ( App.AppInstance != null && App.AppInstance.CurrentUser != null )
				Restore(App.AppInstance.CurrentUser);
			if ( App.AppInstance != null )
				App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(App_LocalUserLoginEvent);
		} // ctor

		/// <summary>
		/// Logout saves the table for the departing user. Login replaces the table with the
		/// arriving user's saved one, because Restore clears ht before it reads.
		/// </summary>
		protected void App_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{
			if ( !args.Login )
			{
				// LOGOUT event. save it.
				if ( args.User != null )
					Persist(args.User);
			}

			if ( args.Login )
			{
				// LOGIN event. restore it.
				if ( args.User != null )
					Restore(args.User);
			}
		} // App_LocalUserLoginEvent

		// interface
		public FolderState GetFolderState(IBrowseFolder ibf)
		{
			lock ( this )
			{
				// ht is null until a folder is added or after a failed restore, so lookups return
				// null instead of throwing.
				if (ht == null)
					// folder cache not setup! 
					return null;
		
				if (ibf == null)
					// null folder
					return null;

				object key = this.GetKey(ibf);

				if (!ht.ContainsKey(key))
					return null;

				return ht[key] as FolderState;
			}
		} // GetFolderState

		/// <summary>
		/// Creates the table on first use. If the key is already present, that entry's state string
		/// is overwritten in place and the same object is returned.
		/// </summary>
		public FolderState AddFolder(IBrowseFolder ibf, GList list)
		{
			lock ( this )
			{
				if (ibf == null || list == null)
					// really shouldn't happen.
					return null;
				
				if (ht == null)
					ht = new Hashtable();
				
				object key = this.GetKey(ibf);
				if (ht.ContainsKey(key))
				{
					FolderState fs = ht[key] as FolderState;
					fs.Update(list);
					return fs;
				}
				
				else
				{
					FolderState fs = new FolderState(list);
					ht.Add(key, fs);
					return fs;
				}
			}
		} // AddFolder

		// internal
		public object GetKey(IBrowseFolder ibf)
		{
			lock ( this )
			{
				// A MemberGroups folder is keyed by its owner's ID, not by its own ID.
				if (ibf is MemberGroups)
					return (ibf as MemberGroups).Owner.ID;
				
				else
					return ibf.ID;
			}
		} // GetKey

		public void Persist(User user)
		{
			lock ( this )
			{
				try
				{
					if ( ht != null && user != null )
					{
						UserSettings us = App.AppInstance.SharingManager.GetUserSettings(user.ID);
						if ( us != null )
						{
							string file = Path.Combine(us.SettingsDir, "folders.bin");
							// FileMode.Create truncates any existing file, so each save fully
							// replaces the previous one.
							Stream s = new FileStream( file, FileMode.Create, FileAccess.Write, FileShare.None );
							IFormatter formatter = new BinaryFormatter();
							formatter.Serialize(s, ht);
							s.Close();
						}
					}
				}
				catch
				{
				}
			}
		} // Persist

		public void Restore(User user)
		{
			lock ( this )
			{
				try
				{
					// Cleared first, so a missing file or a rejected read leaves an empty cache
					// rather than the previous user's entries.
					ht = null;
					if ( user != null && App.AppInstance != null && App.AppInstance.SharingManager != null )
					{
						UserSettings us = App.AppInstance.SharingManager.GetUserSettings(user.ID);
						if ( us != null )
						{
							string file = Path.Combine(us.SettingsDir, "folders.bin");
							Stream s = new FileStream( file, FileMode.Open, FileAccess.Read, FileShare.Read );
							IFormatter formatter = new BinaryFormatter();
							formatter.Binder = new FolderStateBinder();
							// If the file holds a root object that is not a Hashtable, "as" yields
							// null, which also reads as an empty cache.
							ht = formatter.Deserialize(s) as Hashtable;
							s.Close();
						}
					}
				}
				catch
				{
					ht = null;
				}
			}
		} // Restore

	}// FolderStateCache

	// restricts the types that may be read back from the folder state file
	internal sealed class FolderStateBinder : SerializationBinder
	{
		/// <summary>
		/// A name containing '[' (generic or array type names) is refused, as is anything outside
		/// Hashtable, Guid, String and the Grouper namespace. The exception aborts Deserialize, and
		/// Restore's catch then sets ht to null.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			if ( typeName != null && typeName.IndexOf('[') < 0 &&
				( typeName == "System.Collections.Hashtable" ||
				  typeName == "System.Guid" ||
				  typeName == "System.String" ||
				  typeName.StartsWith("Grouper.") ) )
				return Type.GetType(typeName + ", " + assemblyName, true);

			throw new SerializationException("Unexpected type in folder state file: " + typeName);
		}
	}// FolderStateBinder

	[Serializable]
	public class FolderState
	{
		protected DateTime dateReferenced = DateTime.MinValue;
		protected string stateString;
		public DateTime DateReferenced
		{
			get {return dateReferenced;}
			set {dateReferenced = value;}
		}
		public string StateString
		{
			get {return stateString;}
			set {stateString = value;}
		}

		public FolderState()
		{
			
		} // ctor

		public FolderState(GList list)
		{
			// Only the list's state string is captured. DateReferenced is left unchanged by both
			// the constructor and Update.
			stateString = list.GetStateString();
		} // ctor

		public void Update(GList list)
		{
			stateString = list.GetStateString();
		} // Update
	}// FolderState
}// CustomControls
