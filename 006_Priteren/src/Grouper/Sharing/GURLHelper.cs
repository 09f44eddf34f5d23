/*
 * Builds shareable "gurl" links from the sharing manager's web site address, and registers an
 * application/grouper handler in a Firefox mimeTypes.rdf. Browse items are encoded as owner, file,
 * type and optional group parameters. Search queries are encoded as optional user, group and
 * result-type parameters plus a URL-encoded query, and SearchQuery turns that query text back into
 * a query object. The SharingManager property must be assigned before either Create overload runs,
 * since gurlURL reads the web site address from it. CheckFirefoxInstall finds the profiles folder
 * and hands it to a recursive search that edits the first mimeTypes.rdf it reaches.
 */
using System;
using Grouper.Network;
using Grouper.WebClientUtils;
using Grouper.Network.UsersService;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Web;

namespace Grouper.Sharing
{
	public class GURLHelper  
	{
		#region variables
		static private SharingManager _sharingManager = null;

		static public string gurlURL
		{
			// The trailing "?" means every Create result starts its parameter list directly, for
			// example WebSiteURL + "gurl/?u=...".
			get { return SharingManager.WebSiteURL + "gurl/?"; }
		}
		#endregion


		static public SharingManager SharingManager
		{
			set { _sharingManager = value; }
			get { return _sharingManager; }
		}

		static public string Create( IBrowseItem i )
		{
			// The type defaults to "d". An IMusicItem gives "s" and a ContainerItem gives "b". The
			// ContainerItem test runs second, so an item matching both ends up as "b".
			string t = "d";

			if(i is IMusicItem)
				t = "s";
			if(i is ContainerItem)
				t = "b";
			
				
			// Owner ID and item ID each go through GURL.ConvertFromInt and then GURL.CreateElement
			// before they are placed in the u and f parameters.
			string g = gurlURL + "u=" + GURL.CreateElement(GURL.ConvertFromInt((long)i.Owner.ID.Value))
			+ "&f=" + GURL.CreateElement(GURL.ConvertFromInt((int)(int)i.ID.ID))
			+ "&t=" + t;

			// The g parameter is appended only for items in a group, so ungrouped links end at the
			// t parameter.
			if(i.Group!=null)
				g += "&g=" + GURL.CreateElement(GURL.ConvertFromInt((long)i.Group.ID.Value));

			return g;
		}

		/// <summary>
		/// Create a GURL from a search query.
		/// </summary>
		/// <param name="resultType">"" for default result, b: for file results only, s: for tunes results only</param>
		static public string Create(ISearchQuery q, User u, Group g, string resultType)
		{
			// Each optional part carries its own trailing "&", so any missing part leaves no stray
			// separator and q is always the last parameter.
			string userStr = "";
			if(u != null)
				userStr = "u=" + Grouper.WebClientUtils.GURL.CreateElement(GURL.ConvertFromInt((long)u.ID.Value)) + "&";
			string groupStr = "";
			if(g != null)
				groupStr = "g=" + Grouper.WebClientUtils.GURL.CreateElement(GURL.ConvertFromInt((long)g.ID.Value)) + "&";
			string resultStr = "";
			// A null resultType and an empty one are treated alike: both omit the r parameter.
			if(resultType != null && resultType != "")
				resultStr = "r=" + resultType + "&";

			return gurlURL + userStr + groupStr + resultStr + "q=" + HttpUtility.UrlEncode(q.ToGurl());
		}

		static public ISearchQuery SearchQuery(string gurl)
		{
			// This undoes the UrlEncode applied to q.ToGurl() in Create, so it expects the q value
			// on its own rather than a whole link.
			return BaseQuery.Create(HttpUtility.UrlDecode(gurl));
		}

		/// <summary>
		/// Searches the directory tree depth-first for a mimeTypes.rdf. It returns true once a
		/// folder holding that file is reached, even if editing it failed. Otherwise it returns the
		/// result of the first subfolder that returns true, or false when none does.
		/// </summary>
		static bool InstallGrouperMimetype(string path)
		{
			if(System.IO.Directory.Exists(path))
			{
				if(File.Exists(path + @"\mimeTypes.rdf"))
				{
					try
					{
						XmlDocument doc = new XmlDocument();
						// With no resolver, loading does not fetch any external DTDs or entities.
						doc.XmlResolver = null;
						doc.Load(path + @"\mimeTypes.rdf");
						XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
						nsmgr.AddNamespace("NC", @"http://home.netscape.com/NC-rdf#");
						nsmgr.AddNamespace("RDF", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#");
						XmlNode root = doc.SelectSingleNode("//RDF:RDF",nsmgr);
						bool changed = false;
						// Trim removes backslashes from both ends of the executable path before it
						// is stored or compared.
						string thisPath = Application.ExecutablePath.Trim('\\');
						if(root != null)
						{
							//External Applocation
							if(doc.SelectSingleNode("//*[@RDF:about='urn:mimetype:externalApplication:application/grouper']", nsmgr) == null)
							{
								// The external-application entry records the executable path and
								// the display name under the NC namespace.
								XmlElement external = doc.CreateElement("RDF", "Description", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#");
								external.SetAttribute("about", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", "urn:mimetype:externalApplication:application/grouper");
								external.SetAttribute("path", @"http://home.netscape.com/NC-rdf#", thisPath);
								external.SetAttribute("prettyName", @"http://home.netscape.com/NC-rdf#", "Grouper");
								root.AppendChild(external);
								changed = true;
							}
							else
							{
								// An entry that already exists has its path rewritten only when
								// the executable path differs, which avoids a needless save.
								XmlElement grouper = doc.SelectSingleNode("//*[@RDF:about='urn:mimetype:externalApplication:application/grouper']", nsmgr) as XmlElement;
								if(grouper.GetAttribute("path", "http://home.netscape.com/NC-rdf#") != thisPath)
								{
									grouper.SetAttribute("path", @"http://home.netscape.com/NC-rdf#", thisPath);
									changed = true;
								}
							}

							//Mimetype		
							if(doc.SelectSingleNode("//*[@RDF:about='urn:mimetype:application/grouper']", nsmgr) == null)
							{
								// The mimetype entry ties the "gurl" extension to
								// application/grouper and points through handlerProp to the
								// handler entry. The handler in turn points to the
								// external-application entry, completing the chain.
								XmlElement mimetype = doc.CreateElement("RDF", "Description", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#");
								mimetype.SetAttribute("about", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", "urn:mimetype:application/grouper");
								mimetype.SetAttribute("value", @"http://home.netscape.com/NC-rdf#", "application/grouper");
								mimetype.SetAttribute("editable", @"http://home.netscape.com/NC-rdf#", "true");
								mimetype.SetAttribute("description", @"http://home.netscape.com/NC-rdf#", "");
								mimetype.SetAttribute("fileExtensions", @"http://home.netscape.com/NC-rdf#", "gurl");
								
								XmlElement handlerProp = doc.CreateElement("NC", "handlerProp", "http://home.netscape.com/NC-rdf#");
								handlerProp.SetAttribute("resource", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", "urn:mimetype:handler:application/grouper");
								mimetype.AppendChild(handlerProp);
								
								root.AppendChild(mimetype);
								changed = true;
							}

							//Handler
							if(doc.SelectSingleNode("//*[@RDF:about='urn:mimetype:handler:application/grouper']", nsmgr) == null)
							{
								XmlElement handler = doc.CreateElement("RDF", "Description", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#");
								handler.SetAttribute("about", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", "urn:mimetype:handler:application/grouper");
								// alwaysAsk is set to false on the handler.
								handler.SetAttribute("alwaysAsk", @"http://home.netscape.com/NC-rdf#", "false");
								
								XmlElement externalApplication = doc.CreateElement("NC", "externalApplication", "http://home.netscape.com/NC-rdf#");
								externalApplication.SetAttribute("resource", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", "urn:mimetype:externalApplication:application/grouper");
								handler.AppendChild(externalApplication);
								
								root.AppendChild(handler);
								changed = true;
							}

							//Seq
							XmlNode seq = doc.SelectSingleNode("//RDF:Seq",nsmgr);
							// The li element in the Seq is added only when nothing yet references
							// the mimetype resource.
							if(seq.SelectSingleNode("//*[@RDF:resource='urn:mimetype:application/grouper']", nsmgr) == null)
							{
								XmlElement li = doc.CreateElement("RDF", "li", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
								li.SetAttribute("resource", @"http://www.w3.org/1999/02/22-rdf-syntax-ns#", "urn:mimetype:application/grouper");
								seq.AppendChild(li);
								changed = true;
							}
							// The file is rewritten only if one of the four checks added or
							// changed something.
							if(changed)
								doc.Save(path + @"\mimeTypes.rdf");
						}
					}
					catch(Exception)
					{/**Couldn't update**/}
					return true;
				}
				else
				{
					DirectoryInfo dir = new DirectoryInfo(path);
					foreach(DirectoryInfo newDir in dir.GetDirectories())
						if(InstallGrouperMimetype(newDir.FullName))
							return true;
				}
			}

			return false;
		}

		static public void CheckFirefoxInstall()
		{
			// The profiles path is built by cutting UserAppDataPath just before the company name
			// and appending Mozilla\Firefox\Profiles. If CompanyName does not occur in that path,
			// IndexOf gives -1 and Substring throws.
			string path = Application.UserAppDataPath.Substring(0,
				Application.UserAppDataPath.IndexOf(Application.CompanyName))
				+ @"Mozilla\Firefox\Profiles";
			// The boolean result is ignored, so a missing profiles folder goes unreported.
			InstallGrouperMimetype(path);
		}
	}
}
