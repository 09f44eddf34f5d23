#region

using System.Collections;
using System.Data.OleDb;

#endregion

namespace Grouper.Sharing
{
  /// <summary>
  /// A shared Live365 station (ItemTypes.Live365Stream): the station's player command, home page
  /// and title, read as the browsed copy (BriraRex.Browsing.RemoteLive365Stream) reads them.
  /// </summary>
  public class SharedLive365StreamFile : SharedFile
  {
    public const string Type = "live365stream";

    protected SharedLive365StreamFile(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
         : base(parent, mapResultSet, reader)
    {
    }

    protected SharedLive365StreamFile(ContainerItem parent, Hashtable mapResultSet, string strPath)
         : base(parent, mapResultSet, strPath)
    {
    }

    public string Command
    {
      get { return base.FormatProperty(ItemProperties.Live365Stream); }
    }

    public string Homepage
    {
      get
      {
        // A missing or empty home page falls back to the site's address.
        string str = base.FormatProperty(ItemProperties.Live365Homepage);
        return (str == null || str == "") ? "http://www.live365.com" : str;
      }
    }

    public string Live365Title
    {
      get
      {
        string str = base.FormatProperty(ItemProperties.Live365Title);
        return (str == null || str == "") ? "Live_365_Broadcast" : str;
      }
    }

    public override string XmlName
    {
      get { return Type; }
    }
  }
}
