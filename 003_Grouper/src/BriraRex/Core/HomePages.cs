/*
 * Serves per-user pages to a local web view: each page object downloads an XML document and an XSL
 * stylesheet from the public site, adds client-side facts under /root/local, and answers requests
 * on the connection manager's local port. A page's constructor subscribes it to the
 * homepage-request and local-login events, so every live page sees every request and answers only
 * those whose path ends with its own data or stylesheet file name. Each subclass sets those names
 * and its data URL in its constructor, and builds its page in GeneratePage on top of CreateDoc.
 * The Pages singleton caches page objects and unsubscribes the ones it replaces or purges.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;
using System.Text;

using Grouper.Network;
using Grouper.Sharing;
using Grouper.Network.UsersService;
using Grouper.WebServiceClientUtils;

namespace BriraRex.Core {
    #region class HomePage
    /// <summary>
    /// Base for a locally served page. It downloads an XML document from the site, adds a
    /// &lt;local&gt; section built from client state, and serves it over the local HTTP port
    /// together with an XSL stylesheet. Each instance stays subscribed to the request and login
    /// events until the cache (Pages) drops it and calls Unsubscribe.
    /// </summary>
    public abstract class HomePage {

        #region public stuff
        /// <summary>
        /// The subclass constructor body runs after this one; it calls OnUserChanged and sets the
        /// file names that the request handler matches against.
        /// </summary>
        public HomePage(UserID idUser) {
            _idUser = idUser;
            App.AppInstance.ConnManager.ConnectionManager.HandleHomepageRequest += 
                new ConnectionManager.HandleHomepageRequestDelegate(ConnectionManager_HandleHomepageRequest);

            App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
        }

        public UserID UserID {
            get {
                return _idUser;
            }
        }

        /// <summary>
        /// Unhooks the page from the request and login events, so that a dropped page no longer
        /// answers them.
        /// </summary>
        public void Unsubscribe() {
            // A fresh delegate instance still removes the handler added in the constructor,
            // because delegate removal matches on target object and method.
            App.AppInstance.ConnManager.ConnectionManager.HandleHomepageRequest -=
                new ConnectionManager.HandleHomepageRequestDelegate(ConnectionManager_HandleHomepageRequest);
            App.AppInstance.LocalUserLoginEvent -= new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
        }
        #endregion
        #region abstract parts
        /// <summary>
        /// Called by each subclass constructor and again after a login with a different user.
        /// Implementations rebuild _strWebDataUrl from the current ids.
        /// </summary>
        protected abstract void OnUserChanged();
        /// <summary>
        /// Returns the complete page document. The request handler catches any exception thrown
        /// here and sends the embedded error page instead.
        /// </summary>
        protected abstract XmlDocument GeneratePage();
        #endregion
        #region private stuff
        /// <summary>
        /// Base of every site URL the pages build: the public site URL with "App/" appended. Data
        /// handlers and the real stylesheets are fetched relative to it.
        /// </summary>
        protected string AppUrl {
            get {
                return App.AppInstance.PublicSiteURL + "App/";
            }
        }
        protected string ErrPageUrl {
            get {
                return AppUrl + "err.htm";
            }
        }

        // generates all the defaults for ever xml page out there.  Each sub class then sticks whatever they want into this doc
        protected XmlDocument CreateDoc() {
            // Builds the shared part of every page: the site's data document at _strWebDataUrl, an
            // XML declaration, a stylesheet instruction, and user, app and stats elements under
            // /root/local.
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the downloaded document cannot make the parser fetch external DTDs
            // or entities.
            xmlDoc.XmlResolver = null;

            // generate the default load page for the web client
            HttpWebRequest wr = (HttpWebRequest)System.Net.WebRequest.Create(_strWebDataUrl);
            // The timeout applies to GetResponse. A timeout throws, and the exception propagates
            // to GeneratePage and then to the request handler.
            wr.Timeout = 30000; // 30 secs
            // closed once read: each open response holds one of the few connections to the site
            using (HttpWebResponse webResp = (HttpWebResponse)wr.GetResponse()) {
                // GetResponse already throws for error statuses; this check also rejects other
                // non-200 codes, such as 204, with an ApplicationException.
                if ((int)webResp.StatusCode != 200) {
                    throw new ApplicationException("status code: " + webResp.StatusCode);
                }
                // The body is parsed straight from the stream inside the using block, so it is
                // fully read before the response is disposed.
                xmlDoc.Load(webResp.GetResponseStream());
            }

            // build new xml declaration
            try {
                // The declaration is inserted first, so the stylesheet instruction inserted next
                // lands between it and the root element. If the insert throws, the document is
                // used without a new declaration.
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
            } catch { }


            // make the stylesheet reference
            string strStyleRef = "type='text/xsl' href='" + _strXslStyleUrl + "'";
            // The href points at this client's local port rather than the site, so the browser
            // asks the handler below for the stylesheet, which then fetches the real one from
            // _strXslStyleRealUrl.
            XmlProcessingInstruction pi =
                xmlDoc.CreateProcessingInstruction("xml-stylesheet", strStyleRef);
            xmlDoc.InsertBefore(pi, xmlDoc.DocumentElement);

            // if we're rockin like this, then add in some info
            XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

            // user info
            User me = App.AppInstance.CurrentUser;
            // The downloaded document must contain /root/local. If it does not, xmlLocal is null,
            // AppendChild throws, and the request handler sends the error page.
            XmlElement xmlUser = xmlDoc.CreateElement("user");
            xmlUser.SetAttribute("nickname", me.Nickname);
            xmlUser.SetAttribute( "id", me.ID.Value.ToString() );
            xmlLocal.AppendChild(xmlUser);

            // app info
            XmlElement xmlApp = xmlDoc.CreateElement("app");
            xmlApp.SetAttribute("location", App.AppInstance.PublicSiteURL);
            xmlLocal.AppendChild(xmlApp);

            // downloads
            XmlElement xmlStats = xmlDoc.CreateElement("stats");
            UserDownloads dlds = App.AppInstance.CurrentUserSetting.Downloads;
            // Counts downloads still in progress for the current user. FilesPage appends a second
            // stats element with more counts.
            xmlStats.SetAttribute("downloads", dlds.CountAllDownloadsInProgress().ToString());
            xmlLocal.AppendChild(xmlStats);

            return xmlDoc;
        }
        /// <summary>
        /// Fetches the site copy of the stylesheet from _strXslStyleRealUrl, with the same timeout
        /// and status rules as CreateDoc, and returns it unchanged.
        /// </summary>
        protected XmlDocument GenerateStyle() {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // generate the default load page for the web client
            HttpWebRequest wr = (HttpWebRequest)System.Net.WebRequest.Create(_strXslStyleRealUrl);
            wr.Timeout = 30000; // 30 secs
            using (HttpWebResponse webResp = (HttpWebResponse)wr.GetResponse()) {
                if ((int)webResp.StatusCode != 200) {
                    throw new ApplicationException("status code: " + webResp.StatusCode);
                }

                xmlDoc.Load(webResp.GetResponseStream());
            }

            return xmlDoc;
        }
        #endregion
        #region call backs for stuff
        /// <summary>
        /// The address the web view is pointed at. Its path ends in _strXmlDataFile so that this
        /// instance's handler recognises it. Example: port 8080 and file "Group5" give a path of
        /// /home/Group5.
        /// </summary>
        public string GetXmlDataFile() {
            return "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXmlDataFile;
        }

        /// <summary>
        /// Runs on every subscribed page for each request the connection manager raises, so the
        /// name test below decides which page answers.
        /// </summary>
        protected void ConnectionManager_HandleHomepageRequest(IncomingHttpRequest req) {

            // Matching is a case-insensitive suffix test. Example: a GroupPage for group 5 answers
            // paths ending in "group5" or "Group.xsl" but not "Member7". Any page also answers
            // paths ending in err.xsl.
            if ( !req.Cmd.Path.ToLower().EndsWith( this._strXmlDataFile.ToLower() ) &&
				 !req.Cmd.Path.ToLower().EndsWith( this._strXslStyleFile.ToLower() ) &&
				 !req.Cmd.Path.ToLower().EndsWith( "err.xsl" ) ){
                return;
            }
            // The request is claimed as soon as a name matches, before the login check.
            req.Handled = true;

            // With no user settings the method returns here, so a claimed request gets no
            // response.
            if (App.AppInstance.CurrentUserSetting == null) {
                // user is not logged in
                // let's not piss every one off
                return;
            }

            // construct response
            MemoryStream ms = new MemoryStream();
            // The body stream is attached to the response after it is written. Position is
            // reset again just before sending so that the whole body is read from the start.
            ms.Position = 0;

            OutgoingResponse resp = new HttpResponse();
            resp.Headers.AddHeader("Content-Type", "text/xml");
            resp.Headers.AddHeader("Pragma", "no-cache");
            resp.Headers.AddHeader("Expires", "-1");

            // bError starts true and is cleared by a branch that claims the path. The data branch
            // clears it before generating, so a failing data page still counts as answered with
            // err.xml. The stylesheet branch clears it only after success. A path matching neither
            // branch, such as err.xsl, leaves it true.
            bool bError = true;

            // set the body of the response
            try {
                if (req.Cmd.Path.ToLower().EndsWith(_strXmlDataFile.ToLower())) {
                    bError = false;
                    XmlDocument xmlDoc = GeneratePage();
                    xmlDoc.Save(ms);
                }
            } catch (Exception) {
                // On a failure in the data branch, the embedded err.xml is sent. Its stylesheet
                // instruction points at err.xsl on the local port, so the browser's follow-up
                // request lands in the bError branch below.
                using (Stream s = this.GetType().Assembly.GetManifestResourceStream("BriraRex.Core.HomePages.err.xml")) {
                    // generate the default load page for the web client
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(s);

                    // make the stylesheet reference
                    string strStyleRef1 = "type='text/xsl' href='" + "http://localhost:" + App.AppInstance.ConnManager.BoundPort +
                       "/home/" + "err.xsl" + "'";

                    XmlProcessingInstruction pi =
                    xmlDoc.CreateProcessingInstruction("xml-stylesheet", strStyleRef1);
                    xmlDoc.InsertBefore(pi, xmlDoc.DocumentElement);

                    xmlDoc.Save(ms);
                }
            }

            // Errors caught here, such as a timeout or a non-200 status from GenerateStyle, leave
            // bError true, so the embedded err.xsl is sent in place of the requested stylesheet.
            try {
                if (req.Cmd.Path.ToLower().EndsWith(_strXslStyleFile.ToLower())) {
                    XmlDocument xmlDoc = GenerateStyle();
                    xmlDoc.Save(ms);
                    bError = false;
                }
            } catch (Exception ) {
            }

            // Example: a request for /home/err.xsl matches neither branch and gets the embedded
            // err.xsl. A failed /home/Group.xsl request gets the same body.
            if (bError) {
                using (Stream s = this.GetType().Assembly.GetManifestResourceStream("BriraRex.Core.HomePages.err.xsl")) {
                    // generate the default load page for the web client
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(s);
                    xmlDoc.Save(ms);
                }
            }

            ms.Position = 0;
            // attached once written: SetBody takes the length the stream has then
            resp.SetBody(ms, false, false, true);
            req.Connection.SendPacket(resp, null);
        }
        #endregion
        #region User login logic

        /// <summary>
        /// Acts only when the event carries a non-null user whose id differs from this page's. The
        /// new id is read from App.AppInstance.CurrentUser, not from the event args. OnUserChanged
        /// then rebuilds the data URL, so the next request fetches the new user's document.
        /// </summary>
        private void AppInstance_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args) {

            if (args.User != null && _idUser != args.User.ID ) {
                _idUser = App.AppInstance.CurrentUser.ID;
                OnUserChanged();
            }
        }
        #endregion
        #region Members
		/// <summary>
		/// Site URL of the data document; it is rebuilt by OnUserChanged whenever the user changes.
		/// </summary>
		protected string _strWebDataUrl;
		/// <summary>
		/// Local-port stylesheet URL written into the page's xml-stylesheet instruction.
		/// </summary>
		protected string _strXslStyleUrl;
		/// <summary>
		/// Site URL that GenerateStyle downloads when the local stylesheet URL is requested.
		/// </summary>
		protected string _strXslStyleRealUrl;
        /// <summary>
        /// Stylesheet file name matched against request paths.
        /// </summary>
        protected string _strXslStyleFile;

		/// <summary>
		/// Replaced by the login handler when a different user logs in.
		/// </summary>
		protected UserID _idUser;
        /// <summary>
        /// Set only by MemberPage, before its OnUserChanged uses it.
        /// </summary>
        protected UserID _idMember;
        /// <summary>
        /// Set only by GroupPage, before its OnUserChanged uses it.
        /// </summary>
        protected GroupID _idGroup;
		/// <summary>
		/// Data file name matched against request paths and appended by GetXmlDataFile.
		/// </summary>
		protected string _strXmlDataFile;
        #endregion
    }
    #endregion

    #region class FilesPage
    /// <summary>
    /// Page for the user's file transfers: the site's Files document plus live transfer counts.
    /// </summary>
    public class FilesPage : HomePage {
        public FilesPage(UserID idUser)
            : base(idUser) {

            // OnUserChanged runs before the names are set because it needs only AppUrl and
            // _idUser. Example: user 12 gives AppUrl + "Files.ashx?idUser=12".
            OnUserChanged();
            _strXslStyleFile = "Files.xsl";
            _strXslStyleRealUrl = AppUrl + _strXslStyleFile;
            _strXslStyleUrl = "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXslStyleFile;

            _strXmlDataFile = "Files";
        }

        #region Base implementation
        protected override void OnUserChanged() {
            StringBuilder sUrl = new StringBuilder();
            sUrl.Append(AppUrl);
            sUrl.Append("Files.ashx");
            sUrl.Append("?idUser=");
            sUrl.Append(_idUser.Value);

            _strWebDataUrl = sUrl.ToString();
        }
        protected override XmlDocument GeneratePage() {
            XmlDocument xmlDoc = CreateDoc();

            // get local stuff
            XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

			// Current page stats
			UserDownloads dlds = App.AppInstance.CurrentUserSetting.Downloads;
			// This is a second stats element. CreateDoc already appended one holding only the
			// downloads count, so /root/local ends up with two.
			XmlElement xmlPageStats = xmlDoc.CreateElement("stats");
            xmlPageStats.SetAttribute("downloads", dlds.CountAllDownloadsInProgress().ToString());
			xmlPageStats.SetAttribute("uploads", App.AppInstance.CurrentUserSetting.Uploads.CountAllUploadsInProgress().ToString());
			xmlPageStats.SetAttribute("finished_downloads", dlds.CountAllCompletedDownloads(false).ToString());
			xmlPageStats.SetAttribute("priteren_uploads", App.AppInstance.CurrentUserSetting.PublicMembership.CountUploading.ToString());
			xmlLocal.AppendChild(xmlPageStats);

             return xmlDoc;
        }
        #endregion
    }
    #endregion

    #region class GroupPage
    /// <summary>
    /// Page for one group; Pages keeps one instance per group id.
    /// </summary>
    public class GroupPage : HomePage {
        public GroupPage(UserID idUser, GroupID idGroup) : base(idUser) {

            // _idGroup must be set before OnUserChanged puts it in the query string. Example: user
            // 12 and group 5 give "Group.ashx?idUser=12&idGroup=5", and the data file name becomes
            // "Group5".
            _idGroup = idGroup;
            OnUserChanged();
			_strXslStyleFile = "Group.xsl";
			_strXslStyleRealUrl = AppUrl + _strXslStyleFile;
			_strXslStyleUrl = "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXslStyleFile;
			_strXmlDataFile = "Group" + idGroup.Value;
        }

        #region Base implementation
        protected override void OnUserChanged() {

			StringBuilder sUrl = new StringBuilder();
			sUrl.Append(AppUrl);
            sUrl.Append("Group.ashx");
            sUrl.Append("?idUser=");
            sUrl.Append(_idUser.Value);
            sUrl.Append("&idGroup=");
            sUrl.Append(_idGroup.Value);
            _strWebDataUrl = sUrl.ToString();
        }

		protected override XmlDocument GeneratePage() {

            XmlDocument xmlDoc = CreateDoc();

			// get local stuff
			XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

			Group group = App.AppInstance.ConnManager.GetGroup(_idGroup);

			XmlElement xmlGroup = xmlDoc.CreateElement("group");
			xmlGroup.SetAttribute("id", group.ID.Value.ToString());
			xmlGroup.SetAttribute("name", group.Name);
			xmlGroup.SetAttribute("creator", group.Creator.Nickname);

			// ToShortDateString formats with the current culture, so the attribute text varies by
			// locale.
			xmlGroup.SetAttribute("created", group.DateCreated.ToShortDateString() );
			xmlGroup.SetAttribute("members", group.NumOfMembers);
			xmlGroup.SetAttribute("listed", group.Listed.ToString() );
			// Holds "True" only when the group's creator compares equal to the current user
			// object; otherwise it holds "False".
			xmlGroup.SetAttribute("can-edit", (group.Creator == App.AppInstance.CurrentUser).ToString() );
			// The group's ImageUrl is relative and is joined to the public site URL.
			xmlGroup.SetAttribute("image", App.AppInstance.PublicSiteURL + group.ImageUrl);
			xmlLocal.AppendChild(xmlGroup);

            return xmlDoc;
		}
        #endregion
    }
    #endregion

    #region class MemberPage
    /// <summary>
    /// Page about another user; Pages keeps one instance per member id.
    /// </summary>
    public class MemberPage : HomePage {

        public MemberPage( UserID idUser, UserID idMember ) : base(idUser) {

            // Set before OnUserChanged, which puts it in the query string. Example: member 7 gives
            // "Member.ashx?idUser=12&idMember=7" and the data file name "Member7".
            _idMember = idMember;

            OnUserChanged();
			_strXslStyleFile = "Member.xsl";
			_strXslStyleRealUrl = AppUrl + _strXslStyleFile;
			_strXslStyleUrl = "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXslStyleFile;
			_strXmlDataFile = "Member" + idMember.Value;
        }


		#region Base implementation
		protected override void OnUserChanged() {
			
			StringBuilder sUrl = new StringBuilder();
			sUrl.Append(AppUrl);
			sUrl.Append("Member.ashx");
			sUrl.Append("?idUser=");
			sUrl.Append(_idUser.Value);
			sUrl.Append("&idMember=");
			sUrl.Append(_idMember.Value);
			_strWebDataUrl = sUrl.ToString();
		}

		protected override XmlDocument GeneratePage() {

            XmlDocument xmlDoc = CreateDoc();
            
            // get local stuff
            XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

            // content container
            XmlElement xmlMember = xmlDoc.CreateElement("member");
			
			
			User member = App.AppInstance.ConnManager.GetUser( _idMember );
			if ( member != null ) {
				xmlMember.SetAttribute("common_groups", App.AppInstance.CurrentUser.GetCommonGroups(member).Count.ToString());
			}

            xmlMember.SetAttribute("id", member.ID.Value.ToString());
            xmlMember.SetAttribute("nickname", member.Nickname);
			// The quote attribute is left off when the quote is null or empty, so the stylesheet
			// sees no attribute rather than an empty one.
			if ( member.PersonalQuote != null && member.PersonalQuote.Length > 0 ) {
				xmlMember.SetAttribute("quote", member.PersonalQuote );
			}
			// The messaging permissions come from App.AppInstance.Commands and are written as
			// "True" or "False".
			xmlMember.SetAttribute("canminimail", App.AppInstance.Commands.CanMiniMailUser( member ).ToString());
			xmlMember.SetAttribute("canim", App.AppInstance.Commands.CanIMUser( member ).ToString() );

			XmlElement xmlProfileImg = xmlDoc.CreateElement("profileimg");
            // The image path is built from the member's id and image type, then prefixed with the
            // public site URL.
            xmlProfileImg.SetAttribute("path", App.AppInstance.PublicSiteURL + Profiles.GetUserImageURL(member.ID.Value, member.ImageType));
            xmlMember.AppendChild(xmlProfileImg);

			xmlLocal.AppendChild(xmlMember);

            return xmlDoc;
		}
		#endregion
    }
    #endregion

    #region class MyHome
    /// <summary>
    /// Home page of the current user, with group, share and profile-image facts added.
    /// </summary>
    public class MyHome : HomePage {
        public MyHome(UserID idUser) : base(idUser) {
            OnUserChanged();
            _strXslStyleFile = "MyHome.xsl";
            _strXslStyleRealUrl = AppUrl + _strXslStyleFile;
            _strXslStyleUrl = "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXslStyleFile;
            _strXmlDataFile = "MyHome";
        }

        #region Base implementation
        protected override void OnUserChanged() {
            StringBuilder sUrl = new StringBuilder();
            sUrl.Append(AppUrl);
            sUrl.Append("MyHome.ashx");
            sUrl.Append("?idUser=");
            sUrl.Append(_idUser.Value);
            _strWebDataUrl = sUrl.ToString();
        }
        protected override XmlDocument GeneratePage() {
            XmlDocument xmlDoc = CreateDoc();

            // get local stuff
            XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

            // My Stuff info
            User user = App.AppInstance.CurrentUser;
            XmlElement xmlGroups = xmlDoc.CreateElement("groups");
            int cnt = user.Groups.Count;
            // "N0" writes a whole number with the current culture's group separators; for example,
            // 1234 becomes "1,234" under en-US.
            xmlGroups.SetAttribute("value", cnt.ToString("N0"));
            xmlLocal.AppendChild(xmlGroups);

            UserSettings settings = App.AppInstance.CurrentUserSetting;
            XmlElement xmlShares = xmlDoc.CreateElement("shares");
            // The three share counts come from the current user's settings, formatted the same way
            // as the groups count.
            xmlShares.SetAttribute("public", settings.PublicSharesCount.ToString("N0"));
            xmlShares.SetAttribute("private", settings.PrivateSharesCount.ToString("N0"));
            xmlShares.SetAttribute("total", settings.SharedFilesCount.ToString("N0"));
            xmlLocal.AppendChild(xmlShares);

			XmlElement xmlProfileImg = xmlDoc.CreateElement("profileimg");
            xmlProfileImg.SetAttribute("path", App.AppInstance.PublicSiteURL + Profiles.GetUserImageURL(user.ID.Value, user.ImageType));
            xmlLocal.AppendChild(xmlProfileImg);
            
            return xmlDoc;
        }
        #endregion
    }
    #endregion

    #region class MyMembersPage
    /// <summary>
    /// Page listing the current user's members, with a members count added.
    /// </summary>
    public class MyMembersPage : HomePage {

        public MyMembersPage(UserID idUser) : base(idUser) {
            OnUserChanged();
            _strXslStyleFile = "MyMembers.xsl";
            _strXslStyleRealUrl = AppUrl + _strXslStyleFile;
            _strXslStyleUrl = "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXslStyleFile;
            _strXmlDataFile = "Members";
        }

        #region Base implementation
        protected override void OnUserChanged() {
			
			StringBuilder sUrl = new StringBuilder();
			sUrl.Append(AppUrl);
			sUrl.Append("MyMembers.ashx");
			sUrl.Append("?idUser=");
			sUrl.Append(_idUser.Value);
			_strWebDataUrl = sUrl.ToString();
		}
        protected override XmlDocument GeneratePage() {

            XmlDocument xmlDoc = CreateDoc();

            // get local stuff
            XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

			// stats
			XmlElement xmlStats = xmlDoc.CreateElement("stats");
		    // One is subtracted from the buddy count before formatting. Five buddies give "4"; an
		    // empty list would give "-1".
		    xmlStats.SetAttribute("members", (App.AppInstance.CurrentUser.Buddies.Count-1).ToString("N0"));
            xmlLocal.AppendChild(xmlStats);

            return xmlDoc;
		}
        #endregion
    }
    #endregion

    #region class Pages
    /// <summary>
    /// Cache of page objects. The constructor is protected, so instances come only from HomePages.
    /// </summary>
    public class Pages {

		protected Pages() {
		}

        /// <summary>
        /// This drops the cached pages, unsubscribed from the events. _filesPage is not cleared here.
        /// </summary>
        public void PurgeAllPages() {
            
            // Pages are unsubscribed before their references are dropped. Otherwise the events
            // would keep them alive and they would go on answering requests.
            foreach (HomePage page in new HomePage[] { _myHomePage, _myMembersPage, _privatePage, _publicPage })
                if (page != null) page.Unsubscribe();
            // Group and member pages are unsubscribed before Clear, because afterwards they are no
            // longer reachable from here.
            foreach (HomePage page in _mapGroupPages.Values) page.Unsubscribe();
            foreach (HomePage page in _mapMemberPages.Values) page.Unsubscribe();
            _myHomePage = null;
            _myMembersPage = null;
            _privatePage = null;
            _publicPage = null;

            _mapGroupPages.Clear();
            _mapMemberPages.Clear();
        }

        /// <summary>
        /// Member pages are keyed by idMember.Value alone. A cached page is returned even when
        /// idUser differs; it follows user changes through its own login handler.
        /// </summary>
        public HomePage GetMemberPage(UserID idUser, UserID idMember) {

            if (_mapMemberPages.ContainsKey(idMember.Value)) {
                _currPage = (HomePage)_mapMemberPages[idMember.Value];
                return _currPage;
            }

            MemberPage memberPage = new MemberPage(idUser, idMember);
            _mapMemberPages[idMember.Value] = memberPage;
            _currPage = memberPage;
            return memberPage;
        }

        /// <summary>
        /// Group pages are keyed by idGroup.Value alone, with the same reuse rule as member pages.
        /// </summary>
        public HomePage GetGroupPage(UserID idUser, GroupID idGroup) {

            if (_mapGroupPages.ContainsKey(idGroup.Value)) {
                _currPage = (HomePage)_mapGroupPages[idGroup.Value];
                return _currPage;
            }

            GroupPage groupPage = new GroupPage(idUser, idGroup);

            _mapGroupPages[idGroup.Value] = groupPage;
            
            _currPage = groupPage;
            return groupPage;
        }
        public HomePage GetHomePage(UserID idUser) {

            // The single-instance pages are replaced when the user id differs, the old instance
            // unsubscribed from the events.
            if (_myHomePage == null || _myHomePage.UserID != idUser) {
                if (_myHomePage != null) _myHomePage.Unsubscribe();
                _myHomePage = new MyHome(idUser);
            }
            _currPage = _myHomePage;
            return _myHomePage;
        }
        public HomePage GetPublicPage(UserID idUser) {

            if (_publicPage == null || _publicPage.UserID != idUser) {
                if (_publicPage != null) _publicPage.Unsubscribe();
                _publicPage = new PublicPage(idUser);
            }
            _currPage = _publicPage;
            return _publicPage;
        }
        public HomePage GetPrivatePage(UserID idUser) {

            if (_privatePage == null || _privatePage.UserID != idUser) {
                if (_privatePage != null) _privatePage.Unsubscribe();
                _privatePage = new PrivatePage(idUser);
            }
            _currPage = _privatePage;
            return _privatePage;
        }
        public HomePage GetMyMembersPage(UserID idUser) {

            if (_myMembersPage == null || _myMembersPage.UserID != idUser) {
                if (_myMembersPage != null) _myMembersPage.Unsubscribe();
                _myMembersPage = new MyMembersPage(idUser);
            }
            _currPage = _myMembersPage;
            return _myMembersPage;
        }

        public HomePage GetMyFilesPage(UserID idUser) {

            if (_filesPage == null || _filesPage.UserID != idUser) {
                if (_filesPage != null) _filesPage.Unsubscribe();
                _filesPage = new FilesPage(idUser);
            }
            _currPage = _filesPage;
            return _filesPage;
        }
        /// <summary>
        /// Created lazily on first access; every caller then shares this one cache.
        /// </summary>
        public static Pages HomePages {
            get {
                if (__pages == null) {
                    __pages = new Pages();
                }
                return __pages;
            }
        }

        #region members
        // my stuff
		private MyHome _myHomePage;
		private MyMembersPage _myMembersPage;
        private PrivatePage _privatePage;
        private PublicPage _publicPage;
		private FilesPage _filesPage;
		
		// pages for other entities
        private Hashtable _mapGroupPages = new Hashtable();
        private Hashtable _mapMemberPages = new Hashtable();
        
		private static Pages __pages;
        /// <summary>
        /// Records the page most recently returned by any getter.
        /// </summary>
        private HomePage _currPage;
        #endregion
    }
    #endregion

    #region class PrivatePage
    /// <summary>
    /// Page for the private area: the site's private document plus counts of groups, private shares
    /// and members.
    /// </summary>
    public class PrivatePage : HomePage {
        public PrivatePage( UserID idUser ) : base(idUser) {
            OnUserChanged();
			_strXslStyleFile = "private.xsl";
			_strXslStyleRealUrl = AppUrl + _strXslStyleFile;
			_strXslStyleUrl = "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXslStyleFile;
			_strXmlDataFile = "Private";
        }

        #region Base implementation
        protected override void OnUserChanged() {
			
			StringBuilder sUrl = new StringBuilder();
			sUrl.Append(AppUrl);
			sUrl.Append("private.ashx");
			sUrl.Append("?idUser=");
			sUrl.Append(_idUser.Value);
			_strWebDataUrl = sUrl.ToString();
		}
        protected override XmlDocument GeneratePage() {

            XmlDocument xmlDoc = CreateDoc();

            // get local stuff
            XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

            // content container
			XmlElement xmlStats = xmlDoc.CreateElement("stats");
            xmlStats.SetAttribute("groups", App.AppInstance.CurrentUser.Groups.Count.ToString("N0"));
            xmlStats.SetAttribute("files", App.AppInstance.CurrentUserSetting.PrivateSharesCount.ToString("N0"));
            // Uses the same minus-one buddy count as MyMembersPage.
            xmlStats.SetAttribute("members", (App.AppInstance.CurrentUser.Buddies.Count-1).ToString("N0"));
            xmlLocal.AppendChild(xmlStats);

            return xmlDoc;
        }
        #endregion
    }
    #endregion

    #region class PublicPage
    /// <summary>
    /// Page for the public area; it adds nothing beyond what CreateDoc builds.
    /// </summary>
    public class PublicPage : HomePage {

        public PublicPage(UserID idUser) : base(idUser) {
            OnUserChanged();
			_strXslStyleFile = "public.xsl";
			_strXslStyleRealUrl = AppUrl + _strXslStyleFile;
			_strXslStyleUrl = "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/home/" + _strXslStyleFile;
			_strXmlDataFile = "Public";
        }

        #region Base implementation
        protected override void OnUserChanged() {
			
			StringBuilder sUrl = new StringBuilder();
			sUrl.Append(AppUrl);
			sUrl.Append("public.ashx");
			sUrl.Append("?idUser=");
			sUrl.Append(_idUser.Value);
          	_strWebDataUrl = sUrl.ToString();
		}
		
		protected override XmlDocument GeneratePage() {

            XmlDocument xmlDoc = CreateDoc();

            // get local stuff
            XmlElement xmlLocal = (XmlElement)xmlDoc.SelectNodes("/root/local")[0];

            // The document is returned as CreateDoc built it; the local lookup above adds nothing.
            return xmlDoc;
		}
        #endregion
    }
    #endregion
}
