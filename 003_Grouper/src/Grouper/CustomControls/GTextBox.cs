/*
 * Turns a text box into one with a placeholder. While unfocused and empty it shows DefaultText in
 * its own font and color; it clears that text on focus and restores it on focus loss or when the
 * text is emptied in code. Text equal to DefaultText counts as the placeholder in every check. It
 * also exposes the semicolon- or comma-separated term before the caret to an attached autocomplete
 * object, which gets the first chance at command keys. A paste into a read-only box replaces the
 * whole text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	public partial class GTextBox : TextBox
	{
		private string defaultText = null;
		[Category("Grouper")]
		[Description("The text that is in the text box by default.")]
		[DefaultValue(null)]
		public string DefaultText
		{
			get 
			{ 
				return defaultText;
			}

			set 
			{ 
				defaultText = value; 
				// The test fails only when Text already equals a non-empty default, so setting
				// DefaultText otherwise overwrites whatever text the box holds.
				if ( Text != defaultText || Text == "" || Text == null )
				{
					Text = value;
					this.Invalidate( true );
				}
			}
		}

		private Color defaultTextColor = Color.Empty;
		[Description("The color used for the default text.")]
		[Category("Grouper")]
		public Color DefaultTextColor
		{
			get { return defaultTextColor; }
			set 
			{ 
				// Applied to ForeColor at once; Color.Empty leaves ForeColor unchanged.
				defaultTextColor = value;
				if ( DefaultTextColor != Color.Empty )
				{
					ForeColor = DefaultTextColor;
				}

			}
		}

		private Color textColor = Color.Empty;
		[Description("The color used for the typed text.")]
		[Category("Grouper")]
		public Color TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}

		private Font defaultTextFont = null;
		[Category("Grouper")]
		[Description("The font used for the default text.")]
		[DefaultValue(null)]
		public Font DefaultTextFont
		{
			get { return defaultTextFont; }
			set 
			{ 
				defaultTextFont = value; 
				if ( DefaultTextFont != null )
				{
					Font = DefaultTextFont;
				}
			}
		}

		private Font textFont = null;
		[Category("Grouper")]
		[Description("The font used for the typed text.")]
		[DefaultValue(null)]
		public Font TextFont
		{
			get { return textFont; }
			set { textFont = value; }
		}

		public GTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		public string AutoCompleteText
		{
			get
			{
				if ( SelectionStart != -1 )
				{
					// For example, Text "Ann; Bob, Ca" with the caret at 12 takes the last piece "
					// Ca" and returns "ca".
					string s = Text.Substring( 0, SelectionStart );
					string[] text =  s.Split( new char[]{';',','} );
					s = text[text.Length-1];
					return s.Trim().ToLower();
				}
				return "";
			}
			set
			{
				if ( SelectionStart != -1 )
				{
					string oldText = AutoCompleteText;
					int oldSelectionStart = SelectionStart;
					// Lowercased so the search matches the lowercased term from the getter. In the
					// example above LastIndexOf gives 10, so "Ca" (length 2) is selected and
					// replaced by value.
					string upper = Text.Substring( 0, SelectionStart ).ToLower();
					SelectionStart = upper.LastIndexOf( oldText );
					SelectionLength = oldSelectionStart-SelectionStart;
					SelectedText = value;
				}
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if ( autoComplete != null )
			{
				// The attached autocomplete object sees command keys first; if it returns true,
				// base handling is skipped.
				bool ret = autoComplete.ProcessCommandKey(ref msg, keyData);
				if ( ret )
					return ret;
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		BriraRex.Forms.GAutoComplete autoComplete = null;
		public BriraRex.Forms.GAutoComplete AutoComplete
		{
			set{ autoComplete = value; }
		}

		#region Event Overrides
		protected override void OnGotFocus(EventArgs e)
		{
			// The typed font and color are swapped in only when both the typed and the default
			// versions are set, so a box without this styling keeps its font and color.
			if ( Text == DefaultText )
			{
				// change the font if necessary
				if ( TextFont != null && DefaultTextFont != null )
				{
					Font = TextFont;
				}
				// change the text color if necessary
				if ( TextColor != Color.Empty && DefaultTextColor != Color.Empty )
				{
					ForeColor = TextColor;
				}
				Text = "";
			}
			base.OnGotFocus (e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			if ( Text == "" || Text == null )
			{
				// change the font if necessary
				if ( DefaultTextFont != null && TextFont != null )
				{
					Font = DefaultTextFont;
				}
				// change the text color if necessary
				if ( DefaultTextColor != Color.Empty && TextColor != Color.Empty )
				{
					ForeColor = DefaultTextColor;
				}
				Text = DefaultText;
			}

			base.OnLostFocus (e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			// While unfocused, emptying the text puts a non-empty default back. The nested
			// assignment re-enters this method with Text equal to DefaultText, which skips the
			// typed-style branch below.
			if ( !Focused )
			{
				if ( Text == "" || Text == null ) 
				{ 
					if ( DefaultText != null && DefaultText != "" )
					{
						// ignore the event
						Text = DefaultText;
						// change the font if necessary
						if ( DefaultTextFont != null && TextFont != null )
						{
							Font = DefaultTextFont;
						}
						// change the text color if necessary
						if ( DefaultTextColor != Color.Empty && TextColor != Color.Empty )
						{
							ForeColor = DefaultTextColor;
						}
						SelectionStart = 0;
						SelectionLength = 0;
						return;
					}
				}
			}

			// Any other text gets the typed font and color; a null DefaultText also passes the
			// first test.
			if ( DefaultText != "" && Text != DefaultText )
			{
				// change the font if necessary
				if ( TextFont != null )
				{
					Font = TextFont;
				}
				// change the text color if necessary
				if ( TextColor != Color.Empty )
				{
					ForeColor = TextColor;
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			// this is a hack to get pasting into
			// read only text boxes to work
			if ( m.Msg == 0x0302 /*WM_PASTE*/ && ReadOnly )
			{
				// The clipboard string replaces the entire text rather than being inserted at the
				// caret, and returning here skips the default paste handling.
				Text = Clipboard.GetDataObject().GetData(typeof(string)) as string;
				return;
			}
			base.WndProc (ref m);
		}
		#endregion
	}
}
