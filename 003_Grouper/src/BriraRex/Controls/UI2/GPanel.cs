using System.ComponentModel;
using System.Windows.Forms;


namespace BriraRex.Controls.UI2
{
    /// <summary>
    /// Summary description for GPanel.
    /// </summary>
    public class GPanel : Panel
    {
        const int WM_HSCROLL = 276;
        const int WM_VSCROLL = 277;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;


        public GPanel()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
    
       

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Repaints right after each scroll message so contents do not smear while dragging the
        /// scrollbar.
        /// </summary>
        override protected void WndProc(ref Message m)
        {
            // Base handling runs first so the new scroll position is in place before Update
            // paints.
            base.WndProc(ref m);

            if ( m.Msg == WM_HSCROLL ||
                m.Msg == WM_VSCROLL )
            {
                Update();
            }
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
