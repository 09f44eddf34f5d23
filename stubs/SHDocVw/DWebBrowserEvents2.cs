// Stand-in for AxSHDocVw's navigation event arguments and handler types (web browser stand-in,
// stubs/SHDocVw): one class and one delegate per event the program handles, with the fields it reads.
namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);
	public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);
	public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
	public delegate void DWebBrowserEvents2_SetSecureLockIconEventHandler(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e);

	/// <summary>
	/// Holds only the address, target frame and cancel flag; AxSHDocVw's class also carries pDisp,
	/// flags, postData and headers.
	/// </summary>
	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public object targetFrameName;
		public bool cancel;

		public DWebBrowserEvents2_BeforeNavigate2Event(object uRL, object targetFrameName, bool cancel)
		{
			this.uRL = uRL;
			this.targetFrameName = targetFrameName;
			this.cancel = cancel;
		}
	}

	/// <summary>
	/// AxSHDocVw's class also has pDisp, the browser that raised the event; this one has only the
	/// address.
	/// </summary>
	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object uRL;

		public DWebBrowserEvents2_NavigateComplete2Event(object uRL)
		{
			this.uRL = uRL;
		}
	}

	/// <summary>
	/// AxSHDocVw's class also has pDisp and frame; this one has only the address, status code and
	/// cancel flag.
	/// </summary>
	public class DWebBrowserEvents2_NavigateErrorEvent
	{
		public object uRL;
		public object statusCode;
		public bool cancel;

		public DWebBrowserEvents2_NavigateErrorEvent(object uRL, object statusCode, bool cancel)
		{
			this.uRL = uRL;
			this.statusCode = statusCode;
			this.cancel = cancel;
		}
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object uRL)
		{
			this.uRL = uRL;
		}
	}

	public class DWebBrowserEvents2_CommandStateChangeEvent
	{
		public int command;
		public bool enable;

		public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable)
		{
			this.command = command;
			this.enable = enable;
		}
	}

	public class DWebBrowserEvents2_TitleChangeEvent
	{
		public string text;

		public DWebBrowserEvents2_TitleChangeEvent(string text)
		{
			this.text = text;
		}
	}

	public class DWebBrowserEvents2_StatusTextChangeEvent
	{
		public string text;

		public DWebBrowserEvents2_StatusTextChangeEvent(string text)
		{
			this.text = text;
		}
	}

	public class DWebBrowserEvents2_SetSecureLockIconEvent
	{
		public int secureLockIcon;

		public DWebBrowserEvents2_SetSecureLockIconEvent(int secureLockIcon)
		{
			this.secureLockIcon = secureLockIcon;
		}
	}
}
