// Stand-in for qedit.dll's property setter (DirectShow Editing Services, stubs/DirectShow): keeps
// the parameters an effect or transition is given, each with its values over time (value, time
// relative to the object's start, jump or interpolate), in the order they were added.
using System;
using System.Collections;

namespace Interop.QEditLib
{
	public class PropertySetterClass : IPropertySetter
	{
		private ArrayList mParams = new ArrayList();
		private ArrayList mValues = new ArrayList();

		/// <summary>
		/// Param.nValues tells how many of paValue belong to the parameter.
		/// </summary>
		public void AddProp(DEXTER_PARAM Param, DEXTER_VALUE[] paValue)
		{
			int count = Math.Min(Param.nValues, paValue.Length);
			if (count < 1)
			{
				throw new ArgumentException("a parameter needs a value", "Param");
			}
			DEXTER_VALUE[] values = new DEXTER_VALUE[count];
			Array.Copy(paValue, values, count);
			Param.nValues = count;
			mParams.Add(Param);
			mValues.Add(values);
		}

		/// <summary>
		/// The parameters (DEXTER_PARAM) and, at the same index, their values (DEXTER_VALUE[]).
		/// </summary>
		internal ArrayList Params
		{
			get { return mParams; }
		}

		internal ArrayList Values
		{
			get { return mValues; }
		}

		public void ClearProps() { throw new NotImplementedException(); }
		public void LoadXML(object pxml) { throw new NotImplementedException(); }
		public void PrintXML(out sbyte pszXML, int cbXML, out int pcbPrinted, int indent) { throw new NotImplementedException(); }
		public void CloneProps(out IPropertySetter ppSetter, long rtStart, long rtStop) { throw new NotImplementedException(); }
		public void GetProps(out int pcParams, IntPtr paParam, IntPtr paValue) { throw new NotImplementedException(); }
		public void FreeProps(int cParams, ref DEXTER_PARAM paParam, ref DEXTER_VALUE paValue) { throw new NotImplementedException(); }
		public void SaveToBlob(out int pcSize, IntPtr ppb) { throw new NotImplementedException(); }
		public void LoadFromBlob(int cSize, ref byte pb) { throw new NotImplementedException(); }
		public void SetProps(object pTarget, long rtNow) { throw new NotImplementedException(); }
		public void PrintXMLW(out ushort pszXML, int cchXML, out int pcchPrinted, int indent) { throw new NotImplementedException(); }
	}
}
