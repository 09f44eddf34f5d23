/*
 * Lets the user pick an album database file and reads it through OLE DB into AlbumItem records. It
 * shows those records in a GImportAPSA dialog for choosing, then hands the chosen files to the
 * primary window for private or public sharing. ImportAdobeAlbum drives the flow through
 * GetAlbumPath and then ShareAlbum, which calls ReadAlbum and ReadTables. Read failures reach
 * ShareAlbum as a null list and are reported as an error, and an empty list gets its own message.
 */
using System;
using System.Collections;
using System.IO;
using System.Data.OleDb;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;

namespace BriraRex.APSA
{
	public class GAdobePhotoAlbumImporter
	{
		protected const string kPROVIDER = "Microsoft.Jet.OLEDB.4.0";
		protected const string kUSER = "Admin";
		protected const string kMODE = "Read";

		public static void ImportAdobeAlbum()
		{
			string albumPath = GetAlbumPath();
			if (albumPath == null)
				return;

			ShareAlbum(albumPath);

			// The counter is bumped whenever a path was chosen, even if ShareAlbum then found no
			// file, failed to read or was cancelled.
			App.AppInstance.HostSettings.Stats.IncrAdobePAImports();
		}

		protected static void ShareAlbum(string albumPath)
		{
			// A path that does not exist ends the import with no message.
			if (File.Exists(albumPath))
			{
				ArrayList items = ReadAlbum(albumPath);
				if (items == null)
				{
					EWM.MessageBox("Error reading the album database.", "Album Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				if (items.Count == 0)
				{
					EWM.MessageBox("The Album did not contain any valid items.", "Album Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				using (GImportAPSA importDialog = new GImportAPSA())
				{
					importDialog.SetItems(items);
					
					DialogResult result = UIUtility.Singleton.ShowDialogSmart(importDialog);

					switch(result)
					{
						case DialogResult.OK:
						case DialogResult.Yes:
							ArrayList paths = new ArrayList();
							// Path and titles are taken back from the dialog's checked rows
							// (sub-items 5 and 6), not from the AlbumItem list passed in.
							foreach (GItem item in importDialog.CheckedItems)
							{								
								AlbumItem ai = new AlbumItem();
								ai.path = (item.Tag as GShellItem).Path;
								ai.title = item.SubItems[5].Text;
								ai.longTitle = item.SubItems[6].Text;
								paths.Add(ai);
							}
							
							// OK comes from the Share Privately button and Yes from Share
							// Publicly; any other result shares nothing.
							if (result == DialogResult.OK)
							{
								App.AppInstance.PrimaryWindow.ShareAdobeFilesPrivateCommand(paths);
							}
							
							if (result == DialogResult.Yes)
							{
								App.AppInstance.PrimaryWindow.ShareAdobeFilesPublic(paths);
							}
							
							break;
					}
				}
			}
		}

		protected static string GetAlbumPath()
		{
			using (GAlbumPath paDlg = new GAlbumPath())
			{
				if (UIUtility.Singleton.ShowDialogSmart(paDlg) == DialogResult.OK)
				{
					return paDlg.AlbumPath;
				}
			}
			return null;
		}

		protected static ArrayList ReadAlbum(string path)
		{
			GenericOLEDBClass db = null;
			ArrayList items = null;
			
			try
			{
				db = new GenericOLEDBClass();
				string location = string.Empty;
				// Opened in read mode with an empty location. Any exception while opening or
				// reading is swallowed, so items stays null and null is returned.
				db.Open(kPROVIDER, kUSER, location, path, kMODE);

				items = ReadTables(db);
			}
			catch
			{}

			return items;
		}

		protected static ArrayList ReadTables(GenericOLEDBClass dbAccess)
		{
			ArrayList items = new ArrayList();

			// Strips NUL characters from both ends of each text field.
			char[] trimArray = { '\0' };		
			Hashtable longCaptions = new Hashtable();

            dbAccess.SelectCommand = "SELECT fImageLongCaptionId, fImageLongCaption FROM ImageLongCaptionTable";
			if (dbAccess.ExecuteCommand())
			{
				OleDbDataReader re = dbAccess.GetReader;
				if (re == null)
					return null;
				while(re.Read())
				{
					try
					{
						int id = re.GetInt32(0);
						string caption = re.GetString(1).Trim(trimArray);
						// A repeated caption id makes Hashtable.Add throw; the catch drops that
						// row, so the first caption for the id is kept.
						longCaptions.Add(id, caption);
					}
					catch
					{}
				}
			}
			else
				return null;

			dbAccess.SelectCommand = "SELECT fImageCaption, fImageLongCaptionIdFromImage, fMediaFullPath FROM ImageTable";
			if (dbAccess.ExecuteCommand())
			{
				OleDbDataReader re = dbAccess.GetReader;
				if (re == null)
					return null;
				while(re.Read())
				{
					try
					{
						// A row with a null or wrongly typed field throws and is skipped, as is
						// any image whose file is missing on disk.
						string title = re.GetString(0).Trim(trimArray);
						int id = re.GetInt32(1);
						string path = re.GetString(2).Trim(trimArray);
						if (File.Exists(path))
						{
							AlbumItem ai = new AlbumItem();
							ai.path = path;
							ai.title = title;
							// Id 0 marks an image with no long caption. An id such as 7 that is
							// absent from the caption table also gives an empty long title.
							if (id != 0 && longCaptions.ContainsKey(id))
							{
								ai.longTitle = longCaptions[id] as string;
							}
							else
							{
								ai.longTitle = string.Empty;
							}
							items.Add(ai);
						}
					}
					catch
					{}
				}
			}
			else
				return null;

			return items;
		}

	}

	public class AlbumItem
	{
		public string path;
		public string title;
		public string longTitle;
	}
}
