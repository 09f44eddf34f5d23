/*
 * Design-time support for CollapsingPanel that draws a dashed dark outline over the control so its
 * bounds show in the form designer.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Grouper.CustomControls
{
	public class CollapsingPanelDesigner : ControlDesigner
	{
		private CollapsingPanel control;

		public CollapsingPanelDesigner()
		{
			borderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			control = (CollapsingPanel)this.Control;
		}

		Pen borderPen = new Pen(Color.FromKnownColor(KnownColor.ControlDarkDark));

		protected override void OnPaintAdornments(PaintEventArgs pe)
		{
			base.OnPaintAdornments(pe);
			// Subtracting 2 from the width and height keeps the right and bottom edges of the
			// one-pixel pen inside the control.
			pe.Graphics.DrawRectangle(borderPen, 0, 0, control.Width - 2, control.Height - 2);
		}
	}
}
