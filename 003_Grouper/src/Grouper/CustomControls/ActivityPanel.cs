using System.Windows.Forms;

namespace Grouper.CustomControls
{
    /// <summary>
    /// An empty panel that sets up transparent, double-buffered user painting; it holds no content
    /// of its own.
    /// </summary>
    public class ActivityPanel : UIBaseControl
    {
		private System.ComponentModel.Container components = null;

		public ActivityPanel()
		{
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.UserMouse, true);
            // Unlike GTabControl, resizing does not force a full repaint.
            this.SetStyle(ControlStyles.ResizeRedraw, false);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
			
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}


        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // ActivityPanel
            // 
            components = new System.ComponentModel.Container();
        }
        #endregion

    }
}
