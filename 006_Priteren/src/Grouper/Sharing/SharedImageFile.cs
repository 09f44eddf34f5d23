/*
 * Represents a shared image file that always offers a thumbnail and records its dimensions as a
 * string. When created from a path, it reads the dimensions from a Windows shell folder detail
 * column. When loaded from a row, it takes them from the ItemFileImage table through its SQL
 * adapter, which adds a single strDimensions column on top of the SharedFile fields.
 */
#region

using System.Collections;
using System.Data.OleDb;
using Shell32;

#endregion

namespace Grouper.Sharing
{
  public class SharedImageFile : SharedFile
  {
#region constructions

    protected SharedImageFile(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
         : base(parent, mapResultSet, reader)
    {
    }

    protected SharedImageFile(ContainerItem parent, Hashtable mapResultSet, string strPath)
         : base(parent, mapResultSet, strPath)
    {
      Folder folder = ShellFolderCache.GetFolderFor(LocalDirectory);
      FolderItem item = folder.ParseName(LocalName);
      // If the shell cannot resolve the file name, Dimensions is left unset.
      if (item != null)
      {
        InternalSetProperty(ItemProperties.Dimensions, folder.GetDetailsOf(item, 26));
      }
    }

    public static new SharedImageFile CreateNew(DBCon con, ContainerItem parent,
                                                 Hashtable mapResultSet, string strName)
    {
      return (SharedImageFile) ((new SharedImageFile(parent, mapResultSet, strName)).
                                 AddToDatabase(con));
    }

    /// <summary>
    /// Makes ToXml include an encoded thumbnail whenever thumbnails are requested.
    /// </summary>
    public override bool HasThumbnail
    {
      get { return true; }
    }

    public override string XmlName
    {
      get { return "image"; }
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
        AddPropertyField("strDimensions", ItemProperties.Dimensions,
                         "VARCHAR (50) WITH COMPRESSION", true, false);
      }

      public override string Name
      {
        get { return "ItemFileImage"; }
      }

      public override ItemTypes TypeValue
      {
        get { return ItemTypes.ImageFile; }
      }

      public override SharedItem CreateSharedItem(ContainerItem parent,
                                                   Hashtable mapResultSet,
                                                   OleDbDataReader reader)
      {
        return new SharedImageFile(parent, mapResultSet, reader);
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
    /// Built on SharedFile.AdapterInstance, like the audio and video adapters.
    /// </summary>
    internal new static SQLAdapter AdapterInstance = new SQLAdapter(SharedFile.AdapterInstance);
#endregion
  }
}
