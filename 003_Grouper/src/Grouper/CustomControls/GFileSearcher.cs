/*
 * Walks folder trees through the Shell on a background thread that the constructor starts, and
 * reports each folder visited and the files kept in it through caller-supplied callbacks. The
 * constructor calls onStart before the thread starts. The thread then works through a list of
 * pending paths used as a stack, so the walk is depth-first from the last base location. Setting
 * stop ends the walk after the current folder, and the finally block calls onStop and then sets
 * stopped, which callers can poll. Feedback and match callbacks run on the worker thread.
 */
using System.Collections;
using System.Threading;
using Shell32;
using System;
using System.IO;

namespace Grouper.CustomControls
{
	public class GFileSearcher
	{
		public delegate void FeedBackDelegate(String title, String path);
		public delegate void MatchDelegate(String folder, ArrayList matches);
		public delegate void StartDelegate();
		public delegate void StopDelegate();


		private FeedBackDelegate ga;
		public event FeedBackDelegate OnFeedback
		{
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ga +=  value;
			}

			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ga -=  value;
			}
		}
		protected StopDelegate OnStop;
		public MatchDelegate OnMatch;
		public bool stop = false;
		public bool stopped = false;
		public Thread thread;

		protected System.Collections.ArrayList baseLocations;
		protected string[] filters;
		protected bool ignoreRemovable;

		public GFileSearcher(System.Collections.ArrayList start, string filter, FeedBackDelegate onFeedback, MatchDelegate onMatch, StartDelegate onStart, StopDelegate onStop, bool igRm)
		{
			if (onStart != null)
				onStart();
			ignoreRemovable = igRm;
			// A null or empty filter leaves filters null, and then every file is kept; otherwise
			// the '|'-separated parts are checked as suffixes of the lowercased path.
			if (filter != null && filter.Length > 0)
				this.filters = filter.Split('|');
			this.baseLocations = start;
			this.OnStop = onStop;
			this.ga = onFeedback;
			this.OnMatch = onMatch;
			this.thread = new Thread(ThreadMethod);
			thread.IsBackground = true;
			thread.Priority = ThreadPriority.BelowNormal;
			thread.Start();
		}
		protected void ThreadMethod()
		{
			try
			{
				// Copied so the caller's list is left unchanged while paths are popped and pushed.
				ArrayList toProcess = new ArrayList(baseLocations);
				
				GFolderFilter filter=new GFolderFilter(ignoreRemovable, true);
				while (toProcess.Count>0 && !stop)
				{
					String s = toProcess[toProcess.Count-1] as String;
					toProcess.RemoveAt(toProcess.Count-1);
					Shell32.Folder folder = null;
				
					ArrayList found = null;
					try
					{
					folder = UIUtility.Singleton.NameSpace(s);
					// Folders the GFolderFilter rejects are skipped with no feedback and no
					// descent into them.
					if (folder!=null && !filter.ShouldFilter(folder))
					{
						if (ga!=null) ga(folder.Title, ((Folder2)folder).Self.Path);
						foreach (FolderItem check in folder.Items())
						{
							GShellItem xt=new GShellItem(check);
							String val=xt.Path.ToLower();
							if (File.Exists(xt.Path))
							{
								bool match=false;
								// With filters set, a file is kept only when its lowercased path
								// ends with one of them: match starts true, is cleared on the
								// first suffix hit, and !match means keep. E.g. filters
								// ".jpg|.png" keep "a.jpg" and drop "a.txt".
								if (filters!=null && filters.Length>0)
								{
									match=true;
									foreach (String t in filters)
										if (val.EndsWith(t))
										{	match=false;
											break;
										}
								}
								if (!match)
								{
									if (found==null) found=new ArrayList();
									found.Add(xt);
								}
							}
							else if (check.IsFolder)
								toProcess.Add(xt.Path);
						}
					}
					}
					catch (Exception)
					{
						// A folder the shell cannot list is skipped and the walk goes on.
					}
					// Matches are reported as one batch per folder, and only when at least one
					// file was kept; this also happens when a listing fails part way, with the
					// files gathered before the failure.
					if (found!=null)
						OnMatch(folder.Title, found);
				}
			}
			finally
			{
				OnStop();
				stopped=true;
			}
		}
	}
}
