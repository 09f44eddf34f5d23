/*
 * Plays application sounds for four events through the Windows winmm PlaySound API. The static
 * constructor runs once before the type is first used. It registers each event under the current
 * user's AppEvents registry keys, giving it a readable label and listing it under Grouper in the
 * Sounds control panel. Play then asks PlaySound for that same registry alias.
 */
namespace BriraRex.Core
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;


    public class Sounds
    {
        public enum Events
        {
            DownloadComplete,
            NewInvite,
            ChatRequest,
            GlogEntry,
        }

        #region Constructors

        public Sounds()
        {

        }

        static Sounds()
        {
            // setup the registry for some the sounds
            using ( RegistryKey keyLabels = Registry.CurrentUser.CreateSubKey(@"AppEvents\EventLabels") )
            {
                using ( RegistryKey keyEvents =  Registry.CurrentUser.CreateSubKey( @"AppEvents\Schemes\Apps\Grouper" ))
                {
                    foreach ( Events evt in Enum.GetValues(typeof(Events)) )
                    {
                        string strEvt = evt.ToString();
                        // Key names are the prefix plus the enum name, e.g. GROUPER_NewInvite.
                        // Play builds the identical string, so renaming an enum member changes the
                        // registry key it uses.
                        string strKey = _strGrouperEventBase + strEvt;

                        string strName = null;
                        switch ( evt )
                        {
                            case Events.DownloadComplete:
                                strName = "Download Completed";
                                break;
                            case Events.NewInvite:
                                strName = "Incoming Invitation";
                                break;
                            case Events.ChatRequest:
                                strName = "Incoming Chat Request";
                                break;
                            case Events.GlogEntry:
                                strName = "New Glog Entry";
                                break;
                        }

                        // Every current member has a case, so strName is set; a member added
                        // without a case gets no registry entries.
                        if ( strName != null )
                        {
                            // setup the label for the event
                            using ( RegistryKey keyEvt = keyLabels.CreateSubKey( strKey ) )
                            {
                                // Writing to the null value name sets the key's default value,
                                // which holds the display label.
                                keyEvt.SetValue(null, strName);
                            }

                            // setup the registry so that the event appears in the sounds control panel
                            using (keyEvents.CreateSubKey(strKey))
                            {
                            }
                        }
                    }
                }
            }
        }

        #endregion Constructors

        public void Play(Events evt)
        {
            try
            {
                // The flags combine to 0x00010083. They look the name up as a registry alias,
                // prefer the application-specific association, return without waiting for
                // playback, and play nothing rather than the default sound when none is assigned.
                // The return value is ignored, and the empty catch means any failure to play stays
                // silent.
                PlaySound(_strGrouperEventBase + evt.ToString(), 0,
                    SND.ALIAS | SND.APPLICATION | SND.ASYNC | SND.NODEFAULT );
            }
            catch ( Exception )
            {
            }
        }

        #region Private

        private const string _strGrouperEventBase = "GROUPER_";

        [DllImport("winmm.dll", CharSet = CharSet.Auto)]
        private static extern int PlaySound(string pszSound, int hmod, SND falgs);

        [System.Flags]
        private enum SND : int
        {
            SYNC           = 0x0000,
            ASYNC          = 0x0001,
            NODEFAULT      = 0x0002,
            MEMORY         = 0x0004,
            LOOP           = 0x0008,
            NOSTOP         = 0x0010,
            PURGE          = 0x0040,    // not for PlaySoundA
            APPLICATION    = 0x0080,    // look for application specific association
            NOWAIT         = 0x0000,
            ALIAS          = 0x00010000,
            ALIAS_ID       = 0x00110000,
            FILENAME       = 0x00020000,
            RESOURCE       = 0x00040004,
        }

        #endregion
    }
}
