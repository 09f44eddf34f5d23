namespace BriraRex.Wizards
{
	/// <summary>
	/// Summary description for VideoSearch.
	/// </summary>
	public enum VideoSearch
	{
		/// <summary>
		/// The choices offered when searching for videos to share.
		/// </summary>
		RecentlyShared,
		All,
		File
	}
}
