// Stand-in for a DirectShow filter (stubs/DirectShow), the base of the stand-in's filters: it
// keeps its pins and the graph it was added to. The filter graph stops it at the graph's end;
// nothing else of its state is kept.
using System;
using System.Collections;

namespace Interop.AXExtendLib
{
	public class Filter : IBaseFilter
	{
		internal ArrayList Pins = new ArrayList();

		/// <summary>
		/// The graph the filter was added to (the graph calls JoinFilterGraph); null before.
		/// </summary>
		protected IFilterGraph Graph;

		public IEnumPins EnumPins
		{
			get { return new PinEnum(Pins); }
		}

		public virtual void Stop()
		{
		}

		public void JoinFilterGraph(IFilterGraph pGraph, string pName)
		{
			Graph = pGraph;
		}

		public Guid ClassID { get { throw new NotImplementedException(); } }
		public void Pause() { throw new NotImplementedException(); }
		public void Run(long tStart) { throw new NotImplementedException(); }
		public void GetState(uint dwMilliSecsTimeout, out FilterState State) { throw new NotImplementedException(); }
		public IReferenceClock SyncSource { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public IPin FindPin(string Id) { throw new NotImplementedException(); }
		public FilterInfo QueryFilterInfo { get { throw new NotImplementedException(); } }
		public void QueryVendorInfo(out string pVendorInfo) { throw new NotImplementedException(); }

		class PinEnum : IEnumPins
		{
			private IPin[] mPins;
			private int mNext;

			internal PinEnum(ArrayList pins)
			{
				mPins = (IPin[])pins.ToArray(typeof(IPin));
			}

			public void Next(uint cPins, out IPin ppPins, out uint pcFetched)
			{
				ppPins = null;
				pcFetched = 0;
				if (cPins > 0 && mNext < mPins.Length)
				{
					ppPins = mPins[mNext++];
					pcFetched = 1;
				}
			}

			public void Skip(uint cPins) { throw new NotImplementedException(); }
			public void Reset() { throw new NotImplementedException(); }
			public IEnumPins Clone() { throw new NotImplementedException(); }
		}
	}
}
