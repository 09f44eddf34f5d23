using System.Collections;
using System.IO;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for AutoFile.
	/// </summary>
	public class AutoFile : SharedFile
	{
		/// <summary>
		/// A file mirrored from disk, keyed by its full path.
		/// </summary>
		protected AutoFile(ContainerItem parent, Hashtable mapResultSet, FileInfo fi)
			: base(parent, mapResultSet, fi.FullName)
		{
		}

	}
}
