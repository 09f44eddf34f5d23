/*
 * Declares an empty Options class with only a default constructor.
 */
namespace BriraRex.Forms
{
	public class Options
	{
		public Options()
		{
		}
	}
}
