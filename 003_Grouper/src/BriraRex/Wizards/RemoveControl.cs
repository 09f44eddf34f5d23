/*
 * Shows a confirmation dialog for removing one or more users from a group, with an editable
 * reason. The constructor joins the users' nicknames into the message and relabels the OK button.
 * When the dialog closes with any result but Cancel, OnClosing sends the removal request for the
 * stored users, with the password hash and the reason. SUCCESS shows a status tip worded for one
 * or several members. NOT_A_LEADER shows a message box, and any other code shows nothing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper;
using Grouper.CustomControls;
using Grouper.Sharing;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;
using BriraRex.Core;
using BriraRex.Browsing;
using BriraRex.Controls;
using BriraRex.Controls.UI2;


namespace BriraRex.Wizards	{
	public class RemoveControl : GButtonDialog	{
		private System.Windows.Forms.Label label8;
		private Grouper.CustomControls.BitmapPanel bitmapPanel1;
		private Grouper.CustomControls.GrouperBox grouperBox2;
		private System.Windows.Forms.TextBox _tboxReason;
		private System.Windows.Forms.Label label1;
		private BriraRex.Controls.UI2.TextValidator textValidator1;
		private Grouper.CustomControls.GrouperBox grouperBox1;

		private Grouper.Network.User _user;
		private Group _group;
		private IContainer components;

		/// <summary>
		/// Holds the users passed to the constructor, so that the removal request in OnClosing acts
		/// on the same users as the message.
		/// </summary>
		private ICollection _arUsers;
		public RemoveControl(Grouper.Network.User user, Group group, ICollection arUsers) {
			_user = user;
			_group = group;

			App.FixFPU();

			InitializeComponent();

			// In design mode the constructor stops here, leaving _arUsers unset and the message
			// empty.
			if (DesignMode) return;

			Resizable = false;

			_arUsers = arUsers;

			// The loop runs Count times and advances the enumerator once per pass, so the
			// collection must not change while the message is built.
			IEnumerator enumer = arUsers.GetEnumerator();
			System.Text.StringBuilder strUsers = new System.Text.StringBuilder();
			for (int ndx = 0; ndx < arUsers.Count; ndx++) {
				enumer.MoveNext();

				// Every element must be a User; any other type makes this cast throw
				// InvalidCastException.
				Grouper.Network.User tUser = (Grouper.Network.User) enumer.Current;
				string strNickname = tUser.Nickname;

				// The separator goes before each name except the first: users A, B and C give "A,
				// B, C", and an empty collection gives an empty string.
				if (ndx == 0)
					strUsers.Append(strNickname);
				else
					strUsers.Append(", " + strNickname);
			}

			label8.Text = "Are you sure you want to permanently remove " + strUsers + " from the group, " + _group.Name + 
				"?\r\n\r\nRemoved members will not be able to access group shared files or to share files with the group." +
				" Click on 'Remove' to remove now.";

			EnableOK("&Remove");
		}
		
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)	{
			base.OnClosing (e);

			if (e.Cancel) 
				return;

			if (DialogResult == DialogResult.Cancel)
				return;

			UsersService.GroupOpResCode retCode = UsersService.GroupOpResCode.ERROR;

			retCode = App.AppInstance.ConnManager.RemoveMembers(	_group, _user, 
				App.AppInstance.HostSettings.PasswordHash, _arUsers, Reason);
	
			if (retCode == UsersService.GroupOpResCode.SUCCESS) {
				// A count of 2 or more gives "members"; 1 (or 0) gives "member".
				String strMember = (_arUsers.Count > 1) ? "members" : "member";

				App.StatusText(strMember + " removed from the group, " + _group.Name + ".",
					Grouper.Sharing.PopupFlags.SmartTip);
			}
			// Only one code comes back, so at most one of these two branches runs.
			if (retCode == UsersService.GroupOpResCode.NOT_A_LEADER)
				Grouper.CustomControls.EWM.MessageBox("You are no longer a leader of the Group, " + _group.Name + ".",
					"Can not Remove Users", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Returns the text box's current content, preset text included, capped at 300 characters.
		/// </summary>
		public string Reason {
			get {
				return _tboxReason.Text;
			}
		}
		#region Component Designer generated code		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()	{
			this.components = new System.ComponentModel.Container();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.label8 = new System.Windows.Forms.Label();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this._tboxReason = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textValidator1 = new BriraRex.Controls.UI2.TextValidator(this.components);
			this.grouperBox1.SuspendLayout();
			this.grouperBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.label8);
			this.grouperBox1.Controls.Add(this.bitmapPanel1);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(478, 126);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Warning";
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.Transparent;
			this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label8.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label8.ForeColor = System.Drawing.Color.Black;
			this.label8.Location = new System.Drawing.Point(112, 22);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(354, 92);
			this.label8.TabIndex = 1;
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel1.Location = new System.Drawing.Point(12, 22);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "Avatar100Mem05.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(100, 92);
			this.bitmapPanel1.TabIndex = 0;
			this.bitmapPanel1.Text = "";
			// 
			// grouperBox2
			// 
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this._tboxReason);
			this.grouperBox2.Controls.Add(this.label1);
			this.grouperBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.Location = new System.Drawing.Point(12, 138);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(478, 142);
			this.grouperBox2.TabIndex = 1;
			this.grouperBox2.Text = "Removal Reason";
			// 
			// _tboxReason
			// 
			this._tboxReason.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._tboxReason.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tboxReason.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._tboxReason.ForeColor = System.Drawing.Color.Black;
			this._tboxReason.HideSelection = false;
			this._tboxReason.Location = new System.Drawing.Point(12, 65);
			this._tboxReason.MaxLength = 300;
			this._tboxReason.Multiline = true;
			this._tboxReason.Name = "_tboxReason";
			this._tboxReason.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._tboxReason.Size = new System.Drawing.Size(454, 65);
			this._tboxReason.TabIndex = 1;
			this._tboxReason.Text = "I have removed you from my group. Peace";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(12, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(454, 43);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Enter reason for removing member(s) from your Group. An email message will be se" +
				"nt to each removed group member with this text.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textValidator1
			// 
			this.textValidator1.Validatee = this._tboxReason;
			// 
			// RemoveControl
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(502, 328);
			this.Controls.Add(this.grouperBox2);
			this.Controls.Add(this.grouperBox1);
			this.MinimumSize = new System.Drawing.Size(514, 360);
			this.Name = "RemoveControl";
			this.Text = "Remove Members";
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.Controls.SetChildIndex(this.grouperBox2, 0);
			this.grouperBox1.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
