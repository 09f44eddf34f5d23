/*
 * Adds audio metadata to IBrowseItem; every field, even track, bit rate and duration, is a string.
 */
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
  public interface IMusicItem : IBrowseItem
  {
    string Artist { get; }
    string Album { get; }
    string Title { get; }
    string Genre { get; }
    string Track { get; }
    string BitRate { get; }
    string Duration { get; }
    string StreamingURL { get; }
  }
}
