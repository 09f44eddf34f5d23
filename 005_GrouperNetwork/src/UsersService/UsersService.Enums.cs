using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;

namespace Grouper.Network.UsersService
{
	/// <summary>
	/// Result codes of the account web service. The XmlType namespace and member names must match
	/// the service contract, since values are serialized by name; renaming a member, even a
	/// misspelt one such as UnahuthorizedUser, breaks the mapping.
	/// </summary>
	[XmlType(Namespace="http://priteren.example/")]
	public enum LoginValidAccountResCode
	{
		/// <summary>
		/// Unknown = 0 is the default of an unset field.
		/// </summary>
		Unknown = 0,
		OK = 1,
		Unvalidated = 2,
		Unhosted = 3,
		UnrecognizedUser = 4,
		BadPassword = 5,
		InternalServerError = 6,
		HostMismatch = 7,
		NetworkError = 8,
		AbortClient = 9,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
		InvalidPassword = BadPassword,
		UsernameValidPasswordInvalid = BadPassword,
		EmailNotVerified = Unvalidated,
		InvalidUser = UnrecognizedUser,
		AccountLoggedIn = HostMismatch,
		Resync = Unhosted,
		TimeOut = NetworkError,
		loginvalidaccount_InternalError = InternalServerError,
	}

	[XmlType(Namespace="http://priteren.example/")]
	public enum LoginAccountResCode
	{
		/// <summary>
		/// Same meanings as LoginValidAccountResCode but different numbers, so never cast one code
		/// type to another; convert by name.
		/// </summary>
		Unknown = 0,
		OK = 1,
		UnrecognizedUser = 2,
		BadPassword = 3,
		InternalServerError = 4,
		HostMismatch = 5,
		NetworkError = 6,
		AbortClient = 7,
		// names callers use for the same codes (the wire carries the names above)
		Ok = OK,
		LoginAccountSuccess = OK,
		IncorrectPassword = BadPassword,
		LoginAccountBadPassword = BadPassword,
		EmailNotFound = UnrecognizedUser,
		LoginAccountUnknownUser = UnrecognizedUser,
		AccountSignedIn = HostMismatch,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum CreateHostResCode
	{
		Unknown = 0,
		OK = 1,
		InternalServerError = 2,
		AbortClient = 3,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum StartHostResCode
	{
		Unknown = 0,
		OK = 1,
		UnroutableHost = 2,
		UnrecognizedUserName = 3,
		UnknownHost = 4,
		InternalServerError = 5,
		NetworkError = 6,
		UnableToBind = 7,
		AbortClient = 8,
		BadSettings = 9,
		DNSLookupFailed = 10
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum TargetMailBin
	{
		ClientFeedback = 0,
		ClientErrors = 1
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum RequestResponse
	{
		Accept = 0,
		Reject = 1,
		MoreInfo = 2,
		Abstain = 3,
		// names callers use for the same codes (the wire carries the names above)
		Accepted = Accept,
		Rejected = Reject,
		RequestingMoreInfo = MoreInfo,
		Abstained = Abstain,
		AbstainGroupCreate = Abstain,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum Gender
	{
		Unknown = 0,
		Female = 1,
		Male = 2,
		// names callers use for the same codes (the wire carries the names above)
		Not_Saying = Unknown,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum CreateAccountResCode
	{
		Unknown = 0,
		OK = 1,
		EmailAddressUsed = 2,
		InvalidEmailtoken = 3,
		InternalServerError = 4,
		NetworkError = 5,
		UnknownHost = 6,
		AbortClient = 7,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
		CreateAccountSuccess = OK,
		EmailAlreadyInUse = EmailAddressUsed,
		EmailExists = EmailAddressUsed,
		CreateAccountAlreadyExists = EmailAddressUsed,
		CreateAccountBadToken = InvalidEmailtoken,
		CreateAccountNetworkError = NetworkError,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum AddEmailAddressResCode
	{
		Unknown = 0,
		OK = 1,
		UnahuthorizedUser = 2,
		InternalServerError = 3,
		NetworkError = 4,
		InvalidCode = 5,
		AccountExists = 6,
		AbortClient = 7,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
		AlreadyAssigned = AccountExists,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum RemoveEmailAddressResCode
	{
		/// <summary>
		/// Same names and numbers as AddEmailAddressResCode, yet a separate type; the two do not
		/// convert implicitly.
		/// </summary>
		Unknown = 0,
		OK = 1,
		UnahuthorizedUser = 2,
		InternalServerError = 3,
		NetworkError = 4,
		InvalidCode = 5,
		AccountExists = 6,
		AbortClient = 7,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum AccountOpResCode
	{
		Unknown = 0,
		OK = 1,
		UnrecognizedUser = 2,
		BadPassword = 3,
		InternalServerError = 4,
		NetworkError = 5,
		UnrecognizedHost = 6,
		UsingAnotherHost = 7,
		AbortClient = 8,
		OldHostOnline = 9,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
		AlreadyLoggedInDifferentHost = OldHostOnline,
		HOSTID_AND_ACCOUNT_NOT_ASSOC = UsingAnotherHost,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum FeedbackTypes
	{
		Unknown = 0,
		Feedback = 1,
		Testimonial = 2,
		Uninstall = 3,
		Web = 4,
		Error = 5
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum ErrorTypes
	{
		Unknown = 0,
		Interactive = 1,
		Silent = 2
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum DeleteAccountResCode
	{
		Unknown = 0,
		OK = 1,
		UnahuthorizedUser = 2,
		UnrecognizedUser = 3,
		InternalServerError = 4,
		NetworkError = 5,
		AbortClient = 6,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum OpResCode
	{
		Unknown = 0,
		OK = 1,
		InternalServerError = 2,
		NetworkError = 3,
		UnahuthorizedUser = 4,
		UnrecognizedUser = 5,
		UnahuthorizedHost = 6,
		UnrecognizedHost = 7,
		AbortClient = 8,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum VerifyEmailResCode
	{
		Unknown = 0,
		OK = 1,
		InternalServerError = 2,
		NetworkError = 3,
		AbortClient = 4,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
		success = OK,
		Unvalidated = OK,	// a code was mailed: the address waits for it
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum GetEmailResCode
	{
		Unknown = 0,
		OK = 1,
		InternalServerError = 2,
		NetworkError = 3,
		AbortClient = 4,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum CreateMembershipResCode
	{
		Unknown = 0,
		OK = 1,
		AlreadyMember = 2,
		UnrecognizedUserName = 3,
		UnrecognizedInviter = 4,
		InvalidArguments = 5,
		UnahuthorizedUser = 6,
		UnrecognizedGroupId = 7,
		InternalServerError = 8,
		NetworkError = 9,
		AbortClient = 10,
		GroupFull = 11,
		InvalidInvite = 12,
		// names callers use for the same codes (the wire carries the names above)
		Created = OK,
		MaxMembersReached = GroupFull,
		MembershipExists = AlreadyMember,
		GroupNotFound = UnrecognizedGroupId,
		JoiningGroupNotCreator = InvalidInvite,
		MemberNoLongerExists = UnrecognizedInviter,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum CreateGroupResCode
	{
		Unknown = 0,
		OK = 1,
		UnrecognizedUserName = 2,
		UnahuthorizedUser = 3,
		InvalidArguments = 4,
		GroupExists = 5,
		InternalServerError = 6,
		NetworkError = 7,
		CapReached = 8,
		AbortClient = 9,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
		Succeeded = OK,
		UnspecifiedError = InternalServerError,
		GroupNameAlreadyInUse = GroupExists,
		DuplicateName = GroupExists,
		NameInUse = GroupExists,
		Failure_GroupNameNotUnique = GroupExists,
		TooManyGroupsCreated = CapReached,
		OverMaxGroups = CapReached,
		ExceedsGroupLimit = CapReached,
		Failure_MaxGroupsReached = CapReached,
	}

	[XmlType(Namespace="http://priteren.example/")]
	public enum GroupOpResCode
	{
		Unknown = 0,
		OK = 1,
		UnrecognizedUserName = 2,
		UnahuthorizedUser = 3,
		UnrecognizedGroupId = 4,
		InvalidArguments = 5,
		InternalServerError = 6,
		NetworkError = 7,
		Full = 8,
		AlreadyMember = 9,
		AbortClient = 10,
		MembershipAlreadyDeclined = 11,
		// names callers use for the same codes (the wire carries the names above)
		Success = OK,
		SUCCESS = OK,
		OPSUCCESS = OK,
		Succeeded = OK,
		ERROR = InternalServerError,
		UnspecifiedError = InternalServerError,
		GFULL = Full,
		NOT_A_LEADER = UnahuthorizedUser,
		IsNotAGroupCreator = UnahuthorizedUser,
		NOT_FOUND = UnrecognizedGroupId,
		NotEnoughMembersLeftInGroup = MembershipAlreadyDeclined,
		InvalidServerAddress = AlreadyMember,
		Cancelled = AbortClient,
	}
}
