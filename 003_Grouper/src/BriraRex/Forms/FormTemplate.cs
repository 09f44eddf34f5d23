/*
 * Base window that handles three window messages itself and suppresses its own painting.
 * WM_QUERYENDSESSION marks the session as ending and permits closing. A registered message is
 * answered with its own id, so other windows can detect this one. WM_COPYDATA text tagged with
 * GROUPER_MSG_ID is decoded and passed to MessageDisp on a background thread. OnNewServerMessage
 * adds received text to the app's server messages.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace BriraRex.Forms
{
	public class FormTemplate : Form
	{
		private const int WM_QUERYENDSESSION = 0x11;
		private const int WM_COPYDATA = 0x4A;
		private const int GROUPER_MSG_ID = 123456;
		private const string UWM_ID = "UWM_IS_GROUPER_WND-9A9148DC-7171-4444-8E6D-9A5FF20D5F49";
		/// <summary>
		/// RegisterWindowMessage gives the same id for the same string in every process, so sender
		/// and receiver agree on it.
		/// </summary>
		private static readonly int UWM_IS_GROUPER_WND = RegisterWindowMessage(UWM_ID);
		protected Core.App _app ;
		protected bool _fPermitClose;

		[DllImport("User32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Auto)]
		static extern int RegisterWindowMessage(string msg);

		private System.ComponentModel.Container components = null;
		protected bool endSession = false;

		public FormTemplate()
		{
			InitializeComponent();
				

		}
		protected override void OnPaintBackground (PaintEventArgs pevent)
		{
			//Do nothing here !
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			//Do nothing here !
		}

		public bool PermitClose
		{
			get{return _fPermitClose;}
			set{_fPermitClose = value;}
		}

		public FormTemplate(Core.App app):this()
		{
			_app = app;
		}

		protected override void WndProc(ref Message m)
		{
			
			if (m.Msg == WM_QUERYENDSESSION)
			{
				// Setting both flags lets shutdown close the form; result 1 agrees to end the
				// session.
				_fPermitClose = true;
				endSession = true;
				m.Result = new IntPtr(1);
				return;
			}
			else if (m.Msg == UWM_IS_GROUPER_WND)
			{
				// Echoing the id back tells the sender this window is one of these forms.
				m.Result = new IntPtr(UWM_IS_GROUPER_WND);
				return;
			}
			else if (m.Msg == WM_COPYDATA)
			{
				COPYDATASTRUCT cdata = new COPYDATASTRUCT();
				cdata = (COPYDATASTRUCT) Marshal.PtrToStructure(m.LParam,typeof(COPYDATASTRUCT));
				// Copy data with any other tag falls through to default handling.
				if (cdata.dwData.ToInt32() != GROUPER_MSG_ID)
				{
					base.WndProc (ref m);
					return;
				}
				if (cdata.cbData > 0)
				{
					byte [] bytes = new byte[cdata.cbData];
					Marshal.Copy(cdata.lpData,bytes,0, cdata.cbData );
					// UTF-16 decoding: for example, 10 bytes give 5 characters.
					string strMessage = Encoding.Unicode.GetString(bytes);
					// A separate thread lets WndProc return quickly, since a WM_COPYDATA sender
					// waits for it.
					Thread thMessageDisp = new Thread(new ThreadStart((new MessageDisp (this,strMessage)).BeginInvoke));
					thMessageDisp.IsBackground = true;
					thMessageDisp.Start();
				}
				// Reports the message as handled, even when it carried no bytes.
				m.Result = (IntPtr)1;
			}
			else
				base.WndProc (ref m);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Size = new System.Drawing.Size(300,300);
			this.Text = "TemplateForm";
		}
		#endregion

		public void OnNewServerMessage(string strMessage)
		{
			// Without an app, the message is dropped.
			if (_app != null)
				_app.ServerMsgsManager.AddServerMsg(strMessage + "&link=1" ,Guid.Empty);
		}
	}
}
