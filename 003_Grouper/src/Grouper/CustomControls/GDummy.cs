/*
 * A GNode subclass that adds no members or behavior of its own.
 */
using System.Windows.Forms;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public class GDummy : GNode
	{
		public GDummy()
		{
		}
	}
}
