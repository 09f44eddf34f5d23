// Stand-in for the users web service: the data types on the wire, with the same names and XML
// namespaces as the program's SOAP proxy (Grouper.Network.UsersService) so the shapes match.
using System;
using System.Xml.Serialization;

namespace UsersServiceStub.Contract {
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

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GrouperMessageInfo {

        public string Title;

        public string Text;

        public string ImageUrl;

        public string Command;

        public string Param1;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class AdvancedUserInfo {

        public UserID ID;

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

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WebInvitationRequestInfo))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class InvitationRequestInfo {

        public int ID;

        public GroupID GroupID;

        public UserID RequesterID;

        public string Message;

        public string strInviteeEmail;

        public System.DateTime DateCreated;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class WebInvitationRequestInfo : InvitationRequestInfo {

        public string strInviteeName;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class InvitationInfo {

        public System.Guid ID;

        public GroupID GroupID;

        public UserID InviterID;

        public string Message;

        public System.DateTime DateCreated;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GroupLayoutNew {

        public HostInfo[] rgHostInfos;

        public UserInfoNew[] rgUserInfos;

        public UserAccount[] rgUserAccounts;

        public GroupInfo[] rgGroupInfos;

        public GroupMembership[] rgGroupMemberships;

        public HostMembership[] rgHostMemberships;

        public HostAddress[] rgHostAddresses;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostInfo {

        public HostID ID;

        public bool IsRoutable;

        public string IPAddress;

        public int Port;

        public int LocalPort;

        public System.DateTime DateLastOnline;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class UserInfoNew {

        public UserID ID;

        public HostID HostID;

        public string Nickname;

        public string FirstName;

        public string LastName;

        public string EmailHash;

        public Gender Gender;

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
    public class UserAccount {

        public UserID ID;

        public HostID HostID;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GroupInfo {

        public GroupID ID;

        public UserID CreatorID;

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

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class GroupMembership {

        public UserID UserID;

        public GroupID GroupID;

        public bool IsLeader;

        public System.DateTime DateJoined;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostMembership {

        public GroupID GroupID;

        public HostID HostID;
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HostAddress))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class AddrMaskPair {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Address;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint NetMask;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostAddress : AddrMaskPair {

        public HostID HostID;
    }


    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class UserInfo {

        public UserID ID;

        public HostID HostID;

        public string Nickname;

        public string UserName;

        public string FirstName;

        public string LastName;

        public Gender Gender;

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

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class AccountCreationInfo {

        public HostID IdHost;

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
    public class ConnectHostResult {

        public System.DateTime ServerTime;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class ConnectHostParams {

        public HostID Host;

        public string Key;

        public int[] Ports;

        public int Version;

        public int LocalPort;

        public AddrMaskPair[] LocalAddresses;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class HostCreationInfo {

        public int Distro;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://grouper.com/")]
    public class EmailsInfo {

        public string[] rgEmails;

        public System.Guid[] rgTokens;

        public bool[] rgInvites;

        public bool[] rgHasAccount;
    }

}
