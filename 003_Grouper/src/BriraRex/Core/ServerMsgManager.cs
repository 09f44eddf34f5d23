/*
 * Holds all pending server messages in memory, in a Hashtable keyed by message ID, and drives
 * their processing. The constructor reads messages kept in the registry. A local user's login
 * loads that user's XML messages file, and logout saves it and empties the table. Processing runs
 * after a load and on every host online status change. Each message whose Process returns true is
 * removed from both the table and the registry. Newly stored messages are announced through
 * NewServerMsgEvent, whose handlers run in order and can stop the rest by setting Cancel.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Xml;

using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Sharing.Utils;
using Grouper.WebClientUtils;

namespace BriraRex.Core
{
    /// <summary>
    /// ServerMsgs are stored in files right now, and stored in memory.
    /// </summary>
    public class ServerMsgsManager
    {
        public delegate void NewServerMsgEventHandler(object sender, NewServerMsgEventArgs args);
        private App _app;
        private InvitesManager _invitesManager;
        /// <summary>
        /// True when a message read from the registry at startup was a P2P or distributed file
        /// gURL.
        /// </summary>
        public bool StartingMediaGurl
        {
            get
            {
                return startingMediaGurl;
            }
        }

        /// <summary>
        /// True when a message read from the registry at startup was an email message. Like
        /// StartingMediaGurl, it is only set during construction and never reset.
        /// </summary>
        public bool StartingInvite
        {
            get
            {
                return startingInvite;
            }
        }

        #region Constructors

        private bool startingMediaGurl = false;
        private bool startingInvite = false;

        public ServerMsgsManager(App app, InvitesManager invitesManager)
        {
            _app = app;
            _invitesManager = invitesManager;
            _app.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(_app_LocalUserLoginEvent);
            _invitesManager.InviteAcceptedEvent += new InvitesManager.InviteEventHandler(_invitesManager_InviteAcceptedEvent);
            _app.HostOnlineStatusChangedEvent += new HostOnlineStatusChangedEventHandler(_app_HostOnlineStatusChangedEvent);
            // Runs last, after the subscriptions. Any NewServerMsgEvent fired by these startup
            // messages reaches no handler, because no one outside can subscribe before the
            // constructor returns.
            this.RegReadServerMsgs();
        }

        #endregion

        #region private members

        private Hashtable _mapMessages = new Hashtable();
        private bool _processingServerMessages = false;

        #endregion

        #region Properties

        public Hashtable ServerMsgsMap
        {
            get
            {
                return _mapMessages;
            }
        }

        public ICollection ServerMsgs
        {
            get
            {
                return _mapMessages.Values;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The lock keeps other threads out. The flag stops re-entry on the same thread, which the
        /// reentrant lock allows, for example when a dialog opened by Process lets a host status
        /// event run another pass.
        /// </summary>
        public void ProcServerMessages(User user)
        {
            lock (this)
            {
                if (this._processingServerMessages)
                    return;
                // A null user, such as no one logged in, processes nothing.
                if (user == null)
                    return;
                if (_mapMessages.Count == 0)
                    return;

                _processingServerMessages = true;

                ICollection rgsms;
                // Processed messages are removed from _mapMessages during the loop, so it iterates
                // over a copy. Changing a Hashtable while enumerating it would throw.
                rgsms = new ArrayList(_mapMessages.Values);
                foreach (ServerMsg sm in rgsms)
                    this.ProcServerMessage(sm, user);

                _processingServerMessages = false;
            }
        }

        private bool ProcServerMessage(ServerMsg msg, User user)
        {
            if (user == null)
                return false;

            // A message in the copied list may already have been removed earlier in the same pass.
            // It is skipped and counts as not processed.
            if ((!_mapMessages.ContainsValue(msg)))
            {
                return false;
            }
            else
            {
                bool processed = msg.Process(user);
                if (processed)
                {
                    this.DeleteServerMsg(msg);
                }
                return processed;
            }
        }


        /// <summary>
        /// Returns the first message in Hashtable order whose Match accepts the key, or null when
        /// none does.
        /// </summary>
        public ServerMsg GetMatch(object match)
        {
            foreach (ServerMsg msg in _mapMessages.Values)
            {
                if (msg.Match(match))
                    return msg;
            }
            return null;
        }

        /// <summary>
        /// Collects distinct, non-empty addresses of email messages. For a JalvetraUser co-branded
        /// user, only addresses that pass email validation are kept, and otherwise all of them are.
        /// The order is the Hashtable's and is not fixed.
        /// </summary>
        public ArrayList GetUniqueEmailList()
        {
            Hashtable mapKeyEmail = new Hashtable();
            foreach (ServerMsg msg in _mapMessages.Values)
            {
                if (msg is EmailServerMsg)
                {
                    EmailServerMsg email = msg as EmailServerMsg;
                    if (email.EmailAddress == "")
                        continue;
                    if (App.AppInstance != null && (App.AppInstance.CurrentCoBrandedUser is JalvetraUser))
                    {
                        if (!Grouper.CustomControls.ValidatorEmail.ValidateEmailAddress(email.EmailAddress))
                        {
                            continue;
                        }
                    }

                    if (!mapKeyEmail.ContainsKey(email.EmailAddress))
                        mapKeyEmail.Add(email.EmailAddress, email);
                }
            }

            ArrayList rgEmailAddress = new ArrayList(mapKeyEmail.Keys);
            return rgEmailAddress;
        }

        /// <summary>
        /// The counterpart of GetUniqueEmailList: only for a JalvetraUser co-branded user, it
        /// returns the distinct non-empty values that fail email validation. In any other case the
        /// result is empty.
        /// </summary>
        public ICollection GetJalvetraIdList()
        {
            Hashtable mapKeyEmail = new Hashtable();
            foreach (ServerMsg msg in _mapMessages.Values)
            {
                if (msg is EmailServerMsg)
                {
                    EmailServerMsg email = msg as EmailServerMsg;
                    if (email.EmailAddress == "")
                        continue;
                    if (App.AppInstance == null || !(App.AppInstance.CurrentCoBrandedUser is JalvetraUser))
                    {
                        continue;
                    }
                    if (!Grouper.CustomControls.ValidatorEmail.ValidateEmailAddress(email.EmailAddress))
                    {
                        if (!mapKeyEmail.ContainsKey(email.EmailAddress))
                            mapKeyEmail.Add(email.EmailAddress, email);
                    }
                }
            }
            return mapKeyEmail.Keys;
        }

        /// <summary>
        /// Adds without marking the message as seen at startup.
        /// </summary>
        public ServerMsg AddServerMsg(string strMsg, Guid guid)
        {
            return AddServerMsg(strMsg, guid, false);
        }

        /// <summary>
        /// Returns null when the text can't be turned into a message or when the message is
        /// rejected. Only the registry read passes onStartup as true, which sets the two startup
        /// flags.
        /// </summary>
        public ServerMsg AddServerMsg(string strMsg, Guid guid, bool onStartup)
        {
            try
            {
                ServerMsg msg = ServerMsg.Create(guid, strMsg);
                if (onStartup)
                {
                    if(msg is GURLServerMsg)
                    {
                        if((msg as GURLServerMsg).IsP2PFileGurl || (msg as GURLServerMsg).IsDistributedFileGurl)
                        {
                            startingMediaGurl=true;
                        }
                    }
                    if(msg is EmailServerMsg)
                    {
                        startingInvite = true;
                    }
                }
                // The private overload also returns true for an email message whose token is
                // already queued, so the new message is returned here even though it was not
                // stored.
                if (AddServerMsg(msg))
                    return msg;
            }
            catch
            {
            }
            return null;
        }

        private bool AddServerMsg(ServerMsg msg)
        {

            // A duplicate ID or a failed Validate rejects the message.
            if ((msg.Validate()) && (!_mapMessages.Contains(msg.ID)))
            {
                if (msg is EmailServerMsg)
                {
                    foreach (ServerMsg tmpMsg in _mapMessages.Values)
                    {
                        if (tmpMsg is EmailServerMsg)
                        {
                            // Two email messages with the same token count as one. The second is
                            // reported as accepted but is neither stored nor announced.
                            if ((tmpMsg as EmailServerMsg).GetToken() == (msg as EmailServerMsg).GetToken())
                                return true;
                        }
                    }
                }

                _mapMessages[msg.ID] = msg;
                // The message is already stored, so a handler setting Cancel only stops later
                // handlers and does not undo the add.
                this.FireNewServerMsgEvent(new NewServerMsgEventArgs(this, msg));
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each key, only the first matching message is considered. A message whose CanDelete
        /// is false is left in place unless deleteAll is true.
        /// </summary>
        public void DeleteMessages(ICollection toDeleteList, bool deleteAll)
        {
            foreach (object toDelete in toDeleteList)
            {
                // This is a copy, because DeleteServerMsg removes from the table.
                foreach (ServerMsg msg in new ArrayList(_mapMessages.Values))
                {
                    if (msg.Match(toDelete))
                    {
                        if (!deleteAll && !msg.CanDelete)
                        {
                            break;
                        }
                        DeleteServerMsg(msg);
                        break;
                    }
                }
            }
        }

        public void DeleteServerMsg(ServerMsg msg)
        {
            // Removed from memory first, so the message is gone from the table even when the
            // registry step below fails or is not allowed.
            _mapMessages.Remove(msg.ID);
            try
            {
                RegistryPermission p = new RegistryPermission(RegistryPermissionAccess.Read | RegistryPermissionAccess.Write, @"HKEY_LOCAL_MACHINE\SOFTWARE\Grouper\Msgs");
                p.Demand();
                Microsoft.Win32.RegistryKey k =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Grouper\Msgs", true);
                // With no registry key there is nothing else to delete.
                if (k == null) return;
                if (k.GetValue (msg.ID.ToString()) != null)
                {                   
                    k.DeleteValue(msg.ID.ToString(), true);
                 
                   
                }
                k.Close();
            }
            catch (ArgumentNullException){}
            catch (ArgumentException){}
            catch (System.ObjectDisposedException){}
            catch (SecurityException){}  // Should catch when the account doesn't have admin rights

        }

        #endregion

        #region File access code.

        /// <summary>
        /// Message elements that come back null are left out of the file.
        /// </summary>
        private XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement("messages");
            foreach (ServerMsg msg in this.ServerMsgs)
            {
                XmlElement elt2 = msg.ToXml(doc);
                if (elt2 != null)
                {
                    elt.AppendChild(elt2);
                }
            }
            return elt;
        }

        #region Storage Interface methods. To load/save from files.
        /// <summary>
        /// Only "gurl" child elements are read back. On any load error the file is deleted, and
        /// messages added before the error stay. Processing runs in both cases, but only when the
        /// file existed.
        /// </summary>
        private void Load(string file)
        {
            if (File.Exists(file))
            {
                try
                {
                    Grouper.Sharing.Utils.SharingUtils.FixFPU();
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    XmlElement root = doc.DocumentElement;
                    foreach (XmlElement elt in root.SelectNodes("gurl"))
                    {
                        ServerMsg sm = ServerMsg.Create(elt);
                        this.AddServerMsg(sm);
                    }
                }
                catch
                {
                    File.Delete(file);
                }

                this.ProcServerMessages(_app.CurrentUser);
            }
        }

        /// <summary>
        /// The new XML is first written to file + ".tmp". Then the old ".bak" is deleted, the
        /// current file becomes ".bak" and the temp file takes its name. For example, msgs.xml is
        /// written to msgs.xml.tmp, the old msgs.xml is kept as msgs.xml.bak, and msgs.xml.tmp is
        /// renamed to msgs.xml.
        /// </summary>
        private void Save(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = ToXml(doc);
                doc.AppendChild(root);
                string fileName = file;
                string newFileName = fileName + ".tmp";
                string oldFileName = fileName + ".bak";
                doc.Save(newFileName);
                File.Delete(oldFileName);
                if (File.Exists(fileName))
                {
                    File.Move(fileName, oldFileName);
                }
                File.Move(newFileName, fileName);
            }
            catch (Exception)
            {
            }
            // The table is emptied even after a failed save, so one user's messages never carry
            // over to the next login.
            _mapMessages.Clear();
        }

        #endregion

        #region Event Handlers for load and save events

        private void _app_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
        {
            if (args.User != null)
            {
                // Each user has a separate messages file, taken from that user's host settings.
                string fileName = App.AppInstance.SharingManager.HostSettings.GetUserSettings(args.User).MessagesFileName;
                if (args.Login) this.Load(fileName);
                else this.Save(fileName);
            }
        }

        #endregion

        #endregion

        #region Event Handles


        private void _invitesManager_InviteAcceptedEvent(object sender, InviteInfo item)
        {
        }

        private void _app_HostOnlineStatusChangedEvent(object sender, Grouper.Network.Host host, Group group, bool fOnline)
        {
            // Any host going online or offline in any group triggers a retry of every queued
            // message for the current user.
            this.ProcServerMessages(_app.CurrentUser);
        }
        #endregion

        #region Events

        public event NewServerMsgEventHandler NewServerMsgEvent;
        /// <summary>
        /// Fires the NewServerMsg event.
        /// </summary>
        /// <param name="e">The event args to pass in.</param>
        private void FireNewServerMsgEvent(NewServerMsgEventArgs e)
        {
            // Handlers are called one by one from the invocation list instead of through the
            // multicast delegate, so the loop can check Cancel after each one.
            if (this.NewServerMsgEvent != null)
            {
                // Give event subscribers a chance to cancel the EmailMsg event
                System.Delegate[] rgHandlers = NewServerMsgEvent.GetInvocationList();
                foreach (NewServerMsgEventHandler delegateHandler in rgHandlers)
                {
                    delegateHandler(this, e);
                    if (e.Cancel)
                        break;
                }
            }
        }

        #endregion

        #region Registry Methods

        /// <summary>
        /// Each registry value name must be a GUID used as the message ID, and its data is the
        /// message text. A badly formed name skips only that value, and any other failure silently
        /// stops the whole read.
        /// </summary>
        private void RegReadServerMsgs()
        {
            try
            {
                RegistryPermission p = new RegistryPermission(RegistryPermissionAccess.Read, @"HKEY_LOCAL_MACHINE\SOFTWARE\GROUPER\Msgs");
                p.Demand();
                Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Grouper\Msgs");
                if (k == null) return;
                string[] rgProps = k.GetValueNames();
                foreach (string property in rgProps)
                {
                    try
                    {
                        this.AddServerMsg(k.GetValue(property).ToString(), new System.Guid(property), true);
                    }
                    catch (FormatException)
                    {
                    }
                }
                k.Close();
            }
            catch
            {
            }
        }
        #endregion
    }

    /// <summary>
    /// A single instance is passed to every handler in turn, so Cancel set by one handler is what
    /// stops the remaining ones.
    /// </summary>
    public class NewServerMsgEventArgs : System.EventArgs
    {
        private ServerMsg _msg;
        private ServerMsgsManager _manager;
        private bool _fCancel;

        /// <summary>
        /// Gets or sets a value indicating whether this event should be cancelled.
        /// </summary>
        public bool Cancel
        {
            get { return _fCancel; }
            set { _fCancel = value; }
        }

        public ServerMsg Message
        {
            get { return _msg; }
        }

        public ServerMsgsManager ServerMsgsManager
        {
            get { return _manager; }
        }

        public NewServerMsgEventArgs(ServerMsgsManager manager, ServerMsg msg)
        {
            _manager = manager;
            _msg = msg;
        }
    }
}
