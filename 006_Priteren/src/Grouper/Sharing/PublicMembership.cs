/*
 * Manages a user's public share: it decides which shared items may be published, keeps each item's
 * upload status both in memory and in the tblUploadStatus table, and pushes items to the web site
 * one at a time. StartUploading picks the next Pending item, a pending signature video first, and
 * starts a PublicUpload. That upload computes a root hash, posts a thumbnail and, for videos, a
 * transcoded preview in parallel, then posts the item's metadata once every required part is done.
 * OnUploadComplete records Uploaded or Error, sends any e-mails that were waiting on that file,
 * frees the single upload slot and starts the next upload. Metadata edits, removals and the chosen
 * signature video go to the site as separate POST requests, and quota figures returned in response
 * headers decide whether further uploads may start.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

using Microsoft.Win32;

using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.WebClientUtils;
using Grouper.GroovieLib;


namespace Grouper.Sharing
{
    /// <summary>
    /// Membership for the user's public share; all upload, e-mail and signature state below belongs
    /// to one instance.
    /// </summary>
    public class PublicMembership : Membership
    {
		// Filter interface
		public class RequiredMetadata : ISearchQuery
		{
            /// <summary>
            /// Shared instance used by HandleItemModifications and PublicUploads.NewItem to decide
            /// whether an item's metadata is complete enough to upload.
            /// </summary>
            public static readonly PublicMembership.RequiredMetadata Singleton = new PublicMembership.RequiredMetadata();
            /// <summary>
            /// Minimum description length in characters; IsDescriptionValid accepts a description
            /// of exactly this length, so six characters pass and five fail.
            /// </summary>
            public const int kMIN_DESCRIPTION = 6;
            /// <summary>
            /// Matches two runs of at least two word characters separated by one or more non-word
            /// characters, anywhere in the string; for example 'cat dog' and 'cats,dogs' match,
            /// while 'cat', 'a b' and 'catdog' do not.
            /// </summary>
            private static Regex _reValidateTags = new Regex("\\w{2,}\\W+\\w{2,}");

			/// <summary>
			/// Folders and other non-file items always pass; a SharedFile passes only when both the
			/// description and the tags checks hold, so a file with a good description but a single
			/// tag word stays out of the Pending state.
			/// </summary>
			public bool Matches(IBrowseItem item)
			{	
				// Only need to validate files
				if(!(item is SharedFile))
					return true;

				// make sure the description is long enough
				if(!IsDescriptionValid(item))
					return false;

				// make sure the tags have at least two words in them
				if(!AreTagsValid(item))
					return false;

				return true;
			}
			
			/// <summary>
			/// Returns true for every folder, so a search with this filter descends into all
			/// containers.
			/// </summary>
			public bool SearchIn(ContainerItem folder)
			{
				return true;
			}
			
			/// <summary>
			/// The filter has no XML or URL form: both ToXml and ToGurl return null.
			/// </summary>
			public XmlElement ToXml(XmlDocument doc)
			{
				return null;
			}
		
			public string ToGurl()
			{
				return null;
			}

			/// <summary>
			/// Applies both checks without the file-type test of Matches, so a folder with no
			/// description fails here while Matches would accept it.
			/// </summary>
			public static bool IsValid(IBrowseItem item)
			{
                return IsDescriptionValid(item) && AreTagsValid(item);
			}

            public static bool IsDescriptionValid(IBrowseItem item)
            {
                // A null item or a null description fails rather than throwing.
                if (item == null)
                    return false;
                string desc = item.Description;
                if (desc == null)
                    return false;
                return (desc.Length >= kMIN_DESCRIPTION);
            }

            public static bool AreTagsValid(IBrowseItem item)
            {
                if (item == null)
                    return false;
                // Tags are read through the generic property bag; a value that is not a string
                // becomes null through the as-cast and fails, as does an empty string.
                string tags = item.GetProperty(ItemProperties.Tags) as string;
                if ((tags == null) || (tags == ""))
                    return false;
                return _reValidateTags.IsMatch(tags);
            }
		}

        /// <summary>
        /// The numeric values are stored in tblUploadStatus.nStatus and cast back in
        /// PublicUploads.Initialize, so existing numbers must keep their meaning; GetStatus reports
        /// Unknown for files that have no entry in the map.
        /// </summary>
        public enum UploadStatus
        {
            New = 0,
            Pending = 1,
            Uploaded = 2,
            Error = 3,
            FatalError = 4,
            Unknown = 5,
            Incomplete = 6,
            // The names the program's screens use for the same states.
            Queued = New,
            InProcess = Pending,
            Success = Uploaded,
            Complete = Uploaded,
            GenericFailure = Error,
            NotAllowed = FatalError,
            // Waiting for the file to arrive before it is sent; this client's queue never sets it.
            QueuedDownloading = 7,
        }

        public override string DefaultSearchText
        {
            get
            {
                // Built from the current user's nickname; a nickname N gives "N's public shares".
                return MyUserSettings.User.Nickname + "'s public shares";
            }
        }

        public override bool Searchable
        {
            // The public share is never offered as a search scope.
            get { return false; }
        }

        // Accessors
        public int CountUploading
        {
            // At most one upload runs at a time, held in _uploadCurrent, so the count is 0 or 1.
            get { return (_uploadCurrent == null) ? 0 : 1; }
        }

        public override string ToString()
        {
            return "Public Shares\\" + MyUserSettings.User.Nickname;
        }

        // CTor
 		public PublicMembership(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
            : base(parent, mapResultSet, reader)
        {
            // Opened from an existing database row, so the status rows for the files under this
            // membership are loaded right away by Initialize.
            _uploads = new PublicUploads(this);
            _uploads.Initialize();
        }

        /// <summary>
        /// Used for a brand-new membership; the status map starts empty because no files have rows
        /// yet, so Initialize is not run.
        /// </summary>
        public PublicMembership(ContainerItem parent, Hashtable mapResultSet)
            : base(parent, mapResultSet, (Grouper.Network.Group)null)
        {
            _uploads = new PublicUploads(this);
        }

        /// <summary>
        /// Builds the object with the two-argument constructor and returns what AddToDatabase
        /// returns, cast back to PublicMembership.
        /// </summary>
        public static PublicMembership CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet)
        {
            return (PublicMembership)new PublicMembership(parent, mapResultSet).AddToDatabase(con);
        }

        /// <summary>
        /// Creates the tblUploadStatus table that PublicUploads reads and writes.
        /// </summary>
        public static void CreateTable(DBCon con)
        {
            PublicUploads.CreateTable(con);
        }

        // Other methods
        public PublicMembership.UploadStatus GetUploadStatus(SharedItem item)
        {
            return _uploads.GetStatus(item);
        }

        /// <summary>
        /// The order of checks matters: the item in the active upload reports Uploading whatever
        /// its stored status, folders then report nothing, and only after that is the stored status
        /// mapped to text.
        /// </summary>
        public string GetUploadStatusText(SharedItem item)
        {
            PublicUpload upload = _uploadCurrent;
            if (upload != null)
            {
                if (upload.Item == item)
                    return "Uploading";
            }

            // hide the status for folders
            if ((item is SharedFolder))
                return "";

            // New shows nothing, Incomplete shows Missing Info, and Unknown or any value without
            // its own case shows Unknown.
            switch (GetUploadStatus(item))
            {
                case UploadStatus.Error:
                    return "Error";

                case UploadStatus.Unknown:
                    return "Unknown";

                case UploadStatus.Incomplete:
                    return "Missing Info";

                case UploadStatus.New:
                    return "";

                case UploadStatus.Pending:
                    // The signature video being switched to shows a signature-specific label while
                    // it waits in the queue.
                    return (item == _videoSignatureNew) ? "Signature: Pending" : "Pending";

                // An Uploaded new signature has its file on the site but its signature post still
                // running, hence Signature: Uploading; the confirmed signature shows Signature.
                case UploadStatus.Uploaded:
                    if (item == _videoSignature)
                        return "Signature";
                    else if (item == _videoSignatureNew)
                        return "Signature: Uploading";
                    return "Shared";

                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Only an Error item can be retried: it is put back to Pending and the queue is kicked,
        /// while any other status returns false without change. The retry may not start at once if
        /// another upload holds the slot or usage is over quota.
        /// </summary>
        public bool RetryUpload(SharedItem item)
        {
            UploadStatus status = _uploads.GetStatus(item);
            if (status != UploadStatus.Error)
                return false;
                
            _uploads.SetStatus(item, UploadStatus.Pending);
            StartUploading();
            return true;
        }

        /// <summary>
        /// Serialises the e-mails waiting on uploads, the per-file index of them and the next id
        /// counter, so PendingFromXml can restore them; for example one e-mail with id 3 waiting on
        /// two files yields one Email with Key 3 and two File elements, each listing Message 3.
        /// </summary>
        public XmlElement PendingToXml(XmlDocument doc)
        {
            XmlElement eltPending = doc.CreateElement("Pending");
            // Saving the counter keeps ids issued after a restore from colliding with the restored
            // ones.
            eltPending.SetAttribute("PendingEmailId", PendingEmail.PendingEmailId.ToString());

            XmlElement eltEmails = doc.CreateElement("Emails");
            eltPending.AppendChild(eltEmails);
            foreach (DictionaryEntry de in pendingEmails)
            {
                XmlElement eltEmail = (de.Value as PendingEmail).ToXml(doc);
                eltEmail.SetAttribute("Key", de.Key as string);
                eltEmails.AppendChild(eltEmail);
            }

            XmlElement eltFiles = doc.CreateElement("Files");
            eltPending.AppendChild(eltFiles);
            foreach (DictionaryEntry de in pendingFiles)
            {
                XmlElement eltFile = doc.CreateElement("File");
                eltFile.SetAttribute("Id", de.Key as string);
                XmlElement eltMessages = doc.CreateElement("Messages");
                eltFile.AppendChild(eltMessages);
                ArrayList messages = de.Value as ArrayList;
                // Each list holds boxed int e-mail ids, as added in SendEmailOnUploadCompletion.
                foreach (int i in messages)
                {
                    XmlElement eltMessage = doc.CreateElement("Message");
                    eltMessage.SetAttribute("Id", i.ToString());
                    eltMessages.AppendChild(eltMessage);
                }
                eltFiles.AppendChild(eltFile);
            }

            return eltPending;
        }

        /// <summary>
        /// Restores what PendingToXml wrote. Entries are assigned by key, so loading the same XML
        /// twice overwrites rather than duplicates them; a missing Emails or Files element is
        /// skipped.
        /// </summary>
        public void PendingFromXml(XmlElement eltPending)
        {
            int id = 0;
            XmlUtils.Read(eltPending, "PendingEmailId", out id);
            PendingEmail.PendingEmailId = id;

            XmlElement eltEmails = eltPending.SelectSingleNode("Emails") as XmlElement;
            if (eltEmails != null)
            {
                foreach (XmlElement eltEmail in eltEmails.ChildNodes)
                {
                    PendingEmail pe = new PendingEmail(eltEmail);
                    // Emails are re-keyed by their own ID rather than by the saved Key attribute;
                    // PendingToXml writes the same number in both places.
                    pendingEmails[pe.ID.ToString()] = pe;
                }
            }

            XmlElement eltFiles = eltPending.SelectSingleNode("Files") as XmlElement;
            if (eltFiles != null)
            {
                foreach (XmlElement eltFile in eltFiles.ChildNodes)
                {
                    string strId = null;
                    XmlUtils.Read(eltFile, "Id", out strId);
                    ArrayList messages = new ArrayList();
                    XmlElement eltMessages = eltFile.SelectSingleNode("Messages") as XmlElement;
                    foreach (XmlElement eltMessage in eltMessages.ChildNodes)
                    {
                        int i = 0;
                        XmlUtils.Read(eltMessage, "Id", out i);
                        messages.Add(i);
                    }
                    pendingFiles[strId] = messages;
                }
            }
        }

        /// <summary>
        /// If any listed file is already Uploaded, the message goes out at once naming up to four
        /// uploaded files, and nothing is queued. Otherwise a PendingEmail is created that depends
        /// on every listed file and is indexed under each file's LUID string, so the first of them
        /// to finish sends it. Folders in mediaList are ignored.
        /// </summary>
        public void SendEmailOnUploadCompletion(User currentUser, string passwordHash, ArrayList mediaList, string subject, string message, string[] recipients)
        {
            ArrayList altDependents = new ArrayList();
            ArrayList readyFiles = new ArrayList();
            foreach (SharedItem item in mediaList)
            {
                SharedFile file = item as SharedFile;
                if (file != null)
                {
                    altDependents.Add(file.ID);
                    // Example: six files of which five are Uploaded sends immediately with the
                    // first four uploaded ids in list order; files still uploading are not named.
                    if ((_uploads.GetStatus(item) == UploadStatus.Uploaded) && (readyFiles.Count < 4))
                        readyFiles.Add((int)(file.ID.ID));
                }
            }
            if (readyFiles.Count > 0)
            {
                MyUserSettings.ConnectionManager.TellFriends(currentUser.ID, passwordHash, subject, message, recipients, (int[])readyFiles.ToArray(typeof(int)));
                return;
            }
            // Reached only when no listed file is Uploaded yet.
            PendingEmail pe = new PendingEmail(currentUser.ID.Value, passwordHash, subject, message, recipients, altDependents);
            pendingEmails[pe.ID.ToString()] = pe;
            foreach (ItemUID idFile in altDependents)
            {
                ArrayList alMessages = pendingFiles[idFile.ToLUIDString()] as ArrayList;
                if (alMessages == null)
                {
                    alMessages = new ArrayList();
                    pendingFiles[idFile.ToLUIDString()] = alMessages;
                }
                alMessages.Add(pe.ID);
            }
        }

        /// <summary>
        /// Sends every e-mail waiting on this file, naming just this file, then unhooks each e-mail
        /// from all its dependent files so it is sent only once. Example: an e-mail waiting on
        /// files A and B is sent when A finishes and removed from both lists, so B finishing later
        /// sends nothing.
        /// </summary>
        private void SendPendingEmailsFor(SharedItem item)
        {
            SharedFile file = item as SharedFile;
            if (file != null)
            {
                // The list is copied because the loop below removes ids from the same lists it
                // would otherwise be enumerating.
                ArrayList alEmailsCopy = null;
                if (pendingFiles[file.ID.ToLUIDString()] != null)
                    alEmailsCopy = new ArrayList(pendingFiles[file.ID.ToLUIDString()] as ArrayList);
                if (alEmailsCopy != null)
                {
                    foreach (int emailId in alEmailsCopy)
                    {
                        PendingEmail pe = pendingEmails[emailId.ToString()] as PendingEmail;
                        pe.Send(MyUserSettings.ConnectionManager, item);
                        pendingEmails.Remove(emailId.ToString());
                        foreach (string fileId in pe.DependentFiles)
                        {
                            ArrayList messages = pendingFiles[fileId] as ArrayList;
                            if (messages != null)
                            {
                                messages.Remove(emailId);
                                // A file's entry is dropped once no e-mails remain for it, so
                                // pendingFiles holds no empty lists.
                                if (messages.Count == 0)
                                    pendingFiles.Remove(fileId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the new item as Pending or Incomplete through NewItem, then tries to start an
        /// upload; StartUploading returns early if another upload is already running.
        /// </summary>
        public void OnAddItem(SharedItem item)
        {
            if (_uploads == null)
                return;

            _uploads.NewItem(item);

            // put the upload in the queue
            StartUploading();
        }

        public override void OnItemsRemoved(ICollection rgItems)
        {
            // After the base class removes the items, each shared item's status entry is dropped
            // and, if one of them is the active upload, that upload is stopped; finally the site
            // is told to delete them.
            base.OnItemsRemoved(rgItems);

            bool fUpdateFolderCount = false;
            foreach (IBrowseItem item in rgItems)
            {
                SharedItem shared = item as SharedItem;
                if (shared != null)
                {
                    if ((_uploadCurrent != null) && (_uploadCurrent.Item == item))
                        fUpdateFolderCount = true;
                    _uploads.DeleteItem(shared);
                }
            }
            if (fUpdateFolderCount)
            {
                // Removing the item that is currently uploading stops its transfer and frees the
                // slot. Its status entry is removed, like other removed items.
                _uploadCurrent.Stop();
                _uploadCurrent = null;
            }

            // Runs last, so the local status map and the upload slot are already updated even if
            // this request throws.
            DeleteFiles(rgItems);
        }

        /// <summary>
        /// Runs only when the upload slot is free and QuotaUsage does not exceed Quota; usage equal
        /// to quota still allows an upload. A Pending new signature video is chosen before any
        /// other file; otherwise the first Pending entry found while enumerating the status map is
        /// used. Returns true when an upload was started.
        /// </summary>
        public bool StartUploading()
        {
            // check if we are ready to upload, and if so, start
            if (_uploadCurrent != null)
                return false;

            if (QuotaUsage > Quota)
                return false;

            // check if we have a share video signature ready to be uploaded
            SharedItem item = null;
            SharedVideoFile video = _videoSignatureNew;
            if (video != null)
            {
                PublicMembership.UploadStatus status = GetUploadStatus(video);
                // A new signature that is Incomplete, Error or already Uploaded is not forced
                // ahead of other files.
                if (status == PublicMembership.UploadStatus.Pending)
                    item = video;
            }

            if (item == null)
            {
                ItemLID idFile;
                if (!_uploads.GetNextPending(out idFile))
                    return false;

                // A Pending id with no matching item stops the search and returns false rather
                // than trying the next one.
                item = FindItem(idFile);
                if (item == null)
                    return false;
            }

            try
            {
                System.Diagnostics.Trace.WriteLine("BeginUpload: " + item.Name);
                MyUserSettings.HostSettings.Stats.incrPeriodPublicUploadsStarted();
                // The upload reports back through OnUploadComplete; _uploadCurrent is set before
                // BeginUpload, so a completion that arrives quickly already finds it in the slot.
                _uploadCurrent = new PublicUpload(this, item, new AsyncCallback(OnUploadComplete), null);
                _uploadCurrent.Initialize(null);
                _uploadCurrent.BeginUpload();
            }
            catch
            {
                // A start-up failure marks the item Error so it is not chosen again, then the
                // method recurses to try the next Pending item; the recursion ends when nothing
                // Pending remains or an upload starts.
                _uploads.SetStatus(_uploadCurrent.Item, PublicMembership.UploadStatus.Error);
                _uploadCurrent = null;
                return StartUploading();
            }

            // Refreshes the parent folder so the item's label changes to Uploading.
            MyUserSettings.HostSettings.SharingManager.FireUpdateFolder(item.ParentFolder, true);
            return true;
        }

        /// <summary>
        /// Runs on whichever thread completes the PublicUpload. CheckException rethrows a failure
        /// from any stage, which turns the item into Error; success starts the signature post if
        /// this was the new signature, marks the item Uploaded and sends the e-mails waiting on the
        /// file.
        /// </summary>
        private void OnUploadComplete(IAsyncResult ar)
        {
            PublicUpload upload = ar as PublicUpload;
            SharedItem item = upload.Item;
            try
            {
                upload.CheckException();
                System.Diagnostics.Trace.WriteLine("OnUploadComplete: " + item.Name);
                if (item == _videoSignatureNew)
                    SendSignatureVideo(_videoSignatureNew);
                _uploads.SetStatus(item, UploadStatus.Uploaded);
                SendPendingEmailsFor(item);
                MyUserSettings.HostSettings.Stats.incrPeriodPublicUploadsCompleted();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("OnUploadComplete: " + item.Name + ": " + e);
                _uploads.SetStatus(item, UploadStatus.Error);
            }
            // Only the upload still held in the slot frees it and starts the next one, so a
            // stopped upload that completes late leaves a newer upload alone.
            if (ar == _uploadCurrent)
            {
                _uploadCurrent = null;
                StartUploading();
            }

            MyUserSettings.HostSettings.SharingManager.FireUpdateFolder(item.ParentFolder, true);
        }

        /// <summary>
        /// Moves items between New, Incomplete and Pending as their metadata gains or loses the
        /// required description and tags, and batches changes to already uploaded items into one
        /// UpdateMetadata request. The membership's own entry is skipped.
        /// </summary>
        internal override void HandleItemModifications(ICollection rgItemChanges, FileModifiedType modifiedType)
        {
            ArrayList alMetadataToUpload = null;
            bool fFavoritesModified = false;
            foreach (DictionaryEntry de in rgItemChanges)
            {
                SharedItem item = (SharedItem)(de.Key);
                if (item == this)
                    continue;

                // Each value is a bit array marking which metadata fields changed for that item.
                BitArray rgnMD = (BitArray)(de.Value);

                UploadStatus status = _uploads.GetStatus(item);
                switch (status)
                {
                    // A New or Incomplete item becomes Pending once Matches passes, for example
                    // after its tags go from 'cat' to 'cat dog'.
                    case UploadStatus.New:
                    case UploadStatus.Incomplete:
                        if (!RequiredMetadata.Singleton.Matches(item))
                            break;
                        _uploads.SetStatus(item, UploadStatus.Pending);
                        break;

                    // A Pending item that loses the required metadata drops back to Incomplete, so
                    // StartUploading will not pick it.
                    case UploadStatus.Pending:
                        if (RequiredMetadata.Singleton.Matches(item))
                            break;
                        _uploads.SetStatus(item, UploadStatus.Incomplete);
                        break;

                    case UploadStatus.Uploaded:
                        // Only changes flagged in bits 4, 2, 14, 1 or 6 are forwarded for uploaded
                        // items; these are the same bits set in PublicUpload.__rgfChangesRelevant.
                        if (rgnMD[4]
                            || rgnMD[2]
                            || rgnMD[14]
                            || rgnMD[1]
                            || rgnMD[6])
                        {
                            // record whether a favorite was changed
                            if (rgnMD[1] && item.FavoriteRank > 0)
                                fFavoritesModified = true;

                            if (alMetadataToUpload == null)
                                alMetadataToUpload = new ArrayList();
                            alMetadataToUpload.Add(de);
                        }
                        break;
                }
            }

            // The favourites event fires only after the update request has been attempted, and
            // only when bit 1 changed on an item with a positive FavoriteRank.
            if ((alMetadataToUpload != null) && (alMetadataToUpload.Count > 0))
            {
                UpdateMetadata(alMetadataToUpload);
                if (fFavoritesModified)
                    SharingManager.FirePublicFavoritesSet(this);
            }

            // check if we kicked off an upload of the share video
            StartUploading();

            // The base class handles the changes after the upload queue has been updated.
            base.HandleItemModifications(rgItemChanges, modifiedType);
        }

        /// <summary>
        /// An e-mail held until one of its files finishes uploading. Ids come from a static counter
        /// shared by all instances, and dependent files are kept as LUID strings so they match the
        /// keys of pendingFiles.
        /// </summary>
        private class PendingEmail
        {
            private static int pendingEmailId = 0;
            public static int PendingEmailId
            {
                get { return PendingEmail.pendingEmailId; }
                set { PendingEmail.pendingEmailId = value; }
            }

            public PendingEmail(int _userId, string _passwordHash, string _subject, string _body, string[] _recipients, ArrayList _dependentFiles)
            {
                // Post-increment: with the counter at 5 this e-mail gets id 5 and the next one
                // gets 6.
                id = pendingEmailId++;
                userId = _userId;
                passwordHash = _passwordHash;
                subject = _subject;
                body = _body;
                recipients = _recipients;
                dependentFiles = new ArrayList();
                foreach (ItemUID idFile in _dependentFiles)
                    dependentFiles.Add(idFile.ToLUIDString());
            }

            /// <summary>
            /// Reads an Email element in the shape ToXml writes; if Recipients or Dependents is
            /// absent, the matching field stays null.
            /// </summary>
            public PendingEmail(XmlElement eltEmail)
            {
                XmlUtils.Read(eltEmail, "Id", out id);
                XmlUtils.Read(eltEmail, "userId", out userId);
                XmlUtils.Read(eltEmail, "Password", out passwordHash);
                XmlUtils.Read(eltEmail, "Subject", out subject);
                XmlUtils.Read(eltEmail, "Message", out body);
                XmlElement eltRecipients = eltEmail.SelectSingleNode("Recipients") as XmlElement;
                if (eltRecipients != null)
                {
                    ArrayList recips = new ArrayList();
                    foreach (XmlElement eltRecip in eltRecipients.ChildNodes)
                    {
                        string email = null;
                        XmlUtils.Read(eltRecip, "Value", out email);
                        recips.Add(email);
                    }
                    recipients = (String[])recips.ToArray(typeof(string));
                }
                XmlElement eltDependents = eltEmail.SelectSingleNode("Dependents") as XmlElement;
                if (eltDependents != null)
                {
                    dependentFiles = new ArrayList();
                    foreach (XmlElement eltFile in eltDependents.ChildNodes)
                    {
                        string fileId = null;
                        XmlUtils.Read(eltFile, "Value", out fileId);
                        dependentFiles.Add(fileId);
                    }
                }
            }

            public XmlElement ToXml(XmlDocument doc)
            {
                XmlElement eltEmail = doc.CreateElement("Email");
                eltEmail.SetAttribute("Id", id.ToString());
                eltEmail.SetAttribute("userId", userId.ToString());
                eltEmail.SetAttribute("Password", passwordHash);
                eltEmail.SetAttribute("Subject", subject);
                eltEmail.SetAttribute("Message", body);
                XmlElement Recipients = doc.CreateElement("Recipients");
                eltEmail.AppendChild(Recipients);
                foreach (string s in recipients)
                {
                    XmlElement Recipient = doc.CreateElement("Recipient");
                    Recipient.SetAttribute("Value", s);
                    Recipients.AppendChild(Recipient);
                }
                XmlElement Dependents = doc.CreateElement("Dependents");
                eltEmail.AppendChild(Dependents);
                foreach (string s in dependentFiles)
                {
                    XmlElement Dependent = doc.CreateElement("Dependent");
                    Dependent.SetAttribute("Value", s);
                    Dependents.AppendChild(Dependent);
                }
                return eltEmail;
            }

            public int ID
            {
                get { return id; }
            }

            public ArrayList DependentFiles
            {
                get { return dependentFiles; }
            }
            
            /// <summary>
            /// Names only the file that just finished, so recipients hear about one file even when
            /// the e-mail depends on several. The cast requires item to be a SharedFile, which
            /// SendPendingEmailsFor ensures.
            /// </summary>
            public void Send(ConnectionManager cm, SharedItem item)
            {
                int[] fileIds = new int[1];
                fileIds[0] = (int)((SharedFile)item).ID.ID;
                cm.TellFriends(new UserID(userId), passwordHash, subject, body, recipients, fileIds);
            }

            int id;
            int userId;
            string passwordHash;
            string subject;
            string body;
            string[] recipients;
            ArrayList dependentFiles;
        }

        /// <summary>
        /// In-memory map from ItemLID to UploadStatus, mirrored row by row in tblUploadStatus.
        /// Lookups use only the map; SetStatus and NewItem also write to the table.
        /// </summary>
        private class PublicUploads
        {
            private PublicMembership _ms;
            private Hashtable _mapStatus = new Hashtable();

            public PublicUploads(PublicMembership ms)
            {
                _ms = ms;
            }

            /// <summary>
            /// Loads the stored statuses for files under this membership. A temporary table is
            /// seeded with the membership id and then, round by round, filled with rows of type 1
            /// whose parent is already in it, until a round adds nothing. The statuses of files
            /// whose parent is in that set are then read into the map.
            /// </summary>
            public void Initialize()
            {
                // build the filter that will point us to the files in this membership
                new Set();

                using (DBCon con = DBCon.GetConnection())
                {
                    // create temporary table
                    string strTempTable = "tblTmp_" + Guid.NewGuid().ToString("N");
                    con.ExecNonQuery("CREATE TABLE " + strTempTable + " (ID INTEGER PRIMARY KEY)");

                    try
                    {
                        // insert our nodes into this table
                        con.ExecNonQuery("INSERT INTO " + strTempTable + " (ID) VALUES (?)", _ms.ID.ID);

                        // recursively add out nodes
                        int cbQueueSize = 1;
                        while (true)
                        {
                            // The NOT IN clause keeps a row from being inserted twice, which the
                            // ID primary key would reject.
                            con.ExecNonQuery("INSERT INTO " + strTempTable + " SELECT ID FROM tblItems WHERE ID NOT IN (SELECT ID FROM " + strTempTable + ") AND idParent IN (SELECT ID FROM " + strTempTable + ") AND nType=?", 1);
                            int cbNewQueueSize = (int)(con.ExecScalar("SELECT COUNT (*) FROM " + strTempTable));
                            if (cbQueueSize == cbNewQueueSize)
                                break;

                            cbQueueSize = cbNewQueueSize;
                        }

                        // find all records in our files, based on the node list we just created
                        string strSQL =
                            "SELECT tblUploadStatus.* " +
                            "FROM   tblUploadStatus, tblItems, " + strTempTable + " ps " +
                            "WHERE  tblUploadStatus.idFile = tblItems.ID " +
                            "AND    tblItems.idParent = ps.ID";

                        OleDbDataReader reader = con.ExecReader(strSQL);
                        try
                        {
                            int ordinalFile = reader.GetOrdinal("idFile");
                            int ordinalStatus = reader.GetOrdinal("nStatus");
                            while (reader.Read())
                            {
                                ItemLID idFile = new ItemLID((int)(reader.GetValue(ordinalFile)));
                                // nStatus is stored as an integer and cast straight back to the
                                // enum, so the enum numbers must not change.
                                UploadStatus status = (UploadStatus)reader.GetValue(ordinalStatus);
                                _mapStatus[idFile] = status;
                            }
                        }
                        finally
                        {
                            if (reader != null)
                                reader.Close();
                        }

                        // we need to reload some files because they were encoded incorrectly earlier
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Priteren"))
                        {
                            // The registry value marks this one-time pass as done, so it runs at
                            // most once per machine; it is written before the work is queued.
                            if ((key != null) && (key.GetValue("Reload0208") == null))
                            {
                                key.SetValue("Reload0208", 1);

                                ArrayList alFilesToReload = new ArrayList();
                                foreach (DictionaryEntry de in _mapStatus)
                                {
                                    ItemLID idFile = (ItemLID)(de.Key);
                                    UploadStatus status = (UploadStatus)(de.Value);
                                    // Only Uploaded videos longer than 100 seconds whose share
                                    // time, shifted back 8 hours, falls before a fixed cutoff are
                                    // rechecked.
                                    if (status == UploadStatus.Uploaded)
                                    {
                                        SharedVideoFile video = _ms.FindItem(idFile) as SharedVideoFile;
                                        if (video != null)
                                        {
                                            DateTime utc = video.DateShared.AddHours(-8);
                                            DateTime dtBad = new DateTime(2006, 2, 7, 21, 0, 0);
                                            if ((utc < dtBad) && (video.DurationSeconds > 100))
                                                alFilesToReload.Add(video);
                                        }
                                    }
                                }

                                // Checking runs on a thread-pool thread, so loading the membership
                                // does not wait for the web requests.
                                if (alFilesToReload.Count > 0)
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(ReloadItems), alFilesToReload);
                            }
                        }
                    }
                    finally
                    {
                        // drop our tempoary table
                        con.ExecNonQuery("DROP TABLE " + strTempTable);
                    }
                }
            }

            /// <summary>
            /// Asks the site's check handler about each listed video, identified by owner id and
            /// file id in base 36. Only an HTTP 509 reply changes anything, putting the video back
            /// to Pending; other errors are ignored. The final StartUploading call lets any video
            /// reset to Pending start.
            /// </summary>
            private void ReloadItems(object state)
            {
                ArrayList alFilesToReload = state as ArrayList;
                if (alFilesToReload == null)
                    return;

                foreach (SharedVideoFile file in alFilesToReload)
                {
                    try
                    {
                        string strURL = String.Format(_ms.SharingManager.WebSiteURL + "Upload/Check.ashx?u={0}&f={1}", Base36.ToString(file.Owner.ID.Value), Base36.ToString((int)(file.ID.ID)));
                        WebClient wc = new WebClient();
                        wc.DownloadData(strURL);
                    }
                    catch (WebException e)
                    {
                        HttpWebResponse resp = e.Response as HttpWebResponse;
                        if ((resp != null) && ((int)(resp.StatusCode) == 509)) // bandwidth throttle exceeded
                            SetStatus(file, UploadStatus.Pending);
                    }
                    catch (Exception)
                    {
                    }
                }

                // just in case, we are getting throttled
                _ms.StartUploading();
            }

            /// <summary>
            /// Files absent from the map, whether never added or already removed, report Unknown.
            /// </summary>
            public UploadStatus GetStatus(ItemLID idFile)
            {
                object o = _mapStatus[idFile];
                return (o == null) ? UploadStatus.Unknown : (UploadStatus)o;
            }

            public UploadStatus GetStatus(SharedItem file)
            {
                return GetStatus((ItemLID)(file.ID));
            }

            /// <summary>
            /// Writes only when the status changes; the UPDATE relies on a row inserted earlier by
            /// NewItem or loaded by Initialize.
            /// </summary>
            public void SetStatus(SharedItem file, UploadStatus status)
            {
                ItemLID idFile = (ItemLID)(file.ID);
                object o = _mapStatus[idFile];
                if (status == (UploadStatus)o)
                    return;

                _mapStatus[idFile] = status;
		        DBCon.ExecuteNonQuery("UPDATE tblUploadStatus SET nStatus=? WHERE idFile=?", (int)status, idFile);
            }

            /// <summary>
            /// New files start as Pending when RequiredMetadata already passes and as Incomplete
            /// otherwise; they never start as New here.
            /// </summary>
            public void NewItem(SharedItem file)
            {
                ItemLID idFile = (ItemLID)(file.ID);
                UploadStatus status = RequiredMetadata.Singleton.Matches(file) ? UploadStatus.Pending : UploadStatus.Incomplete;
                _mapStatus[idFile] = status;
                DBCon.ExecuteNonQuery("INSERT INTO tblUploadStatus (idFile, nStatus) VALUES (?, ?)", idFile.ID, (int)status);
            }

            /// <summary>
            /// Removes only the in-memory entry; Clean deletes table rows whose item no longer
            /// exists in tblItems.
            /// </summary>
            public void DeleteItem(SharedItem file)
            {
                ItemLID idFile = (ItemLID)(file.ID);
                _mapStatus.Remove(idFile);
            }

            /// <summary>
            /// Returns the first Pending entry in Hashtable enumeration order, which is not
            /// defined, so there is no fixed priority among pending files. When none is found,
            /// idFile is set to ItemLID.Invalid and false is returned.
            /// </summary>
            public bool GetNextPending(out ItemLID idFile)
            {
                foreach (DictionaryEntry de in _mapStatus)
                {
                    UploadStatus status = (UploadStatus)de.Value;
                    if (status == UploadStatus.Pending)
                    {
                        idFile = (ItemLID)de.Key;
                        return true;
                    }
                }

                idFile = ItemLID.Invalid;
                return false;
            }

            public static void CreateTable(DBCon con)
            {
                // idFile is the primary key, so a file has at most one row; nStatus defaults to 0,
                // which is New.
                con.ExecNonQuery("CREATE TABLE tblUploadStatus (idFile INTEGER NOT NULL PRIMARY KEY, nStatus INTEGER DEFAULT 0)");
            }


            public static void Clean(DBCon con)
            {
                con.ExecNonQuery("DELETE tblUploadStatus WHERE idFile NOT IN (SELECT ID FROM tblItems)");
            }
        }

        /// <summary>
        /// Transcodes a video into a 320x240 preview in a temp file, driven by a
        /// SlideShowPreviewTimeline that reports completion through its TranscodeDone event.
        /// </summary>
        private class PreviewCreator
        {
            public readonly SharedVideoFile File;

            public PreviewCreator(SharedVideoFile file)
            {
                File = file;
            }


            /// <summary>
            /// Reads the transcoder profile from an embedded resource named after strProfileName,
            /// builds a watermarked transcoder limited to fMaxDuration, tags the timeline with the
            /// async result and starts playback. Returns before transcoding finishes, and the
            /// callback runs from TranscodeDone. On any failure the timeline is disposed and the
            /// exception is rethrown to the caller.
            /// </summary>
            public IAsyncResult BeginCreatePreview(string strProfileName, float fMaxDuration, AsyncCallback callback, object state)
            {
                SlideShowPreviewTimeline timeline = null;
                try
                {
                    Size size = new Size(320, 240);
                    string strPrx;
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Priteren.Sharing.Transcoder." + strProfileName + ".prx"))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            strPrx = reader.ReadToEnd();
                        }
                    }

                    string strWatermarkPath = GroovieUtils.CreateTempBmpFromBitmapResource("Branding.bmp", false, "VP_CreditsWatermark.png");
                    string strTempPath;

                    timeline = GroovieUtils.CreateTranscoder(File.LocalPath, size, fMaxDuration, strPrx, strWatermarkPath, out strTempPath, true);
                    PreviewAsyncResult result = new PreviewAsyncResult(timeline, strTempPath, callback, state);

                    // set some metadata
                    string strTitle = File.Title;
                    // An untitled video uses its file name without the extension as the title
                    // metadata.
                    if ((strTitle == null) || (strTitle == ""))
                        strTitle = Path.GetFileNameWithoutExtension(File.Name);

                    timeline.SetMetadata("Title", strTitle);
                    timeline.SetMetadata("Author", "Priteren user '" + File.Owner.Nickname + "'");
                    timeline.SetMetadata("Description", File.Description);


                    timeline.TranscodeDone += new EventHandler(timeline_TranscodeDone);
                    timeline.Tag = result;

                    timeline.Play();
                    return result;
                }
                catch (Exception)
                {
                    try
                    {
                        if (timeline != null)
                            timeline.Dispose();
                    }
                    catch
                    {
                    }
                    throw;
                }
            }

            /// <summary>
            /// Disposes the timeline before CheckException, so it is released whether or not the
            /// transcode failed; the returned temp file belongs to the caller, who must delete it.
            /// </summary>
            public string EndCreatePreview(IAsyncResult ar)
            {
                PreviewAsyncResult result = (PreviewAsyncResult)ar;
                SlideShowPreviewTimeline timeline = result.Timeline;
                if (timeline != null)
                    timeline.Dispose();
                result.CheckException();
                return result.TempPath;
            }

            /// <summary>
            /// Ignores events from any timeline other than the one stored in its own result, then
            /// completes that async result.
            /// </summary>
            private void timeline_TranscodeDone(object sender, EventArgs e)
            {
                SlideShowPreviewTimeline timeline = sender as SlideShowPreviewTimeline;
                if (timeline == null)
                    return;

                PreviewAsyncResult result = timeline.Tag as PreviewAsyncResult;
                if (result == null)
                    return;

                if (result.Timeline != timeline)
                    return;

                result.DoCallback();
            }


            /// <summary>
            /// Carries the timeline and its output path from BeginCreatePreview to
            /// EndCreatePreview.
            /// </summary>
            internal class PreviewAsyncResult : SimpleAsyncResult
            {
                public readonly SlideShowPreviewTimeline Timeline;
                public readonly string TempPath;

                public PreviewAsyncResult(SlideShowPreviewTimeline timeline, string strTempPath, AsyncCallback callback, object state)
                    : base (callback, state)
                {
                    Timeline = timeline;
                    TempPath = strTempPath;
                }
            }
        }

        /// <summary>
        /// One upload attempt for one item. For files, BeginUpload starts the root hash, the
        /// thumbnail post and, for videos, the preview post in parallel; each branch that finishes
        /// sets its flag and calls UploadMetadata, which proceeds only once all required flags are
        /// set. The last branch to finish therefore sends the metadata and completes the result,
        /// and any branch's failure goes to HandleException.
        /// </summary>
        private class PublicUpload : OuterAsyncResult
        {
            private PublicMembership _ms;
            private SharedItem _item;
            private string _strHash = null;
            private bool _fHashCreated = false;
            private bool _fSwarmCreated = false;
            private bool _fPreviewUploaded = false;
            private bool _fThumbnailUploaded = false;
            private Stream _streamPreview = null;
            private Stream _streamThumbnail = null;
            private SlideShowPreviewTimeline _timeline;
            private static readonly BitArray __rgfChangesRelevant; // filters out changes to non-uploadable md for re-uploads

            /// <summary>
            /// Sets the same five bits that HandleItemModifications tests on uploaded items, in an
            /// array of length 27.
            /// </summary>
            static PublicUpload()
            {
                // make sure to change MembershipControl.TryIt to match this class
                __rgfChangesRelevant = new System.Collections.BitArray(27);
                __rgfChangesRelevant[4] = true;
                __rgfChangesRelevant[2] = true;
                __rgfChangesRelevant[14] = true;
                __rgfChangesRelevant[1] = true;
                __rgfChangesRelevant[6] = true;
            }

            public PublicUpload(PublicMembership ms, SharedItem item, AsyncCallback callback, object state)
                : base(callback, state)
            {
                _ms = ms;
                _item = item;
            }

            public SharedItem Item
            {
                get { return _item; }
            }

            /// <summary>
            /// Folders and other non-file items skip the hash, thumbnail and preview and go
            /// straight to metadata on a thread-pool thread, with every flag preset to true so that
            /// UploadMetadata does not wait.
            /// </summary>
            public void BeginUpload()
            {
                SharedFile file = _item as SharedFile;
                if (file != null)
                {
                    _fHashCreated = false;
                    _fSwarmCreated = false;
                    _fPreviewUploaded = false;
                    _fThumbnailUploaded = false;

                    // A hash is requested only while no hash is stored for this upload.
                    if ((_strHash == null) && (!_fHashCreated))
                        file.BeginGetHash(new AsyncCallback(OnRootHashCreated), null);

                    SharedVideoFile video = _item as SharedVideoFile;
                    if (video != null)
                    {
                        if (!_fPreviewUploaded)
                        {
                            // Preview creation starts on the membership's AsyncDelegateThread, the
                            // same thread OnPreviewCreated marshals back onto.
                            _ms._thread.BeginInvoke(new WaitCallback(BeginCreatePreviewCallback), video);
                        }
                    }
                    ThreadPool.QueueUserWorkItem(new WaitCallback(CreateThumbnailCallback));
                }
                else
                {
                    _fHashCreated = true;
                    _fSwarmCreated = true;
                    _fPreviewUploaded = true;
                    _fThumbnailUploaded = true;

                    ThreadPool.QueueUserWorkItem(new WaitCallback(UploadMetadataCallback));
                }
            }

            /// <summary>
            /// Keeps the timeline so that OnPreviewCreated can tell its first call from later ones
            /// and Stop can halt it.
            /// </summary>
            private void BeginCreatePreviewCallback(object objVideo)
            {
                SharedVideoFile video = objVideo as SharedVideoFile;
                if (video == null)
                    return;

                try
                {
                    PreviewCreator pc = new PreviewCreator(video);
                    IAsyncResult ar = pc.BeginCreatePreview("Preview", 1200, new AsyncCallback(OnPreviewCreated), pc);
                    PreviewCreator.PreviewAsyncResult pcar = ar as PreviewCreator.PreviewAsyncResult;
                    if (pcar != null)
                        _timeline = pcar.Timeline;
                }
                catch (Exception e)
                {
                    HandleException(e);
                }
            }
            
            /// <summary>
            /// Each field is cleared before its resource is closed, so a response callback arriving
            /// afterwards sees null and returns without acting; errors from closing or stopping are
            /// swallowed.
            /// </summary>
            public void Stop()
            {
                Stream stream = _streamThumbnail;
                _streamThumbnail = null;
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch
                    {
                    }
                }
                stream = _streamPreview;
                _streamPreview = null;
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch
                    {
                    }
                }

                SlideShowPreviewTimeline timeline = _timeline;
                _timeline = null;
                if (timeline != null)
                {
                    try
                    {
                        timeline.FullStop();
                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// Adds the owner, host and file ids as custom headers so the server can tell which
            /// item each preview, thumbnail or metadata post belongs to.
            /// </summary>
            private void AddMetadataFields(HttpWebRequest req)
            {
				req.Headers["priteren-user"] = _item.Owner.ID.ToString();
				req.Headers["priteren-host"] = _item.Owner.Host.ID.ToString();
				req.Headers["priteren-file"] = _item.ID.ID.ToString();
            }

            /// <summary>
            /// Marshals itself onto the membership's thread, then starts a chunked POST of the
            /// preview: the response is awaited asynchronously while the temp file is copied into
            /// the request stream. A transcode failure also counts a transcode error in the stats.
            /// </summary>
            private void OnPreviewCreated(IAsyncResult ar)
            {
                if (_ms._thread.InvokeRequired)
                {
                    _ms._thread.BeginInvoke(new AsyncCallback(OnPreviewCreated), new object[] { ar });
                    return;
                }

                // might get called multiple times, but only process once
                if (_timeline == null)
                    return;
                // Clearing _timeline makes any later call return at the check above; a Stop that
                // ran first has already cleared it, so a stopped upload does not post.
                _timeline = null;

                PreviewCreator pc = ar.AsyncState as PreviewCreator;
                try
                {
                    string strTempPath = pc.EndCreatePreview(ar);

                    try
                    {
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_ms.SharingManager.WebSiteURL + "Upload/Preview.ashx");
                        req.Method = "POST";
                        req.ContentType = "multipart/form-data";
                        req.KeepAlive = false;
                        req.Headers["Pragma"] = "no-cache";
                        req.SendChunked = true;
                        AddMetadataFields(req);
                        _streamPreview = req.GetRequestStream();
                        // BeginGetResponse is issued before the copy starts; OnPreviewUploaded
                        // handles the reply once the body has been sent.
                        req.BeginGetResponse(new AsyncCallback(OnPreviewUploaded), req);

                        Stream streamFLV = new FileStream(strTempPath, FileMode.Open, FileAccess.Read, FileShare.Read, 16384, true);
                        AsyncStreamCopier copier = new AsyncStreamCopier(streamFLV, _streamPreview, "preview upload");
                        copier.BeginCopy(new AsyncCallback(OnPreviewCopyDone), new DictionaryEntry(copier, strTempPath));
                    }
                    catch (Exception e)
                    {
                        HandleException(e);
                    }
                }
                catch (Exception e)
                {
                    HandleException(e);
                    if (Item != null)
                        Item.MyUserSettings.HostSettings.Stats.incrPeriodPublicUploadsTranscodeErrors();
                }
            }

            /// <summary>
            /// Ends the copy, closes the copier and deletes the temp preview file; any error is
            /// reported through HandleException.
            /// </summary>
            private void OnPreviewCopyDone(IAsyncResult ar)
            {
                try
                {
                    DictionaryEntry de = (DictionaryEntry)(ar.AsyncState);
                    AsyncStreamCopier copier = (AsyncStreamCopier)(de.Key);
                    string strPath = (string)(de.Value);

                    copier.EndCopy(ar);
                    copier.Close();

                    File.Delete(strPath);
                }
                catch (Exception e)
                {
                    HandleException(e);
                }
            }

            /// <summary>
            /// Runs on a thread-pool thread: opens a chunked POST, waits for the response
            /// asynchronously and writes the JPEG thumbnail straight into the request stream, then
            /// closes the stream to finish the body. On failure the stream is closed and cleared,
            /// so OnThumbnailUploaded ignores the response.
            /// </summary>
            private void CreateThumbnailCallback(object state)
            {
                try
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_ms.SharingManager.WebSiteURL + "Upload/Thumbnail.ashx");
                    req.Method = "POST";
                    req.ContentType = "multipart/form-data";
                    req.KeepAlive = false;
                    req.Headers["Pragma"] = "no-cache";
                    req.SendChunked = true;
                    AddMetadataFields(req);
                    _streamThumbnail = req.GetRequestStream();
                    req.BeginGetResponse(new AsyncCallback(OnThumbnailUploaded), req);

                    CreateThumbnail(_streamThumbnail);
                    _streamThumbnail.Close();
                }
                catch (Exception e)
                {
                    Stream stream = _streamThumbnail;
                    if (stream != null)
                    {
                        _streamThumbnail = null;
                        try
                        {
                            stream.Close();
                        }
                        catch
                        {
                        }
                    }
                    HandleException(e);
                }
            }

            /// <summary>
            /// Gets a 260x195 thumbnail from the sharing manager and saves it as JPEG at quality
            /// 60; a null image throws, which fails the upload.
            /// </summary>
            private void CreateThumbnail(Stream stream)
            {
                SharedFile file = _item as SharedFile;
                Image image = _ms.SharingManager.GetThumbnail(file, 260, 195, true);
                if (image == null)
                    throw new Exception("Failed to create thumbnail");

                EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(1);
                encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 60L);
                System.Drawing.Imaging.ImageCodecInfo ici = ImageHelper.FindEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);
                image.Save(stream, ici, encoderParams);
            }

            /// <summary>
            /// Stores the root hash as text, marks the hash branch done and tries the metadata
            /// step.
            /// </summary>
            private void OnRootHashCreated(IAsyncResult ar)
            {
                try
                {
                    SharedFile file = _item as SharedFile;
                    FileRootHash frh = file.EndGetHash(ar);

                    _strHash = frh.RootHash.ToString();
                    _fHashCreated = true;
                    UploadMetadata();
                }
                catch (Exception e)
                {
                    HandleException(e);
                }
            }

            /// <summary>
            /// The null check makes this run once and turns it into a no-op after Stop. Only a 200
            /// OK reply counts as success; any other status becomes an exception, counts an
            /// uploading error and goes to HandleException.
            /// </summary>
            private void OnPreviewUploaded(IAsyncResult ar)
            {
                if (_streamPreview == null)
                    return;
                _streamPreview = null;

                try
                {
                    HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                    using (HttpWebResponse resp = req.EndGetResponse(ar) as HttpWebResponse)
                    {
                        if (resp.StatusCode != HttpStatusCode.OK)
                            throw new Exception("Upload Error: " + resp.StatusDescription + " (" + resp.StatusCode + ")");
                    }

                    _fPreviewUploaded = true;
                    UploadMetadata();
                }
                catch (Exception e)
                {
                    if (Item != null)
                        Item.MyUserSettings.HostSettings.Stats.incrPeriodPublicUploadsUploadingErrors();
                    HandleException(e);
                }
            }

            /// <summary>
            /// Unlike the preview, any response that EndGetResponse returns without throwing is
            /// taken as success.
            /// </summary>
            private void OnThumbnailUploaded(IAsyncResult ar)
            {
                if (_streamThumbnail == null)
                    return;
                _streamThumbnail = null;

                try
                {
                    HttpWebRequest req = ar.AsyncState as HttpWebRequest;
                    HttpWebResponse resp = req.EndGetResponse(ar) as HttpWebResponse;
                    if (resp != null)
                        resp.Close();
                    _fThumbnailUploaded = true;
                    UploadMetadata();
                }
                catch (Exception e)
                {
                    if (Item != null)
                        Item.MyUserSettings.HostSettings.Stats.incrPeriodPublicUploadsThumbnailErrors();
                    HandleException(e);
                }
            }

            private void UploadMetadataCallback(object o)
            {
                UploadMetadata();
            }

            /// <summary>
            /// Returns quietly until the hash, the thumbnail and, for videos, the preview are done,
            /// tracing which part is missing. It then posts the item's XML under a metadata element
            /// carrying the parent id, reads the updated quota from the response headers and
            /// completes the upload through DoCallback. Going over quota, or an HTTP 413 reply,
            /// fires the quota event and fails the upload with OverflowException.
            /// </summary>
            private void UploadMetadata()
            {
                if (!_fHashCreated)
                {
                    System.Diagnostics.Trace.WriteLine("UploadMetadata: " + _item.Name + " (Hash not created yet)");
                    return;
                }

                if (!_fThumbnailUploaded)
                {
                    System.Diagnostics.Trace.WriteLine("UploadMetadata: " + _item.Name + " (Thumbnail not uploaded yet)");
                    return;
                }

                if (!_fPreviewUploaded && (_item is SharedVideoFile))
                {
                    System.Diagnostics.Trace.WriteLine("UploadMetadata: " + _item.Name + " (preview not uploaded yet)");
                    return;
                }

                System.Diagnostics.Trace.WriteLine("UploadMetadata: " + _item.Name);

                try
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_ms.SharingManager.WebSiteURL + "Upload/NewMetadata.ashx");
                    req.Method = "POST";
                    req.ContentType = "multipart/form-data";
                    req.KeepAlive = false;
                    req.Headers["Pragma"] = "no-cache";
                    // The hash header is left out for non-file items, whose _strHash stays null.
                    if ((_strHash != null) && (_strHash != ""))
                        req.Headers["priteren-hash"] = _strHash;
                    AddMetadataFields(req);
                    Stream stream = req.GetRequestStream();
                    try
                    {
                        XmlTextWriter w = new XmlTextWriter(stream, Encoding.UTF8);
                        w.WriteStartElement("metadata");

                        IBrowseFolder parent = _item.ParentFolder;
                        if (parent != null)
                            w.WriteAttributeString("idParent", parent.ID.ID.ToString());

                        _item.ToXml(w, false);

                        w.WriteEndElement();
                        w.Close();
                    }
                    finally
                    {
                        if (stream != null)
                            stream.Close();
                    }


                    try
                    {
                        using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                        {
                            System.Diagnostics.Trace.WriteLine("UploadMetadata: " + resp.StatusDescription + " (" + resp.StatusCode + ")");

                            // update bandwidth usuage and quota
                            string _strQuotaUsage = resp.Headers["priteren-quota-usage"];
                            if (_strQuotaUsage != null)
                                _ms._cbQuotaUsage = Int32.Parse(_strQuotaUsage);
                            string _strQuota = resp.Headers["priteren-quota"];
                            if (_strQuota != null)
                                _ms._cbQuota = Int32.Parse(_strQuota);

                            // Checked after the update from the headers, so a response that pushes
                            // usage above quota fails this upload and, through the same comparison
                            // in StartUploading, blocks further uploads.
                            if (_ms.QuotaUsage > _ms.Quota)
                            {
                                _ms.SharingManager.FirePublicQuotaExceeded(_ms);
                                throw new OverflowException();
                            }
                        }
                    }
                    catch (WebException ex)	// just in case our estimates are off!
                    {
                        HttpWebResponse resp = ex.Response as HttpWebResponse;
                        if (resp == null)
                            throw;
                        // Any other web error is rethrown unchanged and ends as an ordinary upload
                        // failure.
                        if ((int)(resp.StatusCode) != 413)
                            throw;
                        _ms.SharingManager.FirePublicQuotaExceeded(_ms);
                        throw new OverflowException();
                    }

                    System.Diagnostics.Trace.WriteLine("UploadMetadata: done " + _item.Name);

                    // Completing the result invokes OnUploadComplete, which marks the item
                    // Uploaded.
                    base.DoCallback();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("UploadMetadata: " + e);
                    HandleException(e);
                }
            }
        }

        /// <summary>
        /// Quota figures as last reported by the server; StartUploading refuses to start while
        /// _cbQuotaUsage exceeds _cbQuota. Both start at 0, and 0 against 0 allows uploads.
        /// </summary>
        private int _cbQuotaUsage = 0;
        private int _cbQuota = 0;
        private PublicUploads _uploads;
        private PublicUpload _uploadCurrent;

        /// <summary>
        /// Both tables are keyed by strings: e-mail ids converted with ToString here, and file LUID
        /// strings in pendingFiles, each mapping to an ArrayList of int e-mail ids.
        /// </summary>
        private Hashtable pendingEmails = new Hashtable(); // ht key:int (id) value:PendingEmail
        private Hashtable pendingFiles = new Hashtable(); // ht key:int (files in pending emails) value:(arraylist of ints) (id into pendingEmails)

        public int QuotaUsage
        {
            get { return _cbQuotaUsage; }
        }

        public int Quota
        {
            get { return _cbQuota; }
        }

        /// <summary>
        /// _videoSignatureNew is the video chosen but not yet confirmed by the site, and
        /// _videoSignature is the confirmed one; a successful signature post moves the first into
        /// the second.
        /// </summary>
        private SharedVideoFile _videoSignatureNew = null;
        private SharedVideoFile _videoSignature = null;
        /// <summary>
        /// Runs preview transcoding and signature posting on one dedicated thread; the callbacks
        /// check InvokeRequired and re-post themselves there.
        /// </summary>
        private AsyncDelegateThread _thread = new AsyncDelegateThread();

        /// <summary>
        /// Quota values are taken only while the current ones are still 0, so figures already
        /// received from the server win. A signature that was being uploaded and differs from the
        /// confirmed one is selected again through SetSignatureVideo.
        /// </summary>
        internal void InitializeCachedSettings(ItemLID idSignatureFile, ItemLID idSignatureFileUploading, int cbQuotaUsage, int cbQuota)
        {
            SharedVideoFile oldVid = FindFile(idSignatureFile) as SharedVideoFile;
            if (oldVid != null)
                _videoSignature = oldVid;

            if (_cbQuotaUsage == 0)
                _cbQuotaUsage = cbQuotaUsage;
            if (_cbQuota == 0)
                _cbQuota = cbQuota;

            if ((idSignatureFileUploading != ItemLID.Invalid) && (idSignatureFileUploading != idSignatureFile))
            {
                SharedVideoFile vid = FindFile(idSignatureFileUploading) as SharedVideoFile;
                if (vid != null)
                    SetSignatureVideo(vid);
            }
        }

        public SharedVideoFile SignatureVideo
        {
            get { return _videoSignature; }
        }

        public SharedVideoFile SignatureVideoUploading
        {
            get { return _videoSignatureNew; }
        }

        private bool SignatureUploading
        {
            get { return !(_videoSignatureNew == null); }
        }


        public bool IsSignatureVideo(SharedFile file)
        {
            // is this call after the user selects the share video but before the service has confirmed the
            // upload of the metadata.
            if (_videoSignatureNew != null)
                return (file == _videoSignatureNew);
            // ok, really is the official signature video
            return (file == _videoSignature);
        }

        /// <summary>
        /// Ignores null, videos from another membership and the video that is already confirmed.
        /// Otherwise it marks the video as the new signature and refreshes its folder. If the video
        /// is already Uploaded the signature post starts now; otherwise OnUploadComplete starts it
        /// when the file's upload finishes, and StartUploading gives it priority while it is
        /// Pending.
        /// </summary>
        public void SetSignatureVideo(SharedVideoFile video)
        {
            if (video == null)
                return;
            if (video.LocalMembership != this)
                return;

            if (video == _videoSignature)
            {
                // no need to reupload the official asynchronously
                return;
            }

            _videoSignatureNew = video;

            if (_videoSignatureNew != null)
                MyUserSettings.HostSettings.SharingManager.FireUpdateFolder(_videoSignatureNew.ParentFolder, true);

            UploadStatus status = GetUploadStatus(video);
            if (status == UploadStatus.Uploaded)
            {
                // its been fully uploaded, don't wait for it to be renamed
                SendSignatureVideo(video);
            }
        }

        /// <summary>
        /// Refreshes the folder so the signature label shows, then transcodes and posts on the
        /// dedicated thread.
        /// </summary>
        private void SendSignatureVideo(SharedVideoFile video)
        {
            if (video == null)
                return;

            MyUserSettings.HostSettings.SharingManager.FireUpdateFolder(video.ParentFolder, true);
            _thread.BeginInvoke(new WaitCallback(SendSignatureVideoThreadProc), video);
        }

        /// <summary>
        /// A synchronous failure clears the new signature before the exception is rethrown.
        /// </summary>
        private void SendSignatureVideoThreadProc(object state)
        {
            SharedVideoFile video = state as SharedVideoFile;
            if (video == null)
                return;

            try
            {
                PreviewCreator pc = new PreviewCreator(video);
                // Uses the same Preview profile and duration as a normal upload preview.
                pc.BeginCreatePreview("Preview", 1200, new AsyncCallback(OnSignatureVideoCreated), pc);
            }
            catch 
            {
                _videoSignatureNew = null;
                throw;
            }
        }

        /// <summary>
        /// Marshals onto the dedicated thread, then posts the transcoded preview as the signature
        /// in a chunked POST, copying the temp file into the request asynchronously. Any failure
        /// before the copy starts clears the new signature, so the item stops showing as a
        /// signature in progress.
        /// </summary>
        private void OnSignatureVideoCreated(IAsyncResult ar)
        {
            if (_thread.InvokeRequired)
            {
                _thread.BeginInvoke(new AsyncCallback(OnSignatureVideoCreated), new object[] { ar });
                return;
            }

            PreviewCreator pc = (PreviewCreator)(ar.AsyncState);
            try
            {
                string strTempPath = pc.EndCreatePreview(ar);

                string strPath = SharingManager.WebSiteURL + "Upload/Signature.ashx";
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(strPath);
                req.Method = "POST";
                req.ContentType = "multipart/form-data";
                req.KeepAlive = false;
                req.Headers["Pragma"] = "no-cache";
                req.SendChunked = true;
                req.Headers["priteren-user"] = pc.File.Owner.ID.ToString();
                req.Headers["priteren-host"] = pc.File.Owner.Host.ID.ToString();
                req.Headers["priteren-file"] = pc.File.ID.ID.ToString();
                Stream stream = req.GetRequestStream();

                req.BeginGetResponse(new AsyncCallback(OnSignatureVideoUploaded), req);

                // asynchronously copy the preview file into the http stream, deleting it once the copying/uploading is complete
                Stream streamFLV = new FileStream(strTempPath, FileMode.Open, FileAccess.Read, FileShare.Read, 16384, true);
                AsyncStreamCopier copier = new AsyncStreamCopier(streamFLV, stream, "signature upload");
                copier.BeginCopy(new AsyncCallback(OnSignatureCopyDone), new DictionaryEntry(copier, strTempPath));
            }
            catch (Exception)
            {
                _videoSignatureNew = null;
            }
        }

        /// <summary>
        /// Deletes the temp file after the copy; errors here are ignored and do not change the
        /// signature state.
        /// </summary>
        private void OnSignatureCopyDone(IAsyncResult ar)
        {
            try
            {
                DictionaryEntry de = (DictionaryEntry)(ar.AsyncState);
                AsyncStreamCopier copier = (AsyncStreamCopier)(de.Key);
                string strPath = (string)(de.Value);

                copier.EndCopy(ar);
                copier.Close();

                File.Delete(strPath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any response EndGetResponse returns promotes the new signature to confirmed, while an
        /// exception clears the pending one and keeps the confirmed one. The finally block
        /// refreshes the confirmed signature's folder in both cases.
        /// </summary>
        private void OnSignatureVideoUploaded(IAsyncResult ar)
        {
            HttpWebRequest req = ar.AsyncState as HttpWebRequest;
            if (req == null)
                return;

            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)req.EndGetResponse(ar))
                {
                    _videoSignature = _videoSignatureNew;
                    _videoSignatureNew = null;
                    // this will force the thumbnail in the folder to re-render /w the new signature filename
                    if (_videoSignature != null)
                        MyUserSettings.HostSettings.SharingManager.FireUpdateFolder(_videoSignature.ParentFolder, true);
                }
            }
            catch
            {
                _videoSignatureNew = null;
            }
            finally
            {
                if (_videoSignature != null)
                    MyUserSettings.HostSettings.SharingManager.FireUpdateFolder(_videoSignature.ParentFolder, true);
            }
        }

        /// <summary>
        /// Sends only the fields flagged in each item's bit array, with all items in one POST.
        /// Errors are traced and swallowed, so a failed update is not retried and upload statuses
        /// stay unchanged.
        /// </summary>
        public void UpdateMetadata(ICollection rgItemChanges)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(SharingManager.WebSiteURL + "Upload/UpdateMetadata.ashx");
                req.Method = "POST";
                req.ContentType = "multipart/form-data";
                req.KeepAlive = false;
                req.Headers["Pragma"] = "no-cache";
                req.Headers["priteren-user"] = Owner.ID.ToString();
                req.Headers["priteren-host"] = Owner.Host.ID.ToString();
                Stream stream = req.GetRequestStream();
                try
                {
                    XmlTextWriter w = new XmlTextWriter(stream, Encoding.UTF8);
                    w.WriteStartElement("metadata");
                    foreach (DictionaryEntry de in rgItemChanges)
                    {
                        BitArray rgnMD = (BitArray)(de.Value);
                        SharedItem item = (SharedItem)(de.Key);

                        item.ToXml(w, rgnMD);
                    }
                    w.WriteEndElement();
                    w.Close();
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }

                // The response body is not read; getting the response completes the request.
                using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse)
                {
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("UpdateMetadata: " + e);
            }
        }

        /// <summary>
        /// Posts one element per removed item, named by its XmlName and carrying its id, then
        /// refreshes the quota figures from the response headers. Exceptions are not caught here
        /// and propagate to the caller, such as OnItemsRemoved.
        /// </summary>
        public void DeleteFiles(ICollection rgItems)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(SharingManager.WebSiteURL + "Upload/Delete.ashx");
            req.Method = "POST";
            req.ContentType = "multipart/form-data";
            req.KeepAlive = false;
            req.Headers["Pragma"] = "no-cache";
            req.Headers["priteren-user"] = Owner.ID.ToString();
            req.Headers["priteren-host"] = Owner.Host.ID.ToString();
            Stream stream = req.GetRequestStream();
            try
            {
                XmlTextWriter w = new XmlTextWriter(stream, Encoding.UTF8);
                w.WriteStartElement("delete");
                foreach (IBrowseItem item in rgItems)
                {
                    w.WriteStartElement(item.XmlName);
                    w.WriteAttributeString("id", item.ID.ID.ToString());
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.Close();
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                //update bandwidth stats
                try
                {
                    string _strQuotaUsage = resp.Headers["priteren-quota-usage"];
                    if (_strQuotaUsage != null)
                        _cbQuotaUsage = Int32.Parse(_strQuotaUsage);
                    string _strQuota = resp.Headers["priteren-quota"];
                    if (_strQuota != null)
                        _cbQuota = Int32.Parse(_strQuota);
                }
                finally
                {
                    resp.Close();
                }
            }
        }
    }
}
