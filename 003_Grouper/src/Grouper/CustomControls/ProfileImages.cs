/*
 * Fetches avatar pictures for users and groups through a Begin/End asynchronous pattern, with
 * subclasses deciding where a picture comes from. A type of -1 means a picture stored on the
 * server under an id and a path. Any other number selects a built-in picture, taken first from
 * bundled resources and otherwise from a server folder. Downloaded pictures go into per-subclass
 * tables, so later requests complete at once through SyncResult, while a download runs on its own
 * background thread and completes through ImageAsyncResult. Disk images wrap a local picture and
 * can upload it, set the owner's type to -1 and clear the server cache.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.CustomControls
{
   public abstract class ProfileImage
   {
      /// <summary>
      /// A null group gives null. Otherwise group.ImageType -1 gives a server image for that group,
      /// and any other value, say 3, gives GroupBuiltinImage(3).
      /// </summary>
      public static ProfileImage Create(Group group)
      {
         if (group == null)
            return null;

         int imageType = group.ImageType;

         if (imageType == -1)
            return new GroupServerImage(group);
         else
            return new GroupBuiltinImage(imageType);
      }

      public static ProfileImage Create( int imageType, GroupID id, string profilePath )
      {
         if ( imageType == -1 )
            return new GroupServerImage(id, profilePath);
         else
            return new GroupBuiltinImage(imageType);
      }

      public static ProfileImage Create( int imageType, UserID id, string profilePath )
      {
         if ( imageType == -1 )
            return new UserServerImage(id, profilePath);
         else                     
            return new UserBuiltinImage(imageType);
      }
      
      public static ProfileImage Create(User user)
      {
         if (user == null)
            return null;

         int imageType = user.ImageType;

         if (imageType == -1)
            return new UserServerImage(user);
         else                     
            return new UserBuiltinImage(imageType);
      }


      /// <summary>
      /// This is the blocking form of the Begin/End pair. It passes no callback and waits on the
      /// result's handle, which for a download lasts as long as the download does.
      /// </summary>
      public Image GetImage()
      {
         IAsyncResult ar = BeginGetImage(null, null);
         ar.AsyncWaitHandle.WaitOne();
         return EndGetImage(ar);
      }

      /// <summary>
      /// Only results produced by BeginGetImage are accepted, because the argument is cast to
      /// ImageAsyncResult. A non-null picture is handed to OnImageLoaded so the subclass can cache
      /// it, and a null picture is returned without caching.
      /// </summary>
      public Image EndGetImage(IAsyncResult ar)
      {
         ImageAsyncResult res = (ImageAsyncResult)ar;
         res.CheckException();

         Image image = res.Image;
         if (image != null)
            OnImageLoaded(image);

         return image;
      }

      public abstract bool Persist(User user, Group group, string strPwordHash);

      public abstract IAsyncResult BeginGetImage(AsyncCallback callback, object state);

      protected IAsyncResult DoAsyncDownload(AsyncCallback callback, string strURL, object state)
      {
         ImageAsyncResult objSimp = new ImageAsyncResult(callback, strURL, state);
         // On a thread of its own: the download blocks its thread until the answer comes, and the
         // socket completions it waits for (and every connection's packets) run on pool threads,
         // so the two dozen pictures of a chat window held all the network up for seconds.
         Thread thread = new Thread(new ParameterizedThreadStart(AsyncDownload));
         // Because it is a background thread, it does not keep the process alive if a download is
         // still pending at exit.
         thread.IsBackground = true;
         thread.Start(objSimp);
         return objSimp;
      }

      private void AsyncDownload(object state)
      {
         ImageAsyncResult image = state as ImageAsyncResult;
         try
         {
            string strURL = image.URL;
            WebRequest request = WebRequest.Create(strURL);
            // 180000 ms is three minutes for GetResponse before it fails with a WebException.
            request.Timeout = 180000;
            WebResponse response = request.GetResponse();
            using (Stream imageStream = response.GetResponseStream())
            {
               Image imgDl = Image.FromStream(imageStream);
               // The picture is stored on the result before the callback runs, so EndGetImage
               // called from the callback finds it.
               image.SetImage(imgDl);
               image.DoCallback();
            }
         }
         catch (Exception ex)
         {
            // a failed request's reply holds its connection until closed
            if (ex is WebException && ((WebException) ex).Response != null)
               ((WebException) ex).Response.Close();
            // Every failure, including bytes that Image.FromStream cannot read, is handed to the
            // result rather than escaping the thread, where an unhandled exception would end the
            // process.
            image.HandleException(ex);
         }
      }

      protected class ImageAsyncResult : OuterAsyncResult
      {
         public ImageAsyncResult(AsyncCallback callback, string strURL, object state) : 
            base(callback, state)
         {
            _strURL = strURL;
         }

         public void SetImage(Image image)
         {
            _image = image;
         }

         public Image Image
         {
            get { return _image; }
         }

         public string URL
         {
            get { return _strURL; }
         }


         private string        _strURL;
         private Image         _image;
      }

      protected class SyncResult : ImageAsyncResult
      {
         /// <summary>
         /// Builds a result that is already complete and runs DoCallback before returning, so the
         /// callback runs on the caller's thread inside BeginGetImage.
         /// </summary>
         public static SyncResult Handle(AsyncCallback callback, Image image, object state) 
         {
            SyncResult ar = new SyncResult(callback, image, state);
            ar.DoCallback();
            return ar;
         }

         public SyncResult(AsyncCallback callback, Image image, object state) :
            base(callback, null, state)
         {
            SetImage(image);
         }

         public override bool CompletedSynchronously
         {
            get { return true; }
         }

         public override bool IsCompleted
         {
            get { return true; }
         }
      }

      public abstract int ImageType { get; }
      protected abstract void OnImageLoaded(Image image);
   }

   public abstract class BuiltinImage : ProfileImage
   {
      public BuiltinImage(int iBuiltin)
      {
         _iBuiltin = iBuiltin;
      }

      /// <summary>
      /// Keeps the first picture stored for an index. A later picture for the same index, for
      /// example from a second download started before the first finished, is not stored, although
      /// its own caller still receives it.
      /// </summary>
      protected override void OnImageLoaded(Image image)
      {
         lock(ServerImages)
         {
            if (!ServerImages.ContainsKey(_iBuiltin))
               ServerImages[_iBuiltin] = image;
         }
      }

      public override IAsyncResult BeginGetImage(AsyncCallback callback, object state)
      {
         Image image = null;
         // Indexes below the number of bundled pictures come from resources, and higher ones look
         // in the server table, where a missing key reads as null and leads to a download. With
         // four bundled pictures, index 2 is a resource and index 6 is fetched from BaseURL
         // followed by "6".
         if ( _iBuiltin < ResourceImages.Count )
            image = (Image)ResourceImages[_iBuiltin];
         else
            image = (Image)ServerImages[_iBuiltin];
         if ( image != null )
            return SyncResult.Handle(callback, image, state);
         else
            return DoAsyncDownload(callback, BaseURL + _iBuiltin.ToString(), state);
      }

      /// <summary>
      /// Loads strBaseName0.png, strBaseName1.png and so on until the first name for which the
      /// resource manager returns null, so a gap ends the list. With names 0, 1 and 3 present, only
      /// two pictures are loaded.
      /// </summary>
      protected static ArrayList GetResourceImages(string strBaseName)
      {
         ArrayList list = new ArrayList();
         int i = 0;
         while (true)
         {
            string strName = strBaseName + i.ToString() + ".png";
            Image image = Resources.Manager.GetBitmap(strName);
            if ( image == null )
               break;
            list.Add(image);
            ++i;
         }

         return list;
      }

      protected abstract string BaseURL { get; }
      protected abstract ArrayList ResourceImages { get; }
      protected abstract Hashtable ServerImages { get; }

      public override int ImageType
      {
         get { return _iBuiltin; }
      }

      public int ID
      {
         get { return _iBuiltin; }
      }

      int _iBuiltin;
   }

   public abstract class ServerImage : ProfileImage
   {
      public ServerImage(int id, string strPath)
      {
         _id = id;
         _strPath = strPath;
      }

      /// <summary>
      /// Pictures are cached by id alone. On a miss the URL is BaseURL, the path, a slash and
      /// avatar.jpg, so a path of "abc" fetches BaseURL + "abc/avatar.jpg".
      /// </summary>
      public override IAsyncResult BeginGetImage(AsyncCallback callback, object state)
      {
         Image image = (Image)Images[_id];
         if ( image != null )
            return SyncResult.Handle(callback, image, state);
         else
            return DoAsyncDownload(callback, BaseURL + _strPath + '/' + FileName, state);
      }

      protected override void OnImageLoaded(Image image)
      {
         lock (Images)
         {
            if (!Images.ContainsKey(_id))
               Images[_id] = image;
         }
      }

      /// <summary>
      /// A server picture is already stored, so there is nothing to upload here; the disk image
      /// classes implement Persist.
      /// </summary>
      public override bool Persist(User user, Group group, string strPwordHash)
      {
         throw new NotSupportedException();
      }

      protected static string FileName
      {
         get { return "avatar.jpg"; }
      }

      protected abstract string BaseURL { get; }
      protected abstract Hashtable Images { get; }

      public override int ImageType
      {
         get { return -1; }
      }

      public int ID
      {
         get { return _id; }
      }

      private string _strPath;
      private int _id;
   }

   public abstract class DiskImage : ProfileImage
   {
      public DiskImage(Image image)
      {
         _image = image;
      }

      /// <summary>
      /// Always completes synchronously with the wrapped picture, and because OnImageLoaded does
      /// nothing, local pictures are never cached.
      /// </summary>
      public override IAsyncResult BeginGetImage(AsyncCallback callback, object state)
      {
         return SyncResult.Handle(callback, _image, state);
      }

      protected override void OnImageLoaded(Image image)
      {
      }

      protected byte[] ImageBytes
      {
         get
         {
            byte[] ret;
            using ( MemoryStream str = new MemoryStream() )
            {
               _image.Save(str, ImageFormat.Jpeg);
               ret = str.ToArray();
            }
            return ret;
         }
      }

      /// <summary>
      /// -1 is the server type, so once Persist records it, Create builds a server image for the
      /// owner.
      /// </summary>
      public override int ImageType
      {
         get { return -1; }
      }

      protected string FileName
      {
         get { return "avatar.jpg"; }
      }

      protected System.Drawing.Image _image;
   }

   public class GroupDiskImage : DiskImage
   {
      public GroupDiskImage(Image image) : base(image)
      {
      }

      /// <summary>
      /// Uploads the JPEG, records type -1 for the group and then clears the group's server cache.
      /// Each step runs only if the one before returned true, so a failed type change returns false
      /// with the new file already uploaded.
      /// </summary>
      public override bool Persist(User user, Group group, string strPwordHash)
      {
         if ( !
            App.AppInstance.ConnManager.UploadGroupFile(user, strPwordHash, group, 
            FileName, ImageBytes ) )
            return false;

         if ( !
            App.AppInstance.ConnManager.SetGroupImageType(user, strPwordHash, group, 
            ImageType ) )
            return false;

         GroupServerImage.ClearCache(group.ID.Value);

         return true;
      }
   }

   public class UserDiskImage : DiskImage
   {
      public UserDiskImage(Image image) : base(image)
      {
      }

      /// <summary>
      /// Uploads the file, clears the cache and then changes the type, looking up the user's email
      /// for that last call. A false from either server call returns at once, so a failed type
      /// change leaves the new file uploaded and the cache already cleared.
      /// </summary>
      public override bool Persist(User user, Group group, string strPwordHash)
      {
         if ( !
            App.AppInstance.ConnManager.UploadUserFile(user, strPwordHash, 
            FileName, ImageBytes ) )
            return false;

         // Without this, ServerImage would keep returning the old cached avatar; cleared before
         // the new type is set, which the screens (the header) hear of and show at once.
         UserServerImage.ClearCache(user.ID.Value);

         if ( !
            App.AppInstance.ConnManager.SetUserImageType(user, strPwordHash, 
            App.AppInstance.GetUserEmail(user.ID), ImageType ) )
            return false;

         return true;
      }
   }
}
