/*
 * Turns strings into MD5 digests: password and email hashes encode the text as UTF-16 and return
 * the 16-byte digest as Base64, while the ASCII password variant hashes ASCII bytes and returns
 * lowercase hex. Each call creates its own hasher, so no state is shared between calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Grouper.WebServiceClientUtils
{

	/// <summary>
	/// Summary description for HashUtils.
	/// </summary>
	public abstract class HashUtils
	{
		private static string GetHash(string strValue)
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(strValue));
			string strHash = Convert.ToBase64String(hash);
			return strHash;
		}

		private static string GetHexHash(byte[] arInput)
		{
			MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider		();
			byte[] hash = hasher.ComputeHash(arInput);
			string strHash = "";
			String strHex;
			foreach (byte b in hash)
			{
				// Base-16 conversion drops the leading zero, so 0x0a gives "a" and is padded to
				// "0a", keeping the result at 32 characters.
				strHex = Convert.ToString(b, 16);
				if (strHex.Length == 1)
					strHex = "0" + strHex;
				strHash += strHex;
			}
			return strHash;
		}

		public static string GetPasswordHashAsciiAsHex(string strValue)
		{
			return GetHexHash(System.Text.Encoding.ASCII.GetBytes(strValue));
		}

        public static string GetPasswordHash(string strPassword)
		{
			return GetHash(strPassword);
		}

		public static string GetEmailHash(string strEmail)
		{
			return GetHash(strEmail);
		}
	}

}
