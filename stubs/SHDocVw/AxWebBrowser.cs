// Stand-in for AxSHDocVw's AxWebBrowser, the web browser control (web browser stand-in, stubs/SHDocVw):
// a plain control that keeps the address it is sent to, its history and its document (a local file's
// text, or what the program writes into it), and raises the navigation events in the order the real
// control does. It renders nothing and fetches nothing from the network.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SHDocVw;

namespace AxSHDocVw
{
	public class AxWebBrowser : Control, ISupportInitialize
	{
		private const int CSC_NAVIGATEFORWARD = 1;
		private const int CSC_NAVIGATEBACK = 2;
		private const int INET_E_RESOURCE_NOT_FOUND = unchecked((int)0x800C0005);

		private readonly List<string> _rgHistory = new List<string>();
		private int _iCurrent = -1;
		private BrowserDocument _document;
		private tagREADYSTATE _readyState = tagREADYSTATE.READYSTATE_UNINITIALIZED;
		private ContainerControl _containingControl;
		private AxHost.State _ocxState;
		private bool _fRegisterAsDropTarget = true;
		private OcxSite _ocxSite;

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
		public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
		public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
		public event DWebBrowserEvents2_SetSecureLockIconEventHandler SetSecureLockIcon;

		public ContainerControl ContainingControl
		{
			get { return _containingControl; }
			set { _containingControl = value; }
		}

		public AxHost.State OcxState
		{
			get { return _ocxState; }
			set { _ocxState = value; }
		}

		public bool RegisterAsDropTarget
		{
			get { return _fRegisterAsDropTarget; }
			set { _fRegisterAsDropTarget = value; }
		}

		public object Document
		{
			get { return _document; }
		}

		public string LocationURL
		{
			get { return _iCurrent < 0 ? "" : _rgHistory[_iCurrent]; }
		}

		public tagREADYSTATE ReadyState
		{
			get { return _readyState; }
		}

		/// <summary>
		/// The program reaches the underlying ActiveX object through an AxHost cast. There is no
		/// ActiveX object here: the AxHost handed out is never shown and its GetOcx gives null.
		/// </summary>
		public static explicit operator AxHost(AxWebBrowser browser)
		{
			if (browser._ocxSite == null)
				browser._ocxSite = new OcxSite();
			return browser._ocxSite;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			DWebBrowserEvents2_BeforeNavigate2Event before = new DWebBrowserEvents2_BeforeNavigate2Event(URL, TargetFrameName, false);
			if (BeforeNavigate2 != null)
				BeforeNavigate2(this, before);
			if (before.cancel)
				return;

			if (Load(URL))
			{
				_rgHistory.RemoveRange(_iCurrent + 1, _rgHistory.Count - _iCurrent - 1);
				_rgHistory.Add(URL);
				_iCurrent = _rgHistory.Count - 1;
				Complete(URL);
			}
		}

		public void GoBack()
		{
			if (_iCurrent <= 0)
				throw new COMException("Unspecified error", unchecked((int)0x80004005));

			GoTo(_iCurrent - 1);
		}

		public void GoForward()
		{
			if (_iCurrent >= _rgHistory.Count - 1)
				throw new COMException("Unspecified error", unchecked((int)0x80004005));

			GoTo(_iCurrent + 1);
		}

		/// <summary>
		/// Nothing loads in the background, so there is nothing to stop.
		/// </summary>
		public void Stop()
		{
		}

		public void Refresh2(ref object Level)
		{
			if (_iCurrent < 0)
				return;

			string url = _rgHistory[_iCurrent];
			if (Load(url))
				Complete(url);
		}

		private void GoTo(int index)
		{
			string url = _rgHistory[index];
			DWebBrowserEvents2_BeforeNavigate2Event before = new DWebBrowserEvents2_BeforeNavigate2Event(url, null, false);
			if (BeforeNavigate2 != null)
				BeforeNavigate2(this, before);
			if (before.cancel)
				return;

			if (Load(url))
			{
				_iCurrent = index;
				Complete(url);
			}
		}

		/// <summary>
		/// Makes the document for an address: a local file's text, or an empty page for any other
		/// address. A local file that is not there raises NavigateError and keeps the page shown.
		/// </summary>
		private bool Load(string url)
		{
			string strText = "";
			string strPath = LocalPath(url);

			if (strPath != null)
			{
				if (!File.Exists(strPath))
				{
					DWebBrowserEvents2_NavigateErrorEvent error = new DWebBrowserEvents2_NavigateErrorEvent(url, INET_E_RESOURCE_NOT_FOUND, false);
					if (NavigateError != null)
						NavigateError(this, error);
					return false;
				}
				strText = File.ReadAllText(strPath);
			}

			_readyState = tagREADYSTATE.READYSTATE_LOADING;
			RaiseStatusText("Opening page " + url + "...");
			if (SetSecureLockIcon != null)
				SetSecureLockIcon(this, new DWebBrowserEvents2_SetSecureLockIconEvent(url.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? 2 : 0));

			_document = new BrowserDocument(url, strText, RaiseTitle);
			return true;
		}

		private void Complete(string url)
		{
			if (NavigateComplete2 != null)
				NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(url));

			if (CommandStateChange != null)
			{
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(CSC_NAVIGATEFORWARD, _iCurrent < _rgHistory.Count - 1));
				CommandStateChange(this, new DWebBrowserEvents2_CommandStateChangeEvent(CSC_NAVIGATEBACK, _iCurrent > 0));
			}

			RaiseTitle(_document.Title);

			_readyState = tagREADYSTATE.READYSTATE_COMPLETE;
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(url));
			RaiseStatusText("Done");
		}

		private void RaiseTitle(string strTitle)
		{
			if (TitleChange != null)
				TitleChange(this, new DWebBrowserEvents2_TitleChangeEvent(strTitle));
		}

		private void RaiseStatusText(string strText)
		{
			if (StatusTextChange != null)
				StatusTextChange(this, new DWebBrowserEvents2_StatusTextChangeEvent(strText));
		}

		private static string LocalPath(string url)
		{
			Uri uri;
			if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
				return uri.LocalPath;
			return null;
		}

		/// <summary>
		/// The AxHost that the cast above hands out: never shown, so no ActiveX object is made.
		/// </summary>
		private class OcxSite : AxHost
		{
			public OcxSite() : base("8856f961-340a-11d0-a96b-00c04fd705a2")
			{
			}
		}
	}
}
