/*
 * Pairs a media type with a display name and image, and stacks a downloads panel above an uploads
 * panel with a movable horizontal splitter between them. When the splitter reports a move with the
 * rectangles above and below it, the handler resizes the two panels to fill them. On each resize
 * the splitter's allowed range is recomputed from the client height before the splitter is told
 * its container changed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
    //======================================================================================
    /// <summary>
    /// Wraps a media type together with its display name and image.
    /// </summary>
    public class MediaTypeWrapper
    {
        public string                       name;
        public Grouper.Sharing.MediaType    mediaType;
        public Image                          image;

        public MediaTypeWrapper(string n , Grouper.Sharing.MediaType t , Image i)
        {
            name = n; mediaType = t; image = i;
        }

        /// <summary>
        /// Returns only the display name, so anything that shows this object as text shows the
        /// name.
        /// </summary>
        public override String ToString()   {   return name;    }
    }

    //======================================================================================
    /// <summary>
    /// Shows the download and upload panels separated by a movable splitter.
    /// </summary>
    public class TransferPanel : System.Windows.Forms.UserControl
    {
        private HSplitter       hSplitter       ;
        private UPanel uPanel;
        private DPanel dPanel;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        //===================================================================================
        public TransferPanel()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Only the download panel is exposed; the upload panel stays private.
        /// </summary>
        public DPanel Downloads { get { return dPanel; } }


        /// <summary>
        /// Passes straight through to the splitter's position; the panels are resized only in
        /// OnSplitterMoved.
        /// </summary>
        public int Split { get { return hSplitter.Split; } set { hSplitter.Split = value;} } 

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Owned components are released only on an explicit Dispose, not from the finalizer.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        //==================================================================================
        private void OnSplitterMoved(object sender, Rectangle above , Rectangle below)
        {    
            // The area above the splitter goes to downloads and the area below to uploads,
            // matching the designer layout.
            dPanel.SetBounds(above.Left, above.Y, above.Width, above.Height);
            uPanel.SetBounds(below.Left, below.Y, below.Width, below.Height);
        }

        //==================================================================================
        protected override void OnResize(EventArgs e)
        {
            base.OnResize (e);

            // Replaces the designer limits of 160 and 2000 and keeps 128 pixels above and 136
            // below; at the default 451-pixel height the split ranges from 128 to 315.
            hSplitter.Ymin = 128;
            hSplitter.Ymax = this.ClientRectangle.Height - 136;
            // Called after the new limits are set so the splitter sees them.
            hSplitter.ContainerResized();
        }

        #region Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent() {
            this.hSplitter = new Grouper.CustomControls.HSplitter();
            this.uPanel = new Grouper.CustomControls.UPanel();
            this.dPanel = new Grouper.CustomControls.DPanel();
            this.SuspendLayout();
            // 
            // hSplitter
            // 
            this.hSplitter.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.hSplitter.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.hSplitter.Location = new System.Drawing.Point(0, 274);
            this.hSplitter.Name = "hSplitter";
            this.hSplitter.ResID = "GrabH2.png";
            this.hSplitter.Size = new System.Drawing.Size(692, 9);
            this.hSplitter.Split = 274;
            this.hSplitter.TabIndex = 1;
            this.hSplitter.Ymax = 2000;
            this.hSplitter.Ymin = 160;
            this.hSplitter.OnHSplitMove += new Grouper.CustomControls.HSplitter.OnHSplitMoved(this.OnSplitterMoved);
            // 
            // uPanel
            // 
            this.uPanel.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.uPanel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.uPanel.Location = new System.Drawing.Point(0, 282);
            this.uPanel.Name = "uPanel";
            this.uPanel.Size = new System.Drawing.Size(692, 169);
            this.uPanel.TabIndex = 3;
            this.uPanel.Text = "Uploads";
            // 
            // dPanel
            // 
            this.dPanel.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.dPanel.Location = new System.Drawing.Point(0, 0);
            this.dPanel.Name = "dPanel";
            this.dPanel.Size = new System.Drawing.Size(692, 272);
            this.dPanel.TabIndex = 4;
            this.dPanel.Text = "Downloads";
            // 
            // TransferPanel
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte) (116)), ((System.Byte) (116)), ((System.Byte) (116)));
            this.Controls.Add(this.dPanel);
            this.Controls.Add(this.uPanel);
            this.Controls.Add(this.hSplitter);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "TransferPanel";
            this.Size = new System.Drawing.Size(692, 451);
            this.ResumeLayout(false);

        }
        #endregion


    }
}
