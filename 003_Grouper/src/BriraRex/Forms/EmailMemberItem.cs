using System;
using Grouper.Network;

namespace BriraRex.Forms
{
	/// <summary>
	/// One member in the e-mail form's list of recipients: shows the member's name, and keeps the
	/// member to send to (the users service knows the address).
	/// </summary>
	public class EmailMemberItem
	{
		public User user;

		public EmailMemberItem(User user)
		{
			this.user = user;
		}

		public override string ToString()
		{
			return user.DisplayName;
		}
	}
}
