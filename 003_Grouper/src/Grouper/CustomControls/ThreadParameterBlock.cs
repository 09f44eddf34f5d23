// Defines the Grouper.CustomControls.ThreadParameterBlock class.

using System.Windows.Forms;
using System.Collections;
using System.Threading;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Contains parameters to threads.
	/// </summary>
	/// <remarks>Contains tailored parameters for controls that use multithreading.</remarks>
	public class ThreadParameterBlock
	{
		/// <summary>
		/// Contains the ThreadParameterBlocks index themselves. A parameter block is added at thread start and removed at
		/// thread end.
		/// </summary>
		private static Hashtable threadParameters = new Hashtable();
		/// <summary>
		/// the control that holds the Bitmap the thread paints.
		/// </summary>
		protected Control control;
		/// <summary>
		/// Get or Set the control the thread is to paint (the drawing control).
		/// </summary>
		public Control Control
		{
			get { return control; }
			set { control = value; }
		}
		/// <summary>
		/// Can be used to indentify what the thread has to do and how it must be terminated.
		/// </summary>
		protected string threadID;
		/// <summary>
		/// gets or sets the threadID.
		/// </summary>
		public string ThreadID
		{
			get { return threadID; }
			set { threadID = value; }
		}

		/// <summary>
		/// Creates an empty ThreadParameterBlock.
		/// </summary>
		public ThreadParameterBlock()
		{}
		/// <summary>
		/// Creates a ThreadParameterBlock and initializes with the control.
		/// </summary>
		/// <param name="c">The control.</param>
		public ThreadParameterBlock(Control c)
		{
			control = c;
		}

		/// <summary>
		/// adds a parameter block indexed by threadID to the parameterBlocks index.
		/// </summary>
		/// <param name="threadID">The name under which the ThreadParameterBlock will be stored.</param>
		/// <param name="p">The ThreadParameterBlock.</param>
		public static void Add(string threadID, ThreadParameterBlock p)
		{
			lock (threadParameters)
				threadParameters.Add(threadID, p);
		}

		/// <summary>
		/// Get the ThreadParameterBlock for a particular thread.
		/// </summary>
		/// <returns>A ThreadParameterBlock or null if none is indexed under Thread.CurrentThread.Name.</returns>
		/// <remarks>Must be called from within the thread, because it relies on Thread.CurrentThread.Name to
		/// identify the thread name.
		/// </remarks>
		public static ThreadParameterBlock GetParameterBlock()
		{
			ThreadParameterBlock pb;
			lock (threadParameters)
			{
                pb = threadParameters[Thread.CurrentThread.Name] as ThreadParameterBlock;
			}
			return pb; // may be null: ThreadParameterBlock has to be added very early in the thread
		}

		/// <summary>
		/// Removes the ThreadParameterBlock indexed by id.
		/// </summary>
		/// <param name="id">The name under which the ThreadParameterBlock has been stored.</param>
		public static void Remove(string id)
		{
			lock (threadParameters)
				threadParameters.Remove(id);
		}
	}
} // end of namespace Grouper.CustomControls
