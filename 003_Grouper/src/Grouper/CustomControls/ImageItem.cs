/*
 * Holds one entry of an ImageSelector, which is either a profile image fetched asynchronously or
 * an image set directly, with ItemType recording which one is current. Setting ProfileImage starts
 * the fetch. When the fetch completes, OnImageLoaded stores the picture and asks the selector to
 * repaint, unless the item has since moved to another profile image or to a directly set image.
 */
using System;
using System.Drawing;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.CustomControls
{
    public class ImageItem : IDisposable
    {
        protected ProfileImage profileImage;
        protected System.Drawing.Image image;
        protected ImageItemType itemType = ImageItemType.ProfileImage;
        protected object tag;
        protected ImageSelector selector;
        private AsyncCallback _callbackOnImageLoaded;

        public ProfileImage ProfileImage
        {
            get { return profileImage; }
            set 
            { 
                // ItemType and profileImage are set before BeginGetImage because a cached picture
                // completes through SyncResult.Handle, which runs the callback before
                // BeginGetImage returns. If they were set afterwards, the check in OnImageLoaded
                // would drop that picture.
                ItemType = ImageItemType.ProfileImage;
                profileImage = value;
                profileImage.BeginGetImage(_callbackOnImageLoaded, profileImage);
            }
        }

        public Image Image
        {
            get { return image; }
            set 
            { 
                ItemType = ImageItemType.Browse;
                image = value; 
            }
        }

        private void OnImageLoaded(IAsyncResult iar)
        {
            ProfileImage ci = iar.AsyncState as ProfileImage;
            if (ci == null)
                return;
            try
            {
                Image imgDl = ci.EndGetImage(iar);

                // A late result for a replaced profile image, or one arriving after Image was set,
                // is thrown away so it cannot overwrite the newer choice. A failed fetch also
                // leaves the current image as it was and causes no repaint.
                if (ci != profileImage || itemType != ImageItemType.ProfileImage)
                    return;
                image = imgDl;
                Selector.InvokeInvalidate(Rectangle.Empty, true);
            }
            catch (Exception)
            {
            }
        }

        public enum ImageItemType
        {
            ProfileImage,
            Browse
        }
        public ImageItemType ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public ImageSelector Selector
        {
            get { return selector; }
            set { selector = value; } 
        }

        private ImageItem()
        {
            _callbackOnImageLoaded = new AsyncCallback(OnImageLoaded);
        }

        public ImageItem(ImageSelector s) : this()
        {
            selector = s;
        }

        public void Clicked(object sender, EventArgs e)
        {
            selector.ItemClicked(this);
        }

        public void Dispose()
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
        }


    }
}
