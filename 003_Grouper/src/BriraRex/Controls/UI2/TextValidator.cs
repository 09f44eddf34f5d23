/*
 * Keeps a TextBox's text limited to tab, line feed, carriage return, characters from space through
 * 0xD7FF (55295), and characters from 0xE000 through 0xFFFD. KeyPress blocks other typed
 * characters before they are inserted. TextChanged strips anything that still arrives, such as
 * pasted text. Surrogate halves are outside both ranges, so characters above U+FFFF are removed.
 * Both checks start only once a box is assigned to Validatee.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Controls.UI2 {
	public class TextValidator : System.ComponentModel.Component {
		protected TextBox validatee;
		[Description("The textbox we validating text input for"), 
		 Category("Grouper"),
		 DefaultValue(null)]
		public TextBox Validatee {
			// Hooks both handlers onto the assigned box; assigning null leaves nothing hooked.
			set { 
				validatee = value;
				if(validatee != null) {
					this.validatee.KeyPress += new KeyPressEventHandler(validatee_KeyPress);
					this.validatee.TextChanged += new EventHandler(validatee_TextChanged);
				}
			} 
			get {
				return validatee;
			}
		}
		private System.ComponentModel.Container components = null;

		public TextValidator(IContainer container) {
			container.Add(this);
			InitializeComponent();
		}

		public TextValidator() {
			InitializeComponent();
		}

		protected override void Dispose( bool disposing ) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Backspace (8) is let through so deleting still works; setting Handled on any other
		/// character outside the kept ranges stops it from reaching the box.
		/// </summary>
		private void validatee_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
			if(e.KeyChar == 8 || e.KeyChar == '\t' || e.KeyChar == '\n' || e.KeyChar == '\r' || (e.KeyChar >= ' ' && e.KeyChar <= 55295) || (e.KeyChar >= (char)0xE000 && e.KeyChar <= 65533))
				return;

			e.Handled = true;
		}

		/// <summary>
		/// Rebuilds the text from the allowed characters and writes it back only when something was
		/// dropped. Writing Text raises TextChanged again, but that pass finds nothing to remove,
		/// so the recursion ends after one level. The old selection is put back afterwards.
		/// </summary>
		private void validatee_TextChanged(object sender, System.EventArgs e) {
			string clean = string.Empty;
			for(int i = 0; i < validatee.Text.Length; i++) {
				char c = validatee.Text[i];
				if(c == '\t' || c == '\n' || c == '\r' || (c >= ' ' && c <= 55295) || (c >= (char)0xE000 && c <= 65533))
					clean += c;
			}
			if(clean != validatee.Text) {
				int start = validatee.SelectionStart;
				int length = validatee.SelectionLength;
				validatee.Text = clean;
				validatee.SelectionStart = start;
				validatee.SelectionLength = length;
			}
		}
	}
}
