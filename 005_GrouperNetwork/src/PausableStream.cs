/*
 * Wraps a stream so that completions of asynchronous reads and writes can be held back while
 * Paused is true and delivered when it turns false. BeginRead and BeginWrite record the caller's
 * callback and give the inner stream OnRead or OnWrite instead. Those methods forward the result
 * at once, or store it while paused for the Paused setter to replay. EndRead and EndWrite clear
 * the recorded state and finish the inner operation. Synchronous Read and Write throw, and the
 * remaining members pass straight through.
 */
using System;
using System.IO;

namespace Grouper.Network {
  public class PausableStream : Stream {
    private Stream _stream;
    private bool _fPaused;
    /// <summary>
    /// These delegates also serve as the lock objects, one per direction, so a read and a write
    /// never wait on each other.
    /// </summary>
    private AsyncCallback _callbackReadOuter;
    private AsyncCallback _callbackWriteOuter;
    /// <summary>
    /// There is one callback and one held result per direction, so at most one read and one write
    /// may be outstanding at a time.
    /// </summary>
    private AsyncCallback _callbackRead;
    private IAsyncResult _arRead;
    private AsyncCallback _callbackWrite;
    private IAsyncResult _arWrite;

    public PausableStream(Stream stream) {
      _stream = stream;
      _callbackReadOuter = new AsyncCallback(OnRead);
      _callbackWriteOuter = new AsyncCallback(OnWrite);
    }

    public bool Paused {
      get {
        return _fPaused;
      }
      set {
        if (_fPaused == value) return;

        _fPaused = value;
        lock (_callbackReadOuter) {
          // Only unpausing replays, and only when a completion was held. The callback runs under
          // the lock, and C# locks let it take the same lock again from EndRead on this thread.
          if (!_fPaused && _callbackRead != null && _arRead != null)
            _callbackRead(_arRead);
        }

        lock (_callbackWriteOuter) {
          if (!_fPaused && _callbackWrite != null && _arWrite != null)
            _callbackWrite(_arWrite);
        }
      }
    }

    public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
      lock (_callbackReadOuter) {
        _callbackRead = callback;
        // Holding the lock across the inner call covers a read that completes synchronously:
        // OnRead then runs on this thread and re-enters the lock after _callbackRead is already
        // set.
        return _stream.BeginRead(buffer, offset, count, _callbackReadOuter, state);
      }
    }

    private void OnRead(IAsyncResult ar) {
      lock (_callbackReadOuter) {
        // While paused, the result is kept in _arRead for the setter to deliver later.
        if (!_fPaused)
          _callbackRead(ar);
        else
          _arRead = ar;
      }
    }

    public override int EndRead(IAsyncResult asyncResult) {
      lock (_callbackReadOuter) {
        // Clearing both fields stops a later unpause from replaying a completion that has already
        // been consumed.
        _callbackRead = null;
        _arRead = null;
        return _stream.EndRead(asyncResult);
      }
    }

    public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
      lock (_callbackWriteOuter) {
        _callbackWrite = callback;
        return _stream.BeginWrite(buffer, offset, count, _callbackWriteOuter, state);
      }
    }

    private void OnWrite(IAsyncResult ar) {
      lock (_callbackWriteOuter) {
        if (!_fPaused)
          _callbackWrite(ar);
        else
          _arWrite = ar;
      }
    }

    public override void EndWrite(IAsyncResult asyncResult) {
      lock (_callbackWriteOuter) {
        _callbackWrite = null;
        _arWrite = null;
        _stream.EndWrite(asyncResult);
      }
    }

    public override int Read(byte[] rgb, int ib, int cb) {
      // Only the asynchronous path can be paused, so the synchronous calls are refused.
      throw new NotSupportedException("Cannot call synchronous Read on PausableStream");
    }

    public override void Write(byte[] rgb, int ib, int cb) {
      throw new NotSupportedException("Cannot call synchronous Write on PausableStream");
    }

    public override void Close() {
      _stream.Close();
    }

    //
    // Opaque methods/properties
    //

    public override bool CanRead {
      get {
        return _stream.CanRead;
      }
    }

    public override bool CanSeek {
      get {
        return _stream.CanSeek;
      }
    }

    public override bool CanWrite {
      get {
        return _stream.CanWrite;
      }
    }

    public override long Length {
      get {
        return _stream.Length;
      }
    }

    public override long Position {
      get {
        return _stream.Position;
      }
      set {
        _stream.Position = value;
      }
    }

    public override void Flush() {
      _stream.Flush();
    }

    public override long Seek(long ib, SeekOrigin origin) {
      return _stream.Seek(ib, origin);
    }

    public override void SetLength(long value) {
      _stream.SetLength(value);
    }
  }
}
