// Stand-in for a Windows Media stream (WMVCore.dll, stubs/WindowsMedia): a profile's stream, which
// is also what the reader's outputs and the writer's inputs give (their media props). It keeps its
// major type and connection name, and a video stream its picture size and time a frame; its media
// type is only that major type.
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
	public class WMStreamConfig : IWMStreamConfig, IWMOutputMediaProps, IWMInputMediaProps
	{
		private Guid mType;
		private string mConnectionName;

		/// <summary>
		/// A video stream's picture size and time a frame (100 ns units), as its profile gives them.
		/// </summary>
		internal int Width;
		internal int Height;
		internal long TimePerFrame;

		internal WMStreamConfig(Guid type, string connectionName)
		{
			mType = type;
			mConnectionName = connectionName;
		}

		public Guid StreamType
		{
			get { return mType; }
		}

		public Guid Type
		{
			get { return mType; }
		}

		/// <summary>
		/// With a null array, the length with the terminator.
		/// </summary>
		public void GetConnectionName(char[] pwszName, ref ushort pcchName)
		{
			if (pwszName != null)
			{
				(mConnectionName + "\0").CopyTo(0, pwszName, 0, Math.Min(pcchName, mConnectionName.Length + 1));
			}
			pcchName = (ushort)(mConnectionName.Length + 1);
		}

		/// <summary>
		/// A WM_MEDIA_TYPE of the stream's major type, without a format block; with a null pType,
		/// its size.
		/// </summary>
		public unsafe void GetMediaType(byte* pType, ref uint pcbType)
		{
			if (pType != null)
			{
				_WMMediaType mt = new _WMMediaType();
				mt.majortype = mType;
				Marshal.StructureToPtr(mt, (IntPtr)pType, false);
			}
			pcbType = (uint)Marshal.SizeOf(typeof(_WMMediaType));
		}

		/// <summary>
		/// Nothing is encoded, so the type given is not kept.
		/// </summary>
		public unsafe void SetMediaType(byte* pType)
		{
		}

		public ushort StreamNumber { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public void GetStreamName(char[] pwszStreamName, ref ushort pcchStreamName) { throw new NotImplementedException(); }
		public void SetStreamName(string pwszStreamName) { throw new NotImplementedException(); }
		public void SetConnectionName(string pwszInputName) { throw new NotImplementedException(); }
		public uint Bitrate { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public uint BufferWindow { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public void GetStreamGroupName(char[] pwszName, ref ushort pcchName) { throw new NotImplementedException(); }
		public void GetGroupName(char[] pwszName, ref ushort pcchName) { throw new NotImplementedException(); }
	}
}
