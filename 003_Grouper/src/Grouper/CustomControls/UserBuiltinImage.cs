using System;
using System.Collections;
using Grouper.Network;
using Grouper.Network.UsersService;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// One of the built-in user pictures: from the resources (UserIntrinsic_N.png) when they
	/// hold it, otherwise from the web site; loaded pictures are kept for all.
	/// </summary>
	public class UserBuiltinImage : BuiltinImage
	{
		private static ArrayList resourceImages;
		private static Hashtable serverImages = new Hashtable();

		public UserBuiltinImage(int iBuiltin) : base(iBuiltin)
		{
		}

		protected override string BaseURL
		{
			get { return App.AppInstance.PublicSiteURL + "images/userintrinsic/"; }
		}

		protected override ArrayList ResourceImages
		{
			get
			{
				if (resourceImages == null)
					resourceImages = GetResourceImages("UserIntrinsic_");
				return resourceImages;
			}
		}

		protected override Hashtable ServerImages
		{
			get { return serverImages; }
		}

		/// <summary>
		/// Makes this picture the user's picture on the users service.
		/// </summary>
		public override bool Persist(User user, Group group, string strPwordHash)
		{
			return App.AppInstance.ConnManager.SetUserImageType(user, strPwordHash, App.AppInstance.GetUserEmail(user.ID), ImageType);
		}
	}
}
