using System;
using System.IO;
using Grouper.Sharing.Utils;
using Xunit;

namespace Grouper.Tests.Media
{
	public class ThumbnailTests
	{
		/// <summary>
		/// A picture the image library can't read falls back to the shell, which has no thumbnail
		/// here: no thumbnail, not an error (a search's answer lists such files with the rest).
		/// </summary>
		[Fact]
		public void APictureNothingCanReadGivesNoThumbnail()
		{
			string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
			File.WriteAllText(strFile, "not a picture");
			try
			{
				Assert.Null(ThumbnailCreator.GetThumbnail(strFile, 96, 96));
			}
			finally
			{
				File.Delete(strFile);
			}
		}
	}
}
