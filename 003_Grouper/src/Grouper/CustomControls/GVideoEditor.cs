/*
 * Runs the slide-show editor window. The user adds photos, videos and a soundtrack, picks a speed
 * and an effect style, reorders clips on a timeline and previews the result, then renders it to a
 * .wmv file that can be shared. A SlideShowManager owns the clip list and the preview: the form's
 * handlers change it and then call CreatePreview to rebuild. The manager's OnMediaInserted event
 * and the timeline's drag events keep the timeline control and the clip list in step. A static
 * reference records the open instance until closing goes through, and closing, session end and the
 * application's close check all consult the manager's IsDirty flag before discarding work.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using BriraRex;
using BriraRex.Forms;
using BriraRex.Core;
using Grouper.Sharing;
using Grouper.Sharing.Utils;
using Grouper.GroovieLib;

using Shell32;
using IWshRuntimeLibrary;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GVideoEditor.
	/// </summary>
	public class GVideoEditor : Grouper.CustomControls.GDialog
	{
		/// <summary>
		/// The open editor, if any: set in the constructor and cleared in OnClosing once the close
		/// is not cancelled, so Running and ActivateMe see at most the most recently constructed
		/// instance.
		/// </summary>
		static GVideoEditor _running = null;

		public static bool Running
		{ get { return _running != null; } }

		public static void ActivateMe()
		{
			if (_running != null)
				_running.Activate();
		}

		/// <summary>
		/// Screen rectangle the window animates from when loading and back to when closing;
		/// Rectangle.Empty (the parameterless constructor's value) turns both animations off.
		/// </summary>
		Rectangle _r;

		public GVideoEditor( Rectangle r ) : this()
		{
			_r = r;
		}

		const string sTempSubdirName = "GrouperVideo";
		GroovieLib.SlideShowManager mSlideShowManager;

		private GScroll timelineScrollBar;
		private BitmapPanel bitmapPanel1;
		private BitmapPanel bitmapPanel2;
		private BitmapPanel bitmapPanel3;
		private BitmapButton shareButton;
		private TextRegion textRegion2;
		private GCheckBox gKBEffectsCheckBox;
		private BitmapButton addPhotoButton;
		private BitmapButton addVideoButton;
		private BitmapButton createButton;
		private BitmapButton chooseSoundtrackButton;
		private TextRegion textRegion5;
		private GRadioButton gSlowRadio;
		private GRadioButton gMediumRadio;
		private GRadioButton gFastRadio;
		private GrouperBox grouperBox1;
		private GrouperBox grouperBox2;
		private TextRegion textRegion1;
		private GText AudioFilenameTextBox;
		private TextRegion textRegion9;
		private GrouperBox grouperBox3;
		private GTimeLine timeLine;
		private System.ComponentModel.IContainer components;
		private TextRegion textRegion3;
		private GSimpleVideoControl previewControl;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

		/// <summary>
		/// Fields read by handlers are set before InitializeComponent, because designer property
		/// assignments can raise events on this form.
		/// </summary>
		public GVideoEditor()
		{
			mInhibitTrackerUpdate = false;
			soundStatus = true;
			_r = Rectangle.Empty;
			sessionEnding = false;

			_running = this;

			App.FixFPU();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The timeline needs its scroll bar and a back reference to this editor before any
			// items are inserted into it.
			timeLine.HScrollBar = timelineScrollBar;
			timeLine.editor = this;

			// The manager starts with the "medium" style id and draws its preview into
			// previewControl; every later edit goes through this one instance.
			mSlideShowManager = new Grouper.GroovieLib.SlideShowManager("medium", previewControl);

			previewControl.SetPlayer(mSlideShowManager.Preview, new Size(320, 240));
			// Media the manager inserts is mirrored into the timeline by this handler, and the
			// drag handlers below push timeline edits back into the manager.
			mSlideShowManager.OnMediaInserted += new Grouper.GroovieLib.SlideShowManager.OnMediaInsertedDelegate(mSlideShowManager_OnMediaInserted);
			timeLine.OnDragRemove += new Grouper.CustomControls.GTimeLine.DragRemoveRangeDelegate(timeLine_OnDragRemove);
			timeLine.OnDragInsert += new Grouper.CustomControls.GTimeLine.DragInsertRangeDelegate(timeLine_OnDragInsert);
			timeLine.OnDragInsertExistingItems += new Grouper.CustomControls.GTimeLine.DragInsertExistingRangeDelegate(timeLine_OnDragInsertExistingItems);
	
			// Centres the form in the primary working area using only its width and height. For
			// example, a 700x600 form on a 1280x1024 working area is placed at (290, 212).
			Rectangle r = Screen.PrimaryScreen.WorkingArea;
			this.Location = new Point( r.Width / 2 - this.Width/2, r.Height / 2 - this.Height / 2);

			this.Icon = (Icon) Resources.Manager.GetIcon("AppGroovie.ico");
			NCM.IconImage = Resources.Manager.GetBitmap("AppGroovie.png");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The manager is disposed only on the explicit dispose path and the field is nulled,
			// so code that can still run afterwards (OnClosing, OnCanClose) checks it for null
			// first.
			if( disposing )
			{
				mSlideShowManager.Dispose();
				mSlideShowManager = null;

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.addPhotoButton = new Grouper.CustomControls.BitmapButton();
			this.addVideoButton = new Grouper.CustomControls.BitmapButton();
			this.createButton = new Grouper.CustomControls.BitmapButton();
			this.chooseSoundtrackButton = new Grouper.CustomControls.BitmapButton();
			this.shareButton = new Grouper.CustomControls.BitmapButton();
			this.textRegion5 = new Grouper.CustomControls.TextRegion();
			this.gSlowRadio = new Grouper.CustomControls.GRadioButton();
			this.gMediumRadio = new Grouper.CustomControls.GRadioButton();
			this.gFastRadio = new Grouper.CustomControls.GRadioButton();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.previewControl = new Grouper.CustomControls.GSimpleVideoControl();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.textRegion3 = new Grouper.CustomControls.TextRegion();
			this.gKBEffectsCheckBox = new Grouper.CustomControls.GCheckBox();
			this.bitmapPanel3 = new Grouper.CustomControls.BitmapPanel();
			this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.textRegion9 = new Grouper.CustomControls.TextRegion();
			this.AudioFilenameTextBox = new Grouper.CustomControls.GText();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.grouperBox3 = new Grouper.CustomControls.GrouperBox();
			this.timeLine = new Grouper.CustomControls.GTimeLine();
			this.textRegion2 = new Grouper.CustomControls.TextRegion();
			this.timelineScrollBar = new GScroll();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.grouperBox1.SuspendLayout();
			this.grouperBox2.SuspendLayout();
			this.grouperBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// addPhotoButton
			// 
			this.addPhotoButton.BackColor = System.Drawing.Color.Transparent;
			this.addPhotoButton.CapInset = 2;
			this.addPhotoButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.addPhotoButton.ForceDown = false;
			this.addPhotoButton.Location = new System.Drawing.Point(152, 60);
			this.addPhotoButton.Name = "addPhotoButton";
			this.addPhotoButton.Size = new System.Drawing.Size(97, 28);
			this.addPhotoButton.TabIndex = 1;
			this.addPhotoButton.Text = "Add &Photos...";
			this.addPhotoButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.addPhotoButton.TooltipText = "Select pictures from your computer to add to the Groovie";
			this.addPhotoButton.Click += new System.EventHandler(this.addPhotoButton_Click);
			// 
			// addVideoButton
			// 
			this.addVideoButton.BackColor = System.Drawing.Color.Transparent;
			this.addVideoButton.CapInset = 2;
			this.addVideoButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.addVideoButton.ForceDown = false;
			this.addVideoButton.Location = new System.Drawing.Point(39, 60);
			this.addVideoButton.Name = "addVideoButton";
			this.addVideoButton.Size = new System.Drawing.Size(97, 28);
			this.addVideoButton.TabIndex = 0;
			this.addVideoButton.Text = "Add &Videos...";
			this.addVideoButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.addVideoButton.TooltipText = "Select videos from your computer to add to the Groovie";
			this.addVideoButton.Click += new System.EventHandler(this.addVideoButton_Click);
			// 
			// createButton
			// 
			this.createButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.createButton.BackColor = System.Drawing.Color.Transparent;
			this.createButton.CapInset = 2;
			this.createButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.createButton.ForceDown = false;
			this.createButton.Location = new System.Drawing.Point(582, 546);
			this.createButton.Name = "createButton";
			this.createButton.Size = new System.Drawing.Size(88, 31);
			this.createButton.TabIndex = 4;
			this.createButton.Text = "&Create";
			this.createButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.createButton.Click += new System.EventHandler(this.createButton_Click);
			// 
			// chooseSoundtrackButton
			// 
			this.chooseSoundtrackButton.BackColor = System.Drawing.Color.Transparent;
			this.chooseSoundtrackButton.CapInset = 2;
			this.chooseSoundtrackButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.chooseSoundtrackButton.ForceDown = false;
			this.chooseSoundtrackButton.Location = new System.Drawing.Point(196, 148);
			this.chooseSoundtrackButton.Name = "chooseSoundtrackButton";
			this.chooseSoundtrackButton.Size = new System.Drawing.Size(76, 25);
			this.chooseSoundtrackButton.TabIndex = 2;
			this.chooseSoundtrackButton.Text = "&Browse...";
			this.chooseSoundtrackButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.chooseSoundtrackButton.TooltipText = "Select a sound track for your Groovie";
			this.chooseSoundtrackButton.Click += new System.EventHandler(this.chooseSoundtrackButton_Click);
			// 
			// shareButton
			// 
			this.shareButton.BackColor = System.Drawing.Color.Transparent;
			this.shareButton.CapInset = 2;
			this.shareButton.ForceDown = false;
			this.shareButton.Location = new System.Drawing.Point(0, 0);
			this.shareButton.Name = "shareButton";
			this.shareButton.TabIndex = 0;
			this.shareButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// textRegion5
			// 
			this.textRegion5.BackColor = System.Drawing.Color.Transparent;
			this.textRegion5.Enabled = false;
			this.textRegion5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion5.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion5.HoverFont = null;
			this.textRegion5.ImageBorder = 2;
			this.textRegion5.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion5.Location = new System.Drawing.Point(41, 35);
			this.textRegion5.Name = "textRegion5";
			this.textRegion5.Size = new System.Drawing.Size(208, 17);
			this.textRegion5.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion5.TabIndex = 25;
			this.textRegion5.Text = "Add videos and/or photos";
			this.textRegion5.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion5.TextColorHover = System.Drawing.Color.White;
			// 
			// gSlowRadio
			// 
			this.gSlowRadio.BackColor = System.Drawing.Color.White;
			this.gSlowRadio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gSlowRadio.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.gSlowRadio.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.gSlowRadio.Location = new System.Drawing.Point(40, 298);
			this.gSlowRadio.Name = "gSlowRadio";
			this.gSlowRadio.Size = new System.Drawing.Size(66, 16);
			this.gSlowRadio.TabIndex = 4;
			this.gSlowRadio.Text = "Slow";
			this.gSlowRadio.CheckedChanged += new System.EventHandler(this.gStyleRadio_CheckedChanged);
			// 
			// gMediumRadio
			// 
			this.gMediumRadio.BackColor = System.Drawing.Color.White;
			this.gMediumRadio.Checked = true;
			this.gMediumRadio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gMediumRadio.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.gMediumRadio.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.gMediumRadio.Location = new System.Drawing.Point(113, 298);
			this.gMediumRadio.Name = "gMediumRadio";
			this.gMediumRadio.Size = new System.Drawing.Size(66, 16);
			this.gMediumRadio.TabIndex = 5;
			this.gMediumRadio.TabStop = true;
			this.gMediumRadio.Text = "Medium";
			this.gMediumRadio.CheckedChanged += new System.EventHandler(this.gStyleRadio_CheckedChanged);
			// 
			// gFastRadio
			// 
			this.gFastRadio.BackColor = System.Drawing.Color.White;
			this.gFastRadio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gFastRadio.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.gFastRadio.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.gFastRadio.Location = new System.Drawing.Point(193, 298);
			this.gFastRadio.Name = "gFastRadio";
			this.gFastRadio.Size = new System.Drawing.Size(66, 16);
			this.gFastRadio.TabIndex = 6;
			this.gFastRadio.Text = "Fast";
			this.gFastRadio.CheckedChanged += new System.EventHandler(this.gStyleRadio_CheckedChanged);
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grouperBox1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.grouperBox1.Controls.Add(this.previewControl);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(203)), ((System.Byte)(217)));
			this.grouperBox1.Location = new System.Drawing.Point(320, 16);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(352, 344);
			this.grouperBox1.TabIndex = 2;
			this.grouperBox1.Text = "Preview";
			// 
			// previewControl
			// 
			this.previewControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.previewControl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(203)), ((System.Byte)(217)));
			this.previewControl.LocalPath = null;
			this.previewControl.Location = new System.Drawing.Point(16, 25);
			this.previewControl.Name = "previewControl";
			this.previewControl.ShowInOut = false;
			this.previewControl.Size = new System.Drawing.Size(319, 313);
			this.previewControl.SoundStatus = true;
			this.previewControl.TabIndex = 0;
			this.previewControl.Text = "gSimpleVideoControl1";
			// 
			// grouperBox2
			// 
			this.grouperBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.textRegion3);
			this.grouperBox2.Controls.Add(this.gKBEffectsCheckBox);
			this.grouperBox2.Controls.Add(this.bitmapPanel3);
			this.grouperBox2.Controls.Add(this.bitmapPanel2);
			this.grouperBox2.Controls.Add(this.bitmapPanel1);
			this.grouperBox2.Controls.Add(this.textRegion9);
			this.grouperBox2.Controls.Add(this.AudioFilenameTextBox);
			this.grouperBox2.Controls.Add(this.textRegion1);
			this.grouperBox2.Controls.Add(this.textRegion5);
			this.grouperBox2.Controls.Add(this.addPhotoButton);
			this.grouperBox2.Controls.Add(this.addVideoButton);
			this.grouperBox2.Controls.Add(this.chooseSoundtrackButton);
			this.grouperBox2.Controls.Add(this.gFastRadio);
			this.grouperBox2.Controls.Add(this.gSlowRadio);
			this.grouperBox2.Controls.Add(this.gMediumRadio);
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.Location = new System.Drawing.Point(16, 16);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(288, 344);
			this.grouperBox2.TabIndex = 0;
			this.grouperBox2.Text = "Make Your Groovie";
			// 
			// textRegion3
			// 
			this.textRegion3.BackColor = System.Drawing.Color.Transparent;
			this.textRegion3.Enabled = false;
			this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion3.HoverFont = null;
			this.textRegion3.ImageBorder = 2;
			this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion3.Location = new System.Drawing.Point(41, 269);
			this.textRegion3.Name = "textRegion3";
			this.textRegion3.Size = new System.Drawing.Size(185, 17);
			this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion3.TabIndex = 32;
			this.textRegion3.Text = "Pick a speed for your Groovie";
			this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion3.TextColorHover = System.Drawing.Color.White;
			// 
			// gKBEffectsCheckBox
			// 
			this.gKBEffectsCheckBox.Checked = true;
			this.gKBEffectsCheckBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gKBEffectsCheckBox.Location = new System.Drawing.Point(42, 228);
			this.gKBEffectsCheckBox.Name = "gKBEffectsCheckBox";
			this.gKBEffectsCheckBox.Size = new System.Drawing.Size(234, 20);
			this.gKBEffectsCheckBox.TabIndex = 3;
			this.gKBEffectsCheckBox.Text = "Apply photo effects ( pan and zoom )";
			this.gKBEffectsCheckBox.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.gKBEffectsCheckBox.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
			this.gKBEffectsCheckBox.CheckChanged += new System.EventHandler(this.gKBEffectsCheckBox_CheckChanged);
			// 
			// bitmapPanel3
			// 
			this.bitmapPanel3.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel3.DisposeImage = true;
			this.bitmapPanel3.Enabled = false;
			this.bitmapPanel3.ImageMode = BitmapPanel.ImageModes.Centered;
			this.bitmapPanel3.Location = new System.Drawing.Point(11, 198);
			this.bitmapPanel3.Name = "bitmapPanel3";
			this.bitmapPanel3.PictureID = "Numbers03.png";
			this.bitmapPanel3.RedrawOnFocusChange = false;
			this.bitmapPanel3.Size = new System.Drawing.Size(24, 24);
			this.bitmapPanel3.TabIndex = 31;
			this.bitmapPanel3.Text = "";
			this.bitmapPanel3.Click += new System.EventHandler(this.bitmapPanel3_Click);
			// 
			// bitmapPanel2
			// 
			this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel2.DisposeImage = true;
			this.bitmapPanel2.Enabled = false;
			this.bitmapPanel2.ImageMode = BitmapPanel.ImageModes.Centered;
			this.bitmapPanel2.Location = new System.Drawing.Point(11, 121);
			this.bitmapPanel2.Name = "bitmapPanel2";
			this.bitmapPanel2.PictureID = "Numbers02.png";
			this.bitmapPanel2.RedrawOnFocusChange = false;
			this.bitmapPanel2.Size = new System.Drawing.Size(24, 24);
			this.bitmapPanel2.TabIndex = 30;
			this.bitmapPanel2.Text = "";
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.DisposeImage = true;
			this.bitmapPanel1.Enabled = false;
			this.bitmapPanel1.ImageMode = BitmapPanel.ImageModes.Centered;
			this.bitmapPanel1.Location = new System.Drawing.Point(11, 33);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "Numbers01.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(24, 24);
			this.bitmapPanel1.TabIndex = 29;
			this.bitmapPanel1.Text = "";
			this.bitmapPanel1.Click += new System.EventHandler(this.bitmapPanel1_Click);
			// 
			// textRegion9
			// 
			this.textRegion9.BackColor = System.Drawing.Color.Transparent;
			this.textRegion9.Enabled = false;
			this.textRegion9.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion9.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion9.HoverFont = null;
			this.textRegion9.ImageBorder = 2;
			this.textRegion9.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion9.Location = new System.Drawing.Point(41, 202);
			this.textRegion9.Name = "textRegion9";
			this.textRegion9.Size = new System.Drawing.Size(158, 17);
			this.textRegion9.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion9.TabIndex = 28;
			this.textRegion9.Text = "Select your Groovie style";
			this.textRegion9.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion9.TextColorHover = System.Drawing.Color.White;
			// 
			// AudioFilenameTextBox
			// 
			this.AudioFilenameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.AudioFilenameTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.AudioFilenameTextBox.EmptyText = "";
			this.AudioFilenameTextBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.AudioFilenameTextBox.Location = new System.Drawing.Point(38, 149);
			this.AudioFilenameTextBox.Name = "AudioFilenameTextBox";
			this.AudioFilenameTextBox.ReadOnly = true;
			this.AudioFilenameTextBox.Size = new System.Drawing.Size(153, 24);
			this.AudioFilenameTextBox.TabIndex = 2;
			this.AudioFilenameTextBox.TabStop = false;
			this.AudioFilenameTextBox.Text = "";
			this.AudioFilenameTextBox.MouseHover += new System.EventHandler(this.AudioFilenameTextBox_MouseHover);
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.ForwardFocus = true;
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(41, 124);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(208, 17);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 26;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "Choose a sound &track";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			// 
			// grouperBox3
			// 
			this.grouperBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grouperBox3.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox3.Controls.Add(this.timeLine);
			this.grouperBox3.Controls.Add(this.textRegion2);
			this.grouperBox3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox3.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(203)), ((System.Byte)(217)));
			this.grouperBox3.Location = new System.Drawing.Point(16, 368);
			this.grouperBox3.Name = "grouperBox3";
			this.grouperBox3.Size = new System.Drawing.Size(656, 152);
			this.grouperBox3.TabIndex = 1;
			this.grouperBox3.Text = "Timeline";
			// 
			// timeLine
			// 
			this.timeLine.AllowDrop = true;
			this.timeLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.timeLine.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(203)), ((System.Byte)(217)));
			this.timeLine.HScrollBar = null;
			this.timeLine.Location = new System.Drawing.Point(16, 41);
			this.timeLine.Name = "timeLine";
			this.timeLine.Size = new System.Drawing.Size(625, 96);
			this.timeLine.TabIndex = 1;
			this.timeLine.TabStop = false;
			this.timeLine.Text = "";
			// 
			// textRegion2
			// 
			this.textRegion2.BackColor = System.Drawing.Color.Transparent;
			this.textRegion2.Enabled = false;
			this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion2.HoverFont = null;
			this.textRegion2.ImageBorder = 2;
			this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion2.Location = new System.Drawing.Point(41, 18);
			this.textRegion2.Name = "textRegion2";
			this.textRegion2.Size = new System.Drawing.Size(208, 17);
			this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion2.TabIndex = 0;
			this.textRegion2.Text = "Drag and drop to re-order";
			this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion2.TextColorHover = System.Drawing.Color.White;
			// 
			// timelineScrollBar
			// 
			this.timelineScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.timelineScrollBar.LargeChange = 10;
			this.timelineScrollBar.Location = new System.Drawing.Point(14, 525);
			this.timelineScrollBar.Maximum = 100;
			this.timelineScrollBar.Minimum = 0;
			this.timelineScrollBar.Name = "timelineScrollBar";
			this.timelineScrollBar.Orient = Grouper.CustomControls.GScroll.Orientation.Horizontal;
			this.timelineScrollBar.Size = new System.Drawing.Size(659, 13);
			this.timelineScrollBar.SmallChange = 1;
			this.timelineScrollBar.TabIndex = 3;
			this.timelineScrollBar.TabStop = false;
			this.timelineScrollBar.Text = "";
			this.timelineScrollBar.Value = 0;
			this.timelineScrollBar.VisibleRange = 100;
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.Description = "Choose the folder to save the Groovie Batch to!";
			this.folderBrowserDialog.HelpRequest += new System.EventHandler(this.folderBrowserDialog_HelpRequest);
			// 
			// GVideoEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(690, 587);
			this.Controls.Add(this.timelineScrollBar);
			this.Controls.Add(this.grouperBox3);
			this.Controls.Add(this.grouperBox2);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.createButton);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimumSize = new System.Drawing.Size(702, 619);
			this.Name = "GVideoEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Groovie Creator";
			this.grouperBox1.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.grouperBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The base handler runs first so that another handler's cancel is honoured before the user
		/// is asked anything.
		/// </summary>
		protected override void OnClosing( CancelEventArgs e )
		{
			base.OnClosing(e);

			if ( e.Cancel )
				return;

			// With unsaved changes, answering No cancels the close and brings the editor back to
			// the front; a Yes answer, or a manager with nothing changed, lets the close go ahead.
			if (this.mSlideShowManager != null
				&& mSlideShowManager.IsDirty
				&& DialogResult.No == EWM.MessageBox(
				"If you close now you will lose changes you have made to your Groovie. \n\n" +
				"Are you sure you want to close?",
				"Closing Groovie",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question)
				)
			{
				e.Cancel = true;
				this.BringToFront();
				this.Activate();
				return;
			}

			// Only a close that goes through reaches this point, so the close animation, clearing
			// the running instance and unhooking the application events happen once, and only for
			// the real close.
			if (_r != Rectangle.Empty)
				UIUtility.Singleton.AnimateTo(this.Handle, _r );

			_running = null;

			if (App.AppInstance != null)
			{
				App.AppInstance.OnCanClose -= new App.CanCloseDelegate(this.OnCanClose);
				App.AppInstance.LocalUserLoginEvent -= new App.LocalUserLoginEventHandler(this.LocalUserLoginEvent);
			}
		}

		bool mInhibitTrackerUpdate;

		/// <summary>
		/// Speed settings stored in each speed radio button's Tag and copied into the manager's
		/// KBDuration and TransitionDuration when that button becomes checked.
		/// </summary>
		private struct KBParamTag
		{
			public KBParamTag(double kb, double trans)
			{
				fKBDuration = kb;
				fTransitionDuration = trans;
			}

			public double fKBDuration;
			public double fTransitionDuration;
		};

		private enum PreviewMode
		{
			Rendered = 0,
			Dynamic = 1,
			Neither = 2,
		}

		GroovieStyle mStyleMedium;
		GroovieStyle mStyleNone;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// stage records how far loading got; it is placed in the error dialog text, so a
			// failure reports, for example, "(7)" if setting the radio tags threw.
			int stage = 0;
			bool bError = false;
			Exception ex = null;

			try
			{
				stage = 1;
				if (App.AppInstance != null)
				{
					stage = 2;
					App.AppInstance.OnCanClose += new App.CanCloseDelegate(this.OnCanClose);
					App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(this.LocalUserLoginEvent);
				}


				stage = 3;

				try
				{
					int nGxML = 0;
					// A non-zero integer "gxml" value under this registry key enables the two
					// numbered panels whose Alt-clicks load and save .groovie files. A missing key
					// or value leaves them disabled, and any failure here, including a value that
					// is not an int, is ignored.
					RegistryKey taskbar = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Grouper");
					if (taskbar != null && taskbar.GetValue("gxml") != null)
						nGxML = (int)taskbar.GetValue("gxml");

					if (nGxML != 0)
					{
						bitmapPanel1.Enabled = true;
						bitmapPanel3.Enabled = true;
					}
				}
				catch (Exception )
				{
				}

				stage = 6;

				// Both styles are looked up before the effects check box is set, because its
				// handler passes one of them to SetStyle.
				this.mStyleMedium = mSlideShowManager.Styles.FindStyleById("medium");
				this.mStyleNone = mSlideShowManager.Styles.FindStyleById("none");

				stage = 7;

				// The tags must be in place before any radio fires CheckedChanged, because the
				// handler unboxes Tag as a KBParamTag.
				gSlowRadio.Tag = new KBParamTag(6.0, 1.0);
				gMediumRadio.Tag = new KBParamTag(4.0, 1.0);
				gFastRadio.Tag = new KBParamTag(3.0, 0.5);

				stage = 8;
				// The designer checks Medium before the CheckedChanged handler is attached, so
				// nothing fired then; turning it off and back on raises the event with the tag now
				// set, applying 4.0 and 1.0 to the manager and rebuilding the preview.
				gMediumRadio.Checked = false;
				gMediumRadio.Checked = true;

				stage = 9;
				gKBEffectsCheckBox.Checked = true;

				stage = 10;
				if (_r != Rectangle.Empty)
				{
					stage = 11;
					UIUtility.Singleton.AnimateFrom(this.Handle, _r);
				}

				stage = 12;
				if (this.timeLine != null)
				{
					stage = 13;
					this.timeLine.OnPreviewShouldSeekTo += new Grouper.CustomControls.GTimeLine.PreviewShouldSeekToDelegate(this.timeLine_OnPreviewShouldSeekTo);
					this.timeLine.OnNewTitleCloneRequested += new GTimeLine.NewTitleCloneRequested(timeLine_OnNewTitleCloneRequested);
				}

				stage = 14;
			}
			catch (Exception e1)
			{
				bError = true;
				ex = e1;
			}

			// The second phase runs only if the first finished. Its failures are shown but leave
			// the editor open; first-phase failures close it.
			if (bError == false)
			{
				try
				{
					stage = 16;
					string sAuthor = "Grouper User";
					if (App.AppInstance != null && App.AppInstance.CurrentUser != null)
						sAuthor = App.AppInstance.CurrentUser.Nickname;

					// Title and credits clips are built with the current user's nickname, or the
					// fixed default name when no user is available, and their images are written
					// to temporary paths.
					mSlideShowManager.CreateTitles(
						sAuthor,
						GroovieUtils.GetTempImagePath("Gslideshowtitle.jpg"),
						GroovieUtils.GetTempImagePath("Gslideshowcredits.jpg"));

					stage = 17;
					string title = this.mSlideShowManager.GetFirstTitleTextOrDefault();

					stage = 18;
					mSlideShowManager.Title = title;
					mSlideShowManager.Author = sAuthor;
					mSlideShowManager.Description = "Created with Grouper, www.slideshow-maker.example";

					stage = 19;

					string watermarkPath;
					stage = 20;
					watermarkPath = Grouper.GroovieLib.GroovieUtils.CreateTempBmpFromBitmapResource("VP_CreditsWatermark.bmp", true, "VP_CreditsWatermark.png");

					stage = 21;
					mSlideShowManager.WatermarkSource = watermarkPath;

					stage = 22;
					CreatePreview();

					stage = 23;
					// The setup above counts as editing, so the dirty and things-added flags are
					// cleared only afterwards; otherwise closing an untouched editor would prompt,
					// and Create would not warn that the Groovie is empty.
					mSlideShowManager.IsDirty = false;
					mSlideShowManager.ThingsAdded = false;

					stage = 24;
					mSlideShowManager.Preview.Position = 0;

					stage = 25;
				}
				catch (Exception exception)
				{
					GExceptionDialog.ShowDialog("display the Groovie (" + stage + ")", exception);
				}
			}

			if (bError)
			{
				// Clearing the dirty flag lets the Close call below pass OnClosing without a
				// discard prompt.
				if (mSlideShowManager != null)
					mSlideShowManager.IsDirty = false;

				this.Close();
				GExceptionDialog.ShowDialog("open the Groovie editor (" + stage + ")", ex);
			}
		}

		/// <summary>
		/// The first file decides which picker opens (an image file opens the photo picker,
		/// anything else the video picker) and which folder it starts in; the whole list is
		/// preselected. Both fields are reset afterwards so that later button clicks get the
		/// default folder and filter.
		/// </summary>
		public void ImportFiles(System.Collections.ArrayList files)
		{
			if (files == null || files.Count == 0)
				return;

			this.Activate();

			string sFile = files[0] as string;
			initialPath = System.IO.Path.GetDirectoryName(sFile);
			initialSelections = files;

			if (ThumbnailCreator.IsImageFile(sFile))
				addPhotoButton_Click(this, System.EventArgs.Empty);
			else
				addVideoButton_Click(this, System.EventArgs.Empty);

			initialSelections = null;
			initialPath = null;
		}

		public void addPhotoButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				using (GFilePicker picker = new GFilePicker())
				{
					picker.MultiSelect = true;
					picker.ShowLocal = picker.OpenDialog = true;
					picker.InitialSelections = initialSelections;

					// When files are being imported, the filter covers both pictures and video so
					// that preselections of either kind are visible.
					if (initialPath != null)
					{
						picker.SetFilter(GFilePicker.FilterTypes.PicturesAndVideo | GFilePicker.FilterTypes.AllFiles, GFilePicker.FilterTypes.PicturesAndVideo);
						picker.SetLocalPath(initialPath, true);
					}
					else
					{
						picker.SetFilter(GFilePicker.FilterTypes.Pictures | GFilePicker.FilterTypes.AllFiles, GFilePicker.FilterTypes.Pictures);
						picker.LocalPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
					}

					picker.ActionText = "&Add";

					if (picker.ShowDialog(this) == DialogResult.OK)
					{

						this.Activate();
						ArrayList selections = picker.LocalSelections();
						// Selecting more than 20 items asks for confirmation, and anything other
						// than Yes adds nothing; 20 or fewer are added without asking.
						if (selections.Count > 20
							&& DialogResult.Yes != EWM.MessageBox(
							"You are about to add more than 20 pictures to the Groovie.\n\n" +
							"Are you sure you want to continue ?",
							"Add To Groovie",
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question
							))
							return;

						string[] itemArray = new string[selections.Count];
						selections.CopyTo(itemArray);

						InsertMedia(itemArray);
					}
				}
			}
			catch (System.Exception exception)
			{
				GExceptionDialog.ShowDialog("add the photos", exception);
			}
		}

		public void addVideoButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				using (GFilePicker picker = new GFilePicker())
				{
					picker.MultiSelect = true;
					picker.ShowLocal = picker.OpenDialog = true;
					picker.ActionText = "&Add";
					picker.InitialSelections = initialSelections;

					if (initialPath != null)
					{
						picker.SetFilter(GFilePicker.FilterTypes.PicturesAndVideo | GFilePicker.FilterTypes.AllFiles, GFilePicker.FilterTypes.PicturesAndVideo);
						picker.SetLocalPath(initialPath, true);
					}
					else
					{
						picker.SetFilter(GFilePicker.FilterTypes.Videos | GFilePicker.FilterTypes.AllFiles, GFilePicker.FilterTypes.Videos);
						try
						{
							// Starts in the shell's My Videos folder, falls back to My Documents
							// when that folder is not found, and leaves the picker's own default
							// path if either lookup throws.
							Shell32.Folder MyVideoFolder = UIUtility.Singleton.GetMyVideos();
							if (MyVideoFolder == null)
								picker.LocalPath = UIUtility.Singleton.GetSpecialFolderPath((int)Environment.SpecialFolder.MyDocuments);
							else
								picker.LocalPath = ((Shell32.Folder2)MyVideoFolder).Self.Path;
						}
						catch
						{
						}
					}

					if (picker.ShowDialog(this) == DialogResult.OK)
					{
						this.Activate();
						ArrayList selections = picker.LocalSelections();
						if (selections.Count > 20
							&& DialogResult.Yes != EWM.MessageBox(
							"You are about to add more than 20 videos to the Groovie.\n\n" +
							"Are you sure you want to continue ?",
							"Add To Groovie",
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question
							))
							return;

						string[] itemArray = new string[selections.Count];
						selections.CopyTo(itemArray);

						InsertMedia(itemArray);
					}
				}
			}
			catch (System.Exception exception)
			{
				GExceptionDialog.ShowDialog("add the videos", exception);
			}
		}

		protected void InsertMedia(string[] itemArray)
		{
			using (new GWaitContext(this.TopLevelControl as IWin32Window, "Adding files to Groovie\n\nPlease wait."))
			{
				// New media goes before the current last clip: with 3 clips the insert index is 2,
				// and with 0 or 1 clips it is 0.
				int position = Math.Max(0, mSlideShowManager.Clips.Count - 1);
				// After the rebuild the preview is placed near the old end: a 20-second preview
				// resumes at 17 seconds, while one of 3 seconds or less keeps its full duration.
				double originalPosition = mSlideShowManager.Preview.Duration;

				if (originalPosition > 3.0)
					originalPosition -= 3.0;

				int failCount = InsertMediaClips(itemArray, position);
				// The preview is rebuilt only if at least one file was inserted; when every file
				// fails the existing preview is left as it was.
				if (failCount < itemArray.Length)
				{
					CreatePreview();
					mSlideShowManager.Preview.Position = originalPosition;
				}
			}
		}

		private void playButton_Click(object sender, System.EventArgs e)
		{
			if (mSlideShowManager.Preview.IsPlaying)
				mSlideShowManager.Preview.Pause();
			else
				mSlideShowManager.Preview.Play();
		}

		protected bool soundStatus;

		private void chooseSoundtrackButton_Click(object sender, System.EventArgs e)
		{
			using (GFilePicker picker = new GFilePicker())
			{
				picker.MultiSelect = false;
				picker.SetFilter(GFilePicker.FilterTypes.Audio | GFilePicker.FilterTypes.AllFiles, GFilePicker.FilterTypes.Audio);
				picker.ShowLocal = picker.OpenDialog = true;
				picker.ActionText = "&Use";
				picker.LocalPath = UIUtility.Singleton.GetSpecialFolderPath((int)Environment.SpecialFolder.MyMusic);

				if (picker.ShowDialog(this) == DialogResult.OK)
				{
					GroovieMediaClip clip = null;

					string filename = picker.FileName;

					// The file is accepted only if a media clip can be created from it; both a
					// null clip and an exception lead to the warning below, and the current
					// soundtrack is then left unchanged.
					try
					{
						clip = GroovieMediaClip.CreateFromFile(filename);
					}
					catch
					{
					}

					if (clip == null)
					{
						EWM.MessageBox(
							"There was a problem using the audio file:\n\n" + filename,
							"File Error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
					else
					{
						mSlideShowManager.SoundtrackFilename = picker.FileName;
						// The text box shows the bare file name, so "C:\Music\song.mp3" is
						// displayed as "song".
						AudioFilenameTextBox.Text = System.IO.Path.GetFileNameWithoutExtension(mSlideShowManager.SoundtrackFilename);
						CreatePreview();
					}
				}
			}
		}

		private void InsertMediaClip(string filename, int position)
		{
			string[] array;
			string[] list = { filename };
			array = list;
			InsertMediaClips(array, position);
		}

		private void mSlideShowManager_OnMediaInserted(int position, GroovieMediaClip clip)
		{
			timeLine.InsertItem(position, new GTimeLineItem(clip));
		}

		/// <summary>
		/// Inserts the files in order starting at position and returns how many failed. The index
		/// advances only after a success, so later files still follow the earlier ones with no
		/// gaps: with position 2 and files A, B, C where B fails, A goes to 2 and C to 3, and the
		/// result is 1.
		/// </summary>
		private int InsertMediaClips(string[] filenames, int position)
		{
			bool bOpenQuickTimeForumNotice = false;
			int failCount = 0;

			foreach (string filename in filenames)
			{
				bool qtFile = ThumbnailCreator.IsQuickTimeFile(filename);
				bool bFailDueToQTNotInstalled = false;
				// QuickTime files are not even offered to the manager when QuickTime is reported
				// unavailable; they count as failures.
				if (qtFile && !UIUtility.Singleton.QTAvailable)
				{
					bFailDueToQTNotInstalled = true;
				}

				if (!bFailDueToQTNotInstalled && mSlideShowManager.InsertSourceMedia(position, filename))
				{
					position++;
				}
				else
				{
					failCount++;

					// QuickTime failures are collected into a single notice after the loop, while
					// each other failure gets its own message box.
					if (qtFile)
					{
						bOpenQuickTimeForumNotice = true;
					}
					else
					{
						EWM.MessageBox(
							"There was an error attempting to add the following file:\n\n" + filename,
							"File Error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					}
				}
			}

			// The preview's owner is set back to previewControl after the inserts, whether or not
			// any of them succeeded.
			mSlideShowManager.Preview.Owner = this.previewControl;

			if (bOpenQuickTimeForumNotice)
			{
				// The notice depends on two checks: with version 6 or later reported by the quick
				// check, the slow check decides between "must be installed" and a missing codec;
				// otherwise the message asks for version 6.0 or later.
				if (Grouper.Sharing.Utils.GVQuickTimeWrapper.IsQuickTime6OrLaterInstalledQuick)
				{
					if (!Grouper.Sharing.Utils.GVQuickTimeWrapper.IsQuickTimeInstalledSlow)
					{
						EWM.MessageBox("QuickTime must be installed to use this clip.  You may download it from www.apple.com!");
					}
					else
					{
						EWM.MessageBox(
							"QuickTime was unable to open the file.  A required codec may be missing.");
					}
				}
				else
				{
					EWM.MessageBox("QuickTime 6.0 or later must be installed to use this clip.  You may download the latest version from www.apple.com!");
				}
			}

			return failCount;
		}

		private void timeLine_OnDragRemove(int start, int count)
		{
			// The timeline has already removed the dragged items; this removes the same range from
			// the manager so both lists keep matching indexes.
			mSlideShowManager.RemoveRange(start, count);
			CreatePreview();
		}

		private void timeLine_OnDragInsert(int pos, System.String[] files)
		{
			int failCount = InsertMediaClips(files, pos);

			if (files != null && failCount < files.Length)
			{
				CreatePreview();
			}
		}

		private void timeLine_OnDragInsertExistingItems(int pos, GTimeLineItem[] droppedItems)
		{
			// Dropped items are inserted at consecutive positions from pos, so they keep their
			// dragged order; each dragged timeline item is disposed after its clip has been handed
			// to the manager.
			foreach (GTimeLineItem item in droppedItems)
			{
				mSlideShowManager.InsertExistingMedia(pos++, item.Clip);
				item.Dispose();
			}

			CreatePreview();
		}

		/// <summary>
		/// Rebuilds the manager's timeline and restores the playback position held before the
		/// rebuild, showing a wait cursor meanwhile; the finally block restores the previous cursor
		/// even if the rebuild throws.
		/// </summary>
		public void CreatePreview()
		{
			Cursor oldCursor = this.Cursor;
			try
			{
				this.Cursor = Cursors.WaitCursor;

				double position = 0;
				if (mSlideShowManager.Preview != null)
					position = mSlideShowManager.Preview.Position;

				mSlideShowManager.RebuildTimeline(true);

				if (mSlideShowManager.Preview != null)
					position = mSlideShowManager.Preview.Position = position;
			}
			finally
			{
				this.Cursor = oldCursor;
			}
		}

		void CreateOutput(string filename)
		{
			// The title is taken again from the first title clip just before output, because the
			// user can edit titles after loading.
			string title = this.mSlideShowManager.GetFirstTitleTextOrDefault();
			mSlideShowManager.Title = title;

			mSlideShowManager.CreateOutputBegin(filename, true);
		}

		/// <summary>
		/// Filter strings alternate description and pattern list, separated by "|". The loop finds
		/// each "|", reads the pattern list after it, and then skips the next description. Each
		/// ";"-separated pattern is trimmed and has its first character dropped before a
		/// case-insensitive comparison with extension. For example, ".WMV" against "Windows Media
		/// Files|*.wmv|All Files|*.*" matches at "*.wmv".
		/// </summary>
		bool ExtensionMatchesFilterString(string extension, string filterString, bool allowStarDotStarMatch)
		{
			int filterIndex = 0;

			do
			{
				filterIndex = filterString.IndexOf("|", filterIndex);
				if (filterIndex != -1)
				{
					filterIndex++;

					int delimiterIndex = filterString.IndexOf("|", filterIndex);
					if (delimiterIndex == -1)
					{
						delimiterIndex = filterString.Length;
					}

					string subFilter = filterString.Substring(filterIndex, delimiterIndex - filterIndex);

					int offset = 0;
					while (offset < subFilter.Length)
					{
						int semiIndex = subFilter.IndexOf(";", offset);
						if (semiIndex == -1)
						{
							semiIndex = subFilter.Length;
						}
						string test = subFilter.Substring(offset, semiIndex - offset);
						offset = semiIndex + 1;

						test = test.Trim();

						// "*.*" counts as a match only when allowStarDotStarMatch is set;
						// otherwise it is skipped and the search goes on.
						if (test == "*.*")
						{
							if (allowStarDotStarMatch)
							{
								return true;
							}
						}
						else
						{
							test = test.Substring(1);
							if (0 == string.Compare(extension, test, true))
							{
								return true;
							}
						}
					}

					// start looking past the next delimiter
					filterIndex = delimiterIndex + 1;
				}
			}
			while (filterIndex < filterString.Length);

			// If we made it this far, then nothing matches.
			return false;
		}

		private void createButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Windows.Forms.Keys k = System.Windows.Forms.Control.ModifierKeys;
				// Holding either Ctrl or Alt while clicking Create runs the batch render instead
				// of the normal save.
				bool bAltKeyDown = (k & (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt)) != 0;

				if (bAltKeyDown)
				{
					BatchTestGroovie();
				}
				else
				{
					// ThingsAdded is cleared at the end of OnLoad, so it tracks user additions
					// only; an empty Groovie can still be saved after a Yes answer.
					if (!this.mSlideShowManager.ThingsAdded
						&& DialogResult.No == EWM.MessageBox(
						"You haven't added any video or photos to this Groovie." + "\n\n" +
						"Are you sure you want to save it?" + "\n",
						"Empty Groovie",
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question
					))
						return;

					using (GFilePicker picker = new GFilePicker())
					{
						picker.ShowLocal = true;
						picker.ActionText = "&Save As";
						picker.OpenDialog = false;
						picker.Filter = "Windows Media Files|.wmv|All Files|*.*";
						picker.DefaultExtension = "wmv";

						if (App.AppInstance != null && App.AppInstance.CurrentUserSetting != null)
						{
							picker.LocalPath = App.AppInstance.CurrentUserSetting.MyGrooviesPath;
						}
						else
							picker.LocalPath = UIUtility.Singleton.GetSpecialFolderPath((int)Environment.SpecialFolder.MyVideos);

						if (UIUtility.Singleton.ShowDialogSmart(picker) == DialogResult.OK)
						{
							string filename = picker.GetSaveFileName();

							using (new GWaitContext(this))
							{
								DialogResult result = DialogResult.OK;
								using (BriraRex.Forms.GGroovieCreatingDialog creator = new BriraRex.Forms.GGroovieCreatingDialog(this.mSlideShowManager))
								{
									// The handler must be attached before CreateOutput starts the
									// render, so the creating dialog can see completion. It is
									// detached afterwards, also when the render fails to start, so
									// the next render does not call into a disposed dialog.
									mSlideShowManager.RenderComplete += new EventHandler(creator.mSlideShowManager_RenderComplete);
									try
									{
										this.CreateOutput(filename);

										result = UIUtility.Singleton.ShowDialogSmart(creator);
										// A No result from the progress dialog cancels the render
										// still in progress, and only an OK result goes on to the
										// size check and sharing.
										if (result == DialogResult.No)
											mSlideShowManager.CancelRenderOutputMedia();
									}
									finally
									{
										mSlideShowManager.RenderComplete -= new EventHandler(creator.mSlideShowManager_RenderComplete);
									}
								}

								if (result == DialogResult.OK)
								{
									System.IO.FileInfo fi = new System.IO.FileInfo(filename);
									// An output smaller than 5120 bytes for a timeline of two or
									// more clips is reported as an error and the preview is
									// rebuilt; sharing is not offered then.
									if (mSlideShowManager.Clips.Count >= 2
										&& fi.Length < 5120)
									{
										GExceptionDialog.ShowDialog("create the Groovie", new Exception("The created file was less than 5KB (#3870)"));
										CreatePreview();
									}
									else
									{
										int nPictures;
										int nTitles;
										int nVideos;

										// Creation statistics count by media kind: pictures plus
										// videos count as mixed, pictures alone as all-picture and
										// videos alone as all-video, and a timeline of titles only
										// counts nothing.
										this.mSlideShowManager.GetKindsOfMediaInTimeline(out nPictures, out nTitles, out nVideos);
										if (nPictures > 0)
										{
											if (nVideos > 0)
												App.AppInstance.HostSettings.Stats.IncrMixedGrooviesCreated();
											else
												App.AppInstance.HostSettings.Stats.IncrAllPictureGrooviesCreated();
										}
										else if (nVideos > 0)
											App.AppInstance.HostSettings.Stats.IncrAllVideoGrooviesCreated();

										using (BriraRex.Forms.GAskShareGroovieDialog sharer = new BriraRex.Forms.GAskShareGroovieDialog())
										{
											// In the share dialog, No means share privately and
											// Yes publicly; any other result shares nothing. Each
											// share reports its own error without ending the
											// method.
											result = sharer.ShowDialog(this);
											if (result == DialogResult.No)
											{
												try
												{
													App.AppInstance.HostSettings.Stats.IncrPrivatlySharedGrooviesCreated();
													App.AppInstance.Commands.SharePrivateGroovieCommand(mSlideShowManager.DestinationFile);
												}
												catch (System.Exception exception)
												{
													GExceptionDialog.ShowDialog("share the groovie privately", exception);
												}
											}

											if (result == DialogResult.Yes)
											{
												try
												{
													App.AppInstance.HostSettings.Stats.IncrPubliclySharedGrooviesCreated();
													App.AppInstance.Commands.SharePublicGroovieCommand(mSlideShowManager.DestinationFile);
												}
												catch (System.Exception exception)
												{
													GExceptionDialog.ShowDialog("share the groovie publicly", exception);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (System.Exception exception)
			{
				GExceptionDialog.ShowDialog("create the groovie", exception);
			}
		}

		/// <summary>
		/// Renders a series of test outputs into a chosen folder. A master copy is saved first, and
		/// each pass reloads it, drops the first nClip clips and, on the second soundtrack pass,
		/// clears the soundtrack. With 3 clips and a soundtrack this gives 6 passes, dropping 0, 1
		/// and 2 clips with the soundtrack and then the same without it.
		/// </summary>
		private void BatchTestGroovie()
		{
			if (this.folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
			{
				bool bShareProvide = false;
				bool bShareYouTube = false;
				using (BriraRex.Forms.GAskShareGroovieDialog sharer = new BriraRex.Forms.GAskShareGroovieDialog())
				{
					DialogResult res = sharer.ShowDialog(this);
					// The same share dialog sets the flags here: No selects private sharing and
					// Yes public sharing for every rendered file.
					if (res == DialogResult.No)
					{
						bShareProvide = true;
					}
					if (res == DialogResult.Yes)
					{
						bShareYouTube = true;
					}
				}

				DialogResult result = DialogResult.OK;

				string source = System.IO.Path.Combine(
					this.folderBrowserDialog.SelectedPath,
					string.Format("{0:yyyy-MM-dd hh-mm-ss-fff,tt}_MASTER_.groovie", DateTime.Now));

				this.mSlideShowManager.SaveTo(source);

				int nClips = this.mSlideShowManager.Clips.Count;
				int nLastSndTrk = (this.mSlideShowManager.Soundtrack == null ? 0 : 1);
				// The loops stop as soon as one render dialog returns anything but OK, and the
				// master copy is loaded again at the end so that the editor shows the full
				// Groovie.
				for (int nSndTrk = 0; nSndTrk <= nLastSndTrk && result == DialogResult.OK; nSndTrk++)
				{
					for (int nClip = 0; nClip < nClips && result == DialogResult.OK; nClip++)
					{
						// Reloading and rebuilding before each pass undoes the previous pass's
						// removals and soundtrack change.
						this.mSlideShowManager.LoadFrom(source);
						this.mSlideShowManager.RebuildTimeline(true);
						for (int i = 0; i < nClip; i++)
						{
							this.mSlideShowManager.Clips.RemoveAt(0);
						}

						if (nSndTrk != 0)
						{
							this.mSlideShowManager.SoundtrackFilename = null;
						}

						// Every pass writes its .groovie, .wmv, .xtl and .grf files under one
						// timestamped name that ends in "wsndtrk" or "wosndtrk".
						string suffix = string.Format(
							"{0:yyyy-MM-dd hh-mm-ss,fff tt}_{1}",
							DateTime.Now,
							nSndTrk == 0 ? "wsndtrk" : "wosndtrk");

						string g = System.IO.Path.Combine(
							this.folderBrowserDialog.SelectedPath,
							System.IO.Path.ChangeExtension(suffix, ".groovie"));

						string w = System.IO.Path.Combine(
							this.folderBrowserDialog.SelectedPath,
							System.IO.Path.ChangeExtension(suffix, ".wmv"));


						string x = System.IO.Path.Combine(
							this.folderBrowserDialog.SelectedPath,
							System.IO.Path.ChangeExtension(suffix, ".xtl"));

						string r = System.IO.Path.Combine(
							this.folderBrowserDialog.SelectedPath,
							System.IO.Path.ChangeExtension(suffix, ".grf"));


						this.mSlideShowManager.SaveTo(g);

						if (this.mSlideShowManager.Preview != null)
						{
							// The filter graph can be saved from a timeline preview, either used
							// directly or through a proxy attached to one; other preview kinds
							// skip the .grf file.
							if (this.mSlideShowManager.Preview is Grouper.GroovieLib.SlideShowPreviewTimeline)
							{
								(this.mSlideShowManager.Preview as Grouper.GroovieLib.SlideShowPreviewTimeline).SaveGraphTo(r);
							}
							else if (this.mSlideShowManager.Preview is Grouper.GroovieLib.SlideShowPreviewProxy)
							{
								if ((this.mSlideShowManager.Preview as Grouper.GroovieLib.SlideShowPreviewProxy).AttachedTo is Grouper.GroovieLib.SlideShowPreviewTimeline)
								{
									((this.mSlideShowManager.Preview as Grouper.GroovieLib.SlideShowPreviewProxy).AttachedTo as Grouper.GroovieLib.SlideShowPreviewTimeline).SaveGraphTo(r);
								}
							}

							if (this.mSlideShowManager.SlideShowCore != null)
							{
								this.mSlideShowManager.SlideShowCore.SaveXtlTo(x);
							}
						}


						using (BriraRex.Forms.GGroovieCreatingDialog creator = new BriraRex.Forms.GGroovieCreatingDialog(this.mSlideShowManager))
						{
							mSlideShowManager.RenderComplete += new EventHandler(creator.mSlideShowManager_RenderComplete);
							try
							{
								this.CreateOutput(w);

								result = creator.ShowDialog(this);
								if (result == DialogResult.No)
									mSlideShowManager.CancelRenderOutputMedia();
							}
							finally
							{
								mSlideShowManager.RenderComplete -= new EventHandler(creator.mSlideShowManager_RenderComplete);
							}
						}

						if (System.IO.File.Exists(w))
						{
							System.IO.FileInfo w_File = new System.IO.FileInfo(w);
							long w_Size = w_File.Length;

							if (bShareYouTube || bShareProvide)
								this.ShareFile(w, bShareYouTube, bShareProvide);

							// After each render whose file exists, the loop waits two seconds
							// before the next pass.
							System.Threading.Thread.Sleep(2000);
						}
					}
				}

				this.mSlideShowManager.LoadFrom(source);
			}
		}


		/// <summary>
		/// Uploads the file to the current user's public membership with fixed tags and
		/// description, then polls its status every 100 ms, pumping window messages so the UI stays
		/// responsive. On success the file is removed from the membership's children; generic
		/// failure or not-allowed ends the wait, and the queued, in-process and unknown states keep
		/// polling.
		/// </summary>
		private void ShareFile(string filename, bool sharePublic, bool sharePrivate)
		{
			if (sharePublic)
			{
				PublicMembership pub = App.AppInstance.CurrentUserSetting.PublicMembership;
				if (null != pub)
				{
					using (DBCon connection = DBCon.GetConnection())
					{
						SharedFile f = SharedFile.CreateFromPath(connection, pub, null, filename);
						f.Tags = "foo bar goo";
						f.Description = "asodij aosdij aosidj aosidj";

						pub.AddChild(f);

						bool bWaiting = true;
						do
						{
							switch (pub.GetUploadStatus(f))
							{
								case PublicMembership.UploadStatus.Success:
									ArrayList al = new ArrayList();
									al.Add(f);
									pub.RemoveChildren(al);
									bWaiting = false;
									break;

								case PublicMembership.UploadStatus.GenericFailure:
								case PublicMembership.UploadStatus.NotAllowed:
									bWaiting = false;
									break;

								case PublicMembership.UploadStatus.Unknown:
								case PublicMembership.UploadStatus.InProcess:
								case PublicMembership.UploadStatus.Queued:
								case PublicMembership.UploadStatus.QueuedDownloading:
									Application.DoEvents();

									System.Threading.Thread.Sleep(100);
									break;
							}
						} while (bWaiting == true);
					}
				}
			}
		}

		private void gStyleRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			GRadioButton radio = sender as GRadioButton;

			// Switching speed raises CheckedChanged on both the old and the new button, so only
			// the newly checked one applies its tag and rebuilds the preview.
			if (radio != null
				&& radio.Checked != false)
			{
				KBParamTag tag = (KBParamTag)radio.Tag;

				mSlideShowManager.KBDuration = tag.fKBDuration;
				mSlideShowManager.TransitionDuration = tag.fTransitionDuration;

				CreatePreview();
			}
		}

		private void gKBEffectsCheckBox_CheckChanged(object sender, System.EventArgs e)
		{
			// Checked selects the "medium" style found in OnLoad and unchecked selects the "none"
			// style, so the pan and zoom effects follow the box.
			if (gKBEffectsCheckBox.Checked)
				mSlideShowManager.SetStyle(this.mStyleMedium);
			else
				mSlideShowManager.SetStyle(this.mStyleNone);
			CreatePreview();
		}

		private void timeLine_OnPreviewShouldSeekTo(int pos, GTimeLineItem item)
		{
			if (item != null)
			{
				// Clicking a timeline item moves the preview to that clip's seek time.
				double seekTo = item.Clip.SeekToTime;
				mSlideShowManager.Preview.Position = seekTo;
			}
		}

		private void timeLine_OnNewTitleCloneRequested(int pos, GroovieMediaTitleClip cloneMySettings)
		{
			// The new title starts with empty text and the font and colours of the title it was
			// requested from, and the editor is then opened on the timeline item at pos.
			GroovieMediaTitleClip newTitleClip = this.mSlideShowManager.CreateTitle(pos, "",
				cloneMySettings.TitleFont, cloneMySettings.TitleColor, cloneMySettings.BackColor);
			GTimeLineItem gtli = this.timeLine.Items[pos] as GTimeLineItem;
			if (gtli != null)
			{
				gtli.EditTitle();
			}
		}

		public void AddNewTitle()
		{
			// The new title goes before the last timeline item, is shown in white on black in the
			// form's font, and opens straight away for editing.
			int pos = this.timeLine.Items.Count - 1;
			GroovieMediaTitleClip newTitleClip = this.mSlideShowManager.CreateTitle(pos, "New Title", this.Font, Color.White, Color.Black);

			GTimeLineItem gtli = this.timeLine.Items[pos] as GTimeLineItem;
			if (gtli != null)
			{
				gtli.EditTitle();
			}
		}

		#region Windows Session Shutdown

		protected bool sessionEnding;

		protected override void WndProc(ref Message m)
		{
			// 0x11 is the Windows session-end query. Returning 0 refuses the end of the session
			// when the user keeps unsaved changes; returning 1 allows it and sets sessionEnding so
			// that OnCanClose stops blocking the application's shutdown.
			if (m.Msg == 0x11)
			{
				if (mSlideShowManager.IsDirty
					&& EWM.MessageBox(
					"You have made changes to this Groovie that will be\n" +
					"lost if you end your Windows session now.\n\n" +
					"Discard Changes ?",
					"Discard Groovie Changes",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.No)
				{
					m.Result = new System.IntPtr(0);
					return;
				}

				m.Result = new System.IntPtr(1);
				sessionEnding = true;
				return;
			} // if

			base.WndProc(ref m);
		} // WndProc
		#endregion


		#region Group Share Text Event Handling

		/// <summary>
		/// Returns this form to block an application close while it has unsaved changes, and null
		/// to allow it. Null is also returned once the session is ending or after the manager has
		/// been disposed.
		/// </summary>
		private GDialog OnCanClose(object sender)
		{
			if (sessionEnding)
				return null;

			if (mSlideShowManager == null)
				return null;

			if (mSlideShowManager.IsDirty == true)
				return this;

			return null;
		}

		private void LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{
			// A local user login closes the editor with Cancel; OnClosing still asks about unsaved
			// changes and can keep the window open.
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}
		#endregion

		private void AudioFilenameTextBox_MouseHover(object sender, System.EventArgs e)
		{
			// The audio tip is shown only when a soundtrack is loaded, at the mouse position, with
			// its in and out controls visible.
			if (this.mSlideShowManager.Soundtrack != null)
			{
				GAudioTip gatip = new GAudioTip(this, this.mSlideShowManager, this.mSlideShowManager.Soundtrack);
				gatip.GSV.ShowInOut = true;
				Form parent = null;
				if (this.TopLevelControl is Form)
				{
					parent = this.TopLevelControl as Form;
				}
				Point mousePosition = Control.MousePosition;
				GSmartTip.ShowSmartTip(mousePosition, gatip, true, parent, null);
			}
		}

		public void RemoveSoundtrack()
		{
			// Clears both the displayed name and the manager's soundtrack, then rebuilds so the
			// preview plays without audio.
			AudioFilenameTextBox.Text = "";
			mSlideShowManager.SoundtrackFilename = null;
			CreatePreview();
		}

		private void bitmapPanel1_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Keys k = System.Windows.Forms.Control.ModifierKeys;
			// Only an Alt-click does anything; a plain click on the panel is ignored.
			bool bAltKeyDown = (k & System.Windows.Forms.Keys.Alt) != 0;

			if (bAltKeyDown)
			{
				System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
				ofd.Filter = "Groovies|*.groovie|All files|*.*";

				if (ofd.ShowDialog(this) == DialogResult.OK)
				{
					// The timeline is cleared without firing events, then rebuilt from the loaded
					// clips in order (from the clips kept, when the file could not be loaded).
					timeLine.RemoveAllFireNoEvents();
					try
					{
						mSlideShowManager.LoadFrom(ofd.FileName);
					}
					catch (System.Exception exception)
					{
						GExceptionDialog.ShowDialog("open the Groovie", exception);
					}

					// Each clip is passed to the same handler that mirrors inserted media, so
					// timeline item i ends up matching clip i.
					for (int i = 0; i < mSlideShowManager.Clips.Count; i++)
					{
						GroovieMediaClip group = (GroovieMediaClip) mSlideShowManager.Clips[i];
						mSlideShowManager_OnMediaInserted(i, group);
					}
				}
			}
		}

		private void bitmapPanel3_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Keys k = System.Windows.Forms.Control.ModifierKeys;
			// Alt-click saves the current Groovie to a chosen file, with ".groovie" added when the
			// name has no extension; a save error is shown without closing the dialog.
			bool bAltKeyDown = (k & System.Windows.Forms.Keys.Alt) != 0;

			if (bAltKeyDown)
			{
				System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
				sfd.DefaultExt = "groovie";
				sfd.AddExtension = true;

				if (sfd.ShowDialog(this) == DialogResult.OK)
				{
					try
					{
						mSlideShowManager.SaveTo(sfd.FileName);
					}
					catch (System.Exception exception)
					{
						GExceptionDialog.ShowDialog("save the Groovie", exception);
					}
				}
			}
		}

		private void folderBrowserDialog_HelpRequest(object sender, System.EventArgs e)
		{
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			// The preview control is told about every move of the form.
			if (previewControl != null)
				previewControl.FormMoved();
		}
		/// <summary>
		/// Set only while ImportFiles runs, so that the picker opened from there starts in the
		/// files' folder with them preselected; null at all other times.
		/// </summary>
		protected System.Collections.ArrayList initialSelections = null;
		protected string initialPath = null;
	}
}
