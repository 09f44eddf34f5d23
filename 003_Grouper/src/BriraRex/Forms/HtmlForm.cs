/*
 * A button dialog whose body is a GHtml control filling the client area. Content comes from
 * SetHtml or Navigate, and the page title becomes the window caption.
 */
namespace BriraRex.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using BriraRex.Core;
    using Grouper.CustomControls.GHTML;
    using Grouper.CustomControls;

    public class HtmlForm : GButtonDialog
    {
        private string _strPendingHtml = null;
        private Grouper.CustomControls.GHTML.GHtml gHtml1;

        public HtmlForm()
        {
            InitializeComponent();

            EnableButton(Buttons.Right, "&Quit", DialogResult.Cancel);
        }

        public void SetHtml(string strHtml)
        {
            // Until the form is visible and created, the HTML is parked in _strPendingHtml for
            // OnVisibleChanged to apply; only the latest such call survives.
            if ( Visible == false || Created == false )
            {
                _strPendingHtml = strHtml;
                return;
            }

            gHtml1.SetHtml(strHtml);
        }

        public void Navigate(string strURL)
        {
            gHtml1.Navigate(strURL);
        }

        /// <summary>
        /// Relabels the right button while keeping its Cancel result, replacing the "&amp;Quit" set
        /// by the constructor.
        /// </summary>
        public void SetButtonText(string str)
        {
            EnableButton(Buttons.Right, str, DialogResult.Cancel);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged (e);

            if ( _strPendingHtml == null )
                return;

            SetHtml(_strPendingHtml);
            // Cleared after applying so a later visibility change does not re-send the same HTML.
            _strPendingHtml = null;
        }

        #region Windows Form Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.gHtml1 = new Grouper.CustomControls.GHTML.GHtml();
            this.SuspendLayout();
            // 
            // gHtml1
            // 
            this.gHtml1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gHtml1.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.gHtml1.HideControls = true;
            this.gHtml1.Location = new System.Drawing.Point(10, 10);
            this.gHtml1.Name = "gHtml1";
            this.gHtml1.Size = new System.Drawing.Size(448, 304);
            this.gHtml1.TabIndex = 258;
            this.gHtml1.TitleChanged += new AxSHDocVw.DWebBrowserEvents2_TitleChangeEventHandler(this.gHtml1_TitleChanged);
            // 
            // HtmlForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(468, 360);
            this.Controls.Add(this.gHtml1);
            this.Name = "HtmlForm";
            this.Controls.SetChildIndex(this.gHtml1, 0);
            this.ResumeLayout(false);

        }

        #endregion
        private void gHtml1_TitleChanged(object sender, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e)
        {
            this.Text = e.text;
        }
    }
}
