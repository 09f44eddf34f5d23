/*
 * Declares shared enums and event delegate signatures used across the program. It holds no logic
 * or state, so the only rules here are the numeric values each enum member is fixed to.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Forms;
using Grouper.CustomControls;
using System.Xml;
using Grouper.Network;
using Grouper.Sharing;

namespace BriraRex.Core	{
	#region Enums
	public enum BrandedVersion
	{
		/// <summary>
		/// Unknown is set to -1, outside the 0-based run, so a default-initialized BrandedVersion
		/// is PureGrouper, not Unknown.
		/// </summary>
		Unknown = -1,
		PureGrouper = 0,
		MiriRa = 1,
		Jalvetra = 2
	}

	/// <summary>
	/// Flags allows both values to be combined: AttemptAutoLogin | AttemptManualLogin gives 3 in
	/// the short backing type.
	/// </summary>
	[Flags]
	public enum LoginType : short
	{
		AttemptAutoLogin = 1,
		AttemptManualLogin = 2
	}

	public enum SortMethod
	{
		Alphanumeric = 0,
		Numeric = 1,
		Duration = 2,
		Date = 3
	}

	public enum SortOrder
	{
		/// <summary>
		/// Descending is 0, so an uninitialized SortOrder field means Descending rather than None.
		/// </summary>
		Descending = 0,
		Ascending = 1,
		None = 2
	}
	#endregion

	#region Delegates
	public delegate void ChatTextEventHandler(object sender, User userFrom, User userTo, Group group, string strText, UserIMStatus status);
	public delegate void CurrGroupChangedHandler(object sender, Group groupTo);
	public delegate void DownloadRequestHandler(object sender, Host hostSource, Group group, XmlDocument docRequest, OutgoingResponse resp);
	public delegate void FolderModifiedEventHandler(object sender, User userFrom, User userTo, Group group, XmlDocument docChanges);
	public delegate void GroupConnectionChangeEventHandler(object sender, Group group, bool fConnected);
	public delegate void GroupCreatedEventHandler(object sender, Group group);
	public delegate void GroupDeletedEventHandler(object sender, Group group);
	public delegate void HostOnlineStatusChangedEventHandler(object sender, Host host, Group group, bool fOnline);
	/// <summary>
	/// Unlike the other delegates here, this one takes no sender parameter.
	/// </summary>
	public delegate void OnLoginSucceededDelegate(User user, string email, bool accountCreated, bool autoLogin);
	public delegate void StreamFailureEventHandler(object sender, Host host, Group group, string strStatus);
	public delegate void UserLeaveGroupEventHandler(object sender, User user, Group group);
	public delegate void UserStatusChangedEventHandler(object sender, User user, Group group, bool fLogin);
	public delegate void XmlMessageEventHandler(object sender, User userFrom, User userTo, Group group, XmlDocument doc);
	#endregion
}
