/*
 * Numbers the properties that IBrowseItem's property methods accept. The values run from 0 to 26
 * without gaps, and comments group them into folder, file, Live365, glog and reference properties.
 */
namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for ItemProperties.
	/// </summary>
  public enum ItemProperties
  {
    /// <summary>
    /// First is set to Name, so it equals 0; C# allows a member to refer to one declared after it.
    /// </summary>
    First              = Name,

    // Shareable Folder
    Name               = 0,
    Favorite           = 1,
    Description        = 2,
    Tags               = 3,

    // File
    Title              = 4,
    Size               = 5,
    Duration           = 6,
    DateShared         = 7,
    Downloads          = 8,
    BitRate            = 9,

    Artist             = 10,
    Album              = 11,
    Track              = 12,
    Genre              = 13,
    Dimensions         = 14,

    DateCreated        = 15,
    DateModified       = 16,

    // Live365
    Live365Stream      = 17,
    Live365Homepage    = 18,
    Live365Title       = 19,
    
    GlogModCount       = 20,
    GlogEntryAuthor    = 21,
    GlogEntryDeleted   = 22,

    ReferenceTargetOwnerID = 23,
    ReferenceTargetGroupID = 24,
    ReferenceTargetID = 25,
    ReferenceOrder = 26,
    
    /// <summary>
    /// With no explicit value, __COUNT becomes 26 + 1 = 27, the number of real properties, as long
    /// as the values stay contiguous.
    /// </summary>
    __COUNT // Must be the last value
  };
}
