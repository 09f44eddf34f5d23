using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.QEditLib
{
    /// <summary>
    /// The property setter COM class of qedit.dll that carries effect and transition parameters.
    /// </summary>
    [ComImport, Guid("ADF95821-DED7-11D2-ACBE-0080C75E246E"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class PropertySetterClass : IPropertySetter
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void LoadXML([MarshalAs(UnmanagedType.IUnknown)] object pxml);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PrintXML(out sbyte pszXML, int cbXML, out int pcbPrinted, int indent);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CloneProps(out Interop.QEditLib.IPropertySetter ppSetter, long rtStart, long rtStop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void AddProp(Interop.QEditLib.DEXTER_PARAM Param, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct)] DEXTER_VALUE[] paValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void GetProps(out int pcParams, [MarshalAs(UnmanagedType.I4)][ComConversionLoss] System.IntPtr paParam, [MarshalAs(UnmanagedType.I4)][ComConversionLoss] System.IntPtr paValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FreeProps(int cParams, [In] ref Interop.QEditLib.DEXTER_PARAM paParam, [In] ref Interop.QEditLib.DEXTER_VALUE paValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ClearProps();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SaveToBlob(out int pcSize, [MarshalAs(UnmanagedType.I4)][ComConversionLoss] System.IntPtr ppb);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void LoadFromBlob(int cSize, [In] ref byte pb);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SetProps([MarshalAs(UnmanagedType.IUnknown)] object pTarget, long rtNow);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void PrintXMLW(out ushort pszXML, int cchXML, out int pcchPrinted, int indent);
    }
}
