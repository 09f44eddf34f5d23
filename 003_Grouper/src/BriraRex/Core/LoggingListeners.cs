namespace BriraRex.Core
{
	using System;
	using System.Diagnostics;
    using System.IO;

    public class TimestampedTextWriterTraceListener : TextWriterTraceListener
    {
        public TimestampedTextWriterTraceListener(Stream stream) : base(stream)
        {
        }

        public override void WriteLine(string strMessage)
        {
            // The timestamp uses local time and the current culture's format.
            base.WriteLine(DateTime.Now.ToString() + ": " + strMessage);
        }
    }

    /// <summary>
    /// LogFileStream implements a rotating log file where the active log
    /// file can grow up to some maximum size MaxLength and then it
    /// then rotates itself into the backup survivor log file. 
    /// </summary>
    public class LogFileStream : System.IO.FileStream
    {
        private string _strRotatePath;
        private long _cbMaxLength;

        private void Initialize(string strRotatePath, long cbMaxLength)
        {
            _strRotatePath = strRotatePath;
            if (cbMaxLength <= 0)
                throw new ArgumentOutOfRangeException("Maximum length must be greater than zero");
            _cbMaxLength = cbMaxLength;
            // Appends to an existing log rather than overwriting it; Write relies on Position
            // being the end.
            this.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Constructs a rotating log file stream. If the file already exists
        /// then this seeks to the end of that file before writing any data.
        /// </summary>
        /// <param name="strPath">The path of the active log file</param>
        /// <param name="strRotatePath">The path of the backup log file</param>
        /// <param name="cbMaxLength">The maximum length of the log file</param>
        public LogFileStream(string strPath, string strRotatePath, long cbMaxLength)
            : base(strPath, FileMode.OpenOrCreate, FileAccess.Write)
        {
            Initialize(strRotatePath, cbMaxLength);
        }

        public LogFileStream(string strPath, string strRotatePath, long cbMaxLength, FileShare share)
            : base(strPath, FileMode.OpenOrCreate, FileAccess.Write, share)
        {
            Initialize(strRotatePath, cbMaxLength);
        }

        public LogFileStream(string strPath, string strRotatePath, long cbMaxLength, FileShare share,
                             int bufferSize)
            : base(strPath, FileMode.OpenOrCreate, FileAccess.Write, share, bufferSize)
        {
            Initialize(strRotatePath, cbMaxLength);
        }

        public LogFileStream(string strPath, string strRotatePath, long cbMaxLength, FileShare share,
                             int bufferSize, bool isAsync)
            : base(strPath, FileMode.OpenOrCreate, FileAccess.Write, share, bufferSize, isAsync)
        {
            Initialize(strRotatePath, cbMaxLength);
        }

        /// <summary>
        /// Determines whether the stream can be read from.
        /// </summary>
        /// <value>false in this case as this stream is write-only</value>
        public override bool CanRead
        {
            get { return false; }
        }

        /// <summary>
        /// Writes the specified bytes to the active log file stream. If writing all
        /// of the data would take the log file over its maximum size then this 
        /// will write as much data as possible to the active log file, rotate then 
        /// write the remaining data to the (new and empty) active log file.
        /// </summary>
        /// <param name="rgbData">The array of bytes to write</param>
        /// <param name="ib">The offset to write from</param>
        /// <param name="cb">The number of bytes to write</param>
        public override void Write(byte[] rgbData, int ib, int cb)
        {
            // A file already past MaxLength gives a negative remainder, clamped to 0 so the whole
            // write goes to a fresh file after rotation.
            long cbRemaining = _cbMaxLength - this.Position;
            if (cbRemaining < 0)
                cbRemaining = 0;
            int cbCurrent = (int)Math.Min(cb, cbRemaining);
            if (cbCurrent > 0)
                base.Write(rgbData, ib, cbCurrent);

            ib += cbCurrent;
            cb -= cbCurrent;
            if (cb > 0)
            {
                Rotate();
                // Recurses with the rest; a single write larger than MaxLength rotates several
                // times, and only the last full chunk survives in the backup.
                this.Write(rgbData, ib, cb);
            }
        }

        private void Rotate()
        {
            // Flush before copying so buffered bytes reach the file that becomes the backup.
            this.Flush();
            // Overwrites the previous backup, so only one older generation is kept; then the
            // active file is truncated to empty.
            using (FileStream src = new FileStream(this.Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (FileStream dst = new FileStream(_strRotatePath, FileMode.Create, FileAccess.Write))
                src.CopyTo(dst);
            this.SetLength(0);
        }

        /// <summary>
        /// Maximum size of the log file (files will be twice this size in total on disk)
        /// </summary>
        public long MaxLength
        {
            get { return _cbMaxLength; }
        }
    }
}
