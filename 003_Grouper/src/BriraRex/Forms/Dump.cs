/*
 * Shows read-only network diagnostics text built from the connection manager's dump and the bridge
 * and callback logs, and lets the user copy it, refresh it or send it as feedback. The three
 * base-dialog buttons return Ignore, Retry and OK. OnClosing cancels the close for Ignore and
 * Retry, so the dialog stays open while it copies or rebuilds the text. OnLoad subscribes to seven
 * app events whose handlers all call RefreshDump, and OnClosing removes them once a close goes
 * through.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using BriraRex.Core;

namespace BriraRex.Forms
{
	public class Dump : GButtonDialog
	{
		private System.Windows.Forms.TextBox _tbDump;
		private Grouper.CustomControls.BitmapButton _btnSend;

		#region Constructors

		public Dump()
		{
			Core.App.FixFPU();

			InitializeComponent();

			if (this.DesignMode)
				return;

			RefreshDump();
			
			// OnClosing reads each button's DialogResult: Ignore copies, Retry refreshes, and OK
			// closes. Refresh is the AcceptButton, so pressing Enter rebuilds the dump rather than
			// closing.
			EnableButton(Buttons.Left, "Copy", DialogResult.Ignore);
			this.AcceptButton = EnableButton(Buttons.Middle, "&Refresh", DialogResult.Retry);
			EnableButton(Buttons.Right, "&Close", DialogResult.OK);
		}

		/// <summary>
		/// Builds the full text in a StringBuilder and assigns it in one step, with sections split
		/// by two CRLF pairs: the connection manager dump first, then the bridge log, then the
		/// callback log. If AppInstance or ConnManager is null the method does nothing, and the box
		/// keeps its previous text.
		/// </summary>
		private void RefreshDump()
		{
			if (App.AppInstance != null &&
				App.AppInstance.ConnManager != null)
			{
				_tbDump.Clear();
				System.Text.StringBuilder txt = new System.Text.StringBuilder();
				App.AppInstance.ConnManager.ConnectionManager.Dump(txt);
				// The as cast yields null when BridgeLogger is some other type, which drops the
				// bridge section instead of throwing.
				Grouper.Network.BridgeLogger bridgeLog = App.AppInstance.BridgeLogger as Grouper.Network.BridgeLogger;
				if (bridgeLog != null)
				{
					txt.Append("\r\n\r\n");
					txt.Append(bridgeLog.Log);
				}

				if (App.AppInstance.CallbackLogger != null)
				{
					txt.Append("\r\n\r\n");
					txt.Append(App.AppInstance.CallbackLogger.Log);
				}
				_tbDump.Text = txt.ToString();
			}

		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._tbDump = new System.Windows.Forms.TextBox();
			this._btnSend = new Grouper.CustomControls.BitmapButton();
			this.SuspendLayout();
			// 
			// _tbDump
			// 
			this._tbDump.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._tbDump.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this._tbDump.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._tbDump.Font = new System.Drawing.Font("Lucida Console", 9.33F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._tbDump.Location = new System.Drawing.Point(-1, -1);
			this._tbDump.Multiline = true;
			this._tbDump.Name = "_tbDump";
			this._tbDump.ReadOnly = true;
			this._tbDump.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this._tbDump.Size = new System.Drawing.Size(502, 393);
			this._tbDump.TabIndex = 1;
			this._tbDump.Text = "";
			// 
			// _btnSend
			// 
			this._btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._btnSend.BackColor = System.Drawing.Color.Transparent;
			this._btnSend.CapInset = 2;
			this._btnSend.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._btnSend.ForceDown = false;
			this._btnSend.ForeColor = System.Drawing.Color.Black;
			this._btnSend.Location = new System.Drawing.Point(10, 392);
			this._btnSend.Name = "_btnSend";
			this._btnSend.Size = new System.Drawing.Size(147, 28);
			this._btnSend.TabIndex = 3;
			this._btnSend.Text = "&Send To Grouper...";
			this._btnSend.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this._btnSend.UserClicked += new System.EventHandler(this._btnSend_Click);
			// 
			// Dump
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(500, 432);
			this.Controls.Add(this._tbDump);
			this.Controls.Add(this._btnSend);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "Dump";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Network Diagnostics";
			this.Controls.SetChildIndex(this._btnSend, 0);
			this.Controls.SetChildIndex(this._tbDump, 0);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		private void _btnSend_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show(this,
				"This will send this diagnostic information to the Grouper team to help track down problems.\n\nAre you sure you want to do this?",
				"Send Diagnostics to Grouper",
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question);
			if (result == DialogResult.Yes)
			{
				try
				{
					// A null CurrentUser or ConnManager throws here, and the empty catch turns
					// that into the same error message as a false result.
					User user = Core.App.AppInstance.CurrentUser;
					if (Core.App.AppInstance.ConnManager.NewFeedback(
						user.ID,
						Core.App.AppInstance.CurrentEmail,
						user.FirstName + " " + user.LastName,
						"Network Dump",
						_tbDump.Text,
						TargetMailBin.ClientErrors))
					{
						MessageBox.Show(this,
							"The diagnostic information has been sent.\n\nThank you.",
							"Send Successful",
							MessageBoxButtons.OK, 
							MessageBoxIcon.Information);
						// Returning skips the failure message below, which is reached after a
						// false NewFeedback result or any exception.
						return;
					}
				}
				catch
				{
				}
				MessageBox.Show(this,
					"Unable to send diagnostic information to Grouper.\n\nPlease try again later.",
					"Send Error",
					MessageBoxButtons.OK, 
					MessageBoxIcon.Warning);
			}
		}


		#region OnLoad()/OnClosing()

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Once loaded, begin listening for events...
			App.AppInstance.GroupConnectionChangeEvent += new GroupConnectionChangeEventHandler(AppInstance_GroupConnectionChangeEvent);
			App.AppInstance.HostOnlineStatusChangedEvent += new HostOnlineStatusChangedEventHandler(AppInstance_HostOnlineStatusChangedEvent);
			App.AppInstance.UserLeaveGroupEvent += new UserLeaveGroupEventHandler(AppInstance_UserLeaveGroupEvent);
			App.AppInstance.UserStatusChangedEvent += new UserStatusChangedEventHandler(AppInstance_UserStatusChangedEvent);
			App.AppInstance.GroupCreatedEvent += new GroupCreatedEventHandler(AppInstance_GroupCreatedEvent);
			App.AppInstance.GroupDeletedEvent += new GroupDeletedEventHandler(AppInstance_GroupDeletedEvent);
			App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);

		}
		
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);

			if (e.Cancel)
				return;

			// Copy keeps the dialog open, selects all text for the clipboard copy, then restores
			// the old selection; a selection starting at 10 with length 5 is back at 10 and 5
			// afterwards.
			if (DialogResult == DialogResult.Ignore)
			{
				e.Cancel = true;
				_tbDump.SuspendLayout();
				int start = _tbDump.SelectionStart;
				int len = _tbDump.SelectionLength;
				_tbDump.SelectAll();
				_tbDump.Copy();
				_tbDump.Select(start, len);
				_tbDump.ResumeLayout();
				return;
			}

			if (DialogResult == DialogResult.Retry)
			{
				// Retry also cancels the close, so the text is rebuilt while the dialog stays
				// open.
				e.Cancel = true;
				RefreshDump();
				return;
			}
			
			// Remove all event processing...
			App.AppInstance.GroupConnectionChangeEvent -= new GroupConnectionChangeEventHandler(AppInstance_GroupConnectionChangeEvent);
			// Each removal builds a new delegate, which still matches the one added in OnLoad
			// because delegates compare by target and method.
			App.AppInstance.HostOnlineStatusChangedEvent -= new HostOnlineStatusChangedEventHandler(AppInstance_HostOnlineStatusChangedEvent);
			App.AppInstance.UserLeaveGroupEvent -= new UserLeaveGroupEventHandler(AppInstance_UserLeaveGroupEvent);
			App.AppInstance.UserStatusChangedEvent -= new UserStatusChangedEventHandler(AppInstance_UserStatusChangedEvent);
			App.AppInstance.GroupCreatedEvent -= new GroupCreatedEventHandler(AppInstance_GroupCreatedEvent);
			App.AppInstance.GroupDeletedEvent -= new GroupDeletedEventHandler(AppInstance_GroupDeletedEvent);
			App.AppInstance.LocalUserLoginEvent -= new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);

		}

		#endregion

		/// <summary>
		/// Each event handler ignores its arguments and rebuilds the whole dump.
		/// </summary>
		private void AppInstance_GroupConnectionChangeEvent(object sender, Grouper.Network.Group group, bool fConnected)
		{
			RefreshDump();
		}

		private void AppInstance_HostOnlineStatusChangedEvent(object sender, Grouper.Network.Host host, Grouper.Network.Group group, bool fOnline)
		{
			RefreshDump();
		}

		private void AppInstance_UserLeaveGroupEvent(object sender, Grouper.Network.User user, Grouper.Network.Group group)
		{
			RefreshDump();
		}

		private void AppInstance_UserStatusChangedEvent(object sender, Grouper.Network.User user, Grouper.Network.Group group, bool fLogin)
		{
			RefreshDump();
		}

		private void AppInstance_GroupCreatedEvent(object sender, Grouper.Network.Group group)
		{
			RefreshDump();
		}

		private void AppInstance_GroupDeletedEvent(object sender, Grouper.Network.Group group)
		{
			RefreshDump();
		}

		private void AppInstance_LocalUserLoginEvent(object sender, Core.App.LocalUserLoginEventArgs args)
		{
			RefreshDump();
		}
	}
}
