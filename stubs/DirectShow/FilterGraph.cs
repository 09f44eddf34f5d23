// Stand-in for quartz.dll's filter graph manager (DirectShow, stubs/DirectShow): no filter runs
// and no picture or sound is made. It keeps the graph's state (stopped, paused, running), its
// length (the render engine's timeline, or the length a rendered file's header gives), the stop
// position and the current position, which moves with the clock while the graph runs; at the stop
// position WaitForCompletion reports EC_COMPLETE once, after stopping the filters added to the
// graph (the graph's end); a filter added joins the graph (JoinFilterGraph). It connects the
// stand-in's pins. The video window keeps only its style.
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Interop.AXExtendLib
{
	/// <summary>
	/// Only keeps time: Run, Pause and Stop change the state and the Stopwatch-driven position, but
	/// they pass no state change to the added filters, unlike DirectShow's manager. The filters are
	/// stopped only when WaitForCompletion reports the end. Positions and lengths are in 100 ns
	/// units, and RenderFile sets the length without building any filters. The lock guards the
	/// state, the position and the filter list; WaitForCompletion sleeps outside it, so Pause or
	/// SetPositions can still get in.
	/// </summary>
	public class FilterGraph : IFilterGraph2, IMediaControl, IMediaEvent, IMediaSeeking, IVideoWindow
	{
		const int E_ABORT = unchecked((int)0x80004004);
		const int VFW_E_WRONG_STATE = unchecked((int)0x80040227);
		const int VFW_E_UNSUPPORTED_STREAM = unchecked((int)0x80040265);

		private object mLock = new object();
		private FilterState mState = FilterState.Stopped;
		private long mDuration;
		private long mStop = -1;
		private long mPosition;
		private Stopwatch mRunClock = new Stopwatch();
		private bool mCompleteReported;
		private ArrayList mFilters = new ArrayList();

		private WindowStyle mWindowStyle = WindowStyle.WS_OVERLAPPED | WindowStyle.WS_CAPTION | WindowStyle.WS_SYSMENU | WindowStyle.WS_THICKFRAME;

		/// <summary>
		/// The render engine hands on its timeline's length (100 ns units).
		/// </summary>
		internal void SetDuration(long duration)
		{
			lock (mLock)
			{
				mDuration = duration;
			}
		}

		long StopTime
		{
			get { return mStop < 0 ? mDuration : Math.Min(mStop, mDuration); }
		}

		long CurrentPosition
		{
			get
			{
				if (mState != FilterState.Running)
				{
					return mPosition;
				}
				return Math.Min(mPosition + mRunClock.Elapsed.Ticks, Math.Max(mPosition, StopTime));
			}
		}

		#region IGraphBuilder, IFilterGraph2

		/// <summary>
		/// The graph's length is the longest stream the file's header tells of.
		/// </summary>
		public void RenderFile(string lpcwstrFile, string lpcwstrPlayList)
		{
			Interop.QEditLib.IMediaDet det = new Interop.QEditLib.MediaDetClass();
			det.Filename = lpcwstrFile;
			if (det.OutputStreams == 0)
			{
				throw new COMException("no stream of this file can be rendered", VFW_E_UNSUPPORTED_STREAM);
			}
			double length = 0;
			for (int i = 0; i < det.OutputStreams; i++)
			{
				det.CurrentStream = i;
				length = Math.Max(length, det.StreamLength);
			}
			// MediaDet lengths are in seconds, so a 2.5 s stream gives 25,000,000; the real
			// manager would build a playback graph instead.
			SetDuration((long)(length * 10000000));
		}

		/// <summary>
		/// The filter is kept, to be stopped at the graph's end, and joins the graph.
		/// </summary>
		public void AddFilter(IBaseFilter pFilter, string pName)
		{
			lock (mLock)
			{
				mFilters.Add(pFilter);
			}
			pFilter.JoinFilterGraph(this, pName);
		}

		/// <summary>
		/// An output pin to an input pin, each of the stand-in's (Pin).
		/// </summary>
		public void Connect(IPin ppinOut, IPin ppinIn)
		{
			Pin output = (Pin)ppinOut;
			Pin input = (Pin)ppinIn;
			output.ConnectTo(input);
			input.ConnectTo(output);
		}

		public void RemoveFilter(IBaseFilter pFilter) { throw new NotImplementedException(); }
		public void FindFilterByName(string pName, out IBaseFilter ppFilter) { throw new NotImplementedException(); }
		public void EnumFilters(out IEnumFilters ppEnum) { throw new NotImplementedException(); }
		public void ConnectDirect(IPin ppinOut, IPin ppinIn, AMMediaType pmt) { throw new NotImplementedException(); }
		public void Reconnect(IPin ppin) { throw new NotImplementedException(); }
		public void Disconnect(IPin ppin) { throw new NotImplementedException(); }
		public void SetDefaultSyncSource() { throw new NotImplementedException(); }
		public void Render(IPin ppinOut) { throw new NotImplementedException(); }
		public void AddSourceFilter(string lpcwstrFileName, string lpcwstrFilterName, out IBaseFilter ppFilter) { throw new NotImplementedException(); }
		public void SetLogFile(IntPtr hFile) { throw new NotImplementedException(); }
		public void Abort() { throw new NotImplementedException(); }
		public void ShouldOperationContinue() { throw new NotImplementedException(); }
		public void AddSourceFilterForMoniker(IMoniker pMoniker, IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter) { throw new NotImplementedException(); }
		public void ReconnectEx(IPin ppin, AMMediaType pmt) { throw new NotImplementedException(); }
		public void RenderEx(IPin pPinOut, int dwFlags, IntPtr pvContext) { throw new NotImplementedException(); }

		#endregion

		#region IMediaControl

		public void Run()
		{
			lock (mLock)
			{
				if (mState != FilterState.Running)
				{
					mCompleteReported = false;
					mRunClock.Reset();
					mRunClock.Start();
					mState = FilterState.Running;
				}
			}
		}

		public void Pause()
		{
			lock (mLock)
			{
				mPosition = CurrentPosition;
				mRunClock.Reset();
				mState = FilterState.Paused;
			}
		}

		public void Stop()
		{
			lock (mLock)
			{
				mPosition = CurrentPosition;
				mRunClock.Reset();
				mState = FilterState.Stopped;
			}
		}

		/// <summary>
		/// msTimeout is ignored and no intermediate state is ever reported, where DirectShow may
		/// wait and return VFW_S_STATE_INTERMEDIATE.
		/// </summary>
		public FilterState GetState(int msTimeout)
		{
			return mState;
		}

		public void RenderFile(string strFilename) { throw new NotImplementedException(); }
		public void AddSourceFilter(string strFilename, out object ppUnk) { throw new NotImplementedException(); }
		public object FilterCollection() { throw new NotImplementedException(); }
		public object RegFilterCollection() { throw new NotImplementedException(); }
		public void StopWhenReady() { throw new NotImplementedException(); }

		#endregion

		#region IMediaEvent

		/// <summary>
		/// S_OK and EC_COMPLETE once the running graph reaches its stop position (waiting up to
		/// msTimeout for it, -1 without limit), its filters stopped first; E_ABORT when the time runs out first;
		/// VFW_E_WRONG_STATE when the graph is not running.
		/// </summary>
		public int WaitForCompletion(int msTimeout, out EventCode pEvCode)
		{
			pEvCode = 0;
			long remaining;
			lock (mLock)
			{
				if (mState != FilterState.Running)
				{
					return VFW_E_WRONG_STATE;
				}
				remaining = StopTime - CurrentPosition;
			}
			if (remaining > 0)
			{
				// Sleeps rather than waiting on an event. With 25,000,000 units left, toEnd is
				// 2,501 ms, the +1 covering the remainder that the division drops.
				int toEnd = (int)Math.Min(int.MaxValue, remaining / 10000 + 1);
				Thread.Sleep(msTimeout < 0 ? toEnd : Math.Min(msTimeout, toEnd));
			}
			IBaseFilter[] filters;
			lock (mLock)
			{
				// A second call after the end gets E_ABORT, because EC_COMPLETE is given once
				// until Run from a non-running state or SetPositions clears the flag.
				if (mState != FilterState.Running || mCompleteReported || CurrentPosition < StopTime)
				{
					return E_ABORT;
				}
				mCompleteReported = true;
				filters = (IBaseFilter[])mFilters.ToArray(typeof(IBaseFilter));
			}
			foreach (IBaseFilter filter in filters)
			{
				filter.Stop();
			}
			pEvCode = EventCode.Complete;
			return 0;
		}

		public int GetEventHandle(out IntPtr hEvent) { throw new NotImplementedException(); }
		public int GetEvent(out EventCode lEventCode, out int lParam1, out int lParam2, int msTimeout) { throw new NotImplementedException(); }
		public int CancelDefaultHandling(EventCode lEvCode) { throw new NotImplementedException(); }
		public int RestoreDefaultHandling(EventCode lEvCode) { throw new NotImplementedException(); }
		public void FreeEventParams(EventCode lEvCode, int lParam1, int lParam2) { throw new NotImplementedException(); }

		#endregion

		#region IMediaSeeking

		public void GetDuration(out long pDuration)
		{
			pDuration = mDuration;
		}

		public void GetCurrentPosition(out long pCurrent)
		{
			lock (mLock)
			{
				pCurrent = CurrentPosition;
			}
		}

		/// <summary>
		/// Absolute or relative positions, each clamped to 0..duration; a running graph goes on
		/// from the new position.
		/// </summary>
		public void SetPositions(ref long pCurrent, AMSeekingSeekingFlags dwCurrentFlags, ref long pStop, AMSeekingSeekingFlags dwStopFlags)
		{
			lock (mLock)
			{
				long current = CurrentPosition;
				switch (dwCurrentFlags & AMSeekingSeekingFlags.PositioningBitsMask)
				{
				case AMSeekingSeekingFlags.AbsolutePositioning:
					current = pCurrent;
					break;
				case AMSeekingSeekingFlags.RelativePositioning:
					current += pCurrent;
					break;
				}
				switch (dwStopFlags & AMSeekingSeekingFlags.PositioningBitsMask)
				{
				case AMSeekingSeekingFlags.AbsolutePositioning:
					mStop = Math.Max(0, pStop);
					break;
				case AMSeekingSeekingFlags.RelativePositioning:
					mStop = Math.Max(0, StopTime + pStop);
					break;
				}
				mPosition = Math.Max(0, Math.Min(current, mDuration));
				mCompleteReported = false;
				if (mState == FilterState.Running)
				{
					mRunClock.Reset();
					mRunClock.Start();
				}
				if ((dwCurrentFlags & AMSeekingSeekingFlags.ReturnTime) != 0)
				{
					pCurrent = mPosition;
				}
				if ((dwStopFlags & AMSeekingSeekingFlags.ReturnTime) != 0)
				{
					pStop = StopTime;
				}
			}
		}

		public void GetCapabilities(out AMSeekingSeekingCapabilities pCapabilities) { throw new NotImplementedException(); }
		public void GetTimeFormat(out Guid pFormat) { throw new NotImplementedException(); }
		public void GetStopPosition(out long pStop) { throw new NotImplementedException(); }
		public void GetPositions(out long pCurrent, out long pStop) { throw new NotImplementedException(); }
		public void GetRate(out double pdRate) { throw new NotImplementedException(); }
		public void CheckCapabilities(ref AMSeekingSeekingCapabilities pCapabilities) { throw new NotImplementedException(); }
		public void IsFormatSupported(Guid pFormat) { throw new NotImplementedException(); }
		public void QueryPreferredFormat(out Guid pFormat) { throw new NotImplementedException(); }
		public void IsUsingTimeFormat(Guid pFormat) { throw new NotImplementedException(); }
		public void SetTimeFormat(Guid pFormat) { throw new NotImplementedException(); }
		public void ConvertTimeFormat(out long pTarget, Guid pTargetFormat, long Source, Guid pSourceFormat) { throw new NotImplementedException(); }
		public void GetAvailable(out long pEarliest, out long pLatest) { throw new NotImplementedException(); }
		public void SetRate(double dRate) { throw new NotImplementedException(); }
		public void GetPreroll(out long pllPreroll) { throw new NotImplementedException(); }

		#endregion

		#region IVideoWindow

		public int put_WindowStyle(WindowStyle windowStyle)
		{
			mWindowStyle = windowStyle;
			return 0;
		}

		public int get_WindowStyle(out WindowStyle windowStyle)
		{
			windowStyle = mWindowStyle;
			return 0;
		}

		/// <summary>
		/// There is no window: its other settings are taken (S_OK) and not kept.
		/// </summary>
		public int put_AutoShow(OABool autoShow) { return 0; }
		public int put_Visible(OABool visible) { return 0; }
		public int put_Width(int width) { return 0; }
		public int put_Height(int height) { return 0; }
		public int put_Owner(IntPtr owner) { return 0; }
		public int put_BorderColor(int color) { return 0; }
		public int SetWindowPosition(int left, int top, int width, int height) { return 0; }

		public int put_WindowStyleEx(WindowStyleEx windowStyleEx) { throw new NotImplementedException(); }
		public int get_WindowStyleEx(out WindowStyleEx windowStyleEx) { throw new NotImplementedException(); }
		public int get_AutoShow(out OABool autoShow) { throw new NotImplementedException(); }
		public int get_Visible(out OABool visible) { throw new NotImplementedException(); }
		public int get_Width(out int width) { throw new NotImplementedException(); }
		public int get_Height(out int height) { throw new NotImplementedException(); }
		public int get_Owner(out IntPtr owner) { throw new NotImplementedException(); }
		public int get_BorderColor(out int color) { throw new NotImplementedException(); }
		public int GetWindowPosition(out int left, out int top, out int width, out int height) { throw new NotImplementedException(); }
		public int put_Caption(string caption) { throw new NotImplementedException(); }
		public int get_Caption(out string caption) { throw new NotImplementedException(); }
		public int put_WindowState(WindowState windowState) { throw new NotImplementedException(); }
		public int get_WindowState(out WindowState windowState) { throw new NotImplementedException(); }
		public int put_BackgroundPalette(OABool backgroundPalette) { throw new NotImplementedException(); }
		public int get_BackgroundPalette(out OABool backgroundPalette) { throw new NotImplementedException(); }
		public int put_Left(int left) { throw new NotImplementedException(); }
		public int get_Left(out int left) { throw new NotImplementedException(); }
		public int put_Top(int top) { throw new NotImplementedException(); }
		public int get_Top(out int top) { throw new NotImplementedException(); }
		public int put_MessageDrain(IntPtr drain) { throw new NotImplementedException(); }
		public int get_MessageDrain(out IntPtr drain) { throw new NotImplementedException(); }
		public int get_FullScreenMode(out OABool fullScreenMode) { throw new NotImplementedException(); }
		public int put_FullScreenMode(OABool fullScreenMode) { throw new NotImplementedException(); }
		public int SetWindowForeground(OABool focus) { throw new NotImplementedException(); }
		public int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) { throw new NotImplementedException(); }
		public int GetMinIdealImageSize(out int width, out int height) { throw new NotImplementedException(); }
		public int GetMaxIdealImageSize(out int width, out int height) { throw new NotImplementedException(); }
		public int GetRestorePosition(out int left, out int top, out int width, out int height) { throw new NotImplementedException(); }
		public int HideCursor(OABool hideCursor) { throw new NotImplementedException(); }
		public int IsCursorHidden(out OABool hideCursor) { throw new NotImplementedException(); }

		#endregion
	}
}
