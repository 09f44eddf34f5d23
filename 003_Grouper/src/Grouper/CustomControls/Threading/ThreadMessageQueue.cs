/// \file
/// Defines the Grouper.CustomControls.Threading.ThreadMessageQueue class 
using System;
using System.Threading;
using System.Collections;

namespace Grouper.CustomControls.Threading
{
	/// <summary>
	/// Holds a queue of messages.
	/// </summary>
	public class ThreadMessageQueue
	{
		private const int kSLEEP = 50;

		/// <summary>
		/// The messages (contains ThreadMessage entries)
		/// </summary>
		private ArrayList q = new ArrayList();
		private AutoResetEvent _evtEnqueue = new AutoResetEvent(false);

		/// <summary>
		/// Enqueue a message. To be run from the separate thread
		/// </summary>
		public void Enqueue(ThreadMessage message)
		{
			// Set is called under the same lock that Dequeue takes, so the count and the signal
			// are changed together.
			lock (this)
			{
				q.Add(message);

			    _evtEnqueue.Set();
			}
		}

		/// <summary>
		/// Count the number of messages in the queue
		/// </summary>
		/// <returns>The number of messages in the queue</returns>
		public int QueuedMessageCount()
		{
			// This reads Count without the lock, so the value may already be out of date when it
			// returns.
			if (q == null)
				return 0;
			return q.Count;
		}

		/// <summary>
		/// Dequeue a message
		/// </summary>
		/// <param name="wait">if true, and there are no messages, it blocks until there are messages to return</param>
		/// <returns>The dequeued message or null</returns>
		public ThreadMessage Dequeue(bool wait)
		{
			ThreadMessage item = null;

			lock (this)
			{
				// The lock is released while waiting so Enqueue can add a message. The loop checks
				// the count again after each wake, because another reader may have taken the
				// message first.
				while ((q.Count == 0) && wait)
				{
					// The lock is taken back even when the wait ends in an abort (Mono aborts
					// background threads at exit), so the lock statement's own release stays valid.
					Monitor.Exit(this);
					try
					{
						_evtEnqueue.WaitOne();
					}
					finally
					{
						Monitor.Enter(this);
					}
				}

				if (q.Count > 0)
				{
					item = q[0] as ThreadMessage;
					q.RemoveAt(0);
				}
			}

			return item;
		}

		/// <summary>
		/// Test whether there are anyQueued messages
		/// </summary>
		/// <returns>true if there are queued messages, otherwise false</returns>
		public bool MessageQueued()
		{
			bool result = false;
			lock (this)
			{
				result = (q != null) && (q.Count > 0);
			}
			return result;
		}

		/// <summary>
		/// Destroy a message
		/// </summary>
		/// <param name="handle">The message handle for the message to be obliterated</param>
        public void PurgeMessage(string handle)
		{
			lock (this)
			{
				// The loop breaks right after Remove, because changing the list ends the
				// enumerator; only the first message with a matching handle is removed and
				// disposed.
				foreach (ThreadMessage m in q)
					if (m.MessageHandle.CompareTo(handle) == 0)
					{
						q.Remove(m);
						m.Dispose();
						break;
					}
			}
		}

		/// <summary>
		/// Get rid of all messages in this message queue
		/// </summary>
		public void PurgeAllMessages()
		{
			lock (this)
			{
				foreach (ThreadMessage m in q)
					m.Dispose();
				q.Clear();
			}
		}
	} // end of public class ThreadMessageQueue
} // end of namespace Grouper.CustomControls.Threading
