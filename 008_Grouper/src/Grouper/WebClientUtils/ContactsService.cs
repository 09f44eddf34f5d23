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
	}
}
