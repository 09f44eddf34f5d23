/*
 * Billboard that lists invites and invite requests as controls inside an ActivityPanelHolder, with
 * its caption image drawn on the right because AlignLeft is false. The add methods wrap each info
 * object in a matching control, append it to the holder and show it at once. The remove methods
 * find the control again from its info and drop the first match, doing nothing when none is found.
 * Double-clicking the billboard runs the app's check-for-invites command.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Resources;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Billboard listing pending invitations and invite requests.
	/// </summary>
	public class InviteBillboard : BillBoardPanel
	{
		private ActivityPanelHolder holder;
		private System.ComponentModel.Container components = null;

		public InviteBillboard()
		{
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.holder = new ActivityPanelHolder();
			this.SuspendLayout();
			// 
			// holder
			// 
			this.holder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.holder.ArrowLength = 32;
			this.holder.ArrowsColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(21)), ((System.Byte)(74)));
			this.holder.ArrowsColorHover = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.holder.BackColor = System.Drawing.Color.Transparent;
			this.holder.Location = new System.Drawing.Point(4, 27);
			this.holder.Margin = 8;
			this.holder.Name = "holder";
			this.holder.Size = new System.Drawing.Size(282, 239);
			this.holder.TabIndex = 0;
			// 
			// InviteBillboard
			// 
			this.AlignLeft = false;
			this.Controls.Add(this.holder);
			this.FrameID = "TextBox.png";
			this.Name = "InviteBillboard";
			this.PictureID = "LframeTextIN.png";
			this.Size = new System.Drawing.Size(290, 270);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Methods
		public void AddInvite(BriraRex.Core.InvitesManager im, InviteInfo inviteInfo)
		{
			InvitationControl invitationControl =  new InvitationControl(im, inviteInfo);
			holder.AddControl(invitationControl);
			// The new control is last, so its index is the count minus one; with two controls
			// already held, the count becomes 3 and panel 2 is shown.
			holder.ShowPanel(holder.ManagedControlsCount - 1);
		}

		public void AddInviteRequest(BriraRex.Core.InvitesManager im, BriraRex.Core.InviteRequestInfo requestInfo)
		{
			Control control;
			// The web subtype is tested first so a WebInviteRequestInfo gets its own control; any
			// other request info gets an InviteRequestControl.
			if (requestInfo is WebInviteRequestInfo)
				control =  new WebInviteRequestControl(im, (WebInviteRequestInfo)requestInfo);
			else
				control =  new InviteRequestControl(im, requestInfo);

			holder.AddControl(control);
			holder.ShowPanel(holder.ManagedControlsCount - 1);
		}

		public void RemoveInvite(InviteInfo inviteInfo)
		{
			Control invitationControlToRemove = null;

			// Invites match by Id, so a different InviteInfo object with the same Id still finds
			// the control; only the first match is taken, and removal waits until the loop has
			// ended so the collection is not changed while it is enumerated.
			foreach (Control control in holder.ManagedControls)
			{
				if (control is InvitationControl && ((InvitationControl)control).InviteInfo.Id == inviteInfo.Id)
				{
					invitationControlToRemove = control;
					break;
				}
			}

			if (invitationControlToRemove != null)
				holder.RemoveControl(invitationControlToRemove);
		}

		public void RemoveInviteRequest(BriraRex.Core.InviteRequestInfo requestInfo)
		{
			Control requestControlToRemove = null;

			foreach (Control control in holder.ManagedControls)
			{
				// Requests match by reference to the same RequestInfo object rather than by Id,
				// and only InviteRequestControl instances are considered.
				if (control is InviteRequestControl && ((InviteRequestControl)control).RequestInfo == requestInfo)
				{
					requestControlToRemove = control;
					break;
				}
			}

			if (requestControlToRemove != null)
				holder.RemoveControl(requestControlToRemove);
		}

		public int InvitesShowing()
		{
			// Counts every managed control, invite requests as well as invites.
			return holder.ManagedControls.Count;
		}
		#endregion	

		#region Overrides
		protected override void OnDoubleClick(System.EventArgs e)
		{
			base.OnDoubleClick (e);

			App.AppInstance.Commands.CheckForInvitesCommand();
		}
		#endregion
	}
}
