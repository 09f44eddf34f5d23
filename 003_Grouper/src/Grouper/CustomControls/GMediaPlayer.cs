/*
 * Keeps one shared music-player window, created on first use, that wraps a PlayerControl filling
 * its client area. Other code reaches the window through MediaPlayer, and can ask Exists without
 * creating it. Disposing the window clears the shared reference, so the next access builds a new
 * one. The playback and playlist methods first ask the application's commands to show the player
 * and then forward to the PlayerControl, so using them also brings the window up.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using BriraRex.Core;
using BriraRex.Forms;
using BriraRex.Player;
using Grouper.Network;
using Grouper.Sharing;

using Win32NameSpace;

namespace Grouper.CustomControls
{
   public class GMediaPlayer : GDialog
   {
      private PlayerControl pc;
      private System.ComponentModel.Container components = null;

      protected static GMediaPlayer mediaPlayer;
      public static GMediaPlayer MediaPlayer
      {
         get
         {
            if ( mediaPlayer == null )
               mediaPlayer = new GMediaPlayer();
            return mediaPlayer;
         }
      }

      public static bool Exists
      {
         get { return mediaPlayer != null; }
      }

      /// <summary>
      /// pc.Init must follow InitializeComponent, because pc stays null until InitializeComponent
      /// creates the PlayerControl.
      /// </summary>
      public GMediaPlayer()
      {
         DockPadding.All = 0;

         InitializeComponent();
         pc.Init();
         ShowInTaskbar = true;
         NCM.ShowMinMax = true;
      }

      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            // Clearing the static reference lets MediaPlayer build a new window once this one is
            // disposed, instead of handing out a disposed form.
            mediaPlayer = null;
            if(components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }

      /// <summary>
      /// A minimized window is restored in place and a hidden one is centred and shown. A window
      /// that is already visible is only activated, so a window the user has moved is never
      /// re-centred while it is on screen.
      /// </summary>
      public void Show()
      {
         if ( W32.IsIconic(Handle) )
         {
            W32.ShowWindow(Handle, W32.SW_RESTORE);
         }
         else
         {
            if ( !W32.IsWindowVisible(Handle) )
            {
               CenterScreen();
               base.Show();
            }
            else
               Activate();
         }
      }

      public void PlayMusicItem(IMusicItem item)
      {
         // The window is shown before the item is added, and the three flags are passed as true in
         // the same order AddMusicItem takes them as fAutoPlay, fSave and fSelect.
         App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
         pc.AddMusicItem(item, true, true, true);
      }

      public void PlayMusic()
      {
         App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
         pc.Play();
      }

      public void PauseMusic()
      {
         App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
         pc.Pause();
      }

      public void NextMusicTrack()
      {
         App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
         pc.Next();
      }

      public void PreviousMusicTrack()
      {
         App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
         pc.Previous();
      }

      public bool IsMusicPlaying()
      {
         return pc.IsPlaying;
      }

      public bool CanPlay()
      {
         return pc.IsPlaylistEmpty;
      }


      public void SetPlayerBusy(bool v)
      {
      }

      public void AddMusicItems(ICollection items, bool fAutoPlay, bool fSave, bool fSelect)
      {
         App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
         pc.AddMusicItems(items, fAutoPlay, fSave, fSelect);
      }

      public void AddMusicItem(IMusicItem item, bool fAutoPlay, bool fSave, bool fSelect)
      {
         App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
         pc.AddMusicItem(item, fAutoPlay, fSave, fSelect);
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.pc = new PlayerControl();
         this.SuspendLayout();
            // 
            // pc
            // 
            this.pc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pc.Location = new System.Drawing.Point(0, 0);
            this.pc.Name = "pc";
            this.pc.Size = new System.Drawing.Size(476, 264);
            this.pc.TabIndex = 0;
            // 
            // GMediaPlayer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(476, 264);
            this.Controls.Add(this.pc);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimumSize = new System.Drawing.Size(100, 170);
            this.Name = "GMediaPlayer";
            this.Text = "Grouper Music Player";
            this.ResumeLayout(false);

      }
      #endregion
   }
}
