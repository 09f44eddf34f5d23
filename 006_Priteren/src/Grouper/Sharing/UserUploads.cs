using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Xml;
using System.Threading;
using System.Collections;

using Grouper.Network;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
  /// <summary>
  /// Summary description for Uploads.
  /// </summary>
  public class UserUploads
  {
    /// <summary>
    /// Returns null when Initialize fails; the current Initialize never fails, so callers get an
    /// instance even for an element with no uploads.
    /// </summary>
    public static UserUploads CreateFrom(UserSettings us, XmlElement elt)
    {
      UserUploads ul = new UserUploads(us);

      if (!ul.Initialize(elt))
        return null;

      return ul;
    }

    public bool Initialize(XmlElement elt)
    {
      // Only creates Web uploads, not P2P uploads
      foreach (XmlElement eltUpload in elt.SelectNodes("web-upload"))
      {
        // Entries that UserUpload.CreateFrom rejects (null) are skipped silently instead of
        // failing the whole load.
        UserUpload ul = UserUpload.CreateFrom(this, eltUpload);
        if (ul != null)
          _setUploads.Add(ul);
      }

      return true;
    }

    Grouper.WebClientUtils.Set _setUploads = new Grouper.WebClientUtils.Set();
    private UserSettings _parent = null;

    public UserUploads(UserSettings parent)
    {
      _parent = parent;

      TimerCallback callback = new TimerCallback(this.OnUpdateTimer);
      // Made disabled (a due time and period of -1), then armed by StartTimer; each tick re-arms
      // it, so the uploads' views are refreshed every second.
      _updateTimer = new Timer(callback, null, -1, -1);
      StartTimer();
    }
    
    Timer _updateTimer;

    public ICollection Uploads
    {
      get
      {
        return _setUploads;
      }
    }

    public UserSettings UserSettings
    {
      get
      {
        return _parent;
      }
    }
    
    private void StopTimer()
    {
      // -1 for both due time and period disables the timer; a callback that has already started
      // still finishes.
      _updateTimer.Change(-1, -1);
    }

    private void StartTimer()
    {
      // If 'dueTime' is 0, it will fire the event again before even
      //  doing the redraw. So to avoid that, let's sleep at least a little
      //  while to let all the UI library get a chance to draw.
      _updateTimer.Change(1000, -1);
    }

    private void OnUpdateTimer(object nothing)
    {
      lock (_setUploads)
      {
        try
        {
          // Iterates over a copy so that handlers which add or remove uploads do not invalidate
          // the enumeration.
          foreach (UserUpload ul in new ArrayList(_setUploads))
            FireUpdate(ul);
        }
        finally
        {
          // Re-armed in finally so that a handler that throws does not stop all later progress
          // updates.
          StartTimer();
        }
      }
    }
    
    /// <summary>
    /// Matches by reference equality on both item and user, not by path or ID.
    /// </summary>
    private UserP2PUpload FindP2PUpload(SharedFile item, Grouper.Network.User user)
    {
      if ((item == null)  || (user == null))
      {
        Trace.WriteLine("FindP2PUpload: attempted to find and upload with a null item or user");
        return null;
      }
      
      // Look for an upload with the same target IDs
      lock (_setUploads)
      {
        foreach (UserUpload ul in _setUploads)
        {
          if (ul is UserP2PUpload)
          {
            UserP2PUpload p2pUpload = ul as UserP2PUpload;
            if ((p2pUpload.Item == item) && (p2pUpload.User == user))
              return ul as UserP2PUpload;
          }
        }
      }
      
      return null;
    }
    
    public UserP2PUpload FindP2PUpload(System.Guid idTransfer)
    {
      // Now, if we didn't get the user, then try to by the transfer ID
      if (idTransfer == Guid.Empty)
      {
        Trace.WriteLine("FindP2PUpload: attempted to find an upload with transfer ID Guid.Empty");
        return null;
      }

      // Check for a P2P session that already exists     
      lock (_setUploads)
      {
        foreach (UserUpload ul in _setUploads)
        {
          if (ul is UserP2PUpload)
          {
            UserP2PUpload p2pUpload = ul as UserP2PUpload;
            if (p2pUpload.TransferID == idTransfer)
              return p2pUpload;
          }
        }
      }
      
      return null;
    }
    
    /// <summary>
    /// Returns an empty list, never null, when nothing matches; a null item only matches uploads
    /// whose Item is null.
    /// </summary>
    public ArrayList FindP2PUploads(IBrowseItem item)
    {
      ArrayList p2pUploads = new ArrayList();
      
      // Check for a P2P session that already exists     
      lock (_setUploads)
      {
        foreach (UserUpload ul in _setUploads)
        {
          if (ul is UserP2PUpload)
          {
            UserP2PUpload p2pUpload = ul as UserP2PUpload;
            if (p2pUpload.Item == item)
              p2pUploads.Add(p2pUpload);
          }
        }
      }
      
      return p2pUploads;
    }
    
    public ArrayList FindP2PUploads(UserDownload dl)
    {
      ArrayList p2pUploads = new ArrayList();
      
      // Check for a P2P session that already exists     
      lock (_setUploads)
      {
        foreach (UserUpload ul in _setUploads)
        {
          if (ul is UserP2PUpload)
          {
            UserP2PUpload p2pUpload = ul as UserP2PUpload;
            if (p2pUpload.UserDownload == dl)
              p2pUploads.Add(p2pUpload);
          }
        }
      }
      
      return p2pUploads;
    }

    private UserWebUpload FindWebUpload(SharedFile file)
    {
      // Look for an upload with the same target IDs
      lock (_setUploads)
      {
        foreach (UserUpload ul in _setUploads)
        {
          // Web uploads are keyed by local path, so two SharedFile objects for the same path count
          // as one upload; file must not be null.
          if (ul is UserWebUpload && ul.Item.LocalPath == file.LocalPath)
            return ul as UserWebUpload;
        }
      }

      return null;
    }
    
    public bool HasBeenUploaded(SharedFile file)
    {
      return (FindWebUpload(file) != null);
    }

    /// <summary>
    /// Returns the existing upload for the same path instead of adding a duplicate; in that case
    /// name, description and tags are ignored.
    /// </summary>
    public UserWebUpload AddWebUpload(
      UserUploads uploads, SharedFile file,
      string name, string description, string tags)
    {
      UserWebUpload ul;

      // We should lock the set while we check whether we already have an existing upload. Otherwise,
      // two threads could come here at the same time and result in multiple uploads of the same file.
      lock (_setUploads)
      {
        ul = FindWebUpload(file);
        if (ul == null)
        {
          ul = new UserWebUpload(uploads, file, name, description, tags);

          _setUploads.Add(ul);

          // The start event is raised while the set is still locked, so a handler that blocks on
          // another thread taking this lock will deadlock.
          if (UploadStartingEvent != null)
            UploadStartingEvent(ul);

          _parent.HostSettings.AddNewUpload(ul);
        }
      }

      return ul;
    }

    public void CancelWebUpload(UserWebUpload file)
    {
      lock (_setUploads)
      {
        if (_setUploads.Contains(file))
          _setUploads.Remove(file);          
        
        // Cancels even when the upload was no longer in the set, so a repeated cancel reaches
        // CancelUpload again.
        file.CancelUpload();
      }
    }

    /// <summary>
    /// Reuses an existing session, first by transfer ID and then by file and user, so that a
    /// reconnecting peer resumes its upload rather than opening a second one.
    /// </summary>
    public UserP2PUpload AddP2PUpload(System.Guid idTransfer, SharedFile file, Grouper.Network.User userDest, Stream stream, ConnectionTypes type, BlockInventory blockInventory, string strResource, Range range)
    {
      Trace.WriteLine("UserUploads.AddUpload: " + file.Name);

      // We start by assuming we won't be able to locate an existing session
      UserP2PUpload ulResult = null;

      // We should lock the set while we check whether we already have an existing upload.
      lock (_setUploads)
      {
        // First, let's look for a session that has a matching 'idTransfer' value.
        if (idTransfer != Guid.Empty)
        {
          ulResult = FindP2PUpload(idTransfer);
        }

        // None found with same idTransfer, let's try to find based on item and user.
        if ((ulResult == null) && (userDest != null) )
        {
          ulResult = FindP2PUpload(file, userDest);
        }

        // Alright, we found an existing session! We need to re-activate this session.
        if (ulResult != null)
        {
          // On reuse, blockInventory is ignored and the download count is not incremented again.
          ulResult.Initialize(stream, type, strResource, range);
          FireUpdate(ulResult);
        }

        // Still didn't find it, add a new session
        else
        {
          ulResult = new UserP2PUpload(this, idTransfer, file, userDest, stream, type, blockInventory, strResource, range);

          if (file != null)
            file.IncrementDownloads();

          _setUploads.Add(ulResult);

          if (UploadStartingEvent != null)
            UploadStartingEvent(ulResult);
        }

        // Runs for both reused and new sessions, so the host settings see a resumed upload again.
        _parent.HostSettings.AddNewUpload(ulResult);
      }

      return ulResult;
    }
    
    /// <summary>
    /// Unlike the file overload, this one looks up only by transfer ID and has no fallback to the
    /// user.
    /// </summary>
    public UserP2PUpload AddP2PUpload(System.Guid idTransfer, UserDownload dl, Grouper.Network.User user, Stream stream, ConnectionTypes type, BlockInventory blockInventory, string strResource, Range range)
    {
      // dl must not be null; it is dereferenced before any check.
      Trace.WriteLine("UserUploads.AddUpload: " + dl.RootHash.ToString());

      // We start by assuming we won't be able to locate an existing session
      UserP2PUpload ulResult = null;

      // We should lock the set while we check whether we already have an existing upload.
      lock (_setUploads)
      {
        // First, let's look for a session that has a matching 'idTransfer' value.
        ulResult = FindP2PUpload(idTransfer);
        
        // Found one, we need to re-activate this session.
        if (ulResult != null)
        {
          ulResult.Initialize(stream, type, strResource, range);
          FireUpdate(ulResult);
        }
        
        // Still didn't find it, add a new session
        else
        {
          ulResult = new UserP2PUpload(this, idTransfer, dl, user, stream, type, blockInventory, strResource, range);

          _setUploads.Add(ulResult);

          if (UploadStartingEvent != null)
            UploadStartingEvent(ulResult);
        }

        _parent.HostSettings.AddNewUpload(ulResult);
      }

      return ulResult;
    }

    //
    // Count the uploads currently in progress
    //

    public int CountAllUploadsInProgress()
    {
      int count = 0;

      lock (_setUploads)
      {
        foreach (UserUpload ul in _setUploads)
        {
          if (ul.IsUploading)
            ++count;
        }
      }

      return count;
    }

    public XmlElement ToXml(XmlDocument doc)
    {

      // Holds the lock for the whole serialization so the set cannot change while being written;
      // uploads whose ToXml returns null are left out.
      lock (_setUploads)
      {
        XmlElement eltUploads = doc.CreateElement("uploads");

        foreach (UserUpload ul in _setUploads)
        {
          XmlElement elt = ul.ToXml(doc);

          if (elt != null)
            eltUploads.AppendChild(elt);
        }

        return eltUploads;
      }
    }

    public delegate void UploadEventHandler(UserUpload ul);

    //
    // Events
    //

    UploadEventHandler UploadStartingEvent = null;

    public event UploadEventHandler UploadStartEvent
    {
      // Synchronized accessors lock on this instance, so subscribing and unsubscribing are
      // serialized with each other but not with raising the event.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        UploadStartingEvent += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        UploadStartingEvent -= value;
      }
    }

    UploadEventHandler UploadClosingEvent = null;

    public event UploadEventHandler UploadCloseEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        UploadClosingEvent += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        UploadClosingEvent -= value;
      }
    }

    UploadEventHandler UploadUpdatingEvent = null;

    public event UploadEventHandler UploadUpdateEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        UploadUpdatingEvent += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        UploadUpdatingEvent -= value;
      }
    }

    internal void FireUpdate(UserUpload ul)
    {
       // Runs on the timer thread as well as on callers' threads, so handlers that touch Windows
       // Forms controls must marshal to the UI thread.
       if (UploadUpdatingEvent != null)
        UploadUpdatingEvent(ul);
    }

    internal void OnClose(UserUpload ul)
    {
      // Holding this lock briefly waits until any thread currently holding it has finished its
      // work on the set.
      lock (_setUploads)
      {
      }

      _parent.HostSettings.OnUploadStopped(ul);

      // The views follow the upload's end here: a small upload can end without a last update.
      if (UploadClosingEvent != null)
        UploadClosingEvent(ul);
    }
  }
}
