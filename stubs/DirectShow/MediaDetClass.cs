// Stand-in for qedit.dll's media detector (DirectShow Editing Services, stubs/DirectShow): gives
// what a file's own header plainly says. A picture (BMP, PNG, GIF, JPEG) is one video stream of
// length 0 with its width and height; a WAV file is one audio stream whose length is its data over
// its byte rate; an AVI file has the streams its header lists (strh: video or audio, each as long as
// its frames over their rate) and the picture size of its main header (avih); a file the ASF writer
// stand-in wrote (stubs/WindowsMedia/WMAsfWriter.cs) has the streams its stream lines tell (video:
// picture size, time a frame and length; audio: length). Any other file has no streams here. It
// decodes nothing: a frame grab is a blank picture of the size asked for.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Interop.AXExtendLib;

namespace Interop.QEditLib
{
	public class MediaDetClass : IMediaDet
	{
		static readonly Guid FormatVideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");
		static readonly Guid FormatWaveFormatEx = new Guid("05589F81-C356-11CE-BF01-00AA0055595A");

		private string mFilename;
		private int mStreams;
		private int mCurrentStream;
		private Guid mStreamType = Guid.Empty;
		private double mStreamLength;
		private int mWidth;
		private int mHeight;
		private long mTimePerFrame;
		private byte[] mWaveFormat;
		private Guid[] mStreamTypes;
		private double[] mStreamLengths;

		public string Filename
		{
			get { return mFilename; }
			set
			{
				mFilename = value;
				mStreams = 0;
				mCurrentStream = 0;
				mStreamType = Guid.Empty;
				mStreamLength = 0;
				mTimePerFrame = 0;
				mWaveFormat = null;
				mStreamTypes = null;
				byte[] head;
				using (FileStream file = File.OpenRead(value))
				{
					head = new byte[(int)Math.Min(file.Length, 262144)];
					int read = 0;
					while (read < head.Length)
					{
						int n = file.Read(head, read, head.Length - read);
						if (n <= 0)
						{
							break;
						}
						read += n;
					}
				}
				if (ReadPictureSize(head))
				{
					mStreams = 1;
					mStreamType = MEDIATYPE.Video;
				}
				else if (ReadWave(head))
				{
					mStreams = 1;
					mStreamType = MEDIATYPE.Audio;
				}
				else if (ReadAvi(head) || ReadAsfWriterFile(head))
				{
					mStreams = mStreamTypes.Length;
					CurrentStream = 0;
				}
			}
		}

		public int OutputStreams
		{
			get { return mStreams; }
		}

		public int CurrentStream
		{
			get { return mCurrentStream; }
			set
			{
				if (value < 0 || value >= mStreams)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				mCurrentStream = value;
				if (mStreamTypes != null)
				{
					mStreamType = mStreamTypes[value];
					mStreamLength = mStreamLengths[value];
				}
			}
		}

		public Guid StreamType
		{
			get { return mStreamType; }
		}

		public string StreamTypeB
		{
			get { throw new NotImplementedException(); }
		}

		public double StreamLength
		{
			get { return mStreamLength; }
		}

		public double FrameRate
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// A picture's type carries a VIDEOINFOHEADER with its size (and time a frame, where the
		/// file tells it), a WAV file's its WAVEFORMATEX;
		/// the format block is the caller's to free (CoTaskMem).
		/// </summary>
		public void get_StreamMediaType(AMMediaType pVal)
		{
			if (mStreams == 0)
			{
				throw new COMException("the file has no streams", unchecked((int)0x80004005));
			}
			pVal.majorType = mStreamType;
			pVal.unkPtr = IntPtr.Zero;
			if (mStreamType == MEDIATYPE.Video)
			{
				VIDEOINFOHEADER vih = new VIDEOINFOHEADER();
				vih.AvgTimePerFrame = mTimePerFrame;
				vih.bmiHeader.biSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
				vih.bmiHeader.biWidth = mWidth;
				vih.bmiHeader.biHeight = mHeight;
				vih.bmiHeader.biPlanes = 1;
				vih.bmiHeader.biBitCount = 24;
				vih.bmiHeader.biSizeImage = Math.Abs(mWidth * mHeight) * 3;
				pVal.formatType = FormatVideoInfo;
				pVal.formatSize = Marshal.SizeOf(typeof(VIDEOINFOHEADER));
				pVal.formatPtr = Marshal.AllocCoTaskMem(pVal.formatSize);
				Marshal.StructureToPtr(vih, pVal.formatPtr, false);
			}
			else
			{
				pVal.formatType = FormatWaveFormatEx;
				pVal.formatSize = mWaveFormat.Length;
				pVal.formatPtr = Marshal.AllocCoTaskMem(mWaveFormat.Length);
				Marshal.Copy(mWaveFormat, 0, pVal.formatPtr, mWaveFormat.Length);
			}
		}

		bool ReadPictureSize(byte[] h)
		{
			if (h.Length >= 26 && h[0] == 'B' && h[1] == 'M')
			{
				mWidth = BitConverter.ToInt32(h, 18);
				mHeight = BitConverter.ToInt32(h, 22);
				return true;
			}
			if (h.Length >= 24 && h[0] == 0x89 && h[1] == 'P' && h[2] == 'N' && h[3] == 'G')
			{
				mWidth = BigEndian(h, 16, 4);
				mHeight = BigEndian(h, 20, 4);
				return true;
			}
			if (h.Length >= 10 && Encoding.ASCII.GetString(h, 0, 4) == "GIF8")
			{
				mWidth = BitConverter.ToUInt16(h, 6);
				mHeight = BitConverter.ToUInt16(h, 8);
				return true;
			}
			if (h.Length >= 4 && h[0] == 0xFF && h[1] == 0xD8)
			{
				// markers up to the frame header (SOF0..SOF15 but DHT, JPG and DAC)
				int at = 2;
				while (at + 9 < h.Length && h[at] == 0xFF)
				{
					byte marker = h[at + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						mHeight = BigEndian(h, at + 5, 2);
						mWidth = BigEndian(h, at + 7, 2);
						return true;
					}
					at += 2 + BigEndian(h, at + 2, 2);
				}
			}
			return false;
		}

		bool ReadWave(byte[] h)
		{
			if (h.Length < 12 || Encoding.ASCII.GetString(h, 0, 4) != "RIFF" || Encoding.ASCII.GetString(h, 8, 4) != "WAVE")
			{
				return false;
			}
			int byteRate = 0;
			int at = 12;
			while (at + 8 <= h.Length)
			{
				string id = Encoding.ASCII.GetString(h, at, 4);
				int size = BitConverter.ToInt32(h, at + 4);
				if (id == "fmt " && at + 8 + size <= h.Length && size >= 16)
				{
					mWaveFormat = new byte[Math.Max(18, size)];
					Array.Copy(h, at + 8, mWaveFormat, 0, size);
					byteRate = BitConverter.ToInt32(h, at + 16);
				}
				else if (id == "data" && mWaveFormat != null && byteRate > 0)
				{
					mStreamLength = (double)(uint)size / byteRate;
					return true;
				}
				at += 8 + size + (size & 1);
			}
			return false;
		}

		/// <summary>
		/// RIFF AVI: the picture size of avih, and a stream a strh (type vids or auds, dwScale,
		/// dwRate and dwLength), in the hdrl list.
		/// </summary>
		bool ReadAvi(byte[] h)
		{
			if (h.Length < 24 || Encoding.ASCII.GetString(h, 0, 4) != "RIFF" || Encoding.ASCII.GetString(h, 8, 4) != "AVI ")
			{
				return false;
			}
			System.Collections.ArrayList types = new System.Collections.ArrayList();
			System.Collections.ArrayList lengths = new System.Collections.ArrayList();
			int at = 12;
			while (at + 8 <= h.Length)
			{
				string id = Encoding.ASCII.GetString(h, at, 4);
				int size = BitConverter.ToInt32(h, at + 4);
				if (id == "LIST" && at + 12 <= h.Length)
				{
					string list = Encoding.ASCII.GetString(h, at + 8, 4);
					if (list == "movi")
					{
						break;
					}
					// into the hdrl and strl lists
					at += 12;
					continue;
				}
				if (id == "avih" && at + 8 + 40 <= h.Length)
				{
					mWidth = BitConverter.ToInt32(h, at + 8 + 32);
					mHeight = BitConverter.ToInt32(h, at + 8 + 36);
				}
				else if (id == "strh" && at + 8 + 36 <= h.Length)
				{
					string type = Encoding.ASCII.GetString(h, at + 8, 4);
					uint scale = BitConverter.ToUInt32(h, at + 8 + 20);
					uint rate = BitConverter.ToUInt32(h, at + 8 + 24);
					uint length = BitConverter.ToUInt32(h, at + 8 + 32);
					if ((type == "vids" || type == "auds") && rate > 0)
					{
						types.Add(type == "vids" ? MEDIATYPE.Video : MEDIATYPE.Audio);
						lengths.Add((double)length * scale / rate);
					}
				}
				at += 8 + size + (size & 1);
			}
			return KeepStreams(types, lengths);
		}

		/// <summary>
		/// The streams a header listed (their types and lengths, in seconds); false when it listed none.
		/// </summary>
		bool KeepStreams(System.Collections.ArrayList types, System.Collections.ArrayList lengths)
		{
			if (types.Count == 0)
			{
				return false;
			}
			mStreamTypes = (Guid[])types.ToArray(typeof(Guid));
			mStreamLengths = (double[])lengths.ToArray(typeof(double));
			return true;
		}

		/// <summary>
		/// The ASF writer stand-in's file: its metadata lines, then a line a stream, "Stream: video
		/// WIDTHxHEIGHT TIME-A-FRAME LENGTH" or "Stream: audio LENGTH" (100 ns units), then the
		/// bytes played into it.
		/// </summary>
		bool ReadAsfWriterFile(byte[] h)
		{
			System.Collections.ArrayList types = new System.Collections.ArrayList();
			System.Collections.ArrayList lengths = new System.Collections.ArrayList();
			int at = 0;
			while (true)
			{
				int end = at;
				while (end + 1 < h.Length && (h[end] != '\r' || h[end + 1] != '\n'))
				{
					end++;
				}
				if (end + 1 >= h.Length)
				{
					break;
				}
				string[] words = Encoding.UTF8.GetString(h, at, end - at).Split(' ');
				at = end + 2;
				if (words.Length == 5 && words[0] == "Stream:" && words[1] == "video")
				{
					string[] size = words[2].Split('x');
					mWidth = int.Parse(size[0], CultureInfo.InvariantCulture);
					mHeight = int.Parse(size[1], CultureInfo.InvariantCulture);
					mTimePerFrame = long.Parse(words[3], CultureInfo.InvariantCulture);
					types.Add(MEDIATYPE.Video);
					lengths.Add(long.Parse(words[4], CultureInfo.InvariantCulture) / 10000000.0);
				}
				else if (words.Length == 3 && words[0] == "Stream:" && words[1] == "audio")
				{
					types.Add(MEDIATYPE.Audio);
					lengths.Add(long.Parse(words[2], CultureInfo.InvariantCulture) / 10000000.0);
				}
				else if (types.Count > 0)
				{
					// the bytes played into it
					break;
				}
			}
			return KeepStreams(types, lengths);
		}

		/// <summary>
		/// A blank (black) 24-bit picture of the size asked for: its BITMAPINFOHEADER and rows;
		/// with no buffer, its size.
		/// </summary>
		public void GetBitmapBits(double StreamTime, ref int pBufferSize, byte[] pBuffer, int Width, int Height)
		{
			int header = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
			int size = header + ((Width * 3 + 3) & ~3) * Height;
			if (pBuffer != null)
			{
				BITMAPINFOHEADER bih = new BITMAPINFOHEADER();
				bih.biSize = header;
				bih.biWidth = Width;
				bih.biHeight = Height;
				bih.biPlanes = 1;
				bih.biBitCount = 24;
				IntPtr at = Marshal.AllocCoTaskMem(header);
				Marshal.StructureToPtr(bih, at, false);
				Marshal.Copy(at, pBuffer, 0, header);
				Marshal.FreeCoTaskMem(at);
			}
			pBufferSize = size;
		}

		static int BigEndian(byte[] h, int at, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
			{
				value = (value << 8) | h[at + i];
			}
			return value;
		}

		public object Filter
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public ISampleGrabber SampleGrabber
		{
			get { throw new NotImplementedException(); }
		}

		public void WriteBitmapBits(double StreamTime, int Width, int Height, string Filename) { throw new NotImplementedException(); }
		public void EnterBitmapGrabMode(double SeekTime) { throw new NotImplementedException(); }
	}
}
