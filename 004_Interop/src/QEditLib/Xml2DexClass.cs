using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// The XML timeline reader and writer COM class of qedit.dll.
    /// </summary>
    [ComImport, Guid("18C628EE-962A-11D2-8D08-00A0C9441E20"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class Xml2DexClass : IXml2Dex
    {
        [DispId(1)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CreateGraphFromFile([MarshalAs(UnmanagedType.IUnknown)] out object ppGraph, [MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(2)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void WriteGrfFile([MarshalAs(UnmanagedType.IUnknown)][In] object pGraph, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(3)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void WriteXMLFile([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(5)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ReadXMLFile([MarshalAs(UnmanagedType.IUnknown)] object pTimeline, [MarshalAs(UnmanagedType.BStr)][In] string XMLName);
        [DispId(6)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Delete([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, double dEnd);
        [DispId(7)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void WriteXMLPart([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, double dEnd, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(8)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PasteXMLFile([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, [MarshalAs(UnmanagedType.BStr)][In] string Filename);
        [DispId(9)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CopyXML([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart, double dEnd);
        [DispId(10)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PasteXML([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, double dStart);
        [DispId(11)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Reset();
        [DispId(12)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ReadXML_NOTIMPLEMENTEDBYMICROSOFT([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.IUnknown)][In] object pxml);
        [DispId(13)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void WriteXML([MarshalAs(UnmanagedType.IUnknown)][In] object pTimeline, [MarshalAs(UnmanagedType.BStr)] ref string pbstrXML);
    }
}
