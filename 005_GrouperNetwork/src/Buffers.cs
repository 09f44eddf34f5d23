/*
 * Four byte-array pools, all sharing GetBuffer and ReleaseBuffer. FixedWeakBuffer and
 * VariableBuffer keep released arrays only through WeakReference, so the garbage collector may
 * reclaim them between uses. FixedBuffer keeps strong references and allocates in batches.
 * GCBuffer allocates on every request and keeps nothing.
 */
using System;
using System.Collections;

namespace Grouper.Network
{
    public class FixedWeakBuffer
    {
        private readonly int _cbSize;

        private readonly Stack _stackBuffers = new Stack();

        public FixedWeakBuffer(int cbSize)
        {
            _cbSize = cbSize;
        }

        /// <summary>
        /// Pops references until one still has a live target. Dead references are discarded along
        /// the way, and an empty stack leads to a new array of _cbSize bytes.
        /// </summary>
        public byte[] GetBuffer()
        {
            lock (_stackBuffers)
            {
                while (_stackBuffers.Count > 0)
                {
                    WeakReference wrf = (WeakReference)_stackBuffers.Pop();

                    byte[] rgb = (byte[])wrf.Target;

                    if (rgb != null)
                    {
                        return rgb;
                    }
                }
            }

            return new byte[_cbSize];
        }

        /// <summary>
        /// The size of the array is not checked, so an array of any length can later be returned by
        /// GetBuffer.
        /// </summary>
        public void ReleaseBuffer(byte[] rgb)
        {
            if (rgb == null)
            {
                return;
            }

            WeakReference wrf = new WeakReference(rgb);

            lock (_stackBuffers)
            {
                _stackBuffers.Push(wrf);
            }
        }
    }

    public class FixedBuffer
    {
        private readonly int _cbSize;
        private readonly int _cChunks;

        public FixedBuffer(int cbSize)
            : this(cbSize, 1)
        {
        }

        private readonly Stack _stackBuffers = new Stack();

        public FixedBuffer(int cbSize, int cChunks)
        {
            _cbSize = cbSize;
            _cChunks = cChunks;
        }

        public byte[] GetBuffer()
        {
            lock (_stackBuffers)
            {
                if (_stackBuffers.Count == 0)
                {
                    // When the pool is empty it is refilled with _cChunks arrays. For example, a
                    // cChunks of 4 pushes four arrays, returns one and keeps three. With a cChunks
                    // of 0 nothing is pushed, and Pop on the empty Stack throws
                    // InvalidOperationException.
                    for (int i = _cChunks; i-- > 0;)
                    {
                        _stackBuffers.Push(new byte[_cbSize]);
                    }
                }

                return (byte[])_stackBuffers.Pop();
            }
        }

        public void ReleaseBuffer(byte[] rgb)
        {
            if (rgb == null)
            {
                return;
            }

            lock (_stackBuffers)
            {
                _stackBuffers.Push(rgb);
            }
        }
    }

    public class GCBuffer
    {
        public byte[] GetBuffer(int cbMinSize)
        {
            byte[] rgb = new byte[cbMinSize];
            return rgb;
        }

        public void ReleaseBuffer(byte[] rgb)
        {
        }
    }

    public class VariableBuffer
    {
        private readonly Stack _stackBuffers = new Stack();

        public VariableBuffer()
        {

        }

        /// <summary>
        /// Live arrays that are too small are popped and dropped, not put back. For example, a
        /// request for 100 bytes with 64 on top and 128 below drops the 64 and returns the 128, so
        /// the result may be longer than cbMinSize.
        /// </summary>
        public byte[] GetBuffer(int cbMinSize)
        {
            lock (_stackBuffers)
            {
                while (_stackBuffers.Count > 0)
                {
                    WeakReference wrf = (WeakReference)_stackBuffers.Pop();

                    byte[] rgb = (byte[])wrf.Target;

                    if ((rgb != null) && (rgb.Length >= cbMinSize))
                    {
                        return rgb;
                    }
                }
            }

            return new byte[cbMinSize];
        }

        public void ReleaseBuffer(byte[] rgb)
        {
            if (rgb == null)
            {
                return;
            }
            WeakReference wrf = new WeakReference(rgb);

            lock (_stackBuffers)
            {
                _stackBuffers.Push(wrf);
            }
        }
    }
}
