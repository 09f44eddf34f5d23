/*
 * Lets the designer save a GUIElement as a call to its parameterless constructor, by reporting
 * InstanceDescriptor as a supported target and building one from that constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
 internal class GUIElementConverter : TypeConverter
 {
  public override bool CanConvertTo(ITypeDescriptorContext context,
   Type destType)
  {
   if (destType == typeof(InstanceDescriptor))
    return true;

   return base.CanConvertTo(context, destType);
  }
  public override object ConvertTo(ITypeDescriptorContext context,
   System.Globalization.CultureInfo culture, object value, Type destType)
  {
   if (destType == typeof(InstanceDescriptor))
   {
    ConstructorInfo ci =
     typeof(GUIElement).GetConstructor(Type.EmptyTypes);

    // No arguments and isComplete false, so the serializer also writes the element's properties
    // after constructing it.
    return new InstanceDescriptor(ci, null, false);
   }
   return base.ConvertTo(context, culture, value, destType);
  }
 }
}
