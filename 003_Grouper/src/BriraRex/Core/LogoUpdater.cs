/*
 * Supplies the logo image from a cached file in the application's data folder, and keeps that file
 * up to date from the public site. If the file is missing, the embedded logo resource is written
 * there first, then loaded. WebUpdateAvailable compares the site file's Last-Modified header with
 * the local file's write time, and PerformWebUpdate downloads over the local file. Every failure
 * is swallowed and reported as null or false.
 */
using System;
using System.IO;

using System.Net;
using System.Drawing;
namespace BriraRex.Core
{
    /// <summary>
    /// Used to check for the existence of a web based logo and to updatge the local cached copy
    /// </summary>
    public class LogoUpdater
    {
        /// <summary>
        /// Created lazily on first access through Singleton, without locking.
        /// </summary>
        static LogoUpdater __logoUpdater;

        public Image GetLogoImage()
        {
            string strLogoPath = Path.Combine(App.AppInstance.DataFolderPath, @"media1.3\logo.png");
            try
            {
                // Any failure while loading or creating the file makes this method return null.
                if (File.Exists(strLogoPath))
                    return BriraRex.Picture.ImageUtility.CreateImage(strLogoPath, System.Drawing.Imaging.PixelFormat.Format16bppRgb565);
                else
                    return CreateLogoImage(strLogoPath);
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        public static LogoUpdater Singleton
        {
            get 
            {
                if (__logoUpdater == null)
                    __logoUpdater = new LogoUpdater();
                return __logoUpdater;
            }
        }

        private Image CreateLogoImage(string strPath)
        {
            try
            {
                // The resource bitmap is saved to disk and then disposed, and the image is
                // reloaded from the saved file in 16-bit RGB565 format.
                Bitmap bmpLogo = Resources.Manager.GetBitmap("logo.png");
                string strDir = Path.GetDirectoryName(strPath);
                if (!Directory.Exists(strDir))
                    Directory.CreateDirectory(strDir);                                
                bmpLogo.Save(strPath);
                bmpLogo.Dispose();
                bmpLogo = null;
                
                return BriraRex.Picture.ImageUtility.CreateImage(strPath, System.Drawing.Imaging.PixelFormat.Format16bppRgb565);
            }
            catch(System.Exception)
            {
                // When the directory or file cannot be written, the resource bitmap is returned as
                // it is, without the pixel format conversion.
                return Resources.Manager.GetBitmap("logo.png");
            }
        }

        public bool WebUpdateAvailable()
        {
            try
            {
                string strLogoPath = Path.Combine(App.AppInstance.DataFolderPath, @"media1.3\logo.png");
                if (!File.Exists(strLogoPath))
                {
                    // A missing file is seeded from the resource and counts as an update being
                    // available, so the caller will go on to download the site copy.
                    CreateLogoImage(strLogoPath);
                    return true;
                }

                string strWebLogoURL = App.AppInstance.PublicSiteURL + "App/media1.3/logo.png";

                WebRequest request = System.Net.HttpWebRequest.Create(strWebLogoURL);
                // A HEAD request fetches only the headers, so the image itself is not transferred
                // for the check.
                request.Method = "HEAD";
                System.Net.WebResponse response = request.GetResponse();

                string strDate = response.Headers["Last-Modified"];

                // Both times are converted to UTC before comparing. A missing or unparsable header
                // makes Parse throw, and the method then reports false.
                DateTime webFileTime = DateTime.Parse(strDate).ToUniversalTime();
                DateTime localFileTime = new FileInfo(strLogoPath).LastWriteTime.ToUniversalTime();
                return (webFileTime > localFileTime);
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        public bool PerformWebUpdate()
        {
            try
            {
                string strWebLogoURL = App.AppInstance.PublicSiteURL + "App/media1.3/logo.png";
                string strLogoPath = Path.Combine(App.AppInstance.DataFolderPath, @"media1.3\logo.png");
                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    // Overwrites the cached file, so the next GetLogoImage call loads the
                    // downloaded image.
                    webClient.DownloadFile(strWebLogoURL, strLogoPath);
                }
                return true;
            }
            catch (System.Exception)
            {
            }
            return false;
        }
    }
}
