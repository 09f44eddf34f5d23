// Stand-in for the users web service: the result codes and other enums of the wire contract,
// with the member names of the program's SOAP proxy (values travel by name).
using System.Xml.Serialization;

namespace UsersServiceStub.Contract
{
	[XmlType(Namespace="http://priteren.example/")]
	public enum LoginValidAccountResCode
	{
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
		Abstain = 3
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum Gender
	{
		Unknown = 0,
		Female = 1,
		Male = 2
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
		OldHostOnline = 9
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
		AbortClient = 8
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum VerifyEmailResCode
	{
		Unknown = 0,
		OK = 1,
		InternalServerError = 2,
		NetworkError = 3,
		AbortClient = 4,
	}
	
	[XmlType(Namespace="http://priteren.example/")]
	public enum GetEmailResCode
	{
		Unknown = 0,
		OK = 1,
		InternalServerError = 2,
		NetworkError = 3,
		AbortClient = 4,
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
		MembershipAlreadyDeclined = 11
	}
}
