/*
 * Builds one line of text from fragments that each carry their own font and colour, then draws
 * them side by side or measures their total width. Add creates the fragment list and a shared
 * StringFormat on first use. Until a fragment is added, Text returns an empty string, Draw draws
 * nothing and Measure returns 0. Draw and Measure advance by the same MeasureString widths, so
 * Measure gives the width that Draw covers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls {
	public class FText : IDisposable {
        // fragments
        protected ArrayList fragments;

        // format
        protected StringFormat sformat;

        // ----------------------------------------------------------------------
        /// <summary>
        /// get text
        /// </summary>
        public string Text {
            get {
                // empty?
                if (fragments == null) {
                    return string.Empty;
                }

                string t = string.Empty;
                // Joins fragment texts in insertion order with no separator.
                foreach (FTextFragment f in fragments) {
                    t += f.text;
                }
                return t;
            }
        }

        public FText() {
        }

        public void Dispose() {
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// add a fragment
        /// </summary>
        /// <param name="t">text</param>
        /// <param name="f">font</param>
        /// <param name="c">color</param>
        public void Add(string t, Font f, Color c) {
            if (fragments == null) {
                fragments = new ArrayList();
                // Cloned so the alignment and flag changes below don't alter the shared
                // GenericTypographic instance, which adds no padding around measured text.
                sformat = (StringFormat)StringFormat.GenericTypographic.Clone();
                sformat.LineAlignment = StringAlignment.Center;
                // Trailing spaces are measured, so a fragment ending in a space keeps its gap
                // before the next one.
                sformat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            }

            FTextFragment frag = new FTextFragment(t, f, c);
            fragments.Add(frag);
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// draw
        /// </summary>
        /// <param name="g">graphics</param>
        /// <param name="r">rectangle to draw into</param>
        public void Draw(Graphics g, Rectangle r) {
            if (fragments != null) {
                g.CompositingMode = CompositingMode.SourceOver;
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

                float x = r.Left;
                foreach (FTextFragment f in fragments) {
                    using (Brush b = new SolidBrush(f.color)) {
                        // The layout box is 4096 wide instead of what remains of r, so a fragment
                        // is not wrapped at r's right edge; only r.Top and r.Height bound it, and
                        // LineAlignment centres it vertically.
                        g.DrawString(f.text, f.font, b, new RectangleF(x, r.Top, 4096, r.Height), sformat);
                    }
                    // Advance by the measured width so the next fragment starts where this one
                    // ends, e.g. widths 40.5 and 30.2 put the third fragment at r.Left + 70.7.
                    x += g.MeasureString(f.text, f.font, new PointF(), sformat).Width;
                }
            }
        }

        // ----------------------------------------------------------------------
        public int Measure(Graphics g) {
            float x = 0;
            if (fragments != null) {
                g.CompositingMode = CompositingMode.SourceOver;
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

                foreach (FTextFragment f in fragments) {
                    x += g.MeasureString(f.text, f.font, new PointF(), sformat).Width;
                }
            }

            // Rounded up so a total of, say, 120.3 gives 121 and the whole text fits in the
            // returned width.
            return (int) Math.Ceiling(x);
        }

        // ----------------------------------------------------------------------
        // Fragment of FText drawing.
        // ----------------------------------------------------------------------
        protected class FTextFragment {
            /// <summary>
            /// font
            /// </summary>
            public Font font;

            /// <summary>
            /// text
            /// </summary>
            public string text;

			/// <summary>
			/// color
			/// </summary>
			public Color color;

            public FTextFragment(string t, Font f, Color c) {
                text = t;
                font = f;
				color = c;
            }
		}
	}
}
