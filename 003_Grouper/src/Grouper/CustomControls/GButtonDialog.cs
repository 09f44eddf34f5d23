/*
 * Base dialog with a bottom panel of three bitmap buttons docked right, separated by narrow spacer
 * labels. Subclasses enable the left and middle buttons through EnableButton or EnableOK, giving
 * them text and, optionally, a dialog result. A click reaching the handler copies that button's
 * DialogResult to the dialog and closes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BriraRex.Core;
using BriraRex.Forms;

namespace Grouper.CustomControls
{
	public class GButtonDialog : GDialog
	{
		/// <summary>
		/// Left, Middle and Right map to button1, button2 and button3 in GetButton.
		/// </summary>
		public enum Buttons
		{
			Left = 0,
			Middle,
			Right
		}

		private BitmapButton button3;
		private BitmapButton button2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private BitmapButton button1;
	
		public GButtonDialog()
		{
			App.FixFPU();

			InitializeComponent();
			// At design time the buttons keep their designer state.
			if (DesignMode) return;

			// Left and middle start hidden and disabled, so only the right Cancel button shows
			// until EnableButton is called.
			button1.Visible = button1.Enabled = false;
			button2.Visible = button2.Enabled = false;
		}

		protected BitmapButton GetButton(Buttons button)
		{
			switch(button) {
				case Buttons.Left:		return button1;
				case Buttons.Middle:	return button2;
				case Buttons.Right:		return button3;
			}

			// Reached only for values outside the enum.
			return null;
		}
				
		protected void EnableOK() 
		{ 
			EnableOK("&OK"); 
		}
		protected void EnableOK(String strText) 
		{ 
			// The middle button becomes AcceptButton, so Enter activates it; its designer
			// DialogResult is OK.
			AcceptButton = (IButtonControl)EnableButton(Buttons.Middle, strText); 
		}

		protected BitmapButton EnableButton(Buttons button, String text)
		{
			BitmapButton b = GetButton(button);
			if (b == null) return null;

			b.Enabled = true;
			b.Text = text;
			b.Visible = true;

			return b;
		}
		protected BitmapButton EnableButton(Buttons button, String text, DialogResult dr)
		{
			BitmapButton b = EnableButton(button, text);
			if (b == null) return null;

			b.DialogResult = dr;
			return b;
		}

		protected BitmapButton Button1 { get { return button1; } }
		protected BitmapButton Button2 { get { return button2; } }
		protected BitmapButton Button3 { get { return button3; } }

		public void Show()
		{
			// Handlers are attached here, so each call to Show adds another subscription to every
			// button.
			button1.UserClicked += new EventHandler(button_UserClicked);
			button2.UserClicked += new EventHandler(button_UserClicked);
			button3.UserClicked += new EventHandler(button_UserClicked);
			base.Show();
		}

		private void button_UserClicked(object sender, EventArgs e)
		{
			// Senders that are not a Button are ignored.
			if(!(sender is Button))
				return;

			Button b = (Button) sender;

			DialogResult = b.DialogResult;

			Close();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.button3 = new BitmapButton();
			this.button2 = new BitmapButton();
			this.button1 = new BitmapButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// button3
			// 
			this.button3.BackColor = System.Drawing.Color.Transparent;
			this.button3.CapInset = 2;
			this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button3.Dock = System.Windows.Forms.DockStyle.Right;
			this.button3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.button3.ForceDown = false;
			this.button3.ForeColor = System.Drawing.Color.Black;
			this.button3.Location = new System.Drawing.Point(356, 8);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(80, 28);
			this.button3.TabIndex = 1003;
			this.button3.Text = "Cancel";
			this.button3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.Transparent;
			this.button2.CapInset = 2;
			this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button2.Dock = System.Windows.Forms.DockStyle.Right;
			this.button2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.button2.ForceDown = false;
			this.button2.ForeColor = System.Drawing.Color.Black;
			this.button2.Location = new System.Drawing.Point(268, 8);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(80, 28);
			this.button2.TabIndex = 1002;
			this.button2.Text = "OK";
			this.button2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.Transparent;
			this.button1.CapInset = 2;
			this.button1.Dock = System.Windows.Forms.DockStyle.Right;
			this.button1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.button1.ForceDown = false;
			this.button1.ForeColor = System.Drawing.Color.Black;
			this.button1.Location = new System.Drawing.Point(180, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 28);
			this.button1.TabIndex = 1001;
			this.button1.Text = "1";
			this.button1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.button3);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.DockPadding.Top = 8;
			this.panel1.Location = new System.Drawing.Point(12, 344);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(436, 36);
			this.panel1.TabIndex = 1004;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Right;
			this.label1.Location = new System.Drawing.Point(260, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(8, 28);
			this.label1.TabIndex = 1004;
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Right;
			this.label2.Location = new System.Drawing.Point(348, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(8, 28);
			this.label2.TabIndex = 1005;
			// 
			// GButtonDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button3;
			this.ClientSize = new System.Drawing.Size(460, 392);
			this.Controls.Add(this.panel1);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "GButtonDialog";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
