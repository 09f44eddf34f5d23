// Stand-in for the Windows firewall's INetFwProfile (firewall stand-in, stubs/NetFwTypeLib): a profile,
// giving the applications it lets through.
namespace Interop.NetFwPublicTypeLib
{
	public interface INetFwProfile
	{
		INetFwAuthorizedApplications AuthorizedApplications { get; }
	}
}
