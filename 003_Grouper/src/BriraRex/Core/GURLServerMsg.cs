/*
 * Handles one queued gURL server message: Process first drops messages more than a week old, then
 * routes on which key ("f", "h", "q" or "i") is in the message's value map to one of four
 * handlers. Each handler returns true when the message is finished and false when it should stay
 * queued for a later retry. The _waiting flag links attempts: it is set when a P2P file can't be
 * reached yet, and once set, a later success asks the user before acting. ToXml and FromXml carry
 * the message across restarts, and every restored message comes back in the waiting state.
 */
using System.Windows.Forms;
using System.Xml;

using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.Sharing.Utils;
using Grouper.WebClientUtils;
using BriraRex.Forms;
using BriraRex.Browsing;

/// <summary>
/// GURL's are translated here. For instructions on what they are, see GURLHelper.cs
/// </summary>
namespace BriraRex.Core
{
    public class GURLServerMsg : ServerMsg
    {
        public GURLServerMsg(System.Guid id, string strMsg, System.Collections.Hashtable mapValues) : base(id, strMsg, mapValues)
        {
        }

        #region The big method!!! This starts everything

        /// <summary>
        /// Returns true when the manager may discard the message and false to keep it for the next
        /// processing pass, such as a later login or host status change.
        /// </summary>
        public override bool Process(Grouper.Network.User user)
        {
            // Track GURLs that are dealt with by this host for stats statistics.
            App.AppInstance.HostSettings.Stats.IncrGurlsHandled();


            // gurls older than a week expire and should be deleted.
            if ((new System.TimeSpan(System.DateTime.UtcNow.Ticks - _created.Ticks).Days) > 7)
            {
                // TimeSpan.Days counts whole days only, so a message 7 days and 23 hours old has
                // Days = 7 and is still handled, while one 8 days old is dropped as done.
                return true;
            }

            // In order of prevalence
            if (this.IsP2PFileGurl)
            {
                // The key tests run in this order, so a map holding both "f" and "q" is handled as
                // a P2P file gURL.
                return ProcessP2PFileGURL();
            }
            else if (this.IsDistributedFileGurl)
            {
                return ProcessDistributedFileGURL();
            }
            else if (this.IsSearchGurl)
            {
                return ProcessSearchGURL();
            }
            else if (this.IsInstructionGurl)
            {
                return ProcessInstructionGURL();
            }
            // With no known key the message is never finished and stays queued until it expires.
            return false;
        }

        #endregion

        /// <summary>
        /// Never matching means GetMatch and DeleteMessages can't select a gURL message by key.
        /// </summary>
        public override bool Match(object match)
        {
            return false;
        }

        public override bool Validate()
        {
            return true;
        }
        /// <summary>
        /// With false here, DeleteMessages removes a gURL only when its deleteAll argument is true.
        /// </summary>
        public override bool CanDelete
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Set after the first failed P2P attempt. While set, the offline dialog is not shown
        /// again, and a later success asks the user for confirmation first.
        /// </summary>
        private bool _waiting = false;
        /// <summary>
        /// Overwritten by FromXml with the stored time, so a restored message keeps its original
        /// age for the expiry check and for the dates shown in prompts.
        /// </summary>
        private System.DateTime _created = System.DateTime.UtcNow;

        #region Properties, each for a type of GURL

        public bool IsP2PFileGurl
        {
            get
            {
                return _mapValues.Contains("f");
            }
        }

        public bool IsSearchGurl
        {
            get
            {
                return _mapValues.Contains("q");
            }
        }

        public bool IsDistributedFileGurl
        {
            get
            {
                return _mapValues.Contains("h");
            }
        }

        public bool IsInstructionGurl
        {
            get
            {
                return _mapValues.Contains("i");
            }
        }
        #endregion

        #region Core Functions by type -- THESE are what makes the GURLs DO something.

        private bool ProcessSearchGURL()
        {
            try
            {
                ISearchQuery searchQuery = GURLHelper.SearchQuery(_mapValues["q"] as string);
                User ownerUser = null;
                Group group = null;
                // The owner user ("u") and the group ("g") are optional. When either is missing it
                // stays null and the search is not limited by it.
                if (_mapValues.Contains("u"))
                {
                    ownerUser = App.AppInstance.ConnManager.GetUser(new UserID(GURL.GurlToInt(_mapValues["u"] as string)));

                }
                if (_mapValues.Contains("g"))
                {
                    group = App.AppInstance.ConnManager.GetGroup(new GroupID(GURL.GurlToInt(_mapValues["g"] as string)));

                    // A group the current user doesn't belong to can't be searched, so its profile
                    // page is shown instead and the message counts as finished.
                    if (group != null && !App.AppInstance.CurrentUser.IsMemberOf(group))
                    {
                        App.AppInstance.Commands.ShowGroupProfileByID(GURL.GurlToInt(_mapValues["g"] as string));
                        return true;
                    }
                }
                SearchResultTypes resultType = SearchResultTypes.Browse;
                if (_mapValues.Contains("r"))
                {
                    string r = _mapValues["r"] as string;
                    // The code is the lower-cased first letter of the enum name: "l" picks Listen
                    // and "r" picks RandomListen. Any other value, or no "r" key, keeps Browse.
                    if (r == SearchResultTypes.Listen.ToString().Substring(0, 1).ToLower())
                    {
                        resultType = SearchResultTypes.Listen;
                    }
                    else if (r == SearchResultTypes.RandomListen.ToString().Substring(0, 1).ToLower())
                    {
                        resultType = SearchResultTypes.RandomListen;
                    }
                }
                // right now random listen is an error because this search doesn't 
                // have the unique ui to execute that wonderful function
                if (resultType == SearchResultTypes.Browse)
                {
                    // A Listen or RandomListen result type skips the search, but the message is
                    // still reported as finished.
                    App.AppInstance.PrimaryWindow.Search(ownerUser, group, searchQuery);
                }

            }
            catch (System.Exception)
            {
                // if we did not find the proper values, we have nothing to search with!
            }
            // Also reached after any exception above, so a search gURL is always removed after one
            // attempt.
            return true;
        }

        private bool ProcessDistributedFileGURL()
        {
            //id, h

            int nUser = System.Convert.ToInt32(_mapValues["u"]);
            // Convert.ToInt32 turns a null object into 0, so a missing "u" or "id" key gives user
            // or server 0.
            int nServer = System.Convert.ToInt32(_mapValues["id"]);
            Hash hash = new Hash(GURL.DecodeElement(_mapValues["h"] as string));
            bool modified = false;
            // The hash is the download's key. When a download for it already exists, no second one
            // is added.
            UserDownload download = App.AppInstance.CurrentUserSetting.GetDownload(hash);
            if (download == null)
            {
                modified = App.AppInstance.CurrentUserSetting.AddDownload(new Hash(GURL.DecodeElement(_mapValues["h"] as string)), null, null, nUser, nServer, false);
            }
            else
            {
                modified = true;
                // A finished download whose local file is gone is started again, and one that is
                // still running is left as it is.
                if (download.IsCompleted && !download.LocalFileExists)
                {
                    download.Restart();
                }
            }
            // Saved whether or not anything changed.
            App.AppInstance.CurrentUserSetting.Downloads.Persist();
            if (modified && App.AppInstance.CurrentUserSetting.TransfersSwitch && App.AppInstance.PrimaryWindow != null)
            {
                App.AppInstance.PrimaryWindow.BrowseDownloads();
            }
            // False only when AddDownload reports no change, and then the message stays queued for
            // another try.
            return modified;
        }

        private bool ProcessP2PFileGURL()
        {
            //u, g, fid

            IBrowseMembership ibm = App.AppInstance.BrowseManager.GetMembership(new UserID(GURL.GurlToInt(_mapValues["u"] as string)), new GroupID(GURL.GurlToInt(_mapValues["g"] as string)));
            // The membership is looked up from the owner ("u") and group ("g") keys. Until it
            // exists and the current user is in that group, the message waits without any dialog.
            if (ibm == null || !App.AppInstance.CurrentUser.IsMemberOf(ibm.Group))
            {

                if (!_waiting)
                {
                    _waiting = true;
                }

                return false;
            }
            // A file owned by the current user can always be opened. Another owner must be online
            // in the membership's group.
            if ((App.AppInstance.CurrentUser != ibm.Owner) && !ibm.Owner.Host.IsOnlineIn(ibm.Group))
            {
                if (!_waiting)
                {
                    // Both EmailSettings bits, Valid and CanReceive, must be set before the user
                    // is offered a mini-mail to the owner. Otherwise a plain notice is shown.
                    if (((ibm.Owner.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.Valid) == Grouper.WebServiceClientUtils.EmailFlags.Valid) &&
                        ((ibm.Owner.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.CanReceive) == Grouper.WebServiceClientUtils.EmailFlags.CanReceive))
                    {
                        DialogResult dr = EWM.MessageBox("When a user is offline you cannot access their shared files. Would you like to send them a mini-mail that asks them to start Grouper?", ibm.Owner.Nickname + " is Offline", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dr == DialogResult.Yes)
                        {
                            using (EmailForm mailForm = new EmailForm())
                            {
                                mailForm.EmailUser(ibm.Owner);
                                mailForm.Subject = App.AppInstance.CurrentUser.Nickname + " requests that you start Grouper";
                                mailForm.Message = "Hey, I am trying to reach a file that you have shared, but you are currently offline.  Would you mind starting Grouper so that I can get to the file? Thanks " + App.AppInstance.CurrentUser.Nickname;
                                if (UIUtility.Singleton.ShowDialogSmart(mailForm)== DialogResult.OK)
                                {
                                    mailForm.SendEmail();
                                }
                            }
                        }
                    }
                    else
                    {
                        EWM.MessageBox("When a user is offline you cannot access their shared files.\nPlease try again later.", ibm.Owner.DisplayName + " is Offline", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // Set after either dialog, so the offline notice appears at most once for this
                    // message in memory.
                    _waiting = true;
                }

                return false;
            }


            bool actionOk = true;
            // Reaching this point after an earlier failure means time has passed, so the user
            // confirms before the item is opened.
            if (_waiting)
            {
                // get user friendly description of what to do depending on the gURL type
                string action;

                // keep me in sync with invoke! Download=d, Brows=b
                string t = _mapValues["t"] as string;
                // "t" only picks the wording of the prompt: "s" listen, "d" download, "b" browse,
                // and anything else gets a generic text.
                switch (t)
                {
                    case "s":
                        action = "Some music you tried to listen to on " + this._created.ToShortDateString() + " from " + ibm.Owner.Nickname + " is now available. Would you like to listen now?";
                        break;
                    case "d":
                        action = "A file you tried to download on " + this._created.ToShortDateString() + " from " + ibm.Owner.Nickname + " is now available. Would you like to download it now?";
                        break;
                    case "b":
                        action = "A folder you tried to browse on " + this._created.ToShortDateString() + " from " + ibm.Owner.Nickname + " is now available. Would you like to try it now?";
                        break;
                    default:
                        action = "A gurl you tried on " + this._created.ToShortDateString() + " from " + ibm.Owner.Nickname + " is now available. Would you like to try it now?";
                        break;
                }
                // Answering No still lets the method return true below, so a declined prompt
                // discards the message.
                actionOk = EWM.MessageBox(action, "gURL", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            if (actionOk)
            {
                System.Collections.ArrayList ids = new System.Collections.ArrayList();
                // The file id comes from the "f" key and is wrapped in an ItemLUID whose first
                // part is 0.
                ids.Add(new ItemLUID(0, (ItemIDValue)Grouper.WebClientUtils.GURL.GurlToInt(_mapValues["f"] as string)));

                GShareBrowser.ActivateItems(ibm, ids);
            }

            // True from here on, whether the item was opened or declined.
            return true;

        }

        private bool ProcessInstructionGURL()
        {
            if (_mapValues.Contains("i"))
            {
                string gurlInstruction = _mapValues["i"] as string;
                // The raw "i" value is passed to the command layer as the instruction to run.
                App.AppInstance.Commands.GInvoke(gurlInstruction);
            }
            return true;
        }

        #endregion


        #region Storage code -- lets these variables exist after the program closes.

        /// <summary>
        /// Only id, message text, waiting flag and creation time are written, and the value map is
        /// rebuilt from the message text when read back.
        /// </summary>
        public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement("gurl");

            elt.SetAttribute("id", _id.ToString());
            elt.SetAttribute("message", _strMsg);
            elt.SetAttribute("waiting", _waiting.ToString());
            elt.SetAttribute("created", _created.ToString());

            return elt;
        }

        public static GURLServerMsg FromXml(System.Xml.XmlElement elt)
        {
            System.Guid id;
            XmlUtils.Read(elt, "id", out id);
            string strMsg;
            XmlUtils.Read(elt, "message", out strMsg);
            System.DateTime created;
            XmlUtils.Read(elt, "created", out created);

            // Built through the base factory from the stored text, so the same key tests decide
            // the gURL type again.
            GURLServerMsg gurlServerMsg = ServerMsg.Create(id, strMsg) as GURLServerMsg;
            gurlServerMsg._created = created;
            // Restored messages always start as waiting: their offline dialog is suppressed, and a
            // success asks for confirmation.
            gurlServerMsg._waiting = true;

            return gurlServerMsg;
        }

        #endregion
    }
}
