/*
 * Numbers the kinds of browsable item from 0 to 17; GlogModCount and Live365Stream also appear in
 * ItemProperties with different values.
 */
namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for ItemTypes.
	/// </summary>
  public enum ItemTypes
  {
    Item = 0,
    Folder = 1,
    Host = 2,
    User = 3,
    Membership = 4,
    Glog = 5,
    GlogEntry = 6,
    GlogModCount = 7,
    ItemReference = 8,
    FolderReference = 9,
    File = 10,
    AudioFile = 11,
    ImageFile = 12,
    Live365Stream = 13,
    AutoRoot = 14,
    AutoFolder = 15,
    AutoFile = 16,
    VideoFile = 17,
  }
}
