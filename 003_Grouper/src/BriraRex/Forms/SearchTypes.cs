namespace BriraRex.Forms
{
	public enum SearchTypes
	{
		Pictures,
		Music,
		Videos,
		URL,
		Documents,
		/// <summary>
		/// Default is the last value of the enum.
		/// </summary>
		Default
	}	// enum SearchTypes



}	// namespace BriraRex.Forms
