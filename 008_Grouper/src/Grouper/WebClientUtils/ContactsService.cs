namespace Grouper.WebClientUtils
{
	/// <summary>
	/// Zero is Unknown, so a default value means no known source.
	/// </summary>
	public enum ContactsService
	{
		Unknown = 0,
		Outlook = 1,
		MsnMessenger = 2,
		YahooIM = 3,
		Gmail = 4,

		// The names the program's screens use for the same services.
		CONTACTS_NONE = Unknown,
		CONTACTS_OUTLOOK = Outlook,
		CONTACTS_MSN = MsnMessenger,
		CONTACTS_YAHOO = YahooIM,
		CONTACTS_GMAIL = Gmail,
		MsOutlook = Outlook,
		Msn = MsnMessenger,
		Hotmail = MsnMessenger,
		Yahoo = YahooIM,
	}
}
