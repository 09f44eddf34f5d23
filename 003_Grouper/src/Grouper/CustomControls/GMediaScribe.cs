/*
 * Walks the user through a set of shared files one at a time, collecting a title, description and
 * tags for each, then decides on close what to unshare. Assigning SourceFiles fills items with
 * just the SharedFile entries; OnLoad shows the first one. SetItem loads a file's metadata into
 * the edit boxes, and Save writes the boxes back, so each navigation handler saves current before
 * showing another file. Image files are previewed through an asynchronous image provider, and
 * other files through a lazily created video control in the same spot. OnClosing sorts files and
 * folders into those that stay shared and those passed to the public shares browser to unshare.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper;
using Grouper.Sharing;
using BriraRex.Core;
using Grouper.GroovieLib;

namespace Grouper.CustomControls
{
	public class GMediaScribe : GDialog
	{
	

		protected const int kMAX_ITEMS = 100;

		#region Variables

		private Grouper.CustomControls.TextRegion textRegion1;
		private Grouper.CustomControls.GrouperBox grouperBox1;
		private Grouper.CustomControls.TextRegion textRegion2;
		private Grouper.CustomControls.TextRegion textRegion3;
		private System.Windows.Forms.TextBox dText;
		private Grouper.CustomControls.GrouperBox grouperBox2;
		private Grouper.CustomControls.TextRegion countLabel;
		private System.Windows.Forms.TextBox tText;
		private Grouper.CustomControls.TextRegion fileLabel;
		private Grouper.CustomControls.BitmapPanel imagePanel;
		private Grouper.CustomControls.TextRegion textRegion4;
		private System.Windows.Forms.TextBox iText;
		private Grouper.CustomControls.ValidatorRequiredText validatorTags;
		private Grouper.CustomControls.ValidatorRequiredText validatorTitle;
		private Grouper.CustomControls.ValidatorRequiredText validatorDescription;
		private Grouper.CustomControls.TextRegion newAccountLink;

		private Grouper.CustomControls.BitmapButton nextButton;
		/// <summary>
		/// The caller's list. OnClosing removes files that fail validation from it, so after
		/// closing it holds what stays shared, which ItemsActuallyShared returns.
		/// </summary>
		protected System.Collections.ArrayList sourceFiles;
		private Grouper.CustomControls.BitmapButton previousButton;
		private Grouper.CustomControls.BitmapButton doneButton;
		private Grouper.CustomControls.BitmapButton cancelButton;
		private Grouper.CustomControls.TextRegion removeLink;
		private Grouper.CustomControls.TextRegion textRegion5;

		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected bool reDescribe = false;
		/// <summary>
		/// Holds only the SharedFile entries of sourceFiles, in order. The position shown to the
		/// user is the index of current in this list.
		/// </summary>
		protected System.Collections.ArrayList items = new System.Collections.ArrayList();
		protected LocalFileImageProvider lfip = new LocalFileImageProvider();
		protected int addCount = 0;
		protected bool stop = false;
		/// <summary>
		/// Holds the file-name title filled in when a file had no title, or null otherwise. Save
		/// compares the title box against it so that an untouched default is not written back as
		/// the file's title.
		/// </summary>
		private string _strDefaultTitle;
		protected bool nowarn = false;
		protected GSimpleVideoControl gsvc;
		/// <summary>
		/// The file whose metadata is in the edit boxes. Save targets it before every switch to
		/// another file.
		/// </summary>
		protected SharedFile current;

		public bool ReDescribe
		{

			get
			{
				return reDescribe;
			}
			set
			{
				reDescribe = value;
			}
		}

		public System.Collections.ArrayList SourceFiles
		{
			get
			{
				return sourceFiles;
			}
			set
			{
				sourceFiles = value;
				// Rebuilds items from the new list straight away.
				SetSourceFiles(value);
			}
		}

		/// <summary>
		/// Recomputed on each read by testing every item against the required-metadata check, so it
		/// reflects the latest Save.
		/// </summary>
		public int DescribedItemsCount
		{
			get
			{
				int res = 0;
				foreach (SharedFile sf in this.items)
				{
					if (PublicMembership.RequiredMetadata.IsValid(sf))
						res++;
				}
				return res;
			}
		}

		public ArrayList ItemsActuallyShared
		{
			get
			{
				return this.sourceFiles;
			}
		}

		public GMediaScribe()
		{
			App.FixFPU();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The provider's image size is capped at the panel's smaller side; with the designer's
			// 191x233 panel that is 191.
			lfip.MaxImageSize = System.Math.Min( imagePanel.Width, imagePanel.Height );
			lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);

			validatorTags.ValidationErrorMessage = "You need at least 2 tags, with a minimum of 2 letters each.";
			validatorTags.OnValidateText += new ValidatorRequiredText.ValidateTextDelegate(validatorTags_OnValidateText);

			validatorDescription.ValidationErrorMessage = "You need a description which must be at least 6 characters long";
			validatorDescription.OnValidateText += new ValidatorRequiredText.ValidateTextDelegate(validatorDescription_OnValidateText);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				if( lfip != null )
				{
					lfip.Dispose();
					// Nulling the provider lets a late lfip_OnImageReady see it is gone and skip
					// the picture.
					lfip = null;
				}
			}
			base.Dispose( disposing );
		}

		protected void SetSourceFiles( ArrayList a )
		{
			if ( a == null )
				return;

			using ( new GWaitContext( ActiveForm ) )
			{
				// Clearing first means that assigning SourceFiles again replaces the list instead
				// of appending to it.
				items.Clear();
				foreach ( SharedItem si in a )
				{
					if ( si is SharedFile )
						AddFile( si as Grouper.Sharing.SharedFile );
				}
			}
		}

		#region Public Interface

		public bool Stop
		{
			get
			{
				return stop;
			}
		}

		#endregion

		protected void AddFile( Grouper.Sharing.SharedFile file )
		{
			items.Add( file );
			addCount++;
		}

		protected override void OnLoad(EventArgs e)
		{
			// Items must hold at least one file here; CanRun reports whether it does.
			this.SetItem( items[0] as SharedFile );
			base.OnLoad(e);
		}

		#region Item Swapping

		public void PreWarn()
		{
			if ( items.Count == 0 )
			{
				EWM.MessageBox( "No new files have been shared publicly." );
			}
		}

		public bool CanRun()
		{
			return items.Count > 0;
		}
		#endregion

		#region Item Setting

		protected void SetItem( SharedFile i )
		{
			current = i;

			this.fileLabel.Text = i.Name;
			// The count is 1-based; the third of five files shows "3 of 5".
			this.countLabel.Text = string.Format( "{0} of {1}", items.IndexOf(current) + 1, items.Count );

			this.dText.Text = i.FormatProperty( ItemProperties.Description );
			this.tText.Text = i.FormatProperty( ItemProperties.Tags );
			string title = i.FormatProperty( ItemProperties.Title );
			if (title == null || title == "")
			{
				// If there is no title, make it the file name.
				title = _strDefaultTitle = System.IO.Path.GetFileNameWithoutExtension(i.Name);
			}
			else
			{
				_strDefaultTitle = null;
			}
			
			this.iText.Text = title;

			// The provider and panel are cleared so the previous file's picture cannot remain or
			// arrive late for this one.
			lfip.ClearAll();
			imagePanel.ClearPicture( false );

			if ( Sharing.Utils.ThumbnailCreator.IsImageFile( current.LocalPath ) )
			{
				// If the provider returns an index, the picture is set now; lfip_OnImageReady also
				// sets it when the provider signals it is ready for this file.
				int index = lfip.Add( current.LocalPath, current );
				if ( index != -1 )
				{
					imagePanel.SetPicture( lfip.GetImage( index, System.Drawing.RotateFlipType.RotateNoneFlipNone ) );
				}
				// A video control exists only if an earlier file was not an image. Its path is
				// cleared and the panel brought back in front of it.
				if ( gsvc != null )
				{
					this.gsvc.LocalPath = null;
					this.imagePanel.Visible = true;
					this.imagePanel.BringToFront();
				}
			}
			else
			{
				CreateShowVideoControl();
				this.gsvc.LocalPath = this.current.LocalPath;
			}

			int idx = this.items.IndexOf( this.current );
			// At index 0 of three files, Next is enabled and Previous disabled; at index 2, the
			// reverse.
			this.nextButton.Enabled = idx < items.Count - 1;
			this.previousButton.Enabled = idx > 0;

			this.dText.Select();	
			this.dText.Focus();
		}

		protected void CreateShowVideoControl()
		{
			// Created once and reused. It copies the panel's bounds, colour and anchor and is
			// added to the panel's parent so it covers the same area.
			if ( gsvc == null )
			{
				gsvc = new GSimpleVideoControl();
				gsvc.Bounds = imagePanel.Bounds;
				gsvc.BackColor = imagePanel.BackColor;
				gsvc.Anchor = imagePanel.Anchor;
				gsvc.Visible = false;
				imagePanel.Parent.Controls.Add( gsvc );
			}

			gsvc.Visible = true;
			gsvc.BringToFront();
			imagePanel.Hide();
		}

		private void lfip_OnImageReady( int index, object key )
		{
			// The provider may raise this off the UI thread, so the call is re-posted through
			// BeginInvoke before touching controls.
			if ( base.InvokeRequired )
			{
				base.BeginInvoke( new LocalFileImageProvider.ImageReadyDelegate( lfip_OnImageReady ), new object[] { index, key } );
			}
			else
			{
				SharedFile sf = key as SharedFile;
				// Images for a file the user has already moved away from are ignored.
				if ( sf == current )
				{
					if ( lfip != null && imagePanel != null )
						imagePanel.SetPicture( lfip.GetImage( index, RotateFlipType.RotateNoneFlipNone ) );
				}
			}
		}

		#endregion

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// With no items, closing goes ahead with none of the checks or unsharing below.
			if (items.Count == 0)
				return;
			
			base.OnClosing (e);
			if (e.Cancel) return;

			// Cancelling a re-describe leaves everything as it was.
			if (this.DialogResult == DialogResult.Cancel && reDescribe)
				return;

			bool aborted = false;

			// Cancelling after some files are described asks for confirmation. Answering Yes sets
			// aborted, which makes the loop below treat every item as undescribed.
			if ( DialogResult == DialogResult.Cancel && DescribedItemsCount > 0 )
			{
				string s;
				s = string.Format( "You have already described {0} file(s).\n\nAre you sure you want to cancel ?", DescribedItemsCount );
				if ( EWM.MessageBox( s, "Cancel Public Sharing", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ) == DialogResult.No )
				{
					e.Cancel = true;
					return;
				}
				else
				{
					aborted = true;
				}
			}

			if ( DialogResult == DialogResult.OK )
			{
				// The visible edits are saved first so DescribedItemsCount includes the current
				// file.
				Save( current );
				if ( DescribedItemsCount != items.Count &&
					EWM.MessageBox( "You have not described and tagged all the files.\n\nAre you sure you want to close this window ?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ) == DialogResult.No )
				{
					e.Cancel = true;
					return;
				}
			}

			// Determine what we are actually going to do next...
			Grouper.WebClientUtils.Set whatWeWantToShare = 
				new Grouper.WebClientUtils.Set();
			
			Grouper.WebClientUtils.Set foldersToRemove =
				new Grouper.WebClientUtils.Set();

			// Start with a list of all folders which have been asked to be not shared...
			foreach ( SharedItem si in SourceFiles )
			{
				if ( si is SharedFolder )
				{
					foldersToRemove.Add( si );
				}
			}

			foreach ( SharedItem sf in items )
			{
				// For a valid file, the walk goes up through its ancestors, dropping each from the
				// candidates. It stops at the first ancestor that is not a candidate.
				if ( !aborted && PublicMembership.RequiredMetadata.IsValid( sf ) )	// Okay, got good data, share this element.
				{
					SharedFolder parent;

					// We are going to share this file, so ensure it's ancestors are not removed from the SourceFiles list...
					for ( parent = (sf.ParentFolder as SharedFolder); foldersToRemove.Contains( parent ); parent = (parent.ParentFolder as SharedFolder ))
						foldersToRemove.Remove( parent );
				}
				else
				{
					// Attempted to describe this item, but failed, must remove
					// from sourceFiles list that was passed in..
					sourceFiles.Remove( sf );
					// Invalid or aborted files leave sourceFiles and are queued for unsharing.
					whatWeWantToShare.Add( sf );
				}
			}

			// Undo any Folder .. not sharable calls...
			foreach ( SharedItem sf in new ArrayList( whatWeWantToShare ) )
			{
				// If a items ancestry is already removed, we don't have to waste cycles on remove it...
				if ( foldersToRemove.Contains( sf.ParentFolder ) )
					whatWeWantToShare.Remove( sf );
			}


			// The loop iterates over a copy because foldersToRemove is modified inside it.
			ArrayList guaranteedFolderRemoval = new ArrayList( foldersToRemove );

			foreach ( SharedFolder folder in guaranteedFolderRemoval )
			{
				// Only the topmost candidate of each chain is kept. If folders A contains B
				// contains C are all candidates, starting at C removes C, then B, and stops at A.
				SharedFolder current =  folder, parent = (current.ParentFolder as SharedFolder);
				while ( foldersToRemove.Contains( parent ) )
				{
					foldersToRemove.Remove( current );
					current = parent;
					parent = (current.ParentFolder as SharedFolder);
				}
			}
			
			// The remaining topmost folders join the unshare set.
			foreach ( SharedFolder folder in foldersToRemove )
			{
				whatWeWantToShare.Add( folder );
			}

			if ( whatWeWantToShare.Count > 0 )
			{
				App.AppInstance.PrimaryWindow.View.MyPublicSharesBrowser.UnshareItems( whatWeWantToShare );
			}
		}

		private void RemoveFolder( SharedFolder folder )
		{
			if ( folder.Children == null || folder.Children.Count == 0 )
			{
				ArrayList a = new ArrayList();

				a.Add( folder );
				(folder.ParentFolder as ContainerItem).RemoveChildren( a );
				a.Clear();

				if ( folder.ParentFolder is SharedFolder )
				{
					RemoveFolder( folder.ParentFolder as SharedFolder );
				}
			}
		}
																							   
		#region Event Handlers

		private void OnSkipClicked(object sender, System.EventArgs e)
		{
			// On Yes, the file is removed from its parent container, from sourceFiles and from
			// items, so it is neither described nor shared.
			if ( GNotifyDialog.ShowNotification( 14 ) == DialogResult.Yes )
			{
				int index = this.items.IndexOf( this.current );

				ArrayList a = new ArrayList();
				a.Add( this.current );
				(current.ParentFolder as ContainerItem).RemoveChildren( a );
				a.Clear();

				sourceFiles.Remove( current );
				this.items.Remove( current );

				// Removing the last file sets DialogResult to OK, which closes the modal dialog.
				if ( this.items.Count == 0 )
				{
					this.DialogResult = DialogResult.OK;
					return;
				}

				// The same index then shows the next file. If the removed file was last, it is
				// clamped; removing index 3 of four shows the new index 2.
				index = System.Math.Min( index, this.items.Count - 1 );
				SetItem( items[index]  as SharedFile );
			}
		}

		private void OnNextClicked(object sender, System.EventArgs e)
		{
			// Moving forward requires a valid description and tags. Previous saves without this
			// check.
			if ( Validator.AllValid( dText, true ) != null )
				return;
			if ( Validator.AllValid( tText, true ) != null )
				return;

			Save( current );
			// Next is enabled only below the last index, so index + 1 is in range.
			SetItem( items[items.IndexOf( this.current ) + 1]  as SharedFile );
		}

		private void OnPreviousClicked(object sender, System.EventArgs e)
		{
			Save( current );
			SetItem( items[items.IndexOf( this.current ) - 1]  as SharedFile );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.textRegion5 = new Grouper.CustomControls.TextRegion();
			this.removeLink = new Grouper.CustomControls.TextRegion();
			this.previousButton = new Grouper.CustomControls.BitmapButton();
			this.nextButton = new Grouper.CustomControls.BitmapButton();
			this.iText = new System.Windows.Forms.TextBox();
			this.validatorTitle = new Grouper.CustomControls.ValidatorRequiredText();
			this.textRegion4 = new Grouper.CustomControls.TextRegion();
			this.countLabel = new Grouper.CustomControls.TextRegion();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.imagePanel = new Grouper.CustomControls.BitmapPanel();
			this.tText = new System.Windows.Forms.TextBox();
			this.validatorTags = new Grouper.CustomControls.ValidatorRequiredText();
			this.dText = new System.Windows.Forms.TextBox();
			this.validatorDescription = new Grouper.CustomControls.ValidatorRequiredText();
			this.textRegion3 = new Grouper.CustomControls.TextRegion();
			this.textRegion2 = new Grouper.CustomControls.TextRegion();
			this.fileLabel = new Grouper.CustomControls.TextRegion();
			this.newAccountLink = new Grouper.CustomControls.TextRegion();
			this.doneButton = new Grouper.CustomControls.BitmapButton();
			this.cancelButton = new Grouper.CustomControls.BitmapButton();
			this.grouperBox1.SuspendLayout();
			this.grouperBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// textRegion1
			// 
			this.textRegion1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(20, 11);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(524, 17);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 4;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "You must describe and tag these files before they can appear publicly on mediashare." +
				"example";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.textRegion5);
			this.grouperBox1.Controls.Add(this.removeLink);
			this.grouperBox1.Controls.Add(this.previousButton);
			this.grouperBox1.Controls.Add(this.nextButton);
			this.grouperBox1.Controls.Add(this.iText);
			this.grouperBox1.Controls.Add(this.textRegion4);
			this.grouperBox1.Controls.Add(this.countLabel);
			this.grouperBox1.Controls.Add(this.grouperBox2);
			this.grouperBox1.Controls.Add(this.tText);
			this.grouperBox1.Controls.Add(this.dText);
			this.grouperBox1.Controls.Add(this.textRegion3);
			this.grouperBox1.Controls.Add(this.textRegion2);
			this.grouperBox1.Controls.Add(this.fileLabel);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(20, 36);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(517, 336);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Fill in the blanks !";
			// 
			// textRegion5
			// 
			this.textRegion5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.textRegion5.BackColor = System.Drawing.Color.Transparent;
			this.textRegion5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion5.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion5.HoverFont = null;
			this.textRegion5.ImageBorder = 2;
			this.textRegion5.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion5.Location = new System.Drawing.Point(223, 294);
			this.textRegion5.Name = "textRegion5";
			this.textRegion5.Size = new System.Drawing.Size(130, 17);
			this.textRegion5.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion5.TabIndex = 7;
			this.textRegion5.Text = "&Apply to Remaining";
			this.textRegion5.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion5.TooltipText = "Apply the current title, description and tags to all remaining files in the list" +
				"";
			this.textRegion5.Click += new System.EventHandler(this.OnApplyToRemaining);
			// 
			// removeLink
			// 
			this.removeLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.removeLink.BackColor = System.Drawing.Color.Transparent;
			this.removeLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.removeLink.HoverFont = null;
			this.removeLink.ImageBorder = 2;
			this.removeLink.ImageSize = new System.Drawing.Size(0, 0);
			this.removeLink.Location = new System.Drawing.Point(62, 306);
			this.removeLink.Name = "removeLink";
			this.removeLink.Size = new System.Drawing.Size(103, 17);
			this.removeLink.StringTrimming = System.Drawing.StringTrimming.Character;
			this.removeLink.TabIndex = 6;
			this.removeLink.Text = "&Remove this file";
			this.removeLink.TextColorDisabled = System.Drawing.Color.LightGray;
			this.removeLink.TooltipText = "Remove this file from list. It will not be publicly shared.";
			this.removeLink.Click += new System.EventHandler(this.OnSkipClicked);
			// 
			// previousButton
			// 
			this.previousButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.previousButton.BackColor = System.Drawing.Color.Transparent;
			this.previousButton.CapInset = 2;
			this.previousButton.ForceDown = false;
			this.previousButton.Location = new System.Drawing.Point(362, 289);
			this.previousButton.Name = "previousButton";
			this.previousButton.PictureID = "ButtonsGlobal_Back.png";
			this.previousButton.Size = new System.Drawing.Size(27, 31);
			this.previousButton.TabIndex = 8;
			this.previousButton.Text = "&P";
			this.previousButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.previousButton.TooltipText = "Back to the previous file";
			this.previousButton.Click += new System.EventHandler(this.OnPreviousClicked);
			// 
			// nextButton
			// 
			this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.nextButton.BackColor = System.Drawing.Color.Transparent;
			this.nextButton.CapInset = 2;
			this.nextButton.ForceDown = false;
			this.nextButton.Location = new System.Drawing.Point(470, 289);
			this.nextButton.Name = "nextButton";
			this.nextButton.PictureID = "ButtonsGlobal_Forward.png";
			this.nextButton.Size = new System.Drawing.Size(27, 31);
			this.nextButton.TabIndex = 10;
			this.nextButton.Text = "&N";
			this.nextButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.nextButton.TooltipText = "Forward to the next file";
			this.nextButton.Click += new System.EventHandler(this.OnNextClicked);
			// 
			// iText
			// 
			this.iText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.iText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.iText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.iText.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.iText.Location = new System.Drawing.Point(226, 51);
			this.iText.Name = "iText";
			this.iText.Size = new System.Drawing.Size(269, 22);
			this.iText.TabIndex = 1;
			this.iText.Tag = this.validatorTitle;
			this.iText.Text = "";
			// 
			// validatorTitle
			// 
			this.validatorTitle.AcceptBlank = false;
			this.validatorTitle.Enabled = true;
			this.validatorTitle.Validatee = this.iText;
			this.validatorTitle.ValidationErrorMessage = "Please enter text";
			this.validatorTitle.ValidationErrorTitle = "Text Required";
			// 
			// textRegion4
			// 
			this.textRegion4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.textRegion4.BackColor = System.Drawing.Color.Transparent;
			this.textRegion4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.textRegion4.ForwardFocus = true;
			this.textRegion4.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion4.HoverFont = null;
			this.textRegion4.ImageBorder = 2;
			this.textRegion4.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion4.Location = new System.Drawing.Point(226, 35);
			this.textRegion4.Name = "textRegion4";
			this.textRegion4.RollOver = false;
			this.textRegion4.Size = new System.Drawing.Size(152, 16);
			this.textRegion4.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion4.TabIndex = 0;
			this.textRegion4.TabStop = false;
			this.textRegion4.Text = "T&itle:";
			this.textRegion4.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion4.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// countLabel
			// 
			this.countLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.countLabel.BackColor = System.Drawing.Color.Transparent;
			this.countLabel.Enabled = false;
			this.countLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.countLabel.HoverFont = null;
			this.countLabel.ImageBorder = 2;
			this.countLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.countLabel.Location = new System.Drawing.Point(389, 297);
			this.countLabel.Name = "countLabel";
			this.countLabel.RollOver = false;
			this.countLabel.Size = new System.Drawing.Size(81, 16);
			this.countLabel.StringTrimming = System.Drawing.StringTrimming.Character;
			this.countLabel.TabIndex = 9;
			this.countLabel.TabStop = false;
			this.countLabel.Text = "";
			this.countLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.countLabel.TextColorHover = System.Drawing.Color.White;
			this.countLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// grouperBox2
			// 
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.imagePanel);
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(182)));
			this.grouperBox2.Location = new System.Drawing.Point(15, 37);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(201, 243);
			this.grouperBox2.TabIndex = 9;
			this.grouperBox2.TabStop = false;
			this.grouperBox2.Text = "";
			this.grouperBox2.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(182)));
			// 
			// imagePanel
			// 
			this.imagePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.imagePanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(182)));
			this.imagePanel.DisposeImage = false;
			this.imagePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Scaled;
			this.imagePanel.Location = new System.Drawing.Point(5, 4);
			this.imagePanel.Name = "imagePanel";
			this.imagePanel.RedrawOnFocusChange = false;
			this.imagePanel.Size = new System.Drawing.Size(191, 233);
			this.imagePanel.TabIndex = 0;
			this.imagePanel.Text = "";
			// 
			// tText
			// 
			this.tText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.tText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.tText.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.tText.Location = new System.Drawing.Point(226, 203);
			this.tText.MaxLength = WM_GROUPER_ACTIVATE_GDIALOG;
			this.tText.Multiline = true;
			this.tText.Name = "tText";
			this.tText.Size = new System.Drawing.Size(269, 73);
			this.tText.TabIndex = 5;
			this.tText.Tag = this.validatorTags;
			this.tText.Text = "";
			// 
			// validatorTags
			// 
			this.validatorTags.AcceptBlank = false;
			this.validatorTags.Enabled = true;
			this.validatorTags.Validatee = this.tText;
			this.validatorTags.ValidationErrorMessage = "Please enter text";
			this.validatorTags.ValidationErrorTitle = "Text Required";
			// 
			// dText
			// 
			this.dText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.dText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.dText.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.dText.Location = new System.Drawing.Point(226, 102);
			this.dText.MaxLength = WM_GROUPER_ACTIVATE_GDIALOG;
			this.dText.Multiline = true;
			this.dText.Name = "dText";
			this.dText.Size = new System.Drawing.Size(269, 74);
			this.dText.TabIndex = 3;
			this.dText.Tag = this.validatorDescription;
			this.dText.Text = "";
			// 
			// validatorDescription
			// 
			this.validatorDescription.AcceptBlank = false;
			this.validatorDescription.Enabled = true;
			this.validatorDescription.Validatee = this.dText;
			this.validatorDescription.ValidationErrorMessage = "Please enter text";
			this.validatorDescription.ValidationErrorTitle = "Text Required";
			// 
			// textRegion3
			// 
			this.textRegion3.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.textRegion3.BackColor = System.Drawing.Color.Transparent;
			this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion3.ForwardFocus = true;
			this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion3.HoverFont = null;
			this.textRegion3.ImageBorder = 2;
			this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion3.Location = new System.Drawing.Point(226, 187);
			this.textRegion3.Name = "textRegion3";
			this.textRegion3.RollOver = false;
			this.textRegion3.Size = new System.Drawing.Size(66, 16);
			this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion3.TabIndex = 4;
			this.textRegion3.TabStop = false;
			this.textRegion3.Text = "&Tags:";
			this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion3.TextColorHover = System.Drawing.Color.White;
			this.textRegion3.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// textRegion2
			// 
			this.textRegion2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.textRegion2.BackColor = System.Drawing.Color.Transparent;
			this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion2.ForwardFocus = true;
			this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion2.HoverFont = null;
			this.textRegion2.ImageBorder = 2;
			this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion2.Location = new System.Drawing.Point(226, 86);
			this.textRegion2.Name = "textRegion2";
			this.textRegion2.RollOver = false;
			this.textRegion2.Size = new System.Drawing.Size(95, 16);
			this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion2.TabIndex = 2;
			this.textRegion2.TabStop = false;
			this.textRegion2.Text = "D&escription:";
			this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion2.TextColorHover = System.Drawing.Color.White;
			this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// fileLabel
			// 
			this.fileLabel.BackColor = System.Drawing.Color.Transparent;
			this.fileLabel.Enabled = false;
			this.fileLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.fileLabel.HoverFont = null;
			this.fileLabel.ImageBorder = 2;
			this.fileLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.fileLabel.Location = new System.Drawing.Point(15, 283);
			this.fileLabel.Name = "fileLabel";
			this.fileLabel.RollOver = false;
			this.fileLabel.Size = new System.Drawing.Size(201, 17);
			this.fileLabel.StringTrimming = System.Drawing.StringTrimming.Character;
			this.fileLabel.TabIndex = 10;
			this.fileLabel.TabStop = false;
			this.fileLabel.Text = "image_001.jpg";
			this.fileLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.fileLabel.TextColorHover = System.Drawing.Color.White;
			this.fileLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// newAccountLink
			// 
			this.newAccountLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.newAccountLink.BackColor = System.Drawing.Color.Transparent;
			this.newAccountLink.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.newAccountLink.HoverFont = null;
			this.newAccountLink.ImageBorder = 2;
			this.newAccountLink.ImageSize = new System.Drawing.Size(0, 0);
			this.newAccountLink.Location = new System.Drawing.Point(20, 379);
			this.newAccountLink.Name = "newAccountLink";
			this.newAccountLink.Size = new System.Drawing.Size(227, 29);
			this.newAccountLink.StringTrimming = System.Drawing.StringTrimming.Character;
			this.newAccountLink.TabIndex = 1;
			this.newAccountLink.Text = "You have agreed to our terms of service  ( No pirated or pornographic material )" +
				"";
			this.newAccountLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.newAccountLink.TooltipText = "View the terms of service";
			this.newAccountLink.Click += new System.EventHandler(this.OnTermsClicked);
			// 
			// doneButton
			// 
			this.doneButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.doneButton.BackColor = System.Drawing.Color.Transparent;
			this.doneButton.CapInset = 2;
			this.doneButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.doneButton.ForceDown = false;
			this.doneButton.Location = new System.Drawing.Point(360, 381);
			this.doneButton.Name = "doneButton";
			this.doneButton.Size = new System.Drawing.Size(83, 29);
			this.doneButton.TabIndex = 2;
			this.doneButton.Text = "&Done";
			this.doneButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.doneButton.TooltipText = "Share the described files and close the window";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.CapInset = 2;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ForceDown = false;
			this.cancelButton.Location = new System.Drawing.Point(453, 381);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(83, 29);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.cancelButton.TooltipText = "Cancel sharing";
			// 
			// GMediaScribe
			// 
			this.AcceptButton = this.doneButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(556, 419);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.doneButton);
			this.Controls.Add(this.newAccountLink);
			this.Controls.Add(this.textRegion1);
			this.Controls.Add(this.grouperBox1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "GMediaScribe";
			this.Resizable = false;
			this.Text = "Describe and Tag";
			this.grouperBox1.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private bool validatorTags_OnValidateText( string v )
		{
			// The tag rule lives in GMediaDescription; the constructor sets the matching message.
			return GMediaDescription.AreTagsValid( v );
		}

		private bool validatorDescription_OnValidateText( string v )
		{
			return GMediaDescription.IsDescriptionValid( v );
		}

		private void OnTermsClicked(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.BrowseUrlCommand( App.AppInstance.PublicSiteURL + "/tos/" );
		}

		private void OnApplyToRemaining(object sender, System.EventArgs e)
		{
			// The same checks as Next apply before the current box contents are copied onto every
			// later file.
			if ( Validator.AllValid( dText, true ) != null )
				return;
			if ( Validator.AllValid( tText, true ) != null )
				return;

			Save( current );
			for ( int i = this.items.IndexOf( this.current ) + 1; i < this.items.Count; i++ )
			{
				SharedFile sf = this.items[ i ] as SharedFile;
				Save( sf );
			}
			// After applying, the last file is shown, since every file up to it now carries the
			// same metadata.
			SetItem( items[items.Count - 1]  as SharedFile );
		}

		private void Save( SharedFile file )
		{
			if ( file != null )
			{
				file.Description = this.dText.Text;
				file.Tags = this.tText.Text;
				// The title is written only when it differs from the file-name default that
				// SetItem filled in.
				if (this.iText.Text != this._strDefaultTitle)
				{
					file.Title = this.iText.Text;
				}
			}
		}
	}
}
