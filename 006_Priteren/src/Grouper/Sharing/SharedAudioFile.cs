/*
 * Represents a shared audio file. When it is created from a path, its artist, album, title, genre,
 * track, bit rate and duration are read from Windows shell folder details; when loaded from a row,
 * they come back from the ItemFileAudio table. CreateNew builds the item and stores it through
 * AddToDatabase. Its SQL adapter stores artist, album and genre as references into related tables
 * and the numeric fields as integer columns. The music properties are returned as formatted
 * strings, and DisplayName falls back to the file name when there is no title.
 */
#region

using System;
using System.Collections;
using System.Data.OleDb;
using System.IO;
using Shell32;

#endregion

namespace Grouper.Sharing
{
  public class SharedAudioFile : SharedFile, IMusicItem
  {
#region construction

    /// <summary>
    /// Loading from a reader takes every property from the database row, so no shell lookup happens
    /// here.
    /// </summary>
    protected SharedAudioFile(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
         : base(parent, mapResultSet, reader)
    {
    }

    protected SharedAudioFile(ContainerItem parent, Hashtable mapResultSet, string strPath)
         : base(parent, mapResultSet, strPath)
    {
      // Shell column indices are passed as written, and each result is stored under the property
      // named on its line. If the shell cannot resolve the file name, no media properties are set.
      Folder folder = ShellFolderCache.GetFolderFor(LocalDirectory);
      FolderItem item = folder.ParseName(LocalName);
      if (item != null)
      {
        InternalSetProperty(ItemProperties.Artist, folder.GetDetailsOf(item, 9));
        InternalSetProperty(ItemProperties.Album, folder.GetDetailsOf(item, 17));
        InternalSetProperty(ItemProperties.Title, folder.GetDetailsOf(item, 10));
        InternalSetProperty(ItemProperties.Genre, folder.GetDetailsOf(item, 20));
        // An empty or non-numeric track makes int.Parse throw, and the empty catch leaves Track
        // unset instead of failing the whole item.
        try
        {
          InternalSetProperty(ItemProperties.Track, int.Parse(folder.GetDetailsOf(item, 19)));
        }
        catch
        {
        }
        try
        {
          string str = folder.GetDetailsOf(item, 22);
          // The check ignores case, so a value ending in "Kbps" with a capital K is accepted
          // and its bit rate is stored.
          if (str != null && str.ToLower().EndsWith("kbps"))
          {
            // note: "audio bit rates are always presented in kilobits per second (Kbps)
            // and the strings displayed in the audio bit rate column of the List view
            // always end in "Kbps"".
            str = str.Substring(0, str.Length - 4);
            // Example: "128 Kbps" loses its last four characters and becomes "128 ", which
            // int.Parse accepts with its trailing space, giving 128.
            InternalSetProperty(ItemProperties.BitRate, int.Parse(str));
          }
        }
        catch
        {
        }
        try
        {
          string str = folder.GetDetailsOf(item, 21);
          // Example: "00:03:25" parses to 205 total seconds; a value that TimeSpan.Parse rejects
          // leaves Duration unset.
          TimeSpan duration = TimeSpan.Parse(str);
          InternalSetProperty(ItemProperties.Duration, (int) duration.TotalSeconds);
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Hides SharedFile.CreateNew so the new item is constructed as an audio file; the result of
    /// AddToDatabase is cast back to SharedAudioFile.
    /// </summary>
    public static new SharedAudioFile CreateNew(DBCon con, ContainerItem parent,
                                                 Hashtable mapResultSet, string strName)
    {
      return (SharedAudioFile) ((new SharedAudioFile(parent, mapResultSet, strName)).
                                 AddToDatabase(con));
    }

    public override string XmlName
    {
      get { return "audio"; }
    }
#endregion

#region IMediaItem members

    public string DisplayName
    {
      get
      {
        // Return the title if there is one...
        string str = Title;
        if (str != null && str.Length > 0) return str;

        // otherwise, return the file name minus the extension
        return Path.GetFileNameWithoutExtension(Name);
      }
    }

    /// <summary>
    /// Audio files always report themselves available and ignore assignment.
    /// </summary>
    public bool Available
    {
      get { return true; }
      set { }
    }
#endregion

#region IMusicItem members

    public string Artist
    {
      get { return FormatProperty(ItemProperties.Artist); }
    }

    public string Album
    {
      get { return FormatProperty(ItemProperties.Album); }
    }

    public string Genre
    {
      get { return FormatProperty(ItemProperties.Genre); }
    }

    public string Track
    {
      get { return FormatProperty(ItemProperties.Track); }
    }

    public string BitRate
    {
      get { return FormatProperty(ItemProperties.BitRate); }
    }

    public string Duration
    {
      get { return FormatProperty(ItemProperties.Duration); }
    }

    public string StreamingURL
    {
      // Built from the owner ID, group ID and item ID joined with slashes.
      get { return Owner.ID + "/" + Group.ID + "/" + ID.ID; }
    }
#endregion

#region database adapter

    internal new class SQLAdapter : SharedFile.SQLAdapter
    {
      public SQLAdapter(SharedItem.SQLAdapter parent)
           : base(parent)
      {
      }

      protected override void CreateFields()
      {
        AddRelatedField("idArtist", ItemProperties.Artist, new RelatedField("Artists"));
        AddRelatedField("idAlbum", ItemProperties.Album, new RelatedField("Albums"));
        AddRelatedField("idGenre", ItemProperties.Genre, new RelatedField("Genres"));

        AddPropertyField("nTrack", ItemProperties.Track, "INTEGER", true, false);
        AddPropertyField("nBitRate", ItemProperties.BitRate, "INTEGER", true, false);
        AddPropertyField("nDuration", ItemProperties.Duration, "INTEGER", true, false);
      }

      public override string Name
      {
        get { return "ItemFileAudio"; }
      }

      public override ItemTypes TypeValue
      {
        get { return ItemTypes.AudioFile; }
      }

      public override SharedItem CreateSharedItem(ContainerItem parent,
                                                   Hashtable mapResultSet,
                                                   OleDbDataReader reader)
      {
        return new SharedAudioFile(parent, mapResultSet, reader);
      }
    }
#endregion

#region private helpers

    protected override SharedItem.SQLAdapter Adapter
    {
      get { return AdapterInstance; }
    }
#endregion

#region private state

    /// <summary>
    /// Built on SharedFile.AdapterInstance as its parent adapter, in the same way that SharedFile's
    /// adapter is built on SharedItem's.
    /// </summary>
    internal new static SQLAdapter AdapterInstance = new SQLAdapter(SharedFile.AdapterInstance);
#endregion
  }
}
