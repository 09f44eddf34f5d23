// Stand-in for a qedit.dll group (DirectShow Editing Services, stubs/DirectShow): a composition
// that also keeps its output media type (with a copy of its format block), frame rate, name and
// preview mode.
using System;
using System.Runtime.InteropServices;
using Interop.AXExtendLib;

namespace Interop.QEditLib
{
	public class AMTimelineGroup : AMTimelineComp, IAMTimelineGroup
	{
		private IAMTimeline mOwner;
		private AMMediaType mMediaType;
		private byte[] mFormat;
		private double mOutputFPS;
		private string mGroupName = "";
		private int mPreviewMode = 1;

		internal AMTimelineGroup(AMTimelineClass timeline) : base(timeline, TIMELINE_MAJOR_TYPE.TIMELINE_MAJOR_TYPE_GROUP)
		{
		}

		public void SetTimeline(IAMTimeline pTimeline)
		{
			mOwner = pTimeline;
		}

		public void GetTimeline(out IAMTimeline ppTimeline)
		{
			ppTimeline = mOwner;
		}

		public void GetPriority(out int pPriority)
		{
			pPriority = mOwner == null ? -1 : ((AMTimelineClass)mOwner).Groups.IndexOf(this);
		}

		/// <summary>
		/// The caller keeps and frees its format block, so its bytes are copied.
		/// </summary>
		public void SetMediaType(AMMediaType pVal)
		{
			mMediaType = new AMMediaType();
			mMediaType.majorType = pVal.majorType;
			mMediaType.subType = pVal.subType;
			mMediaType.fixedSizeSamples = pVal.fixedSizeSamples;
			mMediaType.temporalCompression = pVal.temporalCompression;
			mMediaType.sampleSize = pVal.sampleSize;
			mMediaType.formatType = pVal.formatType;
			mFormat = null;
			if (pVal.formatPtr != IntPtr.Zero && pVal.formatSize > 0)
			{
				mFormat = new byte[pVal.formatSize];
				Marshal.Copy(pVal.formatPtr, mFormat, 0, pVal.formatSize);
			}
		}

		/// <summary>
		/// The format block handed out is the caller's to free (CoTaskMem), as in DirectShow.
		/// </summary>
		public void GetMediaType(AMMediaType pVal)
		{
			if (mMediaType == null)
			{
				throw new COMException("the group has no media type", unchecked((int)0x80004005));
			}
			pVal.majorType = mMediaType.majorType;
			pVal.subType = mMediaType.subType;
			pVal.fixedSizeSamples = mMediaType.fixedSizeSamples;
			pVal.temporalCompression = mMediaType.temporalCompression;
			pVal.sampleSize = mMediaType.sampleSize;
			pVal.formatType = mMediaType.formatType;
			pVal.unkPtr = IntPtr.Zero;
			pVal.formatSize = mFormat == null ? 0 : mFormat.Length;
			pVal.formatPtr = IntPtr.Zero;
			if (mFormat != null)
			{
				pVal.formatPtr = Marshal.AllocCoTaskMem(mFormat.Length);
				Marshal.Copy(mFormat, 0, pVal.formatPtr, mFormat.Length);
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

		public void SetGroupName(string pGroupName)
		{
			mGroupName = pGroupName == null ? "" : pGroupName;
		}

		public void GetGroupName(out string pGroupName)
		{
			pGroupName = mGroupName;
		}

		public void SetPreviewMode(int fPreview)
		{
			mPreviewMode = fPreview;
		}

		public void GetPreviewMode(out int pfPreview)
		{
			pfPreview = mPreviewMode;
		}

		/// <summary>
		/// Video when the media type says so; the XML writer and render engine read it.
		/// </summary>
		internal Guid MajorType
		{
			get { return mMediaType == null ? Guid.Empty : mMediaType.majorType; }
		}

		internal byte[] Format
		{
			get { return mFormat; }
		}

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
