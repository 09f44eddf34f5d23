// Stand-in for a DirectShow pin (stubs/DirectShow): its filter, direction, one media type (a major
// type, no format) and the pin it is connected to. No samples flow: a pin tells which files reach
// it, in order (a group's output pin the files its group plays, a pass-through filter's output pin
// what reaches its input pin, an input pin what reaches the pin it is connected to).
using System;
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
	public class Pin : IPin
	{
		const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);

		private IBaseFilter mFilter;
		private PinDirection mDirection;
		private Guid mMajorType;
		private Pin mConnectedTo;

		/// <summary>
		/// A group's output pin: the files its group plays.
		/// </summary>
		internal string[] Files;

		/// <summary>
		/// A pass-through filter's output pin: its input pin.
		/// </summary>
		internal Pin PassesOn;

		internal Pin(IBaseFilter filter, PinDirection direction, Guid majorType)
		{
			mFilter = filter;
			mDirection = direction;
			mMajorType = majorType;
		}

		internal string[] Played
		{
			get
			{
				if (Files != null)
				{
					return Files;
				}
				Pin from = mDirection == PinDirection.Input ? mConnectedTo : PassesOn;
				return from == null ? new string[0] : from.Played;
			}
		}

		/// <summary>
		/// The filter graph connects two pins.
		/// </summary>
		internal void ConnectTo(Pin other)
		{
			mConnectedTo = other;
		}

		public PinDirection Direction
		{
			get { return mDirection; }
		}

		/// <summary>
		/// S_OK and the other pin, or VFW_E_NOT_CONNECTED and null.
		/// </summary>
		public int ConnectedTo(out IPin ppPin)
		{
			ppPin = mConnectedTo;
			return mConnectedTo == null ? VFW_E_NOT_CONNECTED : 0;
		}

		public void ConnectionMediaType(out AMMediaType pmt)
		{
			if (mConnectedTo == null)
			{
				throw new COMException("the pin is not connected", VFW_E_NOT_CONNECTED);
			}
			pmt = new AMMediaType();
			pmt.majorType = mMajorType;
		}

		public IEnumMediaTypes EnumMediaTypes
		{
			get { return new MediaTypeEnum(mMajorType); }
		}

		public void Connect(IPin pReceivePin, ref AMMediaType pmt) { throw new NotImplementedException(); }
		public void ReceiveConnection(IPin pConnector, ref AMMediaType pmt) { throw new NotImplementedException(); }
		public void Disconnect() { throw new NotImplementedException(); }
		public PinInfo PinInfo { get { throw new NotImplementedException(); } }
		public string Id { get { throw new NotImplementedException(); } }
		public void QueryAccept(ref AMMediaType pmt) { throw new NotImplementedException(); }
		public void QueryInternalConnections(out IPin apPin, ref uint nPin) { throw new NotImplementedException(); }
		public void EndOfStream() { throw new NotImplementedException(); }
		public void BeginFlush() { throw new NotImplementedException(); }
		public void EndFlush() { throw new NotImplementedException(); }
		public void NewSegment(long tStart, long tStop, double dRate) { throw new NotImplementedException(); }

		/// <summary>
		/// The pin's one media type, in task memory (the caller frees it).
		/// </summary>
		class MediaTypeEnum : IEnumMediaTypes
		{
			private Guid mMajorType;
			private bool mDone;

			internal MediaTypeEnum(Guid majorType)
			{
				mMajorType = majorType;
			}

			public void Next(int cMediaTypes, IntPtr[] ppMediaTypes, out int pcFetched)
			{
				pcFetched = 0;
				if (!mDone && cMediaTypes > 0)
				{
					AMMediaType mt = new AMMediaType();
					mt.majorType = mMajorType;
					ppMediaTypes[0] = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(AMMediaType)));
					Marshal.StructureToPtr(mt, ppMediaTypes[0], false);
					pcFetched = 1;
					mDone = true;
				}
			}

			public void Skip(int cMediaTypes) { throw new NotImplementedException(); }
			public void Reset() { throw new NotImplementedException(); }
			public void Clone(out IEnumMediaTypes ppEnum) { throw new NotImplementedException(); }
		}
	}
}
