using System;
using System.Drawing.Drawing2D;

using Grouper.Network;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
  /// <summary>
  /// Summary description for IContainGlogEntries.
  /// </summary>
  public interface IContainGlogEntries
  {
    /// <summary>
    /// Looks an entry up by its Guid; the return when no entry matches is up to the implementation.
    /// </summary>
    GlogEntry FindEntry(Guid idChild);
    Glog MyGlog { get; }
  }
}
