// Stand-in for the Windows firewall's INetFwAuthorizedApplication (firewall stand-in,
// stubs/NetFwTypeLib): one application entry, named by its executable's path.
namespace Interop.NetFwPublicTypeLib
{
	public interface INetFwAuthorizedApplication
	{
		string Name { get; set; }

		string ProcessImageFileName { get; set; }

		bool Enabled { get; set; }
	}
}
