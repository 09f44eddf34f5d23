// Stand-in for the Windows Media Format runtime's writer (WMVCore.dll, stubs/WindowsMedia):
// encodes nothing. It has an input a stream of its profile and hands what it is given to its
// sinks as it is: an empty header at the start (it makes no content of its own), a data unit a
// sample, the end. It keeps the metadata (attributes) set on it, for the ASF writer filter
// (WMAsfWriter), and takes input settings without keeping them.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
	public class WMWriter : IWMWriter, IWMWriterAdvanced2, IWMHeaderInfo
	{
		private WMProfile mProfile;
		private ArrayList mSinks = new ArrayList();

		/// <summary>
		/// Name and value (the bytes given) of each attribute, in the order set.
		/// </summary>
		internal ArrayList Attributes = new ArrayList();

		public void SetProfile(IWMProfile pProfile)
		{
			mProfile = (WMProfile)pProfile;
		}

		public uint InputCount
		{
			get { return mProfile.StreamCount; }
		}

		public IWMInputMediaProps GetInputProps(uint dwInputNum)
		{
			return (IWMInputMediaProps)mProfile.Streams[(int)dwInputNum];
		}

		/// <summary>
		/// Nothing is encoded, so the input's type is not kept.
		/// </summary>
		public void SetInputProps(uint dwInputNum, IWMInputMediaProps pInput)
		{
		}

		public void SetInputSetting(uint dwInputNum, string pszName, WMT_ATTR_DATATYPE Type, ref byte pValue, ushort cbLength)
		{
		}

		public void SetAttribute(ushort wStreamNum, string pszName, WMT_ATTR_DATATYPE Type, byte[] pValue, ushort cbLength)
		{
			byte[] value = new byte[cbLength];
			Array.Copy(pValue, value, cbLength);
			Attributes.Add(new DictionaryEntry(pszName, value));
		}

		public uint SinkCount
		{
			get { return (uint)mSinks.Count; }
		}

		public IWMWriterSink GetSink(uint dwSinkNum)
		{
			return (IWMWriterSink)mSinks[(int)dwSinkNum];
		}

		public void AddSink(IWMWriterSink pSink)
		{
			mSinks.Add(pSink);
		}

		public void RemoveSink(IWMWriterSink pSink)
		{
			mSinks.Remove(pSink);
		}

		public void BeginWriting()
		{
			foreach (IWMWriterSink sink in mSinks.ToArray())
			{
				sink.OnHeader(Copy(sink, IntPtr.Zero, 0));
			}
		}

		public void WriteSample(uint dwInputNum, ulong cnsSampleTime, WM_SF dwFlags, INSSBuffer pSample)
		{
			if (dwInputNum >= InputCount)
			{
				throw new ArgumentOutOfRangeException("dwInputNum");
			}
			IntPtr bytes;
			int length = pSample.GetBufferAndLength(out bytes);
			foreach (IWMWriterSink sink in mSinks.ToArray())
			{
				sink.OnDataUnit(Copy(sink, bytes, length));
			}
		}

		/// <summary>
		/// A sink may remove itself when it hears of the end.
		/// </summary>
		public void EndWriting()
		{
			foreach (IWMWriterSink sink in mSinks.ToArray())
			{
				sink.OnEndWriting();
			}
		}

		/// <summary>
		/// A data unit of the sink's own with the bytes given.
		/// </summary>
		static INSSBuffer Copy(IWMWriterSink sink, IntPtr bytes, int length)
		{
			INSSBuffer unit = sink.AllocateDataUnit(length);
			byte[] copy = new byte[length];
			if (length > 0)
			{
				Marshal.Copy(bytes, copy, 0, length);
				Marshal.Copy(copy, 0, unit.Buffer, length);
			}
			unit.Length = length;
			return unit;
		}

		public void SetProfileByID(ref Guid guidProfile) { throw new NotImplementedException(); }
		public void SetOutputFilename(string pwszFilename) { throw new NotImplementedException(); }
		public uint GetInputFormatCount(uint dwInputNumber) { throw new NotImplementedException(); }
		public IWMInputMediaProps GetInputFormat(uint dwInputNumber, uint dwFormatNumber) { throw new NotImplementedException(); }
		public INSSBuffer AllocateSample(uint dwSampleSize) { throw new NotImplementedException(); }
		public void Flush() { throw new NotImplementedException(); }
		public void WriteStreamSample(ushort wStreamNum, ulong cnsSampleTime, uint msSampleSendTime, ulong cnsSampleDuration, uint dwFlags, INSSBuffer pSample) { throw new NotImplementedException(); }
		public void SetLiveSource(bool fIsLiveSource) { throw new NotImplementedException(); }
		public void IsRealTime(out bool pfRealTime) { throw new NotImplementedException(); }
		public void GetWriterTime(out ulong pcnsCurrentTime) { throw new NotImplementedException(); }
		public void GetStatistics(ushort wStreamNum, out _WMWriterStatistics pStats) { throw new NotImplementedException(); }
		public void SetSyncTolerance(uint msWindow) { throw new NotImplementedException(); }
		public void GetSyncTolerance(out uint pmsWindow) { throw new NotImplementedException(); }
		public void GetInputSetting(uint dwInputNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength) { throw new NotImplementedException(); }
		public uint GetAttributeCount(ushort wStreamNum) { throw new NotImplementedException(); }
		public void GetAttributeByIndex(ushort wIndex, ref ushort pwStreamNum, char[] pwszName, ref ushort pcchNameLen, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength) { throw new NotImplementedException(); }
		public void GetAttributeByName(ref ushort pwStreamNum, string pszName, out WMT_ATTR_DATATYPE pType, byte[] pValue, ref ushort pcbLength) { throw new NotImplementedException(); }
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
