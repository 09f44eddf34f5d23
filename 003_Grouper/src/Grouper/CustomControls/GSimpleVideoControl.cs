/*
 * Hosts a video player inside the control, with a position slider, play, stop and mute buttons and
 * a time label, and keeps slider and player in step both ways. Playback runs either on an internal
 * player built per clip by SetClip or LocalPath, or on an external preview attached through
 * SetPlayer. AnyPlayer prefers the external one, and the button, key and timer handlers act
 * through it. A 50 ms timer copies the player position into the slider, while slider changes that
 * raise OnValueChanged seek the player. For a clip the slider counts milliseconds and its In/Out
 * marks mirror the clip's start and end. For an external preview it runs 0 to 1000 as a fraction
 * of the duration.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using BriraRex.Picture;
using Grouper.GroovieLib;

namespace Grouper.CustomControls
{
	public partial class GSimpleVideoControl : UIBaseControl
	{
		private ISlideShowPreview mPlayer;
		/// <summary>
		/// Raised only around Pause in playButton_Click, so that mPlayer_IsPlayingChanged can tell
		/// a pause from a stop or an end and keep the position instead of rewinding to In.
		/// </summary>
		private bool mIsPausing = false;

		protected System.Drawing.Image image;

		protected bool mSoundStatus = true;
		protected string localPath;
		protected LocalFileImageProvider lfip;
		/// <summary>
		/// Height divided by width, or 1 when no size is known; for example, 1920x1080 gives
		/// 0.5625.
		/// </summary>
		protected float aspectRatio = 1;
		protected Size mediaSize = Size.Empty;

		protected GroovieMediaClip clip;
		
		protected ISlideShowPreview gpreview;
		private BitmapButton playButton;
		private BitmapButton stopButton;
		private System.Windows.Forms.Timer checkPlayPositionTimer;
		private GTracker positionTracker;
		private BitmapButton soundButton;
		private System.Windows.Forms.Label timeLabel;
		private UIBaseControl buttonPanel;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// True while the thumb is dragged; the timer then shows the duration under the current
		/// time.
		/// </summary>
		protected bool tracking = false;
		/// <summary>
		/// Whether playback was running when a drag began, so OnEndThumbTrack can resume it.
		/// </summary>
		protected bool trackStatus;
		public string LocalPath
		{
			get{return this.localPath;}
			set
			{
				// Assigning the same path again does nothing, so the clip and its player are not
				// rebuilt. SetClip(null) tears the old player down even when the new path is null.
				if(localPath!=value)
				{
					localPath = value;
					SetClip(null);
					if(localPath!=null)
					{
						GroovieMediaClip clip = GroovieMediaClip.CreateFromFile(LocalPath);
						SetClip(clip);
					}

				}
			}
		} 
		
		public GSimpleVideoControl()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor,true);
			
			InitializeComponent();
		}

		public GSimpleVideoControl(string file)
			: this()
		{
			LocalPath = file;
		}

		public GSimpleVideoControl(GTimeLineItem tli)
			: this()
		{
			SetClip(tli.Clip);
		}

		/// <summary>
		/// Shows the given clip: the old clip's player is torn down (as in Dispose), the new clip's
		/// file gets its own player hosted in this control, the tracker runs in milliseconds over the
		/// clip's full length with the In/Out marks at the clip's start and end, and the player is
		/// placed at the In mark. A null clip leaves the control empty. Mark changes made elsewhere on
		/// the clip come back through clip_OnMediaChanged.
		/// </summary>
		public void SetClip(GroovieMediaClip newClip)
		{
			if(clip != null)
				clip.OnMediaChanged -= new GroovieMediaClip.OnMediaChangedDelegate(this.clip_OnMediaChanged);

			if(mPlayer != null)
			{
				mPlayer.PlayStateChanged -= new System.EventHandler(this.mPlayer_IsPlayingChanged);
				mPlayer.Stop();
				mPlayer.Visible = false;
				mPlayer.Owner = null;
				mPlayer.Dispose();
				mPlayer = null;
			}

			clip = newClip;
			mediaSize = Size.Empty;
			aspectRatio = 1;

			if(clip != null)
			{
				clip.OnMediaChanged += new GroovieMediaClip.OnMediaChangedDelegate(this.clip_OnMediaChanged);

				mediaSize = clip.GetNativeMediaSizeRotated();
				if(mediaSize.Width > 0 && mediaSize.Height > 0)
					aspectRatio = (float)mediaSize.Height / (float)mediaSize.Width;

				// Maximum first, so the marks are not clamped to the old clip's length.
				positionTracker.Maximum = (int)(clip.FullDuration * 1000.0d);
				positionTracker.SetOutPos((int)(clip.EndTime * 1000.0d));
				positionTracker.SetInPos((int)(clip.StartTime * 1000.0d));
				positionTracker.SetValue(positionTracker.InPos);

				// Built after clip and mediaSize are set, because GetVideoDestination reads both
				// to size the hosted video.
				mPlayer = new SlideShowPreviewTimeline(clip.Filename, this, GetVideoDestination());
				mPlayer.PlayStateChanged += new System.EventHandler(this.mPlayer_IsPlayingChanged);
				mPlayer.Mute = !mSoundStatus;
				// Player positions are seconds, while the tracker counts milliseconds.
				mPlayer.Position = clip.StartTime;
			}

			SetPlayButton(false);
			DoLayout();
			Invalidate();
		}

		public bool ShowInOut
		{
			get{return positionTracker.ShowInOut;}
			set
			{
				positionTracker.ShowInOut = value;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Modifiers are stripped so I, O, Tab and the arrows match whatever is held; the
			// modifiers are read separately below.
			Keys ctrlKey = keyData & ~Keys.Modifiers;
			if(ShowInOut && ctrlKey == Keys.I)
			{
				positionTracker.InPos = positionTracker.Value;
				return true;
			}
			else if(ShowInOut && ctrlKey == Keys.O)
			{
				// Pulls In back when it lies past the current position, so In never ends after
				// Out. For example, with In 5000 and Value 3000, pressing O gives In 3000 and Out
				// 3000.
				if(positionTracker.InPos > positionTracker.Value)
					positionTracker.InPos = positionTracker.Value;
				positionTracker.OutPos = positionTracker.Value;
				return true;
			}
			
			bool control = ((keyData & Keys.Control) != 0);
			bool shift = ((keyData & Keys.Shift) != 0);
			bool bigJump = ((keyData & Keys.Alt) != 0);

			// Ctrl+Tab cycles which handle the arrows move: Thumb or Nothing goes to Out, Out to
			// In, In to Thumb. The key is consumed even when the marks are hidden.
			if(ctrlKey == Keys.Tab && control)
			{
				if(ShowInOut)
				{
					GTracker.TrackerHeld nextHeld = GTracker.TrackerHeld.Nothing;
					switch(positionTracker.LastClick)
					{
						case GTracker.TrackerHeld.Out:
							nextHeld = GTracker.TrackerHeld.In;
							break;
						case GTracker.TrackerHeld.In:
							nextHeld = GTracker.TrackerHeld.Thumb;
							break;
						default:
							nextHeld = GTracker.TrackerHeld.Out;
							break;
					}
					positionTracker.LastClick = nextHeld;
				}
				
				return true;
			}

			if(clip!= null && (ctrlKey == Keys.Left || ctrlKey == Keys.Right))
			{
				// Step in milliseconds: 1000 by default, Shift 33, Ctrl 100, Alt 10000. Later
				// checks win, so Ctrl+Shift gives 100 and Alt overrides both. Left negates the
				// step, and the result is clamped to the tracker's Minimum..Maximum.
				int interval = 1000;
				if(shift) interval = 33;
				if(control) interval = 100;
				if(bigJump) interval = 10 * 1000;

				if(ctrlKey == Keys.Left) interval = -interval;
				
				int min = positionTracker.Minimum;
				int max = positionTracker.Maximum;
				// With the marks hidden, the arrows always move the thumb, whatever LastClick
				// holds.
				if(!positionTracker.ShowInOut || positionTracker.LastClick == GTracker.TrackerHeld.Thumb || positionTracker.LastClick == GTracker.TrackerHeld.Nothing)
				{
					int oldPos = positionTracker.Value;
					positionTracker.Value = Math.Max(min, Math.Min(max, oldPos + interval));
				}

				if(positionTracker.ShowInOut && positionTracker.LastClick == GTracker.TrackerHeld.In)
				{
					int oldPos = positionTracker.InPos;
					positionTracker.InPos = Math.Max(min, Math.Min(max, oldPos + interval));
				}

				if(positionTracker.ShowInOut && positionTracker.LastClick == GTracker.TrackerHeld.Out)
				{
					int oldPos = positionTracker.OutPos;
					positionTracker.OutPos = Math.Max(min, Math.Min(max, oldPos + interval));
				}
					
				return true;
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

		/// <summary>
		/// Attaches an external preview; from then on AnyPlayer returns it instead of mPlayer. The
		/// tracker range becomes 0..1000 as a fraction of the preview's duration.
		/// </summary>
		public void SetPlayer(ISlideShowPreview _gpreview, Size ms)
		{
			if(gpreview != null)
				gpreview.PlayStateChanged -= new System.EventHandler(this.mPlayer_IsPlayingChanged);
			gpreview = _gpreview;
			positionTracker.Maximum = 1000;
			mediaSize = ms;
			aspectRatio = (float)ms.Height/(float)ms.Width; 

			gpreview.PlayStateChanged += new System.EventHandler(this.mPlayer_IsPlayingChanged);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{ 
				// The timer is stopped first so that no tick runs against a player during
				// teardown.
				checkPlayPositionTimer.Enabled = false;
				if (gpreview != null)
					gpreview.PlayStateChanged -= new System.EventHandler(this.mPlayer_IsPlayingChanged);
				
				if (mPlayer != null)
				{
					mPlayer.PlayStateChanged -= new System.EventHandler(this.mPlayer_IsPlayingChanged);
					mPlayer.Stop();
					mPlayer.Visible = false;
					mPlayer.Owner = null;
					mPlayer.Dispose();
					mPlayer = null;
				}
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.playButton = new BitmapButton();
			this.stopButton = new BitmapButton();
			this.positionTracker = new GTracker();
			this.checkPlayPositionTimer = new System.Windows.Forms.Timer(this.components);
			this.soundButton = new BitmapButton();
			this.timeLabel = new System.Windows.Forms.Label();
			this.buttonPanel = new UIBaseControl();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// playButton
			// 
			this.playButton.Anchor = AnchorStyles.Top;
			this.playButton.BackColor = System.Drawing.Color.Transparent;
			this.playButton.CapInset = 2;
			this.playButton.ForceDown = false;
			this.playButton.Location = new System.Drawing.Point(59, 3);
			this.playButton.Name = "playButton";
			this.playButton.PictureID = "ButtonsMP_Play.png";
			this.playButton.Size = new System.Drawing.Size(31, 28);
			this.playButton.TabIndex = 1;
			this.playButton.Text = "bitmapButton1";
			this.playButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.playButton.Click += new System.EventHandler(this.playButton_Click);
			// 
			// stopButton
			// 
			this.stopButton.Anchor = AnchorStyles.Top;
			this.stopButton.BackColor = System.Drawing.Color.Transparent;
			this.stopButton.CapInset = 2;
			this.stopButton.ForceDown = false;
			this.stopButton.Location = new System.Drawing.Point(90, 3);
			this.stopButton.Name = "stopButton";
			this.stopButton.PictureID = "ButtonsMP_Stop.png";
			this.stopButton.Size = new System.Drawing.Size(27, 28);
			this.stopButton.TabIndex = 2;
			this.stopButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
			// 
			// positionTracker
			// 
			this.positionTracker.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.positionTracker.BackColor = System.Drawing.Color.Transparent;
			this.positionTracker.InPos = 0;
			this.positionTracker.KeysLocal = false;
			this.positionTracker.Location = new System.Drawing.Point(0, 192);
			this.positionTracker.Maximum = 1000;
			this.positionTracker.Name = "positionTracker";
			this.positionTracker.OutPos = 100;
			this.positionTracker.Size = new System.Drawing.Size(200, 28);
			this.positionTracker.TabIndex = 0;
			this.positionTracker.Text = "";
			this.positionTracker.OnEndMarkOut += new EventHandler(this.OnEndMarkInOut);
			this.positionTracker.OnMarkOutChanged += new GTracker.OnValueChangedDelegate(this.OnOutMarkChanged);
			this.positionTracker.OnEndMarkIn += new EventHandler(this.OnEndMarkInOut);
			this.positionTracker.OnValueChanged += new GTracker.OnValueChangedDelegate(this.positionTracker_OnValueChanged);
			this.positionTracker.OnStartMarkIn += new EventHandler(this.OnStartMarkInOut);
			this.positionTracker.OnStartMarkOut += new EventHandler(this.OnStartMarkInOut);
			this.positionTracker.OnGetTipText += new GTracker.OnGetTipTextDelegate(this.OnGetTrackerTipText);
			this.positionTracker.OnEndTrack += new EventHandler(this.OnEndThumbTrack);
			this.positionTracker.OnMarkInChanged += new GTracker.OnValueChangedDelegate(this.OnInMarkChanged);
			this.positionTracker.OnStartTrack += new EventHandler(this.OnStartThumbTrack);
			// 
			// checkPlayPositionTimer
			// 
			this.checkPlayPositionTimer.Enabled = true;
			this.checkPlayPositionTimer.Interval = 50;
			this.checkPlayPositionTimer.Tick += new System.EventHandler(this.checkPlayPositionTimer_Tick);
			// 
			// soundButton
			// 
			this.soundButton.Anchor = AnchorStyles.Top;
			this.soundButton.BackColor = System.Drawing.Color.Transparent;
			this.soundButton.CapInset = 2;
			this.soundButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.soundButton.ForceDown = false;
			this.soundButton.Location = new System.Drawing.Point(117, 3);
			this.soundButton.Name = "soundButton";
			this.soundButton.PictureID = "ButtonsMP_SoundOff.png";
			this.soundButton.Size = new System.Drawing.Size(27, 28);
			this.soundButton.TabIndex = 23;
			this.soundButton.Text = "Stop";
			this.soundButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.soundButton.Click += new System.EventHandler(this.soundButton_Click);
			// 
			// timeLabel
			// 
			this.timeLabel.Anchor = AnchorStyles.Top;
			this.timeLabel.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.timeLabel.Location = new System.Drawing.Point(144, 4);
			this.timeLabel.Name = "timeLabel";
			this.timeLabel.Size = new System.Drawing.Size(54, 27);
			this.timeLabel.TabIndex = 25;
			// 
			// buttonPanel
			// 
			this.buttonPanel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.buttonPanel.BackColor = System.Drawing.Color.Transparent;
			this.buttonPanel.Controls.Add(this.playButton);
			this.buttonPanel.Controls.Add(this.timeLabel);
			this.buttonPanel.Controls.Add(this.stopButton);
			this.buttonPanel.Controls.Add(this.soundButton);			
			this.buttonPanel.Location = new System.Drawing.Point(0, 221);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(200, 34);
			this.buttonPanel.TabIndex = 26;
			this.buttonPanel.Text = "";
			// 
			// GSimpleVideoControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.buttonPanel);
			this.Controls.Add(this.positionTracker);
			this.Name = "GSimpleVideoControl";
			this.Size = new System.Drawing.Size(200, 255);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public void DebugPlayVideo()
		{
			mPlayer.Play();
		}

		

		private void playButton_Click(object sender, System.EventArgs e)
		{
			if(this.TopLevelControl is BriraRex.Forms.GSmartTip)
			{
				(this.TopLevelControl as BriraRex.Forms.GSmartTip).ConvertToFloater();
			}
			if(AnyPlayer != null)
			{
				if(AnyPlayer.IsPlaying)
				{
					// If PlayStateChanged is raised from within Pause, the handler sees the flag
					// and leaves the position alone.
					mIsPausing = true;
					AnyPlayer.Pause();
					mIsPausing = false;
				}
				else
				{
					// With the marks shown, playback stops at Out, or runs to the end when already
					// past Out. For example, Out 8000 ms gives 8.0 s, and a position of 9.5 s sets
					// StopPosition to Duration.
					if(ShowInOut)
					{
						double outInPos = positionTracker.OutPos / 1000.0d;
						if(AnyPlayer.Position > outInPos)
							AnyPlayer.StopPosition = AnyPlayer.Duration;
						else
							AnyPlayer.StopPosition = outInPos;
					}

					AnyPlayer.Play();
				}
			}
		}

		private void Stop()
		{
			if(this.TopLevelControl is BriraRex.Forms.GSmartTip)
			{
				(this.TopLevelControl as BriraRex.Forms.GSmartTip).ConvertToFloater();
			}
			if(AnyPlayer != null)
			{
				AnyPlayer.Stop();
				// Rewinds to the In mark, converted from milliseconds to seconds, rather than to
				// zero.
				AnyPlayer.Position = positionTracker.InPos / 1000.0d;
				
			}
		}

		/// <summary>
		/// Takes milliseconds and pauses first; the seek itself is left to
		/// positionTracker_OnValueChanged.
		/// </summary>
		public void SetPosition(int ms)
		{
			if(AnyPlayer.IsPlaying)
				AnyPlayer.Pause();

			positionTracker.Value = ms;
		}

		private void stopButton_Click(object sender, System.EventArgs e)
		{
			Stop();
		}

		private void mPlayer_IsPlayingChanged(object sender, System.EventArgs e)
		{
			SetPlayButton(AnyPlayer.IsPlaying);
			// A stop or a natural end rewinds to In; a pause from the play button keeps the
			// position.
			if(!AnyPlayer.IsPlaying && !mIsPausing)
			{
				AnyPlayer.Position = positionTracker.InPos / 1000.0d;
			}
		}

		public bool SoundStatus
		{
			get{return mSoundStatus;}
			set
			{
				mSoundStatus = value;
				if(AnyPlayer != null)
				{
					AnyPlayer.Mute = !mSoundStatus;
				}
				if(soundButton != null)
				{
					// The picture is the reverse of the state: SoundOff while sound is on.
					soundButton.PictureID = value ? "ButtonsMP_SoundOff.png" : "ButtonsMP_SoundOn.png"; 
				}
			}
		}
		protected void SetPlayButton(bool playing)
		{
			if(playing)
				playButton.PictureID = "ButtonsMP_Pause.png";
			else
				playButton.PictureID = "ButtonsMP_Play.png";
		}

		

		private void checkPlayPositionTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// Nothing is updated while the window is hidden. The whole body sits in a try, so
				// an exception from a player is dropped and the next tick tries again.
				if(!Win32NameSpace.W32.IsWindowVisible(this.Handle))
					return;

				if(AnyPlayer == null)
					return;

				if(this.IsDisposed)
					return;

				if(gpreview!=null)
				{
					// Maps the preview position onto 0..Maximum; for example, 30 of 120 with
					// Maximum 1000 gives 250. For the internal player, seconds become milliseconds
					// directly.
					positionTracker.SetValue((int)(((float)gpreview.Position/(float)gpreview.Duration)*positionTracker.Maximum));
				}
				else if(mPlayer!= null)
					positionTracker.SetValue((int)(mPlayer.Position * 1000));
				
				TimeSpan current = TimeSpan.FromMilliseconds(AnyPlayer.Position * 1000);
				string currentFormatted = FormatTimeSpan(current,0);
					
				if(tracking)
				{
					TimeSpan duration = TimeSpan.FromMilliseconds(AnyPlayer.Duration * 1000);
					string durFormatted = FormatTimeSpan(duration,0);

					timeLabel.Text = currentFormatted + "\n" + durFormatted;
				}
				else
				{
					timeLabel.Text = currentFormatted;
				}

			}
			catch(System.Exception)
			{}
		}

		/// <summary>
		/// Splits TimeSpan.ToString ("hh:mm:ss[.fffffff]") at the colons and keeps two seconds
		/// digits plus up to `fractions` fraction digits. For example, 00:01:05.4321000 with 2
		/// gives "00:01:05.43", and with 0 gives "00:01:05".
		/// </summary>
		protected string FormatTimeSpan(TimeSpan ts, int fractions)
		{
			string ts_local = ts.ToString();
			string[] bits = ts_local.Split(':');
			string secs = bits[2].Substring(0,2);
			string secs_fraction = string.Empty;
			if(fractions > 0)
			{
				if(bits[2].Length > 2)
				{
					string secondFractions = bits[2].Substring(3);
					if(secondFractions != null && secondFractions.Length> 0)
						secs_fraction = "."+secondFractions.Substring(0,Math.Min(fractions,secondFractions.Length));
				}
			}
			return bits[0] + ":" + bits[1] + ":" + secs + secs_fraction;
		}



		

		private void positionTracker_OnValueChanged(int val)
		{
			if(this.TopLevelControl is BriraRex.Forms.GSmartTip)
			{
				(this.TopLevelControl as BriraRex.Forms.GSmartTip).ConvertToFloater();
			}
			// Any seek resets StopPosition to Duration, which clears an Out stop set when Play was
			// pressed.
			AnyPlayer.StopPosition = AnyPlayer.Duration;

			if(gpreview!=null)
			{
				// Inverse of the timer mapping, read from Value: with a duration of 120, Maximum
				// 1000 and Value 250, the position becomes 30.
				gpreview.Position = gpreview.Duration / positionTracker.Maximum * positionTracker.Value;
				return;
			}
			else if(mPlayer!= null)
			{
				double ts = val / 1000.0d;
				mPlayer.Position = ts;
			}
		}



		/// <summary>
		/// Left empty because OnPaint fills everything but the video rectangle, so the background
		/// is not painted over the hosted player.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.BackColor == System.Drawing.Color.Transparent)
			{
				base.OnPaintBackground (e);
			}
			else
			{
				using (SolidBrush brush = new SolidBrush(this.BackColor))
				using (Region region = new Region(e.Graphics.VisibleClipBounds))
				{
					region.Exclude(GetVideoDestination());
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
					// SourceCopy writes the brush colour as it is instead of blending it with what
					// lies beneath.
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					e.Graphics.FillRegion(brush, region);
					// SourceOver again: a transparent child's fill, painted after this, would wipe the background colour (see ProfileImageProvider).
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				}
			}
		}

		public void FormMoved()
		{
			// When paused or stopped, the player's own Position is assigned back to it, which
			// seeks again to the current frame after the form moves.
			if(AnyPlayer!= null && !AnyPlayer.IsPlaying) 
				AnyPlayer.Position = AnyPlayer.Position;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			DoLayout();
		}

		public ISlideShowPreview AnyPlayer
		{
			get
			{
				if(gpreview!=null)
					return gpreview;
				return mPlayer;
			}
		}

		protected void DoLayout()
		{
			// Nothing is laid out before the handle exists; SetClip can call this earlier.
			if(!Created) return;

			Rectangle videoBounds = GetVideoDestination();

			ISlideShowPreview ssp = AnyPlayer;

			if(ssp!=null)
			{
				ssp.SetBounds(videoBounds);
			}

			// When too small or without a player, the slider and buttons are hidden, while a
			// player still gets the video rectangle above.
			if (IsSmall() || ssp == null)
			{
				positionTracker.Visible = buttonPanel.Visible = false;
				return;
			}

			positionTracker.Bounds = new Rectangle(videoBounds.Left, videoBounds.Bottom+4, 
				videoBounds.Width, positionTracker.Height);
			buttonPanel.Bounds = new Rectangle(0, positionTracker.Bottom, ClientRectangle.Width, buttonPanel.Height);
			positionTracker.Visible = buttonPanel.Visible = true;
		}
		
		protected Rectangle GetVideoDestination()
		{
			if(gpreview!=null || clip!=null)
			{
				// 70 px below the video are kept for the slider and button row, except when small.
				Rectangle videoArea = new Rectangle(0, 0, ClientRectangle.Width, ClientRectangle.Height - (IsSmall() ? 0 : 70));

				if(mediaSize!= Size.Empty)
				{
					// The media is fitted to the area with its aspect ratio kept, centred
					// horizontally in the client and vertically in the video area, and made 1 px
					// smaller.
					Point p = ImageUtility.GetThumbSizeAR(mediaSize.Width, mediaSize.Height, videoArea.Width, videoArea.Height, true);
					Rectangle rctVideo = new Rectangle(ClientRectangle.Width/2 - p.X/2, videoArea.Height/2 - p.Y/2, p.X-1, p.Y-1); 
					return rctVideo;
				}
				else 
				{
					// With no known size, a 200x20 strip is centred instead. With neither clip nor
					// preview, the whole client area is used.
					int width = 200;
					int height = 20;
					Rectangle r = new Rectangle(ClientRectangle.Width/2 - width/2, videoArea.Height/2 - height/2, width - 1, height - 1);
					return r;
				}
			}
			return ClientRectangle;
		}

		protected bool IsSmall()
		{
			if(mediaSize.IsEmpty)
			{
				// The thresholds depend on whether a media size is known; for example, 180x200
				// counts as small only when a size is known, since 180 < 191.
				if (ClientRectangle.Width < 100 || ClientRectangle.Height < 80)
				{
					return true;
				}
			}
			else
			{
				if (ClientRectangle.Width < 191 || ClientRectangle.Height < 150)
				{
					return true;
				}

			}
			return false;
		}

		private void soundButton_Click(object sender, System.EventArgs e)
		{
			SoundStatus = !SoundStatus;
		}

		private void OnStartThumbTrack(object sender, EventArgs e)
		{
			tracking = true;
			trackStatus = AnyPlayer.IsPlaying;
			if(AnyPlayer.IsPlaying)
				AnyPlayer.Pause();
			BriraRex.Forms.GSmartTip.ConvertToFloat(this);
		}

		private void OnEndThumbTrack(object sender, EventArgs e)
		{
			tracking = false;
			if(trackStatus)
				AnyPlayer.Play();
			BriraRex.Forms.GSmartTip.ConvertToFloat(this);
		}

		private void positionTracker_OnMarkInChanged(int val)
		{
			if(clip != null)
			{
				clip.StartTime = positionTracker.InPos / 1000.0d;
				clip.EndTime = positionTracker.OutPos / 1000.0d;
			}
		}

		private void positionTracker_OnMarkOutChanged(int val)
		{
			if(clip != null)
			{
				clip.StartTime = positionTracker.InPos / 1000.0d;
				clip.EndTime = positionTracker.OutPos / 1000.0d;
			}
		}

		private void OnStartMarkInOut(object sender, EventArgs e)
		{
			// This uses whichever player is active, the external preview or the internal one.
			trackStatus = AnyPlayer.IsPlaying;
			if(AnyPlayer.IsPlaying)
				AnyPlayer.Pause();
		}

		private void OnEndMarkInOut(object sender, EventArgs e)
		{
			// The clip is told once, when a mark drag ends, not on every intermediate change.
			if(clip != null)
				clip.MarkInOutChanged();

			BriraRex.Forms.GSmartTip.ConvertToFloat(this);
		}

		private void clip_OnMediaChanged(GroovieMediaClip clip)
		{
			// Clip seconds become tracker milliseconds, for example 2.5 to 2500. Each value is
			// compared first so that unchanged marks are not set again.
			int startTime = (int) (clip.StartTime * 1000.0d);
			int endTime = (int) (clip.EndTime * 1000.0d);
			if(positionTracker.InPos != startTime)
				positionTracker.SetInPos(startTime);
			if( positionTracker.OutPos != endTime)
				positionTracker.OutPos = endTime;
		}
		private string OnGetTrackerTipText()
		{
			return null;
		}

		/// <summary>
		/// Moving Out seeks the internal player to the mark so the frame there shows; an external
		/// preview is not moved.
		/// </summary>
		private void OnOutMarkChanged(int val)
		{
			if(mPlayer != null)
				mPlayer.Position = positionTracker.OutPos / 1000.0d;
		}

		/// <summary>
		/// Moving In likewise seeks the internal player to the In mark.
		/// </summary>
		private void OnInMarkChanged(int val)
		{
			if(mPlayer != null)
				mPlayer.Position = positionTracker.InPos / 1000.0d;
		}
	}
}
