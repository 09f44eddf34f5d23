/*
 * Holds GUIElement items in a CollectionBase list, casting each entry back to GUIElement on read.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
 public class GUIElementCollection : CollectionBase
 {
  /// <summary>
  /// Internal, so only this assembly creates instances, as GUIElementsComponent does.
  /// </summary>
  internal GUIElementCollection()
  {
  }
  public GUIElement this[int Index]
  {
   get{return (GUIElement)List[Index];}
  }
  public bool Contains(GUIElement Button)
  {
   return List.Contains(Button);
  }
  public int Add(GUIElement element)
  {
   int index = List.Add(element);
   return index;
  }
  public void Remove(GUIElement element)
  {
   List.Remove(element);
  }
 }
}
