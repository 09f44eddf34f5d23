/*
 * Main window that hosts a GMain panel filling its client area and handles custom window messages
 * sent to it from outside. WndProc handles an activate request by raising an open dialog, or by
 * logging in and showing the primary window. It reads strings passed as global atoms and hands
 * them to the server-message manager or the media importer. It also answers the registered
 * identification message, accepts UTF-16 text through WM_COPYDATA, and can turn one show request
 * into a hide. Keystrokes go to GMain's menu before normal command-key handling.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using System.Text;
using Win32NameSpace;

using BriraRex.Core ;

namespace Grouper.CustomControls
{
	public class GrouperMain: GDialog
	{
		#region message handling junk
		private const string UWM_ID = "UWM_IS_GROUPER_WND-9A9148DC-7171-4444-8E6D-9A5FF20D5F49";
		/// <summary>
		/// Registered once at type load; every process that registers the same string gets the same
		/// number, so other processes can use it to identify this window.
		/// </summary>
		private static readonly uint UWM_IS_GROUPER_WND = W32.RegisterWindowMessage(UWM_ID);
		/// <summary>
		/// Tag that COPYDATASTRUCT.dwData must carry for a WM_COPYDATA message to be handled here.
		/// </summary>
		private const int GROUPER_MSG_ID = 123456;
        #endregion

		public GMain gmain;
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// When true, the next WM_WINDOWPOSCHANGING that would show the window is turned into a
        /// hide, and the flag is cleared.
        /// </summary>
        public bool ignoreNextShow = false;

		public GrouperMain() : base()
		{
			InitializeComponent();

			if (this.NCM != null)
				this.NCM.ShowMinMax = true;  
			 
			this.DockPadding.All = 0 ;
				
			// For a co-branded user of this type, the title set in InitializeComponent is
			// replaced.
			if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
			{
				this.Text = "Grouper + Jalvetra";
			}			
		}
        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// we set PrimaryWindow to null, because we don't want any auto-created windows
				// Forms to try to use the method OnFormClosed of GrouperApp, because it won't 
				// work when you try to use Me.Close in a Hack with an event. 
				// so I catch the event when the Form is in Disposing State.
				if ( App.AppInstance != null)
					App.AppInstance.PrimaryWindow = null; 

				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        protected override void WndProc(ref Message m)
		{
            // Only runs the shutdown command; the message still passes through the checks below
            // and on to the base handler.
            if (m.Msg == 0x16 && (int)m.WParam != 0)
            {
                App.AppInstance.Commands.ShutDownCommand(false);
            }

			if (m.Msg == App.WM_GROUPER_ACTIVATE)
			{
                // While the app asks for activation messages to be ignored, they are swallowed
                // without reaching the base handler.
                if (App.AppInstance != null && App.AppInstance.IgnoreActivateMessage)
                    return;

                GDialog d = GDialog.GetCurrentThreadGDialog();
                if (d!=null)
                {
                    // do not restore from minimized state, unless dialog is open
                    if (d.Visible)
                    {
                        W32.BringWindowToTop(d.Handle);
                        W32.SetActiveWindow(d.Handle);
                        W32.SetForegroundWindow(d.Handle);
                        // Setting TopMost to true and then back to the saved value lifts the
                        // dialog above other windows without leaving it top-most.
                        bool top=d.TopMost;
                        d.TopMost=true;
                        d.TopMost=top;
                    }
                    // Any current dialog ends handling here, visible or not, so no login or
                    // primary-window show happens while one exists.
                    return;
                }
                else if (App.AppInstance!=null 
                         && App.AppInstance.Commands !=null
                         && App.AppInstance.CurrentUser==null)
                    App.AppInstance.Commands.LoginCommand(BriraRex.Core.LoginType.AttemptManualLogin);

                // show 
                if (App.AppInstance!=null 
                     && App.AppInstance.Commands !=null
                     && App.AppInstance.CurrentUser!=null)
                    App.AppInstance.Commands.ShowPrimaryWindowCommand(true);
                // Before this return, a manual login runs only when no user is current, and the
                // primary window is shown only if a user is current afterwards.
                return;
			
			}
			else if (m.Msg == BriraRex.Core.App.WM_GROUPER_FIREFOX_GURL)
			{

				StringBuilder b = new StringBuilder(256);
				// WParam carries a global atom whose name, up to 256 characters, is the text
				// passed in; the atom is deleted once it has been read so it does not stay in the
				// global table.
				uint res = W32.GlobalGetAtomName((ushort) m.WParam, b,  256);
				

				W32.GlobalDeleteAtom((ushort)m.WParam );

				BriraRex.Core.App.AppInstance.ServerMsgsManager.AddServerMsg(b.ToString() , Guid.NewGuid()); 
					
				if (BriraRex.Core.App.AppInstance!=null
					&& BriraRex.Core.App.AppInstance.Commands !=null)
					BriraRex.Core.App.AppInstance.Commands.ShowPrimaryWindowCommand(true);

				return ;

			}
			else if (m.Msg == BriraRex.Core.App.WM_GROUPER_AUTOPLAY)
			{

				StringBuilder b = new StringBuilder(256);
				uint res = W32.GlobalGetAtomName((ushort) m.WParam, b,  256);
				W32.GlobalDeleteAtom((ushort)m.WParam );

				// Same atom handling as above, with the string handed to the media importer.
				BriraRex.Core.App.AppInstance.Commands.RunMediaImporter(b.ToString());
				return;

			}
			else if (m.Msg == UWM_IS_GROUPER_WND)
			{
				// Replying with the message's own number lets a sender tell this window apart from
				// others.
				m.Result= new IntPtr((int)UWM_IS_GROUPER_WND);
				return;
			}
			else if (m.Msg == W32.WM_COPYDATA)
			{
				W32.COPYDATASTRUCT cds = new W32.COPYDATASTRUCT();
				cds = (W32.COPYDATASTRUCT) Marshal.PtrToStructure(m.LParam, typeof(W32.COPYDATASTRUCT));
				// Copy-data messages with any other tag go to the base handler unchanged.
				if (((IntPtr)cds.dwData).ToInt32()!=GROUPER_MSG_ID)
				{
					base.WndProc(ref m);
					return ;
				}					
				if (cds.cbData > 0)
				{
					byte[] bytes = new byte[cds.cbData];
					System.Runtime.InteropServices.Marshal.Copy(cds.lpData, bytes,0,cds.cbData); 
					
					// The bytes are read as UTF-16, so the sender must use that encoding; a cbData
					// of 6 gives three characters.
					string gurl = System.Text.Encoding.Unicode.GetString(bytes);
					BriraRex.Core.App.AppInstance.ServerMsgsManager.AddServerMsg(gurl , Guid.NewGuid()); 
				}					
				// A result of 1 tells the sender the data was accepted, even when the payload was
				// empty.
				m.Result = new IntPtr(1);							
				return;

			}
			else if(m.Msg == W32.WM_WINDOWPOSCHANGING && this.ignoreNextShow)
			{
				W32.WINDOWPOS wp = (W32.WINDOWPOS) Marshal.PtrToStructure(m.LParam, typeof(W32.WINDOWPOS));
				if((wp.flags & W32.SWP_SHOWWINDOW) != 0)
				{
					// Subtracting is safe because the bit was just checked to be set; the hide
					// flag is then added and the changed struct is written back before the base
					// handler sees it.
					wp.flags -= W32.SWP_SHOWWINDOW;
					wp.flags |= W32.SWP_HIDEWINDOW;
					Marshal.StructureToPtr(wp, m.LParam, false);
					this.ignoreNextShow = false;
					base.WndProc(ref m);
					// Visible is set to false to match the window that was just hidden.
					this.Visible = false;
					return ;
				}
			}

			base.WndProc (ref m);;
		}

		
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if(this.gmain != null && this.gmain.mainMenu!=null)
			{
				// A key the menu handles is consumed and not processed further.
				if (this.gmain.mainMenu.HandleKeyData(keyData))
					return true;
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gmain = new Grouper.CustomControls.GMain();
			this.SuspendLayout();
			// 
			// gmain
			// 
			this.gmain.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
			this.gmain.ClientMenu = null;
			this.gmain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gmain.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.gmain.Location = new System.Drawing.Point(0, 0);
			this.gmain.Name = "gmain";
			this.gmain.PermitClose = false;
			this.gmain.Size = new System.Drawing.Size(945, 600);
			this.gmain.TabIndex = 0;
			this.gmain.Text = "";
			// 
			// GrouperMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(945, 600);
			this.Controls.Add(this.gmain);
			this.Font = new Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimumSize = new System.Drawing.Size(520, 430);
			this.Name = "GrouperMain";
			this.Text = "Grouper";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
