using System;
using System.Net;
using System.Web.Services.Protocols;

using Grouper.Network;
using Grouper.Network.JalvetraAPI;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// The partner (Jalvetra) account of a co-branded copy: signs in with the partner's service,
	/// reads the user's name and friends there, and sends Grouper invitations to friends through
	/// it.
	/// </summary>
	public class JalvetraUser
	{
		private int _uid = 0;
		private string _strEmail = null;
		private string _strPasswordHash = null;
		private string _strNickname = null;
		private Contacts _contacts = null;

		/// <summary>
		/// The partner's id of the user; 0 until signed in.
		/// </summary>
		public int ID
		{
			get { return _uid; }
		}

		public string Email
		{
			get { return _strEmail; }
		}

		public string Nickname
		{
			get { return _strNickname; }
		}

		/// <summary>
		/// The user's friends at the partner, read at sign-in.
		/// </summary>
		public Contacts Contacts
		{
			get { return _contacts; }
		}

		private GrouperAPI CreateService()
		{
			GrouperAPI api = new GrouperAPI();
			string strUrl = App.AppInstance != null ? App.AppInstance.GetSetting("JalvetraURL", null) : null;
			if (strUrl != null)
				api.Url = strUrl;
			return api;
		}

		/// <summary>
		/// Checks the email and password with the partner; on success reads the user's name and
		/// friends.
		/// </summary>
		public LoginValidAccountResCode Login(string strEmail, string strPasswordHash)
		{
			try
			{
				using (GrouperAPI api = CreateService())
				{
					int uid = api.APIAuthenticateUserMD5(strEmail, strPasswordHash);
					if (uid == 0)
						return LoginValidAccountResCode.UnrecognizedUser;
					if (uid < 0)
						return LoginValidAccountResCode.BadPassword;

					_uid = uid;
					_strEmail = strEmail;
					_strPasswordHash = strPasswordHash;

					int idOwner;
					string strFirstName;
					api.APIGetUserProfile(uid, strPasswordHash, out idOwner, out strFirstName);
					_strNickname = strFirstName;

					JalvetraMiniUser[] rgFriends;
					api.APIGetAllUsersFriends(uid, strPasswordHash, out rgFriends);
					_contacts = new Contacts(null);
					if (rgFriends != null)
						_contacts.AddJalvetraContacts(rgFriends);
				}
				return LoginValidAccountResCode.OK;
			}
			catch (WebException)
			{
				return LoginValidAccountResCode.NetworkError;
			}
			catch (SoapException)
			{
				return LoginValidAccountResCode.InternalServerError;
			}
		}

		/// <summary>
		/// Sends the partner's invitation to each friend, with the invitation code Grouper made
		/// for that friend.
		/// </summary>
		public bool Invite(string[] rgFriendIds, string strMessage, string strSubject, string strGroupName, string[] rgInviteCodes)
		{
			if (_uid == 0 || rgFriendIds == null || rgInviteCodes == null)
				return false;

			int n = Math.Min(rgFriendIds.Length, rgInviteCodes.Length);
			InviteStruct[] rgInvites = new InviteStruct[n];
			for (int i = 0; i < n; i++)
			{
				rgInvites[i] = new InviteStruct();
				rgInvites[i].uid = int.Parse(rgFriendIds[i]);
				rgInvites[i].verificationCode = rgInviteCodes[i];
				rgInvites[i].inviteURL = App.AppInstance.PublicSiteURL + "invite/?c=" + Uri.EscapeDataString(rgInviteCodes[i]);
			}

			try
			{
				using (GrouperAPI api = CreateService())
					return api.APIGrouperInvites(_uid, _strPasswordHash, strGroupName, strMessage, strSubject, rgInvites);
			}
			catch (WebException)
			{
				return false;
			}
		}
	}
}
