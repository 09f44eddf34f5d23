// Stand-in for the web site: the data of the program's home pages, App/<page>.ashx?idUser=..[&idGroup=..|&idMember=..],
// computed from the store. Each answer is <root><local/>...</root>: the program adds its own state under
// <local> and serves it with App/<page>.xsl (SiteFiles.cs).
//   MyHome     <user> and <groups> of the user        Group      <group> with its <member>s
//   Member     <member> and the <groups> in common     Files      <files> the user published (Upload/*.ashx)
//   MyMembers  <members>: who shares a group with the user
//   public     <groups>: the listed groups              private    <groups>: the user's groups
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.AspNetCore.Http;

namespace UsersServiceStub
{
	public class HomePagesData
	{
		readonly Store _store;

		public HomePagesData(Store store)
		{
			_store = store;
		}

		StoreData D { get { return _store.Data; } }

		static int QueryId(HttpContext ctx, string strName)
		{
			int id;
			return Int32.TryParse(ctx.Request.Query[strName], out id) ? id : -1;
		}

		public int Serve(HttpContext ctx, string strPage, out byte[] rgb, out string strType)
		{
			rgb = new byte[0];
			strType = "text/xml; charset=utf-8";
			AccountRecord user = D.Accounts.FirstOrDefault(a => a.Id == QueryId(ctx, "idUser"));
			if (user == null)
				return 404;
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("root");
			doc.AppendChild(root);
			root.AppendChild(doc.CreateElement("local"));
			switch (strPage.ToLowerInvariant())
			{
				case "myhome":
					root.AppendChild(UserElement(doc, "user", user));
					root.AppendChild(GroupsElement(doc, GroupsOf(user.Id)));
					break;
				case "group":
				{
					GroupRecord g = D.Groups.FirstOrDefault(x => x.Id == QueryId(ctx, "idGroup") && !x.Deleted);
					if (g == null)
						return 404;
					XmlElement elt = GroupElement(doc, g);
					foreach (MembershipRecord m in D.Memberships.Where(x => x.GroupId == g.Id))
					{
						AccountRecord a = D.Accounts.FirstOrDefault(x => x.Id == m.UserId);
						if (a == null)
							continue;
						XmlElement member = UserElement(doc, "member", a);
						member.SetAttribute("leader", m.IsLeader.ToString());
						elt.AppendChild(member);
					}
					root.AppendChild(elt);
					break;
				}
				case "member":
				{
					AccountRecord member = D.Accounts.FirstOrDefault(a => a.Id == QueryId(ctx, "idMember"));
					if (member == null)
						return 404;
					root.AppendChild(UserElement(doc, "member", member));
					HashSet<int> mine = new HashSet<int>(GroupsOf(user.Id).Select(g => g.Id));
					root.AppendChild(GroupsElement(doc, GroupsOf(member.Id).Where(g => mine.Contains(g.Id))));
					break;
				}
				case "files":
				{
					XmlElement files = doc.CreateElement("files");
					string strFolder = Path.Combine(_store.DataFolder, "public", user.Id.ToString());
					if (Directory.Exists(strFolder))
						foreach (string strMeta in Directory.GetDirectories(strFolder).Select(d => Path.Combine(d, "metadata.xml")).Where(File.Exists))
						{
							XmlDocument meta = new XmlDocument();
							meta.XmlResolver = null;
							meta.Load(strMeta);
							XmlElement item = meta.DocumentElement.FirstChild as XmlElement;
							XmlElement file = doc.CreateElement("file");
							file.SetAttribute("id", Path.GetFileName(Path.GetDirectoryName(strMeta)));
							if (item != null)
								foreach (XmlAttribute attr in item.Attributes)
									file.SetAttribute(attr.Name, attr.Value);
							files.AppendChild(file);
						}
					root.AppendChild(files);
					break;
				}
				case "mymembers":
				{
					HashSet<int> groups = new HashSet<int>(GroupsOf(user.Id).Select(g => g.Id));
					HashSet<int> mates = new HashSet<int>(D.Memberships.Where(m => groups.Contains(m.GroupId) && m.UserId != user.Id).Select(m => m.UserId));
					XmlElement members = doc.CreateElement("members");
					foreach (AccountRecord a in D.Accounts.Where(a => mates.Contains(a.Id)))
						members.AppendChild(UserElement(doc, "member", a));
					root.AppendChild(members);
					break;
				}
				case "public":
					root.AppendChild(GroupsElement(doc, D.Groups.Where(g => g.Listed && !g.Deleted)));
					break;
				case "private":
					root.AppendChild(GroupsElement(doc, GroupsOf(user.Id)));
					break;
				default:
					return 404;
			}
			rgb = Encoding.UTF8.GetBytes(doc.OuterXml);
			return 200;
		}

		IEnumerable<GroupRecord> GroupsOf(int idUser)
		{
			HashSet<int> ids = new HashSet<int>(D.Memberships.Where(m => m.UserId == idUser).Select(m => m.GroupId));
			return D.Groups.Where(g => ids.Contains(g.Id) && !g.Deleted);
		}

		static XmlElement UserElement(XmlDocument doc, string strName, AccountRecord a)
		{
			XmlElement elt = doc.CreateElement(strName);
			elt.SetAttribute("id", a.Id.ToString());
			elt.SetAttribute("nickname", a.Nickname ?? "");
			elt.SetAttribute("first", a.FirstName ?? "");
			elt.SetAttribute("last", a.LastName ?? "");
			elt.SetAttribute("quote", a.PersonalQuote ?? "");
			elt.SetAttribute("created", a.DateCreated.ToString("yyyy-MM-dd"));
			return elt;
		}

		XmlElement GroupElement(XmlDocument doc, GroupRecord g)
		{
			XmlElement elt = doc.CreateElement("group");
			elt.SetAttribute("id", g.Id.ToString());
			elt.SetAttribute("name", g.Name ?? "");
			elt.SetAttribute("description", g.Description ?? "");
			elt.SetAttribute("members", D.Memberships.Count(m => m.GroupId == g.Id).ToString());
			elt.SetAttribute("listed", g.Listed.ToString());
			elt.SetAttribute("category", g.Category.ToString());
			elt.SetAttribute("subcategory", g.SubCategory.ToString());
			elt.SetAttribute("created", g.DateCreated.ToString("yyyy-MM-dd"));
			return elt;
		}

		XmlElement GroupsElement(XmlDocument doc, IEnumerable<GroupRecord> groups)
		{
			XmlElement elt = doc.CreateElement("groups");
			foreach (GroupRecord g in groups)
				elt.AppendChild(GroupElement(doc, g));
			return elt;
		}
	}
}
