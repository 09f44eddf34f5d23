/*
 * Models a shared file on the local disk, together with a per-thread cache of Windows shell
 * folders that the media subclasses use to read metadata. CreateFromPath picks the audio, image,
 * video or plain file class from the extension. Each constructor fills properties from the file
 * system, and CreateNew persists the item through the SQL adapter, which stores the file name plus
 * the containing directory as an ID in the Paths table. Loading from a database row rebuilds the
 * path the same way and rejects files that no longer exist. The class also writes its XML with an
 * optional encoded thumbnail, opens the file through the shell, and computes a root hash either
 * directly or on the thread pool.
 */
#region

using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using Grouper.GroovieLib;
using Grouper.Network;
using Grouper.Sharing.Utils;
using Grouper.WebClientUtils;
using Shell32;

#endregion

namespace Grouper.Sharing
{
  public abstract class ShellFolderCache
  {
    #region static methods

    /// <summary>
    /// Each thread keeps one Shell and one cached Folder. The name is lowercased, so paths that
    /// differ only in case reuse the same folder, while a different directory replaces it.
    /// </summary>
    public static Folder GetFolderFor(string strFolderName)
    {
      if (_shell == null)
      {
        _shell = new Shell();
      }

      strFolderName = strFolderName.ToLower();

      if (strFolderName != _strFolderName)
      {
        _strFolderName = strFolderName;
        _folder = _shell.NameSpace(strFolderName);
      }
      return _folder;
    }
#endregion

#region private fields

    // This caching allows you to call GetFolder() once for a given path, and then call GetFolderItem()
    // on the result for multiple paths. The net result is that the NameSpace isn't changed
    // and the listbox under the covers in maintained. Without this caching, a stuck listbox
    // occurs almost immediately (within 2 calls to GetFolderItem()).
    [ThreadStaticAttribute]
    private static Shell _shell = null;
#region
    [ThreadStaticAttribute]
    private static Folder _folder = null;
#endregion
    [ThreadStaticAttribute]
    private static string _strFolderName = null;
#endregion
  }

  public class SharedFile : SharedItem, IBrowseItem
  {
#region construction

    protected SharedFile(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
         : base(parent, mapResultSet, reader)
    {
      // The directory is looked up in the Paths related table by its stored ID, and the file name
      // column is joined onto it.
      string strContainingDir = _fieldPath.GetValue(reader.GetInt32(reader.GetOrdinal("idContinaingDir")));
      string strName = reader.GetString(reader.GetOrdinal("strFileName"));
      _strPath = Path.Combine(strContainingDir, strName);
      // A row whose file has disappeared from disk makes construction throw FileNotFoundException.
      if (!FileInfo.Exists)
      {
        throw new FileNotFoundException();
      }
    }

    /// <summary>
    /// The base class receives only the file name, while the full path is kept in _strPath.
    /// </summary>
    protected SharedFile(ContainerItem parent, Hashtable mapResultSet, string strPath)
         : base(parent, mapResultSet, Path.GetFileName(strPath))
    {
      _strPath = strPath;

      // Size and both timestamps come from disk, in UTC. The download count and favorite start at
      // zero for a newly shared file.
      InternalSetProperty(ItemProperties.Size, FileInfo.Length);
      InternalSetProperty(ItemProperties.DateModified, FileInfo.LastWriteTimeUtc);
      InternalSetProperty(ItemProperties.DateCreated, FileInfo.CreationTimeUtc);

      InternalSetProperty(ItemProperties.Downloads, 0);
      InternalSetProperty(ItemProperties.Favorite, 0);
    }

    public static SharedFile CreateNew(DBCon con, ContainerItem parent,
                                       Hashtable mapResultSet, string strName)
    {
      return (SharedFile) ((new SharedFile(parent, mapResultSet, strName)).
                            AddToDatabase(con));
    }

    public override bool CanHaveDescription
    {
      get { return true; }
    }

    public override bool CanHaveFavorite
    {
      get { return true; }
    }

    public static SharedFile CreateFromPath(DBCon con, ContainerItem parent,
                                            Hashtable mapResultSet, string strPath)
    {
      // Returns null for a missing file. It also returns null for a QuickTime video when QuickTime
      // is not installed or is older than version 6.
      if (!File.Exists(strPath))
      {
        return null;
      }

      // Example: "Song.MP3" gives ".mp3" and becomes a SharedAudioFile; an extension that no check
      // recognises becomes a plain SharedFile.
      string strExtension = Path.GetExtension(strPath).ToLower();
      switch (strExtension)
      {
        case ".mp3":
        case ".wma":
          return SharedAudioFile.CreateNew(con, parent, mapResultSet,
                                            strPath);
      }

      if (ThumbnailCreator.IsImageExtension(strExtension))
      {
        return SharedImageFile.CreateNew(con, parent, mapResultSet,
                                          strPath);
      }

      if (ThumbnailCreator.IsVideoExtension(strExtension))
      {
        if (ThumbnailCreator.IsQuickTimeVideoExtension(strExtension))
        {
          // IsQuickTimeInstalledSlow is evaluated first; the quick version check runs only when
          // QuickTime is found.
          if (!GVQuickTimeWrapper.IsQuickTimeInstalledSlow
              ||
              !GVQuickTimeWrapper.IsQuickTime6OrLaterInstalledQuick)
          {
            return null;
          }
        }

        return SharedVideoFile.CreateNew(con, parent, mapResultSet,
                                          strPath);
      }

      return CreateNew(con, parent, mapResultSet, strPath);
    }

    public override string GURL
    {
      get { return GURLHelper.Create(this); }
    }

    public Image GetThumbnail(int width, int height, bool fForceLoad)
    {
      return SharingManager.GetThumbnail(this, width, height, fForceLoad);
    }

    internal void WriteThumbnail(XmlTextWriter xtw)
    {
      // A tn element is written only when a thumbnail image exists. The image is passed through
      // ImageHelper.GetThumbnail with kTHUMBNAIL for both sizes.
      Image image = GetThumbnail(kTHUMBNAIL, kTHUMBNAIL, true);
      if (image != null)
      {
        xtw.WriteStartElement("tn");
        xtw.WriteAttributeString("fid", ID.ID.ToString());
        using (MemoryStream ms = new MemoryStream())
        {
          using (Bitmap tempImage = ImageHelper.GetThumbnail((Bitmap) image, kTHUMBNAIL, kTHUMBNAIL))
          {
            try
            {
              // we wish we could just check the tempImage.PixelFormat
              // for JPEG but, for the time being, that seems to always
              // be undefined, so we're doing the below until we find a
              // better solution..
              if (Image.IsAlphaPixelFormat(tempImage.PixelFormat))
              {
                tempImage.Save(ms, ImageFormat.Png); // lossless & supports transparency
              }
              else // jpeg it is
              {
                EncoderParameters encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, 50L);
                ImageCodecInfo encoderInfo =
                  ImageHelper.FindEncoder(ImageFormat.Jpeg);
                tempImage.Save(ms, encoderInfo, encoderParams); // jpeg
              }

              // GetBuffer can return a buffer longer than the data written, so only ms.Length
              // bytes are Base64-encoded.
              byte[] bytes = ms.GetBuffer();
              xtw.WriteBase64(bytes, 0, (int) ms.Length);
            }
            catch (Exception)
            {
            }
          }
        }
        // This runs even when encoding failed, leaving a tn element that carries only its fid
        // attribute.
        xtw.WriteEndElement();
      }
    }

    internal override void ToXml(XmlTextWriter xtw, bool fThumbnail)
    {
      xtw.WriteStartElement(XmlName);
      xtw.WriteAttributeString("id", LUIDString);
      WriteAttributes(xtw);
      // Thumbnails are written only when requested and when the class supports them. The base
      // class never does; the image and video subclasses do.
      if (fThumbnail && HasThumbnail)
      {
        WriteThumbnail(xtw);
      }
      xtw.WriteEndElement();
    }

    /// <summary>
    /// Opens the file with its shell-associated program and lets Windows show its own error dialog.
    /// Exceptions are swallowed, and false is returned in every case.
    /// </summary>
    public override bool Activate(string strLocalRoot, string strRelativePath,
                                   bool fActivateIfLocal, bool fOpenWhenDone)
    {
      try
      {
        System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.
          ProcessStartInfo(LocalPath);
        psi.UseShellExecute = true;
        psi.ErrorDialog = true;
        System.Diagnostics.Process.Start(psi);
      }
      catch
      {
      }

      return false;
    }

    public override string XmlName
    {
      get { return "file"; }
    }

    public string LocalPath
    {
      get { return _strPath; }
    }

    public string LocalName
    {
      get { return Path.GetFileName(_strPath); }
    }

    public string LocalDirectory
    {
      get { return Path.GetDirectoryName(_strPath); }
    }

    public bool Exists
    {
      get { return FileInfo.Exists; }
    }

    /// <summary>
    /// The FileInfo is created on first use and reused afterwards, so Exists and the size and dates
    /// read in the constructor all come from the same instance.
    /// </summary>
    public FileInfo FileInfo
    {
      get
      {
        if (_fi == null)
        {
          _fi = new FileInfo(_strPath);
        }
        return _fi;
      }
    }

    public long Length
    {
      get { return Convert.ToInt64(GetProperty(ItemProperties.Size)); }
    }

    public string Title
    {
      get { return FormatProperty(ItemProperties.Title); }
      set { SetProperty(ItemProperties.Title, value); }
    }

    public string Tags
    {
      get { return FormatProperty(ItemProperties.Tags); }
      set { SetProperty(ItemProperties.Tags, value); }
    }

    public virtual bool HasThumbnail
    {
      get { return false; }
    }

    /// <summary>
    /// Returns 0 when the property was never set.
    /// </summary>
    public int CountDownloads
    {
      get
      {
        if (!HasProperty(ItemProperties.Downloads))
        {
          return 0;
        }

        return (int) GetProperty(ItemProperties.Downloads);
      }
    }

    public void IncrementDownloads()
    {
      // Example: a file with 3 recorded downloads is stored with 4.
      SetProperty(ItemProperties.Downloads, CountDownloads + 1);
    }
#endregion
#region database adapter

    internal class SQLAdapter : SharedItem.SQLAdapter
    {
      public SQLAdapter(SharedItem.SQLAdapter parent)
           : base(parent)
      {
      }

      protected override void CreateFields()
      {
        // These two fields are not item properties. Their parameter values are computed from the
        // item at write time by the callbacks below.
        AddCallbackField("idContinaingDir", "INTEGER", false, false, OleDbType.Integer,
                          new CallbackFieldMapping.SetParameterValueCallback(
                            SetContainingDirParameterValue));
        AddCallbackField("strFileName", "VARCHAR (255) WITH COMPRESSION", false, false, OleDbType.VarWChar,
                          new CallbackFieldMapping.SetParameterValueCallback(
                            SetFileNameParameterValue));

        AddPropertyField("strTitle", ItemProperties.Title,
                         "VARCHAR (255) WITH COMPRESSION", true, false);
        AddPropertyField("cbSize", ItemProperties.Size, "NUMERIC (28, 0)",
                         false, false);
        AddPropertyField("cDownloads", ItemProperties.Downloads, "INTEGER",
                         false, false);
        AddPropertyField("nFavorite", ItemProperties.Favorite, "INTEGER",
                         false, false);
        AddPropertyField("strTags", ItemProperties.Tags,
                         "TEXT WITH COMPRESSION", true, false);
      }

      public override string Name
      {
        get { return "ItemFile"; }
      }

      public override ItemTypes TypeValue
      {
        get { return ItemTypes.File; }
      }

      public override SharedItem CreateSharedItem(ContainerItem parent,
                                                   Hashtable mapResultSet,
                                                   OleDbDataReader reader)
      {
        return new SharedFile(parent, mapResultSet, reader);
      }

      private void SetContainingDirParameterValue(OleDbParameter param, SharedItem item)
      {
        // The directory's ID is looked up in the Paths table through _fieldPath.
        param.Value = ((SharedFile) item).ContainingDirID;
      }

      private void SetFileNameParameterValue(OleDbParameter param, SharedItem item)
      {
        param.Value = ((SharedFile) item).LocalName;
      }
    }
#endregion

#region private helpers

    protected override SharedItem.SQLAdapter Adapter
    {
      get { return AdapterInstance; }
    }

    public int ContainingDirID
    {
      get { return _fieldPath.GetID(LocalDirectory); }
    }

    /// <summary>
    /// Hashes the file into a temporary file named after the LUID in the configured hash directory,
    /// then renames it to the root hash with a .hash extension. The root hash is then stored in the
    /// database.
    /// </summary>
    public FileRootHash GenerateFileHash()
    {
      HostSettings settings = MyUserSettings.HostSettings;
      string strHashPath = settings.HashFilePath;
      Directory.CreateDirectory(strHashPath);

      string strTempName = Path.Combine(strHashPath, LUIDString + ".temp");
      HashTree tree = new HashTree();
      tree.Calculate(LocalPath, strTempName);

      string strFinalName = Path.Combine(strHashPath, tree.RootHash + ".hash");
      try
      {
        // An existing file with the same hash name is removed first, because File.Move fails when
        // the target exists. Delete failures are ignored, so Move may still throw.
        File.Delete(strFinalName);
      }
      catch
      {
      }
      File.Move(strTempName, strFinalName);

      // Save hash in database as related table, not in shared file properties
      FileRootHash hashExisting = FileRootHash.Find(new ItemLUID(ID.RootID, ID.ID));
      // A new FileRootHash row is created only when none exists for this item; otherwise the
      // existing one is updated in place and returned.
      if (hashExisting == null)
      {
        using (DBCon con = DBCon.GetConnection())
        {
          return FileRootHash.CreateNew(con, new ItemLUID(ID.RootID, ID.ID), tree.RootHash);
        }
      }
      else
      {
        hashExisting.SetRootHash(tree.RootHash);
        return hashExisting;
      }
    }

    #region async

    /// <summary>
    /// If a hash is already stored, the callback runs synchronously on the caller's thread before
    /// this method returns. Otherwise the hash is computed on a thread pool thread.
    /// </summary>
    public IAsyncResult BeginGetHash(AsyncCallback callback, object state)
    {
      var ar = new GetHashAsyncResult(this, callback, state);

      FileRootHash hash = FileRootHash.Find(ID);

      if (hash != null)
      {
        ar.DoCallback(hash);
      }
      else
      {
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(GetHashThreadProc), ar);
      }

      return ar;
    }

    private void GetHashThreadProc(object state)
    {
      var ar = state as GetHashAsyncResult;
      if (ar == null) return;

      // Make working thread low priority
      System.Threading.ThreadPriority priority = System.Threading.Thread.CurrentThread.Priority;
      try
      {
        // Priority is restored in finally because thread pool threads are reused by other work.
        System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Lowest;

        FileRootHash hash = ar.File.GenerateFileHash();
        ar.DoCallback(hash);
      }
      catch (Exception exception)
      {
        // The exception is stored on the async result instead of being thrown, since nothing on
        // the pool thread would catch it.
        ar.HandleException(exception);
      }
      finally
      {
        System.Threading.Thread.CurrentThread.Priority = priority;
      }
    }

    public FileRootHash EndGetHash(IAsyncResult ar)
    {
      var ar2 = ar as GetHashAsyncResult;
      if (ar2 == null) return null;

      // Gives the async result a chance to act on an exception stored by HandleException before
      // the hash is returned. An IAsyncResult not created by BeginGetHash yields null above.
      ar2.CheckException();

      return ar2.Hash;
    }


    private class GetHashAsyncResult : OuterAsyncResult
    {
      private SharedFile _file;
      private FileRootHash _hash;

      public GetHashAsyncResult(SharedFile file, AsyncCallback callback, object state)
           : base(callback, state)
      {
        _file = file;
      }

      public void DoCallback(FileRootHash hash)
      {
        // The hash is stored before the base callback fires, so Hash is already set when the
        // callback or EndGetHash reads it.
        _hash = hash;
        base.DoCallback();
      }

      public SharedFile File
      {
        get { return _file; }
      }

      public FileRootHash Hash
      {
        get { return _hash; }
      }
    }
    #endregion
#endregion

#region private state

    private string _strPath;
    private FileInfo _fi;

    /// <summary>
    /// Shared by all files; it maps directory paths to the integer IDs stored in idContinaingDir.
    /// </summary>
    private static RelatedField _fieldPath = new RelatedField("Paths");
    /// <summary>
    /// Serves as the parent adapter for the audio, image and video adapters.
    /// </summary>
    internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedItem.AdapterInstance);
    public const int kTHUMBNAIL = 128; // thumbnail is 128x128

#endregion
  }
}
