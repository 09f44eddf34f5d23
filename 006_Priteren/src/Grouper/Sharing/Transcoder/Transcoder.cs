/*
 * Transcodes an input stream with the Windows Media Format SDK and exposes the encoded result as a
 * readable stream. Initialize opens a reader over the input through StreamWrapper, waits for its
 * opened status, creates a writer with the given profile, maps reader outputs to writer inputs,
 * copies media types and header attributes, then starts both. The reader hands samples to
 * OnSample, which forwards them to the writer. The writer returns headers and data units to this
 * object as its sink, and their bytes queue in _qBytes for BeginRead and InnerEndRead. The reader
 * runs on a user-provided clock advanced by OnStatus and a one-second timer; end of file stops the
 * reader, its stopped status ends writing, and OnEndWriting releases the writer.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Grouper.Network;
using Interop.WMFSDK;

namespace Grouper.Sharing.Transcoder
{
	public class Transcoder : InputStream, IWMReaderCallback, IWMStatusCallback, IWMReaderCallbackAdvanced, IWMWriterSink
	{
		#region Public methods
		public Transcoder(Stream streamIn)
		{
			_streamIn = streamIn;
		}
		
		/// <summary>
		/// Close only stops the reader; the writer is released later, through the stopped status
		/// and OnEndWriting.
		/// </summary>
		public override void Close()
		{
			CloseThreadProc(null);
			base.Close();
		}

		private void CloseThreadProc(object obj)
		{
			StopReading();
		}

		public void Initialize(string strProfileName)
		{
			using (FileStream fs = new FileStream(strProfileName, FileMode.Open, FileAccess.Read))
			{
				Initialize(fs);
			}
		}
		
		public void Initialize(Stream streamProfile)
		{
			// Read the contents of the profile stream as a string
			//  to use as a preset resource to the Profile
			//  Manager's LoadProfileByData function
			MemoryStream streamData = new MemoryStream();
			int cbStream;
			byte[] rgData = new byte[1024];
			while ((cbStream = streamProfile.Read(rgData, 0, rgData.Length)) != 0)
			{
				streamData.Write(rgData, 0, cbStream);
			}
			// Encoding.Unicode is UTF-16 little-endian, so the profile bytes must be in that
			// encoding for LoadProfileByData.
			string strProfile = Encoding.Unicode.GetString(streamData.ToArray());
			
			// Create an interface pointer to IWMProfileManager
			IWMProfileManager ProfileManager;
			// A negative HRESULT leaves no reader or writer and _fWriting false, so every later
			// BeginRead completes at once.
			if (WMSDK.CreateProfileManager(out ProfileManager) >= 0)
			{
				IWMProfile Profile = ProfileManager.LoadProfileByData(strProfile);
				Initialize(Profile);
			}
		}

		public void Initialize(IWMProfile profile)
		{
			_fWrittenData = false;

			IWMReader reader;
			if (WMSDK.CreateReader(null, 0, out reader) >= 0)
			{
				IWMReaderAdvanced2 ra2 = (IWMReaderAdvanced2) reader;
				
				_wrapper = new StreamWrapper(_streamIn);
				// OnStatus, on the reader's thread, clears _evtStart when it sets it, which may be
				// before the wait below begins.
				AutoResetEvent evtStart = _evtStart;
				ra2.OpenStream(
					_wrapper, // IStream interface
					this, // IWMReaderCallback interface
					IntPtr.Zero);

				// wait until opened
				evtStart.WaitOne();
				// _fOpened tells whether the wait ended on the opened status or on a failing one.
				if (!_fOpened)
				{
					return;
				}

				_reader = reader;
				_ra2 = ra2;
			
				_ulTime = 0;
				// With a user-provided clock the reader delivers samples only up to the times
				// passed to DeliverTime.
				_ra2.SetUserProvidedClock(true);

				if (WMSDK.CreateWriter(null, out _writer) >= 0)
				{
					_writer.SetProfile(profile);

					_wa = (IWMWriterAdvanced) _writer;
				
					// Registering this object as the sink routes the writer's output to OnHeader,
					// OnDataUnit and OnEndWriting.
					_wa.AddSink((IWMWriterSink) this);

					// BuildMap needs both _reader and _writer set, and SetInputs reads the arrays
					// it fills, so this order must hold before BeginWriting.
					BuildMap();
					SetInputs();
					// Set before writing begins so that reads wait for data instead of completing
					// empty.
					_fWriting = true;
				
					_writer.BeginWriting();
					_reader.Start(0, 0, 1, IntPtr.Zero);
				}
			}
		}
		#endregion
		 
		#region Control methods
		/// <summary>
		/// Stops the timer first so OnTimer delivers no more times, then stops the reader once
		/// under _lockRead; the reader's stopped status then releases _ra2 and ends writing.
		/// </summary>
		private void StopReading()
		{
			StopTimer();
			
			if (_reader != null)
			{
				IWMReader reader;
				lock (_lockRead)
				{
					if (_reader != null)
					{
						reader = _reader;
						_reader = null;
					
						reader.Stop();
					}
				}
			}
		}
		#endregion

		#region InputStream
		/// <summary>
		/// Completes at once when writing has ended or _qBytes already holds more than cb bytes;
		/// otherwise the result is parked in _iar for AddBuffer or OnEndWriting. For cb 4096 with
		/// 1000 bytes queued it parks, and it fires when added bytes raise the queue to 4096 or
		/// more.
		/// </summary>
		public override IAsyncResult BeginRead(byte[] rgb, int ib, int cb, AsyncCallback callback, object state)
		{
			SimpleIOAsyncResult iar = new SimpleIOAsyncResult(rgb, ib, cb, callback, state);
			if (!_fWriting || _qBytes.Length > cb)
			{
				iar.DoCallback();
			}
			else
			{
				_iar = iar;
			}
			return iar;
		}

		/// <summary>
		/// Clears the parked result and returns whatever ReadBytes copies from _qBytes into the
		/// caller's buffer.
		/// </summary>
		protected override int InnerEndRead(IAsyncResult ar)
		{
			SimpleIOAsyncResult iar = ar as SimpleIOAsyncResult;

			_iar = null;
			return _qBytes.ReadBytes(iar.Buffer, iar.Offset, iar.Count);
		}
		#endregion

		#region Interop.IWMReaderCallbackAdvanced
		private void DeliverTimeThreadProc(object stateInfo)
		{
			if (_ra2 != null)
			{
				lock (_lockRead)
				{
					// just a  precaution,
					//  itll be stopped soon 
					if (_ra2 != null)
					{
						_ulTime += 50000000; // increments of 5 seconds
						_ra2.DeliverTime(_ulTime);
					}
				}
			}
		}
		
		#endregion

		#region Internal data members
		private IWMReader _reader;
		private IWMReaderAdvanced2 _ra2;
		
		// Stream <-> IStream wrapper
		private StreamWrapper _wrapper; 
		
		// WM Writer
		private IWMWriter _writer;
		private IWMWriterAdvanced _wa;

		// streams      
		private Stream _streamIn;

		private AutoResetEvent _evtStart = new AutoResetEvent(false);
		private object _lockRead = new object();
		private object _lockWrite = new object();
		private ByteQueue _qBytes = new ByteQueue();
		private bool _fWrittenData = false;
		private bool _fWriting = false;
		private SimpleIOAsyncResult _iar = null;
		/// <summary>
		/// Both arrays are indexed by reader output number and hold the matched writer input and
		/// profile stream, or -1 when none matched.
		/// </summary>
		private int[] _rgInputs;
		private int[] _rgStreams;
		private ulong _ulTime;

		private bool _fOpened = false;
		private NSSBufferQueue _buffers = new NSSBufferQueue();

		private int _ulTimeStart;
		private Timer _timer;
		#endregion

		#region Buffer Management
		/// <summary>
		/// Appends the bytes and, once they cover a parked read's count, clears _iar before calling
		/// back so that read is completed only once.
		/// </summary>
		private void AddBuffer(byte[] rgb)
		{
			_qBytes.CopyBytes(rgb);

			if (_iar != null &&
				_qBytes.Length >= _iar.Count)
			{
				SimpleIOAsyncResult iar = _iar;
				_iar = null;
				
				iar.DoCallback();
			}
		}
		
		/// <summary>
		/// For each reader output, picks the first writer input of the same media type that no
		/// earlier output took, and the profile stream whose connection name matches
		/// case-insensitively. It returns true once any input matched. With two audio outputs and
		/// inputs 0 and 1 both audio, output 0 gets input 0, and output 1 skips it and gets input
		/// 1.
		/// </summary>
		private bool BuildMap()
		{
			bool fResult = false;

			IWMProfile profileOut = (IWMProfile) _reader;
		
			uint cOutputs      = _reader.OutputCount;
			uint cWriterInputs = _writer.InputCount;
			uint cStreams      = profileOut.StreamCount;

			_rgInputs  = new int[cOutputs];
			_rgStreams = new int[cOutputs];
			
			for (int iStream = 0; iStream < cOutputs; iStream++)
			{
				IWMOutputMediaProps prop = _reader.GetOutputProps((uint) iStream);
				Guid Type = prop.Type;
				ushort cb = 0;
				// The first call, with a null buffer, returns the name length including its
				// terminator, which cb - 1 drops below.
				prop.GetConnectionName(null, ref cb);
				char[] rgName = new char[cb];
				prop.GetConnectionName(rgName, ref cb);
				string str = new string(rgName, 0, cb - 1);

				_rgInputs[iStream] = -1;
				_rgStreams[iStream] = -1;
					
				for (int iInput = 0; iInput < cWriterInputs; iInput++)
				{
					// make sure we didn't already use this one
					int i;
					for (i = 0; i < iStream; i++)
					{
						if (_rgInputs[i] == iInput) 
						{
							break;
						} 
					}

					if (i >= iStream)
					{
						IWMInputMediaProps props = (IWMInputMediaProps) _writer.GetInputProps((uint) iInput);
						if (Type == props.Type)
						{
							fResult = true;

							_rgInputs[iStream] = iInput;
							break;
						}
					}
				}

				for (int iProfStream = 0; iProfStream < cStreams; iProfStream++)
				{
					IWMStreamConfig config = (IWMStreamConfig) profileOut.GetStream((uint) iProfStream);
					ushort cb2 = 0;
					config.GetConnectionName(null, ref cb2);
					char[] rgConnectionName = new char[cb2];
					config.GetConnectionName(rgConnectionName, ref cb2);
					string strProfileConnectionName = new string(rgConnectionName, 0, cb2 - 1);

					if (String.Compare(str, strProfileConnectionName, true) == 0)
					{
						_rgStreams[iStream] = iProfStream;
						break;
					}
				}
			}

			return fResult;
		}
		
		/// <summary>
		/// For each matched output, copies the reader's media type onto its writer input, then
		/// copies the output's header attributes onto its profile stream; attributes the writer
		/// rejects are skipped by the empty catch.
		/// </summary>
		private unsafe void SetInputs()
		{
			IWMHeaderInfo infoIn  = (IWMHeaderInfo) _reader;
			IWMHeaderInfo infoOut = (IWMHeaderInfo) _writer;
			
			uint cOutputs = _reader.OutputCount;

			// map the writer inputs to reader outputs
			for (int iOutput = 0; iOutput < cOutputs; iOutput++)
			{
				// Set media properties			
				int iInput = _rgInputs[iOutput];
				if (iInput != -1) 
				{	
					// Only set the media properties on those inputs for which there is a match
					// NOTE: This matches the outputs and writer inputs based on media type.  This may not always
					// be the desired behavior
					IWMOutputMediaProps prop = (IWMOutputMediaProps) _reader.GetOutputProps((uint) iOutput);
					IWMInputMediaProps props = (IWMInputMediaProps) _writer.GetInputProps((uint) iInput);
					Guid Type = props.Type;
					uint cb = 0;				
					prop.GetMediaType(null, ref cb);
					byte[] pb = new byte[cb];
					// fixed pins the array so the pointer stays valid across the SDK calls that
					// fill it and read it.
					fixed (byte* pmt = &pb[0]) 
					{
						prop.GetMediaType(pmt, ref cb);
						props.SetMediaType(pmt);
					}				
					_writer.SetInputProps((uint) iInput, props);
				}

				// Set header properties
				int iStream = _rgStreams[iOutput];
				if (iStream != -1) 
				{			
					// Write each attribute
					uint cAttributes = infoIn.GetAttributeCount((ushort) iOutput);
					for (int iAttribute = 0; iAttribute < cAttributes; iAttribute++) 
					{
						// Get attribute properties
						ushort cchName = 0;
						ushort cbLength = 0;
						WMT_ATTR_DATATYPE wType;
						ushort wLanguage = (ushort) iStream; // Casting iStream to a WORD since we use the language information to transfer the stream index

						// Get name and value lengths
						infoIn.GetAttributeByIndex((ushort)iAttribute, ref wLanguage, null, ref cchName, out wType, null, ref cbLength);

						// Allocate buffers
						char[] pwszName = new char[cchName];
						byte[] pValue = new byte[cbLength];

						// Actually retrieve attributes
						infoIn.GetAttributeByIndex((ushort) iAttribute, ref wLanguage, pwszName, ref cchName, out wType, pValue, ref cbLength);

						// Actually set attributes
						string strName = new string(pwszName, 0, cchName - 1);
						try
						{
							infoOut.SetAttribute((ushort) iStream, strName, wType, pValue, cbLength);
						}
						catch {}
					} // for iAttribute
				} 
			} // for iStreams
		}
		#endregion

		#region Interop.IWMReaderCallback
		/// <summary>
		/// Forwards each decoded sample to the writer input mapped for its output, keeping its time
		/// and flags. Once OnEndWriting clears _writer, samples are dropped, and write failures are
		/// swallowed so the callback returns normally.
		/// </summary>
		public void OnSample(uint dwOutputNum, ulong cnsSampleTime, ulong cnsSampleDuration, WM_SF dwFlags, INSSBuffer pSample, IntPtr pvContext)
		{
			if (_writer == null)
			{
				return;
			}
			
			try
			{
				uint iInput = (uint) _rgInputs[dwOutputNum];
				_writer.WriteSample(iInput, cnsSampleTime, dwFlags, pSample);
			}
			catch (Exception) 
			{
			}
		}

		public unsafe void OnStatus(WMT_STATUS Status, int hr, WMT_ATTR_DATATYPE dwType, byte* pValue, IntPtr pvContext)
		{
			if (hr >= 0)
			{
				switch(Status)
				{
					case WMT_STATUS.WMT_OPENED:
						// Taking and nulling the event makes this branch fire only once, and
						// _fOpened is set before Set so that Initialize sees it on waking.
						if (_evtStart != null)
						{
							AutoResetEvent evt = _evtStart;
							_evtStart = null;

							_fOpened = true;
							evt.Set();
						}
						break;

					case WMT_STATUS.WMT_STARTED:
						// TickCount minus _ulTimeStart starts at 26000, so the first OnTimer
						// delivers (26000 + 1000) * 10000 = 270000000, just past the 260000000
						// delivered below; both values are in the 100-nanosecond units that
						// DeliverTime takes.
						_ulTimeStart = Environment.TickCount - 26000;
						if (_ra2 != null)
						{
							lock (_lockRead)
							{
								// just a  precaution,
								//  itll be stopped soon 
								if (_ra2 != null)
								{
									_ra2.DeliverTime(260000000);
								}
							}
						}
						break;
					
					case WMT_STATUS.WMT_STOPPED:
						// The stopped status releases the reader's advanced interface and then
						// ends writing, which brings the sink's OnEndWriting.
						if (_ra2 != null)
						{
							lock (_lockRead)
							{
								// just a  precaution,
								//  itll be stopped soon 
								if (_ra2 != null)
								{
									IWMReaderAdvanced2 ra2 = _ra2;
									_ra2 = null;
					
									try
									{
										Marshal.ReleaseComObject(ra2);
										Marshal.ReleaseComObject(ra2);
									}
									catch (Exception) 
									{
									}
								}
							}
						}
						
						if (_writer != null)
						{
							lock (_lockWrite)
							{
								// just a  precaution,
								//  itll be stopped soon 
								if (_writer != null)
								{
									try
									{
										_writer.EndWriting();
									}
									catch
									{
									}
								}
							}
						}
						break;
					
					case WMT_STATUS.WMT_EOF:
						StopReading();
						break;

					default:
						break;
				}
			}
			else
			{
				// A failing status wakes Initialize with _fOpened still false, so Initialize
				// returns, and the reader is stopped.
				if (_evtStart != null)
				{
					AutoResetEvent evt = _evtStart;
					_evtStart = null;
					
					evt.Set();
				}

				StopReading();
			}
		}

		public void OnStreamSample(ushort wStreamNum, ulong cnsSampleTime, ulong cnsSampleDuration, uint dwFlags, INSSBuffer pSample, IntPtr pvContext)
		{
		}
		#endregion

		#region Timer
		/// <summary>
		/// Change(-1, -1) disables the timer before disposal; the recheck under the lock lets only
		/// one caller dispose it.
		/// </summary>
		private void StopTimer()
		{
			if (_timer != null)
			{
				lock (this)
				{
					if (_timer != null)
					{
						_timer.Change(-1, -1);
						_timer.Dispose();
						_timer = null;
					}
				}
			}
		}
		#endregion

		#region Interop.IWMReaderCallbackAdvanced
		/// <summary>
		/// Converts TickCount - _ulTimeStart plus 1000 milliseconds into 100-nanosecond units; 5000
		/// ms after the started status that gives (31000 + 1000) * 10000 = 320000000.
		/// </summary>
		public void OnTimer(object obj)
		{
			if (_ra2 != null)
			{
				lock (_lockRead)
				{
					// just a  precaution, itll be stopped soon 
					if (_ra2 != null)
					{
						_ra2.DeliverTime((ulong) (Environment.TickCount - _ulTimeStart + 1000) * 10000);
					}
				}
			}
		}
		#endregion
		
		#region OnTime
		/// <summary>
		/// The first call starts the timer, which fires after 1 ms and then every 1000 ms until
		/// StopTimer.
		/// </summary>
		public void OnTime(ulong cnsCurrentTime, IntPtr pvContext)
		{
			if (_timer == null)
			{
				_timer = new Timer(new TimerCallback(OnTimer), null, 1, 1000);
			}
		}
		#endregion
		#region OnStreamSelection
		public void OnStreamSelection(ushort wStreamCount, ref ushort pStreamNumbers, ref WMT_STREAM_SELECTION pSelections, IntPtr pvContext)
		{
			
		}
		#endregion
		#region OnOutputPropsChanged
		public void OnOutputPropsChanged(uint dwOutputNum, ref _WMMediaType pMediaType, IntPtr pvContext)
		{
			
		}
		#endregion
		#region AllocateForStream
		public void AllocateForStream(ushort wStreamNum, uint cbBuffer, out INSSBuffer ppBuffer, IntPtr pvContext)
		{
			throw new NotSupportedException();
		}
		#endregion
		#region AllocateForOutput
		public void AllocateForOutput(uint dwOutputNum, uint cbBuffer, out INSSBuffer ppBuffer, IntPtr pvContext)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region Interop.IWMWriterSink methods
		/// <summary>
		/// Only headers that arrive before the first data unit reach _qBytes; later ones are
		/// dropped, since earlier output bytes may already have been read.
		/// </summary>
		public void OnHeader(INSSBuffer pHeader)
		{					
			if (!_fWrittenData)
			{
				WriteDataUnit(pHeader);
			}
		}
		
		public bool IsRealTime
		{
			get
			{ 
				return false; 
			}
		}

		/// <summary>
		/// Reuses buffers from _buffers; OnDataUnit returns each one to the pool after its bytes
		/// are copied.
		/// </summary>
		public INSSBuffer AllocateDataUnit(int cbDataUnit)
		{
			return _buffers.AllocateDataUnit(cbDataUnit);
		}

		public void OnDataUnit(INSSBuffer pDataUnit)
		{
			_fWrittenData = true;
			WriteDataUnit(pDataUnit);
			_buffers.ReleaseDataUnit(pDataUnit);
		}
		
		/// <summary>
		/// Clears _fWriting so later reads complete at once, detaches and releases the writer once
		/// under _lockWrite, then completes any parked read, which would otherwise wait for data
		/// that won't come.
		/// </summary>
		public void OnEndWriting()
		{
			_fWriting = false;

			if (_writer == null)
			{
				return;
			}
				
			lock (_lockWrite)
			{
				if (_writer == null)
				{
					return;
				}
				
				IWMWriter writer = _writer;
				IWMWriterAdvanced wa = _wa;
			
				_writer = null;
				_wa = null;
				
				try
				{
					wa.RemoveSink(this);
				}
				catch (Exception) 
				{
				}

				try
				{
					Marshal.ReleaseComObject(wa);
				}
				catch (Exception) 
				{
				}
				
				try
				{
					Marshal.ReleaseComObject(writer);
				}
				catch (Exception) 
				{
				}

				if (_iar != null)
				{
					_iar.DoCallback();
				}
			}
		}
		#endregion

		#region Buffer Management
		/// <summary>
		/// Copies the unit's bytes out of unmanaged memory into a new array for the queue; an
		/// exception drops that unit's bytes.
		/// </summary>
		private void WriteDataUnit(INSSBuffer pDataUnit)
		{
			byte[] rgb;
			try
			{
				IntPtr pb;
				int cb = pDataUnit.GetBufferAndLength(out pb);
				rgb = new byte[cb];
				System.Runtime.InteropServices.Marshal.Copy(pb, rgb, 0, cb);
				AddBuffer(rgb);
			}
			catch (Exception) 
			{
			}
		}
		#endregion
	}

	#region MyNSSBuffer
	/// <summary>
	/// A pool of data units. AllocateDataUnit dequeues until it finds one large enough, discarding
	/// smaller ones, or else makes a new one. With 1000 and 8000 queued and 4000 asked for, the
	/// 1000 unit is dropped and the 8000 unit returned.
	/// </summary>
	class NSSBufferQueue
	{
		public INSSBuffer AllocateDataUnit(int cbDataUnit)
		{
			lock (_qDataUnits)
			{
				while (_qDataUnits.Count > 0)
				{
					INSSBuffer buf = (INSSBuffer) _qDataUnits.Dequeue();
					if (buf.MaxLength >= cbDataUnit)
					{
						return buf;
					}
					// else discard buffer - it's too small for our needs
				}			
			}
					
			// If we make it here, we couldn't find a sufficiently large buffer
			return new DataUnit(cbDataUnit);				
		}

		public void ReleaseDataUnit(INSSBuffer buf)
		{
			lock (_qDataUnits)
			{
				_qDataUnits.Enqueue(buf);
			}
		}

		Queue _qDataUnits = new Queue();

		#region Buffer package
		/// <summary>
		/// Holds a CoTaskMem block of cbMax bytes that is freed only by the finalizer; Length is
		/// the filled count set through its setter, and MaxLength is the fixed capacity.
		/// </summary>
		private class DataUnit : INSSBuffer
		{
			public DataUnit(int cbMax)
			{
				_cbMax = cbMax;
				_pb    = Marshal.AllocCoTaskMem(cbMax);
			}

			~DataUnit()
			{
				Marshal.FreeCoTaskMem(_pb);
				_pb = IntPtr.Zero;
			}
			
			public int Length
			{
				get
				{
					return _cb;
				}
				set
				{
					_cb = value;
				}
			}

			public int MaxLength
			{
				get
				{
					return _cbMax;
				}
			}

			public IntPtr Buffer
			{
				get
				{
					return _pb;
				}
			}

			public int GetBufferAndLength(out IntPtr ppdwBuffer)
			{
				ppdwBuffer = _pb;
				return _cb;
			}

			private IntPtr _pb;
			private int _cb;
			private int _cbMax;
		}
		#endregion
	}
	#endregion

	#region class WMStreamSink
	/// <summary>
	/// An alternative sink that writes the writer's output straight to a Stream. The first header
	/// is written, later headers go as copies to OnAdditionalHeader, and OnEndWriting closes the
	/// stream.
	/// </summary>
	class WMStreamSink : IWMWriterSink
	{
		private Stream _stream;
		
		// Intermediate structure used during buffering while encoding/decoding
		private NSSBufferQueue _buffers = new NSSBufferQueue();

		public WMStreamSink(Stream stream) 
		{
			_stream = stream;
		}

		public delegate void AdditionalHeaderHandler(byte[] rgb);
		public event AdditionalHeaderHandler OnAdditionalHeader;

		private byte[] _rgb;

		private bool _fFirstHeader = true;

		#region IWMWriterSink methods
		public void OnHeader(INSSBuffer pHeader) 
		{
			if (_fFirstHeader) 
			{
				_fFirstHeader = false;
				WriteDataUnit(pHeader);
			}
			else 
			{
				if (OnAdditionalHeader != null)
				{
					IntPtr pb;
					int cb = pHeader.GetBufferAndLength(out pb);
					byte[] rgb = new byte[cb];
					System.Runtime.InteropServices.Marshal.Copy(pb, rgb, 0, cb);
					OnAdditionalHeader(rgb);
				}
			}
		}

		public bool IsRealTime 
		{
			get
			{ 
				return false; 
			}
		}

		public INSSBuffer AllocateDataUnit(int cbDataUnit) 
		{
			return _buffers.AllocateDataUnit(cbDataUnit);
		}

		public void OnDataUnit(INSSBuffer pDataUnit) 
		{
			WriteDataUnit(pDataUnit);
			_buffers.ReleaseDataUnit(pDataUnit);
		}
		#endregion

		private void WriteDataUnit(INSSBuffer buf)
		{
			try 
			{	
				IntPtr pb;
				int cb = buf.GetBufferAndLength(out pb);
				if (_rgb == null ||
					_rgb.Length < cb)
				{
					// _rgb is reused and grows only when too small, so only its first cb bytes are
					// written.
					_rgb = new byte[cb];
				}

				Marshal.Copy(pb, _rgb, 0, cb);	
				WriteBytes(_rgb, cb);
			}
			catch (Exception) 
			{
				throw;
			}
		}
		
		private void WriteBytes(byte[] rgb, int cb)
		{
			_stream.Write(rgb, 0, cb);
		}
		
		public void OnEndWriting()
		{
			_stream.Close();
			_stream = null;
		}

	}
	#endregion
}
