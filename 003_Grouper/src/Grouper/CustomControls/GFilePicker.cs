/*
 * Provides a modal open/save file dialog that lists files from the local shell namespace, or from
 * a share browser, narrows them with extension filters, and hands back the chosen paths. Callers
 * set Filter or SetFilter, OpenDialog, MultiSelect and InitialSelections, then LocalPath, in that
 * order, because the next completed browse uses the initial selections and then clears them.
 * Events from the local browser drive the busy indicator, the back/forward history, the
 * quick-access drop-down and the names box. When the dialog closes with OK, OnClosing checks the
 * selection or the save name and may cancel. A successful close records the folder used in the
 * per-thread persistentLocal table, keyed by the value the caller gave to LocalPath.
 */
#region Using directives

using BriraRex.Core;
using Grouper.GroovieLib;
using Grouper.History;
using Grouper.Sharing.Utils;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

#endregion

namespace Grouper.CustomControls {

    /// <summary>
    /// Dialog form that hosts a local browser and a share browser in one shared area, with a
    /// left-hand quick-access icon list, a "Look in" drop-down and name/filter fields along the
    /// bottom.
    /// </summary>
    public class GFilePicker : GDialog {
        /// <summary>
        /// Bit flags read by SetFilter, which tests them in a fixed order: Pictures, Audio, Videos,
        /// PhotoshopAlbum, PicturesAndVideo, AllFiles. That order is not numeric order, because
        /// PicturesAndVideo (0x0008) is listed after PhotoshopAlbum (0x0010). All sets every bit,
        /// so it produces every entry.
        /// </summary>
        [Flags]
        public enum FilterTypes : int {
            None = 0x0000,
            Pictures = 0x0001,
            Audio = 0x0002,
            Videos = 0x0004,
            PicturesAndVideo = 0x0008,
            PhotoshopAlbum = 0x0010,
            AllFiles = 0x1000,
            All = 0xFFFF
        }

        /// <summary>
        /// Maps the path a caller assigned to LocalPath to the folder actually used the last time a
        /// dialog closed with OK. The LocalPath setter reads it and OnClosing writes it; being
        /// ThreadStatic, each thread keeps its own table.
        /// </summary>
        [ThreadStatic]
        protected static Hashtable persistentLocal = new Hashtable();

        private BitmapButton actionButton;
        private TextRegion lookInLabel;
        private GCombo quickDropDown;
        private GShareBrowser shareBrowser;
        private GLocalBrowser localBrowser;
        private TextRegion filenameLabel;
        private TextRegion textRegion1;
        private BitmapButton cancelButton;
        private GText namesTextBox;
        private GCombo filterCombo;
        private GCheckBox networkCheckbox;
        private GList quickList;
        private BitmapButton backButton;
        private BitmapButton forwardButton;
        private GBalls balls;
        private TextRegion textRegion2;
        private TextRegion textRegion3;
        private GCheckBox removableCheckbox;

        /// <summary>
        /// Null means the default captions "&amp;Open" or "&amp;Save As" are used by
        /// ConfigureForOpen and ConfigureForSave.
        /// </summary>
        protected string actionText;
        /// <summary>
        /// Starts false, so the constructor configures the form for saving until a caller sets
        /// OpenDialog.
        /// </summary>
        protected bool openDialog;
        protected bool allowFolders = false;
        protected string defaultExtension;
        protected bool useCheckboxes;
        protected bool showLocal;
        protected bool multiSelect;
        protected string localPath;
        /// <summary>
        /// The unresolved value handed to LocalPath or SetLocalPath; OnClosing uses it as the
        /// persistentLocal key, so the remembered folder is found by what the caller asked for
        /// rather than by where the user ended up.
        /// </summary>
        private string localPathKey;
        /// <summary>
        /// Paths to preselect; consumed and set back to null by the next completed local browse.
        /// </summary>
        protected ArrayList initialSelections;
        protected string filter;
        protected GHistory history;
        /// <summary>
        /// Image provider registered with quickList in the constructor; kLILP is the index Add
        /// returned, used in GImageIndex to choose this provider for an item's thumbnail.
        /// </summary>
        protected SysImageListProvider lilp;
        protected int kLILP;
        /// <summary>
        /// Second quickList image provider; kIIP is its registration index, used for the desktop
        /// item.
        /// </summary>
        protected IconImageProvider iip;
        protected int kIIP;
        /// <summary>
        /// Filter applied to listed files; null makes localBrowser_OnFilterItem return false for
        /// every item.
        /// </summary>
        protected GFileFilter currentFilter;

        [Category("Grouper"), Description("Text that replaces open/save as default/action button"), Browsable(true)]
        public string ActionText {
            get {
                return actionText;
            }
            set {
                actionText = value;
                // Updates the button at once; the window caption only changes the next time
                // ConfigureForOpen or ConfigureForSave runs.
                actionButton.Text = value;
            }
        }

        [Category("Grouper"), Description("If true the user can select folders as valid returns"), Browsable(true)]
        public bool AllowFolders {
            get {
                return allowFolders;
            }
            set {
                allowFolders = value;
            }
        }

        [Category("Grouper"), Description("Are we an open or save dialog"), DefaultValue(true), Browsable(true)]
        public bool OpenDialog {
            get {
                return openDialog;
            }
            set {
                openDialog = value;

                // The setter reapplies the configuration on every assignment, even when the value
                // is unchanged.
                if (openDialog) {
                    ConfigureForOpen();
                } else {
                    ConfigureForSave();
                }
            }
        }

        [Category("Grouper"), Description("In save mode, if the user doesn't specify an extension, this will be added"), Browsable(true)]
        public string DefaultExtension {
            get {
                return defaultExtension;
            }
            set {
                defaultExtension = value;
            }
        }

        [Category("Grouper"), Description("Use checkboxes to make selections"), DefaultValue(false), Browsable(true)]
        protected bool UseCheckboxes {
            get {
                return useCheckboxes;
            }
            set {
                useCheckboxes = value;
                // Column 0 of each browser list carries the check boxes; the Check All and Uncheck
                // All labels are shown only in checkbox mode.
                if (localBrowser != null) {
                    localBrowser.List.Columns[0].Checkboxes = useCheckboxes;
                }
                if (shareBrowser != null) {
                    shareBrowser.List.Columns[0].Checkboxes = useCheckboxes;
                }

                textRegion2.Visible = textRegion3.Visible = useCheckboxes;
            }
        }

        [Category("Grouper"), Description("Show local browser or share browser"), DefaultValue(true), Browsable(true)]
        public bool ShowLocal {
            get {
                return showLocal;
            }
            set {
                // Acts only on a change; the constructor sets the field directly and calls
                // SwitchToLocal itself.
                if (showLocal != value) {
                    showLocal = value;
                    if (showLocal) {
                        SwitchToLocal();
                    } else {
                        SwitchToShared();
                    }
                }
            }
        }

        [Category("Grouper"), Description("Allow for multi-selection"), DefaultValue(false), Browsable(true)]
        public bool MultiSelect {
            get {
                return multiSelect;
            }
            set {
                // Multi-selection is done by checking items, so turning it on also turns on check
                // boxes, and selection reads then go to CheckedPaths instead of SelectedPaths.
                multiSelect = localBrowser.List.MultiSelect = shareBrowser.List.MultiSelect = value;
                UseCheckboxes = multiSelect;
            }
        }

        [Category("Grouper"), Description("Current / default path for local browser. At runtime dialog will use the last path that was actually used for this path."), Browsable(true)]
        public string LocalPath {
            get {
                return localPath;
            }
            set {
                // Example: a caller sets "C:\Photos" and an earlier OK close stored
                // "C:\Photos\Trip" under that key, so the dialog opens in C:\Photos\Trip. The
                // getter returns this resolved path, not the key.
                string path = value;
                localPathKey = value;
                if (path != null && persistentLocal[path] != null) {
                    path = persistentLocal[path] as string;
                }

                // Directory.Exists returns false for null or malformed paths, and anything it
                // throws is swallowed, so every unusable path falls back to DefaultPath.
                bool dirExists = false;
                try {
                    dirExists = Directory.Exists(path);
                } catch { }

                if (!dirExists) {
                    path = DefaultPath;
                }

                localPath = path;
                localBrowser.BrowseTo(path);
            }
        }

        /// <summary>
        /// Skips the persistentLocal lookup; with rootAlternative false it browses to the given
        /// path even when the folder does not exist.
        /// </summary>
        public void SetLocalPath(string s, bool rootAlternative) {
            string path = s;
            localPathKey = s;
            bool dirExists = false;
            try {
                dirExists = Directory.Exists(path);
            } catch { }
            if (!dirExists) {
                if (rootAlternative)
                    path = DefaultPath;
            }

            localPath = path;
            localBrowser.BrowseTo(path);
        }

        /// <summary>
        /// Returns the Personal special folder when it exists; otherwise, or if the lookup throws,
        /// it returns a fixed shell namespace path string.
        /// </summary>
        protected string DefaultPath {
            get {
                string def = null;
                try {
                    def = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (!Directory.Exists(def))
                        def = null;
                } catch {
                    def = null;
                }

                if (def == null)
                    def = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";

                return def;
            }
        }

        [Category("Grouper"), Description("Initial selections for whatever folder is browsed. Must be set before LocalPath"), Browsable(false)]
        public ArrayList InitialSelections {
            get {
                return initialSelections;
            }
            set {
                initialSelections = value;
            }
        }

        /// <summary>
        /// First checked or selected path in local mode, folders included; null in share mode or
        /// when nothing is chosen.
        /// </summary>
        public string FileName {
            get {
                if (showLocal) {
                    if (useCheckboxes) {
                        if (localBrowser.CheckedPaths.Count > 0) {
                            return (string)localBrowser.CheckedPaths[0];
                        }
                    } else {
                        if (localBrowser.SelectedPaths.Count > 0) {
                            return (string)localBrowser.SelectedPaths[0];
                        }
                    }
                }
                return null;
            }
        }

        public string Filter {
            get {
                return filter;
            }

            set {
                // Reads the string as alternating title and pattern pairs. For example,
                // "Pictures|.jpg;.png|All Files|*.*" gives two combo entries titled "Pictures" and
                // "All Files", each tagged with a GFileFilter built from its pair.
                filter = value;
                string[] qq = filter.Split('|');
                filterCombo.Items.Clear();

                for (int i = 0; i < qq.Length; i += 2) {
                    GFileFilter item = new GFileFilter(qq[i], qq[i + 1]);
                    filterCombo.AddItem(new GItem(qq[i], item));
                }

                // The first entry is selected and currentFilter is assigned directly here, so
                // filtering is in place before any browse.
                if (filterCombo.Items.Count > 0) {
                    filterCombo.List.SelectItem(0);

                    currentFilter = filterCombo.List.Items[0].Tag as GFileFilter;
                }
            }
        }

        /// <summary>
        /// Builds a Filter string from the flags; il counts the entries added so far and sil
        /// records the index of the entry equal to selection. Example: ft = Pictures | AllFiles and
        /// selection = AllFiles give entries 0 and 1, sil = 1, and the combo selects "All Files". A
        /// combined selection value matches no single test, so entry 0 stays selected.
        /// </summary>
        public void SetFilter(FilterTypes ft, FilterTypes selection) {
            string f = string.Empty;
            int sil = -1;
            int il = 0;
            if ((ft & FilterTypes.Pictures) != 0) {
                string pictures = GetFilterString(ThumbnailCreator.ImageExtensions, "Picture Files");
                if (f.Length == 0)
                    f = pictures;
                else
                    f = f + "|" + pictures;

                if (selection == FilterTypes.Pictures)
                    sil = il;

                il++;
            }

            if ((ft & FilterTypes.Audio) != 0) {
                // Audio extensions are a fixed literal, unlike the other categories, which come
                // from extension arrays.
                string audio = "Audio files|.wma;.wav;.mp3;.aac;.m4a";
                if (f.Length == 0)
                    f = audio;
                else
                    f = f + "|" + audio;

                if (selection == FilterTypes.Audio) {
                    sil = il;
                }

                il++;
            }

            if ((ft & FilterTypes.Videos) != 0) {
                string video = GetFilterString(AllVideoExtensions(), "Video Files");
                if (f.Length == 0)
                    f = video;
                else
                    f = f + "|" + video;

                if (selection == FilterTypes.Videos) {
                    sil = il;
                }

                il++;
            }

            if ((ft & FilterTypes.PhotoshopAlbum) != 0) {
                string ps = GetFilterString(new string[] { ".psa" }, "Adobe Photoshop Album");
                if (f.Length == 0)
                    f = ps;
                else
                    f = f + "|" + ps;

                if (selection == FilterTypes.PhotoshopAlbum) {
                    sil = il;
                }

                il++;
            }

            if ((ft & FilterTypes.PicturesAndVideo) != 0) {
                // Image extensions first, then every video extension, joined into one entry.
                string[] m = new string[ThumbnailCreator.ImageExtensions.Length + AllVideoExtensions().Length];
                ThumbnailCreator.ImageExtensions.CopyTo(m, 0);
                AllVideoExtensions().CopyTo(m, ThumbnailCreator.ImageExtensions.Length);
                string both = GetFilterString(m, "Video and Picture Files");
                if (f.Length == 0)
                    f = both;
                else
                    f = f + "|" + both;

                if (selection == FilterTypes.PicturesAndVideo)
                    sil = il;

                il++;
            }

            if ((ft & FilterTypes.AllFiles) != 0) {
                string all = "All Files|*.*";
                if (f.Length == 0)
                    f = all;
                else
                    f = f + "|" + all;

                if (selection == FilterTypes.AllFiles)
                    sil = il;

                il++;
            }

            // Assigning Filter rebuilds the combo and selects entry 0; only afterwards is the
            // requested entry selected.
            Filter = f;

            if (sil >= 0) {
                filterCombo.SelectedIndex = sil;
            }
        }

        /// <summary>
        /// Cache filled on the first call and reused for the life of the instance: ThumbnailCreator
        /// video extensions followed by the QuickTime registration list.
        /// </summary>
        protected string[] vx = null;
        protected string[] AllVideoExtensions() {
            if (vx == null) {
                vx = new string[ThumbnailCreator.VideoExtensions.Length + QTFileRegistration.QTVideoExtensions.Length];
                ThumbnailCreator.VideoExtensions.CopyTo(vx, 0);
                QTFileRegistration.QTVideoExtensions.CopyTo(vx, ThumbnailCreator.VideoExtensions.Length);
            }
            return vx;
        }

        /// <summary>
        /// Joins extensions with ';' after the title and a '|', e.g. {".jpg", ".png"} with
        /// "Pictures" gives "Pictures|.jpg;.png". An empty array leaves str null, which
        /// concatenates as nothing, giving "Pictures|".
        /// </summary>
        protected string GetFilterString(string[] exts, string title) {
            string str = null;
            foreach (string ext in exts) {
                if (str == null)
                    str = ext;
                else
                    str = str + ";" + ext;
            }

            return title + "|" + str;
        }

        /// <summary>
        /// InitializeComponent must run first, because every later step and property setter touches
        /// the controls it creates. Since openDialog is still false here, ConfigureForSave runs and
        /// forces single selection without folders. localPath is still null during SwitchToLocal,
        /// so no browse happens until LocalPath or OnLoad sets it.
        /// </summary>
        public GFilePicker() {
            App.FixFPU();
            InitializeComponent();

            localBrowser.List.Columns[0].Checkboxes = useCheckboxes;
            shareBrowser.List.Columns[0].Checkboxes = useCheckboxes;
            Filter = @"All Files (*.*)|*.*";
            // Makes the drop-down list rows as tall as the combo's own client area, so the
            // owner-drawn quick items fit.
            quickDropDown.List.ItemHeight = quickDropDown.ClientRectangle.Height;

            lilp = new SysImageListProvider();
            lilp.ImageListSize = SysImageListSize.largeIcons;
            lilp.IconSize = new Size(32, 32);
            kLILP = quickList.ThumbnailModeImageProviders.Add(lilp);
            iip = new IconImageProvider();
            iip.IconSize = new Size(32, 32);
            kIIP = quickList.ThumbnailModeImageProviders.Add(iip);

            if (openDialog) {
                ConfigureForOpen();
            } else {
                ConfigureForSave();
            }

            quickList.ImageSize = 70;
            showLocal = true;
            SwitchToLocal();

            localBrowser.List.SelectionChanged += new GList.GList_SelectionChangedDelegate(LocalListSelectionChanged);
            localBrowser.List.CheckChanged += new GList.GList_CheckChangedDelegate(LocalListCheckSelectionChanged);

            // History is created after SwitchToLocal; OnAfterLocalBrowseComplete checks it for
            // null because of this.
            history = new GHistory();
            history.OnHistoryChanged += new GHistory.HistoryChangedDelegate(history_OnHistoryChanged);

            // Brings the Check All/Uncheck All labels in line with the initial multiSelect value.
            UseCheckboxes = multiSelect;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e) {
            // Routed through the LocalPath setter so the remembered-folder lookup and the fallback
            // to DefaultPath both apply.
            if (localPath == null) {
                LocalPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyComputer);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// The rectangle spanning both browsers' bounds lets whichever browser is shown fill the
        /// whole area that the designer split between them.
        /// </summary>
        protected void SwitchToLocal() {
            Rectangle r1 = localBrowser.Bounds;
            Rectangle r2 = shareBrowser.Bounds;
            Rectangle r3 = Rectangle.FromLTRB(Math.Min(r1.X, r2.X), Math.Min(r1.Y, r2.Y), Math.Max(r1.Right, r2.Right), Math.Max(r1.Bottom, r2.Bottom));
            localBrowser.BringToFront();

            localBrowser.Visible = true;
            localBrowser.Bounds = r3;
            shareBrowser.Visible = false;

            // Runs only the first time, before the browser has a current path. If the requested
            // folder exists, the method browses there, selects the matching drop-down entry
            // (case-insensitive) and returns early, leaving quickList unbuilt.
            if (localBrowser.CurrentPath == null && localPath != null) {
                if (localPath != null && System.IO.Directory.Exists(localPath)) {
                    localBrowser.BrowseTo(localPath);
                    foreach (GItem qqqq in quickDropDown.List.Items) {
                        GQuickItem gqi = qqqq.Tag as GQuickItem;
                        if (string.Compare((gqi.folder as Shell32.Folder2).Self.Path, localPath, true) == 0) {
                            quickDropDown.List.SelectItem(qqqq);
                            break;
                        }
                    }
                    return;
                } else {
                    // Without a usable folder it fills the drop-down and prefers the entry whose
                    // path equals the fixed shell path string. Otherwise it takes index 1 when
                    // there are two or more entries and index 0 when there is one.
                    localBrowser.BuildShortcutDropDown();
                    if (quickDropDown.List.Items.Count > 0) {
                        int startSel = -1;
                        foreach (GItem qqqq in quickDropDown.List.Items) {
                            GQuickItem gqi = qqqq.Tag as GQuickItem;
                            if (gqi != null && (gqi.folder as Shell32.Folder2).Self.Path == "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}") {
                                startSel = qqqq.Index;
                                break;
                            }
                        }

                        if (startSel == -1) {
                            if (quickDropDown.List.Items.Count > 1)
                                startSel = 1;
                            else
                                startSel = 0;
                        }

                        quickDropDown.List.SelectItem(startSel);
                        GQuickItem gq = quickDropDown.List.Items[startSel].Tag as GQuickItem;
                        localBrowser.BrowseTo((gq.folder as Shell32.Folder2).Self.Path);
                    } else {
                        localBrowser.BrowseTo("::{20D04FE0-3AEA-1069-A2D8-08002B30309D}");
                    }
                }
            }

            // Rebuilds the left icon list: the desktop first, then the Personal, My Videos and My
            // Pictures folders. A folder is skipped when SHGetSpecialFolderPath fails or the shell
            // returns no folder.
            quickList.Items.Clear();

            Shell32.Folder f = UIUtility.Singleton.NameSpace(Shell32.ShellSpecialFolderConstants.ssfDESKTOP);
            if (f != null) {
                GItem gi = new GItem(f.Title, f);
                gi.SubItems[0].ThumbnailsModeImageIndexes.Add(new GImageIndex(kIIP, 1));

                quickList.Items.Add(gi);
            }

            foreach (int w32 in new int[] { (int)Win32NameSpace.W32.CSIDL.PERSONAL, (int)Win32NameSpace.W32.CSIDL.MYVIDEO, (int)Win32NameSpace.W32.CSIDL.MYPICTURES }) {

                // The API writes into a caller-supplied buffer, which is sized MAX_PATH here.
                StringBuilder path = new StringBuilder(Win32NameSpace.W32.MAX_PATH);

                if (Win32NameSpace.W32.SHGetSpecialFolderPath(
                       IntPtr.Zero,
                       path,
                       w32,
                       false)) {

                    string fname = path.ToString();
                    Shell32.Folder fold = UIUtility.Singleton.GetFolder(fname);
                    if (fold != null) {

                        GItem gi = new GItem(fold.Title, fold);
                        gi.SubItems[0].ThumbnailsModeImageIndexes.Add(new GImageIndex(kLILP, lilp.IconIndex(fname, true)));
                        quickList.Items.Add(gi);
                    }
                }
            }
        }

        /// <summary>
        /// Same bounds merge as SwitchToLocal; no browse or quick-list work is done for the share
        /// browser.
        /// </summary>
        protected void SwitchToShared() {
            Rectangle r1 = localBrowser.Bounds;
            Rectangle r2 = shareBrowser.Bounds;
            Rectangle r3 = Rectangle.FromLTRB(Math.Min(r1.X, r2.X), Math.Min(r1.Y, r2.Y), Math.Max(r1.Right, r2.Right), Math.Max(r1.Bottom, r2.Bottom));
            shareBrowser.BringToFront();

            shareBrowser.Visible = true;
            shareBrowser.Bounds = r3;
            localBrowser.Visible = false;
        }

        /// <summary>
        /// The button keeps the '&amp;' mnemonic, while the caption drops one leading '&amp;';
        /// "&amp;Open" shows as "Open" in the title bar. The names box is read-only because it only
        /// echoes the selection.
        /// </summary>
        protected void ConfigureForOpen() {
            actionButton.Text = this.Text = actionText == null ? "&Open" : actionText;
            if (this.Text[0] == '&')
                this.Text = this.Text.Remove(0, 1);

            namesTextBox.ReadOnly = true;
        }

        /// <summary>
        /// Save mode allows typing a name and forces single selection without check boxes or
        /// folders; setting MultiSelect false already clears UseCheckboxes, and the second
        /// assignment repeats it.
        /// </summary>
        protected void ConfigureForSave() {
            actionButton.Text = this.Text = actionText == null ? "&Save As" : actionText;
            if (this.Text[0] == '&')
                this.Text = this.Text.Remove(0, 1);

            namesTextBox.ReadOnly = false;

            MultiSelect = false;
            UseCheckboxes = false;
            AllowFolders = false;
        }

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Designer layout and event wiring. The action button carries DialogResult.OK and is the
        /// AcceptButton, so pressing it starts closing and runs OnClosing. The local browser starts
        /// with IgnoreNetwork and IgnoreRemovable true, matching the two unchecked boxes.
        /// </summary>
        private void InitializeComponent() {
            this.actionButton = new BitmapButton();
            this.cancelButton = new BitmapButton();
            this.lookInLabel = new TextRegion();
            this.quickDropDown = new GCombo();
            this.shareBrowser = new GShareBrowser();
            this.localBrowser = new GLocalBrowser();
            this.filenameLabel = new TextRegion();
            this.textRegion1 = new TextRegion();
            this.filterCombo = new GCombo();
            this.namesTextBox = new GText();
            this.quickList = new GList();
            this.backButton = new BitmapButton();
            this.forwardButton = new BitmapButton();
            this.balls = new GBalls();
            this.textRegion2 = new TextRegion();
            this.textRegion3 = new TextRegion();
            this.networkCheckbox = new GCheckBox();
            this.removableCheckbox = new GCheckBox();
            this.SuspendLayout();
            // 
            // actionButton
            // 
            this.actionButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.actionButton.BackColor = Color.Transparent;
            this.actionButton.CapInset = 2;
            this.actionButton.DialogResult = DialogResult.OK;
            this.actionButton.ForceDown = false;
            this.actionButton.Location = new Point(545, 455);
            this.actionButton.Name = "actionButton";
            this.actionButton.Size = new Size(82, 23);
            this.actionButton.TabIndex = 8;
            this.actionButton.Text = "Action";
            this.actionButton.TextColorDisabled = Color.FromArgb(105, 105, 105);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cancelButton.BackColor = Color.Transparent;
            this.cancelButton.CapInset = 2;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.ForceDown = false;
            this.cancelButton.Location = new Point(545, 486);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(82, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextColorDisabled = Color.FromArgb(105, 105, 105);
            // 
            // lookInLabel
            // 
            this.lookInLabel.BackColor = Color.Transparent;
            this.lookInLabel.Enabled = false;
            this.lookInLabel.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.lookInLabel.HAlign = StringAlignment.Near;
            this.lookInLabel.HoverFont = null;
            this.lookInLabel.ImageBorder = 2;
            this.lookInLabel.ImageSize = new Size(0, 0);
            this.lookInLabel.Location = new Point(29, 17);
            this.lookInLabel.Name = "lookInLabel";
            this.lookInLabel.RollOver = false;
            this.lookInLabel.Size = new Size(53, 19);
            this.lookInLabel.StringTrimming = StringTrimming.Character;
            this.lookInLabel.TabIndex = 10;
            this.lookInLabel.TabStop = false;
            this.lookInLabel.Text = "Look &in:";
            this.lookInLabel.TextColorDisabled = Color.FromArgb(28, 49, 92);
            this.lookInLabel.TextColorHover = Color.White;
            this.lookInLabel.VAlign = StringAlignment.Near;
            // 
            // quickDropDown
            // 
            this.quickDropDown.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                | AnchorStyles.Right)));
            this.quickDropDown.BackColor = Color.White;
            this.quickDropDown.BorderColor = Color.FromArgb(28, 49, 92);
            this.quickDropDown.BorderStyle = BorderStyle.FixedSingle;
            this.quickDropDown.ForeColor = Color.FromArgb(28, 49, 92);
            this.quickDropDown.Location = new Point(106, 8);
            this.quickDropDown.Mode = GCombo.Modes.DropDownList;
            this.quickDropDown.Name = "quickDropDown";
            this.quickDropDown.ReadOnly = true;
            this.quickDropDown.SelectedIndex = -1;
            this.quickDropDown.Size = new Size(411, 34);
            this.quickDropDown.TabIndex = 12;
            this.quickDropDown.Text = "";
            this.quickDropDown.OnSelectionChanged += new GCombo.OnSelectionChangedDelegate(OnQuickSelectionChanged);
            this.quickDropDown.MouseEnter += new System.EventHandler(this.OnMouseEnterDropDown);
            this.quickDropDown.OnDrawItem += new GCombo.DrawItemDelegate(OnQuickComboDrawItem);
            // 
            // shareBrowser
            // 
            this.shareBrowser.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left)
                                | AnchorStyles.Right)));
            this.shareBrowser.BackColor = Color.FromArgb(247, 247, 247);
            this.shareBrowser.BorderColor = Color.FromArgb(28, 49, 92);
            this.shareBrowser.BorderStyle = BorderStyle.FixedSingle;
            this.shareBrowser.CurrentFolder = null;
            this.shareBrowser.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.shareBrowser.GroupMembersAsRoot = false;
            this.shareBrowser.Location = new Point(107, 49);
            this.shareBrowser.Name = "shareBrowser";
            this.shareBrowser.ShowCheckBoxes = false;
            this.shareBrowser.ShowLocator = false;
            this.shareBrowser.ShowPreview = false;
            this.shareBrowser.Size = new Size(248, 378);
            this.shareBrowser.TabIndex = 8;
            this.shareBrowser.Text = "";
            // 
            // localBrowser
            // 
            this.localBrowser.AllowActivation = false;
            this.localBrowser.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left)
                                | AnchorStyles.Right)));
            this.localBrowser.AutoSelect = false;
            this.localBrowser.BackColor = Color.FromArgb(247, 247, 247);
            this.localBrowser.BorderColor = Color.FromArgb(28, 49, 92);
            this.localBrowser.BorderStyle = BorderStyle.FixedSingle;
            this.localBrowser.EnableShareCommands = false;
            this.localBrowser.FlexibleSmartTips = true;
            this.localBrowser.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.localBrowser.IgnoreNetwork = true;
            this.localBrowser.IgnoreRemovable = true;
            this.localBrowser.Location = new Point(360, 49);
            this.localBrowser.Name = "localBrowser";
            this.localBrowser.ShowCheckBoxes = false;
            this.localBrowser.ShowLocator = false;
            this.localBrowser.ShowPreview = false;
            this.localBrowser.Size = new Size(263, 378);
            this.localBrowser.TabIndex = 0;
            this.localBrowser.Text = "";
            this.localBrowser.UseTypeIcons = false;
            this.localBrowser.OnFilterItem += new GLocalBrowser.FilterItemDelegate(localBrowser_OnFilterItem);
            this.localBrowser.OnAfterBrowse += new GLocalBrowser.AfterBrowseDelegate(OnAfterLocalBrowseComplete);
            this.localBrowser.OnItemsActivated += new GLocalBrowser.ItemsActivatedDelegate(OnLocalItemsActivated);
            this.localBrowser.OnNewQuickItems += new GLocalBrowser.NewQuickItemsDelegate(OnNewQuickItems);
            this.localBrowser.OnBeforeBrowse += new GLocalBrowser.BeforeBrowseDelegate(OnBeforeLocalBrowse);
            // 
            // filenameLabel
            // 
            this.filenameLabel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.filenameLabel.BackColor = Color.Transparent;
            this.filenameLabel.Enabled = false;
            this.filenameLabel.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.filenameLabel.HAlign = StringAlignment.Near;
            this.filenameLabel.HoverFont = null;
            this.filenameLabel.ImageBorder = 2;
            this.filenameLabel.ImageSize = new Size(0, 0);
            this.filenameLabel.Location = new Point(108, 458);
            this.filenameLabel.Name = "filenameLabel";
            this.filenameLabel.RollOver = false;
            this.filenameLabel.Size = new Size(69, 19);
            this.filenameLabel.StringTrimming = StringTrimming.Character;
            this.filenameLabel.TabIndex = 4;
            this.filenameLabel.TabStop = false;
            this.filenameLabel.Text = "File name:";
            this.filenameLabel.TextColorDisabled = Color.FromArgb(28, 49, 92);
            this.filenameLabel.TextColorHover = Color.White;
            this.filenameLabel.VAlign = StringAlignment.Near;
            // 
            // textRegion1
            // 
            this.textRegion1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.textRegion1.BackColor = Color.Transparent;
            this.textRegion1.Enabled = false;
            this.textRegion1.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.textRegion1.HAlign = StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new Size(0, 0);
            this.textRegion1.Location = new Point(108, 490);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new Size(93, 19);
            this.textRegion1.StringTrimming = StringTrimming.Character;
            this.textRegion1.TabIndex = 6;
            this.textRegion1.TabStop = false;
            this.textRegion1.Text = "Files of Type:";
            this.textRegion1.TextColorDisabled = Color.FromArgb(28, 49, 92);
            this.textRegion1.TextColorHover = Color.White;
            this.textRegion1.VAlign = StringAlignment.Near;
            // 
            // filterCombo
            // 
            this.filterCombo.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                                | AnchorStyles.Right)));
            this.filterCombo.BackColor = Color.White;
            this.filterCombo.BorderColor = Color.FromArgb(28, 49, 92);
            this.filterCombo.BorderStyle = BorderStyle.FixedSingle;
            this.filterCombo.Location = new Point(198, 487);
            this.filterCombo.Mode = GCombo.Modes.DropDownEdit;
            this.filterCombo.Name = "filterCombo";
            this.filterCombo.ReadOnly = true;
            this.filterCombo.SelectedIndex = -1;
            this.filterCombo.Size = new Size(323, 22);
            this.filterCombo.TabIndex = 7;
            this.filterCombo.Text = "";
            this.filterCombo.OnSelectionChanged += new GCombo.OnSelectionChangedDelegate(OnFilterChanged);
            // 
            // namesTextBox
            // 
            this.namesTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                                | AnchorStyles.Right)));
            this.namesTextBox.BackColor = Color.White;
            this.namesTextBox.BorderColor = Color.FromArgb(28, 49, 92);
            this.namesTextBox.BorderStyle = BorderStyle.FixedSingle;
            this.namesTextBox.Cursor = Cursors.IBeam;
            this.namesTextBox.EmptyText = "";
            this.namesTextBox.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.namesTextBox.Location = new Point(198, 456);
            this.namesTextBox.MaxText = 65536;
            this.namesTextBox.Name = "namesTextBox";
            this.namesTextBox.ReadOnly = true;
            this.namesTextBox.Size = new Size(323, 22);
            this.namesTextBox.TabIndex = 5;
            this.namesTextBox.Text = "";
            this.namesTextBox.OnTextActivated += new System.EventHandler(OnTextActivated);
            // 
            // quickList
            // 
            this.quickList.AllowColumnReorder = true;
            this.quickList.AllowContextMenu = false;
            this.quickList.AllowViewMenu = true;
            this.quickList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                                | AnchorStyles.Left)));
            this.quickList.BorderColor = Color.FromArgb(28, 49, 92);
            this.quickList.ComboSelect = false;
            this.quickList.CustomComparer = null;
            this.quickList.DrawSubItemImageMoreDetails = false;
            this.quickList.EnableInsertCursor = false;
            this.quickList.Gallery = false;
            this.quickList.GridStyle = GList.GridStyles.None;
            this.quickList.HeaderHeight = 32;
            this.quickList.ImageSize = 75;
            this.quickList.InsertCursorId = -1;
            this.quickList.ItemHeight = 20;
            this.quickList.KeepOne = false;
            this.quickList.LargeDetails = false;
            this.quickList.Location = new Point(9, 49);
            this.quickList.MultiSelect = false;
            this.quickList.Name = "quickList";
            this.quickList.ScrollBarFlag = GList.ScrollBarFlags.None;
            this.quickList.ShowColumnHeaders = true;
            this.quickList.ShowSelection = false;
            this.quickList.Size = new Size(90, 458);
            this.quickList.SortColumn = -1;
            this.quickList.SortDirection = GList.SortDirections.None;
            this.quickList.SubItemRenderer = null;
            this.quickList.TabIndex = 11;
            this.quickList.ViewMode = GList.ViewModes.Thumbnail;
            this.quickList.SelectionChanged += new GList.GList_SelectionChangedDelegate(OnQuickIconSelected);
            this.quickList.ActivateItems += new GList.GList_ActivationDelegate(OnQuickIconActivated);
            // 
            // backButton
            // 
            this.backButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.backButton.BackColor = Color.Transparent;
            this.backButton.CapInset = 2;
            this.backButton.Enabled = false;
            this.backButton.ForceDown = false;
            this.backButton.Location = new Point(529, 9);
            this.backButton.Name = "backButton";
            this.backButton.PictureID = "ButtonsGlobal_Back.png";
            this.backButton.Size = new Size(27, 31);
            this.backButton.TabIndex = 13;
            this.backButton.Text = "&Back";
            this.backButton.TextColorDisabled = Color.FromArgb(105, 105, 105);
            this.backButton.Click += new System.EventHandler(this.OnBackClicked);
            // 
            // forwardButton
            // 
            this.forwardButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.forwardButton.BackColor = Color.Transparent;
            this.forwardButton.CapInset = 2;
            this.forwardButton.Enabled = false;
            this.forwardButton.ForceDown = false;
            this.forwardButton.Location = new Point(556, 9);
            this.forwardButton.Name = "forwardButton";
            this.forwardButton.PictureID = "ButtonsGlobal_Forward.png";
            this.forwardButton.Size = new Size(27, 31);
            this.forwardButton.TabIndex = 14;
            this.forwardButton.Text = "&Forward";
            this.forwardButton.TextColorDisabled = Color.FromArgb(105, 105, 105);
            this.forwardButton.Click += new System.EventHandler(this.OnForwardClicked);
            // 
            // balls
            // 
            this.balls.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.balls.BackColor = Color.FromArgb(247, 247, 247);
            this.balls.Location = new Point(590, 8);
            this.balls.Name = "balls";
            this.balls.Size = new Size(32, 32);
            this.balls.TabIndex = 15;
            this.balls.Text = "";
            // 
            // textRegion2
            // 
            this.textRegion2.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.textRegion2.BackColor = Color.Transparent;
            this.textRegion2.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.textRegion2.HAlign = StringAlignment.Near;
            this.textRegion2.HoverFont = null;
            this.textRegion2.ImageBorder = 2;
            this.textRegion2.ImageSize = new Size(0, 0);
            this.textRegion2.Location = new Point(479, 428);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.Size = new Size(63, 17);
            this.textRegion2.StringTrimming = StringTrimming.Character;
            this.textRegion2.TabIndex = 2;
            this.textRegion2.Text = "Check All";
            this.textRegion2.TextColorDisabled = Color.LightGray;
            this.textRegion2.VAlign = StringAlignment.Near;
            this.textRegion2.Click += new System.EventHandler(this.CheckAll);
            // 
            // textRegion3
            // 
            this.textRegion3.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.textRegion3.BackColor = Color.Transparent;
            this.textRegion3.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.textRegion3.HAlign = StringAlignment.Near;
            this.textRegion3.HoverFont = null;
            this.textRegion3.ImageBorder = 2;
            this.textRegion3.ImageSize = new Size(0, 0);
            this.textRegion3.Location = new Point(553, 428);
            this.textRegion3.Name = "textRegion3";
            this.textRegion3.Size = new Size(70, 17);
            this.textRegion3.StringTrimming = StringTrimming.Character;
            this.textRegion3.TabIndex = 3;
            this.textRegion3.Text = "Uncheck All";
            this.textRegion3.TextColorDisabled = Color.LightGray;
            this.textRegion3.VAlign = StringAlignment.Near;
            this.textRegion3.Click += new System.EventHandler(this.UncheckAll);
            // 
            // networkCheckbox
            // 
            this.networkCheckbox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.networkCheckbox.Checked = false;
            this.networkCheckbox.Location = new Point(107, 428);
            this.networkCheckbox.Name = "networkCheckbox";
            this.networkCheckbox.Size = new Size(114, 17);
            this.networkCheckbox.TabIndex = 1;
            this.networkCheckbox.Text = "Network Places";
            this.networkCheckbox.TextColor = Color.FromArgb(28, 49, 92);
            this.networkCheckbox.TextColorDisabled = Color.FromArgb(124, 136, 162);
            this.networkCheckbox.CheckChanged += new System.EventHandler(this.OnNetworkCheckChange);
            // 
            // removableCheckbox
            // 
            this.removableCheckbox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.removableCheckbox.Checked = false;
            this.removableCheckbox.Location = new Point(240, 428);
            this.removableCheckbox.Name = "removableCheckbox";
            this.removableCheckbox.Size = new Size(133, 17);
            this.removableCheckbox.TabIndex = 16;
            this.removableCheckbox.Text = "Removable Drives";
            this.removableCheckbox.TextColor = Color.FromArgb(28, 49, 92);
            this.removableCheckbox.TextColorDisabled = Color.FromArgb(124, 136, 162);
            this.removableCheckbox.CheckChanged += new System.EventHandler(this.OnRemovableCheckboxChanged);
            // 
            // GFilePicker
            // 
            this.AcceptButton = this.actionButton;
            this.AutoScaleBaseSize = new Size(6, 15);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(636, 518);
            this.Controls.Add(this.removableCheckbox);
            this.Controls.Add(this.networkCheckbox);
            this.Controls.Add(this.balls);
            this.Controls.Add(this.forwardButton);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.quickList);
            this.Controls.Add(this.namesTextBox);
            this.Controls.Add(this.filterCombo);
            this.Controls.Add(this.localBrowser);
            this.Controls.Add(this.shareBrowser);
            this.Controls.Add(this.quickDropDown);
            this.Controls.Add(this.textRegion1);
            this.Controls.Add(this.filenameLabel);
            this.Controls.Add(this.lookInLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.actionButton);
            this.Controls.Add(this.textRegion2);
            this.Controls.Add(this.textRegion3);
            this.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Location = new Point(0, 0);
            this.MinimumSize = new Size(565, 447);
            this.Name = "GFilePicker";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "";
            this.Closing += new CancelEventHandler(this.OnClosing);
            this.ResumeLayout(false);

        }

        #region Event Handlers

        private void OnNetworkCheckChange(object sender, EventArgs e) {
            // A checked box shows network locations, so the browser's ignore flag is the inverse.
            localBrowser.IgnoreNetwork = !networkCheckbox.Checked;
        }

        void OnNewQuickItems(ArrayList newItems) {
            if (quickDropDown.List.SelectedItems.Count == 1) {
                string oldText = (quickDropDown.List.SelectedItems[0] as GItem).Text;
            }
            // Rebuilds the drop-down from the browser's new quick items, then reselects the entry
            // whose folder path equals the current path, compared case-insensitively.
            quickDropDown.Items.Clear();
            foreach (GQuickItem qi in newItems) {
                quickDropDown.AddItem(new GItem(qi.folder.Title, qi));
            }
            if (localBrowser.CurrentPath != null) {
                foreach (GItem qqqq in quickDropDown.List.Items) {
                    GQuickItem gqi = qqqq.Tag as GQuickItem;
                    if (string.Compare((gqi.folder as Shell32.Folder2).Self.Path, localBrowser.CurrentPath, true) == 0) {
                        quickDropDown.List.SelectItem(qqqq);
                        break;
                    }
                }
            }
        }

        void OnBeforeLocalBrowse(Shell32.Folder folder) {
            // Starts the busy indicator only for a real folder; OnAfterLocalBrowseComplete stops
            // it.
            if (folder != null) {
                balls.BeginBalls();
            }
        }

        void OnAfterLocalBrowseComplete(Shell32.Folder folder, string path) {
            // When both folder and path are null, nothing is recorded and the method returns
            // before stopping the indicator.
            if (folder == null && path == null)
                return;

            if (history != null) {
                history.AddHistoryItem(new GHistoryItem(path, folder));
            }

            quickDropDown.Text = path;

            //after a browse, clear the name text box
            namesTextBox.Text = string.Empty;

            //If the caller wants to preset the selections in the browser, set them here
            GItem first = null;
            // Each list item whose path equals one of the initial selections (case-insensitive) is
            // selected, and in checkbox mode also checked. The first match is scrolled into view.
            if (initialSelections != null) {
                foreach (string s in InitialSelections) {
                    foreach (GItem it in localBrowser.List.Items) {

                        GShellItem bb = it.Tag as GShellItem;

                        if (string.Compare(bb.Path, s, true) == 0) {
                            it.Checked = UseCheckboxes;
                            it.Selected = true;
                            if (first == null)
                                first = it;
                        }
                    }
                }

                localBrowser.List.MakeVisible(first);
            }

            // Cleared after every browse, so the selections apply only to the first folder shown
            // after they were set.
            initialSelections = null;
            balls.EndBalls();
        }

        bool OnQuickComboDrawItem(GList list, int itemIndex, PaintEventArgs e, Rectangle r, bool inList) {
            GItem gi = list.Items[itemIndex];
            GQuickItem qi = gi.Tag as GQuickItem;

            // The selection highlight is drawn only for rows inside the open list, never for the
            // closed combo face; the method returns true after drawing.
            GQuickItem.DrawQuickItem(e.Graphics, quickDropDown.Font, r, quickDropDown.BackColor, quickDropDown.ForeColor, UIPalette.Singleton.kSELECTION_COLOR, inList ? gi.Selected : false, qi, inList, true);

            return true;
        }

        void OnQuickSelectionChanged(GItem item) {
            GQuickItem qi = item.Tag as GQuickItem;
            if (qi != null && qi.folder != null) {
                // Choices in the drop-down are ignored while the share browser is shown.
                if (localBrowser.Visible) {
                    localBrowser.BrowseToFolder(qi.folder);
                }
            }
        }

        void OnLocalItemsActivated(ArrayList items) {
            // OnClosing still checks the selection and may cancel the close.
            DialogResult = DialogResult.OK; //<- this will cascade to various event handlers that will determine if the dialog should close automatically
        }

        /// <summary>
        /// Exactly one of this handler and the next one acts, depending on checkbox mode, so the
        /// names box follows whichever mechanism is active.
        /// </summary>
        void LocalListSelectionChanged() {
            if (useCheckboxes) {
                return;
            }

            UpdateSelections();
        }

        void LocalListCheckSelectionChanged() {
            if (!useCheckboxes) {
                return;
            }

            UpdateSelections();
        }
        #endregion

        /// <summary>
        /// Fills the names box from LocalSelections with file names only. Example: none gives "",
        /// one gives a.jpg, and two give "a.jpg" "b.jpg" with each name in quotes, separated by a
        /// space.
        /// </summary>
        protected void UpdateSelections() {
            if (showLocal) {
                ArrayList sels = LocalSelections();

                if (sels.Count == 0) {
                    namesTextBox.Text = string.Empty;
                } else if (sels.Count == 1) {
                    namesTextBox.Text = Path.GetFileName(sels[0] as string);
                } else {
                    string blah = string.Empty;
                    foreach (string s in sels) {
                        if (blah.Length > 0)
                            blah += " ";
                        blah += string.Format("\"{0}\"", Path.GetFileName(s));
                    }

                    namesTextBox.Text = blah;
                }
            }
        }

        /// <summary>
        /// With folders allowed, the browser's own list is returned as-is. Otherwise a new list
        /// keeps every path that is not an existing directory, including paths that no longer
        /// exist.
        /// </summary>
        public ArrayList LocalSelections() {
            ArrayList sels = useCheckboxes ? localBrowser.CheckedPaths : localBrowser.SelectedPaths;

            if (allowFolders)
                return sels;

            ArrayList ret = new ArrayList();
            foreach (string s in sels) {
                if (!Directory.Exists(s))
                    ret.Add(s);
            }

            return ret;
        }

        /// <summary>
        /// Resolves the typed name against the current folder. Example: folder C:\Docs, text
        /// "report" and defaultExtension "txt" give C:\Docs\report.txt, and "report." gives the
        /// same without a doubled dot. Empty text returns the folder itself, a name that is an
        /// existing directory (absolute or relative) returns that directory, and any exception
        /// returns null.
        /// </summary>
        public string GetSaveFileName() {
            try {
                string path = localBrowser.CurrentPath;
                if (path == null)
                    return null;

                if (namesTextBox.Text == null || namesTextBox.Text.Length == 0)
                    return path;

                try {
                    if (Directory.Exists(namesTextBox.Text))
                        return namesTextBox.Text;
                } catch { }

                try {
                    if (Directory.Exists(Path.Combine(localBrowser.CurrentPath, namesTextBox.Text)))
                        return Path.Combine(localBrowser.CurrentPath, namesTextBox.Text);
                } catch { }

                string fullPath = Path.Combine(path, namesTextBox.Text);

                if (defaultExtension != null) {
                    string existingExt = Path.GetExtension(fullPath);
                    // The dot is added only when the name does not already end with one;
                    // defaultExtension is then appended as given.
                    if (existingExt == null || existingExt == "." || existingExt.Length == 0) {
                        fullPath = string.Format("{0}{1}{2}", fullPath, fullPath.EndsWith(".") ? string.Empty : ".", defaultExtension);
                    }
                }

                return fullPath;
            } catch {
                return null;
            }
        }

        /// <summary>
        /// The result is true only for a plain file that the current filter does not match.
        /// Folders, items with a TargetFolder and existing directories always give false, so
        /// folders stay listed under any filter.
        /// </summary>
        bool localBrowser_OnFilterItem(GShellItem item) {
            if (currentFilter == null)
                return false;

            if (item.IsFolder)
                return false;

            if (item.TargetFolder != null)
                return false;

            if (Directory.Exists(item.Path))
                return false;

            return !currentFilter.Matches(item.Path);
        }

        protected void OnFilterChanged(GItem item) {
            currentFilter = null;
            // With nothing selected currentFilter stays null and the re-browse lists everything.
            if (filterCombo.List.SelectedItems.Count > 0) {
                currentFilter = (filterCombo.List.SelectedItems[0] as GItem).Tag as GFileFilter;
            }
            if (localBrowser.CurrentPath != null) {
                // Re-browsing the current folder rebuilds the list under the new filter.
                localBrowser.BrowseTo(localBrowser.CurrentPath);
            }
        }

        protected void OnClosing(object sender, CancelEventArgs e) {
            // Checks run only for an OK close; Cancel closes without checks and without updating
            // persistentLocal.
            if (DialogResult == DialogResult.OK) {
                if (showLocal && !openDialog) {
                    string sfd = GetSaveFileName();

                    if (sfd != null) {
                        bool fexists = false;
                        bool dexists = false;
                        try {
                            fexists = File.Exists(sfd);
                            dexists = Directory.Exists(sfd);
                        } catch { }

                        // In save mode, a typed name that resolves to a folder cancels the close
                        // and opens that folder, so Enter or the Save button navigates.
                        if (dexists) {
                            e.Cancel = true;
                            localBrowser.BrowseTo(sfd);
                        } else if (fexists) {
                            // An existing file needs confirmation; answering No keeps the dialog
                            // open.
                            string message = string.Format("The file {0} already exists.\n\nAre you sure you want to replace it ?", sfd);
                            DialogResult dr = EWM.MessageBox(message, "File Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                            if (dr == DialogResult.No) {
                                e.Cancel = true;
                            }
                        }
                    }
                }

                if (showLocal && openDialog) {
                    bool containsFolders = ContainsFolders();
                    bool containsFiles = ContainsFiles();

                    // In open mode, at least one selected path must exist on disk as a file or a
                    // folder.
                    if (!containsFolders && !containsFiles) {
                        if (useCheckboxes) {
                            EWM.MessageBox("Please select an item using the check boxes.", "Selection Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        } else {
                            EWM.MessageBox("Please select an item.", "Selection Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        DialogResult = DialogResult.None;
                        e.Cancel = true;
                        return;
                    }

                    // With folders disallowed, at least one file is required; DialogResult is
                    // reset so the dialog stays open.
                    if (!allowFolders && !containsFiles) {
                        e.Cancel = true;
                        DialogResult = DialogResult.None;
                        EWM.MessageBox("You cannot select folders to open.\n\nPlease Select at least one file.", "Selection Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (!allowFolders) {
                        if (containsFolders) {
                            // A mix of files and folders is accepted with a warning;
                            // LocalSelections later drops the folders.
                            EWM.MessageBox("The selected items include some folders which will\nbe ignored because you can only use files in this context.", "Selection Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }

                if (!e.Cancel && localPathKey != null) {
                    if (persistentLocal[localPathKey] != null) {
                        persistentLocal.Remove(localPathKey);
                    }
                    // Open mode remembers the current folder, save mode the directory of the save
                    // name. Example: LocalPath "C:\Photos" and a save to D:\Out\a.jpg store
                    // D:\Out, so the next dialog given C:\Photos opens there.
                    persistentLocal[localPathKey] = OpenDialog ? localBrowser.CurrentPath : Path.GetDirectoryName(GetSaveFileName());
                }
            }
        }

        protected bool ContainsFolders() {
            if (showLocal) {
                // Reads checked or selected paths by mode and tests them against the disk;
                // ContainsFiles below does the same for files. Paths that no longer exist count as
                // neither.
                ArrayList sels = useCheckboxes ? localBrowser.CheckedPaths : localBrowser.SelectedPaths;
                foreach (string var in sels) {
                    if (Directory.Exists(var))
                        return true;
                }
            }
            return false;
        }

        protected bool ContainsFiles() {
            if (showLocal) {
                ArrayList sels = useCheckboxes ? localBrowser.CheckedPaths : localBrowser.SelectedPaths;
                foreach (string var in sels) {
                    if (File.Exists(var))
                        return true;
                }
            }
            return false;
        }

        private void OnQuickIconSelected() {
            if (quickList.SelectedItems.Count == 0)
                return;

            if (showLocal) {
                // Quick icons hold the shell folder in their Tag, so the browser navigates to the
                // folder object rather than to a path.
                Shell32.Folder f = (quickList.SelectedItems[0] as GItem).Tag as Shell32.Folder;
                localBrowser.BrowseToFolder(f);
            }
        }

        private void OnQuickIconActivated() {
            // Activating a focused item that is not selected only selects it; navigation is left
            // to the selection handler above.
            if (quickList.FocusItem != null && !quickList.FocusItem.Selected) {
                quickList.SelectItem(quickList.FocusItem);
            }
        }

        void history_OnHistoryChanged(GHistory sender, bool canGoBack, bool canGoForward) {
            // Back and forward are enabled exactly as the history reports.
            backButton.Enabled = canGoBack;
            forwardButton.Enabled = canGoForward;
        }

        private void OnBackClicked(object sender, EventArgs e) {
            // The navigation runs inside the disposable scope returned by BeginHistoryNavigate,
            // which ends when the using block exits; the browser goes to the entry's Text.
            using (history.BeginHistoryNavigate()) {
                GHistoryItem o = history.GoBack();
                if (o != null) {
                    localBrowser.BrowseTo(o.Text);
                }
            }
        }

        private void OnForwardClicked(object sender, EventArgs e) {
            using (history.BeginHistoryNavigate()) {
                GHistoryItem o = history.GoForward();
                if (o != null) {
                    localBrowser.BrowseTo(o.Text);
                }
            }
        }

        private void CheckAll(object sender, EventArgs e) {
            localBrowser.List.CheckAll();
        }

        private void UncheckAll(object sender, EventArgs e) {
            localBrowser.List.ClearChecks();
        }

        void OnMouseEnterDropDown(object sender, EventArgs e) {
            if (quickDropDown.Enabled && quickDropDown.List.SelectedItems.Count > 0) {
                GItem gi = quickDropDown.List.SelectedItems[0] as GItem;
                if (gi != null && gi.Tag != null && gi.Tag is GQuickItem) {
                    GQuickItem gqi = gi.Tag as GQuickItem;
                    if (gqi.folder != null) {
                        string path = (gqi.folder as Shell32.Folder2).Self.Path;
                        // Paths beginning with "::{" are shell namespace identifiers rather than
                        // file system paths, so the folder title is shown instead.
                        if (path.StartsWith("::{"))
                            path = gqi.folder.Title;

                        quickDropDown.TooltipText = path;
                        return;
                    }
                }
            }

            // Reached when there is no usable selection, which clears any earlier tooltip.
            quickDropDown.TooltipText = null;
        }

        private void OnRemovableCheckboxChanged(object sender, EventArgs e) {
            // Flips the browser flag on each change instead of reading the box; it starts true,
            // matching the unchecked box.
            localBrowser.IgnoreRemovable = !localBrowser.IgnoreRemovable;
        }

        private void OnTextActivated(object sender, EventArgs e) {
            try {
                string name = GetSaveFileName();
                // Enter in the names box only navigates when the name resolves to an existing
                // folder; closing stays with the action button.
                if (name != null && Directory.Exists(name)) {
                    localBrowser.BrowseTo(name);
                }
            }
            catch { }
        }
    }
}
