using System;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// SwapInputs takes the Get/SetSwapInputs slots, getter first; a swapped transition runs from
    /// its second input to its first.
    /// </summary>
    [ComImport, Guid("BCE0C265-622D-11D2-8CAD-00A024580902"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)0)]
    public interface IAMTimelineTrans
    {
        void GetCutPoint(out long pTLTime);
        void GetCutPoint2(out double pTLTime);
        void SetCutPoint(long TLTime);
        void SetCutPoint2(double TLTime);
        bool SwapInputs { [return: MarshalAs(UnmanagedType.Bool)] get; [param: MarshalAs(UnmanagedType.Bool)] set; }
        void GetCutsOnly(out int pVal);
        void SetCutsOnly(int Val);
    }
}
