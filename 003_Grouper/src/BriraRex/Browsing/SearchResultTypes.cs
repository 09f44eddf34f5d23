/*
 * Defines four named integer values, 0 to 3, for kinds of search result.
 */
namespace BriraRex.Browsing	{
	public enum SearchResultTypes	{
		Browse = 0,
		RandomListen = 1,
		Listen = 2,
		Download = 3
	}
}
