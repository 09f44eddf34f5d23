/*
 * Classifies media as audio, video or image; Unknown, listed first, is the enum's default value.
 */
namespace Grouper.GroovieLib
{
    public enum DesMediaType
    {
        Unknown,
        Audio,
        Video,
        Image
    }
}
