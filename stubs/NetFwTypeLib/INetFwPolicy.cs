// Stand-in for the Windows firewall's INetFwPolicy (firewall stand-in, stubs/NetFwTypeLib): the local
// policy, giving the profile in force.
namespace Interop.NetFwPublicTypeLib
{
	public interface INetFwPolicy
	{
		INetFwProfile CurrentProfile { get; }
	}
}
