// Stand-in for the Windows Script Host's shortcut object (IWshRuntimeLibrary stand-in, stubs/IWshRuntimeLibrary):
// reads and writes a shell link (.lnk) file in the Shell Link binary format: the header, the
// target's local path in the link information, then the description and the icon location.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
	public class IWshShortcut_Class : IWshShortcut
	{
		private const int HeaderSize = 0x4C;
		private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

		private const uint HasLinkTargetIDList = 0x01;
		private const uint HasLinkInfo = 0x02;
		private const uint HasName = 0x04;
		private const uint HasRelativePath = 0x08;
		private const uint HasWorkingDir = 0x10;
		private const uint HasArguments = 0x20;
		private const uint HasIconLocation = 0x40;
		private const uint IsUnicode = 0x80;

		private const uint VolumeIDAndLocalBasePath = 0x01;
		private const uint DriveFixed = 3;

		private readonly string _strFullName;
		private string _strTarget = "";
		private string _strDescription = "";
		private string _strIconPath = "";
		private int _iIcon = 0;

		internal IWshShortcut_Class(string strFullName)
		{
			_strFullName = strFullName;

			if (File.Exists(strFullName))
			{
				Load();
			}
		}

		public string TargetPath
		{
			get { return _strTarget; }
			set { _strTarget = value == null ? "" : value; }
		}

		public string Description
		{
			get { return _strDescription; }
			set { _strDescription = value == null ? "" : value; }
		}

		/// <summary>
		/// "path,index" as the shell keeps it; a path without an index means index 0.
		/// </summary>
		public string IconLocation
		{
			get { return _strIconPath + "," + _iIcon; }
			set
			{
				string str = value == null ? "" : value;
				int iComma = str.LastIndexOf(',');
				int iIcon;

				if (iComma >= 0 && int.TryParse(str.Substring(iComma + 1).Trim(), out iIcon))
				{
					_strIconPath = str.Substring(0, iComma);
					_iIcon = iIcon;
				}
				else
				{
					_strIconPath = str;
					_iIcon = 0;
				}
			}
		}

		public void Save()
		{
			uint flags = IsUnicode;

			if (_strTarget.Length > 0)
				flags |= HasLinkInfo;
			if (_strDescription.Length > 0)
				flags |= HasName;
			if (_strIconPath.Length > 0)
				flags |= HasIconLocation;

			using (FileStream fs = new FileStream(_strFullName, FileMode.Create, FileAccess.Write))
			using (BinaryWriter w = new BinaryWriter(fs))
			{
				WriteHeader(w, flags);

				// The link is saved with no target ID list, only the link information. A shortcut
				// saved by the Windows Script Host's own object, through the shell, holds the
				// target's ID list as well.
				if ((flags & HasLinkInfo) != 0)
					WriteLinkInfo(w, _strTarget);
				if ((flags & HasName) != 0)
					WriteString(w, _strDescription);
				if ((flags & HasIconLocation) != 0)
					WriteString(w, _strIconPath);

				// the terminal block
				w.Write((uint)0);
			}
		}

		private void WriteHeader(BinaryWriter w, uint flags)
		{
			uint attributes = 0x80;
			long created = 0, accessed = 0, written = 0;
			uint cb = 0;

			if (Directory.Exists(_strTarget))
			{
				DirectoryInfo di = new DirectoryInfo(_strTarget);
				attributes = 0x10;
				created = di.CreationTimeUtc.ToFileTimeUtc();
				accessed = di.LastAccessTimeUtc.ToFileTimeUtc();
				written = di.LastWriteTimeUtc.ToFileTimeUtc();
			}
			else if (File.Exists(_strTarget))
			{
				FileInfo fi = new FileInfo(_strTarget);
				created = fi.CreationTimeUtc.ToFileTimeUtc();
				accessed = fi.LastAccessTimeUtc.ToFileTimeUtc();
				written = fi.LastWriteTimeUtc.ToFileTimeUtc();
				cb = (uint)fi.Length;
			}

			w.Write((uint)HeaderSize);
			w.Write(LinkClsid.ToByteArray());
			w.Write(flags);
			w.Write(attributes);
			w.Write(created);
			w.Write(accessed);
			w.Write(written);
			w.Write(cb);
			w.Write(_iIcon);
			w.Write((uint)1);		// show normal
			w.Write((ushort)0);		// no hot key
			w.Write((ushort)0);
			w.Write((uint)0);
			w.Write((uint)0);
		}

		private static void WriteLinkInfo(BinaryWriter w, string strPath)
		{
			// The ANSI copy of the path is written in UTF-8 here, while the Shell Link format
			// keeps that copy in the system code page. The two differ for paths that are not
			// ASCII.
			byte[] ansi = Encoding.UTF8.GetBytes(strPath + "\0");
			byte[] unicode = Encoding.Unicode.GetBytes(strPath + "\0");
			const int cbHeader = 0x24;
			const int cbVolume = 0x11;

			int offVolume = cbHeader;
			int offBase = offVolume + cbVolume;
			int offSuffix = offBase + ansi.Length;
			int offBaseUnicode = offSuffix + 1;
			int offSuffixUnicode = offBaseUnicode + unicode.Length;
			int cbTotal = offSuffixUnicode + 2;

			w.Write(cbTotal);
			w.Write(cbHeader);
			w.Write(VolumeIDAndLocalBasePath);
			w.Write(offVolume);
			w.Write(offBase);
			w.Write(0);				// no network share
			w.Write(offSuffix);
			w.Write(offBaseUnicode);
			w.Write(offSuffixUnicode);

			// volume id: size, drive type, serial number, label offset, empty label
			w.Write(cbVolume);
			// Every link records a fixed drive with serial number 0 and an empty label, whatever
			// volume the target is on. The shell records the real volume's type, serial number and
			// label.
			w.Write(DriveFixed);
			w.Write((uint)0);
			w.Write(0x10);
			w.Write((byte)0);

			w.Write(ansi);
			w.Write((byte)0);
			w.Write(unicode);
			w.Write((ushort)0);
		}

		private static void WriteString(BinaryWriter w, string str)
		{
			w.Write((ushort)str.Length);
			w.Write(Encoding.Unicode.GetBytes(str));
		}

		private void Load()
		{
			byte[] data = File.ReadAllBytes(_strFullName);
			if (data.Length < HeaderSize || BitConverter.ToUInt32(data, 0) != HeaderSize)
				return;

			uint flags = BitConverter.ToUInt32(data, 0x14);
			_iIcon = BitConverter.ToInt32(data, 0x38);
			int pos = HeaderSize;

			if ((flags & HasLinkTargetIDList) != 0)
				pos += 2 + BitConverter.ToUInt16(data, pos);

			if ((flags & HasLinkInfo) != 0)
			{
				int cbInfo = BitConverter.ToInt32(data, pos);
				int cbHeader = BitConverter.ToInt32(data, pos + 4);
				uint infoFlags = BitConverter.ToUInt32(data, pos + 8);

				if ((infoFlags & VolumeIDAndLocalBasePath) != 0)
				{
					if (cbHeader >= 0x24)
						_strTarget = ReadZString(data, pos + BitConverter.ToInt32(data, pos + 0x1C), Encoding.Unicode);
					else
						_strTarget = ReadZString(data, pos + BitConverter.ToInt32(data, pos + 0x10), Encoding.UTF8);
				}
				pos += cbInfo;
			}

			bool fUnicode = (flags & IsUnicode) != 0;
			uint[] order = { HasName, HasRelativePath, HasWorkingDir, HasArguments, HasIconLocation };

			foreach (uint bit in order)
			{
				if ((flags & bit) == 0)
					continue;

				string str = ReadCountedString(data, ref pos, fUnicode);
				if (bit == HasName)
					_strDescription = str;
				else if (bit == HasIconLocation)
					_strIconPath = str;
			}
		}

		private static string ReadZString(byte[] data, int pos, Encoding enc)
		{
			int cbChar = enc == Encoding.Unicode ? 2 : 1;
			int end = pos;

			while (end + cbChar <= data.Length && (data[end] != 0 || (cbChar == 2 && data[end + 1] != 0)))
				end += cbChar;

			return enc.GetString(data, pos, end - pos);
		}

		private static string ReadCountedString(byte[] data, ref int pos, bool fUnicode)
		{
			int cch = BitConverter.ToUInt16(data, pos);
			int cb = fUnicode ? cch * 2 : cch;
			string str = fUnicode ? Encoding.Unicode.GetString(data, pos + 2, cb) : Encoding.UTF8.GetString(data, pos + 2, cb);

			pos += 2 + cb;
			return str;
		}
	}
}
