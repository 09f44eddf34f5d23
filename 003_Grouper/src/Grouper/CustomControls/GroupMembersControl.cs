/*
 * Wraps a GlogViewer that fills the control and hands it a group. It forwards entry commands such
 * as new thread, delete, reply and modify to the viewer. Delete, reply and modify are forwarded
 * only when the viewer has a selected entry. Both selection properties read the viewer's
 * SelectedItem.
 */
using System.Drawing;
using System.Windows.Forms;

using BriraRex.Forms;
using BriraRex.Glog;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GroupMembersControl.
	/// </summary>
	public class GroupMembersControl : UIBaseControl
	{
		public Grouper.CustomControls.GlogViewer glogViewer;
		protected BriraRex.Browsing.GroupMembers folder;
		protected Grouper.Network.Group group;

		public GlogItem SelectedItem{
			get{
				return glogViewer.SelectedItem;
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GroupMembersControl()
		{
			// Marking the control selectable lets it take focus itself.
			SetStyle(ControlStyles.Selectable, true);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		public GlogItem SelectedGlogItem{
			get{
				return glogViewer.SelectedItem;
			}
		}

		#region glog item delegate functions
		public void SetGroup(Network.Group g){
			// A repeated call with the same group reference returns early, so the viewer is not
			// reset.
			if(g == group){
				return;
			}

			group = g;

			glogViewer.Group = group;
		}

		/// <summary>
		/// Unlike the other commands, this one is forwarded whether or not an entry is selected.
		/// </summary>
		public void FireNewGlogThreadCreated(GlogItem gi){
			glogViewer.FireNewThreadCreated(gi);
		}

		/// <summary>
		/// With nothing selected in the viewer the command is dropped.
		/// </summary>
		public void FireDeleteGlogEntry(){
			if(glogViewer.SelectedItem == null)
				return;
			
			glogViewer.FireDeleteEntry();
		}

		public void FireReplyGlogEntry(GlogItem gi){
			if(glogViewer.SelectedItem == null)
				return;
			
			glogViewer.FireReplyEntry(gi);
		}

		public void FireModifyGlogEntry(GlogItem gi){
			if(glogViewer.SelectedItem == null)
				return;

			glogViewer.FireModifyEntry(gi);
		}
		#endregion

		/// <summary>
		/// Fills only the invalidated area with white, using SourceCopy so existing pixels are
		/// overwritten rather than blended. Empty clip areas are skipped, and painting errors are
		/// swallowed. base.OnPaint is not called, so Paint handlers attached to this control are
		/// not raised.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			try{
				if(e.ClipRectangle.Width > 0 && e.ClipRectangle.Height > 0){
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);
				}
			}
			catch{}
		}		

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.glogViewer = new Grouper.CustomControls.GlogViewer();
			this.SuspendLayout();
			// 
			// glogViewer
			// 
			this.glogViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.glogViewer.Group = null;
			this.glogViewer.Location = new System.Drawing.Point(0, 0);
			this.glogViewer.Name = "glogViewer";
			this.glogViewer.Size = new System.Drawing.Size(600, 376);
			this.glogViewer.TabIndex = 0;
			// 
			// GroupMembersControl
			// 
			this.Controls.Add(this.glogViewer);
			this.Name = "GroupMembersControl";
			this.Size = new System.Drawing.Size(600, 376);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
