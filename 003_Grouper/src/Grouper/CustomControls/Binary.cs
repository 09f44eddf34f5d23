/*
 * Keeps a growable set of bit flags and round-trips it through a Base64 string. Set extends the
 * bit array as needed, while Get and Clear treat bits past the end as unset. ToString packs the
 * bits into bytes, and Parse rebuilds them, falling back to an empty set when the string is not
 * valid Base64.
 */
using System;
using System.Collections;

namespace Grouper.CustomControls {
	public class Binary {
        // bits
        private BitArray _rgBits;

        // construct
        public Binary() {
            // empty
            _rgBits = new BitArray(0);
        }

        // construct.
        private Binary(byte[] rgb) {
            // stash
            _rgBits = new BitArray(rgb);
        }

        // set bit in
        public void Set(int bit) {
            // extend?
            if (bit >= _rgBits.Length) {
                // Raising Length keeps the existing bits and pads with false, so Set(10) on an
                // 8-bit array leaves an 11-bit array with only the new bit added.
                _rgBits.Length = bit + 1;
            }

            // stash
            _rgBits.Set(bit, true);
        }

        // get bit
        public bool Get(int bit) {
            // range?
            if (bit >= _rgBits.Length) {
                return false;
            }

            // result
            return _rgBits[bit];
        }

        // clear bit
        public void Clear(int bit) {
            // range?
            if (bit >= _rgBits.Length) {
                return;
            }

            // stash
            _rgBits.Set(bit, false);
        }

        // to string
        public override string ToString() {
            // convert to bytes
            int c = (_rgBits.Length + 7) / 8;
            // Rounds up to whole bytes: 11 bits give (11+7)/8 = 2 bytes, so the encoded text
            // always holds a multiple of 8 bits and a parsed value can be longer than the one
            // saved.
            byte[] rgb = new byte[c];
            _rgBits.CopyTo(rgb, 0);

            // encode
            return Convert.ToBase64String(rgb);
        }

        // parse string
        public static Binary Parse(string s) {
            // parse
            byte[] rgb;
            try {
                rgb = Convert.FromBase64String(s);
            }
            catch {
                // fail
                return new Binary();
            }

            // result
            return new Binary(rgb);
        }
	}
}
