/*
 * Hosts an ActiveX web browser in a user control, with a toolbar above it and a status bar below
 * it. The control is the browser's OLE client site and document host UI handler, so it decides
 * context menus, host flags, accelerators, message boxes and the script-visible external object.
 * Every navigation goes through Navigate. While a forced URL is outstanding, later URLs wait in
 * _strPending and are started from OnDocumentComplete. URLs asked for before the window handle
 * exists are started from OnHandleCreated. Browser events update the toolbar and status bar and
 * are raised again as OnBeforeNavigate, OnAfterBrowse and TitleChanged.
 */
namespace Grouper.CustomControls.GHTML
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;
    using System.Resources;
    using Win32NameSpace;
    using Grouper.Sharing;
    using App = BriraRex.Core.App;
    using Mshtm = BriraRex.Mshtm;


    /// <include file='doc\GHtml.uex' path='docs/doc[@for="GHtml"]/*' />
    public class GHtml : UserControl, IOleClientSite, IDocHostUIHandler, IOleDocumentSite, IDocHostShowUI, ISearchBar
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private GHtmlToolbar    toolbar;
        private Panel           browsePanel;
        private AxSHDocVw.AxWebBrowser axb;
        private GHtmlStatusBar  statusBar;
        private ContextMenu     contextMenu1;

        public delegate bool BeforeNavigateDelegate(string URL, string targetFrameName);
        public event BeforeNavigateDelegate OnBeforeNavigate;

        public delegate void OnAfterBrowseDelegate(string url);
        public event OnAfterBrowseDelegate OnAfterBrowse;

        private bool dumb = false;

        public GHtml()
        {
            InitializeComponent();

            // Hook the document to the control as the OleClientSite
            object oControl = ((System.Windows.Forms.AxHost)axb).GetOcx();
            // If the OCX does not expose IOleObject, the cast yields null and no client site is
            // set, so none of the host callbacks below take effect.
            IOleObject oOleObject = oControl as IOleObject;

            if (oOleObject != null)
                oOleObject.SetClientSite(this);

            // Toolbar buttons are routed to the same navigate, stop, refresh, back, forward and
            // home paths that the public methods use.
            toolbar.OnNavigate += new GHtmlToolbar.NavigateToUrlDelegate(toolbar_OnNavigate);
            toolbar.StopNavigation += new EventHandler(toolbar_StopNavigation);
            toolbar.RefreshPage += new EventHandler(toolbar_RefreshPage);
            toolbar.GoBack += new EventHandler(toolbar_GoBack);
            toolbar.GoForward += new EventHandler(toolbar_GoForward);
            toolbar.GoHome += new EventHandler(toolbar_GoHome);

            // The menu items are built here, but ShowContextMenu shows them only while
            // HideControls is true.
            CreateContextMenu();
        }

        /// <summary>
        /// Subscribes to application login changes and signs in at once if a user is already logged
        /// in. Dispose removes this one subscription, so call this once per control.
        /// </summary>
        public void RegisterLoginEvents()
        {
            App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);

            if (App.AppInstance.CurrentUser != null)
            {
                Login();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing )
            {
                // Removing the handler keeps the application-wide event from holding on to this
                // control after disposal.
                App.AppInstance.LocalUserLoginEvent -= new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);


                axb.Dispose();
                axb.ContainingControl = null;
                if(components != null) components.Dispose();
            }
            base.Dispose( disposing );
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);
        }

        #region java browser methods

        /// <include file='doc\GHtml.uex' path='docs/doc[@for="GHtml.HideControls"]/*' />
        [Description("Hide the browser toolbar and statusbar")]
        [DefaultValue(false)]
        [Category("Grouper")]
        public bool HideControls
        {
            get { return dumb; }
            set
            {
                // An unchanged value returns early, so the layout is not redone.
                if (dumb == value) return;
                dumb = value;

                // The same flag also switches ShowContextMenu, GetHostInfo and
                // TranslateAccelerator to their hidden-controls behaviour.
                axb.RegisterAsDropTarget= !dumb;
                toolbar.Visible = statusBar.Visible = !dumb;
                browsePanel.Dock = dumb ? DockStyle.Fill : DockStyle.None;
            }
        }

        delegate void NavigateDelegate(string url, bool fForced);

        /// <summary>
        /// _strPendingForced holds a forced URL from the moment it is asked for until its document
        /// completes or its navigation fails. While it is set, each Navigate call only overwrites
        /// _strPending, so just the latest of those URLs is started afterwards.
        /// </summary>
        string _strPending = null;
        string _strPendingForced = null;

        public void Navigate(string url)
        {
            Navigate(url, false);
        }

        /// <summary>
        /// Example: Navigate(A, true), then Navigate(B), then Navigate(C) starts A and stores B and
        /// then C in _strPending. A's completion then starts C, unforced.
        /// </summary>
        public void Navigate(string url, bool fForced)
        {
            // This check runs before the thread switch, so a call from another thread can be
            // parked without marshaling.
            if (_strPendingForced != null)
            {
                _strPending = url;
                return;
            }

            // The browser is driven from the UI thread only, so calls from other threads are
            // re-posted asynchronously and return at once.
            if (InvokeRequired)
            {
                BeginInvoke(new NavigateDelegate(Navigate), new object[] {url, fForced});
                return;
            }

            if (fForced)
            {
                _strPendingForced = url;
            }

            // Without a handle, a forced URL stays in _strPendingForced and a normal one in
            // _strPending, and OnHandleCreated starts whichever applies.
            if (Handle == System.IntPtr.Zero)
            {
                if (!fForced)
                {
                    // We haven't really been asked to navigate yet!  Save the URL and
                    // navigate later, when we're away from this event.  But don't
                    // override a forced URL with a non-forced URL.
                    _strPending = url;
                }

                return;
            }

            StartNavigation(url);
        }

        /// <summary>
        /// Stops the browser and ignores any error. Unlike StopNavigation, it neither clears the
        /// toolbar's busy state nor raises OnAfterBrowse.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (axb != null)
                {
                    axb.Stop();
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Returns the URL last put in the toolbar: StartNavigation sets it before navigating, and
        /// OnDocumentComplete replaces it with the loaded address.
        /// </summary>
        public string GetURLString()
        {
            return toolbar.Url.ToString();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // A forced URL takes precedence and stays in _strPendingForced, so later Navigate
            // calls keep waiting until its document completes. Any normal URL saved meanwhile
            // stays in _strPending for that completion.
            if (_strPendingForced != null)
            {
                StartNavigation(_strPendingForced);
                return;
            }

            if (_strPending != null)
            {
                string url = _strPending;
                _strPending = null;
                StartNavigation(url);
            }
        }

        /// <summary>
        /// Shows the URL in the toolbar first, then navigates with zero flags and with an empty
        /// target frame, empty post data and empty headers.
        /// </summary>
        protected void StartNavigation(string url)
        {
            try
            {
                toolbar.Url = url;
                object flags = 0;
                object targetFrameName = "";
                object headers = "";
                object postData = "";
                axb.Navigate(url, ref flags, ref targetFrameName, ref postData, ref headers);
            }
            catch
            {
                // If the browser rejects the navigation, clearing the forced URL keeps Navigate
                // from holding every later URL behind one that will never complete.
                _strPendingForced = null;
            }
        }

        string _strPendingHtml = null;

        /// <summary>
        /// Only the latest parked HTML is kept. OnDocumentComplete calls back into this method once
        /// about:blank has loaded, and this time the write goes through.
        /// </summary>
        public void SetHtml(string strHtml)
        {
            if (axb.LocationURL != "about:blank")
            {
                // The blank page loads asynchronously; the HTML is written
                // once it has finished loading (see OnDocumentComplete).
                _strPendingHtml = strHtml;
                StartNavigation("about:blank");
                return;
            }

            object oHtmlDoc = axb.Document;
            // If the browser has no document yet, the HTML is dropped.
            if (oHtmlDoc == null)
                return;

            // Get the CLSID of HTMLDocument.  We'll use reflection to call write
            // to output the results.
            Type t = oHtmlDoc.GetType();
            // clear empties the current content, write adds the new HTML, and close ends the write
            // so the document can finish loading.
            t.InvokeMember("clear", 
                BindingFlags.InvokeMethod,
                null, oHtmlDoc, null);
            t.InvokeMember("write",
                BindingFlags.InvokeMethod,
                null, oHtmlDoc, new object[] { strHtml });
            t.InvokeMember("close",
                BindingFlags.InvokeMethod,
                null, oHtmlDoc, null);
        }

        #endregion

        #region component initialization code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GHtml));
            this.axb = new AxSHDocVw.AxWebBrowser();
            this.toolbar = new Grouper.CustomControls.GHTML.GHtmlToolbar();
            this.browsePanel = new System.Windows.Forms.Panel();
            this.statusBar = new Grouper.CustomControls.GHTML.GHtmlStatusBar();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            ((System.ComponentModel.ISupportInitialize)(this.axb)).BeginInit();
            this.browsePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // axb
            // 
            this.axb.ContainingControl = this;
            this.axb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axb.Enabled = true;
            this.axb.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.GraphicsUnit.Pixel);
            this.axb.Location = new System.Drawing.Point(0, 0);
            // axb.OcxState came from GHtml.resx, which is not among the program's files (the browser stand-in keeps no OCX state).
            this.axb.Size = new System.Drawing.Size(568, 230);
            this.axb.TabIndex = 0;
            this.axb.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(this.OnStatusTextChanged);
            this.axb.SetSecureLockIcon += new AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEventHandler(this.OnSetSecureLockIcon);
            this.axb.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(this.OnNavigationError);
            this.axb.CommandStateChange += new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(this.OnCommandStateChange);
            this.axb.TitleChange += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(this.OnTitleChanged);
            this.axb.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.OnNavigateComplete2);
            this.axb.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
            this.axb.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.OnBeforeNavigate2);
            // 
            // toolbar
            // 
            this.toolbar.BackState = false;
            this.toolbar.Busy = false;
            this.toolbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolbar.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.GraphicsUnit.Pixel);
            this.toolbar.ForwardState = false;
            this.toolbar.Location = new System.Drawing.Point(0, 0);
            this.toolbar.Name = "toolbar";
            this.toolbar.ShowUrlBox = false;
            this.toolbar.Size = new System.Drawing.Size(568, 50);
            this.toolbar.TabIndex = 1;
            this.toolbar.Text = "";
            this.toolbar.Title = "";
            this.toolbar.Url = "";
            // 
            // browsePanel
            // 
            this.browsePanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.browsePanel.Controls.Add(this.axb);
            this.browsePanel.Location = new System.Drawing.Point(0, 50);
            this.browsePanel.Name = "browsePanel";
            this.browsePanel.Size = new System.Drawing.Size(568, 230);
            this.browsePanel.TabIndex = 2;
            // 
            // statusBar
            // 
            this.statusBar.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.statusBar.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.GraphicsUnit.Pixel);
            this.statusBar.Location = new System.Drawing.Point(0, 280);
            this.statusBar.LockState = false;
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(568, 20);
            this.statusBar.Status = "";
            this.statusBar.TabIndex = 3;
            this.statusBar.Text = "";
            // 
            // GHtml
            // 
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.browsePanel);
            this.Controls.Add(this.toolbar);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "GHtml";
            this.Size = new System.Drawing.Size(568, 300);
            ((System.ComponentModel.ISupportInitialize)(this.axb)).EndInit();
            this.browsePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region IOleClientSite Implementation
        // Here we stub the implementation of the methods we don't care about
        // in the IOleClientSite interface.

        void IOleClientSite.SaveObject()
        {
        }

        object IOleClientSite.GetMoniker(OLEGETMONIKER dwAssign, OLEGETMONIKER dwWhichMoniker)
        {
            return (object)null;
        }

        object IOleClientSite.GetContainer()
        {
            // This control itself is handed back as the container.
            return (object)this;
        }

        void IOleClientSite.ShowObject()
        {
        }

        void IOleClientSite.OnShowWindow(bool fShow)
        {
        }

        void IOleClientSite.RequestNewObjectLayout()
        {
        }

        #endregion

        #region IDocHostUIHandler implementation

        // When IE attempts to display a context menu, it will call this method
        // first.  With the controls hidden we show our own menu and return S_OK;
        // otherwise S_FALSE lets IE show its own.

        public uint ShowContextMenu(uint dwID, ref System.Drawing.Point ppt, object pcmdtReserved, object pdispReserved)
        {
            // ppt comes in screen coordinates and is converted to this control's client
            // coordinates for Show.
            if (dumb)
            {
                contextMenu1.Show(this, PointToClient(ppt));
                return (uint)DOCHOSTUIRESULT.S_OK;
            }
            else
                return (uint)DOCHOSTUIRESULT.S_FALSE;
        }

        // IE asks for the host's UI flags here.  We always drop the 3D border,
        // and behave like a dialog when the controls are hidden.
        public void GetHostInfo( ref DOCHOSTUIINFO theHostUIInfo)
        {
            if (dumb)
                theHostUIInfo.dwFlags |= DOCHOSTUIFLAG.DIALOG | DOCHOSTUIFLAG.NO3DBORDER;
            else
                theHostUIInfo.dwFlags |= DOCHOSTUIFLAG.NO3DBORDER;
        }

        public void ShowUI(uint dwID, ref object pActiveObject, ref object pCommandTarget, ref object pFrame, ref object pDoc) {}

        public void HideUI() {}

        public void UpdateUI() {}

        public void EnableModeless(int fEnable) {}
        public void OnDocWindowActivate(int fActivate) {}
        public void OnFrameWindowActivate(int fActivate) {}

        public void ResizeBorder(ref Win32NameSpace.W32.RECT prcBorder, int pUIWindow, int fRameWindow) {}
        public uint TranslateAccelerator(ref System.Windows.Forms.Message lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
        {
            // Ctrl-N (and Ctrl-P while the controls are hidden) is claimed here so
            // that IE does not act on it; ctrl-n should behave the same in
            // webbrowser tabs as anywhere else.

            if (lpMsg.Msg != 0x0100)
            {
                // Only messages with code 0x0100 can be claimed; everything else goes back to the
                // browser.
                return (uint)DOCHOSTUIRESULT.S_FALSE;
            }

            if ((ModifierKeys & Keys.Control) != Keys.Control)
            {
                return (uint)DOCHOSTUIRESULT.S_FALSE;
            }

            // The key code is the low byte of WParam. For letter keys it equals the upper-case
            // character, so Ctrl+N gives 'N' whatever the shift state.
            char keycode = (char) ((int)(lpMsg.WParam) & 0xff);

            // && binds tighter than ||, so Ctrl+N is always claimed with S_OK, and Ctrl+P only
            // while the controls are hidden.
            if (keycode == 'N' || keycode == 'P' && dumb)
            {
                return (uint)DOCHOSTUIRESULT.S_OK;
            }
            else
            {
                return (uint)DOCHOSTUIRESULT.S_FALSE;
            }
        }

        public void GetOptionKeyPath(ref String pchKey, uint dw) {}

        public object GetDropTarget(ref object pDropTarget)
        {
            // The browser's own drop target is passed back unchanged.
            return (object)pDropTarget;
        }

        /// <summary>
        /// The object returned here is what page script reaches as window.external. With no
        /// application instance, or with a null location, nothing is exposed.
        /// </summary>
        public object GetExternal()
        {
            if (App.AppInstance == null)
                return null;

            // The site's pages, the program's own home pages (served on its port) and the pages
            // it writes itself reach the commands.
            string location = axb.LocationURL;
            if (location == null
                || (location != "about:blank"
                    && !location.ToLower().StartsWith(App.AppInstance.PublicSiteURL.ToLower())
                    && !location.ToLower().StartsWith("http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/")))
                return null;

            return App.AppInstance.Commands;
        }

        public uint TranslateUrl(uint dwTranslate, string URLIn, ref string URLOut)
        {
            // S_FALSE leaves every URL untranslated.
            return (uint)DOCHOSTUIRESULT.S_FALSE;
        }

        public System.Windows.Forms.IDataObject FilterDataObject(System.Windows.Forms.IDataObject pDO)
        {
            // No replacement data object is supplied.
            return null;
        }

        public void ActivateMe(ref object pViewToActivate) {}

        /// <summary>
        /// Every message the browser asks to show goes through EWM.MessageBox with a fixed caption
        /// and no icon, and S_OK tells the browser not to show its own.
        /// </summary>
        public uint ShowMessage(IntPtr hwnd, String msgText, String msgCaption, uint dwType, String lpstrHelpFile, uint dwHelpContext, out int lpResult)
        {
            // The buttons are the low bits of the MB_ type and the answer is the button's ID;
            // MessageBoxButtons and DialogResult have the same values.
            lpResult = (int) EWM.MessageBox(msgText, "Grouper Internet Explorer", (MessageBoxButtons) (dwType & 0xF), MessageBoxIcon.None);
            return (uint)DOCHOSTUIRESULT.S_OK;
        }

        public uint ShowHelp(IntPtr hwnd, String pszHelpFile, uint uCommand, uint dwData, System.Drawing.Point ptMouse, object pDispatchObjectHit)
        {
            // S_FALSE lets the browser show its own help.
            return (uint)DOCHOSTUIRESULT.S_FALSE;
        }
        #endregion

        #region Navigation Events
        /// <summary>
        /// Lower-cases the URL first. about:blank raises OnBeforeNavigate with a null frame name
        /// and is never cancelled. javascript URLs raise nothing and leave the toolbar idle. Any
        /// other URL raises OnBeforeNavigate only if it has subscribers, and a true result cancels
        /// the navigation. Exceptions are swallowed, and the finally block still sets the busy
        /// state.
        /// </summary>
        private void OnBeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
        {
            bool navigationHandled = true;
            string urlStr = ((string) e.uRL).ToLower();
            
            try
            {
                bool javascript = urlStr.StartsWith("javascript");                
 
                if (urlStr == "about:blank")
                {
                    if (OnBeforeNavigate != null)
                        OnBeforeNavigate(urlStr, null);                    
                    return;
                }
                
                if (javascript) 
                {
                    navigationHandled = false;                    
                }
                
                // fire off OnBeforeNavigate event
                if (OnBeforeNavigate != null && !javascript)
                {
                    // add optimized view param
                    if (urlStr.IndexOf("webhost.example") != -1)
                    {
                        string origUrl = (string) e.uRL;

                        if (urlStr.IndexOf("c=1") == -1)
                            origUrl += (origUrl.IndexOf('?') == -1) ? "?c=1" : "&c=1";

                        e.uRL = origUrl;
                        urlStr = origUrl.ToLower();
                    }
                    
                    string targetFrameName = "";
                    if (e.targetFrameName != null)
                        targetFrameName = ((string) e.targetFrameName).ToLower();

                    // Handlers get the lower-cased URL, and an empty frame name when the browser
                    // gives none.
                    bool bCancel = OnBeforeNavigate(urlStr, targetFrameName); 
                    if (bCancel)
                    {
                        e.cancel = true;
                        navigationHandled = false;                        
                        return;
                    }
                }
            }
            catch (System.Exception) 
            {
            }
            finally
            {
                // Busy stays on for a navigation that goes ahead. OnDocumentComplete,
                // OnNavigationError or a stop turns it off.
                toolbar.Busy = navigationHandled;
            }

            return;
        }

        private void OnNavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
        {
        
        }

        private void toolbar_OnNavigate(string url)
        {
            Navigate(url);
        }

        /// <summary>
        /// Raises OnAfterBrowse with null, the same signal OnNavigationError gives for a browse
        /// that ended without a loaded page, and always clears Busy even if Stop throws.
        /// </summary>
        private void toolbar_StopNavigation(object sender, System.EventArgs e)
        {
            try
            {
                axb.Stop();

                if (OnAfterBrowse != null)
                    OnAfterBrowse(null);
            }
            catch
            {
            }
            finally
            {
                toolbar.Busy = false;
            }
        }

        public void StopNavigation()
        {
            toolbar_StopNavigation(this, System.EventArgs.Empty);
        }

        private void OnNavigationError(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateErrorEvent e)
        {
            // Later Navigate calls can now go straight to the browser, but a URL already parked in
            // _strPending is not started here.
            _strPendingForced = null;
            toolbar.Busy = false;

            if (OnAfterBrowse != null)
                OnAfterBrowse(null);
        }


        private void toolbar_RefreshPage(object sender, System.EventArgs e)
        {
            try
            {
                axb.Stop();

                // Refresh2 takes its flag by reference, so the value is boxed in an object first.
                object pvarflag = 3;

                axb.Refresh2(ref pvarflag);
            }
            catch
            {
            }
        }

        public void RefreshPage()
        {
            toolbar_RefreshPage(this, System.EventArgs.Empty);
        }

        private void OnCommandStateChange(object sender, AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEvent e)
        {
            // Command 1 drives the toolbar's forward button and command 2 its back button; other
            // commands are ignored.
            switch (e.command)
            {
                case 1:
                    toolbar.ForwardState = (e.enable);
                    break;
                case 2:
                    toolbar.BackState = (e.enable);
                    break;
            }
        }

        private void toolbar_GoBack(object sender, EventArgs e)
        {
            try
            {
                axb.GoBack();
            }
            catch
            {
            }
        }

        private void toolbar_GoForward(object sender, EventArgs e)
        {
            try
            {
                axb.GoForward();
            }
            catch
            {
            }
        }

        private void toolbar_GoHome(object sender, EventArgs e)
        {
            // The home page is the public site URL, navigated without forcing.
            Navigate(App.AppInstance.PublicSiteURL);
        }

        /// <summary>
        /// Busy is cleared in finally for every ready state, but only the complete state does any
        /// other work.
        /// </summary>
        private void OnDocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            try
            {            
                switch (axb.ReadyState)
                {
                    case (SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE):
                        // The toolbar and OnAfterBrowse receive the URL of the document that
                        // completed.
                        toolbar.Url = ((string) e.uRL).ToString();

                        if (OnAfterBrowse != null)
                            OnAfterBrowse(((string) e.uRL).ToString());

                        // Parked HTML stays parked until a completion happens while the browser is
                        // on about:blank.
                        if (_strPendingHtml != null && axb.LocationURL == "about:blank")
                        {
                            string html = _strPendingHtml;
                            _strPendingHtml = null;
                            SetHtml(html);
                        }

                        // Example: with A forced and B parked, A's completion clears the forced
                        // URL and starts B, which runs unforced.
                        if (_strPendingForced != null)
                        {
                            _strPendingForced = null;

                            string url = _strPending;
                            _strPending = null;

                            if (url != null)
                                StartNavigation(url);
                        }
                        break;
                    case (SHDocVw.tagREADYSTATE.READYSTATE_LOADED):
                        break;
                    case (SHDocVw.tagREADYSTATE.READYSTATE_INTERACTIVE):
                        break;
                }
            }
            catch
            {
            }
            finally
            {
                toolbar.Busy = false;
            }
        }

        public event AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler TitleChanged;

        private void OnTitleChanged(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
        {
            // The title goes to the toolbar first, then TitleChanged is raised with the browser's
            // own sender and arguments.
            toolbar.Title = e.text;
            if (TitleChanged != null)
                TitleChanged(sender, e);
        }

        private void OnStatusTextChanged(object sender, AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e)
        {
            statusBar.Status = e.text;
        }

        private void OnSetSecureLockIcon(object sender, AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEvent e)
        {
            // Any non-zero lock icon value counts as secure.
            statusBar.LockState = (e.secureLockIcon != 0);
        }
        #endregion

        #region ISearchBar Members

        public delegate void OnStartSearchDelegate(string searchText);
        public event OnStartSearchDelegate OnStartSearch;

        IView view;
        public IView View
        {
            set { view = value; }
        }

        public string DefaultSearchText
        {
            get
            {
                // Falls back to a fixed prompt until View has been set.
                if (view != null)
                    return view.SearchText;
                else
                    return "Search Me";
            }
        }

        public void StartSearch(string searchText, MediaType type)
        {
            // The media type is not used; only the text is passed to OnStartSearch.
            if (OnStartSearch != null)
                OnStartSearch(searchText);
        }

        public void StopSearch()
        {
        }

        #endregion

        #region Login/Logout
        private void AppInstance_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
        {
            if (args.Login)
            {
                // Login reads CurrentUser.ID, so a login event is expected to come with a current
                // user set.
                Login();
            }
            else
            {
                Logout();
            }
        }

        void Login()
        {
            string publicSiteURL = App.AppInstance.PublicSiteURL;
            // Sign-in is forced, so URLs asked for meanwhile wait until its page completes. The
            // uid value is the URL-encoded CurrUserPwordHash, two asterisks and the current user's
            // ID, and c=1 is appended.
            Navigate(publicSiteURL + "accounts/signin.ashx?uid=" + System.Web.HttpUtility.UrlEncode(App.AppInstance.CurrUserPwordHash) + "**" + App.AppInstance.CurrentUser.ID + "&c=1", true);
        }

        void Logout()
        {
            // Sign-out is not forced, so it waits behind any forced sign-in that is still loading.
            Navigate(App.AppInstance.PublicSiteURL + "accounts/signout.ashx");
        }        

        #endregion               

        #region Context Menu

        private GUIElement miCopy;
        private GUIElement miCopyUrl;
        private GUIElement miWebBrowse;

        private void CreateContextMenu()
        {
            // Each GUIElement wraps a click delegate and supplies the MenuItem added below; the
            // "-" entry becomes a separator.
            miCopy = new GUIElement("&Copy", new GUIElement.ClickDelegate(this.miCopy_Click));

            miCopyUrl = new GUIElement("Copy Page &URL", new GUIElement.ClickDelegate(this.miCopyUrl_Click));
            miWebBrowse = new GUIElement("&Open in Web Browser", new GUIElement.ClickDelegate(this.miOpenInBrowser_Click));

            contextMenu1.MenuItems.Add(miCopy.GetMenuItem());
            contextMenu1.MenuItems.Add("-"); // separator
            contextMenu1.MenuItems.Add(miCopyUrl.GetMenuItem());
            contextMenu1.MenuItems.Add(miWebBrowse.GetMenuItem());
        }

        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            // All items start disabled, so an exception while reading the document leaves them all
            // off.
            miCopy.Enabled = miCopyUrl.Enabled = miWebBrowse.Enabled = false;

            try
            {
                Mshtm.IHTMLDocument2 document = (Mshtm.IHTMLDocument2)axb.Document;
                miCopy.Enabled = document.QueryCommandEnabled("Copy");

                string url = document.GetURL().ToLower();
                // The lower-cased document URL is searched for PublicSiteURL exactly as stored; a
                // match enables both URL items.
                if (url.IndexOf(App.AppInstance.PublicSiteURL) != -1)
                {
                    miCopyUrl.Enabled = miWebBrowse.Enabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void miCopy_Click(object sender, EventArgs e)
        {
            try
            {
                Mshtm.IHTMLDocument2 document = (Mshtm.IHTMLDocument2)axb.Document;
                document.ExecCommand("Copy", false, null);
            }
            catch
            {
            }
        }

        private void miCopyUrl_Click(object sender, EventArgs e)
        {
            try
            {
                Mshtm.IHTMLDocument2 document = (Mshtm.IHTMLDocument2)axb.Document;
                // Removes the c=1 marker added in OnBeforeNavigate2 before the URL goes to the
                // clipboard.
                string url = RemoveClientUrlParams(document.GetURL());

                Clipboard.SetDataObject(url);
            }
            catch
            {
            }
        }

        private void miOpenInBrowser_Click(object sender, EventArgs e)
        {
            try
            {
                Mshtm.IHTMLDocument2 document = (Mshtm.IHTMLDocument2)axb.Document;
                string url = RemoveClientUrlParams(document.GetURL());
                // Empty URLs are not opened.
                if (url != null && url.Length > 0)
                {
                    App.AppInstance.Commands.BrowseUrlCommand(url);
                }
            }
            catch
            {
            }
        }

        private string RemoveClientUrlParams(string url)
        {
            int pos = url.LastIndexOf("?c=1");

            if (pos > 0)
            {
                if (pos == url.Length - 4)
                    return url.Substring(0,pos);
                else
                    return url.Substring(0,pos+1);
            }
            else if (url.IndexOf("&c=1") > 0)
            {
                return url.Remove(url.LastIndexOf("&c=1"), 4);
            }
            else
                return url;
        }
        #endregion
    }
}
