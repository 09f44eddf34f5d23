using System;
using System.Collections;
using System.IO;
using BriraRex.APSA;
using Mono.Data.Sqlite;
using Xunit;

namespace Grouper.Tests.Media
{
	// The photo-album importer reading an album database made here (the Jet stand-in, stubs/Jet,
	// keeps Jet databases as SQLite files).
	public class AlbumImportTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-album-" + Guid.NewGuid().ToString("N"));

		public AlbumImportTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		// The importer's reading step, as ImportAdobeAlbum runs it after the path is chosen.
		class Importer : GAdobePhotoAlbumImporter
		{
			public static ArrayList Read(string path)
			{
				return ReadAlbum(path);
			}
		}

		string MakeAlbum(string sql)
		{
			string path = Path.Combine(_dir, "album.psa");
			using (SqliteConnection con = new SqliteConnection("Data Source=" + path + ";Version=3;"))
			{
				con.Open();
				using (SqliteCommand cmd = con.CreateCommand())
				{
					cmd.CommandText = sql;
					cmd.ExecuteNonQuery();
				}
			}
			return path;
		}

		string Picture(string name)
		{
			string path = Path.Combine(_dir, name);
			File.WriteAllBytes(path, new byte[8]);
			return path;
		}

		[Fact]
		public void ReadsTheAlbumsPicturesWithTheirCaptions()
		{
			string beach = Picture("beach.jpg"), dog = Picture("dog.jpg");
			string gone = Path.Combine(_dir, "gone.jpg");
			// captions are stored with trailing NULs; id 0 means no long caption
			string album = MakeAlbum(
				"CREATE TABLE ImageLongCaptionTable (fImageLongCaptionId INTEGER, fImageLongCaption TEXT);" +
				"CREATE TABLE ImageTable (fImageCaption TEXT, fImageLongCaptionIdFromImage INTEGER, fMediaFullPath TEXT);" +
				"INSERT INTO ImageLongCaptionTable VALUES (7, 'A day at the sea' || char(0));" +
				"INSERT INTO ImageTable VALUES ('Beach' || char(0) || char(0), 7, '" + beach + "' || char(0));" +
				"INSERT INTO ImageTable VALUES ('Dog', 0, '" + dog + "');" +
				"INSERT INTO ImageTable VALUES ('Gone', 7, '" + gone + "');");

			byte[] rgbAlbum = File.ReadAllBytes(album);

			ArrayList items = Importer.Read(album);

			// the picture whose file is missing is left out
			Assert.Equal(2, items.Count);
			AlbumItem first = (AlbumItem)items[0], second = (AlbumItem)items[1];
			Assert.Equal(beach, first.path);
			Assert.Equal("Beach", first.title);
			Assert.Equal("A day at the sea", first.longTitle);
			Assert.Equal(dog, second.path);
			Assert.Equal("Dog", second.title);
			Assert.Equal("", second.longTitle);

			// the album is only read: imported twice, it is left as it was, with nothing beside it
			Assert.Equal(2, Importer.Read(album).Count);
			Assert.Equal(rgbAlbum, File.ReadAllBytes(album));
			Assert.Equal(new string[] { album }, Directory.GetFiles(_dir, "album.psa*"));
		}

		[Fact]
		public void NotAnAlbumGivesNull()
		{
			string other = MakeAlbum("CREATE TABLE Something (x INTEGER);");
			Assert.Null(Importer.Read(other));
			Assert.Null(Importer.Read(Path.Combine(_dir, "missing.psa")));
		}
	}
}
