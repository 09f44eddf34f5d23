// Stand-in for the web site: the program's updates, Updates_2.1.2/manifest.xml and Updates_2.1.2/<build>/<file>.lzx.
// An update is placed in the data folder as DATA/updates/<build>/ holding the new files (grouper.exe,
// a .dll, ...); the highest build number is published. The manifest, as UpdaterForm and UpdatesManager read
// it: <manifest version="build" minimum-version=".." size="total bytes"><file name hash hash-lzx cb cbc/>..,
// hashes the base 64 MD5 of the file and of its .lzx; minimum-version is the number in
// DATA/updates/minimum-version where that file is placed, else 0; Last-Modified is the newest file's time.
// A .lzx is the file in the compress.exe (SZDD) format that Windows' expand.exe reads, made with Debian's
// mscompress (package mscompress).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Microsoft.AspNetCore.Http;

namespace UsersServiceStub
{
	public class Updates
	{
		public const string Folder = "Updates_2.1.2/";

		readonly Store _store;
		readonly Dictionary<string, byte[]> _compressed = new Dictionary<string, byte[]>();

		public Updates(Store store)
		{
			_store = store;
		}

		string UpdatesFolder
		{
			get { return Path.Combine(_store.DataFolder, "updates"); }
		}

		/// <summary>
		/// The folder of the highest build number placed, or null.
		/// </summary>
		string Newest(out int nBuild)
		{
			nBuild = -1;
			string strNewest = null;
			if (!Directory.Exists(UpdatesFolder))
				return null;
			foreach (string strDir in Directory.GetDirectories(UpdatesFolder))
			{
				int n;
				if (Int32.TryParse(Path.GetFileName(strDir), out n) && n > nBuild)
				{
					nBuild = n;
					strNewest = strDir;
				}
			}
			return strNewest;
		}

		public int Serve(HttpContext ctx, string strRelative, out byte[] rgb, out string strType)
		{
			rgb = new byte[0];
			strType = "text/xml; charset=utf-8";
			int nBuild;
			string strDir = Newest(out nBuild);
			if (strDir == null)
				return 404;
			string[] files = Directory.GetFiles(strDir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
			if (strRelative.Equals("manifest.xml", StringComparison.OrdinalIgnoreCase))
			{
				XmlDocument doc = new XmlDocument();
				XmlElement manifest = doc.CreateElement("manifest");
				doc.AppendChild(manifest);
				string strMinimum = Path.Combine(UpdatesFolder, "minimum-version");
				manifest.SetAttribute("version", nBuild.ToString());
				manifest.SetAttribute("minimum-version", File.Exists(strMinimum) ? Int32.Parse(File.ReadAllText(strMinimum).Trim()).ToString() : "0");
				manifest.SetAttribute("size", files.Sum(f => new FileInfo(f).Length).ToString());
				foreach (string strFile in files)
				{
					byte[] rgbLzx = Compressed(strFile);
					XmlElement file = doc.CreateElement("file");
					file.SetAttribute("name", Path.GetFileName(strFile));
					file.SetAttribute("hash", Hash(File.ReadAllBytes(strFile)));
					file.SetAttribute("hash-lzx", Hash(rgbLzx));
					file.SetAttribute("cb", new FileInfo(strFile).Length.ToString());
					file.SetAttribute("cbc", rgbLzx.Length.ToString());
					manifest.AppendChild(file);
				}
				rgb = Encoding.UTF8.GetBytes(doc.OuterXml);
				SiteFiles.LastModified(ctx, files.Select(f => File.GetLastWriteTimeUtc(f)).DefaultIfEmpty(Directory.GetLastWriteTimeUtc(strDir)).Max());
				return 200;
			}
			// <build>/<file>.lzx
			string[] parts = strRelative.Split('/');
			if (parts.Length != 2 || parts[0] != nBuild.ToString() || !parts[1].EndsWith(".lzx", StringComparison.OrdinalIgnoreCase))
				return 404;
			string strName = Uri.UnescapeDataString(parts[1].Substring(0, parts[1].Length - 4));
			string strMatch = files.FirstOrDefault(f => String.Equals(Path.GetFileName(f), strName, StringComparison.OrdinalIgnoreCase));
			if (strMatch == null)
				return 404;
			rgb = Compressed(strMatch);
			strType = "application/octet-stream";
			return 200;
		}

		static string Hash(byte[] rgb)
		{
			using (MD5 md5 = MD5.Create())
				return Convert.ToBase64String(md5.ComputeHash(rgb));
		}

		/// <summary>
		/// The file in the SZDD format, made by mscompress in a folder of its own (it writes NAME_ beside NAME).
		/// </summary>
		byte[] Compressed(string strFile)
		{
			string strKey = strFile + "|" + File.GetLastWriteTimeUtc(strFile).Ticks + "|" + new FileInfo(strFile).Length;
			byte[] rgb;
			if (_compressed.TryGetValue(strKey, out rgb))
				return rgb;
			string strTemp = Path.Combine(Path.GetTempPath(), "usersservice-lzx-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strTemp);
			try
			{
				string strCopy = Path.Combine(strTemp, Path.GetFileName(strFile));
				File.Copy(strFile, strCopy);
				ProcessStartInfo psi = new ProcessStartInfo("mscompress");
				psi.ArgumentList.Add(strCopy);
				psi.UseShellExecute = false;
				using (Process p = Process.Start(psi))
					p.WaitForExit();
				string strOut = Directory.GetFiles(strTemp).Single(f => f != strCopy);
				rgb = File.ReadAllBytes(strOut);
			}
			finally
			{
				Directory.Delete(strTemp, true);
			}
			_compressed[strKey] = rgb;
			return rgb;
		}
	}
}
