// Stand-in for the WM ASF Writer filter (qasf.dll over the Windows Media Format runtime,
// stubs/WindowsMedia, compiled into 004 in place of 004_Interop/src/AXExtendLib/WMAsfWriter.cs):
// encodes nothing. It takes its file name and profile, has an input pin for each stream of its
// profile (of the stream's type), gives its writer (WMWriter) through QueryService, and when the
// graph has run to its end (the graph stops it) writes its file: what reached it, the metadata
// set on its writer (a line "name: value" each), a line for each stream of its profile (as the
// file's header tells its streams: "Stream: video WIDTHxHEIGHT TIME-A-FRAME LENGTH" or
// "Stream: audio LENGTH", times in 100 ns units, the length the graph's position at its end) and
// then the bytes of the files played into its input pins, in order; no content of its own.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using Interop.WMFSDK;

namespace Interop.AXExtendLib
{
	public class WMAsfWriter : Filter, IFileSinkFilter, IConfigAsfWriter, IServiceProvider
	{
		private string mFileName;
		private IWMProfile mProfile;
		private WMWriter mWriter = new WMWriter();

		public void SetFileName(string pszFileName, ref AMMediaType pmt)
		{
			mFileName = pszFileName;
		}

		/// <summary>
		/// Null before a profile is set.
		/// </summary>
		public IWMProfile CurrentProfile
		{
			get { return mProfile; }
		}

		public void ConfigureFilterUsingProfile(IWMProfile pProfile)
		{
			mProfile = pProfile;
			mWriter.SetProfile(pProfile);
			Pins.Clear();
			for (uint i = 0; i < pProfile.StreamCount; i++)
			{
				Pins.Add(new Pin(this, PinDirection.Input, pProfile.GetStream(i).StreamType));
			}
		}

		/// <summary>
		/// The writer, whatever the interface asked for.
		/// </summary>
		public object QueryService(ref Guid guidService, ref Guid riid)
		{
			return mWriter;
		}

		public override void Stop()
		{
			if (mFileName == null || mFileName.Length == 0)
			{
				return;
			}
			long length;
			((IMediaSeeking)Graph).GetCurrentPosition(out length);
			using (FileStream file = new FileStream(mFileName, FileMode.Create, FileAccess.Write))
			{
				foreach (DictionaryEntry attribute in mWriter.Attributes)
				{
					byte[] line = Encoding.UTF8.GetBytes(attribute.Key + ": " + Encoding.Unicode.GetString((byte[])attribute.Value) + "\r\n");
					file.Write(line, 0, line.Length);
				}
				for (uint i = 0; i < mProfile.StreamCount; i++)
				{
					WMStreamConfig stream = (WMStreamConfig)mProfile.GetStream(i);
					string text = stream.StreamType == MEDIATYPE.Video
						? String.Format(CultureInfo.InvariantCulture, "Stream: video {0}x{1} {2} {3}\r\n", stream.Width, stream.Height, stream.TimePerFrame, length)
						: String.Format(CultureInfo.InvariantCulture, "Stream: audio {0}\r\n", length);
					byte[] line = Encoding.UTF8.GetBytes(text);
					file.Write(line, 0, line.Length);
				}
				foreach (Pin pin in Pins)
				{
					foreach (string played in pin.Played)
					{
						byte[] bytes = File.ReadAllBytes(played);
						file.Write(bytes, 0, bytes.Length);
					}
				}
			}
		}

		public void GetCurFile(out string ppszFileName, out AMMediaType pmt) { throw new NotImplementedException(); }
		public void ConfigureFilterUsingProfileId(int dwProfileId) { throw new NotImplementedException(); }
		public void GetCurrentProfileId(out int pdwProfileId) { throw new NotImplementedException(); }
		public void ConfigureFilterUsingProfileGuid(Guid guidProfile) { throw new NotImplementedException(); }
		public void GetCurrentProfileGuid(out Guid pProfileGuid) { throw new NotImplementedException(); }
		public void SetIndexMode(bool bIndexFile) { throw new NotImplementedException(); }
		public void GetIndexMode(out bool pbIndexFile) { throw new NotImplementedException(); }
	}
}
