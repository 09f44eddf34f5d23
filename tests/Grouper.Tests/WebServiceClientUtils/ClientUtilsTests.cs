/*
 * Checks helpers from Grouper.WebServiceClientUtils: group image paths, password hashes, shuffling
 * and the e-mail pattern.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Grouper.WebServiceClientUtils;
using Xunit;

namespace Grouper.Tests.WebServiceClientUtils
{
	public class ClientUtilsTests
	{
		[Fact]
		public void ProfileImageUrlsSplitTheHashedIdIntoFolders()
		{
			// With -1 the path is built from the hashed id. With a number of zero or more it names
			// a bundled GroupIntrinsic image.
			string own = Profiles.GetGroupImageURL(42, -1);
			Assert.Matches("^profiles/groups/[a-z0-9]{2}/[a-z0-9]{2}/[a-z0-9]+/avatar.jpg$", own);
			Assert.Equal(own, Profiles.GetGroupImageURL(42, -1));
			Assert.NotEqual(own, Profiles.GetGroupImageURL(43, -1));
			Assert.Equal("App/ProfileImages/GroupIntrinsic_3.png", Profiles.GetGroupImageURL(42, 3));
			Assert.Equal("App/ProfileImages/GroupIntrinsic_3.gif", Profiles.GetGroupImageURL2(42, 3));
		}

		[Fact]
		public void PasswordHashesAreMd5OfTheText()
		{
			Assert.Equal("5f933566e6a228758725650790720349", HashUtils.GetPasswordHashAsciiAsHex("password"));
			// This form is 24 characters long, not the 32-character hex form.
			Assert.Equal(24, HashUtils.GetPasswordHash("password").Length);
			Assert.NotEqual(HashUtils.GetPasswordHash("password"), HashUtils.GetPasswordHash("Password"));
		}

		[Fact]
		public void RandomizeKeepsEveryElement()
		{
			ICollection shuffled = Utils.Randomize(Enumerable.Range(0, 50).ToArray());
			// Sorting the shuffled output must give 0 to 49 again, so nothing is lost or repeated.
			Assert.Equal(Enumerable.Range(0, 50), shuffled.Cast<int>().OrderBy(i => i));
			Assert.Matches(Utils.EmailRegex, "someone@example.com");
			Assert.DoesNotMatch(Utils.EmailRegex, "someone.example.com");
		}
	}
}
