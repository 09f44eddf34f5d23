using System.Windows.Forms;
using BriraRex.Events;
using Priteren.Sharing;

namespace Priteren.CustomControls
{
	/// <summary>
	/// Node with no behaviour beyond GNode's defaults.
	/// </summary>
	public class GDummy : GNode
	{
		public GDummy()
		{
		}
	}
}
