// Stand-in for the Windows firewall's INetFwMgr (firewall stand-in, stubs/NetFwTypeLib): the firewall
// manager, giving the local policy.
namespace Interop.NetFwPublicTypeLib
{
	public interface INetFwMgr
	{
		INetFwPolicy LocalPolicy { get; }
	}
}
