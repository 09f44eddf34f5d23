/*
 * Managed binding for the Windows Media reader. Open takes a URL and a callback that receives
 * status and samples, and outputs and their formats can be queried or set. Start, Stop, Pause and
 * Resume drive playback, with times in 100-nanosecond units.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("96406BD6-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMReader
    {
        void Open([In, MarshalAs(UnmanagedType.LPWStr)] string pwszURL, [In] IWMReaderCallback pCallback, [In] IntPtr pvContext);
        void Close();
        uint OutputCount { get; }
        IWMOutputMediaProps GetOutputProps([In] uint dwOutputNum);
        void SetOutputProps([In] uint dwOutputNum, [In] IWMOutputMediaProps pOutput);
        uint GetOutputFormatCount([In] uint dwOutputNumber);
        /// <summary>
        /// dwFormatNumber is zero-based and must stay below GetOutputFormatCount for the same
        /// output.
        /// </summary>
        IWMOutputMediaProps GetOutputFormat([In] uint dwOutputNumber, [In] uint dwFormatNumber);
        /// <summary>
        /// A duration of 0 reads to the end; fRate 1 is normal speed.
        /// </summary>
        void Start([In] ulong cnsStart, [In] ulong cnsDuration, [In] float fRate, [In] IntPtr pvContext);
        void Stop();
        void Pause();
        void Resume();
    }
}
