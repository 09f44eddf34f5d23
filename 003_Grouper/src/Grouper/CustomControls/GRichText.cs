using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Rich text box of the chat windows: appends text as RTF in a font and the RtfColor colours
	/// (text and highlight), appends ready RTF, raises EnterPressed for a plain Enter and passes key
	/// presses it receives on (OnWM_KEYDOWN) or takes them from another box (WM_KEYDOWNProxy).
	/// </summary>
	public class GRichText : RichTextBox
	{
		public delegate void OnEnterPressed();
		public delegate void OnWM_KEYDOWNDelegate(IntPtr w, IntPtr l);

		public event OnEnterPressed EnterPressed;
		public event OnWM_KEYDOWNDelegate OnWM_KEYDOWN;

		private const int WM_KEYDOWN = 0x0100;

		protected const string RTF_HEADER = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033";

		/// <summary>
		/// The colours of RtfColor, in its order.
		/// </summary>
		protected static readonly Color[] rtfColors = new Color[]
		{
			Color.Black, Color.Maroon, Color.Green, Color.Olive, Color.Navy, Color.Purple, Color.Teal, Color.Gray,
			Color.Silver, Color.Red, Color.Lime, Color.Yellow, Color.Blue, Color.Fuchsia, Color.Aqua, Color.White,
			Color.FromArgb(223, 231, 255), Color.FromArgb(255, 128, 0)
		};

		protected RtfColor textColor = RtfColor.Black;
		protected RtfColor highlightColor = RtfColor.White;

		public GRichText()
		{
			DetectUrls = false;
		}

		[Category("Grouper"), DefaultValue(RtfColor.Black)]
		public RtfColor TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}

		[Category("Grouper"), DefaultValue(RtfColor.White)]
		public RtfColor HiglightColor
		{
			get { return highlightColor; }
			set { highlightColor = value; }
		}

		public static Color ToColor(RtfColor c)
		{
			int i = (int)c;
			return (i >= 0 && i < rtfColors.Length) ? rtfColors[i] : Color.Black;
		}

		#region RTF building
		/// <summary>
		/// The font table with the one font f as font 0.
		/// </summary>
		protected static string GetFontTable(Font f)
		{
			return @"{\fonttbl{\f0\fnil\fcharset0 " + f.Name + ";}}";
		}

		/// <summary>
		/// The colour table: every RtfColor, so colour n of the document is RtfColor n + 1.
		/// The two arguments are the text and highlight colours the document starts with.
		/// </summary>
		protected static string GetColorTable(RtfColor text, RtfColor highlight)
		{
			StringBuilder sb = new StringBuilder(@"{\colortbl ;");
			foreach (Color c in rtfColors)
				sb.AppendFormat(@"\red{0}\green{1}\blue{2};", c.R, c.G, c.B);
			sb.Append("}");
			sb.AppendFormat(@"\cf{0}\highlight{1}", (int)text + 1, (int)highlight + 1);
			return sb.ToString();
		}

		/// <summary>
		/// Escapes text for RTF (backslash, braces, line breaks and non-ASCII characters).
		/// </summary>
		protected static string EscapeRtf(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char ch in text)
			{
				switch (ch)
				{
					case '\\': sb.Append(@"\\"); break;
					case '{': sb.Append(@"\{"); break;
					case '}': sb.Append(@"\}"); break;
					case '\r': break;
					case '\n': sb.Append(@"\par "); break;
					default:
						if (ch > 127)
							sb.AppendFormat(@"\u{0}?", (int)(short)ch);
						else
							sb.Append(ch);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The body of an RTF document holding text (already RTF) in font f, closing the document.
		/// </summary>
		public static string GetDocumentArea(string text, Font f)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(@"\f0\fs").Append((int)Math.Round(f.SizeInPoints * 2));
			if (f.Bold)
				sb.Append(@"\b");
			if (f.Italic)
				sb.Append(@"\i");
			if (f.Underline)
				sb.Append(@"\ul");
			sb.Append(' ').Append(text).Append("}");
			return sb.ToString();
		}

		protected string MakeDocument(string text, Font f, RtfColor color, RtfColor highlight)
		{
			return RTF_HEADER + GetFontTable(f) + GetColorTable(color, highlight) + GetDocumentArea(EscapeRtf(text), f);
		}
		#endregion

		#region Appending
		public void AppendTextAsRtf(string text)
		{
			AppendTextAsRtf(text, Font, textColor, highlightColor);
		}

		public void AppendTextAsRtf(string text, RtfColor color)
		{
			AppendTextAsRtf(text, Font, color, highlightColor);
		}

		public void AppendTextAsRtf(string text, Font font, RtfColor color)
		{
			AppendTextAsRtf(text, font, color, highlightColor);
		}

		public void AppendTextAsRtf(string text, Font font, RtfColor color, RtfColor highlight)
		{
			AppendRtf(MakeDocument(text, font, color, highlight));
		}

		/// <summary>
		/// Puts an RTF document at the end of the box.
		/// </summary>
		public void AppendRtf(string rtf)
		{
			bool ro = ReadOnly;
			ReadOnly = false;
			Select(TextLength, 0);
			SelectedRtf = rtf;
			ReadOnly = ro;
		}
		#endregion

		#region Keys
		/// <summary>
		/// Handles a key that another box received, as if it was pressed here.
		/// </summary>
		public void WM_KEYDOWNProxy(IntPtr w, IntPtr l)
		{
			Keys key = (Keys)(int)w.ToInt64();
			KeyEventArgs e = new KeyEventArgs(key | ModifierKeys);
			OnKeyDown(e);
			if (e.Handled)
				return;
			char ch = KeyToChar(key, (ModifierKeys & Keys.Shift) != 0);
			if (ch != '\0' && !ReadOnly)
				SelectedText = ch.ToString();
		}

		private static char KeyToChar(Keys key, bool shift)
		{
			if (key >= Keys.A && key <= Keys.Z)
				return (char)((shift ? 'A' : 'a') + (key - Keys.A));
			if (key >= Keys.D0 && key <= Keys.D9 && !shift)
				return (char)('0' + (key - Keys.D0));
			if (key == Keys.Space)
				return ' ';
			return '\0';
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter && !e.Shift && !e.Control && !e.Alt && EnterPressed != null)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				EnterPressed();
				return;
			}
			base.OnKeyDown(e);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_KEYDOWN && OnWM_KEYDOWN != null && ReadOnly)
			{
				OnWM_KEYDOWN(m.WParam, m.LParam);
				return;
			}
			base.WndProc(ref m);
		}
		#endregion
	}
}
