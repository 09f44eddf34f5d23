/*
 * Designer support that lets any control, or any control managed by another designer, be parented
 * inside the panel at design time.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Grouper.CustomControls
{
	public class RoundPanelDesigner : ParentControlDesigner
	{
		public override bool CanParent(Control c)
		{
			return true;
		}
		public override bool CanParent(System.Windows.Forms.Design.ControlDesigner cd)
		{
			return true;
		}

	} // end class RoundPanelDesigner
} // end namespace Grouper.CustomControls
