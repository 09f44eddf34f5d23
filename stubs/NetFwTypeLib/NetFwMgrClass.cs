// Stand-in for the Windows firewall's NetFwMgr object (firewall stand-in, stubs/NetFwTypeLib): one
// local policy for the process, whose current profile keeps the applications added to it, one entry
// per executable path as the firewall does. No real firewall is changed.
using System;
using System.Collections.Generic;

namespace Interop.NetFwPublicTypeLib
{
	public class NetFwMgrClass : INetFwMgr
	{
		private static readonly Policy _policy = new Policy();

		public INetFwPolicy LocalPolicy
		{
			get { return _policy; }
		}

		private class Policy : INetFwPolicy
		{
			private readonly Profile _profile = new Profile();

			public INetFwProfile CurrentProfile
			{
				get { return _profile; }
			}
		}

		private class Profile : INetFwProfile
		{
			private readonly Applications _applications = new Applications();

			public INetFwAuthorizedApplications AuthorizedApplications
			{
				get { return _applications; }
			}
		}

		private class Applications : INetFwAuthorizedApplications
		{
			private readonly Dictionary<string, INetFwAuthorizedApplication> _mapApps = new Dictionary<string, INetFwAuthorizedApplication>(StringComparer.OrdinalIgnoreCase);

			public void Add(INetFwAuthorizedApplication app)
			{
				if (app == null || string.IsNullOrEmpty(app.ProcessImageFileName))
					throw new ArgumentException("The application has no executable path.");

				lock (_mapApps)
				{
					_mapApps[app.ProcessImageFileName] = app;
				}
			}
		}
	}
}
