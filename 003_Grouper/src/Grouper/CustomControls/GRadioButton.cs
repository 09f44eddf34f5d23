using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GRadioButton.
	/// </summary>
	public class GRadioButton : System.Windows.Forms.RadioButton
	{
		#region Designer
	
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion
		public GRadioButton()
		{
			InitializeComponent();
		}
		private void InitializeComponent()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The hint must be set before the base paint draws the text, or the default rendering
			// applies.
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;       
			base.OnPaint (e);
		}
	}
}
