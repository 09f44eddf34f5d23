// Stand-in for the Windows firewall's INetFwAuthorizedApplications (firewall stand-in,
// stubs/NetFwTypeLib): the applications a profile lets through.
namespace Interop.NetFwPublicTypeLib
{
	public interface INetFwAuthorizedApplications
	{
		void Add(INetFwAuthorizedApplication app);
	}
}
