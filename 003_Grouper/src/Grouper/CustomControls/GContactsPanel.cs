using System.ComponentModel;
using System.Windows.Forms;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Panel for contacts; its only setup is the shared light stripe background colour.
	/// </summary>
	public class GContactsPanel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		public GContactsPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Set after InitializeComponent so the palette colour replaces any designer default.
			this.BackColor = UIPalette.Singleton.kLIGHT_STRIPE;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
