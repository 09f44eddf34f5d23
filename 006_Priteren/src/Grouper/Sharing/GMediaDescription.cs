/*
 * Holds the title, description and tags entered for a SharedFile and checks them against minimum
 * lengths. When the file's title is null or blank, the title is the file name without its
 * extension. Description and tags start empty, so IsValid returns false until both are filled in.
 */
using System;
using System.IO;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for GMediaDescription.
	/// </summary>
	public class GMediaDescription
	{
		public GMediaDescription(SharedFile _file)
		{
			file = _file;

			if (file.Title == null  || file.Title.Trim().Length == 0)
			{
				title = Path.GetFileNameWithoutExtension(file.LocalPath);
			}
			else
			{
				title = file.Title;
			}
		}

		public bool IsValid()
		{
			if (!AreTagsValid(tags))
			{
				return false;
			}

			if (!IsDescriptionValid(description))
			{
				return false;
			}

			return true;
		}

		public static bool IsDescriptionValid(string description)
		{
			if (description == null)
			{
				return false;
			}

			// Length counts the raw string, so "hello" (5 chars) fails and "hello!" (6) passes.
			if (description.Length < kMIN_DESCRIPTION)
			{
				return false;
			}
			
			return true;
		}

		public static bool AreTagsValid(string tagList)
		{
			if (tagList == null)
			{
				return false;
			}

			// Separators that sit next to each other leave empty entries, which the length check
			// skips. For "a, bc de" the parts are "a", "", "bc", "de": "a" is too short, "bc" and
			// "de" count, and the method returns true.
			string[] tags = tagList.Trim().Split(new Char [] {',', ' ', ';', ':'});

			int count = 0;
			foreach(string tag in tags)
			{	
				if (tag.Trim().Length >= kMIN_TAG)
				{
					count++;
				}

				// Returns as soon as two tags of at least kMIN_TAG characters are found.
				if (count >= 2)
				{
					return true;
				}
			}
			return false;
		}

		public SharedFile File
		{
			get
			{
				return file;
			}
		}

		public string Description 
		{
			get
			{
				return description;
			}

			set
			{
				description = value;
			}
		}

		public string Tags 
		{
			get
			{
				return tags;
			}

			set
			{
				tags = value;
			}
		}
		public string Title 
		{
			get
			{
				return title;
			}

			set
			{
				title = value;
			}
		}


		
		public const int kMAX_DESCRIPTION = 1024;
		public const int kMAX_TAGS = 1024;
		public const int kMIN_DESCRIPTION = 6;
		public const int kMIN_TAG = 2;

		protected SharedFile file;
		protected string description = string.Empty;
		protected string tags = string.Empty;
		protected string title = string.Empty;
	}
}
