// Stand-in for a qedit.dll group (DirectShow Editing Services, stubs/DirectShow): a composition
// that also keeps its output media type's major type, a copy of its format block and frame rate.
using System;
using System.Runtime.InteropServices;
using Interop.AXExtendLib;

namespace Interop.QEditLib
{
	public class AMTimelineGroup : AMTimelineComp, IAMTimelineGroup
	{
		private Guid mMajorType = Guid.Empty;
		private byte[] mFormat;
		private double mOutputFPS;
		private string mGroupName = "";

		/// <summary>
		/// The caller keeps and frees its format block, so its bytes are copied.
		/// </summary>
		public void SetMediaType(AMMediaType pVal)
		{
			mMajorType = pVal.majorType;
			mFormat = null;
			if (pVal.formatPtr != IntPtr.Zero && pVal.formatSize > 0)
			{
				mFormat = new byte[pVal.formatSize];
				Marshal.Copy(pVal.formatPtr, mFormat, 0, pVal.formatSize);
			}
		}

		public void SetOutputFPS(double FPS)
		{
			mOutputFPS = FPS;
		}

		public void GetOutputFPS(out double pFPS)
		{
			pFPS = mOutputFPS;
		}

		public void GetGroupName(out string pGroupName)
		{
			pGroupName = mGroupName;
		}

		/// <summary>
		/// Video when the media type says so; the XML writer reads it.
		/// </summary>
		internal Guid MajorType
		{
			get { return mMajorType; }
		}

		internal byte[] Format
		{
			get { return mFormat; }
		}

		public void SetTimeline(IAMTimeline pTimeline) { throw new NotImplementedException(); }
		public void GetTimeline(out IAMTimeline ppTimeline) { throw new NotImplementedException(); }
		public void GetPriority(out int pPriority) { throw new NotImplementedException(); }
		public void GetMediaType(AMMediaType pVal) { throw new NotImplementedException(); }
		public void SetGroupName(string pGroupName) { throw new NotImplementedException(); }
		public void SetPreviewMode(int fPreview) { throw new NotImplementedException(); }
		public void GetPreviewMode(out int pfPreview) { throw new NotImplementedException(); }
		public void SetMediaTypeForVB(int Val) { throw new NotImplementedException(); }
		public void GetOutputBuffering(out int pnBuffer) { throw new NotImplementedException(); }
		public void SetOutputBuffering(int nBuffer) { throw new NotImplementedException(); }
		public void SetSmartRecompressFormat(ref int pFormat) { throw new NotImplementedException(); }
		public void GetSmartRecompressFormat(out int ppFormat) { throw new NotImplementedException(); }
		public void IsSmartRecompressFormatSet(out int pVal) { throw new NotImplementedException(); }
		public void IsRecompressFormatDirty(out int pVal) { throw new NotImplementedException(); }
		public void ClearRecompressFormatDirty() { throw new NotImplementedException(); }
		public void SetRecompFormatFromSource(IAMTimelineSrc pSource) { throw new NotImplementedException(); }
	}
}
