// Stand-in for the web site: the files the program reads from it as they are (settings/GlobalSettings.xml,
// settings/categories.xml, the home pages' App/<page>.xsl), each from the data folder where one is placed
// there (DATA/settings/..., DATA/App/...), else from the stand-in's own site/ folder, with a Last-Modified
// header of the file's time (the program's cache of the site's files compares it with its copy).
using System;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace UsersServiceStub
{
	public class SiteFiles
	{
		readonly Store _store;
		readonly FileExtensionContentTypeProvider _types = new FileExtensionContentTypeProvider();

		public SiteFiles(Store store)
		{
			_store = store;
		}

		public static string SiteFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "site"); }
		}

		public int Serve(HttpContext ctx, string strRelative, out byte[] rgb, out string strType)
		{
			rgb = new byte[0];
			strType = "text/xml; charset=utf-8";
			string strFile = Find(_store.DataFolder, strRelative) ?? Find(SiteFolder, strRelative);
			if (strFile == null)
				return 404;
			rgb = File.ReadAllBytes(strFile);
			string strContentType;
			if (_types.TryGetContentType(strFile, out strContentType))
				strType = strContentType;
			LastModified(ctx, File.GetLastWriteTimeUtc(strFile));
			return 200;
		}

		/// <summary>
		/// The file at strRelative under strRoot (either case of its name), or null.
		/// </summary>
		public static string Find(string strRoot, string strRelative)
		{
			string strFull = Path.GetFullPath(Path.Combine(strRoot, Uri.UnescapeDataString(strRelative).Replace('\\', '/')));
			if (!strFull.StartsWith(Path.GetFullPath(strRoot) + Path.DirectorySeparatorChar) || !Directory.Exists(Path.GetDirectoryName(strFull)))
				return null;
			foreach (string strFile in Directory.GetFiles(Path.GetDirectoryName(strFull)))
				if (String.Equals(Path.GetFileName(strFile), Path.GetFileName(strFull), StringComparison.OrdinalIgnoreCase))
					return strFile;
			return null;
		}

		public static void LastModified(HttpContext ctx, DateTime timeUtc)
		{
			ctx.Response.Headers["Last-Modified"] = timeUtc.ToString("R");
		}
	}
}
