// Stand-in for the Windows firewall's NetFwAuthorizedApplication object (firewall stand-in,
// stubs/NetFwTypeLib): an application entry holding what it is given.
namespace Interop.NetFwPublicTypeLib
{
	public class NetFwAuthorizedApplicationClass : INetFwAuthorizedApplication
	{
		public string Name { get; set; }

		public string ProcessImageFileName { get; set; }

		public bool Enabled { get; set; }
	}
}
