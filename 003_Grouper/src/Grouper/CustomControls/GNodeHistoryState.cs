/*
 * Empty base type that node history snapshots extend.
 */
namespace Grouper.CustomControls
{
	public class GNodeHistoryState
	{
		public GNodeHistoryState()
		{
		}
	}
}
