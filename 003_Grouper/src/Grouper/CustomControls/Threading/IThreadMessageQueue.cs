/// \file
/// Defines the Grouper.CustomControls.Threading.IThreadMessageQueue interface
using System;

namespace Grouper.CustomControls.Threading
{
	/// <summary>
	/// Something that receives thread messages on its own queue.
	/// </summary>
	public interface IThreadMessageQueue
	{
		ThreadMessageQueue GetThreadMessageQueue();
	}
}
