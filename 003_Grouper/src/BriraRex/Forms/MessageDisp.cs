using System;

namespace BriraRex.Forms
{
	/// <summary>
	/// Hands a message that another copy of the program sent to the window (WM_COPYDATA) on to
	/// the window's own thread, where FormTemplate.OnNewServerMessage shows it.
	/// </summary>
	public class MessageDisp
	{
		private delegate void MessageDelegate(string strMessage);

		private FormTemplate _form;
		private string _strMessage;

		public MessageDisp(FormTemplate form, string strMessage)
		{
			_form = form;
			_strMessage = strMessage;
		}

		public void BeginInvoke()
		{
			if (_form.IsDisposed)
				return;
			_form.BeginInvoke(new MessageDelegate(_form.OnNewServerMessage), new object[] { _strMessage });
		}
	}
}
