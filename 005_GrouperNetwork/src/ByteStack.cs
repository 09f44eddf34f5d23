/*
 * Same as ByteQueue, but blocks are read last-in, first-out, while the bytes inside each block
 * keep their order. For example, adding "AB" and then "CD" makes Pop return "CDAB". AddBytes keeps
 * the caller's array, and CopyBytes stores a copy.
 */
using System;
using System.Collections;

namespace Grouper.Network
{
    internal class ByteStack
    {
        private Stack _stkBuffers = new Stack();
        private int _cb = 0;

        public void AddBytes(byte[] rgb)
        {
            AddBytes(rgb, 0, rgb.Length);
        }

        public void AddBytes(byte[] rgb, int cb)
        {
            AddBytes(rgb, 0, cb);
        }

        public void AddBytes(byte[] rgb, int ib, int cb)
        {
            if (cb <= 0)
            {
                return;
            }

            lock (_stkBuffers)
            {
                _stkBuffers.Push(new ByteBlock(rgb, ib, cb));
                _cb += cb;
            }
        }

        public void CopyBytes(byte[] rgb)
        {
            CopyBytes(rgb, 0, rgb.Length);
        }

        public void CopyBytes(byte[] rgb, int cb)
        {
            CopyBytes(rgb, 0, cb);
        }

        public void CopyBytes(byte[] rgb, int ib, int cb)
        {
            if (cb <= 0)
            {
                return;
            }

            byte[] rgbTemp = new byte[cb];

            Array.Copy(rgb, ib, rgbTemp, 0, cb);

            lock (_stkBuffers)
            {
                _stkBuffers.Push(new ByteBlock(rgbTemp, 0, cb));
                _cb += cb;
            }
        }

        /// <summary>
        /// Reads from the most recently added block first. A partly read block stays on top, and it
        /// is popped only when it is used up.
        /// </summary>
        public int ReadBytes(byte[] rgb, int ib, int cb)
        {
            int cbRead = 0;

            lock (_stkBuffers)
            {
                while ((cb > 0) && (_stkBuffers.Count > 0))
                {
                    ByteBlock bb = (ByteBlock)_stkBuffers.Peek();

                    int cbT = bb.Read(rgb, ib, cb);

                    ib += cbT;
                    cb -= cbT;
                    cbRead += cbT;

                    if (bb.Remaining == 0)
                    {
                        _stkBuffers.Pop();
                    }
                }

                _cb -= cbRead;
            }

            return cbRead;
        }

        public byte[] Pop()
        {
            lock (_stkBuffers)
            {
                byte[] rgb = Pop(_cb);

                return rgb;
            }
        }

        /// <summary>
        /// Fills up to cb bytes. If the stack holds fewer, the rest of the array stays zero.
        /// </summary>
        public byte[] Pop(int cb)
        {
            byte[] rgb = new byte[cb];
            int ib = 0;

            lock (_stkBuffers)
            {
                while ((ib < rgb.Length) && (Length > 0))
                {
                    int cbT = ReadBytes(rgb, ib, cb);

                    ib += cbT;
                    cb -= cbT;
                }
            }

            return rgb;
        }

        public int Length
        {
            get
            {
                lock (_stkBuffers)
                {
                    return _cb;
                }
            }
        }
    }
}
