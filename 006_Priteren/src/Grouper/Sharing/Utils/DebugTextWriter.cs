using System.IO;
using System.Text;

namespace Grouper.Sharing.Utils
{
	/// <summary>
	/// A text writer that discards everything written to it.
	/// </summary>
	public class DebugTextWriter : TextWriter
	{
		public DebugTextWriter()
		{
		}

		public override void Write(char value)
		{
		}

		public override void Write(string value)
		{
		}

		/// <summary>
		/// UTF-8 is only reported here; nothing is ever encoded.
		/// </summary>
		public override Encoding Encoding
		{
			get
			{
				return Encoding.UTF8;
			}
		}

		/// <summary>
		/// Closing does nothing, so the writer can still be used afterwards.
		/// </summary>
		public override void Close()
		{
		}
	}
}
