/*
 * Hosts a photo editing dialog with three areas: a list of tool objects, the active tool's control
 * panel beneath that list, and a picture view. EditPicture loads one filename from the Pictures
 * list into a new Picture object, hooks its change events and hands it to the active tool.
 * Choosing another list entry calls ApplyProxy on the picture, deactivates the old tool and mounts
 * the new tool's panel. Selections drawn in the picture view are rounded to whole pixels and
 * forwarded to tools that accept them. The constructor also starts a background thread and blocks
 * until that thread signals.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using BriraRex.Core;
using Grouper.CustomControls;
using BriraRex.Picture;

namespace BriraRex.Forms
{
	/// <summary>
	/// Picture Image Editor
	/// </summary>
	public class PEdit : GForm
	{
        #region Windows Native Support
        /// <summary>
        /// System command message, intercepted in DefWndProc.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x112;
        #endregion
        #region Constants
        const int  kLEFT_WIDTH      = 10;
		const int  kRIGHT_WIDTH     = 10;
		const int  kTOP_CAPTION     = 43;
		const int  kTOP_RESIZE      =  10;
		const int  kBOTTOM_HEIGHT   =  9;

		/// <summary>
		/// Row height of each owner-drawn tool list entry, also used as the left indent of its text
		/// so the icon fits before it.
		/// </summary>
		const int kTOOL_LIST_SIZE = 27;
		const int kTOOL_LIST_ICON_WIDTH = 23;
		const int kTOOL_LIST_ICON_HEIGHT = 23;
		#endregion Constants		

        private Grouper.CustomControls.BitmapButton closeButton;
        private Grouper.CustomControls.BitmapPanel buttonHolder;
        private Grouper.CustomControls.BitmapButton b2;
        private BriraRex.Picture.PictureControl pictureControl;
        private Grouper.CustomControls.BitmapButton b3;
        /// <summary>
        /// List of picture filenames; EditPicture reads an entry with an 'as string' cast, so a
        /// non-string entry yields a null filename.
        /// </summary>
        protected ArrayList pictures = null;
        /// <summary>
        /// Parameter block shared with the background thread started in the constructor; Dispose
        /// sets its Stop flag.
        /// </summary>
        private ImageProcessParameterBlock ipb;
        private Grouper.CustomControls.GrouperBox grouperBox1;
        private Grouper.CustomControls.GrouperBox pictureGroupBox;
        private System.Windows.Forms.ListBox toolList;
        private Grouper.CustomControls.GrouperBox toolControlGroupBox;
        private Grouper.CustomControls.BitmapButton Undo;
        private Panel toolControlPlaceHolder;
        protected Picture.Picture editPicture;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Stays -1 until EditPicture accepts an index.
        /// </summary>
        protected int pictureIndex = -1;        
        /// <summary>
        /// Tool whose panel is shown; set by OnToolSelectionChanged and activated again on each new
        /// picture.
        /// </summary>
        private BriraRex.Forms.PhotoTool currentTool = null;
        
        /// <summary>
        /// Panel returned by currentTool.GetInterface, added to toolControlGroupBox and removed on
        /// the next tool change.
        /// </summary>
        private System.Windows.Forms.Control currentToolPanel = null;
        
        public PEdit()
		{
			App.FixFPU();

			// This call is required by the Windows.
			InitializeComponent();

			#region Image Processing

            // Start Image Processing
            Thread p = new Thread(new ThreadStart(ThreadProc));
            // This is a background event and should be considered expendable.
            p.IsBackground = true;
            // Run at normal priority.
            p.Priority = ThreadPriority.Normal;
            // Create our parameter block for passing data.
            ipb = new ImageProcessParameterBlock();
            // Set the thread name/identification.
            p.Name = ipb.ThreadID = Guid.NewGuid().ToString();
            // Associate our block with this form.
            ipb.PEdit = this;
            // Insert into our threaded parameter block list.
            ThreadParameterBlock.Add(ipb.ThreadID, ipb);

            // Start the thread.
            p.Start();

            // Wait until the thread signals with a 'Set' before continuing.
            ipb.AutoResetEvent.WaitOne();

            // Remove our block from the threaded parameter block list.
            ThreadParameterBlock.Remove(ipb.ThreadID);
            
			#endregion

			// Each tool instance is itself a list item: OnDrawToolListItem paints its Name and
			// Icon, and the selected item is cast back to PhotoTool.
			RotateFlipTool tr = new RotateFlipTool();
			toolList.Items.Add(tr);

 			CropTool tc = new CropTool();
			toolList.Items.Add(tc);

			RedEyeTool tr1 = new RedEyeTool();
			toolList.Items.Add(tr1);

			BrightnessContrastTool tc1 = new BrightnessContrastTool();
			toolList.Items.Add(tc1);

			SaturationTool tc2 = new SaturationTool();
			toolList.Items.Add(tc2);

			GammaTool tc3 = new GammaTool();
			toolList.Items.Add(tc3);

			// Setting the index raises SelectedIndexChanged, so OnToolSelectionChanged activates
			// the first tool here while editPicture is still null; EditPicture later activates it
			// again with a real picture.
			toolList.SelectedIndex = 0;
		}

		#region properties
		public ArrayList Pictures
		{
			get 
			{
				return pictures;
			}

			set 
			{
				pictures = value;
			}
		}

		public int PictureIndex
		{
			get 
			{
				return pictureIndex;
			}

			set 
			{
				// Setting routes through EditPicture, so an out-of-range value or a null Pictures
				// list is ignored and the index keeps its old value.
				EditPicture(value);
			}
		}
		#endregion

		#region dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( ipb != null )
			{
				// Sets the flag on the block shared with the background thread as the form is
				// disposed.
				ipb.Stop = true;
			}

			if( disposing && components != null )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion
	
		#region edit photo
		public void EditPicture(int index)
		{
			if (pictures == null || index < 0 || index >= pictures.Count)
				return;

			if (editPicture != null)
			{
				// Handlers are detached before disposing so the old picture can no longer call
				// back into this form.
				editPicture.PictureChanged -= new Picture.Picture.OnPictureChanged(editPicture_PictureChanged);
				editPicture.PictureSizeChanged -= new Picture.Picture.OnPictureSizeChanged(editPicture_PictureSizeChanged);
				editPicture.Dispose();
				editPicture = null;
			}

			editPicture = new Picture.Picture();
			pictureIndex = index;

			editPicture.Filename = pictures[index] as string;
			pictureControl.Picture = editPicture;
						
			pictureGroupBox.Text = Path.GetFileName(editPicture.Filename);
            editPicture.PictureChanged += new Picture.Picture.OnPictureChanged(editPicture_PictureChanged);
			editPicture.PictureSizeChanged += new Picture.Picture.OnPictureSizeChanged(editPicture_PictureSizeChanged);

			// Tools keep the picture given to Activate, so the active tool must be activated again
			// with the new object.
			if (currentTool != null)
			{
				pictureControl.AllowSelection = currentTool.AllowSelection;
				currentTool.Activate(this.editPicture);
			}
        }
		#endregion

        #region image processing

        /// <summary>
        /// Runs on the worker thread: it fetches its block from ThreadParameterBlock and only then
        /// sets the event, and the constructor removes the block only after that wait returns, so
        /// the fetch always comes first.
        /// </summary>
        private static void ThreadProc()
        {
            ImageProcessParameterBlock pb = ThreadParameterBlock.GetParameterBlock()
            as ImageProcessParameterBlock;
            pb.AutoResetEvent.Set();

            while (pb.Stop)
            {
                // Take a break.

                Thread.Sleep(50);
            }
        }
        #endregion

        #region override wnd proc
        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_SYSCOMMAND:
                    {
                        // ResizeFaker gets the first chance at system commands; default processing
                        // runs only when it returns false.
                        if (!ResizeFaker.Process_WM_SYSCOMMAND(ref m, this))
                            base.DefWndProc(ref m);
                    }
                    break;
                default:
                    base.DefWndProc(ref m);
                    break;
            }
        }
        #endregion

        #region overridable functions

        /// <summary>
        /// Builds the form outline with square top corners and quarter-circle bottom corners of
        /// radius 11. For an 800x600 client area, the right edge runs down to y 589. The lower
        /// right arc sits in the 22x22 box at (778, 578), sweeping from 0 to 90 degrees, and the
        /// bottom line runs from x 789 back to 11. Returns null if building the path throws.
        /// </summary>
        protected override Region GetClipRegion()
        {
            // This creates a region with rounded bottom corners.

            try
            {
                Region cutRegion = null;			// Our final return value.
                int cornerSize = 11;				// The width and height of our rounded corners.
                int width = ClientRectangle.Width;	// Client width of the form.
                int height = ClientRectangle.Height;// Client height of the form.

                using (GraphicsPath rounded = new GraphicsPath())
                {
                    // Creates the rounded corners.

                    rounded.AddLine(0, 0, width, 0);															// Top
                    rounded.AddLine(width, 0, width, height - cornerSize);										// Right 
                    rounded.AddArc(width - cornerSize * 2, height - cornerSize * 2, cornerSize * 2, cornerSize * 2, 0, 90);	// Lower right arc 
                    rounded.AddLine(width - cornerSize, height, cornerSize, height);									// Bottom
                    rounded.AddArc(0, height - cornerSize * 2, cornerSize * 2, cornerSize * 2, 90, 90);				// Lower left arc
                    rounded.AddLine(0, height - cornerSize, 0, 0);														// Left
                    rounded.CloseFigure();
                    cutRegion = new Region(rounded);
                }

                return cutRegion;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.closeButton = new Grouper.CustomControls.BitmapButton();
            this.buttonHolder = new Grouper.CustomControls.BitmapPanel();
            this.b2 = new Grouper.CustomControls.BitmapButton();
            this.b3 = new Grouper.CustomControls.BitmapButton();
            this.pictureControl = new BriraRex.Picture.PictureControl();
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.toolList = new System.Windows.Forms.ListBox();
            this.pictureGroupBox = new Grouper.CustomControls.GrouperBox();
            this.toolControlGroupBox = new Grouper.CustomControls.GrouperBox();
            this.toolControlPlaceHolder = new System.Windows.Forms.Panel();
            this.Undo = new Grouper.CustomControls.BitmapButton();
            this.buttonHolder.SuspendLayout();
            this.grouperBox1.SuspendLayout();
            this.pictureGroupBox.SuspendLayout();
            this.toolControlGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(776, 4);
            this.closeButton.Name = "closeButton";
            this.closeButton.PictureID = "DialogBtnClose.png";
            this.closeButton.Size = new System.Drawing.Size(15, 17);
            this.closeButton.TabIndex = 2;
            this.closeButton.TabStop = false;
            // 
            // buttonHolder
            // 
            this.buttonHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonHolder.Controls.Add(this.b2);
            this.buttonHolder.Controls.Add(this.b3);
            this.buttonHolder.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.buttonHolder.Location = new System.Drawing.Point(510, 559);
            this.buttonHolder.Name = "buttonHolder";
            this.buttonHolder.PictureID = "DialogBtnBack02.png";
            this.buttonHolder.Size = new System.Drawing.Size(256, 34);
            this.buttonHolder.TabIndex = 3;
            // 
            // b2
            // 
            this.b2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b2.BackColor = System.Drawing.Color.Transparent;
            this.b2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.b2.ForeColor = System.Drawing.Color.Black;
            this.b2.Location = new System.Drawing.Point(87, 3);
            this.b2.Name = "b2";
            this.b2.Size = new System.Drawing.Size(81, 29);
            this.b2.TabIndex = 1;
            this.b2.Text = "&OK";
            this.b2.Text = "&OK";
            // 
            // b3
            // 
            this.b3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b3.BackColor = System.Drawing.Color.Transparent;
            this.b3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.b3.ForeColor = System.Drawing.Color.Black;
            this.b3.Location = new System.Drawing.Point(170, 3);
            this.b3.Name = "b3";
            this.b3.Size = new System.Drawing.Size(81, 29);
            this.b3.TabIndex = 2;
            this.b3.Text = "Cancel";
            this.b3.Text = "Cancel";
            // 
            // pictureControl
            // 
            this.pictureControl.AllowSelection = true;
            this.pictureControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureControl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
            this.pictureControl.DrawEnabled = true;
            this.pictureControl.Location = new System.Drawing.Point(15, 24);
            this.pictureControl.Name = "pictureControl";
            this.pictureControl.Picture = null;
            this.pictureControl.PictureScaleMode = BriraRex.Picture.PictureScaleMode.BestFit;
            this.pictureControl.ScaleXY = 1F;
            this.pictureControl.SelectionPart = BriraRex.Picture.SelectionPart.None;
            this.pictureControl.Size = new System.Drawing.Size(500, 443);
            this.pictureControl.TabIndex = 4;
            this.pictureControl.SelectionChanged += new BriraRex.Picture.PictureControl.OnSelectionChange(this.OnSelectionRegionChanged);
            // 
            // grouperBox1
            // 
            this.grouperBox1.Controls.Add(this.toolList);
            this.grouperBox1.Location = new System.Drawing.Point(32, 63);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
            this.grouperBox1.Radius = 6;
            this.grouperBox1.Size = new System.Drawing.Size(192, 229);
            this.grouperBox1.TabIndex = 6;
            this.grouperBox1.Text = "Photo Tools";
            // 
            // toolList
            // 
            this.toolList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.toolList.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
            this.toolList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.toolList.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.toolList.Location = new System.Drawing.Point(5, 18);
            this.toolList.Name = "toolList";
            this.toolList.Size = new System.Drawing.Size(186, 196);
            this.toolList.TabIndex = 0;
            this.toolList.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnMeasureToolListItem);
            this.toolList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawToolListItem);
            this.toolList.SelectedIndexChanged += new System.EventHandler(this.OnToolSelectionChanged);
            // 
            // pictureGroupBox
            // 
            this.pictureGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureGroupBox.Controls.Add(this.pictureControl);
            this.pictureGroupBox.Location = new System.Drawing.Point(236, 63);
            this.pictureGroupBox.Name = "pictureGroupBox";
            this.pictureGroupBox.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
            this.pictureGroupBox.Radius = 6;
            this.pictureGroupBox.Size = new System.Drawing.Size(530, 481);
            this.pictureGroupBox.TabIndex = 7;
            this.pictureGroupBox.Text = "picture1.jpg";
            // 
            // toolControlGroupBox
            // 
            this.toolControlGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.toolControlGroupBox.Controls.Add(this.toolControlPlaceHolder);
            this.toolControlGroupBox.Location = new System.Drawing.Point(32, 298);
            this.toolControlGroupBox.Name = "toolControlGroupBox";
            this.toolControlGroupBox.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
            this.toolControlGroupBox.Radius = 6;
            this.toolControlGroupBox.Size = new System.Drawing.Size(192, 247);
            this.toolControlGroupBox.TabIndex = 8;
            this.toolControlGroupBox.Text = "Crop";
            // 
            // toolControlPlaceHolder
            // 
            this.toolControlPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.toolControlPlaceHolder.BackColor = System.Drawing.SystemColors.Highlight;
            this.toolControlPlaceHolder.Location = new System.Drawing.Point(8, 20);
            this.toolControlPlaceHolder.Name = "toolControlPlaceHolder";
            this.toolControlPlaceHolder.Size = new System.Drawing.Size(176, 219);
            this.toolControlPlaceHolder.TabIndex = 11;
            this.toolControlPlaceHolder.Visible = false;
            // 
            // Undo
            // 
            this.Undo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Undo.BackColor = System.Drawing.Color.Transparent;
            this.Undo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.Undo.Location = new System.Drawing.Point(31, 551);
            this.Undo.Name = "Undo";
            this.Undo.Size = new System.Drawing.Size(67, 23);
            this.Undo.TabIndex = 9;
            this.Undo.Text = "Undo";
            this.Undo.TooltipText = "Undo all changes to this picture since you started editing";
            this.Undo.Text = "Undo";
            // 
            // PEdit
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.Undo);
            this.Controls.Add(this.toolControlGroupBox);
            this.Controls.Add(this.pictureGroupBox);
            this.Controls.Add(this.grouperBox1);
            this.Controls.Add(this.buttonHolder);
            this.Controls.Add(this.closeButton);
            this.FillCenter = false;
            this.FillColor = System.Drawing.Color.FromArgb(((System.Byte)(223)), ((System.Byte)(225)), ((System.Byte)(227)));
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.FrameID = "WizFrame.png";
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "PEdit";
            this.Text = "Grouper Photo Editor";
            this.buttonHolder.ResumeLayout(false);
            this.grouperBox1.ResumeLayout(false);
            this.pictureGroupBox.ResumeLayout(false);
            this.toolControlGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		
		#region draw tool list
		/// <summary>
		/// Every row is 27 pixels high and as wide as the list; this handler is required because
		/// the list uses OwnerDrawVariable.
		/// </summary>
		private void OnMeasureToolListItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemWidth = toolList.Width;
			e.ItemHeight = kTOOL_LIST_SIZE;
		}

		private void OnDrawToolListItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= toolList.Items.Count)
				return;

			PhotoTool t = toolList.Items[e.Index] as PhotoTool;

			// Text bounds
			Rectangle rText = new Rectangle(e.Bounds.Left + kTOOL_LIST_SIZE, e.Bounds.Top, 
				e.Bounds.Width - kTOOL_LIST_SIZE, e.Bounds.Height);

			// Fill
			using (SolidBrush b = new SolidBrush(toolList.BackColor))
			{
				e.Graphics.FillRectangle(b, e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
			}

			// Top of the 23-pixel highlight band, centred in the row: with a 27-pixel row this is
			// Bounds.Y + (13 - 11) + 1 = Bounds.Y + 3.
			int y = e.Bounds.Y + (((e.Bounds.Height  / 2) - (23 / 2)) + 1);

			if ((e.State & DrawItemState.Selected) != 0)
			{
				Rectangle rect = new Rectangle(e.Bounds.X, y, e.Bounds.Width, kTOOL_LIST_ICON_HEIGHT);
				// Angle 0 makes the gradient run left to right, from the list background to the
				// orange selection colour across the row width.
				using (LinearGradientBrush b = new LinearGradientBrush(
						   new Rectangle(0, 0, e.Bounds.Width, kTOOL_LIST_ICON_HEIGHT),
						   toolList.BackColor, UIPalette.Singleton.OrangeSelection, 0,  false))
                {
                    e.Graphics.FillRectangle(b, rect);    
                }
			}

			if (t.Icon != null)
			{
				// The icon is drawn at its own size one pixel in from the left and centred like
				// the highlight, so a 23-pixel icon lands at Bounds.Y + 3.
				e.Graphics.DrawImageUnscaled(t.Icon, 
					e.Bounds.X + 1, 
					e.Bounds.Y + ((e.Bounds.Height / 2) - (t.Icon.Height / 2)) + 1);
			}

			using (StringFormat sf = StringFormat.GenericTypographic.Clone() as StringFormat)
			{
				sf.LineAlignment = StringAlignment.Center;
				// The name is centred vertically in rText, which starts 27 pixels in to clear the
				// icon.
				e.Graphics.DrawString(t.Name, toolList.Font, Brushes.Black, rText, sf);
			}
		}

		/// <summary>
		/// Switches tools in a fixed order: unmount the old panel, call ApplyProxy on the picture,
		/// deactivate the old tool, then mount and activate the new one. If the new tool returns no
		/// panel, it is stored as current but not activated.
		/// </summary>
		private void OnToolSelectionChanged(object sender, EventArgs e)
		{
			if (currentToolPanel != null)
			{
				toolControlGroupBox.Controls.Remove(currentToolPanel);
				currentToolPanel = null;
			}

			if (editPicture != null)
				editPicture.ApplyProxy();

			if (currentTool != null)
				currentTool.Deactivate();

			if (toolList.SelectedIndex < 0)
				return;

			currentTool = toolList.SelectedItem as PhotoTool;

			currentToolPanel = currentTool.GetInterface();

			if (currentToolPanel == null)
				return;

            // The panel takes the hidden placeholder's bounds, so the placeholder only fixes
            // position and size inside the group box.
            currentToolPanel.Bounds = toolControlPlaceHolder.Bounds;

			toolControlGroupBox.Controls.Add(currentToolPanel);
			pictureControl.AllowSelection = currentTool.AllowSelection;
			currentTool.Activate(editPicture);

			// See if selection region is valid.
			OnSelectionRegionChanged();
		}

		private void editPicture_PictureChanged(Picture.Picture p)
		{
			pictureControl.RefreshPicture();
		}

		/// <summary>
		/// A size change leaves the old selection coordinates stale, so the selection is cleared
		/// and the view returns to best fit.
		/// </summary>
		private void editPicture_PictureSizeChanged(Picture.Picture p)
		{
			pictureControl.ResetSelection();
			pictureControl.PictureScaleMode = Picture.PictureScaleMode.BestFit;
		}

		private void OnSelectionRegionChanged()
		{
			if (editPicture == null)
				return;

			if (currentTool == null)
				return;

			RectangleF rf = pictureControl.Selection;

			Rectangle selection = Rectangle.Empty;
			// A selection with zero or negative width or height is sent as Rectangle.Empty;
			// otherwise the picture control rounds the float rectangle to whole pixels.
			if (rf.Width > 0 && rf.Height > 0)
			{
				selection = pictureControl.RoundRectangleF(rf);
			}

			if (currentTool.AllowSelection)
				currentTool.SelectionChanged(selection);
		}
		#endregion
	}
}
