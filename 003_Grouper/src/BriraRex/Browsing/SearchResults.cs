/*
 * Search result sinks that take items from one or more result streams and react as those streams
 * open and close. AggregatedSearchResults counts the open streams, skipping the stream of one
 * ignored user/group pair, and raises started and stopped events when the count leaves or returns
 * to zero. SearchResults gathers items into a browsable folder and sends refresh notices to the
 * browse manager. ListenSearchResults buffers items and hands them to the media player when the
 * last stream closes. DownloadSearchResults shows a waiting popup, starts each download as its
 * item arrives, and reports when nothing was found. The stream counter relies on each AddStream
 * being matched by a RemoveStream for the same user and group.
 */
using System;
using System.Collections;
using System.Xml;

using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using static Grouper.CustomControls.GMediaPlayer;
using Grouper.Network;
using Grouper.WebClientUtils;
using Grouper.WebServiceClientUtils;
using Grouper.Sharing;

namespace BriraRex.Browsing
{
	public abstract class AggregatedSearchResults : BaseSearchResults
	{
		/// <summary>
		/// Stream and results of this user/group pair are excluded; Ignore needs both to match.
		/// </summary>
		private User _userIgnore;
		private Group _groupIgnore;
		
		public AggregatedSearchResults(ISearchQuery query, User userIgnore, Group groupIgnore) : base(query)
		{
			_userIgnore = userIgnore;
			_groupIgnore = groupIgnore;
		}
		private OnSearchStartedDelegate _onSearchStarted;
		public event OnSearchStartedDelegate OnSearchStarted {
			add {
				// Adding and removing handlers lock this instance, the same lock the derived
				// result methods take.
				lock (this) {
					_onSearchStarted += value;
				}
			}
			remove {
				lock (this) {
					_onSearchStarted -= value;
				}
			}
		}
		private OnSearchStoppedDelegate _onSearchStopped;
		public event OnSearchStoppedDelegate OnSearchStopped {
			add {
				lock (this) {
					_onSearchStopped += value;
				}
			}
			remove {
				lock (this) {
					_onSearchStopped -= value;
				}
			}
		}
		
		/// <summary>
		/// Number of open, non-ignored streams; zero means no search is running.
		/// </summary>
		private int _cStreams = 0;
		
		public override bool AddStream(User user, Group group)
		{
			// This runs before the Ignore check, so an ignored stream arriving while the count is
			// zero also raises the started event.
			if (_cStreams == 0 && _onSearchStarted != null) _onSearchStarted();
			
			if (Ignore(user, group))
				return false;
			
			_cStreams++;
			
			return true;
		}
		
		public override bool RemoveStream(User user, Group group)
		{
			if (Ignore(user, group))
				return false;
			
			_cStreams--;
			if (_cStreams == 0 && _onSearchStopped != null) _onSearchStopped();
			
			// True only when this call closed the last stream: a count going from 2 to 1 returns
			// false, and from 1 to 0 returns true.
			return _cStreams == 0;
		}
		
		public bool Ignore(User user, Group group)
		{
			return (user == _userIgnore && group == _groupIgnore);
		}
	}
	
	public class SearchResults : AggregatedSearchResults, IBrowseFolder, IBrowseItem, ISearchResults
	{
		private String _strName;
		public SearchResults(ISearchQuery query, String strName, User userIgnore, Group groupIgnore) : base(query, userIgnore, groupIgnore)
		{
			_strName = strName;
		}
		
		const int UPDATE_LAG = 10;
		
		public override bool AddStream(User user, Group group)
		{
			if (!base.AddStream(user, group))
				return false;
			
			// Only streams the base class counted raise the refresh notice.
			App.AppInstance.BrowseManager.FireRefreshStarting(this);
			return true;
		}
		
		public override bool RemoveStream(User user, Group group)
		{
			bool f = base.RemoveStream(user, group);
			// The update and complete notices are sent only once the last counted stream has
			// closed.
			if (f) {
				App.AppInstance.BrowseManager.FireUpdateFolder(this, false, false);
				App.AppInstance.BrowseManager.FireRefreshComplete(this);
			}
			return f;
		}
		
		private int _nUpdateLag = 0;
		public override void AddResult(IBrowseItem file) {
			// Results that arrive after Stop or OnStopBrowsing are refused with an exception.
			if (_fStopped) throw new Exception("search closed");

			int nLag;

			lock(this) {
				// Keyed by item ID, so a result with a duplicate ID replaces the earlier one.
				_mapChildren[file.ID] = file;
				// The counter starts at 0, so the first result drops it to -1, which resets it to
				// 10 and fires an update. The next ten results only count down, and the one after
				// them fires again, giving one update every 11 results.
				nLag = --_nUpdateLag;
				if (nLag < 0)
				{
					_nUpdateLag = UPDATE_LAG;
				}
			}

			// The update is raised after the lock has been released.
			if (nLag < 0)
				App.AppInstance.BrowseManager.FireUpdateFolder(this, false, false);
		}

		public override String ToString() { return Name; }
		
		// IBrowseFolder/IBrowseItem Members
		public bool IsWriteable { get { return false; } }
		public int FavoriteRank { get { return 0; } }
		public String Description { get { return null; } }
		public bool CanHaveDescription { get { return false; } }
		public bool CanHaveFavorite { get { return false; } }
		public virtual IBrowseMembership MyMembership { get { return null; } }
		/// <summary>
		/// Returns the hashtable's own Values collection rather than a snapshot.
		/// </summary>
		public ICollection Children { get { return _mapChildren.Values; } }
		public bool BeginRefresh() { return false; }
		public bool OnStopBrowsing() { _fStopped = true; return false; }
		public void Stop() { _fStopped = true; }
		/// <summary>
		/// Does a linear scan, converting each key to ItemLID before comparing it with id.
		/// </summary>
		public bool HasChild(ItemLID id) { lock (this) foreach (ItemUID uid in _mapChildren.Keys) if ((ItemLID)uid == id) return true; return false; }
		
		protected Hashtable _mapChildren = new Hashtable();

		// IBrowseItem Members
		public ItemUID ID { get { return ItemUID.Invalid; } }
		public String DefaultSearchText { get { return ""; } }
		public void StartSearch(ISearchResults results) {}
		public bool Searchable { get { return false; } }
		public bool Activate(string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone) { return false; }
		
		/// <summary>
		/// Retrieve the name of this results object.
		/// </summary>
		public String Name
		{
			get
			{
				return "Results for query: " + _strName;
			}
		}

		public IBrowseFolder ParentFolder { get { return null; } }
		public String SharedPath { get { return null; } }
		public String FormatProperty(ItemProperties prop) { return null; }
		public bool HasProperty(ItemProperties prop) { return false; }
		public Object GetProperty(ItemProperties prop) { return null; }
		public int CompareProperty(IBrowseItem other, ItemProperties prop) { return 0; }
		public bool IsDescendantOf(IBrowseFolder folder) { return false; }

		public DateTime DateShared { get { return new DateTime(); } }
		public DateTime DateModified { get { return new DateTime(); } }
		public DateTime DateCreated { get { return new DateTime(); } }


		private bool _fStopped = false;
		public bool Downloadable { get { return false; } }
		public User Owner { get { return null; } }
		public Group Group { get { return null; } }

		public XmlElement ToXml(XmlDocument doc, int cLevels) { return null; }
		public virtual XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot) { return null; }
		public String XmlName { get { return null; } }
		public String GURL { get { return null; } }
	}
	
	public class ListenSearchResults : AggregatedSearchResults
	{
		/// <summary>
		/// Buffered results, handed to the player and cleared when the last counted stream closes.
		/// </summary>
		private Set _setChildren = new Set();
		private bool _randomize = false;
		private bool _fPlayed = false;
		
		public ListenSearchResults(ISearchQuery query, User userIgnore, Group groupIgnore, bool randomize) : base(query, userIgnore, groupIgnore)
		{
			_randomize = randomize;
			// The player is marked busy from construction onward, even before any stream opens.
			MediaPlayer.SetPlayerBusy(true);
		}


		public override string GUrlResultType 
		{
			get 
			{
				// Returns r when randomizing and l otherwise.
				if(_randomize)
					return "r";
				return "l";
			}
		}


		public override bool AddStream(User user, Group group)
		{
            if (!base.AddStream(user, group)) return false;
            MediaPlayer.SetPlayerBusy(true);
			return true;
		}
		
		public override bool RemoveStream(User user, Group group)
		{
			// Only the closing of the last counted stream gets past this check.
			if (!base.RemoveStream(user, group))
				return false;

            MediaPlayer.SetPlayerBusy(false);
			
			if (_setChildren.Count > 0) {
				lock (this) {
					// When randomizing, the set goes through Utils.Randomize before it is handed
					// over.
					ICollection mi = (_randomize) ? Grouper.WebServiceClientUtils.Utils.Randomize(_setChildren) : _setChildren;
					// !_fPlayed is true only for the first batch this instance hands over; every
					// later batch passes false.
					MediaPlayer.AddMusicItems(mi, !_fPlayed, /*_fAdd*/true, /*fQuiet*/true);
					_fPlayed = true;
					_setChildren.Clear();
				}
			}
			
			return true;
		}
		
		public override void AddResult(IBrowseItem file)
		{
			lock (this) {
				// Items owned by the ignored user/group pair are dropped.
				if (!Ignore(file.Owner, file.Group)) {
                   
					_setChildren.Add(file);
				}
			}
		}
	}

	public class DownloadSearchResults : BaseSearchResults
	{
		private IBrowseFolder _folder;
		private String _strLocalRoot;
		
		public DownloadSearchResults(ISearchQuery query, String strLocalRoot, IBrowseFolder folder) : base(query)
		{
			_strLocalRoot = strLocalRoot;
			_folder = folder;
			// The waiting popup is queued at construction, and its text is refreshed through
			// UpdateText with the running count.
			pr = new PopupRequest("Searching the folder for files to download.\n\nPlease Wait."
					, true);
			pr.Priority = 1073741823;
			pr.Timeout = 10000;
			pr.OnPopupCancelled += new PopupRequest.PopupCancelledDelegate(this.OnPopupCancelled);
			pr.UpdateText += new PopupRequest.UpdateTextDelegate(this.UpdateText);

			PopupFormManager.Singleton.QueuePopup(pr, PopupFlags.None);
		}

		private Set _setChildren = new Set();
		private bool _asked = false;
		private bool _downloaded = false;
		private PopupRequest pr = null;
		private bool _cancelled = false;
		public override bool AddStream(User user, Group group)
		{
			// Streams are neither counted nor filtered here.
			return true;
		}
		
		public override bool RemoveStream(User user, Group group)
		{
			// Closes the waiting popup on the first RemoveStream; later calls find pr null and
			// skip this step.
			if (pr != null) {
				PopupFormManager.Singleton.CancelPopup(pr);
				pr = null;
			}

			if (!_cancelled) {
				// The message shows only when nothing has been downloaded and nothing is buffered.
				// Because AddResult transfers each item as it arrives, _downloaded is what
				// normally decides this.
				if (!_asked && !_downloaded && _setChildren.Count == 0) {
						EWM.MessageBox("There are no new files to download in this directory."
							, "Download Results"
							, System.Windows.Forms.MessageBoxButtons.OK
							, System.Windows.Forms.MessageBoxIcon.Information);
				} else {
					this.Transfer();
				}
			}
			
			return true;
		}

		/// <summary>
		/// Activates each buffered item with a plain name. When _folder is set, the item is placed
		/// under a relative path running from _folder's name down to the item's name.
		/// </summary>
		private void Transfer()
		{
			lock (this) {
				if (_setChildren.Count > 0) {
					bool fAdd = false;
					_downloaded = true;
					foreach (IBrowseItem file in _setChildren) {
						String strRelativePath = null;
						if (!IsPlainName(file.Name))
							continue;
						if (_folder != null) {
							ArrayList a = new ArrayList();
							bool fPlain = true;
							// Walks parents from the file up toward _folder, collecting names leaf
							// first. The walk stops at null if the file is not under _folder.
							for(IBrowseItem item = file; item != _folder && item != null; item = item.ParentFolder) {
								if (!IsPlainName(item.Name))
									fPlain = false;
								a.Add(item.Name);
							}
							
							if (!IsPlainName(_folder.Name))
								fPlain = false;
							a.Add(_folder.Name);

							// Any unplain name on the path skips the whole file.
							if (!fPlain)
								continue;
					
							System.Text.StringBuilder builder = new System.Text.StringBuilder();
							// For song.mp3 in Album under folder Music, a is [song.mp3, Album,
							// Music], and reversing it gives Music\Album\song.mp3.
							for(int i = a.Count - 1; i >= 0; i--)
							{
								if(builder.Length > 0)
									builder.Append("\\");
								builder.Append(a[i]);
							}

							strRelativePath = builder.ToString();
							
						}
						// fAdd records whether any activation returned true.
						fAdd |= (file as RemoteFile).Activate(_strLocalRoot, strRelativePath, false, /*_fPlay*/false);
					}
					_setChildren.Clear();
					
					if (fAdd) {
						// The download list is persisted once per batch, and only when something
						// was added.
						App.AppInstance.CurrentUserSetting.Downloads.Persist();
					}

				}
			}
		}
		private static bool IsPlainName(String name)
		{
			// Null or empty counts as plain. Names made only of dots and spaces, such as "..", are
			// rejected, as is any name containing \, / or :.
			if (name == null || name.Length == 0)
				return true;
			if (name.TrimEnd('.', ' ').Length == 0)
				return false;
			return name.IndexOfAny(new char[] { '\\', '/', ':' }) < 0;
		}

		/// <summary>
		/// Counts the downloadable items received; UpdateText shows this number in the popup.
		/// </summary>
		private volatile int _count = 0;
		public override void AddResult(IBrowseItem item)
		{
			lock (this) {
				// Once the popup has been cancelled, further results throw.
				if (_cancelled) throw new Exception("search closed");
				if (item.Downloadable) {
					_setChildren.Add(item);
					_count++;
					Transfer();
				}
			}
		}

		void OnPopupCancelled() 
		{
			lock (this) {
				// Setting _cancelled also makes RemoveStream skip both the no-files message and
				// the transfer.
				_cancelled = true;
				PopupFormManager.Singleton.CancelPopup(pr);
				pr = null;
			}
		}

		string UpdateText()
		{
			return "Found " + _count.ToString() + " files to download.\n\nPlease Wait.";
		}
	}
}
