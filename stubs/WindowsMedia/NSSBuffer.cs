// Stand-in for a Windows Media sample buffer (WMVCore.dll, stubs/WindowsMedia): bytes in native
// memory, as the reader hands its samples on.
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
	public class NSSBuffer : INSSBuffer, IDisposable
	{
		private IntPtr mBuffer;
		private int mMaxLength;
		private int mLength;

		internal NSSBuffer(int maxLength)
		{
			mMaxLength = maxLength;
			mBuffer = Marshal.AllocHGlobal(maxLength);
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal(mBuffer);
			mBuffer = IntPtr.Zero;
		}

		public int Length
		{
			get { return mLength; }
			set { mLength = value; }
		}

		public int MaxLength
		{
			get { return mMaxLength; }
		}

		public IntPtr Buffer
		{
			get { return mBuffer; }
		}

		public int GetBufferAndLength(out IntPtr ppdwBuffer)
		{
			ppdwBuffer = mBuffer;
			return mLength;
		}
	}
}
