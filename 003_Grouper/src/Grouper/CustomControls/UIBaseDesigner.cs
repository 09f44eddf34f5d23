/*
 * Design-time support: a parent control designer that accepts any child, and a property editor
 * that opens a PictureIDEditorControl drop-down and returns the ID chosen in it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Reflection.Emit;
using Microsoft.Win32;

namespace Grouper.CustomControls {
	public class UIBaseDesigner : System.Windows.Forms.Design.ParentControlDesigner {
		/// <summary>
		/// Both overloads accept anything, so any control or designer can be dropped into the
		/// designed control.
		/// </summary>
		public override bool CanParent(Control c) {
			return true;
		}

		public override bool CanParent(System.Windows.Forms.Design.ControlDesigner cd) {
			return true;
		}
	}

	public class PictureIDEditor : UITypeEditor {
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			// The drop-down style is offered only when a component instance is being edited.
			if(context != null && context.Instance != null)
				return UITypeEditorEditStyle.DropDown;
			else 
				return base.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			if(context != null && context.Instance != null && provider != null) {
				// Without a context, instance, provider or editor service, the value comes back
				// unchanged.
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider .GetService(typeof(IWindowsFormsEditorService));
				if(edSvc != null) {
					PictureIDEditorControl ec = new PictureIDEditorControl(edSvc, value);
					edSvc.DropDownControl(ec);
					// DropDownControl returns once the drop-down closes, so the ID is read after
					// the user's choice.
					value = ec.GetPictureID();
				}
			}

			return value;
		}
	}
}
