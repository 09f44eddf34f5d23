/*
 * Keeps a local copy of a web resource and refreshes it from the server asynchronously. The
 * constructor starts the request at once. With no local file, a GET streams the body into a side
 * file that is then copied into place. With a local file, a HEAD request compares the server's
 * Last-Modified date with the file's write time, and the GET follows only when the copy is judged
 * stale. The file on disk is the shared state: its write time holds the server's date, and Found,
 * Stream and FileChanged read the outcome.
 */
using System;
using System.Net;
using System.Web;
using System.IO;
using Grouper.WebServiceClientUtils;

namespace Grouper.Network
{
    public class CachedWebFileAsyncResult : OuterAsyncResult
    {
        /// <summary>
        /// A cacheDuration of TimeSpan.Zero lets every HEAD check lead to a re-download. Any other
        /// value keeps the copy until its write time is older than that span.
        /// </summary>
        public CachedWebFileAsyncResult(string URL, string localFileName, TimeSpan cacheDuration, AsyncCallback callback, Object state)
            : base(callback, state)
        {
            // Mono's HttpWebRequest goes on through the caller's SynchronizationContext: begun on
            // the UI thread, which then waits on this result, the request would wait for the wait.
            System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                BeginRead(URL, localFileName, cacheDuration);
            }
            finally
            {
                // Restored in finally so the caller's context comes back even when BeginRead
                // throws, for example on a malformed URL or a directory that cannot be created.
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
        }
        void BeginRead(string URL, string localFileName, TimeSpan cacheDuration)
        {
            _localFileName = localFileName;
            _URL = URL;
            _cacheDuration = cacheDuration;

            // ensure that the folder exists
            if (!Directory.Exists(Path.GetDirectoryName(localFileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(localFileName));

            // make a request for the resource
            wr = WebRequest.Create(_URL);

            // if the file already exists, do a head request instead to see if
            // we need to re-cache the content.
            if (File.Exists(_localFileName))
            {
                // A HEAD reply carries the headers without the body, so checking the date does not
                // transfer the content.
                wr.Method = "HEAD";
                // The inner request's result is passed to the base class through Initialize, and
                // the reply continues in OnHeadRead.
                Initialize(wr.BeginGetResponse(new AsyncCallback(OnHeadRead), this));
                return;
            }

            Initialize(wr.BeginGetResponse(new AsyncCallback(OnBodyRead), this));
        }
        public Stream Stream
        {
            get
            {
                // When no copy exists yet, waits at most 20 seconds for the request to complete.
                // After a timeout or a failed download, the second check yields null. The caller
                // owns the returned stream.
                if (!File.Exists(_localFileName))
                    AsyncWaitHandle.WaitOne(20000, false);

                if (File.Exists(_localFileName))
                    return File.Open(_localFileName, FileMode.Open);

                return null;
            }

        }
        public bool Found
        {
            get
            {
                return File.Exists(_localFileName);
            }
        }
        /// <summary>
        /// Set only by OnBodyRead after a new body is stored. A HEAD check that keeps the copy
        /// leaves it false.
        /// </summary>
        public bool FileChanged
        {
            get
            {
                return _changed;
            }
        }
        void OnBodyRead(IAsyncResult ar)
        {
            CachedWebFileAsyncResult obj = ar.AsyncState as CachedWebFileAsyncResult;

            try
            {
                using (WebResponse response = wr.EndGetResponse(ar))
                {
                    using (Stream sourceStream = response.GetResponseStream())
                    {
                        // The body goes to a side file first, so the real name never holds a
                        // half-written copy for Found or Stream to see.
                        if (File.Exists(_localFileName + "_tmp"))
                            File.Delete(_localFileName + "_tmp");

                        using (FileStream destStream = File.Open(_localFileName + "_tmp", FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                        {
                            byte[] raw = new byte[8192];
                            long total = 0;
                            int piece;
                            while ((piece = sourceStream.Read(raw, 0, raw.Length)) > 0)
                            {
                                destStream.Write(raw, 0, piece);
                                total += piece;
                            }
                            // ContentLength is -1 when the server sent none, so the check applies
                            // only to a known length. For example, 10000 announced and 8192
                            // received throws, and the catch below passes it to HandleException.
                            if (response.ContentLength >= 0 && total != response.ContentLength)
                                throw new IOException("Incomplete response body");
                        }
                    }

                    // The file is copied under its final name, then the side file is removed.
                    File.Copy(_localFileName + "_tmp", _localFileName);
                    File.Delete(_localFileName + "_tmp");

                    // store the last modified date provided on disk
                    string s = response.Headers["Last-Modified"];
                    // The server's date becomes the file's write time, which OnHeadRead later
                    // compares against. A reply without Last-Modified makes Parse throw after the
                    // file is already in place, so the request ends in HandleException.
                    DateTime lastModified = DateTime.Parse(s).ToUniversalTime();
                    File.SetLastWriteTimeUtc(_localFileName, lastModified);

                    // callback
                    _changed = true;
                    DoCallback();
                }
            }
            catch (Exception e)
            {
                // a failed request's reply (404 and the like) holds its connection until closed
                if (e is WebException && ((WebException) e).Response != null)
                    ((WebException) e).Response.Close();
                HandleException(e);
            }
        }

        void OnHeadRead(IAsyncResult ar)
        {
            CachedWebFileAsyncResult obj = ar.AsyncState as CachedWebFileAsyncResult;
            try
            {
                WebResponse response = wr.EndGetResponse(ar);
                string s = response.Headers["Last-Modified"];
                // closed before the date is read: a reply without one must not keep its connection
                response.Close();
                DateTime lastModified = DateTime.Parse(s).ToUniversalTime();
                // This write time is the server date stored by OnBodyRead, so age counts from the
                // server's last change, not from the download.
                DateTime writeTime = File.GetLastWriteTime(_localFileName).ToUniversalTime();

                TimeSpan age = new TimeSpan(DateTime.UtcNow.Ticks - writeTime.Ticks);


                // do we need to update the file?
                if (_cacheDuration == TimeSpan.Zero || age > _cacheDuration)
                {
                    // Refetches only when the copy is old enough and the server's date is newer.
                    // With a one-hour duration, a copy dated two hours back and a newer server
                    // date deletes the file and issues a fresh GET. An equal date keeps the copy.
                    if (lastModified > writeTime)
                    {
                        // Deleted first so that File.Copy in OnBodyRead, which does not overwrite,
                        // finds no existing target.
                        File.Delete(_localFileName);
                        // make a request for the resource
                        wr = WebRequest.Create(_URL);
                        Initialize(wr.BeginGetResponse(new AsyncCallback(OnBodyRead), this));
                        return;
                    }
                }
                // Reached when the copy is kept, so FileChanged stays false.
                DoCallback();
            }
            catch (Exception e)
            {
                // a failed request's reply (404 and the like) holds its connection until closed
                if (e is WebException && ((WebException) e).Response != null)
                    ((WebException) e).Response.Close();
                HandleException(e);
            }
        }
        string _localFileName;
        string _URL;
        TimeSpan _cacheDuration;
        bool _changed = false;

        WebRequest wr;
    }
}
