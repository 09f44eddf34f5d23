using System;
using System.Collections;
using System.Text;

namespace Grouper.Network
{
	/// <summary>
	/// The way a packet reaches its destination host: through a group that both hosts are in
	/// (the body may then be encrypted with the group key), or through a list of parent hosts
	/// (null when the host is reached directly).
	/// </summary>
	public class Router
	{
		private Group		_group;
		private ICollection	_rgHosts;

		public Router(Group group)
		{
			_group = group;
		}

		public Router(ICollection rgHosts)
		{
			_rgHosts = rgHosts;
		}

		public bool IsGroup
		{
			get { return _group != null; }
		}

		public Group Group
		{
			get { return _group; }
		}

		public ICollection Hosts
		{
			get { return _rgHosts; }
		}

		public string Name
		{
			get
			{
				if (_group != null)
					return _group.Name;

				if (_rgHosts == null || _rgHosts.Count == 0)
					return "direct";

				StringBuilder sb = new StringBuilder();
				foreach (Host host in _rgHosts)
				{
					if (sb.Length > 0)
						sb.Append(", ");
					sb.Append(host.Name);
				}
				return sb.ToString();
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
