/*
 * Builds a two-level list of group categories: main categories (parent id 0) in one list, and
 * sub-categories in lists keyed by their parent's id. The data comes from an XML file or, when
 * that gives no main category, from a built-in table. The Singleton getter builds the path under
 * the data folder and constructs a CategoryUpdater on it before loading from that path. Both the
 * XML loader and the defaults go through Add, which files each entry by its ParentId.
 */
namespace BriraRex.Core
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// The group directory's categories, read from settings/categories.xml of the public site
	/// (cached in the data folder by CategoryUpdater):
	/// &lt;categories&gt;&lt;category id="1" name="..."&gt;&lt;category id="101" name="..."/&gt;&lt;/category&gt;&lt;/categories&gt;.
	/// Without that file the built-in list below is used.
	/// </summary>
	public class GroupCategories
	{
		static GroupCategories __singleton;

		private List<GroupCategory> _mainCats = new List<GroupCategory>();
		private Dictionary<short, List<GroupCategory>> _subCats = new Dictionary<short, List<GroupCategory>>();

		public static GroupCategories Singleton
		{
			get
			{
				if (__singleton == null)
				{
					string strPath = Path.Combine(Path.Combine(App.AppInstance.DataFolderPath, "settings"), "categories.xml");
					new CategoryUpdater(strPath);
					__singleton = new GroupCategories(strPath);
				}
				return __singleton;
			}
		}

		public GroupCategories(string strPath)
		{
			// Any failure while reading, such as malformed XML or a missing or non-numeric id that
			// makes short.Parse throw, empties both collections. A half-read file is then dropped
			// and the defaults are used instead.
			try
			{
				if (File.Exists(strPath))
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(strPath);
					foreach (XmlNode node in doc.DocumentElement.ChildNodes)
					{
						XmlElement elt = node as XmlElement;
						if (elt == null || elt.Name != "category")
							continue;
						GroupCategory cat = Add(elt, 0);
						foreach (XmlNode subNode in elt.ChildNodes)
						{
							// Only two levels are read: a category nested inside a sub-category is
							// ignored.
							if (subNode is XmlElement && subNode.Name == "category")
								Add((XmlElement) subNode, cat.Id);
						}
					}
				}
			}
			catch (Exception)
			{
				_mainCats.Clear();
				_subCats.Clear();
			}
			// This also covers a missing file and a file with no category elements.
			if (_mainCats.Count == 0)
				AddDefaults();
		}

		public ICollection<GroupCategory> MainCats
		{
			get { return _mainCats; }
		}

		/// <summary>
		/// The sub-categories of cat; none for a null or unknown category.
		/// </summary>
		public ICollection<GroupCategory> GetSubCats(GroupCategory cat)
		{
			List<GroupCategory> subs;
			if (cat != null && _subCats.TryGetValue(cat.Id, out subs))
				return subs;
			return new List<GroupCategory>();
		}

		private GroupCategory Add(XmlElement elt, short parentId)
		{
			// A missing id attribute gives an empty string, so short.Parse throws and the
			// constructor's catch handles it.
			return Add(new GroupCategory(short.Parse(elt.GetAttribute("id")), parentId, elt.GetAttribute("name")));
		}

		private GroupCategory Add(GroupCategory cat)
		{
			if (cat.ParentId == 0)
				_mainCats.Add(cat);
			else
			{
				List<GroupCategory> subs;
				if (!_subCats.TryGetValue(cat.ParentId, out subs))
					_subCats[cat.ParentId] = subs = new List<GroupCategory>();
				subs.Add(cat);
			}
			return cat;
		}

		private void AddDefaults()
		{
			string[][] defaults = new string[][] {
				new string[] { "Family", "Relatives", "Reunions" },
				new string[] { "Friends", "School", "Neighbours" },
				new string[] { "Hobbies", "Music", "Photography", "Sports", "Travel" },
				new string[] { "Work", "Projects", "Colleagues" },
				new string[] { "Other" } };
			for (int i = 0; i < defaults.Length; i++)
			{
				// Main ids run from 1, and sub ids are the main id times 100 plus the position.
				// For example, "Hobbies" at i = 2 gets id 3, and its subs are 301 to 304.
				short idMain = (short) (i + 1);
				Add(new GroupCategory(idMain, 0, defaults[i][0]));
				for (int j = 1; j < defaults[i].Length; j++)
					Add(new GroupCategory((short) (idMain * 100 + j), idMain, defaults[i][j]));
			}
		}
	}
}
