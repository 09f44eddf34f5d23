/*
 * Represents a shared video file whose title, bit rate, duration and dimensions are gathered when
 * it is created from a path. DirectShow media info is tried first through DexterUtils, and Windows
 * shell folder details fill in whatever that step could not supply. When loaded from a row, the
 * values come from the ItemFileVideo table instead. Its SQL adapter adds bit rate, duration and
 * dimensions columns. It also overrides the table and view tests so they probe only when tblItems
 * has an integer ID in its first row. HasThumbnail is true, so XML output includes a thumbnail.
 */
#region

using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using Shell32;

#endregion

namespace Grouper.Sharing
{
  public class SharedVideoFile : SharedFile
  {
#region constructions

    protected SharedVideoFile(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
         : base(parent, mapResultSet, reader)
    {
    }

    protected SharedVideoFile(ContainerItem parent, Hashtable mapResultSet, string strPath)
         : base(parent, mapResultSet, strPath)
    {
      Folder folder = ShellFolderCache.GetFolderFor(LocalDirectory);
      FolderItem item = folder.ParseName(LocalName);

      if (item != null)
      {
        // The title always comes from the shell; the DirectShow step does not supply one.
        InternalSetProperty(ItemProperties.Title, folder.GetDetailsOf(item, 10));

        //
        // First try to get more specific results using DirectShow
        //
        bool fBitRateAndDuration = false;
        bool fDimensions = false;
        try
        {
          bool fHasAudio;
          bool fHasVideo;
          Size size;
          int nBitRate;
          double dblDuration;
          Interop.AXExtendLib.DexterUtils.GetMediaInfo(item.Path, out fHasAudio, out fHasVideo, out size,
                                                        out nBitRate, out dblDuration);
          // A duration of zero or less means DirectShow gave nothing usable, so the shell fallback
          // below supplies both bit rate and duration.
          if (dblDuration > 0)
          {
            // the shell's bit rate and duration can sometimes be inaccurate,
            // DirectShow seems to be more reliable for the same task
            int nBitRateFromShell = (int) (item.Size / dblDuration * 8.0 / 1024.0);
            InternalSetProperty(ItemProperties.BitRate, nBitRateFromShell);
            // Duration is truncated to whole seconds, so 12.9 becomes 12.
            InternalSetProperty(ItemProperties.Duration, (int) dblDuration);
            fBitRateAndDuration = true;
          }
          else
          {
            // could be an audio-only file (such as .mp3), but probably is
            // just that getting this info via DirectShow isn't working..
            fBitRateAndDuration = false;
          }

          // Example: a reported size of -640 by 480 is stored as "640 x 480".
          if (fHasVideo && !size.IsEmpty)
          {
            // abs() is needed to take care of the cases where we're provided a negative width/height
            string str = String.Format("{0} x {1}", Math.Abs(size.Width), Math.Abs(size.Height));
            InternalSetProperty(ItemProperties.Dimensions, str);
            fDimensions = true;
          }
          else
          {
            fDimensions = false;
          }
        }
        catch
        {
          // Any failure sends bit rate and duration to the shell fallback. fDimensions is still
          // false from its initial value, so dimensions fall back too.
          fBitRateAndDuration = false;
        }

        //
        // Fall back to pulling out less specific results from the properties in the
        // file folder if all else fails..
        //
        if (!fBitRateAndDuration)
        {
          try
          {
            string str = folder.GetDetailsOf(item, 22);
            // The same case-insensitive "kbps" suffix rule as for audio applies.
            if (str != null && str.ToLower().EndsWith("kbps"))
            {
              // note: "audio bit rates are always presented in kilobits per second (Kbps)
              // and the strings displayed in the audio bit rate column of the List view
              // always end in "Kbps"".
              str = str.Substring(0, str.Length - 4);
              // Example: "300 Kbps" becomes 300, parsed the same way as for audio files.
              InternalSetProperty(ItemProperties.BitRate, int.Parse(str));
            }
          }
          catch
          {
          }
          try
          {
            string str = folder.GetDetailsOf(item, 21);
            TimeSpan duration = TimeSpan.Parse(str);
            InternalSetProperty(ItemProperties.Duration, (int) duration.TotalSeconds);
          }
          catch
          {
          }
        }
        // Dimensions from the shell are stored exactly as returned, without the "W x H" formatting
        // applied to DirectShow sizes.
        if (!fDimensions)
        {
          try
          {
            string str = folder.GetDetailsOf(item, 26);
            InternalSetProperty(ItemProperties.Dimensions, str);
          }
          catch
          {
          }
        }
      }
    }

    public override bool HasThumbnail
    {
      get { return true; }
    }

    public static new SharedVideoFile CreateNew(DBCon con, ContainerItem parent,
                                                 Hashtable mapResultSet, string strName)
    {
      return (SharedVideoFile) ((new SharedVideoFile(parent, mapResultSet, strName)).
                                 AddToDatabase(con));
    }

    public override string XmlName
    {
      get { return "video"; }
    }
#endregion

#region media members

    public string BitRate
    {
      get { return FormatProperty(ItemProperties.BitRate); }
    }

    public string Duration
    {
      get { return FormatProperty(ItemProperties.Duration); }
    }

    public int DurationSeconds
    {
      get
      {
        // Returns 0 when no duration was recorded, which happens when neither DirectShow nor the
        // shell produced one.
        if (!HasProperty(ItemProperties.Duration))
        {
          return 0;
        }

        return (int) GetProperty(ItemProperties.Duration);
      }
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
        AddPropertyField("nBitRate", ItemProperties.BitRate, "INTEGER", true, false);
        AddPropertyField("nDuration", ItemProperties.Duration, "INTEGER", true, false);
        AddPropertyField("strDimensions", ItemProperties.Dimensions,
                         "VARCHAR (50) WITH COMPRESSION", true, false);
      }

      public override string Name
      {
        get { return "ItemFileVideo"; }
      }

      public override ItemTypes TypeValue
      {
        get { return ItemTypes.VideoFile; }
      }

      public override SharedItem CreateSharedItem(ContainerItem parent,
                                                   Hashtable mapResultSet,
                                                   OleDbDataReader reader)
      {
        return new SharedVideoFile(parent, mapResultSet, reader);
      }

      /// <summary>
      /// Probes the video table only if tblItems has a first row whose ID is an int; an empty
      /// tblItems or a non-integer ID skips the probe entirely. When the probe runs, one row of
      /// TableName is read, so any error raised by that read reaches the caller.
      /// </summary>
      public override void TestTable(DBCon con)
      {
        using (System.Data.OleDb.OleDbDataReader reader = con.
                                                           ExecReader("SELECT TOP 1 ID FROM tblItems"))
        {
          if (!reader.Read() || !(reader.GetValue(0) is int)) return;
        }
        using (System.Data.OleDb.OleDbDataReader reader = con.
                                                           ExecReader("SELECT TOP 1 * FROM " + TableName))
        {
          reader.Read();
        }
      }

      /// <summary>
      /// Applies the same guard as TestTable, but probes the view instead of the table.
      /// </summary>
      public override void TestView(DBCon con)
      {
        using (System.Data.OleDb.OleDbDataReader reader = con.
                                                           ExecReader("SELECT TOP 1 ID FROM tblItems"))
        {
          if (!reader.Read() || !(reader.GetValue(0) is int)) return;
        }
        using (System.Data.OleDb.OleDbDataReader reader = con.
                                                           ExecReader("SELECT TOP 1 * FROM " + ViewName))
        {
          reader.Read();
        }
      }

      public override void FillInt3Table(DBCon con)
      {
      }

      public override void DropTableAndView(DBCon con)
      {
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
    /// Built on SharedFile.AdapterInstance, like the other file adapters.
    /// </summary>
    internal new static SQLAdapter AdapterInstance = new SQLAdapter(SharedFile.AdapterInstance);
#endregion
  }
}
