// Stand-in for the users web service: the HTTP side of the web site that the program calls (not the
// pages shown in its browser control). Any path prefix is accepted, so the site setting may be
// http://127.0.0.1:PORT/ or any folder below it:
//   tracker/index.ashx   POST sid=&hid=  -> <s n="name" l="length"><p id="host" ep="ip:port"/>...</s>,
//                        listing the other online hosts that hold the swarm (one that can't be reached
//                        directly with <r id=".."/> parents: routable hosts sharing a group with it, listed
//                        under <rs>); the asking host is added to the swarm
//   Upload/NewMetadata.ashx, UpdateMetadata.ashx, Preview.ashx, Thumbnail.ashx, Signature.ashx,
//   Upload/Delete.ashx   the public media of a user (headers priteren-user/-host/-file/-hash),
//                        answered with priteren-quota-usage and priteren-quota headers
//   Upload/Check.ashx?u=&f= (base 36 ids)  200 when that file was published, 404 when not
//   Upload/usv.ashx      a user's video upload (usv-* headers)
//   brand/...            brand files from the data folder's brand/ folder (the overrides list)
//   profiles/...         pictures uploaded through UploadUserFile / UploadGroupFile, in the profile
//                        folders the program names (profiles/users/<hash>/avatar.jpg, Profiles.cs)
//   images/groupintrinsic/<n>, images/userintrinsic/<n>, App/ProfileImages/GroupIntrinsic_<n>.png,
//   App/ProfileImages/UserIntrinsic_<n>.png   the built-in pictures (BuiltinPictures.cs)
//   settings/..., App/<page>.xsl   files placed in the data folder, else the stand-in's site/ folder (SiteFiles.cs)
//   App/<page>.ashx      the home pages' data from the store (HomePagesData.cs)
//   Updates_2.1.2/...    the newest update placed in the data folder's updates/ (Updates.cs)
//   contacts/<service>.csv   address books placed in the data folder (AddressBooks.cs)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace UsersServiceStub
{
	public class WebSite
	{
		public const int PublicQuota = 100 * 1024 * 1024;

		readonly Store _store;
		readonly UsersServiceOperations _ops;
		readonly FileExtensionContentTypeProvider _types = new FileExtensionContentTypeProvider();
		readonly SiteFiles _siteFiles;
		readonly HomePagesData _homePages;
		readonly Updates _updates;
		readonly AddressBooks _addressBooks;

		public WebSite(Store store, UsersServiceOperations ops)
		{
			_store = store;
			_ops = ops;
			_siteFiles = new SiteFiles(store);
			_homePages = new HomePagesData(store);
			_updates = new Updates(store);
			_addressBooks = new AddressBooks(store);
		}

		static bool EndsWith(string strPath, string strTail)
		{
			return strPath.EndsWith(strTail, StringComparison.OrdinalIgnoreCase);
		}

		public async Task Handle(HttpContext ctx)
		{
			string strPath = ctx.Request.Path.Value ?? "/";
			MemoryStream body = new MemoryStream();
			await ctx.Request.Body.CopyToAsync(body);
			byte[] rgbBody = body.ToArray();

			int status = 404;
			byte[] rgbOut = new byte[0];
			string strType = "text/plain; charset=utf-8";
			lock (_ops)
			{
				int iBrand = strPath.IndexOf("/brand/", StringComparison.OrdinalIgnoreCase);
				int iProfiles = strPath.IndexOf("/profiles/", StringComparison.OrdinalIgnoreCase);
				int iSettings = strPath.IndexOf("/settings/", StringComparison.OrdinalIgnoreCase);
				int iApp = strPath.IndexOf("/App/", StringComparison.OrdinalIgnoreCase);
				int iUpdates = strPath.IndexOf("/" + Updates.Folder, StringComparison.OrdinalIgnoreCase);
				int iContacts = strPath.IndexOf("/contacts/", StringComparison.OrdinalIgnoreCase);
				if (EndsWith(strPath, "/tracker/index.ashx"))
					status = Tracker(ctx, rgbBody, out rgbOut, out strType);
				else if (EndsWith(strPath, "/Upload/Check.ashx"))
					status = Check(ctx);
				else if (EndsWith(strPath, "/Upload/usv.ashx"))
					status = UserVideo(ctx, rgbBody);
				else if (strPath.IndexOf("/Upload/", StringComparison.OrdinalIgnoreCase) >= 0 && EndsWith(strPath, ".ashx"))
					status = PublicMedia(ctx, Path.GetFileNameWithoutExtension(strPath), rgbBody);
				else if (EndsWith(strPath, "/RefreshItem.ashx"))
					status = 200;
				else if (BuiltinPictures.Find(strPath) != null)
				{
					rgbOut = BuiltinPictures.Find(strPath);
					strType = "image/png";
					status = 200;
				}
				else if (iSettings >= 0)
					status = _siteFiles.Serve(ctx, strPath.Substring(iSettings + 1), out rgbOut, out strType);
				else if (iApp >= 0 && EndsWith(strPath, ".xsl"))
					status = _siteFiles.Serve(ctx, strPath.Substring(iApp + 1), out rgbOut, out strType);
				else if (iApp >= 0 && EndsWith(strPath, ".ashx"))
					status = _homePages.Serve(ctx, Path.GetFileNameWithoutExtension(strPath), out rgbOut, out strType);
				else if (iUpdates >= 0)
					status = _updates.Serve(ctx, strPath.Substring(iUpdates + 1 + Updates.Folder.Length), out rgbOut, out strType);
				else if (iContacts >= 0)
					status = _addressBooks.Serve(ctx, strPath.Substring(iContacts + 10), out rgbOut, out strType);
				else if (iBrand >= 0)
					status = ServeFile(Path.Combine(_store.DataFolder, "brand"), strPath.Substring(iBrand + 7), out rgbOut, out strType);
				else if (iProfiles >= 0)
					status = ServeFile(Path.Combine(_store.DataFolder, "profiles"), strPath.Substring(iProfiles + 10), out rgbOut, out strType);
			}
			Log.Write("HTTP " + ctx.Request.Method + " " + strPath + ctx.Request.QueryString + " -> " + status);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = strType;
			ctx.Response.ContentLength = rgbOut.Length;
			await ctx.Response.Body.WriteAsync(rgbOut, 0, rgbOut.Length);
		}

		int ServeFile(string strRoot, string strRelative, out byte[] rgb, out string strType)
		{
			rgb = new byte[0];
			strType = "application/octet-stream";
			string strFull = Path.GetFullPath(Path.Combine(strRoot, Uri.UnescapeDataString(strRelative).Replace('\\', '/')));
			if (!strFull.StartsWith(Path.GetFullPath(strRoot) + Path.DirectorySeparatorChar) || !File.Exists(strFull))
				return 404;
			rgb = File.ReadAllBytes(strFull);
			string strContentType;
			if (_types.TryGetContentType(strFull, out strContentType))
				strType = strContentType;
			return 200;
		}

		#region tracker

		int Tracker(HttpContext ctx, byte[] rgbBody, out byte[] rgbOut, out string strType)
		{
			rgbOut = new byte[0];
			strType = "text/xml; charset=utf-8";
			var form = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(Encoding.ASCII.GetString(rgbBody));
			string strSwarm = form.ContainsKey("sid") ? form["sid"].ToString() : ctx.Request.Query["sid"].ToString();
			string strHost = form.ContainsKey("hid") ? form["hid"].ToString() : ctx.Request.Query["hid"].ToString();
			int idHost;
			if (String.IsNullOrEmpty(strSwarm) || !Int32.TryParse(strHost, out idHost))
				return 400;
			SwarmRecord swarm = _store.Data.Swarms.FirstOrDefault(s => String.Equals(s.Id, strSwarm, StringComparison.OrdinalIgnoreCase));
			if (swarm == null)
				return 404;

			StringBuilder sb = new StringBuilder();
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				w.WriteStartElement("s");
				w.WriteAttributeString("n", swarm.Name ?? "");
				w.WriteAttributeString("l", swarm.Length.ToString());
				List<HostRecord> holders = swarm.Hosts.Where(h => h != idHost).Select(id => _store.Data.Hosts.FirstOrDefault(x => x.Id == id)).Where(h => h != null && h.Online).ToList();
				// a holder that can't be reached directly is reached through routable hosts that share a group with it
				Dictionary<int, List<HostRecord>> parents = holders.Where(h => !Routable(h)).ToDictionary(h => h.Id, h => Neighbours(h).Where(Routable).ToList());
				List<HostRecord> routers = parents.Values.SelectMany(l => l).GroupBy(h => h.Id).Select(g => g.First()).ToList();
				if (routers.Count > 0)
				{
					w.WriteStartElement("rs");
					foreach (HostRecord r in routers)
					{
						w.WriteStartElement("p");
						w.WriteAttributeString("id", r.Id.ToString());
						w.WriteAttributeString("ep", r.Address + ":" + r.Ports[0]);
						w.WriteEndElement();
					}
					w.WriteEndElement();
				}
				foreach (HostRecord h in holders)
				{
					w.WriteStartElement("p");
					w.WriteAttributeString("id", h.Id.ToString());
					if (Routable(h))
						w.WriteAttributeString("ep", h.Address + ":" + h.Ports[0]);
					else
						foreach (HostRecord r in parents[h.Id])
						{
							w.WriteStartElement("r");
							w.WriteAttributeString("id", r.Id.ToString());
							w.WriteEndElement();
						}
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			if (_store.Data.Hosts.Any(x => x.Id == idHost) && !swarm.Hosts.Contains(idHost))
			{
				swarm.Hosts.Add(idHost);
				_store.Save();
			}
			rgbOut = Encoding.UTF8.GetBytes(sb.ToString());
			return 200;
		}

		static bool Routable(HostRecord h)
		{
			return h.Online && h.Address != null && h.Ports.Count > 0;
		}

		/// <summary>
		/// The online hosts of the users who share a group with a user of this host.
		/// </summary>
		IEnumerable<HostRecord> Neighbours(HostRecord h)
		{
			StoreData d = _store.Data;
			HashSet<int> users = new HashSet<int>(d.Accounts.Where(a => a.HostId == h.Id).Select(a => a.Id));
			HashSet<int> groups = new HashSet<int>(d.Memberships.Where(m => users.Contains(m.UserId) && d.Groups.Any(g => g.Id == m.GroupId && !g.Deleted)).Select(m => m.GroupId));
			HashSet<int> mates = new HashSet<int>(d.Memberships.Where(m => groups.Contains(m.GroupId)).Select(m => m.UserId));
			HashSet<int> hosts = new HashSet<int>(d.Accounts.Where(a => mates.Contains(a.Id) && a.HostId != h.Id).Select(a => a.HostId));
			return d.Hosts.Where(x => hosts.Contains(x.Id) && x.Online);
		}

		#endregion

		#region uploads

		static int ParseBase36(string str)
		{
			int n = 0;
			foreach (char c in (str ?? "").ToLowerInvariant())
			{
				int d = Char.IsDigit(c) ? c - '0' : c >= 'a' && c <= 'z' ? c - 'a' + 10 : -1;
				if (d < 0)
					throw new FormatException();
				n = checked(n * 36 + d);
			}
			return n;
		}

		string PublicFolder(int idUser)
		{
			return Path.Combine(_store.DataFolder, "public", idUser.ToString());
		}

		int Check(HttpContext ctx)
		{
			int idUser, idFile;
			try
			{
				idUser = ParseBase36(ctx.Request.Query["u"]);
				idFile = ParseBase36(ctx.Request.Query["f"]);
			}
			catch (Exception)
			{
				return 400;
			}
			return Directory.Exists(Path.Combine(PublicFolder(idUser), idFile.ToString())) ? 200 : 404;
		}

		/// <summary>
		/// The user and host named by the headers must belong together (a host uploads for its own users).
		/// </summary>
		AccountRecord UploadingAccount(HttpContext ctx, string strUserHeader, string strHostHeader)
		{
			int idUser, idHost;
			if (!Int32.TryParse(ctx.Request.Headers[strUserHeader], out idUser))
				return null;
			AccountRecord a = _store.Data.Accounts.FirstOrDefault(x => x.Id == idUser);
			if (a == null)
				return null;
			if (strHostHeader != null && (!Int32.TryParse(ctx.Request.Headers[strHostHeader], out idHost) || idHost != a.HostId))
				return null;
			return a;
		}

		void AddQuotaHeaders(HttpContext ctx, int idUser)
		{
			string strFolder = PublicFolder(idUser);
			long cb = Directory.Exists(strFolder) ? Directory.GetFiles(strFolder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
			ctx.Response.Headers["priteren-quota-usage"] = Math.Min(cb, Int32.MaxValue).ToString();
			ctx.Response.Headers["priteren-quota"] = PublicQuota.ToString();
		}

		int PublicMedia(HttpContext ctx, string strPage, byte[] rgbBody)
		{
			AccountRecord a = UploadingAccount(ctx, "priteren-user", "priteren-host");
			if (a == null)
				return 403;
			string strFolder = PublicFolder(a.Id);
			switch (strPage.ToLowerInvariant())
			{
				case "newmetadata":
				case "updatemetadata":
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					try
					{
						doc.Load(new MemoryStream(rgbBody));
					}
					catch (XmlException)
					{
						return 400;
					}
					int idFile;
					XmlElement item = doc.DocumentElement.FirstChild as XmlElement;
					string strId = ctx.Request.Headers["priteren-file"].ToString();
					if (!Int32.TryParse(strId, out idFile) && (item == null || !Int32.TryParse(item.GetAttribute("id"), out idFile)))
						return 400;
					if (strPage.Equals("UpdateMetadata", StringComparison.OrdinalIgnoreCase) && !Directory.Exists(Path.Combine(strFolder, idFile.ToString())))
						return 404;
					Directory.CreateDirectory(Path.Combine(strFolder, idFile.ToString()));
					File.WriteAllBytes(Path.Combine(strFolder, idFile.ToString(), "metadata.xml"), rgbBody);
					string strRootHash = ctx.Request.Headers["priteren-hash"].ToString();
					if (strRootHash.Length > 0 && item != null)
						Publish(strRootHash, item, a.HostId);
					AddQuotaHeaders(ctx, a.Id);
					_store.Save();
					return 200;
				}
				case "preview":
				case "thumbnail":
				case "signature":
				{
					int idFile;
					if (!Int32.TryParse(ctx.Request.Headers["priteren-file"], out idFile))
						return 400;
					Directory.CreateDirectory(Path.Combine(strFolder, idFile.ToString()));
					File.WriteAllBytes(Path.Combine(strFolder, idFile.ToString(), strPage.ToLowerInvariant()), rgbBody);
					AddQuotaHeaders(ctx, a.Id);
					return 200;
				}
				case "delete":
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					try
					{
						doc.Load(new MemoryStream(rgbBody));
					}
					catch (XmlException)
					{
						return 400;
					}
					foreach (XmlElement elt in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
					{
						int idFile;
						if (Int32.TryParse(elt.GetAttribute("id"), out idFile) && Directory.Exists(Path.Combine(strFolder, idFile.ToString())))
							Directory.Delete(Path.Combine(strFolder, idFile.ToString()), true);
					}
					AddQuotaHeaders(ctx, a.Id);
					return 200;
				}
			}
			return 404;
		}

		void Publish(string strRootHash, XmlElement item, int idHost)
		{
			SwarmRecord swarm = _store.Data.Swarms.FirstOrDefault(s => String.Equals(s.Id, strRootHash, StringComparison.OrdinalIgnoreCase));
			if (swarm == null)
			{
				swarm = new SwarmRecord();
				swarm.Id = strRootHash;
				_store.Data.Swarms.Add(swarm);
			}
			string strName = item.GetAttribute("name");
			if (strName.Length == 0)
				strName = item.GetAttribute("n");
			swarm.Name = strName;
			long nLength;
			foreach (string strAttr in new string[] { "size", "length", "l", "len" })
				if (Int64.TryParse(item.GetAttribute(strAttr), out nLength))
				{
					swarm.Length = nLength;
					break;
				}
			if (!swarm.Hosts.Contains(idHost))
				swarm.Hosts.Add(idHost);
			Log.Write("swarm " + strRootHash + " (" + swarm.Name + ", " + swarm.Length + " bytes) held by host " + idHost);
		}

		int UserVideo(HttpContext ctx, byte[] rgbBody)
		{
			AccountRecord a = UploadingAccount(ctx, "usv-user", null);
			if (a == null || a.PwordHash != ctx.Request.Headers["usv-hash"].ToString())
				return 403;
			int idFile;
			if (!Int32.TryParse(ctx.Request.Headers["usv-id"], out idFile))
				return 400;
			string strFolder = Path.Combine(_store.DataFolder, "usv", a.Id.ToString(), idFile.ToString());
			Directory.CreateDirectory(strFolder);
			File.WriteAllBytes(Path.Combine(strFolder, "video"), rgbBody);
			File.WriteAllText(Path.Combine(strFolder, "info.txt"), "name: " + ctx.Request.Headers["usv-name"] + "\ntitle: " + ctx.Request.Headers["usv-title"]
				+ "\ndescription: " + ctx.Request.Headers["usv-desc"] + "\ntags: " + ctx.Request.Headers["usv-tags"] + "\ngroup: " + ctx.Request.Headers["usv-group"] + "\n");
			Log.Write("user video " + idFile + " of user " + a.Id + " stored (" + rgbBody.Length + " bytes)");
			return 200;
		}

		#endregion
	}
}
