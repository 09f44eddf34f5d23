/*
 * Shows a confirmation dialog for leaving a group, with an editable reason. The constructor stores
 * the user and group, builds the controls, then fills in the message with the group name and
 * relabels the OK button. When the dialog closes with any result but Cancel, OnClosing sends the
 * leave request with the stored password hash and the reason text. SUCCESS or NOT_FOUND shows a
 * status tip; any other code shows nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.Network;
using Grouper.Sharing;
using UsersService = Grouper.Network.UsersService;

using Grouper.CustomControls;
using BriraRex.Controls.UI2;
using BriraRex.Core;

namespace BriraRex.Wizards{
	public class LeaveGroupControl : GButtonDialog {
		private System.Windows.Forms.Label label8;
		private Grouper.CustomControls.BitmapPanel bitmapPanel1;
		private Grouper.CustomControls.GrouperBox grouperBox2;
		private System.Windows.Forms.TextBox _tboxReason;
		private System.Windows.Forms.Label label1;
		private BriraRex.Controls.UI2.TextValidator textValidator1;
		private Grouper.CustomControls.GrouperBox grouperBox1;

		private Grouper.Network.User _user;
		private IContainer components;
		private Grouper.Network.Group _group;

		public LeaveGroupControl(Grouper.Network.User user, Grouper.Network.Group group){
			_user = user;
			_group = group;

			App.FixFPU();

			// The controls are created here, so label8 can only be filled in after this call.
			InitializeComponent();

			Resizable = false;

			label8.Text = "Are you sure you want to leave the group, " + _group.Name + 
				"?\r\n\r\nIf you leave a group you will not have access to other members' files nor will they have access to your files.\r\n" +
				"Click on 'Leave' to leave now.";

			EnableOK("&Leave");
		}
		
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e){
			// The base class runs first so that a cancel it sets is honoured by the check below.
			base.OnClosing (e);

			if (e.Cancel) return;
			if (DialogResult == DialogResult.Cancel) return;

			// ERROR is only a placeholder; the next statement always replaces it.
			UsersService.GroupOpResCode retCode = UsersService.GroupOpResCode.ERROR;

			// The call is synchronous, so the dialog stays open until the leave request returns.
			retCode = App.AppInstance.ConnManager.LeaveGroup(_group, _user, 
				App.AppInstance.HostSettings.PasswordHash, Reason);
	
			// NOT_FOUND is reported to the user exactly like SUCCESS.
			if (retCode == UsersService.GroupOpResCode.SUCCESS || 
				retCode == UsersService.GroupOpResCode.NOT_FOUND)
			{
				App.StatusText("You have left the Group, " + _group.Name + ".", PopupFlags.SmartTip);
			}
		}

		/// <summary>
		/// Reads the text box live; it starts with preset text and is capped at 300 characters by
		/// MaxLength.
		/// </summary>
		public string Reason {
			get {
				return this._tboxReason.Text;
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
			this.grouperBox1.ForeColor = System.Drawing.Color.Black;
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(445, 141);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Confirm Leaving Group";
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.Transparent;
			this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label8.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label8.ForeColor = System.Drawing.Color.Black;
			this.label8.Location = new System.Drawing.Point(125, 22);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(308, 107);
			this.label8.TabIndex = 1;
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			this.bitmapPanel1.Size = new System.Drawing.Size(113, 107);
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
			this.grouperBox2.ForeColor = System.Drawing.Color.Black;
			this.grouperBox2.Location = new System.Drawing.Point(12, 153);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(445, 169);
			this.grouperBox2.TabIndex = 1;
			this.grouperBox2.Text = "Leaving Group Reason";
			// 
			// _tboxReason
			// 
			this._tboxReason.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._tboxReason.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tboxReason.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._tboxReason.ForeColor = System.Drawing.Color.Black;
			this._tboxReason.HideSelection = false;
			this._tboxReason.Location = new System.Drawing.Point(12, 64);
			this._tboxReason.MaxLength = 300;
			this._tboxReason.Multiline = true;
			this._tboxReason.Name = "_tboxReason";
			this._tboxReason.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._tboxReason.Size = new System.Drawing.Size(421, 93);
			this._tboxReason.TabIndex = 1;
			this._tboxReason.Text = "I have decided to leave your group. Peace";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(12, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(421, 42);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Enter the reason you are leaving this Group. An email message will be sent to the Group creator with this text.";
			// 
			// textValidator1
			// 
			this.textValidator1.Validatee = this._tboxReason;
			// 
			// LeaveGroupControl
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(469, 370);
			this.Controls.Add(this.grouperBox2);
			this.Controls.Add(this.grouperBox1);
			this.MinimumSize = new System.Drawing.Size(472, 381);
			this.Name = "LeaveGroupControl";
			this.Text = "Leave Group";
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.Controls.SetChildIndex(this.grouperBox2, 0);
			this.grouperBox1.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
