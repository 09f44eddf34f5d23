/*
 * A first-in, first-out queue of byte ranges that can be read out in arbitrary sizes across block
 * boundaries. AddBytes stores a reference to the caller's array, so later changes to that array
 * show up in the queue; CopyBytes stores a private copy instead. ByteBlock tracks each range's
 * unread offset and count, and _cb keeps the total unread, all under a lock on _qBuffers.
 */
using System;
using System.Collections;

namespace Grouper.Network
{
    internal class ByteBlock
    {
        public ByteBlock(byte[] rgb, int ib, int cb)
        {
            _rgb = rgb;
            _ib = ib;
            _cb = cb;
        }

        public int Read(byte[] rgb, int ib, int cb)
        {
            // For example, with 10 bytes left and cb of 4, 4 bytes are copied, the offset advances
            // by 4 and 6 remain.
            int cbMin = Math.Min(cb, _cb);

            Array.Copy(_rgb, _ib, rgb, ib, cbMin);
            _ib += cbMin;
            _cb -= cbMin;

            return cbMin;
        }

        public int Remaining
        {
            get { return _cb; }
        }

        private byte[] _rgb;
        private int _ib;
        private int _cb;
    }

    public class ByteQueue
    {
        private Queue _qBuffers = new Queue();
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
            // Counts of zero or less are ignored, so no empty block is ever queued.
            if (cb <= 0)
            {
                return;
            }

            lock (_qBuffers)
            {
                _qBuffers.Enqueue(new ByteBlock(rgb, ib, cb));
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

            lock (_qBuffers)
            {
                _qBuffers.Enqueue(new ByteBlock(rgbTemp, 0, cb));
                _cb += cb;
            }
        }

        /// <summary>
        /// Peek leaves a partly read block at the head. For example, blocks of 3 and 5 with cb of 4
        /// yield 3 bytes from the first, which is dequeued, and 1 from the second, leaving 4 there.
        /// </summary>
        public int ReadBytes(byte[] rgb, int ib, int cb)
        {
            int cbRead = 0;

            lock (_qBuffers)
            {
                while ((cb > 0) && (_qBuffers.Count > 0))
                {
                    ByteBlock bb = (ByteBlock)_qBuffers.Peek();

                    int cbT = bb.Read(rgb, ib, cb);

                    ib += cbT;
                    cb -= cbT;
                    cbRead += cbT;

                    if (bb.Remaining == 0)
                    {
                        _qBuffers.Dequeue();
                    }
                }

                _cb -= cbRead;
            }

            return cbRead;
        }

        /// <summary>
        /// Holds the lock across reading _cb and draining it, so bytes added in between cannot
        /// change the size that is taken.
        /// </summary>
        public byte[] Dequeue()
        {
            lock (_qBuffers)
            {
                byte[] rgb = Dequeue(_cb);

                return rgb;
            }
        }

        /// <summary>
        /// The Monitor lock is reentrant, so the nested lock in ReadBytes does not block. If fewer
        /// than cb bytes are queued, the tail of the returned array stays zero.
        /// </summary>
        public byte[] Dequeue(int cb)
        {
            byte[] rgb = new byte[cb];
            int ib = 0;

            lock (_qBuffers)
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
                lock (_qBuffers)
                {
                    return _cb;
                }
            }
        }
    }
}
