/*
 * Builds relative storage paths and image URLs for user and group profiles. The decimal text of an
 * id is hashed with MD5, and the first six digest bytes are encoded with a custom 32-character
 * alphabet. The result is split into two directory levels under "profiles/users/" or
 * "profiles/groups/". Image URLs use the profile's own avatar file when the image type is -1, and
 * otherwise a numbered built-in image.
 */
using System.Security.Cryptography;
using System.Text;

namespace Grouper.WebServiceClientUtils
{
	/// <summary>
	/// Summary description for Profiles.
	/// </summary>
	public class Profiles
	{
		const string __szBase32 = "aq1xsw2cde3vfr4bgt5nh6mju7k8l9p0";
		const string __strImageName = "avatar.jpg";
		const string __strProfilesRoot = "profiles";
		const string __strIntrinsicsRoot = "App/ProfileImages";

		public static string GetProfilePath(int id)
		{
			MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
			byte[] hash = hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(id.ToString()));
			string strHash = ToBase32String(hash,0,6);
			// The six bytes encode to 10 characters, so the path is 2, 2 and 6 characters, for
			// example "ab/cd/efghij".
			return strHash.Substring(0,2) + '/' + strHash.Substring(2,2) + '/' + strHash.Substring(4);
		}

        static string ToBase32String(byte[] rgb)
        {
            return ToBase32String(rgb, 0, rgb.Length);
        }
		
        /// <summary>
        /// Consumes bits least-significant first and emits the low 5 bits of k on each pass. The
        /// loop runs until the bit count goes negative, so the last character is zero-padded: 6
        /// bytes (48 bits) yield 10 characters.
        /// </summary>
        static string ToBase32String(byte[] rgb, int iByteStart, int cb)
		{
			int     nBitsRem = 0;
			int     iByteMax = iByteStart + cb;
			int     k     = 0;
			StringBuilder sb = new StringBuilder();

			while (nBitsRem >= 0)
			{
				// shift in a byte if we have room and any available bits
				if (nBitsRem < 5 && iByteStart < iByteMax)
				{
					// Shifting by the remaining bit count places the new byte above the bits not
					// yet emitted.
					k       |= rgb[iByteStart++] << nBitsRem;
					nBitsRem += 8;
				}

				sb.Append( __szBase32[k & 0x001f] );

				k >>= 5;
				nBitsRem -= 5;
			}

			return sb.ToString();
		}

		public static string GetGroupProfilePath(int idGroup)
		{
			return "profiles/groups/" + GetProfilePath(idGroup) + '/';
		}

		public static string GetUserProfilePath(int idUser)
		{
			return "profiles/users/" + GetProfilePath(idUser) + '/';
		}

		public static string GetGroupImageURL(int idGroup,int nImageType)
		{
			// -1 selects the uploaded avatar in the group's hashed folder; any other value picks a
			// built-in image by number.
			if (nImageType==-1)
				return GetGroupProfilePath(idGroup)+__strImageName;
			else
				return "App/ProfileImages/GroupIntrinsic_"+nImageType.ToString()+".png";
		}

		public static string GetGroupImageURL2(int idGroup,int nImageType)
		{
			if (nImageType==-1)
				return GetGroupProfilePath(idGroup)+__strImageName;
			else
				return "App/ProfileImages/GroupIntrinsic_"+nImageType.ToString()+".gif";
		}

		public static string GetUserImageURL(int idUser,int nImageType)
		{
			if (nImageType==-1)
				return GetUserProfilePath(idUser)+__strImageName;
			else
				return "App/ProfileImages/UserIntrinsic_"+nImageType.ToString()+".png";
		}
	}
}
