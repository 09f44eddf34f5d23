using System;
using System.Security.Cryptography;

namespace Grouper.WebClientUtils
{
	/// <summary>
	/// A SHA-1 value of a hash tree node. Its text form is Base64 (28 characters), the form the
	/// sharing database, the GURLs and the hash files' names carry, with '-' and '_' for Base64's
	/// '+' and '/' (RFC 4648's URL and file name safe alphabet).
	/// </summary>
	public class Hash
	{
		// number of bytes in a hash
		public const int SIZE = 20;

		public static readonly Hash Empty = new Hash(new byte[SIZE]);

		private byte[]	_rgbData;

		public Hash(byte[] rgbData)
		{
			if ( rgbData == null || rgbData.Length != SIZE )
				throw new ArgumentException("a hash has " + SIZE + " bytes");

			_rgbData = (byte[])rgbData.Clone();
		}

		public Hash(string strHash) : this(Convert.FromBase64String(strHash.Replace('-', '+').Replace('_', '/')))
		{
		}

		public byte[] Data
		{
			get { return _rgbData; }
		}

		public static Hash Parse(string strHash)
		{
			return new Hash(strHash);
		}

		/// <summary>
		/// SHA-1 of count bytes of rgbData from offset.
		/// </summary>
		public static Hash Compute(byte[] rgbData, int offset, int count)
		{
			using ( SHA1 sha = SHA1.Create() )
			{
				return new Hash(sha.ComputeHash(rgbData, offset, count));
			}
		}

		public override bool Equals(object obj)
		{
			Hash hash = obj as Hash;
			if ( hash == null )
				return false;

			for ( int n = 0; n < SIZE; n++ )
				if ( _rgbData[n] != hash._rgbData[n] )
					return false;

			return true;
		}

		public override int GetHashCode()
		{
			return BitConverter.ToInt32(_rgbData, 0);
		}

		public override string ToString()
		{
			return Convert.ToBase64String(_rgbData).Replace('+', '-').Replace('/', '_');
		}
	}
}
