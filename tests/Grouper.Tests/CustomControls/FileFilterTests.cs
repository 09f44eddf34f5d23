/*
 * Checks that GFileFilter matches file paths by extension without regard to case, both for a bare
 * extension list like the picker's and for the "*.*" all-files pattern.
 */
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	public class FileFilterTests
	{
		[Fact]
		public void PickerFilterOfBareExtensionsMatchesFilesOfThoseTypes()
		{
			// the file picker lists its own filters as "Picture Files|.bmp;.jpg;.png"
			GFileFilter pictures = new GFileFilter("Picture Files", ".bmp;.jpg;.png");

			Assert.True(pictures.Matches("/home/ann/Pictures/beach.JPG"));
			Assert.False(pictures.Matches("/home/ann/Music/tune.wav"));
			Assert.True(new GFileFilter("All Files", "*.*").Matches("/home/ann/Music/tune.wav"));
		}
	}
}
