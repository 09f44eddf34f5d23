/*
 * Designer component exposing an editable GUIElementCollection. Content serialization visibility
 * makes the designer write the collection's items rather than assign the property itself. The
 * container constructor registers the component so its owner disposes it.
 */
using System.ComponentModel;

namespace Grouper.CustomControls
{
 public class GUIElementsComponent : System.ComponentModel.Component
 {
  private System.ComponentModel.Container components = null;
  protected GUIElementCollection guiElements = new GUIElementCollection();
  [Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] 
  public GUIElementCollection GUIElements
  {
   get{return this.guiElements;}
   set{this.guiElements = value;}
  }

  public GUIElementsComponent(System.ComponentModel.IContainer container)
  {
   container.Add(this);
   InitializeComponent();
  }
  public GUIElementsComponent()
  {
   InitializeComponent();
  }

  protected override void Dispose( bool disposing )
  {
   // Child components are released only on explicit disposal, not from a finalizer.
   if (disposing)
   {
    if (components != null)
    {
     components.Dispose();
    }
   }
   base.Dispose( disposing );
  }

  private void InitializeComponent()
  {
   this.components = new System.ComponentModel.Container();
  }
 }
}
