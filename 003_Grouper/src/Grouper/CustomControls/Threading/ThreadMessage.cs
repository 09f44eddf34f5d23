/// \file
/// Defines the Grouper.CustomControls.Threading.ThreadMessage class
using System;

namespace Grouper.CustomControls.Threading
{
	/// <summary>
	/// A message passed between threads through a ThreadMessageQueue. Each message gets a unique
	/// handle (to match a reply with its request) and says which queue the answer goes back to.
	/// </summary>
	public class ThreadMessage : IDisposable
	{
		private string messageHandle;
		private int messageID;
		private object tag;
		private ThreadMessageQueue returnQueue;

		public ThreadMessage(int messageID)
		{
			this.messageID = messageID;
			this.messageHandle = Guid.NewGuid().ToString();
		}

		public ThreadMessage(int messageID, Guid handle)
		{
			this.messageID = messageID;
			this.messageHandle = handle.ToString();
		}

		/// <summary>
		/// Unique name of this message.
		/// </summary>
		public string MessageHandle
		{
			get { return messageHandle; }
		}

		/// <summary>
		/// What the message asks for; the receiver decides what each id means.
		/// </summary>
		public int MessageID
		{
			get { return messageID; }
			set { messageID = value; }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>
		/// The queue the receiver puts the answered message on; null when no answer is wanted.
		/// </summary>
		public ThreadMessageQueue ReturnQueue
		{
			get { return returnQueue; }
			set { returnQueue = value; }
		}

		/// <summary>
		/// Sends the message back to whoever asked.
		/// </summary>
		public void Reply()
		{
			if (returnQueue != null)
				returnQueue.Enqueue(this);
		}

		public virtual void Dispose()
		{
		}
	}
}
