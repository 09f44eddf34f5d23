// Stand-in for a Windows Media profile (WMVCore.dll, stubs/WindowsMedia): its version and its
// streams, which can be removed.
using System;
using System.Collections;

namespace Interop.WMFSDK
{
	public class WMProfile : IWMProfile
	{
		private uint mVersion;
		internal ArrayList Streams = new ArrayList();

		internal WMProfile(uint version)
		{
			mVersion = version;
		}

		public uint Version
		{
			get { return mVersion; }
		}

		public uint StreamCount
		{
			get { return (uint)Streams.Count; }
		}

		public IWMStreamConfig GetStream(uint dwStreamIndex)
		{
			return (IWMStreamConfig)Streams[(int)dwStreamIndex];
		}

		public void RemoveStream(IWMStreamConfig pConfig)
		{
			Streams.Remove(pConfig);
		}

		/// <summary>
		/// These throw in this stub, unlike the real profile, which supports names, descriptions,
		/// adding and making streams, and mutual exclusions.
		/// </summary>
		public void GetName(char[] pwszName, ref uint pcchName) { throw new NotImplementedException(); }
		public void SetName(string pwszName) { throw new NotImplementedException(); }
		public void GetDescription(char[] pwszDescription, ref uint pcchDescription) { throw new NotImplementedException(); }
		public void SetDescription(string pwszDescription) { throw new NotImplementedException(); }
		public IWMStreamConfig GetStreamByNumber(ushort wStreamNum) { throw new NotImplementedException(); }
		public void RemoveStreamByNumber(ushort wStreamNum) { throw new NotImplementedException(); }
		public void AddStream(IWMStreamConfig pConfig) { throw new NotImplementedException(); }
		public void ReconfigStream(IWMStreamConfig pConfig) { throw new NotImplementedException(); }
		public IWMStreamConfig CreateNewStream(ref Guid guidStreamType) { throw new NotImplementedException(); }
		public uint MutualExclusionCount { get { throw new NotImplementedException(); } }
		public IWMMutualExclusion GetMutualExclusion(uint dwMEIndex) { throw new NotImplementedException(); }
		public void RemoveMutualExclusion(IWMMutualExclusion pME) { throw new NotImplementedException(); }
		public void AddMutualExclusion(IWMMutualExclusion pME) { throw new NotImplementedException(); }
		public IWMMutualExclusion CreateNewMutualExclusion() { throw new NotImplementedException(); }
	}
}
