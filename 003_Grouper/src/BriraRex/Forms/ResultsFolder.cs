/*
 * Carries the inputs and signals of a background folder search, plus the result types it produces.
 * SearchParameterBlock holds the options, root folders and file extensions, and compiles the
 * extensions into one case-insensitive regex when they are assigned. Its stop flag and wait event
 * are read and written under a lock on the instance. Its three events report completion, each
 * added folder and each searched path. ResultsFolder groups ResultsFile entries under a path, and
 * every entry carries an include flag.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace BriraRex.Forms
{
	public class SearchParameterBlock : Grouper.CustomControls.ThreadParameterBlock
	{
		public delegate void SearchComplete();
		public delegate void FolderAdded(ResultsFolder rf);
		public delegate void FolderSearched(string path);

		protected AdvancedSearchOptions options;
		protected bool stop=false;
		protected AutoResetEvent are;
		protected StringCollection extensions;
		protected Regex extensionPattern;
		protected StringCollection roots;

		public AdvancedSearchOptions Options 
		{
			get {return options;}
			set {options=value;}
		}
		private SearchComplete searchComplete;
		private FolderAdded folderAdded;
		private FolderSearched folderSearched;

		public AutoResetEvent AutoResetEvent
		{
			get 
			{
				lock (this)
				{
					return are;
				}
			}
			set 
			{
				lock (this)
				{
					are=value;
				}
			}
		}
		/// <summary>
		/// Reads and writes go through lock(this), so a value set on one thread is seen by another.
		/// </summary>
		public bool Stop 
		{
			get
			{
				lock (this)
				{
					return stop;
				}
			}
			set 
			{
				lock (this)
				{
					stop=value;
				}
			}
		}
		public StringCollection Extensions 
		{
			get {return extensions;}
			// Example: "*.jpg" and "*.png" give .*\.jpg$|.*\.png$. Only the text after the last
			// dot is kept, and an entry with no dot is used whole. An empty collection yields an
			// empty pattern, which matches every name. A null value throws in the loop.
			set 
			{
				extensions=value;
				string patterns=string.Empty;
				foreach (string s in extensions)
				{
					int last=s.LastIndexOf('.');
					string ext=s.Substring(last+1);
					if (patterns.Length>0)
						patterns+="|";
					patterns+=string.Format(@".*\.{0}$",ext);
				}
				// The regex is rebuilt only here, so editing the collection in place after
				// assignment leaves the pattern unchanged.
				extensionPattern=new Regex(patterns,RegexOptions.Compiled|RegexOptions.IgnoreCase);
			}
		}
		public Regex ExtensionPattern {get {return extensionPattern;}}
		public StringCollection Roots 
		{
			get {return roots;}
			set {roots=value;}
		}

		public SearchParameterBlock()
		{
			// Starts non-signalled, so the first wait blocks until Set is called.
			AutoResetEvent=new AutoResetEvent(false);
		}

		/// <summary>
		/// The synchronized accessors lock the instance while subscribing or unsubscribing.
		/// </summary>
		public event SearchComplete OnSearchComplete
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {searchComplete+=value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {searchComplete-=value;}
		}

		/// <summary>
		/// Handlers run synchronously on whichever thread calls this. Nothing happens when no
		/// handler is attached, and the other two Invoke methods behave the same way.
		/// </summary>
		public void InvokeSearchComplete()
		{
			if (searchComplete!=null)
				searchComplete();
		}

		public event FolderAdded OnFolderAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {folderAdded+=value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {folderAdded-=value;}
		}

		public void InvokeFolderAdded(ResultsFolder rf)
		{
			if (folderAdded!=null)
				folderAdded(rf);
		}

		public event FolderSearched OnFolderSearched
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {folderSearched+=value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {folderSearched-=value;}
		}

		public void InvokeFolderSearched(string path)
		{
			if (folderSearched!=null)
				folderSearched(path);
		}

	}

	public class ResultsFolder
	{
		public delegate void IncludeChangedDelegate();

		protected string path;
		protected ArrayList files=new ArrayList();
		protected bool include=true;
		public event IncludeChangedDelegate OnIncludeChanged;

		public string Path 
		{
			get {return path;}
			set {path=value;}
		}

		public ArrayList Files 
		{
			get {return files;}
			set {files=value;}
		}

		public bool Include 
		{
			get {return include;}
			set 
			{
				// OnIncludeChanged is raised on every set, even when the value is unchanged.
				include=value;
				if (OnIncludeChanged!=null) OnIncludeChanged();
			}
		}

		public ResultsFolder(string p)
		{
			path=p;
		}

		/// <summary>
		/// Counts entries whose Include is true, and a null Files gives 0. Every element of files
		/// must be a ResultsFile, or the cast in the loop throws.
		/// </summary>
		public int SelectedFileCount()
		{
			if (Files==null) return 0;
			int ret=0;
			foreach (ResultsFile rf in files)
			{
				if (rf.Include)
					ret++;
			}
			return ret;
		}


	}

	public class ResultsFile
	{
		protected string name;
		/// <summary>
		/// New files start included.
		/// </summary>
		protected bool include=true;

		public string Name {get {return name;} set {name=value;}}
		public bool Include {get {return include;} set {include=value;}}

		public ResultsFile(string n)
		{
			name=n;
		}
	}
}
