// Stand-in for the users web service: the web site's built-in pictures that the program loads by number
// (images/groupintrinsic/<n>, images/userintrinsic/<n>, n = 0..11, the count of its picture choosers), and
// that the home pages link (App/ProfileImages/GroupIntrinsic_<n>.png, UserIntrinsic_<n>.png, Profiles.cs).
// Plain stand-in art: a 48x48 PNG of one shade a number, groups bluish, users greenish.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UsersServiceStub
{
	public static class BuiltinPictures
	{
		public const int Count = 12;
		const int Side = 48;

		static uint[] _crcTable;

		/// <summary>
		/// The picture named by the tail of a path such as ".../images/groupintrinsic/5" or
		/// ".../App/ProfileImages/GroupIntrinsic_5.png"; null when the path names none.
		/// </summary>
		public static byte[] Find(string strPath)
		{
			bool fGroup;
			int iKind = After(strPath, "/images/groupintrinsic/", "/App/ProfileImages/GroupIntrinsic_");
			if (iKind >= 0)
				fGroup = true;
			else
			{
				iKind = After(strPath, "/images/userintrinsic/", "/App/ProfileImages/UserIntrinsic_");
				if (iKind < 0)
					return null;
				fGroup = false;
			}
			string strNumber = Path.GetFileNameWithoutExtension(strPath.Substring(iKind));
			int n;
			if (!int.TryParse(strNumber, out n) || n < 0 || n >= Count)
				return null;
			int shade = 120 + n * 10;
			return Png(fGroup ? (byte) (shade / 2) : (byte) (shade / 3), fGroup ? (byte) (shade * 2 / 3) : (byte) shade, fGroup ? (byte) shade : (byte) (shade / 2));
		}

		/// <summary>
		/// Where the path goes on after the first of the two heads it holds; -1 when it holds neither.
		/// </summary>
		static int After(string strPath, string strHead, string strOtherHead)
		{
			foreach (string str in new string[] { strHead, strOtherHead })
			{
				int i = strPath.IndexOf(str, StringComparison.OrdinalIgnoreCase);
				if (i >= 0)
					return i + str.Length;
			}
			return -1;
		}

		static byte[] Png(byte r, byte g, byte b)
		{
			// one filter byte (0) and Side RGB pixels a row
			byte[] rgbRaw = new byte[Side * (1 + Side * 3)];
			for (int y = 0; y < Side; y++)
			{
				int i = y * (1 + Side * 3);
				rgbRaw[i] = 0;
				for (int x = 0; x < Side; x++)
				{
					rgbRaw[i + 1 + x * 3] = r;
					rgbRaw[i + 2 + x * 3] = g;
					rgbRaw[i + 3 + x * 3] = b;
				}
			}
			MemoryStream zipped = new MemoryStream();
			using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Optimal, true))
				z.Write(rgbRaw, 0, rgbRaw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, Side);
			WriteBigEndian(ihdr, 4, Side);
			ihdr[8] = 8;	// bits a sample
			ihdr[9] = 2;	// RGB
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", zipped.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string strType, byte[] rgbData)
		{
			byte[] len = new byte[4];
			WriteBigEndian(len, 0, rgbData.Length);
			s.Write(len, 0, 4);
			byte[] typeAndData = new byte[4 + rgbData.Length];
			Encoding.ASCII.GetBytes(strType, 0, 4, typeAndData, 0);
			Array.Copy(rgbData, 0, typeAndData, 4, rgbData.Length);
			s.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4];
			WriteBigEndian(crc, 0, (int) Crc32(typeAndData));
			s.Write(crc, 0, 4);
		}

		static void WriteBigEndian(byte[] rgb, int i, int n)
		{
			rgb[i] = (byte) (n >> 24);
			rgb[i + 1] = (byte) (n >> 16);
			rgb[i + 2] = (byte) (n >> 8);
			rgb[i + 3] = (byte) n;
		}

		static uint Crc32(byte[] rgb)
		{
			if (_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				_crcTable = table;
			}
			uint crc = 0xFFFFFFFF;
			foreach (byte b in rgb)
				crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
