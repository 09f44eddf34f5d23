/*
 * Managed binding for a timeline group, the top-level container that ties a timeline to one output
 * media type, frame rate, name, preview mode, output buffering and recompression format. Methods
 * map to COM vtable slots in declaration order, so the order must stay as it is. A failing HRESULT
 * surfaces as an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    [ComImport, Guid("9EED4F00-B8A6-11D2-8023-00C0DF10D434"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineGroup
    {
        void SetTimeline(IAMTimeline pTimeline);
        void GetTimeline(out IAMTimeline ppTimeline);
        void GetPriority(out int pPriority);
        void GetMediaType([Out] Interop.AXExtendLib.AMMediaType pVal);
        void SetMediaType([In] Interop.AXExtendLib.AMMediaType pVal);
        void SetOutputFPS(double FPS);
        void GetOutputFPS(out double pFPS);
        void SetGroupName([MarshalAs(UnmanagedType.BStr)] string pGroupName);
        void GetGroupName([MarshalAs(UnmanagedType.BStr)] out string pGroupName);
        void SetPreviewMode(int fPreview);
        void GetPreviewMode(out int pfPreview);
        void SetMediaTypeForVB(int Val);
        void GetOutputBuffering(out int pnBuffer);
        void SetOutputBuffering(int nBuffer);
        void SetSmartRecompressFormat(ref int pFormat);
        void GetSmartRecompressFormat(out int ppFormat);
        /// <summary>
        /// IsSmartRecompressFormatSet and IsRecompressFormatDirty return their answer as an int
        /// flag, where non-zero means true.
        /// </summary>
        void IsSmartRecompressFormatSet(out int pVal);
        void IsRecompressFormatDirty(out int pVal);
        void ClearRecompressFormatDirty();
        void SetRecompFormatFromSource(IAMTimelineSrc pSource);
    }
}
