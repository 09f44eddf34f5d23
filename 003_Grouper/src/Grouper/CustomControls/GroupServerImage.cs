using System;
using System.Collections;
using Grouper.Network;
using Grouper.Network.UsersService;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The picture a group uploaded, from the web site (its profile folder); kept per group id until
	/// ClearCache.
	/// </summary>
	public class GroupServerImage : ServerImage
	{
		private static Hashtable images = new Hashtable();

		public GroupServerImage(Group group) : base(group.ID.Value, group.ProfilePath)
		{
		}

		public GroupServerImage(GroupID id, string profilePath) : base(id.Value, profilePath)
		{
		}

		protected override string BaseURL
		{
			get { return App.AppInstance.PublicSiteURL + "profiles/"; }
		}

		protected override Hashtable Images
		{
			get { return images; }
		}

		/// <summary>
		/// Forgets the kept picture of a group, after a new one was uploaded.
		/// </summary>
		public static void ClearCache(int id)
		{
			lock (images)
			{
				images.Remove(id);
			}
		}
	}
}
