using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Windows.Forms;

using BriraRex.Core;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.CustomControls;

namespace BriraRex.Core
{
    public abstract class UpdatesManager
    {
        const int SW_SHOWDEFAULT = 10;
        public const int NULL_REVISION = 0;
        public const string MANIFEST_FILE = "manifest.xml";
        public const string UPDATER_APP = "UpdaterApp.exe";

        public const string UpdatesUrl = "Updates_2.1.2/";

        public static bool StartUpdate(bool fInteractive, bool fExitOnCancel)
        {
            try
            {
                UpdaterForm updaterForm = new UpdaterForm(fExitOnCancel);
                // Show the window modally.
                Grouper.CustomControls.UIUtility.Singleton.ShowDialogSmart((System.Windows.Forms.Form) updaterForm);
            }
            catch (Exception)
            {
            }
            return false;
        }


        public static bool UpdateAvailable(out bool fForced, out int nVersion)
        {
            nVersion = -1;
            fForced = false;

            // Read the local version of the manifest.
            DateTime timeLocal;
            XmlDocument curManifest;
            string manifestFile = Path.Combine(Application.StartupPath, MANIFEST_FILE);
            try
            {
                curManifest = new XmlDocument();
                curManifest.Load(manifestFile);
                if (!XmlUtils.Read(curManifest.DocumentElement, "generated", out timeLocal))
                {
                    return true;
                }
            }
            catch
            {
                // we did not have the current manifest file! Bad manifest, get one and try again!
                XmlDocument doc;
                try
                {
                    doc = GetPatchedManifest();
                    doc.Save(manifestFile);
                }
                catch
                {
                    return false;
                }
                int version;
                if (XmlUtils.Read(doc.DocumentElement, "version", out version) == false)
                {
                    return false;
                }
                if (App.AppInstance.Build >= version)
                {
                    return false;
                }
                int min_ver;
                if (XmlUtils.Read(doc.DocumentElement, "minimum-version", out min_ver))
                {
                    if (App.AppInstance.Build < min_ver)
                    {
                        fForced = true;
                    }
                }
                nVersion = version;
                return true;
            }

            // Ok, we read the local manifest successfully... now user server version to compare
            try
            {

                // Construct the URL for the manifest
                string urlManifest = ManifestURL;

                // Send an HTTP HEAD so that we can read the last modified date
                WebRequest wrHead = WebRequest.Create(urlManifest);
                wrHead.Method = "HEAD";
                WebResponse wrespHead = wrHead.GetResponse();
                string strLastModifiedDate = wrespHead.Headers["Last-Modified"];
                // Closed, so the connection is free for the update's downloads.
                wrespHead.Close();

                XmlDocument patchedMani;

                DateTime timeRemote = DateTime.Parse(strLastModifiedDate).ToUniversalTime();
                if (timeLocal >= timeRemote)
                {
                    patchedMani = curManifest;
                }
                else
                {
                    try
                    {
                        patchedMani = GetPatchedManifest();
                        patchedMani.Save(manifestFile);
                    }
                    catch
                    {
                        return false;
                    }
                }
                int min_ver;
                if (XmlUtils.Read(patchedMani.DocumentElement, "minimum-version", out min_ver) == false)
                {
                    // if there is no min version data, force everyone!
                    fForced = true;
                    return true;
                }
                fForced = (App.AppInstance.Build < min_ver);

                int version;
                if (XmlUtils.Read(patchedMani.DocumentElement, "version", out version) == false)
                {
                    return false;
                }
                nVersion = version;
                return (App.AppInstance.Build < version);
            }
            catch
            {
                return false;
            }
        }

        public static XmlDocument GetPatchedManifest()
        {
            // Construct the URL for the manifest
            string urlManifest = ManifestURL;

            // Send an HTTP GET to fetch the manifest and its last modified date
            WebRequest wr = WebRequest.Create(urlManifest);
            wr.Method = "GET";
            XmlDocument doc = new XmlDocument();
            string strLastModifiedDate;
            // closed also when the manifest fails to load, or its connection stays taken
            using (WebResponse wresp = wr.GetResponse())
            {
                doc.Load(wresp.GetResponseStream());
                strLastModifiedDate = wresp.Headers["Last-Modified"];
            }
            DateTime timeRemote = DateTime.Parse(strLastModifiedDate).ToUniversalTime();
            doc.DocumentElement.SetAttribute("generated", timeRemote.ToString("s"));
            return doc;

        }
        private static string ManifestURL
        {
            get
            {
                return App.AppInstance.PublicSiteURL + UpdatesUrl + "manifest.xml";

            }
        }

    }
}
