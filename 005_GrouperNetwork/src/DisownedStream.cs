using System;
using System.IO;

namespace Grouper.Network
{
	/// <summary>
	/// Passes writes on to a connection's stream but leaves it open when closed, so the
	/// connection can carry the next packet.
	/// </summary>
	internal class DisownedStream : WrappedStream
	{
		public DisownedStream(Stream stream) : base(stream, false)
		{
		}
	}
}
