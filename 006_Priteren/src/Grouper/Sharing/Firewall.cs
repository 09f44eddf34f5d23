using System;
using System.Reflection;
using Interop;

namespace Grouper.Sharing
{
	public abstract class Firewall
	{
		public static void ConfigureXPSP2Firewall()
		{
			try 
			{
				// Instantiate the firewall manager object.
				Interop.NetFwPublicTypeLib.INetFwMgr netMgr =
					(Interop.NetFwPublicTypeLib.INetFwMgr)
					new Interop.NetFwPublicTypeLib.NetFwMgrClass();

				// Retrieve the local firewall policy.
				Interop.NetFwPublicTypeLib.INetFwProfile profile =
					netMgr.LocalPolicy.CurrentProfile;

				// Create an instance of an authorized application.
				Interop.NetFwPublicTypeLib.INetFwAuthorizedApplication app =
					(Interop.NetFwPublicTypeLib.INetFwAuthorizedApplication)
					new Interop.NetFwPublicTypeLib.NetFwAuthorizedApplicationClass();

				app.Enabled = true;

				// The entry is identified by the running executable's path; the display name is
				// only a label.
				app.Name = "Priteren";
		
				// Set the process image file name.
				app.ProcessImageFileName = Assembly.GetEntryAssembly().Location;

				// Retrieve the authorized application collection.
				Interop.NetFwPublicTypeLib.INetFwAuthorizedApplications apps =
					profile.AuthorizedApplications;

				// Add the application to the collection.
				apps.Add(app);
			}
			catch (Exception)
			{

			}
		}
	}
}
