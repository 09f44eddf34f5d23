/*
 * Keeps one user's download queue: it builds the queue from XML, saves it atomically, creates new
 * downloads, decides which pending downloads to resume, and reports changes through events. Every
 * download is indexed by transfer ID, and also by file ID or by root hash once it has one; adding
 * and removing must keep those tables in step. Root-hash downloads are created later, in the
 * tracker callback. RefreshDownloads runs after each addition. Most mutating work locks the
 * instance, and the synchronized event accessors take that same lock.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;

using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
	/// <summary>
	/// UserDownloads manages the download queue for a user. It is responsible for serializing and
	/// deserializing its state and starting/stopping downloads.
	/// </summary>
	public class UserDownloads
	{
		/// <summary>
		/// Owning settings; supplies the settings directory, downloads file name, connection and
		/// sharing managers, and the autostart limit.
		/// </summary>
		private UserSettings		_parent;

		/// <summary>
		/// Every known download keyed by its TransferID; the Downloads property and all counts read
		/// this table.
		/// </summary>
		Hashtable					_mapDownloads = new Hashtable();
		/// <summary>
		/// Downloads from a browsed item, keyed by file ID; AddDownload uses it to refuse a second
		/// download of the same file.
		/// </summary>
		Hashtable					_mapDownloadsByFileID = new Hashtable();
		/// <summary>
		/// Downloads keyed by root hash, filled at load, in OnGetSwarmInfo, or later by
		/// OnReceivedRootHash.
		/// </summary>
		Hashtable					_mapDownloadsByRootHash = new Hashtable();

		string						_strTempDir;
		/// <summary>
		/// One-shot timer that raises DownloadBytesEvent for active downloads; it is created
		/// disabled and only ResumeUpdateTimer arms it.
		/// </summary>
		System.Threading.Timer		_updateTimer;
		
		/// <summary>
		/// Creates the temporary download folder immediately, so TempDir is valid before any
		/// download exists.
		/// </summary>
		public UserDownloads(UserSettings parent)
		{
			_parent = parent;

			InitializeTempDir();

			TimerCallback cb = new TimerCallback(OnUpdateTimer);
			_updateTimer = new System.Threading.Timer(cb, null, Timeout.Infinite, Timeout.Infinite);
		}

		void PauseUpdateTimer()
		{
			_updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Arms a single tick 1,000,000 ms ahead with no period, so each call pushes the next tick
		/// back to 1000 s from now.
		/// </summary>
		void ResumeUpdateTimer()
		{
			// 1000 seconds
			_updateTimer.Change(1000000, Timeout.Infinite);
		}

		/// <summary>
		/// Runs on a thread-pool thread; the snapshot lets downloads be removed while it walks
		/// them, and the finally re-arms the timer even if a handler throws.
		/// </summary>
		void OnUpdateTimer(Object nothing)
		{
			lock(this)
			{
				try
				{
					foreach (UserDownload dl in new ArrayList(Downloads))
					{
						if (dl.IsDownloading)
						{
							FireDownloadBytes(dl);
						}
					}
				}
				finally
				{
					ResumeUpdateTimer();
				}
			}
		}

		/// <summary>
		/// Returns null if Initialize reports failure, otherwise the loaded queue.
		/// </summary>
		public static UserDownloads CreateFrom(UserSettings us, XmlElement elt)
		{
			UserDownloads dls = new UserDownloads(us);

			if (!dls.Initialize(elt))
			{
				return null;
			}

			return dls;
		}

		public bool Initialize(XmlElement elt)
		{
			InitializeTempDir();

			// Each <download> child becomes a download; entries that UserDownload.CreateFrom
			// rejects with null are skipped.
			foreach (XmlElement eltDownload in elt.SelectNodes("download"))
			{
				UserDownload dl = UserDownload.CreateFrom(this, eltDownload);

				if (dl != null)
				{
					_mapDownloads[dl.TransferID] = dl;

					// Only downloads with a valid file ID or a known root hash enter the secondary
					// indexes, matching what OnRemove later deletes.
					if (dl.FileID != ItemID.Invalid)
					{
						_mapDownloadsByFileID[dl.FileID] = dl;
					}

					if (dl.RootHash != null)
					{
						_mapDownloadsByRootHash[dl.RootHash] = dl;
					}
				}
			}

			// Restarts whatever the loaded state allows as soon as loading ends.
			RefreshDownloads();
			return true;
		}

		void InitializeTempDir()
		{
			_strTempDir = UserDownload.Combine(_parent.SettingsDir, "Temporary Downloads");
		
			if (!Directory.Exists(_strTempDir))
			{
				Directory.CreateDirectory(_strTempDir);
			}
		}

		/// <summary>
		/// Builds a &lt;downloads&gt; element; a download whose ToXml returns null is left out of
		/// the saved state.
		/// </summary>
		public XmlElement ToXml(XmlDocument doc)
		{
			XmlElement eltResult = doc.CreateElement("downloads");

			foreach (UserDownload dl in this.Downloads)
			{
				XmlElement eltDownload = dl.ToXml(doc);

				if (eltDownload != null)
				{
					eltResult.AppendChild(eltDownload);
				}
			}

			return eltResult;
		}

		/// <summary>
		/// Writes to a .tmp file first, then rotates the current file to .bak and renames the temp
		/// into place, so an interrupted save leaves the last good copy on disk. Errors are traced,
		/// not thrown.
		/// </summary>
		public void Persist()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlElement eltResult = ToXml(doc);
				doc.AppendChild(eltResult);

				string strFilename = _parent.DownloadsFileName;
				string strFilenameTemp = strFilename + ".tmp";
				string strFilenameOld = strFilename + ".bak";

				doc.Save(strFilenameTemp);
				// File.Delete does not throw when the .bak is absent, so the first save works.
				File.Delete(strFilenameOld);
				if (File.Exists(strFilename))
				{
					File.Move(strFilename, strFilenameOld);
				}
				File.Move(strFilenameTemp, strFilename);
			}
			catch (Exception e)
			{
				Trace.WriteLine("failed to persist user downloads. Reason: " + e);
			}
		}

		/// <summary>
		/// Stops every active download before moving files, then moves only completed ones. The
		/// result counts failures: each false MoveTo adds one, and an exception adds one and ends
		/// the loop.
		/// </summary>
		public int MoveDownloads(string strDownloadsNew, bool deleteOldCopies)
		{
			int cEncounteredErrors = 0;

			lock(this)
			{
				try 
				{
					StopAllDownloads();

					foreach (UserDownload dl in new ArrayList(_mapDownloads.Values))
					{
						if (dl.IsCompleted)
						{
							if (!dl.MoveTo(strDownloadsNew, deleteOldCopies))
							{
								cEncounteredErrors++;
							}
						}
					}
				}
				catch
				{
					cEncounteredErrors++;
				}
			}

			return cEncounteredErrors;
		}

		/// <summary>
		/// Adds a download, if we're not already downloading it
		/// </summary>
		public bool AddDownload(IBrowseItem item, long cbLength, string strLocalRoot, string strLocalRelativePath, bool fOpenWhenDone)
		{
			// Refuses (returns false) when the file ID is already queued; otherwise registers the
			// download in both tables, announces it, and lets RefreshDownloads decide whether to
			// start it.
			Trace.WriteLine("UserDownloads.AddDownload: " + item.ID.ToLUIDString());
			lock(this)
			{
				ItemID idFile = (ItemID) item.ID;

				if (_mapDownloadsByFileID.ContainsKey(idFile))
				{
					return false;
				}

				UserDownload dl = new UserDownload(this, item, cbLength, strLocalRoot, strLocalRelativePath, fOpenWhenDone);
				_mapDownloads[dl.TransferID] = dl;
				_mapDownloadsByFileID[idFile] = dl;

				FireDownloadAdded(dl);

				RefreshDownloads();
			}

			return true;
		}

		/// <summary>
		/// Adds a download, if we're not already downloading it
		/// </summary>
		public bool AddDownload(
			Hash rootHash, 
			string strLocalRoot, 
			string strLocalRelativePath, 
			int idOwnerMediaClicked,
			int idMedia,
			bool fOpenWhenDone)
		{
			// Returns true once the tracker request is sent, before any download exists; the
			// download is created in OnGetSwarmInfo, and a second call for the same hash before
			// that completes also returns true.
			Trace.WriteLine("UserDownloads.AddDownload: " + rootHash.ToString());
			lock(this)
			{
				if (_mapDownloadsByRootHash.ContainsKey(rootHash))
				{
					return false;
				}

				// get the swarm info
				SharingManager.TrackerClient.BeginGetSwarmInfo(
					rootHash,
					ConnectionManager.Host,
					new AsyncCallback(OnGetSwarmInfo),
					new object[] {
									 rootHash, 
									 strLocalRoot, 
									 strLocalRelativePath,
									 idOwnerMediaClicked,
									 idMedia,
									 fOpenWhenDone
								 });
			}

			return true;
		}

		/// <summary>
		/// Callback for BeginGetSwarmInfo, so it may run on another thread.
		/// </summary>
		private void OnGetSwarmInfo(IAsyncResult ar)
		{
			object [] args = ar.AsyncState as object[];

			if (args == null)
			{
				return;
			}

			// Unpacks the state array by position; the order must match the array built in
			// AddDownload.
			Hash			rootHash				= args[0] as Hash;
			string			strLocalRoot			= args[1] as string;
			string			strLocalRelativePath	= args[2] as string;
			int				idOwnerMediaClicked		= (int)args[3];
			int				idMedia					= (int)args[4];
			bool			fOpenWhenDone			= (bool)args[5];
	
			lock(this)
			{
			// Checked again under the lock because another request for the same hash may have
			// finished first; the later one is dropped.
			if (_mapDownloadsByRootHash.ContainsKey(rootHash))
			{
				return;
			}
		
			TrackerClient.SwarmInfo swarmInfo;
			
			try
			{
				// If the tracker lookup fails the error is traced and no download is created.
				swarmInfo = SharingManager.TrackerClient.EndGetSwarmInfo(ar);
			}
			catch (Exception e)
			{
				Trace.WriteLine("OnGetSwarmInfo: error reading tracker data: " + e);
				return;
			}

			UserDownload dl = new UserDownload(this, rootHash, strLocalRoot, strLocalRelativePath, idOwnerMediaClicked, idMedia, fOpenWhenDone, swarmInfo);
			_mapDownloads[dl.TransferID] = dl;
			_mapDownloadsByRootHash[rootHash] = dl;

			FireDownloadAdded(dl);

			RefreshDownloads();
			}
		}

		/// <summary>
		/// Passing null clears every completed, visible download; otherwise only those in rgItems.
		/// </summary>
		public void ClearCompleted(ICollection rgItems)
		{
			lock(this)
			{
				if (rgItems == null)
				{
					// A snapshot, so the loop stays valid if clearing changes the table.
					rgItems = new ArrayList(Downloads);
				}

				foreach (UserDownload dl in rgItems)
				{
					if (dl.IsCompleted && dl.IsVisible)
					{
						dl.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Adds a download to the hash index once its root hash arrives, ignoring downloads no
		/// longer in the queue; it takes no lock itself.
		/// </summary>
		internal void OnReceivedRootHash(UserDownload dl)
		{
			if (!_mapDownloads.ContainsKey(dl.TransferID))
			{
				return;
			}

			if (dl.RootHash != null)
			{
				_mapDownloadsByRootHash[dl.RootHash] = dl;
			}
		}

		internal void OnStatusChanged(UserDownload dl)
		{
			if (!_mapDownloads.ContainsKey(dl.TransferID))
			{
				return;
			}

			FireDownloadStatusChanged(dl);
		}

		/// <summary>
		/// Drops the download from all three tables under the lock, then raises
		/// DownloadRemovedEvent after releasing it.
		/// </summary>
		internal void OnRemove(UserDownload dl)
		{
			lock(this)
			{
				if (!_mapDownloads.ContainsKey(dl.TransferID))
				{
					return;
				}

				_mapDownloads.Remove(dl.TransferID);

				if (dl.FileID != ItemID.Invalid)
				{
					_mapDownloadsByFileID.Remove(dl.FileID);
				}

				if (dl.RootHash != null)
				{
					_mapDownloadsByRootHash.Remove(dl.RootHash);
				}
			}
			FireDownloadRemoved(dl);
		}

		/// <summary>
		/// Raises the removed event but leaves the download in every table.
		/// </summary>
		internal void OnClear(UserDownload dl)
		{
			if (!_mapDownloads.ContainsKey(dl.TransferID))
			{
				return;
			}

			FireDownloadRemoved(dl);
		}

		/// <summary>
		/// Starts any downloads that need to run
		/// </summary>
		public void RefreshDownloads()
		{
			// Two kinds of candidates: host-based downloads (valid file ID) get at most one pick
			// per online host, and tracker downloads are ranked and cut to the autostart limit. If
			// a host pick fails to resume, it is dropped from the candidates and the whole pass
			// reruns.
			lock(this)
			{
				ConnectionManager cm = this.ConnectionManager;
				if (cm != null)
				{
					// Working copy of candidates; the retry loop shrinks it one failed download at
					// a time, so the loop ends.
					ArrayList rgPotentialDownloads = new ArrayList(this.Downloads);

					// filter out any dups until we don't have any
					bool fAllFiltered = false;
					while (!fAllFiltered)
					{
						// filter out dups
						Hashtable mapDownloadsByHost = new Hashtable();

						// keep track of all the downloads by tracker
						ArrayList rgAllByTracker = new ArrayList();
						// Active tracker downloads seen so far, excluding those still searching.
						int cDownloading = 0;

						foreach (UserDownload dl in rgPotentialDownloads)
						{
							// Completed and paused downloads never compete for a slot.
							if (dl.IsCompleted || dl.IsPaused)
							{
								continue;
							}

							// find any duplicates from the same host
							if (dl.FileID != ItemID.Invalid)
							{
								// Skipped unless the owner's host is known and online in the
								// download's group.
								User user = cm.GetUser(dl.UserID);

								if (user != null)
								{
									Host host = user.Host;
									Group group = cm.GetGroup(dl.GroupID);

									if (host != null && group != null && host.IsOnlineIn(group))
									{
										UserDownload dlBest = (UserDownload) mapDownloadsByHost[host];

										// An active download always becomes the host's pick. A
										// pending one replaces a pending pick only by higher
										// PercentDone, then earlier DateRequested, then a
										// case-insensitively smaller file name; e.g. pending picks
										// at 40% and 70% leave the 70% one.
										if ((dlBest == null) || (dl.IsDownloading))
										{
											// first one - so it's the best
											mapDownloadsByHost[host] = dl; 
										}
										else if (dl.IsPending && dlBest.IsPending)
										{
											// if there are two that are pending,
											// pick the one in furthest along,
											// break ties by picking the oldest one first.

											if (dl.PercentDone != dlBest.PercentDone)
											{
												if (dl.PercentDone > dlBest.PercentDone)
												{
													mapDownloadsByHost[host] = dl;
												}
											}
											else
											{
												// break ties with date
												if (dl.DateRequested != dlBest.DateRequested)
												{
													if (dl.DateRequested < dlBest.DateRequested)
													{
														mapDownloadsByHost[host] = dl;
													}
												}
												else
												{
													// break ties with filename
													if (String.Compare(dl.FileName, dlBest.FileName, true) < 0)
													{
														mapDownloadsByHost[host] = dl;
													}
												}
											}
										}
									}
								}
							}
							else if (dl.IsGloballyTracked)
							{
								// A failure while ranking one download is traced and the scan
								// moves on.
								try
								{
									// this is not Hosted
									if (dl.IsDownloading)
									{
										// already downloading
										if (!dl.IsSearching)
										{
											cDownloading++;
										}

										// otherwise, don't count it. as it will return into our list
									}
									else
									{
										// 1) count how many global downloads we have going
										// 2) pick the best downloads and add it to the rank list.
										
										// Rank based on: pick the way furthest along, pick the oldest one first.
										for (int i = rgAllByTracker.Count, j = 0; j <= i; j++)
										{
											// Insertion sort: j walks the current list, dl goes
											// before the first pending entry it beats by the same
											// three tie-breaks, and reaching j == i appends it.
											if (j < i)
											{
												UserDownload dlCurr = (UserDownload) rgAllByTracker[j];

												if (dl.IsPending && dlCurr.IsPending)
												{
													if (dl.PercentDone != dlCurr.PercentDone)
													{
														if (dl.PercentDone > dlCurr.PercentDone)
														{
															rgAllByTracker.Insert(j, dl);
															break;
														}
													}
													else 
													{
														// break ties with date
														if (dl.DateRequested != dlCurr.DateRequested)
														{
															if (dl.DateRequested < dlCurr.DateRequested)
															{
																rgAllByTracker.Insert(j, dl);
																break;
															}
														}
														else
														{
															// break ties with filename
															if (String.Compare(dl.FileName, dlCurr.FileName, true) < 0)
															{
																rgAllByTracker.Insert(j, dl);
																break;
															}
														}
													}
												}
											}
											else
											{
												rgAllByTracker.Add(dl);
												break;
											}
										}
										
										// Drops the lowest-ranked entries: with a limit of 3 and
										// one active download counted so far, a ranked list of 4
										// is cut to 2. A limit at or below that count empties it.
										while (rgAllByTracker.Count > (this.UserSettings.ConcurrentAutostartDownloads - cDownloading))
										{
											// filter out the worst ones, back down to the allowed number of active downloads
											rgAllByTracker.RemoveAt(rgAllByTracker.Count - 1);
										}
									}
								}
								catch (Exception e)
								{
									Trace.WriteLine("UserDownloads.RefreshDownloads: " + e);
								}
							}
						}

						// actually start the downloads
						try
						{
							// Tracker picks are resumed in rank order; each successful Resume
							// takes a slot and raises DownloadResumedEvent.
							foreach (UserDownload dl in rgAllByTracker)
							{
								if (cDownloading > this.UserSettings.ConcurrentAutostartDownloads)
								{
									break;
								}

								if (dl.IsPending)
								{
									if (dl.Resume())
									{
										cDownloading++;
										FireDownloadResumed(dl);
									}
								}
							}
						}
						catch (Exception e)
						{
							Trace.WriteLine("UserDownloads.RefreshDownloads: " + e);
						}

						// Assume this pass is final unless a host pick fails below.
						fAllFiltered = true;

						// now look through the list of best downloads and start them
						foreach (DictionaryEntry entry in mapDownloadsByHost)
						{
							UserDownload dl = (UserDownload) entry.Value;

							if (dl.IsPending)
							{
								// A failed resume removes that download from the candidates and
								// restarts the pass, so another download from the same host can be
								// picked.
								if (!dl.Resume())
								{
									// if we couldn't resume it, it probably failed, so try again.
									rgPotentialDownloads.Remove(dl);
									fAllFiltered = false;
									break;
								}
								else 
								{
									FireDownloadResumed(dl);
								}
							}       
						}						
					}
				}
			}
		}

		public void StopDownloads(Host host, Group group)
		{
			lock(this)
			{
				GroupID guidGroup = group.ID;
				foreach (UserDownload dl in _mapDownloads.Values)
				{
					// Stops only active downloads in the given group whose user belongs to the
					// given host, and reports each as changed.
					if (dl.IsDownloading && dl.GroupID == guidGroup)
					{
						if (host.ContainsUser(dl.UserID))
						{
							dl.Stop();
							OnStatusChanged(dl);
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the values first so stopping and status handlers can change the table during the
		/// loop.
		/// </summary>
		public void StopAllDownloads()
		{
			lock(this)
			{
				foreach (UserDownload dl in new ArrayList(_mapDownloads.Values))
				{
					if (dl.IsDownloading)
					{
						dl.Stop();
						OnStatusChanged(dl);
					}
				}
			}
		}

		/// <summary>
		/// Pauses every queued download whatever its state and raises a status change for each one.
		/// </summary>
		public void PauseAllDownloads()
		{
			lock(this)
			{
				foreach (UserDownload dl in new ArrayList(_mapDownloads.Values))
				{
					dl.Pause();
					OnStatusChanged(dl);
				}
			}
		}

		public int CountAllDownloadsInProgress()
		{
			int rc = 0;

			foreach (UserDownload dl in _mapDownloads.Values)
			{
				if (dl.IsDownloading)
				{
					rc++;
				}
			}

			return rc;
		}

		/// <summary>
		/// Hidden completed downloads count only when fIncludeHidden is true.
		/// </summary>
		public int CountAllCompletedDownloads(bool fIncludeHidden)
		{
			int rc = 0;

			foreach (UserDownload dl in _mapDownloads.Values)
			{
				if (dl.IsCompleted)
				{
					if (fIncludeHidden || dl.IsVisible)
					{
						rc++;
					}
				}
			}

			return rc;
		}

		/// <summary>
		/// String == compares text, so any status string with equal characters matches.
		/// </summary>
		public int CountAllDownloadsWithStatus(string status)
		{
			int rc = 0;

			foreach (UserDownload dl in _mapDownloads.Values)
			{
				if (dl.Status == status)
				{
					rc++;
				}
			}

			return rc;
		}

		/// <summary>
		/// Passes a transfer response to its download; false when the transfer ID is unknown, the
		/// file has vanished, or the download rejects it. Acceptance raises a status change.
		/// </summary>
		public bool HandleDownloadResponse(
			Guid idTransfer,
			Host hostSource, 
			HttpConnection con,
			Stream stream, 
			string strStatus, 
			Hash rootHash,
			long cbLength,
			BlockInventory blockInventory,
			string strResource, Range range)
		{
			UserDownload dl = GetDownload(idTransfer);

			if (dl == null)
			{
				return false;
			}

			bool rc = dl.HandleDownloadResponse(hostSource, con, stream, strStatus, rootHash, cbLength, blockInventory, strResource, range);

			if (rc)
			{
				FireDownloadStatusChanged(dl);
			}

			return rc;
		}

		/// <summary>
		/// Lookup with a side effect: a completed, idle download whose local file is gone is
		/// removed and reported as null. The other two overloads follow the same rule.
		/// </summary>
		public UserDownload GetDownload(Guid idTransfer)
		{
			UserDownload dl = (UserDownload) _mapDownloads[idTransfer];

			if (dl == null)
			{
				return null;
			}

			if (dl.IsCompleted && !dl.IsDownloading && !dl.LocalFileExists)
			{
				// file vaporized. remove the download.
				dl.Remove();
				return null;
			}

			return dl;
		}

		/// <summary>
		/// Only finds downloads made from a browsed item; root-hash downloads are not in this
		/// table.
		/// </summary>
		public UserDownload GetDownload(ItemID idFile)
		{
			UserDownload dl = (UserDownload) _mapDownloadsByFileID[idFile];

			if (dl == null)
			{
				return null;
			}

			if (dl.IsCompleted && !dl.IsDownloading && !dl.LocalFileExists)
			{
				// file vaporized. remove the download.
				dl.Remove();
				return null;
			}

			return dl;
		}

		/// <summary>
		/// Only finds downloads whose root hash is already known.
		/// </summary>
		public UserDownload GetDownload(Hash rootHash)
		{
			UserDownload dl = (UserDownload) _mapDownloadsByRootHash[rootHash];

			if (dl == null)
			{
				return null;
			}

			if (dl.IsCompleted && !dl.IsDownloading && !dl.LocalFileExists)
			{
				// file vaporized. remove the download.
				dl.Remove();
				return null;
			}

			return dl;
		}

		/// <summary>
		/// A live view of the hashtable values, not a copy; callers that change the queue while
		/// walking it must copy it first, as the methods here do.
		/// </summary>
		public ICollection Downloads
		{
			get { return _mapDownloads.Values; }
		}
		
		/// <summary>
		/// Set by InitializeTempDir to the "Temporary Downloads" folder under the settings
		/// directory.
		/// </summary>
		public string TempDir
		{
			get
			{
				return _strTempDir;
			}
		}

		public ConnectionManager ConnectionManager 
		{ 
			get
			{
				return _parent.ConnectionManager;
			}
		}

		public SharingManager SharingManager
		{
			get { return _parent.SharingManager; }
		}

		public UserSettings UserSettings
		{
			get { return _parent; }
		}

		public delegate void DownloadEventHandler(UserDownload dl);

		DownloadEventHandler _downloadAdded = null;
		/// <summary>
		/// Synchronized accessors on an instance lock the object itself, the same lock that
		/// lock(this) takes elsewhere.
		/// </summary>
		public event DownloadEventHandler DownloadAddedEvent
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				_downloadAdded += value;
			}

			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				_downloadAdded -= value;
			}
		}

		/// <summary>
		/// Handler exceptions are traced, not passed on; since a multicast delegate stops at the
		/// first throw, handlers after the failing one are not called for that event.
		/// </summary>
		internal void FireDownloadAdded(UserDownload dl)
		{
			try 
			{
				if (_downloadAdded != null)
				{
					_downloadAdded(dl);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
		}

		DownloadEventHandler _downloadRemoved = null;
		public event DownloadEventHandler DownloadRemovedEvent
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				_downloadRemoved += value;
			}

			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				_downloadRemoved -= value;
			}
		}

		internal void FireDownloadRemoved(UserDownload dl)
		{
			try 
			{
				if (_downloadRemoved != null)
				{
					_downloadRemoved(dl);	
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
		}

		DownloadEventHandler _downloadBytes = null;
		public event DownloadEventHandler DownloadBytesEvent
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				_downloadBytes += value;
			}

			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				_downloadBytes -= value;
			}
		}

		/// <summary>
		/// Besides raising the event, every call re-arms the update timer, so the timer callback
		/// and any other caller keep the periodic byte updates going.
		/// </summary>
		internal void FireDownloadBytes(UserDownload dl)
		{
			try 
			{
				if (_downloadBytes != null)
				{
					_downloadBytes(dl);	
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}

			// let the update timer run again.
			ResumeUpdateTimer();
		}

		DownloadEventHandler _downloadStatusChanged = null;
		public event DownloadEventHandler DownloadStatusChangedEvent
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				_downloadStatusChanged += value;
			}

			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				_downloadStatusChanged -= value;
			}
		}

		/// <summary>
		/// Raised from OnStatusChanged, the stop and pause methods, and accepted download
		/// responses.
		/// </summary>
		internal void FireDownloadStatusChanged(UserDownload dl)
		{
			try 
			{
				if (_downloadStatusChanged != null)
				{
					_downloadStatusChanged(dl);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
		}

		DownloadEventHandler _downloadResumed = null;
		public event DownloadEventHandler DownloadResumedEvent
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				_downloadResumed += value;
			}

			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				_downloadResumed -= value;
			}
		}

		/// <summary>
		/// Raised only by RefreshDownloads, after a Resume succeeds.
		/// </summary>
		internal void FireDownloadResumed(UserDownload dl)
		{
			try 
			{
				if (_downloadResumed != null)
				{
					_downloadResumed(dl);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.ToString());
			}
		}
	}
}
