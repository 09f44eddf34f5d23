/*
 * Splits the page into a GHtml pane on the left, 190 pixels wide, and a GlogViewer filling the
 * rest from x = 190, with both stretching vertically. As an ISearchBar it forwards a search
 * request to its OnStartSearch subscribers and offers the viewer's group name as the default text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;

using Grouper.Sharing;
using BriraRex.Core;
using BriraRex.Glog;
using BriraRex.Browsing;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.CustomControls.GHTML;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GroupHomePage.
	/// </summary>
	public class GroupHomePage : UIBaseControl, ISearchBar
	{
		private Grouper.CustomControls.GlogViewer glogViewer;

		private GHtml html;

		public GlogViewer GlogViewer{
			get{
				return glogViewer;
			}
		}

		public GHtml Html{
			get{
				return html;
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GroupHomePage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ){
				if(components != null){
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
			this.glogViewer = new Grouper.CustomControls.GlogViewer();
			this.html = new Grouper.CustomControls.GHTML.GHtml();
			this.SuspendLayout();
			// 
			// glogViewer
			// 
			this.glogViewer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.glogViewer.Group = null;
			this.glogViewer.Location = new System.Drawing.Point(190, 0);
			this.glogViewer.Name = "glogViewer";
			this.glogViewer.Size = new System.Drawing.Size(210, 400);
			this.glogViewer.TabIndex = 0;
			this.glogViewer.Text = "";
			// 
			// html
			// 
			this.html.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.html.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.html.HideControls = true;
			this.html.Location = new System.Drawing.Point(0, 0);
			this.html.Name = "html";
			this.html.Size = new System.Drawing.Size(190, 400);
			this.html.TabIndex = 1;
			// 
			// GroupHomePage
			// 
			this.Controls.Add(this.html);
			this.Controls.Add(this.glogViewer);
			this.Name = "GroupHomePage";
			this.Size = new System.Drawing.Size(400, 400);
			this.ResumeLayout(false);

		}
		#endregion

		#region Search Bar functions

		public delegate void OnStartSearchDelegate(string searchText);

		public event OnStartSearchDelegate OnStartSearch;

		/// <summary>
		/// Falls back to an empty string when the viewer has no group.
		/// </summary>
		public string DefaultSearchText{
			get{
				if(GlogViewer.Group != null)
					return GlogViewer.Group.Name;
				else
					return "";
			}
		}

		/// <summary>
		/// The media type is ignored. The event is raised only when someone has subscribed, so with
		/// no subscribers the call has no effect.
		/// </summary>
		public void StartSearch(string searchText, MediaType type) {
			if(OnStartSearch != null)
				OnStartSearch(searchText);
		}

		/// <summary>
		/// Empty, so stopping a search has no effect on this page.
		/// </summary>
		public void StopSearch() {
		}

		#endregion
	}
}
