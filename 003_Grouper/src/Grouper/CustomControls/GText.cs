/*
 * A one-line text box drawn as a painted control with a border around a borderless inner TextBox.
 * While the box is empty and unfocused, the grey hint text is placed in the inner box itself.
 * showingEmptyText marks that state, and while it is set, Text, SelectAll and the TextChanged
 * relay ignore the inner content. UpdateEmptyText is called on focus changes and when Text or
 * EmptyText is set, and it swaps the hint in or out. The inner box's key and focus events are
 * passed on as this control's own, and with AcceptReturn on, Enter becomes OnTextActivated.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A one-line text box in a thin border. While it is empty and not focused it shows EmptyText
	/// in grey (the text it reports stays empty). With AcceptReturn, Enter raises OnTextActivated.
	/// </summary>
	public class GText : UIBaseControl
	{
		protected TextBox textBox;
		protected string emptyText = "";
		protected bool acceptReturn = false;
		/// <summary>
		/// True while the inner box holds emptyText rather than the user's text.
		/// </summary>
		protected bool showingEmptyText = false;
		/// <summary>
		/// Colour of real text, restored when the hint is removed; the inner box's ForeColor is
		/// grey while the hint shows, so it cannot serve as the record.
		/// </summary>
		protected Color textColor = SystemColors.WindowText;
		protected Color emptyTextColor = Color.FromArgb(124, 136, 162);

		public event EventHandler OnTextActivated;
		public event EventHandler OnTextFocused;

		public GText()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			borderColor = Color.FromArgb(28, 49, 92);
			textBox = new TextBox();
			textBox.BorderStyle = BorderStyle.None;
			textBox.Multiline = false;
			textBox.TextChanged += new EventHandler(OnInnerTextChanged);
			textBox.KeyDown += new KeyEventHandler(OnInnerKeyDown);
			textBox.KeyPress += new KeyPressEventHandler(OnInnerKeyPress);
			textBox.KeyUp += new KeyEventHandler(OnInnerKeyUp);
			textBox.GotFocus += new EventHandler(OnInnerGotFocus);
			textBox.LostFocus += new EventHandler(OnInnerLostFocus);
			Controls.Add(textBox);
			BackColor = Color.White;
			Size = new Size(150, 22);
			LayoutTextBox();
		}

		#region Properties
		[Category("Grouper"), DefaultValue(""), Description("Grey text shown while the box is empty")]
		public string EmptyText
		{
			get { return emptyText; }
			set
			{
				emptyText = value == null ? "" : value;
				UpdateEmptyText();
			}
		}

		[Category("Grouper"), DefaultValue(false)]
		public bool AcceptReturn
		{
			get { return acceptReturn; }
			set { acceptReturn = value; }
		}

		[Category("Grouper"), DefaultValue(false)]
		public bool ReadOnly
		{
			get { return textBox.ReadOnly; }
			set
			{
				textBox.ReadOnly = value;
				// Reapplied so a read-only inner box keeps this control's background rather than a
				// read-only default.
				textBox.BackColor = BackColor;
			}
		}

		[Category("Grouper"), DefaultValue(32767)]
		public int MaxText
		{
			get { return textBox.MaxLength; }
			set { textBox.MaxLength = value; }
		}

		[Category("Grouper"), DefaultValue(false)]
		public bool Password
		{
			get { return textBox.UseSystemPasswordChar; }
			set
			{
				// Masking stays off while the hint shows so the hint is readable; passwordWanted
				// keeps the request for when real text returns.
				textBox.UseSystemPasswordChar = value && !showingEmptyText;
				passwordWanted = value;
			}
		}
		private bool passwordWanted = false;

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return showingEmptyText ? "" : textBox.Text; }
			set
			{
				// Cleared first so the value counts as real text; UpdateEmptyText then brings the
				// hint back if the value is empty and the box is unfocused.
				showingEmptyText = false;
				textBox.ForeColor = textColor;
				textBox.UseSystemPasswordChar = passwordWanted;
				textBox.Text = value == null ? "" : value;
				UpdateEmptyText();
			}
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				textBox.Font = value;
				LayoutTextBox();
			}
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				// A transparent value is kept only on the outer control, and the inner box keeps
				// its last colour.
				if (textBox != null && value != Color.Transparent)
					textBox.BackColor = value;
			}
		}

		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				base.ForeColor = value;
				textColor = value;
				// While the hint shows, only the stored colour changes; it is applied when real
				// text returns.
				if (!showingEmptyText)
					textBox.ForeColor = value;
			}
		}

		public int SelectionStart
		{
			get { return textBox.SelectionStart; }
			set { textBox.SelectionStart = value; }
		}

		public int SelectionLength
		{
			get { return textBox.SelectionLength; }
			set { textBox.SelectionLength = value; }
		}

		[Browsable(false)]
		public TextBox InnerTextBox
		{
			get { return textBox; }
		}
		#endregion

		public void SelectAll()
		{
			if (!showingEmptyText)
				textBox.SelectAll();
		}

		/// <summary>
		/// Shows EmptyText when there is no text and the box has no focus, hides it otherwise.
		/// </summary>
		protected void UpdateEmptyText()
		{
			// Example: EmptyText "Search", unfocused and empty gives true. Once the hint is in,
			// the inner text is "Search", so the showingEmptyText term keeps the result true.
			// Gaining focus makes it false.
			bool want = emptyText.Length > 0 && !textBox.Focused && (showingEmptyText || textBox.Text.Length == 0);
			// Without this return, the else branch would run while no hint shows and blank the
			// user's real text.
			if (want == showingEmptyText)
				return;
			// Set before the inner text changes, so inserting the hint raises no TextChanged,
			// while clearing it does.
			showingEmptyText = want;
			if (want)
			{
				textBox.UseSystemPasswordChar = false;
				textBox.ForeColor = emptyTextColor;
				textBox.Text = emptyText;
			}
			else
			{
				textBox.Text = "";
				textBox.ForeColor = textColor;
				textBox.UseSystemPasswordChar = passwordWanted;
			}
		}

		protected void LayoutTextBox()
		{
			if (textBox == null)
				return;
			int h = textBox.PreferredHeight;
			// Example: Height 22 and PreferredHeight 16 give y 3, and the width is inset 4 px each
			// side; Max keeps the bounds positive on a tiny control.
			textBox.SetBounds(4, Math.Max(1, (Height - h) / 2), Math.Max(1, Width - 8), h);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			LayoutTextBox();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Focus given to the outer control moves to the inner box, where typing happens.
			textBox.Focus();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush b = new SolidBrush(BackColor))
			{
				e.Graphics.FillRectangle(b, ClientRectangle);
			}
			// The border is drawn only when its colour is not fully transparent, and it is drawn
			// in GrayText while disabled.
			if (borderColor.A > 0)
				using (Pen p = new Pen(Enabled ? borderColor : SystemColors.GrayText))
				{
					e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
				}
		}

		#region Inner text box
		private void OnInnerTextChanged(object sender, EventArgs e)
		{
			// Putting in the hint is hidden from TextChanged listeners.
			if (!showingEmptyText)
				OnTextChanged(e);
		}

		private void OnInnerKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter && acceptReturn)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				if (OnTextActivated != null)
					OnTextActivated(this, EventArgs.Empty);
			}
			// Passed on even when Enter was consumed, so this control's KeyDown handlers see it
			// with Handled set.
			OnKeyDown(e);
		}

		private void OnInnerKeyPress(object sender, KeyPressEventArgs e)
		{
			// Together with SuppressKeyPress above, this keeps the Enter character out of the box
			// when AcceptReturn is on.
			if (e.KeyChar == '\r' && acceptReturn)
				e.Handled = true;
			OnKeyPress(e);
		}

		private void OnInnerKeyUp(object sender, KeyEventArgs e)
		{
			OnKeyUp(e);
		}

		private void OnInnerGotFocus(object sender, EventArgs e)
		{
			// The hint is removed before OnTextFocused runs, so listeners see the user's real text
			// in the inner box.
			UpdateEmptyText();
			if (OnTextFocused != null)
				OnTextFocused(this, e);
			Invalidate();
		}

		private void OnInnerLostFocus(object sender, EventArgs e)
		{
			// The hint returns here if the box was left empty.
			UpdateEmptyText();
			OnLostFocus(e);
			Invalidate();
		}
		#endregion
	}
}
