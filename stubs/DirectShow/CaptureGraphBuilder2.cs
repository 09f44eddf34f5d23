// Stand-in for qcap.dll's capture graph builder (DirectShow, stubs/DirectShow): keeps the graph it
// works on. The multiplexer SetOutputFileName would make is a filter class; none is registered
// here, so it fails as DirectShow does for an unregistered class.
using System;
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
	public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
	{
		const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		private IGraphBuilder mGraph;

		public IGraphBuilder Filtergraph
		{
			get { return mGraph; }
			set { mGraph = value; }
		}

		public void SetOutputFileName(ref Guid pType, string lpstrFile, out IBaseFilter ppf, out IFileSinkFilter ppSink)
		{
			throw new COMException("Class not registered: " + pType.ToString("B"), REGDB_E_CLASSNOTREG);
		}

		public void RemoteFindInterface(ref Guid pCategory, ref Guid pType, IBaseFilter pf, ref Guid riid, out object ppint) { throw new NotImplementedException(); }
		public void RenderStreamUNTESTED(ref Guid pCategory, ref Guid pType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer) { throw new NotImplementedException(); }
		public void ControlStream(ref Guid pCategory, ref Guid pType, IBaseFilter pFilter, ref long pstart, ref long pstop, ushort wStartCookie, ushort wStopCookie) { throw new NotImplementedException(); }
		public void AllocCapFile(string lpstr, ulong dwlSize) { throw new NotImplementedException(); }
		public void CopyCaptureFile(string lpwstrOld, string lpwstrNew, int fAllowEscAbort, IAMCopyCaptureFileProgress pCallback) { throw new NotImplementedException(); }
		public void FindPin(object pSource, PinDirection pindir, ref Guid pCategory, ref Guid pType, int fUnconnected, int num, out IPin ppPin) { throw new NotImplementedException(); }
	}
}
