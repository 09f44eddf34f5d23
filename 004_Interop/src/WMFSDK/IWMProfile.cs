/*
 * Managed binding for a Windows Media profile. It names and describes the profile and holds its
 * stream configurations and mutual exclusions. Each of these is listed by index, and each is
 * created, added, reconfigured or removed here. Name and description come back through caller
 * buffers sized by the ref length.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.WMFSDK
{
    /// <summary>
    /// A Windows Media profile: the streams a file is written with. Version is the WMT_VERSION
    /// value read as a number.
    /// </summary>
    [ComImport]
    [Guid("96406BDB-2B2B-11D3-B36B-00C04F6108FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMProfile
    {
        uint Version { get; }
        /// <summary>
        /// Passing a null array returns the needed length, including the terminator, in pcchName.
        /// </summary>
        void GetName([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszName, [In, Out] ref uint pcchName);
        void SetName([In, MarshalAs(UnmanagedType.LPWStr)] string pwszName);
        void GetDescription([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] char[] pwszDescription, [In, Out] ref uint pcchDescription);
        void SetDescription([In, MarshalAs(UnmanagedType.LPWStr)] string pwszDescription);
        uint StreamCount { get; }
        /// <summary>
        /// GetStream takes a zero-based index below StreamCount. GetStreamByNumber takes the
        /// stream's own number, which is a different value.
        /// </summary>
        IWMStreamConfig GetStream([In] uint dwStreamIndex);
        IWMStreamConfig GetStreamByNumber([In] ushort wStreamNum);
        void RemoveStream([In] IWMStreamConfig pConfig);
        void RemoveStreamByNumber([In] ushort wStreamNum);
        void AddStream([In] IWMStreamConfig pConfig);
        void ReconfigStream([In] IWMStreamConfig pConfig);
        IWMStreamConfig CreateNewStream([In] ref Guid guidStreamType);
        uint MutualExclusionCount { get; }
        /// <summary>
        /// dwMEIndex is zero-based and must stay below MutualExclusionCount.
        /// </summary>
        IWMMutualExclusion GetMutualExclusion([In] uint dwMEIndex);
        void RemoveMutualExclusion([In] IWMMutualExclusion pME);
        void AddMutualExclusion([In] IWMMutualExclusion pME);
        IWMMutualExclusion CreateNewMutualExclusion();
    }
}
