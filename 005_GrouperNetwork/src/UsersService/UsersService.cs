/*
 * Defines XML-serialized data types for a users service, all in one XML namespace, plus two
 * threading helpers. The data classes are plain public fields with no behavior; several refer to
 * each other by user, group and host IDs, and GroupLayout and GroupLayoutNew bundle arrays of
 * them. AsyncDelegateThread queues delegates in a priority queue and runs them one at a time on a
 * single background thread that it starts on first use and stops in Dispose; callers wait on a
 * per-item handle for the result or exception. AsyncStreamCopier pipes one stream into another
 * with overlapped asynchronous reads and writes, passing pooled buffers through a bounded queue
 * and signalling an outer async result when input ends and all queued data is written.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Grouper.Network.UsersService {
    /// <summary>
    /// Carries a host's ID with the address and port it can be reached on. XmlSerializer writes
    /// each public field as a child element in the service namespace, in the order declared.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class RoutableHost {

        public Grouper.Network.UsersService.HostID ID;

        public string Address;

        public int Port;

    }

    /// <summary>
    /// A flat record of int, double and string counters with no logic. Every field except qtVer is
    /// a value type, so XmlSerializer writes all of them on every send, and a receiver sees zero
    /// for an unset counter rather than a missing element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class StatsInfo {

        public int version;

        public int distro;

        public string qtVer;

        public int currentSharedItems;

        public int currentSharedImageFiles;

        public int currentSharedAudioFiles;

        public int currentSharedVideoFiles;

        public int currentSharedOtherFiles;

        public int currentSharedPublicFiles;

        public int currentDownloads;

        public int currentDownloadsPending;

        public int currentDownloadsQueued;

        public int currentDownloadsDownloading;

        public int currentDownloadsCompleted;

        public int currentDownloadsPaused;

        public int currentDownloadsWaiting;

        public int currentUploads;

        public int currentUpStreams;

        public int currentUpConnection;

        public int currentUpAllocation;

        public int currentGroups;

        public double currentAvgGroupSize;

        public double currentPercentUsersOnline;

        public double currentTotalUpBps;

        public double currentTotalDownBps;

        public double currentPeakUpBps;

        public double currentPeakDownBps;

        public int periodNewSharedItems;

        public int periodNewUnsharedItems;

        public int periodDownloadsStarted;

        public int periodDownStreams;

        public int periodInstantMessagesSent;

        public int periodSearchesRequested;

        public int periodKeywordSearchesRequested;

        public int periodGlogEntriesPosted;

        public int periodFoldersBrowsed;

        public int periodGlogLinksActivated;

        public int periodGurlsHandled;

        public int periodPotentialAdsServed;

        public double periodPeakUpBps;

        public double periodPeakDownBps;

        public int periodAllVideoGrooviesCreated;

        public int periodAllPictureGrooviesCreated;

        public int periodMixedGrooviesCreated;

        public int periodPubliclySharedGrooviesCreated;

        public int periodPrivatelySharedGrooviesCreated;

        public int periodCameraImports;

        public int periodAdobePAImports;

        public int periodPublicDownloadsStarted;

        public int periodPrivateDownloadsStarted;

        public int periodLanConnections;

        public int periodP2PConnections;

        public int periodDirectConnections;

        public int periodNoneConnections;

        public int periodFullConnections;

        public int periodReverseConnections;

        public int periodPublicUploadsStarted;

        public int periodPublicUploadsCompleted;

        public int periodPublicUploadsThumbnailErrors;

        public int periodPublicUploadsTranscodeErrors;

        public int periodPublicUploadsUploadingErrors;
    }

    /// <summary>
    /// Extended profile record for one user keyed by ID. Strings left null are omitted from the
    /// XML, while the value-type fields such as Country, DateOfBirth and the int and bool flags are
    /// always written, with defaults of 0, false and DateTime.MinValue when unset.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class AdvancedUserInfo {

        public Grouper.Network.UsersService.UserID ID;

        public string Who;

        public string Why;

        public string What;

        public string Interests;

        public string MSN;

        public string AIM;

        public string Yahoo;

        public string URLDesc1;

        public string URL1;

        public string URLDesc2;

        public string URL2;

        public string URLDesc3;

        public string URL3;

        public string City;

        public string LocationCode;

        public int Country;

        public byte AstrologicalSign;

        public System.DateTime DateOfBirth;

        public bool Featured;

        public int Inviting;

        public int Popular;

        public int Community;

        public int SocialButterfly;

        public bool PowerUser;

        public int Newbie;

        public int OldSchool;
    }

    /// <summary>
    /// XmlInclude registers WebInvitationRequestInfo with the serializer, so an instance of the
    /// subclass can travel wherever this base type is declared and is tagged with xsi:type; without
    /// it, serializing the subclass through this type fails with an InvalidOperationException.
    /// </summary>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WebInvitationRequestInfo))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class InvitationRequestInfo {

        public int ID;

        public Grouper.Network.UsersService.GroupID GroupID;

        public Grouper.Network.UsersService.UserID RequesterID;

        public string Message;

        public string strInviteeEmail;

        public System.DateTime DateCreated;
    }

    /// <summary>
    /// Adds only the invitee's name to the base request; it relies on the XmlInclude on the base
    /// class to be accepted in base-typed slots.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class WebInvitationRequestInfo : Grouper.Network.UsersService.InvitationRequestInfo {

        public string strInviteeName;
    }

    /// <summary>
    /// Unlike InvitationRequestInfo, whose ID is an int, an invitation is keyed by a Guid.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class InvitationInfo {

        public System.Guid ID;

        public Grouper.Network.UsersService.GroupID GroupID;

        public Grouper.Network.UsersService.UserID InviterID;

        public string Message;

        public System.DateTime DateCreated;
    }

    /// <summary>
    /// Bundles several tables of records that refer to each other by ID, such as GroupMembership
    /// linking a UserID to a GroupID and HostAddress naming its HostID. It matches GroupLayout
    /// field for field except that rgUserInfos holds UserInfoNew instead of UserInfo.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GroupLayoutNew {

        public Grouper.Network.UsersService.HostInfo[] rgHostInfos;

        public Grouper.Network.UsersService.UserInfoNew[] rgUserInfos;

        public Grouper.Network.UsersService.UserAccount[] rgUserAccounts;

        public Grouper.Network.UsersService.GroupInfo[] rgGroupInfos;

        public Grouper.Network.UsersService.GroupMembership[] rgGroupMemberships;

        public Grouper.Network.UsersService.HostMembership[] rgHostMemberships;

        public Grouper.Network.UsersService.HostAddress[] rgHostAddresses;
    }

    /// <summary>
    /// IPAddress is held as text here, unlike AddrMaskPair, which holds its address and mask as
    /// uint attributes.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostInfo {

        public Grouper.Network.UsersService.HostID ID;

        public bool IsRoutable;

        public string IPAddress;

        public int Port;

        public int LocalPort;

        public System.DateTime DateLastOnline;
    }

    /// <summary>
    /// Differs from UserInfo by carrying EmailHash in place of UserName; the remaining fields are
    /// the same.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class UserInfoNew {

        public Grouper.Network.UsersService.UserID ID;

        public Grouper.Network.UsersService.HostID HostID;

        public string Nickname;

        public string FirstName;

        public string LastName;

        public string EmailHash;

        public Grouper.Network.UsersService.Gender Gender;

        public byte Age;

        public bool EmailList;

        public string ProfilePath;

        public int ImageType;

        public bool Listed;

        public string PersonalQuote;

        public int EmailSettings;

        public System.DateTime DateCreated;
    }

    /// <summary>
    /// Links a user ID to a host ID and nothing more.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class UserAccount {

        public Grouper.Network.UsersService.UserID ID;

        public Grouper.Network.UsersService.HostID HostID;
    }

    /// <summary>
    /// Category and SubCategory are shorts, so XML values outside -32768 to 32767 fail to
    /// deserialize.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GroupInfo {

        public Grouper.Network.UsersService.GroupID ID;

        public Grouper.Network.UsersService.UserID CreatorID;

        public string Name;

        public string Description;

        public string Key;

        public string ProfilePath;

        public int ImageType;

        public bool Listed;

        public string RequestQuestion;

        public short Category;

        public short SubCategory;

        public bool Featured;

        public bool AllMembersLead;

        public int MaxMembers;

        public System.DateTime DateCreated;

        public System.DateTime DateModified;

        public string GroupDescriptionDisp;

        public string InviteRequestQuestionDisp;
    }

    /// <summary>
    /// One row per user-group pair; IsLeader and DateJoined describe that pair, not the user or the
    /// group on their own.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GroupMembership {

        public Grouper.Network.UsersService.UserID UserID;

        public Grouper.Network.UsersService.GroupID GroupID;

        public bool IsLeader;

        public System.DateTime DateJoined;
    }

    /// <summary>
    /// One row per group-host pair, with no other data.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostMembership {

        public Grouper.Network.UsersService.GroupID GroupID;

        public Grouper.Network.UsersService.HostID HostID;
    }

    /// <summary>
    /// XmlAttribute makes Address and NetMask attributes of the element rather than child elements.
    /// XmlInclude lets a HostAddress be sent wherever AddrMaskPair is declared, such as
    /// ConnectHostParams.LocalAddresses.
    /// </summary>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HostAddress))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class AddrMaskPair {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Address;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint NetMask;
    }

    /// <summary>
    /// Adds the owning HostID as a child element alongside the inherited Address and NetMask
    /// attributes.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostAddress : Grouper.Network.UsersService.AddrMaskPair {

        public Grouper.Network.UsersService.HostID HostID;
    }


    /// <summary>
    /// Same tables as GroupLayoutNew, but with UserInfo records for the users.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GroupLayout {

        public Grouper.Network.UsersService.HostInfo[] rgHostInfos;

        public Grouper.Network.UsersService.UserInfo[] rgUserInfos;

        public Grouper.Network.UsersService.UserAccount[] rgUserAccounts;

        public Grouper.Network.UsersService.GroupInfo[] rgGroupInfos;

        public Grouper.Network.UsersService.GroupMembership[] rgGroupMemberships;

        public Grouper.Network.UsersService.HostMembership[] rgHostMemberships;

        public Grouper.Network.UsersService.HostAddress[] rgHostAddresses;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class UserInfo {

        public Grouper.Network.UsersService.UserID ID;

        public Grouper.Network.UsersService.HostID HostID;

        public string Nickname;

        public string UserName;

        public string FirstName;

        public string LastName;

        public Grouper.Network.UsersService.Gender Gender;

        public byte Age;

        public bool EmailList;

        public string ProfilePath;

        public int ImageType;

        public bool Listed;

        public string PersonalQuote;

        public int EmailSettings;

        public System.DateTime DateCreated;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class UserEmailsInfo {

        public string[] rgEmails;

        public bool[] rgDefaults;

        public int nDefault;
    }

    /// <summary>
    /// Tokens is an array of Guids alongside the single IdToken; a null array is left out of the
    /// XML, while IdToken, being a value type, is always written.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class AccountCreationInfo {

        public Grouper.Network.UsersService.HostID IdHost;

        public string Key;

        public string FirstName;

        public string LastName;

        public string Nickname;

        public string Password;

        public string PwordHash;

        public bool EmailList;

        public System.Guid IdToken;

        public System.Guid[] Tokens;

        public bool Listed;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GrouperMessageInfo {

        public string Title;

        public string Text;

        public string ImageUrl;

        public string Command;

        public string Param1;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class ConnectHostResult {

        public System.DateTime ServerTime;
    }

    /// <summary>
    /// Ports is an array while LocalPort is a single int. LocalAddresses may also hold HostAddress
    /// items, because of the XmlInclude on AddrMaskPair.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class ConnectHostParams {

        public Grouper.Network.UsersService.HostID Host;

        public string Key;

        public int[] Ports;

        public int Version;

        public int LocalPort;

        public Grouper.Network.UsersService.AddrMaskPair[] LocalAddresses;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostCreationInfo {

        public int Distro;
    }

    /// <summary>
    /// Carries four separate arrays; nothing in this type enforces that their lengths match.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class EmailsInfo {

        public string[] rgEmails;

        public System.Guid[] rgTokens;

        public bool[] rgInvites;

        public bool[] rgHasAccount;
    }

    /// <summary>
    /// ErrorType and FeedbackType are enums, which XmlSerializer writes by member name, so renaming
    /// a member changes the value on the wire.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class FeedbackInfo {

        public string OSVersion;

        public string Version;

        public int Build;

        public Grouper.Network.UsersService.HostID IdHost;

        public Grouper.Network.UsersService.UserID IdUser;

        public System.Guid IdClient;

        public string UserEmail;

        public string UserName;

        public string UserSubject;

        public string UserMessage;

        public string ErrorString;

        public string StackTrace;

        public string NetDump;

        public Grouper.Network.UsersService.ErrorTypes ErrorType;

        public Grouper.Network.UsersService.FeedbackTypes FeedbackType;

        public bool DebugBuild;

        public int Distro;

        public string DXVer;

        public string QTVer;

        public string WMPVer;

        public string MDACVer;
    }
}
namespace Grouper {
    namespace Network {
        using Grouper.Network.UsersService;
        using System;
        
        
        /// <summary>
        /// Runs delegates on one lazily created background STA thread, taking queued work from a
        /// priority queue. Callers use BeginInvoke/EndInvoke or the blocking Invoke. Queue access
        /// in BeginInvoke, Dispose and NextResult happens under a lock on _qResults.
        /// </summary>
        public class AsyncDelegateThread : IDisposable {
            /// <summary>
            /// Takes the next item from the queue under its lock, or returns null when the queue is
            /// empty so the worker can go back to waiting. Which item comes out first is decided by
            /// BinaryPriorityQueue through AsyncResult.CompareTo.
            /// </summary>
            private AsyncResult NextResult() {
                lock (_qResults) {
                    if (_qResults.Count == 0) {
                        return null;
                    }
                    else {
                        return (AsyncResult)_qResults.Pop();
                    }
                }
            }
            
            /// <summary>
            /// Worker loop: drain the queue, then block on the auto-reset event until BeginInvoke
            /// or Dispose sets it. _thread doubles as a stop flag: Dispose sets it to null and
            /// signals, so the inner loop stops between items and the outer condition ends the
            /// loop. Because the event is auto-reset, several Set calls made while the worker is
            /// busy collapse into one wake-up, which is enough because each wake drains every
            /// queued item.
            /// </summary>
            private void ThreadProc() {
                AsyncResult ar;
                do  {
                    // Look for a result to invoke
                    while ((this._thread != null) && ((ar = this.NextResult()) != null)) {
                        try {
                            // Failures of the target delegate are already caught inside
                            // AsyncResult.Invoke and kept for the caller, so this catch only logs
                            // exceptions from Invoke's own bookkeeping.
                            ar.Invoke();
                        }
                        catch (Exception e) {
                            Console.WriteLine(e);
                        }
                    }
                }
                // Checking _thread both before and after the wait means a Dispose that happens
                // either while draining or while waiting ends the loop without taking more work.
                while (((this._thread != null) && this._evtReady.WaitOne()) 
                            && (this._thread != null));
                // Leaves _thread null on exit, the state that InvokeRequired and BeginInvoke treat
                // as having no worker.
                this._thread = null;
            }
            
            /// <summary>
            /// One queued call: the delegate and its arguments, its priority, and the outcome.
            /// Completion is signalled through a manual-reset event that stays set, so EndInvoke
            /// calls made before or after the run both return.
            /// </summary>
            class AsyncResult : System.IAsyncResult, IComparable {
                
                private Delegate _method;
                
                private object[] _args;
                
                private object _state;
                
                private object _result;
                
                private Exception _e;
                
                private bool _fCompleted = false;
                
                /// <summary>
                /// Compared with other items' priorities through IComparable, so all priorities
                /// queued on one instance must be of mutually comparable types; mixing, for
                /// example, an int priority with a string priority makes Int32.CompareTo throw
                /// ArgumentException.
                /// </summary>
                private System.IComparable _priority;
                
                /// <summary>
                /// Created unsignalled and set once in Invoke; it is never reset, so any number of
                /// waiters are released.
                /// </summary>
                private System.Threading.ManualResetEvent _awh = new System.Threading.ManualResetEvent(false);
                
                /// <summary>
                /// Creation time, then a creation sequence number, break ties between equal
                /// priorities, so items of the same priority keep the order they were queued in.
                /// </summary>
                private System.DateTime _date = System.DateTime.Now;
                
                /// <summary>
                /// Shared across all instances. Interlocked.Increment gives each new item a
                /// distinct, increasing number, starting at 1, even when items are created on
                /// several threads at once.
                /// </summary>
                private static long __seqNext = 0;
                
                /// <summary>
                /// Fixed at construction, so the tie-break order is the order in which items were
                /// created.
                /// </summary>
                private long _seq = System.Threading.Interlocked.Increment(ref __seqNext);
                
                public AsyncResult(System.IComparable priority, Delegate method, object[] args) {
                    this._method = method;
                    this._args = args;
                    this._priority = priority;
                }
                
                public object AsyncState {
                    get {
                        return this._state;
                    }
                }
                
                /// <summary>
                /// Always false: the delegate runs only on the worker thread and never inside
                /// BeginInvoke.
                /// </summary>
                public bool CompletedSynchronously {
                    get {
                        return false;
                    }
                }
                
                public System.Threading.WaitHandle AsyncWaitHandle {
                    get {
                        return this._awh;
                    }
                }
                
                public bool IsCompleted {
                    get {
                        return this._fCompleted;
                    }
                }
                
                /// <summary>
                /// Runs the delegate with DynamicInvoke and keeps either its return value or the
                /// thrown exception. An exception from the target arrives wrapped in
                /// TargetInvocationException, as DynamicInvoke reports it. The flag and the event
                /// are set after either outcome, so waiters do not hang on a failing call.
                /// </summary>
                public void Invoke() {
                    try {
                        this._result = this._method.DynamicInvoke(this._args);
                    }
                    catch (Exception e) {
                        this._e = e;
                    }
                    this._fCompleted = true;
                    this._awh.Set();
                }
                
                /// <summary>
                /// Rethrows a captured exception to whoever reads the result, so EndInvoke surfaces
                /// the failure on the caller's thread.
                /// </summary>
                public object Result {
                    get {
                        if ((this._e != null)) {
                            throw this._e;
                        }
                        return this._result;
                    }
                }
                
                /// <summary>
                /// An argument that is not an AsyncResult becomes null through the as cast and so
                /// compares as -1.
                /// </summary>
                public int CompareTo(object obj) {
                    return CompareTo(obj as AsyncResult);
                }
                /// <summary>
                /// Orders by priority first, then creation time, then sequence number. For example,
                /// two items both queued with priority 0 in the same clock tick with sequence
                /// numbers 7 and 8 get 0 from the priority and date comparisons and then
                /// 7.CompareTo(8) = -1, so the earlier item sorts lower.
                /// </summary>
                private int CompareTo(AsyncResult obj) {
                    if ((obj == null)) {
                        return -1;
                    }
                    if ((object.ReferenceEquals(this, obj) == true)) {
                        return 0;
                    }
                    else {
                        int result;
                        result = this.Priority.CompareTo(obj.Priority);
                        if ((result != 0)) {
                            return result;
                        }
                        result = this.Date.CompareTo(obj.Date);
                        if ((result != 0)) {
                            return result;
                        }
                        return this._seq.CompareTo(obj._seq);
                    }
                }
                public IComparable Priority {
                    get {
                        return this._priority;
                    }
                }
                public DateTime Date {
                    get {
                        return this._date;
                    }
                }
            }
            
            /// <summary>
            /// The worker thread, or null when none is running or after Dispose. The worker also
            /// reads this field as its keep-running flag.
            /// </summary>
            private System.Threading.Thread _thread = null;
            
            /// <summary>
            /// Holds pending AsyncResult items and also serves as the lock object for the queue,
            /// for Dispose and for BeginInvoke.
            /// </summary>
            private BinaryPriorityQueue _qResults = new BinaryPriorityQueue();
            
            /// <summary>
            /// Auto-reset: each Set releases one wait and then resets itself, waking the worker
            /// either for new work or for shutdown.
            /// </summary>
            private System.Threading.EventWaitHandle _evtReady = new System.Threading.AutoResetEvent(false);
            
            /// <summary>
            /// Once true, BeginInvoke refuses new work by returning null.
            /// </summary>
            private bool _fDisposed = false;
            
            public AsyncDelegateThread() {
            }
            
            /// <summary>
            /// Marks the instance disposed, detaches the worker by clearing _thread, and wakes it
            /// so its loop sees null and exits. It then waits up to ten seconds for the thread to
            /// finish before clearing the queue. Items still queued are discarded without running,
            /// so their wait handles stay unsignalled.
            /// </summary>
            public void Dispose() {
                System.Threading.Thread thread;
                lock (this._qResults) {
                    this._fDisposed = true;
                    thread = this._thread;
                    this._thread = null;
                    this._evtReady.Set();
                    // Wait for the thread to die
                    if ((thread != null)) {
                        bool fEnded;
                        fEnded = thread.Join(10000);
                    }
                    this._qResults.Clear();
                }
            }
            
            /// <summary>
            /// Blocking call: queues the item, then waits for its result, which also rethrows any
            /// failure of the delegate. Calling this on the worker thread itself waits for an item
            /// that only that thread can run, so check InvokeRequired first.
            /// </summary>
            public object Invoke(System.IComparable priority, Delegate method, object[] args) {
                System.IAsyncResult ar;
                ar = this.BeginInvoke(priority, method, args);
                return this.EndInvoke(ar);
            }

            /// <summary>
            /// True unless the caller is the worker thread. With no worker yet it is true, because
            /// work must be queued to start one.
            /// </summary>
            public bool InvokeRequired {
                get{
                    return (this._thread == null) || !(this._thread == System.Threading.Thread.CurrentThread);
                }
            }
            
            /// <summary>
            /// Queues with a boxed int priority of 0, so mixing this overload with the other on one
            /// instance only works when the other priorities are ints too.
            /// </summary>
            public System.IAsyncResult BeginInvoke(Delegate method, params object[] args) {
                return this.BeginInvoke(0 /* IComparable = int */ , method, args);
            }
            
            /// <summary>
            /// Pushes the item and signals the event before starting the thread, so a newly started
            /// worker finds the item on its first drain. The worker is a background thread in a
            /// single-threaded apartment, so it does not keep the process alive. Returns null after
            /// Dispose.
            /// </summary>
            public System.IAsyncResult BeginInvoke(System.IComparable priority, Delegate method, params object[] args) {
                System.IAsyncResult result;
                lock (this._qResults) {
                    if (this._fDisposed) {
                        return null;
                    }
                    AsyncResult ar;
                    ar = new AsyncResult(priority, method, args);
                    this._qResults.Push(ar);
                    this._evtReady.Set();
                    if ((this._thread == null)) {
                        this._thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.ThreadProc));
                        this._thread.IsBackground = true;
                        this._thread.ApartmentState = System.Threading.ApartmentState.STA;
                        this._thread.Name = "AsyncDelegateThread";
                        this._thread.Start();
                    }
                    result = ar;
                }
                return result;
            }
            
            /// <summary>
            /// Blocks until the worker has run the item, then returns its result or rethrows its
            /// failure through Result.
            /// </summary>
            public object EndInvoke(System.IAsyncResult iar) {
                AsyncResult ar;
                ar = iar as AsyncResult;
                ar.AsyncWaitHandle.WaitOne();
                return ar.Result;
            }
        }
        
        /// <summary>
        /// Copies one stream to another asynchronously. Each completed read puts a pooled buffer
        /// and its byte count on _qBuffers, and the writer takes buffers off in order, so reading
        /// runs ahead of writing by a bounded number of buffers. A non-null _rgbRead or _rgbWrite
        /// marks a read or write in flight, and the read and write callbacks run under lock(this).
        /// Once input has ended and the queue is drained, the OuterAsyncResult callback fires.
        /// </summary>
        public class AsyncStreamCopier {
            /// <summary>
            /// Separate locks for input and output let each stream be taken and closed exactly
            /// once, even when Close races with a callback.
            /// </summary>
            private object _lockCloseOut = new object();
            
            private object _lockCloseIn = new object();

            /// <summary>
            /// Read-ahead bound: reading stops once more than this many buffers are waiting to be
            /// written, and OnWriteBytes resumes it when fewer remain.
            /// </summary>
            private const int _cBuffersMax = 8;

            /// <summary>
            /// Buffer size for the synchronous copy helpers only; the asynchronous path takes its
            /// buffers from __buffers.
            /// </summary>
            private const int _cbBuffer = 4096;
            
            private System.IO.Stream _streamIn;
            
            private System.IO.Stream _streamOut;
            
            /// <summary>
            /// Buffer of the read in flight. Ownership passes to _qBuffers when the read returns
            /// data; otherwise CloseInput returns the buffer to the pool.
            /// </summary>
            private byte[] _rgbRead;
            
            /// <summary>
            /// Buffer of the write in flight; _cbWrite holds how many of its bytes are being
            /// written.
            /// </summary>
            private byte[] _rgbWrite;
            
            private int _cbWrite;
            
            /// <summary>
            /// Bytes confirmed by EndWrite since the last BeginCopy.
            /// </summary>
            private int _cbCopied;
            
            /// <summary>
            /// Created once in the constructor and reused for every BeginRead and BeginWrite, so no
            /// delegate is allocated per call.
            /// </summary>
            private System.AsyncCallback _callbackReadBytes;
            
            private System.AsyncCallback _callbackWriteBytes;
            
            /// <summary>
            /// Pool shared by every copier. Each buffer taken with GetBuffer goes back through
            /// ReleaseBuffer after it is written, when it is discarded on close, or when it is
            /// dropped on error.
            /// </summary>
            private static FixedBuffer __buffers = new FixedBuffer(4096, 256);
            
            /// <summary>
            /// FIFO of DictionaryEntry pairs, with Key the byte[] and Value the count read into it;
            /// writes happen in the order the reads completed.
            /// </summary>
            private System.Collections.Queue _qBuffers = new System.Collections.Queue();
			
            /// <summary>
            /// True only while ContinueWriting is inside BeginWrite; this lets OnWriteBytes tell
            /// that it was called synchronously from within BeginWrite.
            /// </summary>
            private bool _fInWrite = false;
            
            /// <summary>
            /// Set by OnWriteBytes when it runs inside BeginWrite. This tells ContinueWriting to
            /// release the buffer and loop, instead of the callback recursing into ContinueWriting.
            /// </summary>
            private bool _fCompletedSynchronously = false;
            
            /// <summary>
            /// Validates both streams and builds the two callbacks; no I/O starts until BeginCopy.
            /// </summary>
            public AsyncStreamCopier(System.IO.Stream streamIn, System.IO.Stream streamOut, string strName) {
				if (streamIn == null)
					throw new ArgumentNullException("streamIn");
				if (streamOut == null)
					throw new ArgumentNullException("streamOut");

                this._streamIn = streamIn;
                this._streamOut = streamOut;
                this._callbackReadBytes = new System.AsyncCallback(this.OnReadBytes);
                this._callbackWriteBytes = new System.AsyncCallback(this.OnWriteBytes);
            }
            
            /// <summary>
            /// Derives a name from the stream type names, for example "FileStream -&gt;
            /// NetworkStream", and passes it to the main constructor.
            /// </summary>
            private AsyncStreamCopier(System.IO.Stream streamIn, System.IO.Stream streamOut) 
                        : this(streamIn, streamOut, 
                                    streamIn.GetType().Name + " -> " 
                                            + streamOut.GetType().Name)
            {
            }
            
            /// <summary>
            /// Wraps the input with MeteredStream.Create as a Down transfer and the output as an Up
            /// transfer, both TransferType.Copy and ConnectionTypes.Normal, then copies between the
            /// wrapped streams, so every byte passes through the metered wrappers.
            /// </summary>
            public AsyncStreamCopier(System.IO.Stream streamIn, System.IO.Stream streamOut, string strName, 
									 BandwidthManager manager) 
				:  this(MeteredStream.Create(streamIn, manager, TransferType.Copy, 
					TransferDirection.Down, ConnectionTypes.Normal),
					   MeteredStream.Create(streamOut, manager, TransferType.Copy, 
					TransferDirection.Up, ConnectionTypes.Normal), strName)
            {
            }
            
            /// <summary>
            /// Read without locking; during a copy it reflects the writes finished so far.
            /// </summary>
            public int Copied {
                get {
                    return this._cbCopied;
                }
            }
            
            private bool IsReading {
                get {
                    return (this._rgbRead != null);
                }
            }
            
            private bool IsWriting {
                get {
                    return (this._rgbWrite != null);
                }
            }
            
            /// <summary>
            /// Stops a copy by closing both streams; callbacks still in flight then see null fields
            /// and either return or treat the read error as end of input.
            /// </summary>
            public void Close() {
                this.CloseStreams();
            }
            
            /// <summary>
            /// Closes input first so no further reads start, then takes the output under its lock
            /// so only one caller closes it. The finally returns every queued buffer to the pool
            /// even if Close throws, so data that was read but not yet written is discarded.
            /// </summary>
            private void CloseStreams() {
                this.CloseInput();
                if ((this._streamOut == null)) {
                    return;
                }
                System.IO.Stream streamOut;
                lock (this._lockCloseOut) {
                    if ((this._streamOut == null)) {
                        return;
                    }
                    streamOut = this._streamOut;
                    this._streamOut = null;
                }
                System.Collections.DictionaryEntry de;
                byte[] rgb;
                try {
                        streamOut.Close();
                }
                finally {
                    while (this._qBuffers.Count > 0) {
                        lock (this._qBuffers) {
                            de = (System.Collections.DictionaryEntry)this._qBuffers.Dequeue();
                        }
                        rgb = ((byte[])de.Key);
                        AsyncStreamCopier.__buffers.ReleaseBuffer(rgb);
                    }
                }
            }
            
            /// <summary>
            /// Resets the byte count and starts the first read under lock(this), so a read callback
            /// on another thread waits until ContinueReading has returned. Returns the
            /// OuterAsyncResult that the caller later passes to EndCopy.
            /// </summary>
            public System.IAsyncResult BeginCopy(System.AsyncCallback callback, object state) {
                OuterAsyncResult ar;
                ar = new OuterAsyncResult(callback, state);
                lock (this) {
                    this._cbCopied = 0;
                    this.ContinueReading(ar);
                }
                return ar;
            }
            
            /// <summary>
            /// Returns the running total from _cbCopied after CheckException, so the count comes
            /// from the copier, not from the result object.
            /// </summary>
            public int EndCopy(System.IAsyncResult ar) {
                OuterAsyncResult oar;
                oar = ((OuterAsyncResult)(ar));
                oar.CheckException();
                return this._cbCopied;
            }
            
            /// <summary>
            /// Takes and clears _streamIn under _lockCloseIn so Close runs only once, ignores any
            /// error from Close, and on every path returns the in-flight read buffer to the pool. A
            /// null _streamIn afterwards is how the rest of the class knows that input is finished.
            /// </summary>
            private void CloseInput() {
                try {
                    try {
                        if ((this._streamIn == null)) {
                            return;
                        }
                        System.IO.Stream streamIn;
                        lock (this._lockCloseIn) {
                            if ((this._streamIn == null)) {
                                return;
                            }
                            streamIn = this._streamIn;
                            this._streamIn = null;
                        }
                        streamIn.Close();
                    }
                    catch (Exception e) {
                        // Don't really care about an exception occurring at this time
                    }
                }
                finally {
                    if (this._rgbRead != null) {
                        AsyncStreamCopier.__buffers.ReleaseBuffer(this._rgbRead);
                        this._rgbRead = null;
                    }
                }
            }
            
            /// <summary>
            /// Starts one BeginRead into a fresh pooled buffer, unless input is closed or more than
            /// _cBuffersMax buffers are queued. Example: with 8 buffers queued it still reads, the
            /// callback enqueues a ninth, and the next call returns without reading.
            /// </summary>
            private void ContinueReading(OuterAsyncResult oar) {
                if ((this._streamIn == null)
                            || (this._qBuffers.Count > _cBuffersMax)) {
                    return;
                }
                this._rgbRead = AsyncStreamCopier.__buffers.GetBuffer();
                try {
                    oar.Initialize(this._streamIn.BeginRead(this._rgbRead, 
                                      0, 
                                      this._rgbRead.Length, 
                                      this._callbackReadBytes, 
                                      oar));
                }
                catch (Exception e) {
                    // If BeginRead fails on an open input, the copy ends with its error; on an
                    // input closed meanwhile it is treated as end of input and the writer is
                    // started so queued data is still flushed and the outer result completes.
                    bool fClosed = (this._streamIn == null);
                    CloseInput();
                    if (!fClosed) {
                        oar.HandleException(e);
                        return;
                    }
                    if (!this.IsWriting) {
                        this.ContinueWriting(oar);
                    }
                }
            }
            
            /// <summary>
            /// Read completion, serialized with the write callback by lock(this). A zero-byte
            /// EndRead means end of input and closes it; otherwise the filled buffer and its count
            /// move to the queue and _rgbRead is cleared, handing the buffer over. It then starts a
            /// write if none is running and another read if input is still open, in that order, so
            /// queued data starts draining first.
            /// </summary>
            private void OnReadBytes(System.IAsyncResult ar) {
                lock (this) {
                    OuterAsyncResult oar;
                    int cbRead;
                    oar = (ar.AsyncState as OuterAsyncResult);
                    try {
                        // Input was already closed by Close or by an earlier error, and CloseInput
                        // has returned the read buffer, so nothing is left to do.
                        if ((this._streamIn == null)) {
                            return;
                        }
                        cbRead = ((int)(this._streamIn.EndRead(ar)));
                        if ((cbRead == 0)) {
                            // Closing here also releases the empty read buffer. Because _streamIn
                            // is now null, ContinueWriting fires the outer callback once the queue
                            // drains.
                            this.CloseInput();
                        }
                        else {
                            lock (this._qBuffers) {
                                this._qBuffers.Enqueue(new System.Collections.DictionaryEntry(this._rgbRead, cbRead));
                            }
                            this._rgbRead = null;
                        }
                        if (!this.IsWriting) {
                            this.ContinueWriting(oar);
                        } 
                        if ((!this.IsReading 
                                    && (this._streamIn != null))) {
                            this.ContinueReading(oar);
                        }
                    }
                    catch (Exception e) {
                        // EndRead throws an exception if the stream has been closed in mid operation
                        bool fClosed = (this._streamIn == null);
                        this.CloseInput();
                        if (!fClosed) {
                            oar.HandleException(e);
                            return;
                        }
                        if (!this.IsWriting) {
                            this.ContinueWriting(oar);
                        }
                    }
                }
            }
            
            /// <summary>
            /// Moves the oldest queued entry into _rgbWrite and _cbWrite. When the queue is empty
            /// it leaves both unchanged, so callers must have cleared _rgbWrite beforehand, or the
            /// old buffer would read as a pending write.
            /// </summary>
            private bool GetNextWriteBuffer() {
                System.Collections.DictionaryEntry de;
                lock (this._qBuffers) {
                    if ((this._qBuffers.Count > 0)) {
                        de = (System.Collections.DictionaryEntry)this._qBuffers.Dequeue();
                        this._rgbWrite = ((byte[])de.Key);
                        this._cbWrite = ((int)de.Value);
                    }
                }
                return this.IsWriting;
            }
            
            /// <summary>
            /// Starts writes from the queue. If BeginWrite completes asynchronously it returns at
            /// once and OnWriteBytes carries on; if the callback ran inside BeginWrite, the loop
            /// releases that buffer and starts the next write itself, keeping the stack flat. Any
            /// exception releases the current buffer and propagates to the caller.
            /// </summary>
            private void ContinueWriting(OuterAsyncResult oar) {
                if ((this._streamOut == null)) {
                    return;
                }
                try {
                    while (this.GetNextWriteBuffer()) {
                        this._fInWrite = true;
                        this._fCompletedSynchronously = false;
                        bool fSynced = false;
                        try {
                            this._streamOut.BeginWrite(this._rgbWrite, 
                                          0, 
                                          this._cbWrite, 
                                          this._callbackWriteBytes, 
                                          oar);
                            fSynced = this._fCompletedSynchronously;
                        }
                        finally {
                            this._fInWrite = false;
                        }
                        if ((fSynced == false)) {
                            return;
                        }
                        if ((this._streamOut.GetType().FullName == "System.Net.ConnectStream")) {
                            throw new System.IO.EndOfStreamException("You fockers!");
                        }
                        AsyncStreamCopier.__buffers.ReleaseBuffer(this._rgbWrite);
                        this._rgbWrite = null;
                    }
                    // Every path that empties the queue ends here: an empty queue on entry, the
                    // loop after synchronous writes, or OnWriteBytes calling back in after an
                    // asynchronous write. The outer callback runs only if input has also ended.
                    if ((this._streamIn == null)) {
                        oar.DoCallback();
                    }
                }
                catch (Exception) {
                    AsyncStreamCopier.__buffers.ReleaseBuffer(this._rgbWrite);
                    this._rgbWrite = null;
                    throw;
                }
            }
            
            /// <summary>
            /// Write completion. Under lock(this) it ends the write and adds _cbWrite to Copied;
            /// for example, writes of 4096 and 1500 bytes give Copied = 5596. It restarts reading
            /// if no read is pending and the queue has fallen below _cBuffersMax. On the
            /// asynchronous path it frees the buffer and calls ContinueWriting; on the synchronous
            /// path it leaves both to the ContinueWriting loop still inside BeginWrite. Failures
            /// free the buffer and go to the outer result's HandleException.
            /// </summary>
            private void OnWriteBytes(System.IAsyncResult ar) {
                // Output is already closed, so the write is neither ended nor counted.
                if ((this._streamOut == null)) {
                    return;
                }
                OuterAsyncResult oar;
                oar = (ar.AsyncState as OuterAsyncResult);
                try {
                    lock (this) {
                        if (this._fInWrite) {
                            // The stream didn't complete asynchronously
                            this._fCompletedSynchronously = true;
                        }
                        if ((this._streamOut == null)) {
                            return;
                        }
                        this._streamOut.EndWrite(ar);
                        this._cbCopied += this._cbWrite;
                        
                        // If we still have room, keep reading..
                        if (((this.IsReading == false) 
                                    && (this._qBuffers.Count < _cBuffersMax))) 
                        {
                            this.ContinueReading(oar);
                        }
                        if ((this._fCompletedSynchronously == false)) {
                            // Keep going..
                            AsyncStreamCopier.__buffers.ReleaseBuffer(this._rgbWrite);
                            this._rgbWrite = null;
                            this.ContinueWriting(oar);
                        }
                    }
                }
                catch (Exception e) {
                    if (this.IsWriting) {
                        AsyncStreamCopier.__buffers.ReleaseBuffer(this._rgbWrite);
                        this._rgbWrite = null;
                    }
                    oar.HandleException(e);
                }
            }
            
            /// <summary>
            /// Blocking copy that runs until Read returns 0, through one buffer of _cbBuffer bytes;
            /// neither stream is closed.
            /// </summary>
            public static void SyncCopy(System.IO.Stream src, System.IO.Stream dest) {
                byte[] rgb;
                rgb = new byte[((int)(AsyncStreamCopier._cbBuffer))];
                int nCount;
                nCount = 0;
                int cbRead;
                while (((cbRead = src.Read(rgb, 0, rgb.Length)) != 0)) {
                    nCount = (nCount + cbRead);
                    dest.Write(rgb, 0, cbRead);
                }
            }
            
            /// <summary>
            /// Copies at most cb bytes and never asks Read for more bytes than remain to be copied;
            /// it stops early at the end of input. Example: cb = 10000 with full reads copies 4096,
            /// then 4096, then 1808 bytes. A cb of zero or less copies nothing.
            /// </summary>
            public static void SyncCopy(System.IO.Stream src, System.IO.Stream dest, int cb) {
                byte[] rgb;
                rgb = new byte[((int)(AsyncStreamCopier._cbBuffer))];
                int cbRead;
                while (((cb > 0) 
                            && ((cbRead = src.Read(rgb, 0, Math.Min(cb, rgb.Length))) != 0))) {
                    dest.Write(rgb, 0, cbRead);
                    cb = (cb - cbRead);
                }
            }
            
            /// <summary>
            /// Writes the string as ASCII with no length prefix or terminator; Encoding.ASCII
            /// writes any character outside ASCII as '?'.
            /// </summary>
            public static void WriteString(string str, System.IO.Stream stream) {
                byte[] rgb;
                rgb = System.Text.Encoding.ASCII.GetBytes(str);
                stream.Write(rgb, 0, rgb.Length);
            }
        }
        
        /// <summary>
        /// Plain holder for a start time, an end time and a byte count. new DateTime() is
        /// DateTime.MinValue, so both times start at that value until set.
        /// </summary>
        class Measurement {
            
            public System.DateTime StartTime = new System.DateTime();
            
            public System.DateTime EndTime = new System.DateTime();
            
            public int Bytes = 0;
        }
    }
}
