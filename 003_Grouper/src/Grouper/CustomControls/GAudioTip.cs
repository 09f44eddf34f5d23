/*
 * Shows a pop-up panel for one audio clip, with a preview player, a volume slider and a link that
 * removes the soundtrack. The second constructor loads the clip into the player and sets the
 * slider from the clip's volume percent. Each slider move writes the volume to the clip at once
 * and restarts a 500 ms timer, so the editor rebuilds its preview only after the slider has
 * rested. The remove link asks the editor to drop the soundtrack and then closes the tip.
 */
#region Using

using System;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Forms;
using Grouper.GroovieLib;

#endregion

namespace Grouper.CustomControls
{
    /// <summary>
    ///   Pop-up tip for an audio clip: preview, volume level and soundtrack removal.
    /// </summary>
    public class GAudioTip : UIBaseControl
    {
        #region Declarations

        private SlideShowManager mSlideShowManager;

        private GVideoEditor mVideoEditor;
        private GSimpleVideoControl vc;
        private TextRegion removeVideo;
        private SliderControl sliderControl1;
        private System.Windows.Forms.Timer ergoTimer;
        private TextRegion textRegion1;
        private System.ComponentModel.IContainer components;

        public GSimpleVideoControl GSV
        {
            get { return vc; }
        }

        protected GroovieMediaClip mClip;

        #endregion

        #region Initialization

        public GAudioTip()
        {
            BriraRex.Core.App.FixFPU();
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, because InitializeComponent creates vc
        /// and sliderControl1, which are used below.
        /// </summary>
        public GAudioTip(GVideoEditor videoEditor, SlideShowManager slideShowManager, GroovieMediaClip clip):this()
        {
            mVideoEditor = videoEditor;
            mSlideShowManager = slideShowManager;
            this.mClip = clip;
            vc.SetClip(mClip);
            this.Text = System.IO.Path.GetFileName(mClip.Filename);

            // Maps percent to the slider's 0–1 range: a VolumePercent of 80 gives 0.8, computed in
            // double and then narrowed to float.
            sliderControl1.SliderValue = (float)(mClip.VolumePercent / 100.0 ) ;
        }

        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.vc = new GSimpleVideoControl();
            this.removeVideo = new TextRegion();
            this.sliderControl1 = new SliderControl();
            this.ergoTimer = new System.Windows.Forms.Timer(this.components);
            this.textRegion1 = new TextRegion();
            this.SuspendLayout();
            // 
            // vc
            // 
            this.vc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vc.BackColor = System.Drawing.Color.Transparent;
            this.vc.LocalPath = null;
            this.vc.Location = new System.Drawing.Point(0, 0);
            this.vc.Name = "vc";
            this.vc.ShowInOut = false;
            this.vc.Size = new System.Drawing.Size(309, 103);
            this.vc.SoundStatus = true;
            this.vc.TabIndex = 0;
            this.vc.Text = "";
            // 
            // removeVideo
            // 
            this.removeVideo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.removeVideo.BackColor = System.Drawing.Color.Transparent;
            this.removeVideo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.removeVideo.HAlign = System.Drawing.StringAlignment.Near;
            this.removeVideo.HoverFont = null;
            this.removeVideo.ImageBorder = 2;
            this.removeVideo.ImageSize = new System.Drawing.Size(0, 0);
            this.removeVideo.Location = new System.Drawing.Point(5, 151);
            this.removeVideo.Name = "removeVideo";
            this.removeVideo.Size = new System.Drawing.Size(146, 17);
            this.removeVideo.StringTrimming = System.Drawing.StringTrimming.None;
            this.removeVideo.TabIndex = 4;
            this.removeVideo.Text = "Remove Sound Track";
            this.removeVideo.TextColorDisabled = System.Drawing.Color.FromArgb(28, 49, 92);
            this.removeVideo.TextColorHover = System.Drawing.Color.Red;
            this.removeVideo.VAlign = System.Drawing.StringAlignment.Near;
            this.removeVideo.Click += new System.EventHandler(this.OnRemoveSoundTrack);
            // 
            // sliderControl1
            // 
            this.sliderControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.sliderControl1.BackColor = System.Drawing.Color.Transparent;
            this.sliderControl1.Location = new System.Drawing.Point(100, 124);
            this.sliderControl1.Name = "sliderControl1";
            this.sliderControl1.Size = new System.Drawing.Size(123, 14);
            this.sliderControl1.SliderValue = 0.8F;
            this.sliderControl1.TabIndex = 5;
            this.sliderControl1.Text = "audioSliderControl";
            this.sliderControl1.ValueChanged += new Grouper.CustomControls.SliderControl.OnValueChanged(this.sliderControl1_ValueChanged);
            // 
            // ergoTimer
            // 
            this.ergoTimer.Interval = 500;
            this.ergoTimer.Tick += new System.EventHandler(this.ergoTimer_Tick);
            // 
            // textRegion1
            // 
            this.textRegion1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.Location = new System.Drawing.Point(5, 124);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(80, 17);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 7;
            this.textRegion1.Text = "Audio Level:";
            this.textRegion1.TextColorDisabled = System.Drawing.Color.LightGray;
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // GAudioTip
            // 
            this.BackColor = System.Drawing.Color.FromArgb(255, 224, 182);
            this.Controls.Add(this.textRegion1);
            this.Controls.Add(this.sliderControl1);
            this.Controls.Add(this.removeVideo);
            this.Controls.Add(this.vc);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "GAudioTip";
            this.Size = new System.Drawing.Size(309, 178);
            this.ResumeLayout(false);

        }
        #endregion

        #region Events

        private void OnRemoveSoundTrack(object sender, EventArgs e)
        {
            mVideoEditor.RemoveSoundtrack();
            GSmartTip.CloseSmartTip(this);
        }



        private void sliderControl1_ValueChanged(float v)
        {
            // The cast truncates rather than rounds, so a slider value of 0.807 stores 80.
            mClip.VolumePercent = (int)(v * 100);
            // Turning the timer off and on again restarts its 500 ms countdown, so a burst of
            // slider changes leads to a single preview.
            ergoTimer.Enabled = false;
            ergoTimer.Enabled = true;
        }


        private void ergoTimer_Tick(object sender, EventArgs e)
        {
            // Stops the timer first, so each pause of the slider produces exactly one preview
            // rebuild.
            ergoTimer.Enabled = false;

            mVideoEditor.CreatePreview();
        }


        #endregion
    }
}
