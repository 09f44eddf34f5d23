/*
 * Counts user activity into a StatsInfo over a period, 24 hours by default or 3 minutes in test
 * mode, and reports it through the connection manager once the period has ended. The constructor
 * calls Load, which reports the previous run's session from the session file, then either reports
 * the stored period from the stats file if it has expired or resumes it, and starts a checkpoint
 * timer. Each checkpoint reports and resets an expired period, then rewrites both files; Close
 * rewrites them marked closed. A file left without closed=true by the previous run is how Load
 * detects an unclean end. Most Incr methods and the checkpoint share _si under lock(this).
 */
namespace Grouper.Sharing {
	using System;
	using System.Collections;
	using System.IO;
	using System.Threading;
	using System.Xml;
	using Grouper.Network;
	using Grouper.Network.UsersService;

	public class Stats {
		/// <summary>
		/// Static, so the test-mode values set by any constructor apply to every instance; 300
		/// seconds between checkpoints by default.
		/// </summary>
		private static int _checkpointIntervalSeconds = 5 * 60;
		/// <summary>
		/// Period length in minutes, 1440 by default; compared against the period's local start
		/// time in Load and at each checkpoint.
		/// </summary>
		private static int _periodMinutes = 24 * 60;

		/// <summary>
		/// Supplies the settings flags, both file names, the host counts and the connection manager
		/// used for server time and reporting.
		/// </summary>
		private HostSettings _hs;
		/// <summary>
		/// Server time when this run began, saved as start-time in the session file.
		/// </summary>
		private DateTime _sessionStartTime;
		/// <summary>
		/// Tick count when the session began; together with _sessionLastMs and _sessionOverflows it
		/// lets the next Load rebuild this session's end time.
		/// </summary>
		private uint _sessionStartMs;
		private uint _sessionLastMs;
		/// <summary>
		/// Number of times the tick count was seen to go backwards, counted in SaveSession.
		/// </summary>
		private int _sessionOverflows;
		/// <summary>
		/// Local clock start of the running period, used only for the expiry check.
		/// </summary>
		private DateTime _statsLocalStartTime;
		/// <summary>
		/// Server clock start of the running period; this is the time passed along when the period
		/// is reported.
		/// </summary>
		private DateTime _statsServerStartTime;
		/// <summary>
		/// Set when a stored period was not marked closed; cleared by InitPeriod.
		/// </summary>
		private bool _fPeriodCrashed;
		/// <summary>
		/// Counters of the running period, shared by the Incr methods and the checkpoint; Load
		/// replaces it with a resumed period's counters.
		/// </summary>
		private StatsInfo _si;
		/// <summary>
		/// Created only when ReportStats is on.
		/// </summary>
		private System.Threading.Timer _checkpointTimer;

		public Stats(HostSettings hs) {
			_hs = hs;

			// These overrides come before Load so that its expiry check and the timer it starts
			// already use the short test values.
			if (_hs.TestStats) {
				_checkpointIntervalSeconds = 10;
				_periodMinutes = 3;
			}

			// A fresh StatsInfo that Load may swap for the counters of a stored, still running
			// period.
			_si = new StatsInfo();

			Load();
		}

		#region PUBLIC FUNCTIONS

		/// <summary>
		/// Writes both files with closed=true, so the next Load does not set the period-crashed
		/// flag and passes the session on as closed.
		/// </summary>
		public void Close() {
			SaveSession(true);
			SaveStats(true);
		}

		public void IncrNewSharedItems(int n) {
			if (n <= 0) return; // sanity check (avoid stats jumping down and then up)

			// lock(this) serializes the increment with OnCheckpointTimer, which reads, reports and
			// resets these counters on a timer thread.
			lock (this) {
				_si.periodNewSharedItems += n;
			}
		}

		public void IncrNewSharedItems() {
			IncrNewSharedItems(1);
		}

		public void IncrNewUnsharedItems(int n) {
			if (n <= 0) return; // sanity check (avoid stats jumping down and then up)

			lock (this) {
				_si.periodNewUnsharedItems += n;
			}
		}

		public void IncrNewUnsharedItems() {
			IncrNewUnsharedItems(1);
		}

		public void IncrDownloadsStarted() {
			lock (this) {
				_si.periodDownloadsStarted++;
			}
		}

		public void IncrDownStreams() {
			lock (this) {
				_si.periodDownStreams++;
			}
		}

		public void IncrInstantMessagesSent() {
			lock (this) {
				_si.periodInstantMessagesSent++;
			}
		}

		public void IncrSearchesRequested() {
			lock (this) {
				_si.periodSearchesRequested++;
			}
		}

		public void IncrKeywordSearchesRequested() {
			lock (this) {
				_si.periodKeywordSearchesRequested++;
			}
		}

		public void IncrGlogEntriesPosted() {
			lock (this) {
				_si.periodGlogEntriesPosted++;
			}
		}

		/// <summary>
		/// BridgeType values not listed in the switch are ignored and count nowhere.
		/// </summary>
		public void IncrConnections(ConnectionManager.BridgeType type) {
			lock (this) {
				switch (type) {
				case ConnectionManager.BridgeType.None:
					_si.periodNoneConnections++;
					break;

				case ConnectionManager.BridgeType.Direct:
					_si.periodDirectConnections++;
					break;

				case ConnectionManager.BridgeType.P2P:
					_si.periodP2PConnections++;
					break;

				case ConnectionManager.BridgeType.Reverse:
					_si.periodReverseConnections++;
					break;

				case ConnectionManager.BridgeType.LAN:
					_si.periodLanConnections++;
					break;

				case ConnectionManager.BridgeType.Full:
					_si.periodFullConnections++;
					break;
				}
			}
		}

		public void IncrFoldersBrowsed() {
			lock (this) {
				_si.periodFoldersBrowsed++;
			}
		}

		public void IncrGlogLinksActivated() {
			lock (this) {
				_si.periodGlogLinksActivated++;
			}
		}

		/// <summary>
		/// Any other query type, null included, counts only as a plain search.
		/// </summary>
		public void IncrSearch(ISearchQuery query) {
			// The keyword searches are a subset of the ones included in IncrSearchesRequested
			if (query is RegexQuery
				|| query is SubstringQuery
				|| query is AndQuery) {
				_si.periodKeywordSearchesRequested++;
			}

			// Increase nevertheless the SearchesRequested statistics
			_si.periodSearchesRequested++;
		}

		public void IncrGurlsHandled() {
			lock (this) {
				_si.periodGurlsHandled++;
			}
		}

		public void IncrPotentialAdsServed() {
			lock (this) {
				_si.periodPotentialAdsServed++;
			}
		}

		/// <summary>
		/// Reads the running period's counter, so it drops back to zero once a report starts a new
		/// period.
		/// </summary>
		public int PotentialAdsServed {
			get {
				return _si.periodPotentialAdsServed;
			}
		}

		public void IncrAllVideoGrooviesCreated() {
			lock (this) {
				_si.periodAllVideoGrooviesCreated++;
			}
		}

		public void IncrAllPictureGrooviesCreated() {
			lock (this) {
				_si.periodAllPictureGrooviesCreated++;
			}
		}

		public void IncrMixedGrooviesCreated() {
			lock (this) {
				_si.periodMixedGrooviesCreated++;
			}
		}

		public void IncrPubliclySharedGrooviesCreated() {
			lock (this) {
				_si.periodPubliclySharedGrooviesCreated++;
			}
		}

		public void IncrPrivatlySharedGrooviesCreated() {
			lock (this) {
				_si.periodPrivatelySharedGrooviesCreated++;
			}
		}

		public void IncrCameraImports() {
			lock (this) {
				_si.periodCameraImports++;
			}
		}

		public void IncrAdobePAImports() {
			lock (this) {
				_si.periodAdobePAImports++;
			}
		}

		public void IncrPrivateDownloadsStarted() {
			lock (this) {
				_si.periodPrivateDownloadsStarted++;
			}
		}

		public void IncrPublicDownloadsStarted() {
			lock (this) {
				_si.periodPublicDownloadsStarted++;
			}
		}

		public void incrPeriodPublicUploadsStarted() {
			lock (this) {
				_si.periodPublicUploadsStarted++;
			}
		}

		public void incrPeriodPublicUploadsCompleted() {
			lock (this) {
				_si.periodPublicUploadsCompleted++;
			}
		}

		public void incrPeriodPublicUploadsThumbnailErrors() {
			lock (this) {
				_si.periodPublicUploadsThumbnailErrors++;
			}
		}

		public void incrPeriodPublicUploadsTranscodeErrors() {
			lock (this) {
				_si.periodPublicUploadsTranscodeErrors++;
			}
		}

		public void incrPeriodPublicUploadsUploadingErrors() {
			lock (this) {
				_si.periodPublicUploadsUploadingErrors++;
			}
		}
		#endregion

		#region PRIVATE FUNCTIONS
		/// <summary>
		/// Fills the snapshot fields of si from current host state, merges current peaks into the
		/// period peaks, hands si to the connection manager and then deletes the stats file; with
		/// reporting off it does nothing. An exception from the report call propagates before the
		/// delete, so the stats file survives and OnCheckpointTimer keeps the period running.
		/// </summary>
		private void ReportStats(DateTime statsServerStartTime, bool fPeriodCrashed, StatsInfo si) {
			if (_hs.ReportStats) {
				si.version													= 3;

				si.distro													= _hs.SharingManager.Distro;
				si.qtVer													= HostSettings.OSVersion.QTVersion;
				// From here on the values are a snapshot of the host at report time, not counts
				// accumulated over the period.
				si.currentSharedItems										= _hs.GetTotalSharedItems();
				si.currentSharedImageFiles									= _hs.GetTotalSharedImageFiles();
				si.currentSharedAudioFiles									= _hs.GetTotalSharedAudioFiles();
				si.currentSharedVideoFiles									= _hs.GetTotalSharedVideoFiles();
				si.currentSharedOtherFiles									= _hs.GetTotalSharedOtherFiles();
				si.currentSharedPublicFiles									= _hs.GetTotalPublicSharedFiles();
				si.currentDownloads											= _hs.GetTotalDownloadsInProgress();
				si.currentDownloadsPending									= _hs.GetTotalDownloadsWithStatus("Pending");
				si.currentDownloadsQueued									= _hs.GetTotalDownloadsWithStatus("Queued");
				si.currentDownloadsDownloading								= _hs.GetTotalDownloadsWithStatus("Downloading");
				si.currentDownloadsCompleted								= _hs.GetTotalDownloadsWithStatus("Complete");
				si.currentDownloadsPaused									= _hs.GetTotalDownloadsWithStatus("Paused");
				si.currentDownloadsWaiting									= _hs.GetTotalDownloadsWithStatus("Waiting");
				si.currentUploads											= _hs.GetTotalUploadsInProgress();
				si.currentUpStreams											= _hs.ConnectionManager.BandwidthManager.CurrentUpStreams;
				si.currentUpConnection										= _hs.UpstreamConnection;
				si.currentUpAllocation										= _hs.UpstreamConnectionAllocation;

				ArrayList myGroups;
				try {
					// If reading the host's groups throws, the report goes on with zero groups.
					myGroups = new ArrayList(_hs.Host.Groups);
				}
				catch {
					myGroups = new ArrayList();
				}

				si.currentGroups									= myGroups.Count;
				double sumGroupSize									= 0.0;
				double sumGroupUsersOnline							= 0.0;
				si.currentAvgGroupSize								= 0;

				// The average is built as a running sum of size divided by group count: groups of
				// 4 and 6 users give 4/2 + 6/2 = 5. The guard avoids dividing by zero groups.
				if (si.currentGroups > 0) {
					foreach (Group group in myGroups) {
						si.currentAvgGroupSize						+= (double) group.Users.Count / si.currentGroups;
						sumGroupSize								+= group.Users.Count;
						sumGroupUsersOnline							+= group.OnlineUsers.Count;
					}
				}

				// Fraction of group members online, summed over all groups: 3 online out of 10
				// members gives 0.3. With no members at all it is reported as 1.0.
				if (sumGroupSize != 0.0) {
					si.currentPercentUsersOnline					= sumGroupUsersOnline / sumGroupSize;
				}
				else {
					si.currentPercentUsersOnline					= 1.0;
				}

				si.currentTotalUpBps								= _hs.ConnectionManager.BandwidthManager.TotalUpBps;
				si.currentTotalDownBps								= _hs.ConnectionManager.BandwidthManager.TotalDownBps;
				si.currentPeakUpBps									= _hs.ConnectionManager.BandwidthManager.PeakUpBps;
				si.currentPeakDownBps								= _hs.ConnectionManager.BandwidthManager.PeakDownBps;

				// Each period peak becomes the larger of its stored value and the bandwidth
				// manager's current peak.
				si.periodPeakDownBps								= Math.Max(si.periodPeakDownBps, si.currentPeakDownBps);
				si.periodPeakUpBps									= Math.Max(si.periodPeakUpBps, si.currentPeakUpBps);

				// si is filled in place; from OnCheckpointTimer it is _si itself, so the snapshot
				// fields stay on the live object until the next report rewrites them.
				_hs.ConnectionManager.ReportStats(statsServerStartTime, fPeriodCrashed, si);

				// Deleting only after a successful report means a stop before the next save cannot
				// make Load report the same period twice.
				File.Delete(_hs.StatsFileName);
			}
		}

		/// <summary>
		/// Starts a new period: records both start times, clears the crashed flag and zeroes every
		/// period counter, peaks included, while the snapshot fields are left for ReportStats to
		/// rewrite. A counter added to StatsInfo needs zeroing here, writing in SaveStats and
		/// reading in Load.
		/// </summary>
		private void InitPeriod(DateTime serverStartTime, DateTime localStartTime) {
			lock (this) {
				_statsServerStartTime								= serverStartTime;
				_statsLocalStartTime								= localStartTime;
				_fPeriodCrashed										= false;
				_si.periodNewSharedItems							= 0;
				_si.periodNewUnsharedItems							= 0;
				_si.periodDownloadsStarted							= 0;
				_si.periodDownStreams								= 0;
				_si.periodInstantMessagesSent						= 0;
				_si.periodSearchesRequested							= 0;
				_si.periodKeywordSearchesRequested					= 0;
				_si.periodGlogEntriesPosted							= 0;
				_si.periodPeakUpBps									= 0;
				_si.periodPeakDownBps								= 0;
				_si.periodGurlsHandled								= 0;
				_si.periodPotentialAdsServed						= 0;
				_si.periodAllVideoGrooviesCreated					= 0;
				_si.periodAllPictureGrooviesCreated					= 0;
				_si.periodMixedGrooviesCreated						= 0;
				_si.periodPubliclySharedGrooviesCreated				= 0;
				_si.periodPrivatelySharedGrooviesCreated			= 0;
				_si.periodCameraImports								= 0;
				_si.periodAdobePAImports							= 0;
				_si.periodPrivateDownloadsStarted					= 0;
				_si.periodPublicDownloadsStarted					= 0;
				_si.periodDirectConnections							= 0;
				_si.periodNoneConnections							= 0;
				_si.periodP2PConnections							= 0;
				_si.periodReverseConnections						= 0;
				_si.periodLanConnections							= 0;
				_si.periodFullConnections							= 0;
				_si.periodFoldersBrowsed							= 0;
				_si.periodGlogLinksActivated						= 0;
				_si.periodPublicUploadsStarted						= 0;
				_si.periodPublicUploadsCompleted					= 0;
				_si.periodPublicUploadsThumbnailErrors				= 0;
				_si.periodPublicUploadsTranscodeErrors				= 0;
				_si.periodPublicUploadsUploadingErrors				= 0;
			}
		}

		private void Load() {
			//
			// IMPLEMENTATION NOTE: the approach to reporting stats in a reliable way is to
			// save a session.xml file when created that records the session start time and
			// then periodic session checkpoints to that same file.
			//
			// NOTE: globals start with "G" for "global" while instance members start with
			// "_".  Up until "// PER-PROCESS" statistics are per-session.  After that they
			// are per-period (where a period, e.g. 24 hours, starts when the session
			// starts).  At the end of the period, which may be multiple sessions, the stats
			// are reported and a new period is begun.
			//

			lock (this) {
				// With reporting off Load touches no files and starts no timer, so the counters
				// only accumulate in memory.
				if (_hs.ReportStats) {
					//
					// PER-SESSION: CAPTURED WHEN THE CURRENT SESSION STARTED
					//

					DateTime Gs1ServerTime							= _hs.ConnectionManager.ServerTime;
					// Milliseconds since system start, cast to uint; SaveSession compares each
					// later reading with the previous one to spot wraparound.
					uint Gs1Ms										= (uint) Environment.TickCount;
					DateTime Gs1LocalTime							= DateTime.Now;

					//
					// PER-SESSION: LOAD PREVIOUS SESSION AND REPORT
					//

					string sessionFileName							= _hs.SessionFileName;
					// The session file describes the previous run as its last checkpoint or Close
					// left it.
					if (File.Exists(sessionFileName)) {
						try {
							XmlDocument doc							= new XmlDocument();
							DateTime Gs0Time						= new DateTime();

							doc.Load(sessionFileName);

							DateTime Gs0ServerTime					= new DateTime();
							uint Gs0Ms								= 0;
							uint Gs0LastMs							= 0;
							int Gs0Overflows						= 0;
							bool Gs0Closed							= false;

							XmlUtils.Read(doc.DocumentElement, "start-time", out Gs0Time);
							XmlUtils.Read(doc.DocumentElement, "start-ms", out Gs0Ms);
							XmlUtils.Read(doc.DocumentElement, "last-ms", out Gs0LastMs);
							XmlUtils.Read(doc.DocumentElement, "overflows", out Gs0Overflows);
							XmlUtils.Read(doc.DocumentElement, "closed", out Gs0Closed);
							
							// Rebuilds the previous session's end time as start-time + (last-ms −
							// start-ms) + overflows × 2,147,483 s. Example: start-ms 1,000,
							// last-ms 61,000 and no overflows give start-time plus 60 seconds.
							Gs0ServerTime							= Gs0Time;
							Gs0ServerTime							= Gs0ServerTime.AddMilliseconds((double) Gs0LastMs);
							Gs0ServerTime							= Gs0ServerTime.AddSeconds((double) (Gs0Overflows * 2147483));
							Gs0ServerTime							= Gs0ServerTime.AddMilliseconds((double) -Gs0Ms);

							// The third argument is true when the previous run never wrote
							// closed=true, that is when it ended without Close.
							_hs.ConnectionManager.ReportSession(Gs0Time, Gs0ServerTime, !Gs0Closed);
							
							// The delete runs only after the report succeeds; a failure while
							// reading or reporting is swallowed and the file stays, to be
							// overwritten by the first checkpoint.
							File.Delete(sessionFileName);
						}
						catch (Exception) {
						}
					}

					//
					// PER-PROCESS: MODIFIED WITH EACH SESSION CHECKPOINT
					//

					_sessionStartTime								= Gs1ServerTime;
					// Start and last tick count begin equal, so the first checkpoint counts an
					// overflow only if the counter really wrapped.
					_sessionStartMs									= Gs1Ms;
					_sessionLastMs									= Gs1Ms;
					_sessionOverflows								= 0;

					//
					// PER-PROCESS: INITIALIZED TO CURRENT PERIOD START
					//

					InitPeriod(Gs1ServerTime, Gs1LocalTime);

					//
					// PER-PERIOD: LOAD LATEST PERIOD AND REPORT IF PAST END OF PERIOD
					//

					string statsFileName							= _hs.StatsFileName;
					// A fresh period starting now is already in place; the stored period below is
					// either reported and dropped, or resumed in its place.
					if (File.Exists(statsFileName)) {
						try {
							XmlDocument doc							= new XmlDocument();
							DateTime Gp1LocalTime					= new DateTime();
							DateTime Gp1ServerTime					= new DateTime();
							int value								= 0;

							doc.Load(statsFileName);

							// Counters go into a separate StatsInfo so the live _si is replaced
							// only when the stored period is resumed.
							StatsInfo si							= new StatsInfo();

							bool Gp0Closed							= false;
							bool Gp0PeriodCrashed					= false;
							XmlUtils.Read(doc.DocumentElement, "period-local-start-time", out Gp1LocalTime);
							XmlUtils.Read(doc.DocumentElement, "period-server-start-time", out Gp1ServerTime);
							XmlUtils.Read(doc.DocumentElement, "closed", out Gp0Closed);
							XmlUtils.Read(doc.DocumentElement, "period-crashed", out Gp0PeriodCrashed);

							// Each key must match the one SaveStats writes exactly, including
							// period-nat-punch-connections for the P2P count and the underscore in
							// period_public-uploads-completed. When Read returns false the counter
							// keeps the value the new StatsInfo gave it.
							if (XmlUtils.Read(doc.DocumentElement, "period-new-shared-items", out value)) si.periodNewSharedItems					= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-new-unshared-items", out value)) si.periodNewUnsharedItems				= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-downloads-started", out value)) si.periodDownloadsStarted				= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-down-streams", out value)) si.periodDownStreams							= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-instant-messages-sent", out value)) si.periodInstantMessagesSent			= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-searches-requested", out value)) si.periodSearchesRequested				= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-keyword-searches-requested", out value)) si.periodKeywordSearchesRequested	= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-glog-entries-posted", out value)) si.periodGlogEntriesPosted			= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-folders-browsed", out value)) si.periodFoldersBrowsed					= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-glog-links-activated", out value)) si.periodGlogLinksActivated			= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-peak-up-bps", out value)) si.periodPeakUpBps								= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-peak-down-bps", out value)) si.periodPeakDownBps							= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-gurls-handled", out value)) si.periodGurlsHandled						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-potential-ads-served", out value)) si.periodPotentialAdsServed			= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-all-video-groovies-created", out value)) si.periodAllVideoGrooviesCreated	= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-all-picture-groovies-created", out value)) si.periodAllPictureGrooviesCreated= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-mixed-groovies-created", out value)) si.periodMixedGrooviesCreated			= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-publicly-shared-groovies-created", out value)) si.periodPubliclySharedGrooviesCreated = value;
							if (XmlUtils.Read(doc.DocumentElement, "period-privately-shared-groovies-created", out value)) si.periodPrivatelySharedGrooviesCreated = value;
							if (XmlUtils.Read(doc.DocumentElement, "period-camera-imports", out value)) si.periodCameraImports						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-adobepa-imports", out value)) si.periodAdobePAImports					= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-private-downloads-started", out value)) si.periodPrivateDownloadsStarted	= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-public-downloads-started", out value)) si.periodPublicDownloadsStarted					= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-lan-connections", out value)) si.periodLanConnections							= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-nat-punch-connections", out value)) si.periodP2PConnections						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-direct-connections", out value)) si.periodDirectConnections						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-none-connections", out value)) si.periodNoneConnections						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-full-connections", out value)) si.periodFullConnections						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-reverse-connections", out value)) si.periodReverseConnections						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-public-uploads-started", out value)) si.periodPublicUploadsStarted						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period_public-uploads-completed", out value)) si.periodPublicUploadsCompleted						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-public-uploads-thumbnail-errors", out value)) si.periodPublicUploadsThumbnailErrors						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-public-uploads-transcode-errors", out value)) si.periodPublicUploadsTranscodeErrors						= value;
							if (XmlUtils.Read(doc.DocumentElement, "period-public-uploads-uploading-errors", out value)) si.periodPublicUploadsUploadingErrors						= value;

							//
							// IMPLEMENTATION NOTE: Since setting the period-crashed flag to true just below
							// here simply ensures both that next period Gp0Closed is reported and the latest
							// stats are saved with _fPeriodCrashed the same way, there is no need to
							// actually save the updated stats here.
							//

							if (!Gp0Closed) {
								// The flag then rides along: it is reported at once, or kept in
								// _fPeriodCrashed and rewritten by every checkpoint until the
								// period ends.
								Gp0PeriodCrashed					= true;
							}

							//
							// PER-PERIOD: REPORT IF BEYOND 24 HOURS SINCE LAST STATS
							//

							if (Gs1LocalTime >= Gp1LocalTime.AddMinutes(_periodMinutes)) {
								// Reporting deletes the stats file, and the fresh period set up by
								// InitPeriod stays current.
								ReportStats(Gp1ServerTime, Gp0PeriodCrashed, si);
							}
							else {
								// Resuming keeps the original start times, so the period still
								// ends at its first start plus _periodMinutes, however many runs
								// it spans.
								_statsLocalStartTime				= Gp1LocalTime;
								_statsServerStartTime				= Gp1ServerTime;
								_fPeriodCrashed						= Gp0PeriodCrashed;
								_si									= si;

								//
								// IMPLEMENTATION NOTES: Since we just loaded the previous period we don't
								// bother updating it since we're going to start overwriting it every
								// checkpoint.  The only reason to update the previous period is to
								// determine whether a period crash occurred and if so to start over with a
								// reset period.  But since we just loaded the existing previous period
								// without a reset, and we now captured the period crashed setting, the
								// normal checkpointing will handle that properly.  Hence there is no need
								// to save the previous period here.
								//
							}
						}
						catch (Exception) {
						}
					}

					// A due time of zero makes the first checkpoint run at once, overwriting both
					// files with this run's session and period. The callback runs on a thread-pool
					// thread and waits for the lock Load still holds.
					TimerCallback checkpointTimerCallback = new TimerCallback(OnCheckpointTimer);
					_checkpointTimer = new System.Threading.Timer(checkpointTimerCallback, null, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_checkpointIntervalSeconds));
				}
			}
		}

		/// <summary>
		/// Writes the session file that Load reads on the next start. A tick count lower than the
		/// previous one means the counter wrapped, so one overflow is counted; this needs at least
		/// one call per wrap, which the checkpoint interval gives.
		/// </summary>
		private void SaveSession(bool fClosed) {
			XmlDocument doc										= new XmlDocument();
			XmlElement root										= doc.CreateElement("session");
			uint ms												= (uint) Environment.TickCount;

			if (ms < _sessionLastMs)
				_sessionOverflows++;

			_sessionLastMs										= ms;

			root.SetAttribute("start-time", _sessionStartTime.ToString());
			root.SetAttribute("start-ms", _sessionStartMs.ToString());
			root.SetAttribute("last-ms", _sessionLastMs.ToString());
			root.SetAttribute("overflows", _sessionOverflows.ToString());

			// closed is false at every checkpoint and true only from Close.
			root.SetAttribute("closed", fClosed.ToString());

			doc.AppendChild(root);

			doc.Save(_hs.SessionFileName);
		}

		/// <summary>
		/// Writes the running period's start times, flags and counters to the stats file under the
		/// keys Load reads back.
		/// </summary>
		private void SaveStats(bool fClosed) {
			XmlDocument doc										= new XmlDocument();
			XmlElement root										= doc.CreateElement("stats");

			root.SetAttribute("period-local-start-time", _statsLocalStartTime.ToString());
			root.SetAttribute("period-server-start-time", _statsServerStartTime.ToString());
			root.SetAttribute("closed", fClosed.ToString());
			// Saved so that a period marked crashed stays marked through later clean checkpoints
			// until it is reported.
			root.SetAttribute("period-crashed", _fPeriodCrashed.ToString());
			root.SetAttribute("period-new-shared-items", _si.periodNewSharedItems.ToString());
			root.SetAttribute("period-new-unshared-items", _si.periodNewUnsharedItems.ToString());
			root.SetAttribute("period-downloads-started", _si.periodDownloadsStarted.ToString());
			root.SetAttribute("period-down-streams", _si.periodDownStreams.ToString());
			root.SetAttribute("period-instant-messages-sent", _si.periodInstantMessagesSent.ToString());
			root.SetAttribute("period-searches-requested", _si.periodSearchesRequested.ToString());
			root.SetAttribute("period-keyword-searches-requested", _si.periodKeywordSearchesRequested.ToString());
			root.SetAttribute("period-glog-entries-posted", _si.periodGlogEntriesPosted.ToString());
			root.SetAttribute("period-folders-browsed", _si.periodFoldersBrowsed.ToString());
			root.SetAttribute("period-glog-links-activated", _si.periodGlogLinksActivated.ToString());
			root.SetAttribute("period-peak-up-bps", _si.periodPeakUpBps.ToString());
			root.SetAttribute("period-peak-down-bps", _si.periodPeakDownBps.ToString());
			root.SetAttribute("period-gurls-handled", _si.periodGurlsHandled.ToString());
			root.SetAttribute("period-potential-ads-served", _si.periodPotentialAdsServed.ToString());
			root.SetAttribute("period-all-video-groovies-created", _si.periodAllVideoGrooviesCreated.ToString());
			root.SetAttribute("period-all-picture-groovies-created", _si.periodAllPictureGrooviesCreated.ToString());
			root.SetAttribute("period-mixed-groovies-created", _si.periodMixedGrooviesCreated.ToString());
			root.SetAttribute("period-publicly-shared-groovies-created", _si.periodPubliclySharedGrooviesCreated.ToString());
			root.SetAttribute("period-privately-shared-groovies-created", _si.periodPrivatelySharedGrooviesCreated.ToString());
			root.SetAttribute("period-camera-imports", _si.periodCameraImports.ToString());
			root.SetAttribute("period-adobepa-imports", _si.periodAdobePAImports.ToString());
			root.SetAttribute("period-private-downloads-started", _si.periodPrivateDownloadsStarted.ToString());
			root.SetAttribute("period-public-downloads-started", _si.periodPublicDownloadsStarted.ToString());
			root.SetAttribute("period-lan-connections", _si.periodLanConnections.ToString());
			root.SetAttribute("period-nat-punch-connections", _si.periodP2PConnections.ToString());
			root.SetAttribute("period-direct-connections", _si.periodDirectConnections.ToString());
			root.SetAttribute("period-none-connections", _si.periodNoneConnections.ToString());
			root.SetAttribute("period-full-connections", _si.periodFullConnections.ToString());
			root.SetAttribute("period-reverse-connections", _si.periodReverseConnections.ToString());
			root.SetAttribute("period-public-uploads-started", _si.periodPublicUploadsStarted.ToString());
			root.SetAttribute("period_public-uploads-completed", _si.periodPublicUploadsCompleted.ToString());
			root.SetAttribute("period-public-uploads-thumbnail-errors", _si.periodPublicUploadsThumbnailErrors.ToString());
			root.SetAttribute("period-public-uploads-transcode-errors", _si.periodPublicUploadsTranscodeErrors.ToString());
			root.SetAttribute("period-public-uploads-uploading-errors", _si.periodPublicUploadsUploadingErrors.ToString());

			doc.AppendChild(root);

			doc.Save(_hs.StatsFileName);
		}

		/// <summary>
		/// Holding the lock for the whole checkpoint keeps increments from landing between the
		/// report and the reset, or between the reset and the save.
		/// </summary>
		private void OnCheckpointTimer(object nothing) {
			lock (this) {
				if (_hs.ReportStats) {
					//
					// PER-PERIOD: REPORT IF BEYOND 24 HOURS SINCE LAST STATS
					//

					if (DateTime.Now >= _statsLocalStartTime.AddMinutes(_periodMinutes)) {
						StatsInfo si							= _si;
						// A report that fails (the users service out of reach) leaves the period
						// running, and a later checkpoint reports it.
						try {
							ReportStats(_statsServerStartTime, _fPeriodCrashed, si);
							// The new period starts at the server's current time for reporting and
							// the local time for expiry; it starts only if the report did not
							// throw.
							InitPeriod(_hs.ConnectionManager.ServerTime, DateTime.Now);
						}
						catch (Exception) {
						}
					}

					//
					// CHECKPOINT: SAVE CURRENT SESSION TO PREVIOUS SESSION AND START NEW SESSION
					//

					SaveSession(false);

					//
					// CHECKPOINT: SAVE CURRENT PERIOD TO PREVIOUS PERIOD AND RESET CURRENT PERIOD
					//

					SaveStats(false);
				}
			}
		}

		#endregion
	}
}
