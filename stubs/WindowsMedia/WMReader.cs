// Stand-in for the Windows Media Format runtime's reader (WMVCore.dll, stubs/WindowsMedia): decodes
// nothing. It reads the stream it is given as one audio output and, on a thread of its own, calls
// back WMT_OPENED; once started, WMT_STARTED, a sample a chunk of the stream's bytes as they are,
// WMT_EOF at the end, and WMT_STOPPED once stopped. The clock it is given is not kept: the samples
// go as fast as they are read. It reads no tags (no attributes).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Interop.WMFSDK
{
	public class WMReader : WMProfile, IWMReader, IWMReaderAdvanced2, IWMHeaderInfo
	{
		const int kChunk = 0x10000;
		static readonly Guid kAudio = new Guid("73647561-0000-0010-8000-00AA00389B71");

		private IStream mStream;
		private IWMReaderCallback mCallback;
		private IntPtr mContext;
		private WMStreamConfig mOutput = new WMStreamConfig(kAudio, "Audio");
		private ManualResetEvent mStopped = new ManualResetEvent(false);

		/// <summary>
		/// As a profile (IWMProfile), the reader is its one output.
		/// </summary>
		public WMReader() : base(0)
		{
			Streams.Add(mOutput);
		}

		public void OpenStream(IStream pStream, IWMReaderCallback pCallback, IntPtr pvContext)
		{
			mStream = pStream;
			mCallback = pCallback;
			mContext = pvContext;
			ThreadPool.QueueUserWorkItem(delegate { Status(WMT_STATUS.WMT_OPENED); });
		}

		/// <summary>
		/// Reads from the start to the end, whatever the times and rate.
		/// </summary>
		public void Start(ulong cnsStart, ulong cnsDuration, float fRate, IntPtr pvContext)
		{
			Thread reading = new Thread(new ThreadStart(Read));
			reading.IsBackground = true;
			reading.Start();
		}

		public void Stop()
		{
			mStopped.Set();
		}

		unsafe void Status(WMT_STATUS status)
		{
			mCallback.OnStatus(status, 0, WMT_ATTR_DATATYPE.WMT_TYPE_DWORD, null, mContext);
		}

		void Read()
		{
			Status(WMT_STATUS.WMT_STARTED);
			byte[] chunk = new byte[kChunk];
			ulong time = 0;
			using (NSSBuffer sample = new NSSBuffer(kChunk))
			{
				uint read;
				while (!mStopped.WaitOne(0) && (read = mStream.Read(chunk, kChunk)) > 0)
				{
					Marshal.Copy(chunk, 0, sample.Buffer, (int)read);
					sample.Length = (int)read;
					// Every sample goes to output 0 with zero duration and zero flags, whereas the
					// real reader gives each decoded sample its own output, duration and flags.
					mCallback.OnSample(0, time, 0, 0, sample, mContext);
					// The sample time grows by the bytes read rather than in 100-nanosecond units
					// as in the real reader; with 65536-byte chunks, the second sample is at time
					// 65536.
					time += read;
				}
			}
			if (!mStopped.WaitOne(0))
			{
				Status(WMT_STATUS.WMT_EOF);
			}
			mStopped.WaitOne();
			Status(WMT_STATUS.WMT_STOPPED);
		}

		public uint OutputCount
		{
			// This stub always reports one output, whereas the real reader counts the outputs of
			// the file it opened.
			get { return 1; }
		}

		public IWMOutputMediaProps GetOutputProps(uint dwOutputNum)
		{
			// This returns the one output's props for any number with no range check, whereas the
			// real reader fails on a number past its outputs.
			return mOutput;
		}

		public uint GetAttributeCount(ushort wStreamNum)
		{
			return 0;
		}

		/// <summary>
		/// The clock is not kept.
		/// </summary>
		public void SetUserProvidedClock(bool fUserClock)
		{
		}

		public void DeliverTime(ulong cnsTime)
		{
		}

		/// <summary>
		/// These throw in this stub, unlike the real reader, which implements them.
		/// </summary>
		public void Open(string pwszURL, IWMReaderCallback pCallback, IntPtr pvContext) { throw new NotImplementedException(); }
		public void Close() { throw new NotImplementedException(); }
		public void SetOutputProps(uint dwOutputNum, IWMOutputMediaProps pOutput) { throw new NotImplementedException(); }
		public uint GetOutputFormatCount(uint dwOutputNumber) { throw new NotImplementedException(); }
		public IWMOutputMediaProps GetOutputFormat(uint dwOutputNumber, uint dwFormatNumber) { throw new NotImplementedException(); }
		public void Pause() { throw new NotImplementedException(); }
		public void Resume() { throw new NotImplementedException(); }
		public void GetUserProvidedClock(out bool pfUserClock) { throw new NotImplementedException(); }
		public void SetManualStreamSelection(bool fSelection) { throw new NotImplementedException(); }
		public void GetManualStreamSelection(out bool pfSelection) { throw new NotImplementedException(); }
		public void SetStreamsSelected(ushort cStreamCount, ref ushort pwStreamNumbers, ref WMT_STREAM_SELECTION pSelections) { throw new NotImplementedException(); }
		public void GetStreamSelected(ushort wStreamNum, out WMT_STREAM_SELECTION pSelection) { throw new NotImplementedException(); }
		public void SetReceiveSelectionCallbacks(bool fGetCallbacks) { throw new NotImplementedException(); }
		public void GetReceiveSelectionCallbacks(out bool pfGetCallbacks) { throw new NotImplementedException(); }
		public void SetReceiveStreamSamples(ushort wStreamNum, bool fReceiveStreamSamples) { throw new NotImplementedException(); }
		public void GetReceiveStreamSamples(ushort wStreamNum, out bool pfReceiveStreamSamples) { throw new NotImplementedException(); }
		public void SetAllocateForOutput(uint dwOutputNum, bool fAllocate) { throw new NotImplementedException(); }
		public void GetAllocateForOutput(uint dwOutputNum, out bool pfAllocate) { throw new NotImplementedException(); }
		public void SetAllocateForStream(ushort wStreamNum, bool fAllocate) { throw new NotImplementedException(); }
		public void GetAllocateForStream(ushort dwSreamNum, out bool pfAllocate) { throw new NotImplementedException(); }
		public void GetStatistics(IntPtr pStatistics) { throw new NotImplementedException(); }
		public void SetClientInfo(IntPtr pClientInfo) { throw new NotImplementedException(); }
		public void GetMaxOutputSampleSize(uint dwOutput, out uint pcbMax) { throw new NotImplementedException(); }
		public void GetMaxStreamSampleSize(ushort wStream, out uint pcbMax) { throw new NotImplementedException(); }
		public void NotifyLateDelivery(ulong cnsLateness) { throw new NotImplementedException(); }
		public void SetPlayMode(WMT_PLAY_MODE Mode) { throw new NotImplementedException(); }
		public void GetPlayMode(out WMT_PLAY_MODE pMode) { throw new NotImplementedException(); }
		public void GetBufferProgress(out uint pdwPercent, out ulong pcnsBuffering) { throw new NotImplementedException(); }
		public void GetDownloadProgress(out uint pdwPercent, out ulong pqwBytesDownloaded, out ulong pcnsDownload) { throw new NotImplementedException(); }
		public void GetSaveAsProgress(out uint pdwPercent) { throw new NotImplementedException(); }
		public void SaveFileAs(string pwszFilename) { throw new NotImplementedException(); }
		public void GetProtocolName(char[] pwszProtocol, ref uint pcchProtocol) { throw new NotImplementedException(); }
		public void StartAtMarker(ushort wMarkerIndex, ulong cnsDuration, float fRate, IntPtr pvContext) { throw new NotImplementedException(); }
		public void GetOutputSetting(uint dwOutputNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength) { throw new NotImplementedException(); }
		public void SetOutputSetting(uint dwOutputNum, string pszName, WMT_ATTR_DATATYPE Type, byte[] pValue, ushort cbLength) { throw new NotImplementedException(); }
		public void Preroll(ulong cnsStart, ulong cnsDuration, float fRate) { throw new NotImplementedException(); }
		public void SetLogClientID(bool fLogClientID) { throw new NotImplementedException(); }
		public void GetLogClientID(out bool pfLogClientID) { throw new NotImplementedException(); }
		public void StopBuffering() { throw new NotImplementedException(); }
		public void GetAttributeByIndex(ushort wIndex, ref ushort pwStreamNum, char[] pwszName, ref ushort pcchNameLen, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength) { throw new NotImplementedException(); }
		public void GetAttributeByName(ref ushort pwStreamNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength) { throw new NotImplementedException(); }
		public void SetAttribute(ushort wStreamNum, string pszName, WMT_ATTR_DATATYPE Type, byte[] pValue, ushort cbLength) { throw new NotImplementedException(); }
		public ushort GetMarkerCount() { throw new NotImplementedException(); }
		public void GetMarker(ushort wIndex, char[] pwszMarkerName, ref ushort pcchMarkerNameLen, out ulong pcnsMarkerTime) { throw new NotImplementedException(); }
		public void AddMarker(string pwszMarkerName, ulong cnsMarkerTime) { throw new NotImplementedException(); }
		public void RemoveMarker(ushort wIndex) { throw new NotImplementedException(); }
		public ushort GetScriptCount() { throw new NotImplementedException(); }
		public void GetScript(ushort wIndex, char[] pwszType, ref ushort pcchTypeLen, char[] pwszCommand, ref ushort pcchCommandLen, out ulong pcnsScriptTime) { throw new NotImplementedException(); }
		public void AddScript(string pwszType, string pwszCommand, ulong cnsScriptTime) { throw new NotImplementedException(); }
		public void RemoveScript(ushort wIndex) { throw new NotImplementedException(); }
	}
}
