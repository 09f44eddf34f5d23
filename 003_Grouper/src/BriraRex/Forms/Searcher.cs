/*
 * Dialog that finds folders holding files of a chosen category under one or more locations and
 * shares the selected files into a group. OnLoad fills the location list, the file categories and
 * the group choices. OnSearchClicked packs the roots, extensions and options into a
 * SearchParameterBlock and starts ThreadProc on a background thread. That thread reports each
 * searched folder, each matching ResultsFolder and completion through the block's events, and the
 * handlers marshal onto the UI thread to add SearchResultsPanel rows to resultsPanel. Those rows
 * are the shared state that the count labels, the share button and AutoShare all walk. The spb
 * field is non-null only between starting a search and SearchCompleteInternal.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using Grouper.CustomControls;
using Grouper.Network;
using BriraRex.Core;
using BriraRex.Controls.UI2;
using static BriraRex.Utils.FileImagesManager;

namespace BriraRex.Forms
{
	/// <summary>
	/// Relies on members from GenericForm (closeButton, captionPanel, buttonHolder, Resizable) that
	/// the layout and sizing code below set directly.
	/// </summary>
	public class Searcher : GenericForm
	{
		#region -- DLL Imports --
		[DllImport("user32.dll")]
		public static extern bool DestroyIcon(IntPtr handle);
		#endregion

		#region -- UI Variables --
		/// <summary>
		/// Return codes of the kernel32 GetDriveType call imported below, one constant per drive
		/// kind it reports.
		/// </summary>
		private const uint DRIVE_UNKNOWN = 0;
		private const uint DRIVE_NO_ROOT_DIR = 1;
		private const uint DRIVE_REMOVABLE = 2;
		private const uint DRIVE_FIXED = 3;
		private const uint DRIVE_REMOTE = 4;
		private const uint DRIVE_CDROM = 5;
		private const uint DRIVE_RAMDISK = 6;

		[DllImport("kernel32.dll")]
		public static extern uint GetDriveType(string driveLetter);

		private BitmapButton cancelButton;
		private BitmapButton searchButton;
		private BitmapButton stopButton;
		private AutoCompleteTextBox searchPath;
		private Label label1;
		private Panel iconPanel;
		private Panel locationPanel;
		private BitmapButton locationDropDownButton;
		private Label label2;
		private Panel typePanel;
		private BitmapButton typeDropDown;
		private Panel typeIconPanel;
		private Label typeLabel;
		private FolderBrowserDialog folderBrowser;
		private Label locationTitle;
		private Label label3;
		private Label groupLabel;
		private BitmapButton groupDropDown;
		private Label groupNameLabel;
		private BitmapPanel groupImagePanel;
		private Panel groupPanel;
		private BusyControl busyControl;
		private Panel busyPanel;
		private Label resultsLabel;
		private Label selectedLabel;
		private BitmapButton shareButton;
		private LinkLabel advancedLabel;
		private BriraRex.Controls.UI2.GPanel resultsPanel;
		private BitmapPanel newGroupImage;
		private TextRegion folderName;
		private BitmapPanel num1, num2, num3;
		private Label classLabel;
		private BitmapButton includeNoneButton;
		private BitmapButton includeAllButton;
		#endregion

		/// <summary>
		/// The mode passed to the two-argument constructor; OnLoad uses it to choose the default
		/// location and file class.
		/// </summary>
		public SearchTypes SearchType { get { return searchType; } }
		public Group DefaultGroup { get { return defaultGroup; } }

		private RoundPanelBase roundPanelBase2;
		private RoundPanelBase roundPanelBase1;

		/// <summary>
		/// Read-only label laid over searchPath during a search so the path stays visible but
		/// cannot be edited; SearchCompleteInternal removes it.
		/// </summary>
		protected Label tempLabel = null;
		/// <summary>
		/// Parameter block of the running search, set in OnSearchClicked and cleared in
		/// SearchCompleteInternal; OnStopClicked and ProcessFolder read it.
		/// </summary>
		protected SearchParameterBlock spb = null;

		/// <summary>
		/// The file-list overlay and the row it was opened from; ExpandResults sets both,
		/// UnExpandFilesList drops esr, ClearSearch drops expandedResults.
		/// </summary>
		protected ExpandedSearchResults esr = null;
		protected SearchResultsPanel expandedResults = null;

		/// <summary>
		/// Maps each group menu item to its GroupItem; rebuilt every time the group menu drops
		/// down.
		/// </summary>
		protected Hashtable groupItemsHash = null;
		/// <summary>
		/// Entries of the group menu, indexed by groupProxyIndex; starts with the placeholder
		/// groupProxy and then one entry per group of the current user.
		/// </summary>
		protected ArrayList groupProxies = null;
		/// <summary>
		/// Placeholder entry with no Group behind it, standing for a group to be created at share
		/// time; SelectFileClass renames it after the class or removes it when a led group with
		/// that name exists.
		/// </summary>
		protected GroupItem groupProxy = null;

		/// <summary>
		/// Search categories indexed by fileClassIndex; the types menu keeps its items in the same
		/// order, so a custom class goes to index 0 in both.
		/// </summary>
		protected ArrayList fileClasses = null;

		/// <summary>
		/// Maps each canned location's menu item to its Location so LocationSelected can recover
		/// the entry from the sender.
		/// </summary>
		protected Hashtable locationMenuHash = null;
		protected SysImageList systemImageList = null;

		protected ContextMenu locationMenu = null;
		protected ContextMenu typesMenu = null;

		protected Font browseItemFont = null;
		protected Image browseImage = null;

		protected Font typeItemFont = null;
		protected Image typeImage = null;

		/// <summary>
		/// The class last built through FileTypeForm; typeItem_Click removes it before inserting a
		/// new one, so the list holds at most one custom class.
		/// </summary>
		protected FileClass customClass = null;

		protected ContextMenu groupMenu = null;
		protected Font newGroupItemFont = null;
		protected Image createGroupImage = null;

		/// <summary>
		/// Set by AutoShare once the target group is resolved, before any files are added.
		/// </summary>
		public Group lastShareGroup = null;

		/// <summary>
		/// Both are stored by the constructor and read only when OnLoad runs, so they must be set
		/// before the form is shown.
		/// </summary>
		protected SearchTypes searchType = SearchTypes.Default;
		protected Group defaultGroup = null;
		/// <summary>
		/// Background search thread; IsBackground is set so it does not keep the process alive
		/// after the form closes.
		/// </summary>
		protected Thread thread = null;

		/// <summary>
		/// Search options of the selected class; SelectFileClass replaces it with that class's
		/// searchOptions object, and the Advanced Options dialog is initialized from it.
		/// </summary>
		protected AdvancedSearchOptions aso = new AdvancedSearchOptions();


		/// <summary>
		/// Both stay -1 until SelectGroup or SelectFileClass runs; OnSearchClicked, AutoShare and
		/// GetShareGroup index their lists with them, so a selection must exist first.
		/// </summary>
		protected int groupProxyIndex = -1;
		protected int fileClassIndex = -1;

		/// <summary>
		/// Locations in the order OnLoad adds them; they are matched by title in
		/// GetCurrentSearchLocations and by title or path in OnLocationTextChanged.
		/// </summary>
		protected ArrayList cannedLocations = new ArrayList();
		/// <summary>
		/// System image list index painted in iconPanel; -1 paints no icon.
		/// </summary>
		protected int locationIconIndex = -1;

		/// <summary>
		/// Captions of the three owner-drawn menu items; the matching MeasureItem handlers size the
		/// items from these strings.
		/// </summary>
		protected string browseText = "Browse for folder ...";
		protected string typeText = "Customize Search Type ...";
		protected string newGroupText = "Create New Group ...";

		/// <summary>
		/// InitializeComponent leaves Resizable true, so AccomodateResults(false) hides the results
		/// and fixes the form at 547x393 until the first search.
		/// </summary>
		public Searcher()
		{
			InitializeComponent();
			Icon = App.AppInstance.Icon;

			ModalTracker.Singleton.AddForm(this);

			AccomodateResults(false);
			SetShareButtonState(false);
		}

		/// <summary>
		/// Runs the default constructor first; the two values take effect when OnLoad reads them.
		/// </summary>
		public Searcher(SearchTypes st, Group dg) : this()
		{
			searchType = st;
			defaultGroup = dg;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The designer container is disposed only on an explicit Dispose, not from a
			// finalizer.
			if(disposing) if(components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;

		#region -- Searching --
		/// <summary>
		/// Body of the search thread; it fetches the parameter block OnSearchClicked registered for
		/// it and walks every root breadth-first.
		/// </summary>
		private void ThreadProc()
		{
			SearchParameterBlock spb = ThreadParameterBlock.GetParameterBlock() as SearchParameterBlock;

			try
			{
				// Releases the UI thread waiting in OnSearchClicked; it must come before any
				// folder work, or the UI stays blocked for the whole search.
				spb.AutoResetEvent.Set();

				// Each root is queued only if the options accept it; a rejected root yields no
				// results and none of its subfolders are visited.
				foreach(string s in spb.Roots)
				{
					ArrayList folders = new ArrayList();
					if(aso.MatchFolder(s)) folders.Add(s);

					// folders works as a FIFO queue: the head is removed and its accepted
					// subfolders are appended, so shallower folders are searched first.
					while(folders.Count > 0)
					{
						// Stop is polled once per folder; returning here still runs the finally
						// block, so completion is reported.
						if(spb.Stop) return;

						string folder = folders[0] as string;
						folders.RemoveAt(0);
						// The folder is reported before scanning so folderName shows progress even
						// for folders that end up empty.
						spb.InvokeFolderSearched(folder);

						ResultsFolder rf = ProcessFolder(folder, spb.ExtensionPattern);
						if(rf != null) spb.InvokeFolderAdded(rf);

						// Listing an unreadable directory throws; swallowing it skips that subtree
						// and lets the rest of the queue continue.
						try
						{
							string[] subdirs = Directory.GetDirectories(folder);
							if(subdirs != null && subdirs.Length > 0)
							{
								foreach(string sub in subdirs)
								{
									try
									{
										// GetDirectories returns full paths, and Path.Combine
										// returns a rooted second argument unchanged, so path
										// equals sub.
										string path = System.IO.Path.Combine(folder, sub);
										// A subfolder the options reject is pruned together with
										// everything below it.
										if(aso.MatchFolder(path)) folders.Add(path);
									}
									catch{}
								}
							}
						}
						catch{}
					}
				}
			}
			catch{}
			finally
			{
				// Runs on stop, on normal end and on any exception, so the UI is always restored
				// through the completion handler.
				spb.InvokeSearchComplete();
			}
		}

		/// <summary>
		/// Returns a ResultsFolder holding the files that match both the extension pattern and the
		/// options, or null; options are read through the form's spb field. Example with
		/// NumberOfMinimumFiles 3: a folder with 10 files of which 2 match passes the first count
		/// check but fails the second and yields null.
		/// </summary>
		protected ResultsFolder ProcessFolder(string path, System.Text.RegularExpressions.Regex pattern)
		{
			try
			{
				if(!spb.Options.MatchFolder(path)) return null;

				string[] filenames = Directory.GetFiles(path, "*.*");

				// Checks the total file count first so folders that cannot reach the minimum are
				// never scanned.
				if(filenames.Length >= spb.Options.NumberOfMinimumFiles)
				{
					ResultsFolder folder = null;
					foreach(string s in filenames)
					{
						// Stop is also polled per file, so a large folder can be abandoned
						// mid-scan.
						if(spb.Stop) return null;
						if(pattern.IsMatch(s) && spb.Options.MatchFile(s))
						{
							// Created lazily so folders without a match allocate nothing.
							if(folder == null) folder = new ResultsFolder(path);
							folder.Files.Add(new ResultsFile(s));
						}
					}
					if(folder == null) return null;

					if(folder.Files.Count < spb.Options.NumberOfMinimumFiles) return null;
					return folder;
				}
				else return null;
			}
			catch
			{
				// Any IO failure, such as denied access, counts as no result for this folder.
				return null;
			}
		}
		#endregion

		#region -- Windows Generated Code --

		/// <summary>
		/// Builds the layout and wires the button, panel and menu events; it also sets Resizable
		/// true and makes cancelButton the form's CancelButton, which the constructor's
		/// AccomodateResults call depends on.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelButton = new BitmapButton();
			this.shareButton = new BitmapButton();
			this.searchButton = new BitmapButton();
			this.stopButton = new BitmapButton();
			this.searchPath = new Grouper.CustomControls.AutoCompleteTextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.iconPanel = new System.Windows.Forms.Panel();
			this.locationPanel = new System.Windows.Forms.Panel();
			this.locationDropDownButton = new BitmapButton();
			this.label2 = new System.Windows.Forms.Label();
			this.typePanel = new System.Windows.Forms.Panel();
			this.typeLabel = new System.Windows.Forms.Label();
			this.typeDropDown = new BitmapButton();
			this.typeIconPanel = new System.Windows.Forms.Panel();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.locationTitle = new System.Windows.Forms.Label();
			this.groupPanel = new System.Windows.Forms.Panel();
			this.groupImagePanel = new BitmapPanel();
			this.groupDropDown = new BitmapButton();
			this.groupLabel = new System.Windows.Forms.Label();
			this.newGroupImage = new Grouper.CustomControls.BitmapPanel();
			this.label3 = new System.Windows.Forms.Label();
			this.groupNameLabel = new System.Windows.Forms.Label();
			this.busyControl = new Grouper.CustomControls.BusyControl();
			this.busyPanel = new System.Windows.Forms.Panel();
			this.resultsLabel = new System.Windows.Forms.Label();
			this.selectedLabel = new System.Windows.Forms.Label();
			this.advancedLabel = new System.Windows.Forms.LinkLabel();
			this.resultsPanel = new BriraRex.Controls.UI2.GPanel();
			this.folderName = new Grouper.CustomControls.TextRegion();
			this.num1 = new Grouper.CustomControls.BitmapPanel();
			this.num2 = new Grouper.CustomControls.BitmapPanel();
			this.num3 = new Grouper.CustomControls.BitmapPanel();
			this.classLabel = new System.Windows.Forms.Label();
			this.includeNoneButton = new BitmapButton();
			this.includeAllButton = new BitmapButton();
			this.roundPanelBase2 = new RoundPanelBase();
			this.roundPanelBase1 = new RoundPanelBase();
			this.buttonHolder.SuspendLayout();
			this.locationPanel.SuspendLayout();
			this.typePanel.SuspendLayout();
			this.groupPanel.SuspendLayout();
			this.busyPanel.SuspendLayout();
			this.roundPanelBase2.SuspendLayout();
			this.roundPanelBase1.SuspendLayout();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(526, 4);
			this.closeButton.Name = "closeButton";
			// 
			// buttonHolder
			// 
			this.buttonHolder.Controls.Add(this.cancelButton);
			this.buttonHolder.Controls.Add(this.shareButton);
			this.buttonHolder.Location = new System.Drawing.Point(258, 596);
			this.buttonHolder.Name = "buttonHolder";
			// 
			// captionPanel
			// 
			this.captionPanel.Location = new System.Drawing.Point(321, 8);
			this.captionPanel.Name = "captionPanel";
			this.captionPanel.PictureID = "HdrSF.png";
			this.captionPanel.Size = new System.Drawing.Size(192, 32);
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.cancelButton.Location = new System.Drawing.Point(170, 3);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(82, 25);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Close";
			this.cancelButton.Text = "Close";
			// 
			// shareButton
			// 
			this.shareButton.BackColor = System.Drawing.Color.Transparent;
			this.shareButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.shareButton.Location = new System.Drawing.Point(86, 3);
			this.shareButton.Name = "shareButton";
			this.shareButton.Size = new System.Drawing.Size(82, 25);
			this.shareButton.TabIndex = 2;
			this.shareButton.Text = "Share";
			this.shareButton.TooltipText = "Share the currently selected files";
			this.shareButton.Text = "Share";
			this.shareButton.UserClicked += new System.EventHandler(this.OnShareFiles);
			// 
			// searchButton
			// 
			this.searchButton.BackColor = System.Drawing.Color.Transparent;
			this.searchButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.searchButton.Location = new System.Drawing.Point(5, 5);
			this.searchButton.Name = "searchButton";
			this.searchButton.PictureID = "DialogBtnSearch.png";
			this.searchButton.Size = new System.Drawing.Size(68, 25);
			this.searchButton.TabIndex = 258;
			this.searchButton.Text = "&Search Now";
			this.searchButton.Text = "&Search Now";
			this.searchButton.UserClicked += new System.EventHandler(this.OnSearchClicked);
			// 
			// stopButton
			// 
			this.stopButton.BackColor = System.Drawing.Color.Transparent;
			this.stopButton.Enabled = false;
			this.stopButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.stopButton.Location = new System.Drawing.Point(5, 5);
			this.stopButton.Name = "stopButton";
			this.stopButton.PictureID = "DialogBtnStop.png";
			this.stopButton.Size = new System.Drawing.Size(68, 25);
			this.stopButton.TabIndex = 261;
			this.stopButton.Text = "S&top";
			this.stopButton.Text = "S&top";
			this.stopButton.UserClicked += new System.EventHandler(this.OnStopClicked);
			// 
			// searchPath
			// 
			this.searchPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.searchPath.AutoCompleteFlags = Grouper.CustomControls.SHAutoCompleteFlags.SHACF_FILESYS_DIRS;
			this.searchPath.BackColor = System.Drawing.Color.White;
			this.searchPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.searchPath.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.searchPath.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(50)), ((System.Byte)(65)), ((System.Byte)(115)));
			this.searchPath.Location = new System.Drawing.Point(75, 12);
			this.searchPath.Name = "searchPath";
			this.searchPath.Size = new System.Drawing.Size(374, 14);
			this.searchPath.TabIndex = 267;
			this.searchPath.TextChanged += new System.EventHandler(this.OnLocationTextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(57, 137);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(57, 17);
			this.label1.TabIndex = 268;
			this.label1.Text = "Search in";
			// 
			// iconPanel
			// 
			this.iconPanel.BackColor = System.Drawing.Color.White;
			this.iconPanel.Location = new System.Drawing.Point(25, 2);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.Size = new System.Drawing.Size(32, 32);
			this.iconPanel.TabIndex = 269;
			this.iconPanel.Click += new System.EventHandler(this.OnDropDownLocations);
			this.iconPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaintIconPanel);
			// 
			// locationPanel
			// 
			this.locationPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.locationPanel.BackColor = System.Drawing.Color.White;
			this.locationPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.locationPanel.Controls.Add(this.locationDropDownButton);
			this.locationPanel.Controls.Add(this.searchPath);
			this.locationPanel.Controls.Add(this.iconPanel);
			this.locationPanel.Location = new System.Drawing.Point(35, 154);
			this.locationPanel.Name = "locationPanel";
			this.locationPanel.Size = new System.Drawing.Size(477, 38);
			this.locationPanel.TabIndex = 270;
			// 
			// locationDropDownButton
			// 
			this.locationDropDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.locationDropDownButton.BackColor = System.Drawing.Color.Transparent;
			this.locationDropDownButton.Location = new System.Drawing.Point(454, 11);
			this.locationDropDownButton.Name = "locationDropDownButton";
			this.locationDropDownButton.PictureID = "UbtnProfileArrow.png";
			this.locationDropDownButton.Size = new System.Drawing.Size(16, 16);
			this.locationDropDownButton.TabIndex = 270;
			this.locationDropDownButton.UserClicked += new System.EventHandler(this.OnDropDownLocations);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(57, 65);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(62, 17);
			this.label2.TabIndex = 271;
			this.label2.Text = "Search for";
			// 
			// typePanel
			// 
			this.typePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.typePanel.BackColor = System.Drawing.Color.White;
			this.typePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.typePanel.Controls.Add(this.typeLabel);
			this.typePanel.Controls.Add(this.typeDropDown);
			this.typePanel.Controls.Add(this.typeIconPanel);
			this.typePanel.Location = new System.Drawing.Point(35, 82);
			this.typePanel.Name = "typePanel";
			this.typePanel.Size = new System.Drawing.Size(477, 38);
			this.typePanel.TabIndex = 273;
			// 
			// typeLabel
			// 
			this.typeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.typeLabel.BackColor = System.Drawing.Color.White;
			this.typeLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.typeLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(50)), ((System.Byte)(65)), ((System.Byte)(115)));
			this.typeLabel.Location = new System.Drawing.Point(75, 12);
			this.typeLabel.Name = "typeLabel";
			this.typeLabel.Size = new System.Drawing.Size(374, 14);
			this.typeLabel.TabIndex = 271;
			this.typeLabel.Click += new System.EventHandler(this.OnDropDownFileClasses);
			// 
			// typeDropDown
			// 
			this.typeDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.typeDropDown.BackColor = System.Drawing.Color.Transparent;
			this.typeDropDown.Location = new System.Drawing.Point(454, 11);
			this.typeDropDown.Name = "typeDropDown";
			this.typeDropDown.PictureID = "UbtnProfileArrow.png";
			this.typeDropDown.Size = new System.Drawing.Size(16, 16);
			this.typeDropDown.TabIndex = 270;
			this.typeDropDown.UserClicked += new System.EventHandler(this.OnDropDownFileClasses);
			// 
			// typeIconPanel
			// 
			this.typeIconPanel.BackColor = System.Drawing.Color.White;
			this.typeIconPanel.Location = new System.Drawing.Point(25, 2);
			this.typeIconPanel.Name = "typeIconPanel";
			this.typeIconPanel.Size = new System.Drawing.Size(32, 32);
			this.typeIconPanel.TabIndex = 269;
			this.typeIconPanel.Click += new System.EventHandler(this.OnDropDownFileClasses);
			this.typeIconPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaintFileTypePanel);
			// 
			// folderBrowser
			// 
			this.folderBrowser.Description = "Select a folder in which to search";
			this.folderBrowser.ShowNewFolderButton = false;
			// 
			// locationTitle
			// 
			this.locationTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.locationTitle.BackColor = System.Drawing.Color.Transparent;
			this.locationTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.locationTitle.Location = new System.Drawing.Point(113, 137);
			this.locationTitle.Name = "locationTitle";
			this.locationTitle.Size = new System.Drawing.Size(394, 17);
			this.locationTitle.TabIndex = 274;
			this.locationTitle.Text = "My Computer";
			// 
			// groupPanel
			// 
			this.groupPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupPanel.BackColor = System.Drawing.Color.White;
			this.groupPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupPanel.Controls.Add(this.groupImagePanel);
			this.groupPanel.Controls.Add(this.groupDropDown);
			this.groupPanel.Controls.Add(this.groupLabel);
			this.groupPanel.Controls.Add(this.newGroupImage);
			this.groupPanel.Location = new System.Drawing.Point(35, 225);
			this.groupPanel.Name = "groupPanel";
			this.groupPanel.Size = new System.Drawing.Size(477, 38);
			this.groupPanel.TabIndex = 275;
			// 
			// groupImagePanel
			// 
			this.groupImagePanel.BackColor = System.Drawing.Color.White;
			this.groupImagePanel.DisabledOverlay = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(255)));
			this.groupImagePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Scaled;
			this.groupImagePanel.Location = new System.Drawing.Point(25, 2);
			this.groupImagePanel.Name = "groupImagePanel";
			this.groupImagePanel.Size = new System.Drawing.Size(32, 32);
			this.groupImagePanel.TabIndex = 274;
			this.groupImagePanel.UserClicked += new System.EventHandler(this.OnDropDownGroups);
			// 
			// groupDropDown
			// 
			this.groupDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupDropDown.BackColor = System.Drawing.Color.Transparent;
			this.groupDropDown.Location = new System.Drawing.Point(454, 11);
			this.groupDropDown.Name = "groupDropDown";
			this.groupDropDown.PictureID = "UbtnProfileArrow.png";
			this.groupDropDown.Size = new System.Drawing.Size(16, 16);
			this.groupDropDown.TabIndex = 273;
			this.groupDropDown.UserClicked += new System.EventHandler(this.OnDropDownGroups);
			// 
			// groupLabel
			// 
			this.groupLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupLabel.BackColor = System.Drawing.Color.White;
			this.groupLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.groupLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(50)), ((System.Byte)(65)), ((System.Byte)(115)));
			this.groupLabel.Location = new System.Drawing.Point(75, 11);
			this.groupLabel.Name = "groupLabel";
			this.groupLabel.Size = new System.Drawing.Size(342, 14);
			this.groupLabel.TabIndex = 272;
			this.groupLabel.Click += new System.EventHandler(this.OnDropDownGroups);
			// 
			// newGroupImage
			// 
			this.newGroupImage.BackColor = System.Drawing.Color.Transparent;
			this.newGroupImage.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.newGroupImage.Location = new System.Drawing.Point(427, 12);
			this.newGroupImage.Name = "newGroupImage";
			this.newGroupImage.PictureID = "EbtnViewNewContent.png";
			this.newGroupImage.Size = new System.Drawing.Size(23, 14);
			this.newGroupImage.TabIndex = 285;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Location = new System.Drawing.Point(57, 208);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(115, 17);
			this.label3.TabIndex = 276;
			this.label3.Text = "Share Files in group";
			// 
			// groupNameLabel
			// 
			this.groupNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupNameLabel.BackColor = System.Drawing.Color.Transparent;
			this.groupNameLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.groupNameLabel.Location = new System.Drawing.Point(171, 208);
			this.groupNameLabel.Name = "groupNameLabel";
			this.groupNameLabel.Size = new System.Drawing.Size(336, 17);
			this.groupNameLabel.TabIndex = 277;
			this.groupNameLabel.Text = "My Digital Media";
			// 
			// busyControl
			// 
			this.busyControl.Busy = false;
			this.busyControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.busyControl.Location = new System.Drawing.Point(0, 0);
			this.busyControl.Name = "busyControl";
			this.busyControl.Size = new System.Drawing.Size(316, 8);
			this.busyControl.TabIndex = 278;
			// 
			// busyPanel
			// 
			this.busyPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.busyPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.busyPanel.Controls.Add(this.busyControl);
			this.busyPanel.Location = new System.Drawing.Point(194, 289);
			this.busyPanel.Name = "busyPanel";
			this.busyPanel.Size = new System.Drawing.Size(318, 10);
			this.busyPanel.TabIndex = 279;
			this.busyPanel.Visible = false;
			// 
			// resultsLabel
			// 
			this.resultsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.resultsLabel.BackColor = System.Drawing.Color.Transparent;
			this.resultsLabel.Location = new System.Drawing.Point(30, 334);
			this.resultsLabel.Name = "resultsLabel";
			this.resultsLabel.Size = new System.Drawing.Size(421, 17);
			this.resultsLabel.TabIndex = 281;
			// 
			// selectedLabel
			// 
			this.selectedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.selectedLabel.BackColor = System.Drawing.Color.Transparent;
			this.selectedLabel.Location = new System.Drawing.Point(30, 565);
			this.selectedLabel.Name = "selectedLabel";
			this.selectedLabel.Size = new System.Drawing.Size(483, 17);
			this.selectedLabel.TabIndex = 282;
			// 
			// advancedLabel
			// 
			this.advancedLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.advancedLabel.BackColor = System.Drawing.Color.Transparent;
			this.advancedLabel.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.advancedLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.advancedLabel.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.advancedLabel.Location = new System.Drawing.Point(28, 310);
			this.advancedLabel.Name = "advancedLabel";
			this.advancedLabel.Size = new System.Drawing.Size(296, 17);
			this.advancedLabel.TabIndex = 283;
			this.advancedLabel.TabStop = true;
			this.advancedLabel.Text = "Advanced Options";
			this.advancedLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.advancedLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnAdvancedOptionsClicked);
			// 
			// resultsPanel
			// 
			this.resultsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.resultsPanel.AutoScroll = true;
			this.resultsPanel.BackColor = System.Drawing.Color.White;
			this.resultsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.resultsPanel.Location = new System.Drawing.Point(30, 351);
			this.resultsPanel.Name = "resultsPanel";
			this.resultsPanel.Size = new System.Drawing.Size(483, 214);
			this.resultsPanel.TabIndex = 284;
			// 
			// folderName
			// 
			this.folderName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.folderName.BackColor = System.Drawing.Color.Transparent;
			this.folderName.HAlign = System.Drawing.StringAlignment.Near;
			this.folderName.HoverFont = null;
			this.folderName.ImageBorder = 2;
			this.folderName.ImageSize = new System.Drawing.Size(0, 0);
			this.folderName.IsTextBitmapped = false;
			this.folderName.Location = new System.Drawing.Point(194, 275);
			this.folderName.Name = "folderName";
			this.folderName.RollOver = false;
			this.folderName.Size = new System.Drawing.Size(318, 14);
			this.folderName.StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
			this.folderName.TabIndex = 285;
			this.folderName.TextColor = System.Drawing.Color.DimGray;
			this.folderName.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.folderName.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			// 
			// num1
			// 
			this.num1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.num1.Location = new System.Drawing.Point(25, 65);
			this.num1.Name = "num1";
			this.num1.PictureID = "DialogNum1.png";
			this.num1.Size = new System.Drawing.Size(33, 33);
			this.num1.TabIndex = 286;
			// 
			// num2
			// 
			this.num2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.num2.Location = new System.Drawing.Point(25, 137);
			this.num2.Name = "num2";
			this.num2.PictureID = "DialogNum2.png";
			this.num2.Size = new System.Drawing.Size(33, 33);
			this.num2.TabIndex = 287;
			// 
			// num3
			// 
			this.num3.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.num3.Location = new System.Drawing.Point(25, 208);
			this.num3.Name = "num3";
			this.num3.PictureID = "DialogNum3.png";
			this.num3.Size = new System.Drawing.Size(33, 33);
			this.num3.TabIndex = 288;
			// 
			// classLabel
			// 
			this.classLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.classLabel.BackColor = System.Drawing.Color.Transparent;
			this.classLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.classLabel.Location = new System.Drawing.Point(118, 65);
			this.classLabel.Name = "classLabel";
			this.classLabel.Size = new System.Drawing.Size(388, 17);
			this.classLabel.TabIndex = 289;
			this.classLabel.Text = "Pictures and Photos";
			// 
			// includeNoneButton
			// 
			this.includeNoneButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.includeNoneButton.BackColor = System.Drawing.Color.Transparent;
			this.includeNoneButton.Location = new System.Drawing.Point(498, 334);
			this.includeNoneButton.Name = "includeNoneButton";
			this.includeNoneButton.PictureID = "DbtnUnSelectAll.png";
			this.includeNoneButton.Size = new System.Drawing.Size(14, 14);
			this.includeNoneButton.TabIndex = 291;
			this.includeNoneButton.TooltipText = "Exclude all Folders";
			this.includeNoneButton.Visible = false;
			this.includeNoneButton.UserClicked += new System.EventHandler(this.OnIncludeNoFolders);
			// 
			// includeAllButton
			// 
			this.includeAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.includeAllButton.BackColor = System.Drawing.Color.Transparent;
			this.includeAllButton.Location = new System.Drawing.Point(481, 334);
			this.includeAllButton.Name = "includeAllButton";
			this.includeAllButton.PictureID = "DbtnAll.png";
			this.includeAllButton.Size = new System.Drawing.Size(14, 14);
			this.includeAllButton.TabIndex = 290;
			this.includeAllButton.TooltipText = "Include all Folders";
			this.includeAllButton.Visible = false;
			this.includeAllButton.UserClicked += new System.EventHandler(this.OnIncludeAllFolders);
			// 
			// roundPanelBase2
			// 
			this.roundPanelBase2.BackColor = System.Drawing.Color.Transparent;
			this.roundPanelBase2.Controls.Add(this.stopButton);
			this.roundPanelBase2.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.roundPanelBase2.Location = new System.Drawing.Point(110, 271);
			this.roundPanelBase2.Name = "roundPanelBase2";
			this.roundPanelBase2.Radius = 5;
			this.roundPanelBase2.Size = new System.Drawing.Size(77, 33);
			this.roundPanelBase2.TabIndex = 7;
			// 
			// roundPanelBase1
			// 
			this.roundPanelBase1.BackColor = System.Drawing.Color.Transparent;
			this.roundPanelBase1.Controls.Add(this.searchButton);
			this.roundPanelBase1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.roundPanelBase1.Location = new System.Drawing.Point(29, 271);
			this.roundPanelBase1.Name = "roundPanelBase1";
			this.roundPanelBase1.Radius = 6;
			this.roundPanelBase1.Size = new System.Drawing.Size(77, 33);
			this.roundPanelBase1.TabIndex = 6;
			// 
			// Searcher
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(547, 637);
			this.Controls.Add(this.includeNoneButton);
			this.Controls.Add(this.includeAllButton);
			this.Controls.Add(this.classLabel);
			this.Controls.Add(this.num3);
			this.Controls.Add(this.num2);
			this.Controls.Add(this.num1);
			this.Controls.Add(this.folderName);
			this.Controls.Add(this.resultsPanel);
			this.Controls.Add(this.advancedLabel);
			this.Controls.Add(this.selectedLabel);
			this.Controls.Add(this.resultsLabel);
			this.Controls.Add(this.busyPanel);
			this.Controls.Add(this.groupNameLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.groupPanel);
			this.Controls.Add(this.locationTitle);
			this.Controls.Add(this.typePanel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.locationPanel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.roundPanelBase2);
			this.Controls.Add(this.roundPanelBase1);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.MinimumSize = new System.Drawing.Size(537, 393);
			this.Name = "Searcher";
			this.Resizable = true;
			this.CancelButton = this.cancelButton;
			this.Controls.SetChildIndex(this.roundPanelBase1, 0);
			this.Controls.SetChildIndex(this.roundPanelBase2, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.locationPanel, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.captionPanel, 0);
			this.Controls.SetChildIndex(this.buttonHolder, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.typePanel, 0);
			this.Controls.SetChildIndex(this.locationTitle, 0);
			this.Controls.SetChildIndex(this.groupPanel, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.groupNameLabel, 0);
			this.Controls.SetChildIndex(this.busyPanel, 0);
			this.Controls.SetChildIndex(this.resultsLabel, 0);
			this.Controls.SetChildIndex(this.selectedLabel, 0);
			this.Controls.SetChildIndex(this.advancedLabel, 0);
			this.Controls.SetChildIndex(this.resultsPanel, 0);
			this.Controls.SetChildIndex(this.folderName, 0);
			this.Controls.SetChildIndex(this.num1, 0);
			this.Controls.SetChildIndex(this.num2, 0);
			this.Controls.SetChildIndex(this.num3, 0);
			this.Controls.SetChildIndex(this.classLabel, 0);
			this.Controls.SetChildIndex(this.includeAllButton, 0);
			this.Controls.SetChildIndex(this.includeNoneButton, 0);
			this.buttonHolder.ResumeLayout(false);
			this.locationPanel.ResumeLayout(false);
			this.typePanel.ResumeLayout(false);
			this.groupPanel.ResumeLayout(false);
			this.busyPanel.ResumeLayout(false);
			this.roundPanelBase2.ResumeLayout(false);
			this.roundPanelBase1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The foreach cast assumes every child of resultsPanel is a SearchResultsPanel; any other
		/// control added there would throw here and in the counting methods.
		/// </summary>
		private void OnIncludeAllFolders(object sender, System.EventArgs e)
		{
			foreach(SearchResultsPanel srp in resultsPanel.Controls)
			{
				srp.includeCheckbox.Checked = true;
			}
		}

		private void OnIncludeNoFolders(object sender, System.EventArgs e)
		{
			foreach(SearchResultsPanel srp in resultsPanel.Controls)
			{
				srp.includeCheckbox.Checked = false;
			}
		}

		/// <summary>
		/// Empties the results, so both labels read zero counts, drops the expanded row, disables
		/// sharing and shows an empty folderName for the next progress text.
		/// </summary>
		protected void ClearSearch()
		{
			resultsPanel.SuspendLayout();
			resultsPanel.Controls.Clear();
			resultsPanel.ResumeLayout();

			UpdateResultsLabel();
			UpdateSelectedLabel();

			expandedResults = null;
			SetShareButtonState(false);

			folderName.Visible = true;
			folderName.Text = string.Empty;
			folderName.Refresh();
		}

		/// <summary>
		/// Starts a search: validates the locations, switches to the results layout, locks the
		/// inputs, then starts the worker and waits until it has picked up its parameters.
		/// </summary>
		private void OnSearchClicked(object sender, System.EventArgs e)
		{
			// Null when the box is empty or no part of it resolves to a path; the search then
			// stops with a balloon over the box.
			StringCollection locations = GetCurrentSearchLocations();
			if(locations == null)
			{
				VBalloon.ShowBalloon(searchPath, "Search", "Invalid search location.\n\nClick the down arrow to select a search location or type a valid path");
				return;
			}

			// Grows the form to show results and closes any open file overlay before the old rows
			// are cleared.
			AccomodateResults(true);
			UnExpandFilesList(this, EventArgs.Empty);

			ClearSearch();

			busyPanel.Visible = true;
			busyControl.Busy = true;
			advancedLabel.Visible = false;
			includeAllButton.Visible = includeNoneButton.Visible = false;

			// Inputs stay disabled until SearchCompleteInternal, so the class, location and group
			// cannot change under a running search.
			typePanel.Enabled = locationPanel.Enabled = groupPanel.Enabled = false;
			includeAllButton.Visible = includeNoneButton.Visible = false;
			resultsPanel.Enabled = false;

			// The covering label copies searchPath's bounds, anchor, font and text and is brought
			// to the front so it hides the text box.
			tempLabel = new Label();
			tempLabel.BackColor = typeLabel.BackColor;
			tempLabel.ForeColor = typeLabel.ForeColor;
			tempLabel.Bounds = searchPath.Bounds;
			tempLabel.Anchor = searchPath.Anchor;
			tempLabel.Text = searchPath.Text;
			tempLabel.Font = searchPath.Font;
			locationPanel.Controls.Add(tempLabel);
			tempLabel.BringToFront();

			thread = new Thread(new ThreadStart(ThreadProc));
			thread.IsBackground = true;
			thread.Priority = System.Threading.ThreadPriority.BelowNormal;

			spb = new SearchParameterBlock();
			// The same GUID string names the thread and keys the block in ThreadParameterBlock.
			thread.Name = spb.ThreadID = Guid.NewGuid().ToString();
			// Requires fileClassIndex to be valid; the selected class's extensions and options
			// define what the worker matches.
			FileClass def = fileClasses[fileClassIndex] as FileClass;
			spb.Extensions = def.extensions;
			spb.Roots = locations;
			spb.Options = aso;
			// These handlers are raised on the worker thread; each one marshals to the UI thread
			// itself.
			spb.OnSearchComplete += new SearchParameterBlock.SearchComplete(spb_OnSearchComplete);
			spb.OnFolderSearched += new SearchParameterBlock.FolderSearched(spb_OnFolderSearched);
			spb.OnFolderAdded += new SearchParameterBlock.FolderAdded(spb_OnFolderAdded);
			ThreadParameterBlock.Add(spb.ThreadID, spb);

			thread.Start();
			// Blocks the UI thread until ThreadProc signals that it has taken its block; the Stop
			// button is enabled only after that.
			spb.AutoResetEvent.WaitOne();

			stopButton.Enabled = true;
			searchButton.Enabled = false;
		}

		/// <summary>
		/// true shows the results and allows resizing with a 547x650 minimum and no maximum; false
		/// hides them and fixes the size at 547x393. Resizable doubles as the mode flag, so
		/// repeating the current mode does nothing.
		/// </summary>
		protected void AccomodateResults(bool b)
		{
			if(!b && Resizable)
			{
				resultsPanel.Hide();
				Resizable = false;
				MinimumSize = MaximumSize = new System.Drawing.Size(547, 393);
				Size = MinimumSize;
			}
			if(b && !Resizable)
			{
				resultsPanel.Show();
				Resizable = true;
				MinimumSize = new System.Drawing.Size(547, 650);
				MaximumSize = Size.Empty;
				Size = MinimumSize;
			}
		}

		#region -- Search Complete Handlers --
		private delegate void OnSearchCompleteDelegate();
		/// <summary>
		/// Raised on the worker thread; if the form is gone or has no handle the result is dropped,
		/// and errors from a form torn down between the check and BeginInvoke are swallowed.
		/// </summary>
		private void spb_OnSearchComplete()
		{
			if(IsDisposed || !IsHandleCreated) return;
			if(InvokeRequired)
			{
				try
				{
					BeginInvoke(new OnSearchCompleteDelegate(SearchCompleteInternal), null);
				}
				catch(ObjectDisposedException){}
				catch(InvalidOperationException){}
			}
			else SearchCompleteInternal();
		}

		/// <summary>
		/// Restores the idle UI; it does nothing when spb is already null, and it locks the form as
		/// OnFolderAddedInternal does.
		/// </summary>
		private void SearchCompleteInternal()
		{
			lock(this)
			{
				if(spb == null) return;

				busyPanel.Visible = false;
				busyControl.Busy = false;

				folderName.Visible = false;
				advancedLabel.Visible = true;
				searchButton.Enabled = true;
				stopButton.Enabled = false;

				typePanel.Enabled = locationPanel.Enabled = groupPanel.Enabled = true;
				locationPanel.Controls.Remove(tempLabel);

				// Expand buttons stay hidden while rows arrive and are revealed only once the
				// search is over.
				foreach(SearchResultsPanel srp in resultsPanel.Controls)
				{
					srp.expandButton.Visible = true;
				}

				// Include-all and include-none appear only when at least one row exists.
				includeAllButton.Visible = includeNoneButton.Visible = resultsPanel.Controls.Count > 0;
				resultsPanel.Enabled = true;
				SetShareButtonState();
				// Clearing spb marks the form idle, so a later Stop click does nothing.
				spb = null;

				// Paints the restored layout before the modal message box can block the UI thread.
				Update();

				if(resultsPanel.Controls.Count == 0)
				{
					EWM.MessageBox("You search did not find any files.\r\n\r\nTry selecting a different Search Location or use the Advanced Options to change the search settings.", "No Search Results", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
		#endregion

		#region -- Folder Found Handlers --
		/// <summary>
		/// Posts the row creation to the UI thread with BeginInvoke, so the worker never waits for
		/// the UI.
		/// </summary>
		private void spb_OnFolderAdded(ResultsFolder rf)
		{
			if(InvokeRequired)
			{
				OnFolderAddedInternalDelegate d = new OnFolderAddedInternalDelegate(OnFolderAddedInternal);
				Object[] o = {rf};
				BeginInvoke(d, o);
			}
			else OnFolderAddedInternal(rf);
		}

		protected delegate void OnFolderAddedInternalDelegate(ResultsFolder rf);
		/// <summary>
		/// Adds one row per found folder, striped by parity: with 0 rows the new one is DarkStripe,
		/// with 1 LightStripe, and so on. It is placed under the lowest existing row, and its
		/// folder's include event is hooked so toggling it refreshes the labels and the share
		/// button.
		/// </summary>
		protected void OnFolderAddedInternal(ResultsFolder rf)
		{
			lock(this)
			{
				SearchResultsPanel srp = new SearchResultsPanel();

				srp.expandButton.Visible = false;

				int icon = systemImageList.IconIndex(rf.Path, true);
				srp.Initialize(rf, icon, systemImageList);
				srp.BackColor = ((resultsPanel.Controls.Count & 1) == 0) ? UIPalette.Singleton.DarkStripe : UIPalette.Singleton.LightStripe;
				srp.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
				srp.Bounds = GetResultsBounds();
				resultsPanel.Controls.Add(srp);

				resultsPanel.ScrollControlIntoView(srp);
				srp.ExpandClicked += new SearchResultsPanel.OnExpandClickedDelegate(ExpandResults);
				UpdateResultsLabel();
				UpdateSelectedLabel();
				rf.OnIncludeChanged += new ResultsFolder.IncludeChangedDelegate(rf_OnIncludeChanged);
			}
		}
		#endregion

		#region -- Expanded Results --
		/// <summary>
		/// Shows the files of one row in an overlay with the same bounds as resultsPanel: a header
		/// copy of the row without its checkbox, then one list item per file with size, type and
		/// modified time, pre-selected when the file is included.
		/// </summary>
		private void ExpandResults(SearchResultsPanel srp)
		{
			Cursor oldCursor = this.Cursor;
			try
			{
				this.Cursor = Cursors.WaitCursor;

				esr = new ExpandedSearchResults();
				esr.Anchor = resultsPanel.Anchor;
				esr.Bounds = resultsPanel.Bounds;
				esr.srp.includeCheckbox.Enabled = esr.srp.includeCheckbox.Visible = false;
				includeAllButton.Visible = includeNoneButton.Visible = false;
				esr.srp.Initialize(srp.Folder, srp.iconIndex, srp.imageList);
				esr.srp.BackColor = UIPalette.Singleton.OrangeSelection;
				esr.srp.pathText.TextColorHover = Color.White;
				esr.srp.ShowClose();
				esr.srp.expandButton.UserClicked += new EventHandler(this.UnExpandFilesList);

				foreach(ResultsFile rf in srp.Folder.Files)
				{
					GItem item = new GItem(Path.GetFileName(rf.Name), rf);
					FileInfo info = new FileInfo(rf.Name);
					item.SubItems[1].Text = UIUtility.Singleton.FormatSize(info.Length);
					item.SubItems[1].Tag = info.Length;
					// Extension keeps its dot, so "photo.jpg" gives ".JPG" and the type reads
					// ".JPG file"; a file without extension gives an empty string and " file".
					string s = info.Extension.ToUpper();
					int i = s.LastIndexOf('.');
					if(i >= 0) s = s.Substring(i);
					item.SubItems[2].Text = s + " file";
					string t = string.Format("{0} {1}", info.LastWriteTime.ToShortDateString(), info.LastWriteTime.ToShortTimeString());
					item.SubItems[3].Text = t;
					item.SubItems[3].Tag = info.LastWriteTime;
					if(rf.Include) item.Selected = true;
					esr.List.Items.Add(item);
				}

				// Selection changes in the overlay's list update the selected-count label and the
				// share button.
				esr.srp.OnFileSelectionsChanged += new SearchResultsPanel.SelectionsChangedDelegate(srp_OnFileSelectionsChanged);
				esr.srp.FilesList = esr.List;
				esr.list.SetAllImages();
				expandedResults = srp;
				// Layout of resultsPanel stays suspended while the overlay is shown;
				// UnExpandFilesList resumes it, so the two calls must stay paired.
				resultsPanel.SuspendLayout();
				Controls.Add(esr);
				esr.BringToFront();
				esr.Update();
			}
			finally
			{
				// The previous cursor comes back even if building the list fails.
				this.Cursor = oldCursor;
			}
		}

		/// <summary>
		/// Does nothing when no overlay is open; otherwise pushes the list's selections back into
		/// the row's text, returns focus and scroll position to that row, then removes and disposes
		/// the overlay. OnSearchClicked and AutoShare call it so selections are settled before
		/// results are cleared or read.
		/// </summary>
		private void UnExpandFilesList(object sender, System.EventArgs e)
		{
			if(esr != null)
			{
				expandedResults.UpdateSelectedText();
				resultsPanel.BringToFront();
				resultsPanel.ResumeLayout();
				resultsPanel.ScrollControlIntoView(expandedResults);
				expandedResults.expandButton.Select();
				expandedResults.expandButton.Focus();
				includeAllButton.Visible = includeNoneButton.Visible = true;

				resultsPanel.Update();

				Controls.Remove(esr);
				esr.Dispose();
				esr = null;
			}
		}

		/// <summary>
		/// Rows stack by taking the greatest Bottom among existing children: with two 70-pixel rows
		/// at 0 and 70 the next starts at y 140, spanning the full client width.
		/// </summary>
		protected Rectangle GetResultsBounds()
		{
			int y = 0;

			foreach(Control c in resultsPanel.Controls)
			{
				y = Math.Max(y, c.Bounds.Bottom);
			}

			return new Rectangle(0, y, resultsPanel.ClientRectangle.Width, 70);
		}
		#endregion

		/// <summary>
		/// Only sets the flag; the worker notices at its next folder or file, and the UI is
		/// restored when its completion callback arrives.
		/// </summary>
		private void OnStopClicked(object sender, System.EventArgs e)
		{
			if(spb != null) spb.Stop = true;
		}

		#region -- FolderSearchHandlers --
		/// <summary>
		/// Re-posts itself to the UI thread when raised by the worker, then shows the folder path
		/// as progress.
		/// </summary>
		private void spb_OnFolderSearched(string path)
		{
			if(InvokeRequired) BeginInvoke(new SearchParameterBlock.FolderSearched(spb_OnFolderSearched), new object[]{path});
			else
			{
				folderName.Text = path;
				folderName.Refresh();
			}
		}
		#endregion

		/// <summary>
		/// Two independent try blocks: a failure while building locations does not stop groups and
		/// classes from loading, though any swallowed failure can leave a selection index at -1.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);

			try
			{
				systemImageList = new SysImageList(SysImageListSize.largeIcons);
				locationMenuHash = new Hashtable();

				// AddSearchLocation skips empty paths, and GetFolderPath returns an empty string
				// for a special folder that does not exist, so such entries are left out.
				AddSearchLocation(Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), "Desktop");
				AddSearchLocation(Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic), "My Music");
				AddSearchLocation(Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), "My Pictures");
				AddSearchLocation(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "My Documents");
				AddSearchLocation(Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites), "Favorites");

				StringCollection drives = new StringCollection();
				string[] ds = System.Environment.GetLogicalDrives();
				foreach(string d in ds)
				{
					// Each drive gets its own entry and is also collected for the combined "My
					// Computer" entry that searches all drives.
					AddSearchLocation(d, string.Format("Drive {0}", d));
					drives.Add(d);
				}
				// The third argument is only passed to IconIndex to obtain this entry's icon.
				AddSearchLocations(drives, "My Computer", "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}");

				// Setting the location text triggers OnLocationTextChanged, which sets the icon
				// and title; Videos starts in My Documents.
				switch(searchType)
				{
					case SearchTypes.Default:
						SelectLocationByName("My Computer");
						break;
					case SearchTypes.Documents:
						SelectLocationByName("My Documents");
						break;
					case SearchTypes.Music:
						SelectLocationByName("My Music");
						break;
					case SearchTypes.Pictures:
						SelectLocationByName("My Pictures");
						break;
					case SearchTypes.URL:
						SelectLocationByName("Favorites");
						break;
					case SearchTypes.Videos:
						SelectLocationByName("My Documents");
						break;
				}
			}
			catch{}

			try
			{
				// The placeholder goes in first, so it holds index 0 until SelectFileClass removes
				// it.
				groupProxies = new ArrayList();
				groupProxy = new GroupItem();
				groupProxy.name = "My Digital Media";
				groupProxy.description = string.Format("{0}'s digital media files.", App.AppInstance.CurrentUser.Nickname);
				groupProxy.image = Resources.Manager.GetBitmap("GroupIntrinsic_0.png");
				groupProxies.Add(groupProxy);
				foreach(Group g in App.AppInstance.CurrentUser.Groups)
				{
					GroupItem i = new GroupItem();
					i.group = g;
					groupProxies.Add(i);
					ProfileImage pi = ProfileImage.Create(g);
					i.image = pi.GetImage().Clone() as Image;
				}

				// The order defines the indexes the switch below selects: 0 pictures, 1 music, 2
				// videos, 3 documents, 4 web links.
				fileClasses = new ArrayList();
				fileClasses.Add(new FileClass("Pictures and Photos", 
					"*.bmp,*.dib,*.png,*.jpg,*.jpeg,*.jpe,*.jfif,*.tiff,*.tif,*.gif,*.exif",
					ImagesManager.GetIconForType(".jpg", false, false),
					AdvancedSearchOptions.GetAdvancedOptionsForPictures()));
				fileClasses.Add(new FileClass("Music", 
					"*.mp3,*.wma,*.wav,*.ra,*.gl365",
					ImagesManager.GetIconForType(".mp3", false, false),
					AdvancedSearchOptions.GetAdvancedOptionsForMusic()));
				fileClasses.Add(new FileClass("Videos and Movies", 
					"*.avi,*.mpg,*.asx,*.wmv,*.qt,*.rmv,*.mpeg,*.mov,*.rv,*.asf,*.mp4,*.divx",
					ImagesManager.GetIconForType(".wmv", false, false),
					AdvancedSearchOptions.GetGenericAdvancedOptions()));
				fileClasses.Add(new FileClass("Documents", 
					"*.doc,*.rtf,*.txt,*.xls,*.ppt,*.pdf,*.htm,*.html",
					ImagesManager.GetIconForType(".doc", false, false),
					AdvancedSearchOptions.GetGenericAdvancedOptions()));
				fileClasses.Add(new FileClass("Web Links", "*.url,*.torrent",
					ImagesManager.GetIconForType(".url", false, false),
					AdvancedSearchOptions.GetGenericAdvancedOptions()));

				// SelectFileClass also chooses the group, so it must run after groupProxies is
				// built.
				switch(searchType)
				{
					case SearchTypes.Default:
						SelectFileClass(0);
						break;
					case SearchTypes.Documents:
						SelectFileClass(3);
						break;
					case SearchTypes.Music:
						SelectFileClass(1);
						break;
					case SearchTypes.Pictures:
						SelectFileClass(0);
						break;
					case SearchTypes.URL:
						SelectFileClass(4);
						break;
					case SearchTypes.Videos:
						SelectFileClass(2);
						break;
				}

				// A default group matched by ID overrides the group SelectFileClass picked; only
				// entries backed by a real Group can match.
				if(defaultGroup != null)
				{
					for(int i = 0; i < groupProxies.Count; i++)
					{
						GroupItem g = groupProxies[i] as GroupItem;
						if(g.group != null && g.group.ID == defaultGroup.ID)
						{
							SelectGroup(i);
							break;
						}
					}
				}
			}
			catch{}
		}

		/// <summary>
		/// Keeps the previous picture when the entry has no image; the new-group marker shows only
		/// for the placeholder, whose group is created at share time.
		/// </summary>
		protected void SelectGroup(int index)
		{
			this.groupProxyIndex = index;
			GroupItem g = groupProxies[index] as GroupItem;
			groupLabel.Text = g.Name;
			groupNameLabel.Text = string.Format("'{0}'.", g.Name);
			if(g.image != null)
			{
				groupImagePanel.SetPicture(g.image);
			}
			newGroupImage.Visible = g.group == null;
		}

		/// <summary>
		/// Selects a class and derives the group it should go to. With nickname "Ann" and class
		/// "Music" the name is "Ann's Music" and the description "Ann's shared Music."; if Ann
		/// leads a group named exactly that, it is selected and the placeholder leaves the list,
		/// otherwise the placeholder takes the name.
		/// </summary>
		protected void SelectFileClass(int index)
		{
			fileClassIndex = index;
			FileClass fc = fileClasses[index] as FileClass;

			typeLabel.Text = fc.title;
			classLabel.Text = fc.title;
			typePanel.Invalidate();

			string s = CleanGroupName(fc.title);
			// A title made only of stripped characters becomes "Files".
			if(s.Length == 0) s = "Files";
			string t = CleanGroupName(string.Format("{0}'s {1}", App.AppInstance.CurrentUser.Nickname, s));
			string desc = string.Format("{0}'s shared {1}.", App.AppInstance.CurrentUser.Nickname, s);

			Group foundGroup = null;
			foreach(Group g in App.AppInstance.CurrentUser.LedGroups)
			{
				if(t == g.Name)
				{
					foundGroup = g;
					break;
				}
			}

			int foundIndex = -1;
			if(foundGroup == null)
			{
				groupProxy.group = null;
				groupProxy.name = t;
				groupProxy.description = desc;
				foundIndex = groupProxies.IndexOf(groupProxy);
				// ArrayList.Add returns the new index, so a re-added placeholder goes at the end
				// of the list.
				if(foundIndex == -1) foundIndex = groupProxies.Add(groupProxy);
			}
			else
			{
				// The found group is looked up by reference among the entries; if no entry wraps
				// that object, foundIndex stays -1 and the current selection is left as it is.
				groupProxies.Remove(groupProxy);

				foreach(GroupItem g in groupProxies)
				{
					if(g.group == foundGroup)
					{
						foundIndex = groupProxies.IndexOf(g);
						break;
					}
				}
			}

			// Switches the search options to the class's own object and shows its title on the
			// Advanced Options link.
			aso = fc.searchOptions;
			advancedLabel.Text = aso.title;
			if(foundIndex != -1) SelectGroup(foundIndex);
		}

		/// <summary>
		/// Replaces each of the nine characters \ / : * ? " &lt; &gt; | with a space, cuts to 50
		/// characters, then trims. Example: "A/B: C?" becomes "A B  C " and then "A B  C"; trimming
		/// after the cut can leave fewer than 50 characters.
		/// </summary>
		protected string CleanGroupName(string old)
		{
			char[] unsafe_chars = {'\\', '/', ':', '*', '?', '\"', '<', '>', '|'};
			string s = old.Clone() as string;
			for(int i = 0; i < unsafe_chars.Length; i++)
			{
				s = s.Replace(unsafe_chars[i], ' ');
			}
			if(s.Length > 50) s = s.Substring(0, 50);
			s = s.Trim();
			return s;
		}

		/// <summary>
		/// Leaves the text unchanged when no title matches; a match goes through
		/// OnLocationTextChanged like typed text.
		/// </summary>
		private void SelectLocationByName(string name)
		{
			foreach(Location l in cannedLocations)
			{
				if(l.title == name) searchPath.Text = l.title;
			}
		}

		/// <summary>
		/// Adds a single-path entry; empty or null paths are ignored. The hash lookup in
		/// LocationSelected requires GetMenuItem to return the same item on both calls.
		/// </summary>
		protected void AddSearchLocation(string path, string title)
		{
			if(path != null && path.Length > 0)
			{
				Location l = new Location();
				l.paths.Add(path);
				l.title = title;
				l.index = systemImageList.IconIndex(path, true);
				l.imageList = systemImageList;
				cannedLocations.Add(l);
				l.GetMenuItem().Click += new EventHandler(this.LocationSelected);
				locationMenuHash.Add(l.GetMenuItem(), l);
			}
		}

		/// <summary>
		/// Splits the text on ';' and resolves each part: a case-insensitive title match adds all
		/// of that location's paths, anything else goes through Path.GetFullPath, and parts that
		/// fail are dropped. "My Music;D:\x" yields the music folder plus "D:\x"; paths are not
		/// checked for existence, and a missing one simply yields no results.
		/// </summary>
		protected StringCollection GetCurrentSearchLocations()
		{
			string selected = searchPath.Text;
			if(selected == null || selected.Length == 0) return null;
			string[] names = selected.Split(';');
			if(names == null || names.Length == 0) return null;
			StringCollection paths = new StringCollection();
			foreach(string s in names)
			{
				bool found = false;
				foreach(Location l in cannedLocations)
				{
					if(0 == string.Compare(s, l.title, true))
					{
						found = true;
						foreach(string p in l.paths)
						{
							paths.Add(p);
						}
						break;
					}
				}
				if(!found)
				{
					string path = null;
					try
					{
						path = Path.GetFullPath(s);
					}
					catch{}
					if(path != null) paths.Add(path);
				}
			}
			if(paths.Count == 0) return null;
			return paths;
		}

		/// <summary>
		/// Like AddSearchLocation but keeps the given collection itself as the entry's paths, so
		/// one title stands for several roots.
		/// </summary>
		protected void AddSearchLocations(StringCollection paths, string title, string pidl)
		{
			Location l = new Location();
			l.paths = paths;
			l.title = title;
			l.index = systemImageList.IconIndex(pidl, true);
			l.imageList = systemImageList;
			cannedLocations.Add(l);
			l.GetMenuItem().Click += new EventHandler(this.LocationSelected);
			locationMenuHash.Add(l.GetMenuItem(), l);
		}

		#region -- Location Handlers --
		/// <summary>
		/// A title or path matching a canned location takes its icon and title; other text gets the
		/// shell icon for that path and the title "folder". The icon panel repaints only when the
		/// index changes.
		/// </summary>
		private void OnLocationTextChanged(object sender, EventArgs e)
		{
			int resIndex = -1;
			string s = "folder";
			foreach(Location l in cannedLocations)
			{
				if(0 == string.Compare(l.PathString, searchPath.Text, true) || 0 == string.Compare(l.title, searchPath.Text, true))
				{
					resIndex = l.index;
					s = l.title;
					break;
				}
			}
			if(resIndex == -1)
			{
				resIndex = systemImageList.IconIndex(searchPath.Text, true);
			}
			if(resIndex != locationIconIndex)
			{
				locationIconIndex = resIndex;
				iconPanel.Invalidate(true);
			}
			locationTitle.Text = s;
		}

		/// <summary>
		/// A disabled panel, as during a search, is covered with half-transparent white; painting
		/// errors are swallowed so a bad icon index cannot break the dialog.
		/// </summary>
		private void OnPaintIconPanel(object sender, PaintEventArgs e)
		{
			try
			{
				e.Graphics.FillRectangle(Brushes.White, base.ClientRectangle);
				if(locationIconIndex != -1)
				{
					systemImageList.DrawIcon(e.Graphics, locationIconIndex, 0, 0);
				}
				if(!iconPanel.Enabled)
				{
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
					using(SolidBrush sb = new SolidBrush(Color.FromArgb(128, 255, 255, 255)))
					{
						e.Graphics.FillRectangle(sb, iconPanel.ClientRectangle);
					}
				}
			}
			catch(Exception){}
		}

		/// <summary>
		/// Built once on first use from the canned locations, a separator and the owner-drawn
		/// browse item, then shown under the path box.
		/// </summary>
		private void OnDropDownLocations(object sender, System.EventArgs e)
		{
			if(locationMenu == null)
			{
				locationMenu = new ContextMenu();
				foreach(Location l in cannedLocations)
				{
					locationMenu.MenuItems.Add(l.GetMenuItem());
				}
				locationMenu.MenuItems.Add(new MenuItem("-"));
				MenuItem browseItem = new MenuItem();
				browseItem.OwnerDraw = true;
				browseItem.MeasureItem += new MeasureItemEventHandler(this.browseItem_MeasureItem);
				browseItem.DrawItem += new DrawItemEventHandler(this.browseItem_DrawItem);
				browseItem.Click += new EventHandler(this.browseItem_Click);
				locationMenu.MenuItems.Add(browseItem);
			}
			try
			{
				locationMenu.Show(searchPath, new Point(0, searchPath.Height));
			}
			catch{}
		}

		/// <summary>
		/// Putting the title rather than the path in the box lets GetCurrentSearchLocations expand
		/// multi-path entries such as My Computer.
		/// </summary>
		private void LocationSelected(object sender, System.EventArgs e)
		{
			Location l = locationMenuHash[sender as MenuItem] as Location;
			searchPath.Text = l.title;
		}
		#endregion

		#region -- File Class Handlers --
		/// <summary>
		/// Draws the selected class's icon, dimmed like the location icon while the panel is
		/// disabled.
		/// </summary>
		private void OnPaintFileTypePanel(object sender, PaintEventArgs e)
		{
			try
			{
				e.Graphics.FillRectangle(Brushes.White, base.ClientRectangle);
				if(fileClassIndex != -1)
				{
					FileClass fc = fileClasses[fileClassIndex] as FileClass;
					e.Graphics.DrawIcon(fc.icon, 0, 0);
				}
				if(!typeIconPanel.Enabled)
				{
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
					using(SolidBrush sb = new SolidBrush(Color.FromArgb(128, 255, 255, 255)))
					{
						e.Graphics.FillRectangle(sb, typeIconPanel.ClientRectangle);
					}
				}
			}
			catch(Exception){}
		}

		/// <summary>
		/// Built once on first use; menu item i belongs to fileClasses[i], and FileClassSelected
		/// relies on that alignment.
		/// </summary>
		private void OnDropDownFileClasses(object sender, System.EventArgs e)
		{
			try
			{
				if(typesMenu == null)
				{
					typesMenu = new ContextMenu();
					foreach(FileClass fc in fileClasses)
					{
						typesMenu.MenuItems.Add(fc.GetMenuItem());
						fc.GetMenuItem().Click += new EventHandler(FileClassSelected);
					}
					typesMenu.MenuItems.Add(new MenuItem("-"));
					MenuItem customizeItem = new MenuItem();
					customizeItem.OwnerDraw = true;
					customizeItem.MeasureItem += new MeasureItemEventHandler(this.typeItem_MeasureItem);
					customizeItem.DrawItem += new DrawItemEventHandler(this.typeItem_DrawItem);
					customizeItem.Click += new EventHandler(this.typeItem_Click);
					typesMenu.MenuItems.Add(customizeItem);
				}
			}
			catch{}
			try
			{
				typesMenu.Show(typeLabel, new Point(0, typeLabel.Height));
			}
			catch{}
		}

		/// <summary>
		/// Converts the clicked item's position into the class index.
		/// </summary>
		private void FileClassSelected(object sender, EventArgs e)
		{
			SelectFileClass(typesMenu.MenuItems.IndexOf(sender as MenuItem));
		}
		#endregion

		#region -- Browse Item Handlers --
		/// <summary>
		/// 40 pixels high and 32 pixels of icon plus the text width; the font is created on the
		/// first measure and reused by the draw handler.
		/// </summary>
		private void browseItem_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemHeight = 40;
			if(browseItemFont == null)
			{
				try
				{
					App.FixFPU();
					browseItemFont = new Font("Arial", 12f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
				}
				catch{}
			}
			e.ItemWidth = 32 + (int)e.Graphics.MeasureString(browseText, browseItemFont).Width;
		}
 
		/// <summary>
		/// A selected item gets a horizontal gradient from the selection color to white, others the
		/// system menu color. The 32-pixel image is centered vertically: with a height of 40, y is
		/// Bounds.Y + 20 - 16 = Bounds.Y + 4.
		/// </summary>
		private void browseItem_DrawItem(object sender, DrawItemEventArgs e)
		{
			if((e.State & DrawItemState.Selected) != 0)
			{
				Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
				using(System.Drawing.Drawing2D.LinearGradientBrush lgb = 
						  new System.Drawing.Drawing2D.LinearGradientBrush(r, 
						  UIPalette.Singleton.OrangeSelection, Color.White, 0.0f, false))
				{
					e.Graphics.FillRectangle(lgb, r);
				}
			}
			else
			{
				using(SolidBrush sb = new SolidBrush(Color.FromKnownColor(KnownColor.Menu)))
				{
					e.Graphics.FillRectangle(sb, e.Bounds);
				}
			}

			int y = e.Bounds.Y + e.Bounds.Height / 2 - 16;
			if(browseImage == null)
			{
				browseImage = Resources.Manager.GetBitmap("DbtnBrowseFolder.png");
			}
			e.Graphics.DrawImage(browseImage, new Rectangle(1, y, 32, 32), new Rectangle(0, 0, 32, 32), GraphicsUnit.Pixel);
			e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;

			e.Graphics.DrawString(browseText, browseItemFont, UIPalette.Singleton.ItemTextBrush, e.Bounds.X + 36, e.Bounds.Y + 14, StringFormat.GenericTypographic);
		}
 
		/// <summary>
		/// Starts the dialog at the typed folder if it exists; a chosen path is not a canned title,
		/// so it is resolved with GetFullPath at search time.
		/// </summary>
		private void browseItem_Click(object sender, EventArgs e)
		{
			if(Directory.Exists(searchPath.Text))
			{
				folderBrowser.SelectedPath = searchPath.Text;
			}
			if(folderBrowser.ShowDialog(this) == DialogResult.OK)
			{
				searchPath.Text = folderBrowser.SelectedPath;
			}
		}
		#endregion

		#region -- Type Item Handlers --
		/// <summary>
		/// Same sizing as the browse item, using the customize caption and its own font.
		/// </summary>
		private void typeItem_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemHeight = 40;
			if(typeItemFont == null)
			{
				try
				{
					App.FixFPU();
					typeItemFont = new Font("Arial", 12f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
				}
				catch{}
			}
			e.ItemWidth = 32 + (int)e.Graphics.MeasureString(typeText, typeItemFont).Width;
		}
 
		/// <summary>
		/// Same background and image placement as the browse item, but the image is drawn at its
		/// own size at x 1.
		/// </summary>
		private void typeItem_DrawItem(object sender, DrawItemEventArgs e)
		{
			try
			{
				if((e.State & DrawItemState.Selected) != 0)
				{
					Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
					using(System.Drawing.Drawing2D.LinearGradientBrush lgb = 
							  new System.Drawing.Drawing2D.LinearGradientBrush(r, 
							  UIPalette.Singleton.OrangeSelection, 
							  Color.White, 0.0f, false))
					{
						e.Graphics.FillRectangle(lgb, r);
					}
				}
				else
				{
					using(SolidBrush sb = new SolidBrush(Color.FromKnownColor(KnownColor.Menu)))
					{
						e.Graphics.FillRectangle(sb, e.Bounds);
					}
				}

				int y = e.Bounds.Y + e.Bounds.Height / 2 - 16;
				if(typeImage == null)
				{
					typeImage = Resources.Manager.GetBitmap("DbtnSearchProfile.png");
				}
				e.Graphics.DrawImage(typeImage, 1, y);
			}
			catch(Exception){}
			// Text drawing sits outside the try, so it runs even when the background or image
			// fails.
			e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
			e.Graphics.DrawString(typeText, typeItemFont, 
				UIPalette.Singleton.ItemTextBrush, e.Bounds.X + 36, e.Bounds.Y + 14, StringFormat.GenericTypographic);
		}
 
		/// <summary>
		/// Builds a custom class in FileTypeForm, cleans its title like a group name, drops the
		/// previous custom class from both the list and the menu, then inserts the new one at index
		/// 0 in both so their positions stay aligned.
		/// </summary>
		private void typeItem_Click(object sender, EventArgs e)
		{
			using(FileTypeForm ft = new FileTypeForm())
			{
				if(UIUtility.Singleton.ShowDialogSmart(ft) == DialogResult.OK)
				{
					FileClass fc = ft.GetFileClass();
					if(fc != null)
					{
						fc.title = CleanGroupName(fc.title);
						if(fc.title.Length == 0) fc.title = "Files";
						if(customClass != null)
						{
							fileClasses.Remove(customClass);
							typesMenu.MenuItems.Remove(customClass.GetMenuItem());
						}
						fileClasses.Insert(0, fc);
						SelectFileClass(0);
						typesMenu.MenuItems.Add(0, fc.GetMenuItem());
						fc.GetMenuItem().Click += new EventHandler(this.FileClassSelected);
						customClass = fc;
					}
				}
			}
		}
		#endregion

		#region -- Group Handlers --
		/// <summary>
		/// Rebuilt on every drop-down so a renamed or removed placeholder and newly created groups
		/// show up; the hash is rebuilt with it.
		/// </summary>
		private void OnDropDownGroups(object sender, System.EventArgs e)
		{
			try
			{
				groupMenu = new ContextMenu();
				groupItemsHash = new Hashtable();
				foreach(GroupItem gi in groupProxies)
				{
					MenuItem item = gi.GetMenuItem();
					item.Click += new EventHandler(this.GroupClicked);
					groupMenu.MenuItems.Add(item);
					groupItemsHash.Add(item, gi);
				}
				groupMenu.MenuItems.Add(new MenuItem("-"));
				MenuItem newGroupItem = new MenuItem();
				newGroupItem.OwnerDraw = true;
				newGroupItem.MeasureItem += new MeasureItemEventHandler(this.newGroupItem_MeasureItem);
				newGroupItem.DrawItem += new DrawItemEventHandler(this.newGroupItem_DrawItem);
				newGroupItem.Click += new EventHandler(this.newGroupItem_Click);
				groupMenu.MenuItems.Add(newGroupItem);
			}
			catch{}
			try
			{
				groupMenu.Show(groupLabel, new Point(0, groupLabel.Height));
			}
			catch{}
		}

		#region -- New Group Menu Item --
		/// <summary>
		/// Same sizing pattern as the other owner-drawn items, using the new-group caption.
		/// </summary>
		private void newGroupItem_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemHeight = 40;
			if(newGroupItemFont == null)
			{
				try
				{
					App.FixFPU();
					newGroupItemFont = new Font("Arial", 12f, FontStyle.Bold, GraphicsUnit.Pixel, 0);
				}
				catch{}
			}
			e.ItemWidth = 32 + (int)e.Graphics.MeasureString(newGroupText, newGroupItemFont).Width;
		}
 
		/// <summary>
		/// Same drawing pattern, but the image is placed at Bounds.X.
		/// </summary>
		private void newGroupItem_DrawItem(object sender, DrawItemEventArgs e)
		{
			try
			{
				if((e.State & DrawItemState.Selected) != 0)
				{
					Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
					using(System.Drawing.Drawing2D.LinearGradientBrush lgb = 
							  new System.Drawing.Drawing2D.LinearGradientBrush(r, 
							  UIPalette.Singleton.OrangeSelection, 
							  Color.White, 0.0f, false))
					{
						e.Graphics.FillRectangle(lgb, r);
					}
				}
				else
				{
					using(SolidBrush sb = new SolidBrush(Color.FromKnownColor(KnownColor.Menu)))
					{
						e.Graphics.FillRectangle(sb, e.Bounds);
					}
				}

				int y = e.Bounds.Y + e.Bounds.Height / 2 - 16;
				if(createGroupImage == null)
				{
					createGroupImage = Resources.Manager.GetBitmap("DbtnCreateGroup.png");
				}
				e.Graphics.DrawImage(createGroupImage, new Rectangle(e.Bounds.X, y, 32, 32), new Rectangle(0, 0, 32, 32), GraphicsUnit.Pixel);
			}
			catch(Exception){}
			e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
			e.Graphics.DrawString(newGroupText, newGroupItemFont, 
				UIPalette.Singleton.ItemTextBrush, e.Bounds.X + 36, e.Bounds.Y + 14, StringFormat.GenericTypographic);
		}
 
		/// <summary>
		/// A null group means no group was created; otherwise it is appended to the choices, put at
		/// the top of the open menu and selected.
		/// </summary>
		private void newGroupItem_Click(object sender, EventArgs e)
		{
			Group g = App.AppInstance.Commands.NewGroup1Command(true);
			if(g != null)
			{
				GroupItem gi = new GroupItem();
				gi.group = g;
				int i = groupProxies.Add(gi);
				ProfileImage pi = ProfileImage.Create(g);
				gi.image = pi.GetImage().Clone() as Image;
				groupMenu.MenuItems.Add(0, gi.GetMenuItem());
				SelectGroup(i);
			}
		}
		#endregion

		/// <summary>
		/// Maps the clicked item back to its entry and selects that entry's index.
		/// </summary>
		private void GroupClicked(object sender, EventArgs e)
		{
			GroupItem gi = groupItemsHash[sender as MenuItem] as GroupItem;
			SelectGroup(groupProxies.IndexOf(gi));
		}
		#endregion

		/// <summary>
		/// Counts every row regardless of inclusion: rows with 4, 2 and 5 files read "Found 11
		/// matching file(s) in 3 folder(s)".
		/// </summary>
		protected void UpdateResultsLabel()
		{
			int folders = 0, files = 0;
			foreach(SearchResultsPanel srp in resultsPanel.Controls)
			{
				folders = folders + 1;
				files = files + srp.Folder.Files.Count;
			}
			resultsLabel.Text = string.Format("Found {0} matching file(s) in {1} folder(s)", files, folders);
		}

		/// <summary>
		/// Sums each row's selected count over all rows, whether or not the folder is included.
		/// </summary>
		protected void UpdateSelectedLabel()
		{
			int files = 0, selected = 0;
			foreach(SearchResultsPanel srp in resultsPanel.Controls)
			{
				files = files + srp.Folder.Files.Count;
				selected = selected + srp.GetSelectedCount();
			}
			selectedLabel.Text = string.Format("{0} file(s) selected from {1} total matching file(s).", selected, files);
		}

		/// <summary>
		/// Resets both outputs, then counts only included folders and their selected files: row A
		/// included with 3 selected and row B excluded with 5 gives 1 folder and 3 files.
		/// </summary>
		protected void CountFoldersAndFiles(ref int folders, ref int files)
		{
			folders = files = 0;
			foreach(SearchResultsPanel srp in resultsPanel.Controls)
			{
				if(srp.Folder.Include)
				{
					folders = folders + 1;
					files = files + srp.GetSelectedCount();
				}
			}
		}

		protected void SetShareButtonState(bool s)
		{
			shareButton.Enabled = s;
		}

		/// <summary>
		/// Sharing is enabled only when at least one selected file sits in an included folder.
		/// </summary>
		protected void SetShareButtonState()
		{
			int folders = 0;
			int files = 0;
			CountFoldersAndFiles(ref folders, ref files);
			SetShareButtonState(files > 0);
		}

		private void rf_OnIncludeChanged()
		{
			UpdateSelectedLabel();
			SetShareButtonState();
		}

		private void srp_OnFileSelectionsChanged()
		{
			UpdateSelectedLabel();
			SetShareButtonState();
		}

		/// <summary>
		/// The dialog is initialized from the current class's options, and changes are applied only
		/// on OK.
		/// </summary>
		private void OnAdvancedOptionsClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			using(SearchOptions so = new SearchOptions())
			{
				so.Initialize(aso);
				if(UIUtility.Singleton.ShowDialogSmart(so) == DialogResult.OK)
				{
					so.Apply();
				}
			}
		}

		#region -- OK --
		/// <summary>
		/// Only a false result from AutoShare shows the warning; a declined confirmation returns
		/// true and stays silent.
		/// </summary>
		private void OnShareFiles(object sender, System.EventArgs e)
		{
			if(!AutoShare())
			{
				EWM.MessageBox("There was a problem sharing your files.", "Share Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Confirms, resolves or creates the target group, then adds each included folder's
		/// included files to the group's shared folder. closeForm stays true unless the user
		/// declines, and only then are the results cleared. The finally block always re-runs
		/// SelectFileClass so the group choice reflects any group just created.
		/// </summary>
		protected bool AutoShare()
		{
			ShareFeedbackForm fb = null;
			bool closeForm = true;

			try
			{
				UnExpandFilesList(this, EventArgs.Empty);
				int folders = 0, files = 0;
				CountFoldersAndFiles(ref folders, ref files);
				string fxs = files == 1 ? "file" : "files";
				string fdxs = folders == 1 ? "folder" : "folders";
				string type = (fileClasses[fileClassIndex] as FileClass).title;
				// One trailing "s" is cut: "Documents" becomes "Document", and "Music" is left
				// unchanged.
				if(type.EndsWith("s")) type = type.Substring(0, type.Length - 1);
				GroupItem gi = groupProxies[groupProxyIndex] as GroupItem;
				// "your" for the placeholder group, otherwise the creator's nickname with "'s".
				string owner = gi.group == null ? "your" : gi.group.Creator.Nickname + "'s";
				string groupName = gi.Name;
				string message = string.Format("You are about to share {0} {1} {2} in {3} {4} in {5} group '{6}'.\n\nContinue ?", files, type, fxs, folders, fdxs, owner, groupName);
				if(DialogResult.Yes != EWM.MessageBox(message, "Confirm Share", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					closeForm = false;
					return true;
				}

				// The form is disabled while files are added; the finally block enables it again
				// on every path.
				base.Enabled = false;
				fb = new ShareFeedbackForm();
				// The feedback form is owned by the topmost tracked form, or the main window when
				// none is tracked, and centered on it: X = owner X + owner width / 2 - own width /
				// 2.
				Form mainForm = ModalTracker.Singleton.GetTop() == null ? App.AppInstance.PrimaryWindow.Form : ModalTracker.Singleton.GetTop();
				mainForm.AddOwnedForm(fb);
				fb.Location = new Point(fb.Owner.Location.X + fb.Owner.Width / 2 - fb.Width / 2, fb.Owner.Location.Y + fb.Owner.Height / 2 - fb.Height / 2);
				ModalTracker.Singleton.AddForm(fb);
				fb.Show();
				mainForm.Activate();
				mainForm.BringToFront();

				// May create the group on the server; a null result ends the share as a failure.
				Group group = GetShareGroup();
				if(group == null)
				{
					return false;
				}
				else
				{
					lastShareGroup = group;
				}

				Grouper.Sharing.IBrowseFolder membership = App.BrowseMgr.GetMembership(App.AppInstance.CurrentUser, group);
				if(membership == null)
				{
					return false;
				}
				Grouper.Sharing.SharedFolder sf = membership as Grouper.Sharing.SharedFolder;

				foreach(SearchResultsPanel srp in resultsPanel.Controls)
				{
					if(srp.Folder.Include)
					{
						// Each folder is added under its last path segment with only its included
						// files; CancelSharing is checked after each row, so a cancel takes effect
						// between folders.
						string dirName = Path.GetFileName(srp.Folder.Path);
						ArrayList files2 = new ArrayList();
						foreach(ResultsFile rf in srp.Folder.Files)
						{
							if(rf.Include) files2.Add(rf.Name);
						}
						sf.AddNewDirAndExplicitFiles(dirName, files2, fb);
					}
					if(fb.CancelSharing()) break;
				}
			}
			catch
			{
				// Any exception reports failure; the finally block still closes the feedback form
				// and restores the dialog.
				return false;
			}
			finally
			{
				if(fb != null)
				{
					fb.EndFeedback();
					fb.Close();
					fb = null;
				}

				base.Enabled = true;
				base.Activate();
				base.BringToFront();

				if(closeForm) ClearSearch();
				SelectFileClass(this.fileClassIndex);
			}
			return true;
		}

		/// <summary>
		/// Returns the selected entry's group; for the placeholder it creates one on the server
		/// from the entry's name and description behind a modal wait popup, which the finally block
		/// removes. On success the event is fired and a new entry is appended; on a duplicate name
		/// or the group limit a message explains why, and whatever group CreateGroup returned is
		/// passed back.
		/// </summary>
		protected Group GetShareGroup()
		{
			GroupItem gi = groupProxies[groupProxyIndex] as GroupItem;
			Group group = gi.group;
			if(group == null)
			{
				PopupRequest pr = null;
				Grouper.Network.UsersService.CreateGroupResCode ret = 0;
				try
				{
					// We need to create the group.
					pr = new PopupRequest("Creating New Group.\n\nPlease Wait.", true);
					pr.Priority = 1073741823;
					PopupFormManager.Singleton.QueuePopup(pr, Grouper.Sharing.PopupFlags.Modal);

					// Attempt to Create Group.
					ret = App.AppInstance.ConnManager.CreateGroup(App.AppInstance.CurrentUser,
						App.AppInstance.GetUserPwordHash(App.AppInstance.CurrentUser.ID), gi.Name, gi.Description,
						false, out group);

					switch(ret)
					{
						case Grouper.Network.UsersService.CreateGroupResCode.OK:
							App.AppInstance.FireGroupCreatedEvent(group);
							GroupItem newGroup = new GroupItem();
							newGroup.group = group;
							groupProxies.Add(newGroup);
							ProfileImage pi = ProfileImage.Create(group);
							newGroup.image = pi.GetImage().Clone() as Image;
							break;
						case Grouper.Network.UsersService.CreateGroupResCode.DuplicateName:
							EWM.MessageBox("You have previously created the Group, " + gi.Name + ".\r\n" +
								"Each of your groups must have a unique name.\r\n" +
								"Please type in a different name.", "Group Name In Use", MessageBoxButtons.OK, MessageBoxIcon.Information);
							break;
						case Grouper.Network.UsersService.CreateGroupResCode.OverMaxGroups:
							EWM.MessageBox("You have reached the maximum number of groups.\r\n" +
								"Consider deleting inactive groups first.", "Can Not Create Groupe", MessageBoxButtons.OK, MessageBoxIcon.Information);
							break;
					}
				}
				finally
				{
					PopupFormManager.Singleton.CancelPopup(pr);
				}
			}
			return group;
		}
		#endregion
	}
}
