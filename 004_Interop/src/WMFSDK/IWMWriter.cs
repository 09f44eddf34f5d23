/*
 * Managed binding for the Windows Media writer. A profile and output file are set, and inputs and
 * their formats are queried or set. BeginWriting then starts the session, samples from
 * AllocateSample are passed to WriteSample, and EndWriting finishes it.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    [ComImport]
    [Guid("96406BD4-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMWriter
    {
        void SetProfileByID([In] ref Guid guidProfile);
        void SetProfile([In] IWMProfile pProfile);
        void SetOutputFilename([In, MarshalAs(UnmanagedType.LPWStr)] string pwszFilename);
        uint InputCount { get; }
        IWMInputMediaProps GetInputProps([In] uint dwInputNum);
        void SetInputProps([In] uint dwInputNum, [In] IWMInputMediaProps pInput);
        uint GetInputFormatCount([In] uint dwInputNumber);
        /// <summary>
        /// dwFormatNumber is zero-based and must stay below GetInputFormatCount for the same input.
        /// </summary>
        IWMInputMediaProps GetInputFormat([In] uint dwInputNumber, [In] uint dwFormatNumber);
        void BeginWriting();
        void EndWriting();
        INSSBuffer AllocateSample([In] uint dwSampleSize);
        /// <summary>
        /// The sample time is in 100-nanosecond units.
        /// </summary>
        void WriteSample([In] uint dwInputNum, [In] ulong cnsSampleTime, [In] WM_SF dwFlags, [In] INSSBuffer pSample);
        void Flush();
    }
}
