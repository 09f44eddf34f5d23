using System;
using System.Collections;
using Grouper.Network;
using Grouper.Network.UsersService;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The picture a user uploaded, from the web site (its profile folder); kept per user id until
	/// ClearCache.
	/// </summary>
	public class UserServerImage : ServerImage
	{
		private static Hashtable images = new Hashtable();

		public UserServerImage(User user) : base(user.ID.Value, user.ProfilePath)
		{
		}

		public UserServerImage(UserID id, string profilePath) : base(id.Value, profilePath)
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
		/// Forgets the kept picture of a user, after a new one was uploaded.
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
