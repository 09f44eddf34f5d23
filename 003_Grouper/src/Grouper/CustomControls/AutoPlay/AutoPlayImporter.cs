/*
 * Runs a media import as a four-step wizard dialog: pick files, choose a target and name, copy,
 * then share. AutoPlayImporter keeps a single state field and sends Next, Back and Cancel through
 * ConfigureForState. That method runs the leaving state's checks, which can veto the move, before
 * the entering state's setup, and each step is a page in a tabbed browser. Copier wraps a
 * background GFileCopier and marshals its callbacks onto the UI thread. When copying stops, it
 * raises OnCopyStopped and then calls the importer's OnNextClicked, so the wizard moves on to
 * sharing by itself. A static helper registers the executable as an AutoPlay handler in the
 * registry.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Grouper.Network;
using Grouper.CustomControls;
using BriraRex.Core;
using BriraRex.Controls;
using Microsoft.Win32;
using Client = BriraRex;

namespace Grouper.CustomControls.AutoPlay
{
	/// <summary>
	/// Summary description for AutoPlayImportDialog.
	/// </summary>
	public class AutoPlayImporter : GDialog
	{
		private System.ComponentModel.Container components;
		private BitmapButton nextButton;
		private BitmapButton backButton;
		protected string rootPath;
		private BitmapButton cancelButton;
		private GTabbedBrowser tabber;
		protected Shell32.ShellClass shell32; 

		public string RootPath
		{
			get
			{
				return rootPath;
			}
		}

		private AutoPlayImporter()
		{
			// The original set up a shell-window library here (Settings.Init, GWindow.SetCSIDLs from
			// HostSettings.Windows). That library is not part of the project and nothing in the
			// importer reads it, so there is nothing to set up.

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The size set by the designer is kept so that the locating step can always return the
			// window to it, however the user resized the selecting step.
			defSize = Size;
		}

		public  AutoPlayImporter(string p) :
			this()
		{
			shell32 = new Shell32.ShellClass();

			// The pages are added in wizard order, and each is reached later only through
			// tabber.Select in ConfigureForState.
			selector = new AutoPlayFileSelector();
			selector.OnSearchStopped += new GFileSearcher.StopDelegate(selector_OnSearchStopped);

			selectorView = new GTabbedView(string.Empty, selector);
			tabber.Add(selectorView);
			
			locator = new Locator();
			locatorView = new GTabbedView(string.Empty, locator);
			tabber.Add(locatorView);

			copier = new Copier();
			// Copier needs this back-reference because OnCopierStop calls OnNextClicked on it once
			// copying ends.
			copier.importer = this;
			copierView = new GTabbedView(string.Empty, copier);
			copier.OnCopyStopped += new GFileCopier.StopDelegate(copier_OnCopyStopped);
			tabber.Add(copierView);

			shareFinish = new ShareFinish();
			shareFinishView = new GTabbedView(string.Empty, shareFinish);
			tabber.Add(shareFinishView);

			// rootPath is only read when the Selecting state is entered from OnLoad, so setting it
			// after the pages are built is enough.
			rootPath = p;

			// The Selecting exit check counts CheckedItems, so without these checkboxes the user
			// could never get past the first step.
			selector.browser.List.Columns[0].Checkboxes = true;

			BriraRex.Core.App.AppInstance.HostSettings.Stats.IncrCameraImports();
		}

		#region Disposal, OnLoad and ConfigureForState
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnLoad(EventArgs e)
		{
			// state is still None here, so ConfigureForState skips all exit actions and only sets
			// up the first page.
			ConfigureForState( States.Selecting );
			base.OnLoad(e);
		}

		protected void SetSize(Size s)
		{
			// Takes the current centre so the window grows or shrinks around it rather than around
			// its top-left corner.
			int cx = Left + Width/2;
			int cy = Top + Height/2;

			// Limits are cleared so the new bounds are not clipped by an earlier MinimumSize; the
			// Selecting state sets its minimum again after calling this.
			MinimumSize = new Size(0,0);
			MaximumSize = new Size(0,0);

			Rectangle r = new Rectangle(cx - s.Width/2, cy-s.Height/2, s.Width, s.Height);

			// Keep the window within the desktop working area.

			Screen screen = Screen.FromControl( this );
			Rectangle wa;

			if ( screen != null )
			{
				wa = screen.WorkingArea;

				if ( r.Height > wa.Height )
					r.Height = wa.Height;

				if ( r.Width > wa.Width )
					r.Width = wa.Width;

				// Clamping size first, then moving the rectangle back inside the work area, keeps
				// it fully on screen. For example, with a 1280x720 area at the origin, s=600x800
				// and centre (400,400), the height becomes 720 and Y stays 0.
				if ( r.Bottom > wa.Bottom )
					r.Y = wa.Bottom - r.Height;

				if ( r.Right > wa.Right )
					r.X = wa.Right - r.Width;

				if ( r.X < wa.Left )
					r.X = wa.Left;

				if ( r.Y < wa.Top )
					r.Y = wa.Top;
			}

			Bounds = r;
		}

		protected void ConfigureForState(States s)
		{
			// On exit from state actions

			switch( state )
			{
				case States.Selecting:
					if (selector.browser.List.CheckedItems.Count == 0)
					{
						EWM.MessageBox("You must select at least one file to import.\n\nClick the check box on an item to select it.",
							"No Files Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);

						return;
					}

					selectionSize = Size;
					break;
				case States.LocatingAndNaming:
					// This also runs on Back, so returning to Selecting needs locator.Next() to
					// succeed as well.
					if (!locator.Next())
					{
						return;
					}
					break;
				case States.Copying:
					if (copier.Copying)
					{
						copier.StopCopy();
					}
					break;
				default:
					break;
			}

			// The state changes only after every exit check has passed.
			state = s;

			// On Enter into state actions

			switch( state )
			{
				case States.Selecting:
					selector.Init( rootPath );

					backButton.Enabled = false;
					cancelButton.Enabled = true;
					// Next stays disabled until the file scan ends; selector_OnSearchStopped then
					// enables it.
					nextButton.Enabled = selector.ScanComplete();
					tabber.Select( selectorView, false );

					// selectionSize is empty until Selecting has been left once, so the first time
					// the designer size is kept.
					if ( selectionSize.IsEmpty == false )
						SetSize( selectionSize );
				
					MinimumSize = new Size( 611, 511 );
					Resizable = true;
					break;
				case States.LocatingAndNaming:
					// The window is restored first so that it takes the default size and does not
					// stay maximized.
					if ( WindowState == FormWindowState.Maximized )
						WindowState = FormWindowState.Normal;

					SetSize( defSize );
					Resizable = false;

					backButton.Enabled = nextButton.Enabled = cancelButton.Enabled = true;

					locator.Init();

					tabber.Select(locatorView, false );
					break;
				case States.Copying:
					// Back and Next stay off until copier_OnCopyStopped turns them on again.
					backButton.Enabled = nextButton.Enabled = false;
					cancelButton.Enabled = true;

					copier.Init( selector.Sources(), locator.TargetPath(), locator.BaseName() );
					tabber.Select( copierView, false );
					break;
				case States.Sharing:
					backButton.Enabled = false;
					nextButton.Enabled = false;
					// Once complete is set, the Cancel button acts as Finish, returns OK, and
					// closing no longer asks for confirmation.
					complete = true;

					cancelButton.Text = "Finish";

					shareFinish.Init( locator.TargetPath(), copier.CopiedFiles );

					tabber.Select( shareFinishView, false );
					break;
			}
		}
		#endregion

		#region DebugContextMenuCode

		public static void SetupDebugAutoPlayRegistry()
		{
			try
			{
				RegistryKey rk;
				
				// The handler name is added to the picture-arrival and video-arrival event lists,
				// then the handler itself and its Open command are defined. Each step runs only if
				// the key before it could be created, and any exception is swallowed, so the call
				// never throws.
				rk = Registry.LocalMachine.CreateSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\EventHandlers\ShowPicturesOnArrival" );
				if ( rk != null )
				{
					rk.SetValue( "PriterenAutoPlay" , string.Empty );
					rk.Close();
					rk = null;

					rk = Registry.LocalMachine.CreateSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\Handlers\PriterenAutoPlay" );
					if ( rk != null )
					{
						rk.SetValue( "Action" , "Import, Open, Share" );
						rk.SetValue( "DefaultIcon", string.Format("{0},0", System.Windows.Forms.Application.ExecutablePath ) );
						rk.SetValue( "InvokeProgID", "PriterenAutoPlay" );
						rk.SetValue( "InvokeVerb", "Open" );
						rk.SetValue( "Provider", "Priteren Networks" );
						rk.Close();
						rk = null;

						rk = Registry.LocalMachine.CreateSubKey( @"SOFTWARE\Classes\PriterenAutoPlay\Shell\Open\command" );
						if ( rk != null )
						{
							// The default value of the command key starts this executable with
							// -autoplay and the Windows-supplied %1 argument.
							rk.SetValue( null, string.Format("\"{0}\" -autoplay %1", System.Windows.Forms.Application.ExecutablePath ) );
							rk.Close();

							rk = Registry.LocalMachine.CreateSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\EventHandlers\PlayVideoFilesOnArrival" );
							if ( rk != null )
							{
								rk.SetValue( "PriterenAutoPlay" , string.Empty );
								rk.Close();
							}
						}
					}
				}
			}
			catch
			{
			}
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.nextButton = new Grouper.CustomControls.BitmapButton();
			this.cancelButton = new Grouper.CustomControls.BitmapButton();
			this.backButton = new Grouper.CustomControls.BitmapButton();
			this.tabber = new Grouper.CustomControls.GTabbedBrowser();
			this.SuspendLayout();
			// 
			// nextButton
			// 
			this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.nextButton.CapInset = 2;
			this.nextButton.ForceDown = false;
			this.nextButton.Location = new System.Drawing.Point(439, 444);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new System.Drawing.Size(74, 27);
			this.nextButton.TabIndex = 1;
			this.nextButton.Text = "&Next";
			this.nextButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.nextButton.Click += new System.EventHandler(this.OnNextClicked);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.CapInset = 2;
			this.cancelButton.ForceDown = false;
			this.cancelButton.Location = new System.Drawing.Point(519, 444);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(74, 27);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.cancelButton.Click += new System.EventHandler(this.OnCancelClicked);
			// 
			// backButton
			// 
			this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.backButton.CapInset = 2;
			this.backButton.ForceDown = false;
			this.backButton.Location = new System.Drawing.Point(359, 444);
			this.backButton.Name = "backButton";
			this.backButton.Size = new System.Drawing.Size(74, 27);
			this.backButton.TabIndex = 0;
			this.backButton.Text = "&Back";
			this.backButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.backButton.Click += new System.EventHandler(this.OnBackClicked);
			// 
			// tabber
			// 
			this.tabber.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabber.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.tabber.Location = new System.Drawing.Point(0, 0);
			this.tabber.Name = "tabber";
			this.tabber.ShowBalls = true;
			this.tabber.Size = new System.Drawing.Size(598, 437);
			this.tabber.TabIndex = 0;
			this.tabber.TabsVisible = false;
			this.tabber.Text = "";
			// 
			// AutoPlayImporter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(599, 479);
			this.Controls.Add(this.tabber);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.nextButton);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimumSize = new System.Drawing.Size(611, 511);
			this.Name = "AutoPlayImporter";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Priteren Media Importer";
			this.ResumeLayout(false);

		}
		#endregion

		#region Next/Back/Cancel Event Handlers
		/// <summary>
		/// None exists only as the start value, so the first ConfigureForState call finds no exit
		/// action to run.
		/// </summary>
		public enum States { None, Selecting, LocatingAndNaming, Copying, Sharing }
		protected States state = States.None;

		protected Size defSize;
		protected Size selectionSize;
		//
		// Selecting Screen
		//
		protected AutoPlayFileSelector selector = null;
		protected GTabbedView selectorView;

		//
		// Locating and Naming
		//
		protected Locator locator = null;
		protected GTabbedView locatorView;

		//
		// Copying
		//
		protected Copier copier = null;
		protected GTabbedView copierView;

		//
		// Lastly, the finish...
		//
		protected ShareFinish shareFinish = null;
		protected GTabbedView shareFinishView;

		/// <summary>
		/// Copying to Sharing is reached by the user, or by Copier.OnCopierStop calling this method
		/// directly; Sharing has no next step.
		/// </summary>
		public void OnNextClicked( object sender, EventArgs e )
		{
			switch( state )
			{
				case States.Selecting:
					ConfigureForState( States.LocatingAndNaming );
					break;
				case States.LocatingAndNaming:
					ConfigureForState( States.Copying );
					break;
				case States.Copying:
					ConfigureForState( States.Sharing );
					break;
			}
		}

		private void OnBackClicked(object sender, EventArgs e)
		{
			switch( state )
			{
				case States.LocatingAndNaming:
					ConfigureForState( States.Selecting );
					break;
				case States.Copying:
					ConfigureForState( States.LocatingAndNaming );
					break;
			}
		}

		/// <summary>
		/// Raised when the file search ends, whether it finished or was stopped.
		/// </summary>
		private void selector_OnSearchStopped()
		{
			nextButton.Enabled = true;
		}

		protected bool complete = false;
		private void OnCancelClicked(object sender, EventArgs e)
		{
			if ( complete )
			{
				// Setting DialogResult on a modal form closes it, which leads to OnClosing.
				DialogResult = DialogResult.OK;
			} 
			else 
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// An unfinished import asks the user before closing; answering no sets e.Cancel and
			// keeps the dialog open.
			if (!complete)
			{
				if (GNotifyDialog.ShowNotification(GNotifyDialog.NotifyType.Exit) == System.Windows.Forms.DialogResult.Yes)
				{
					// Have to stop
					//
					if (!selector.ScanComplete())
					{
						selector.StopSearch();
					}
					if (copier.Copying)
					{
						copier.StopCopy();
					}
					if (DialogResult != DialogResult.Cancel)
					{
						DialogResult = DialogResult.Cancel;
					}
					e.Cancel = false;
				}
				else
				{
					e.Cancel = true;
				}
			}

			// The base class is called last, so Closing handlers see the e.Cancel decided above.
			base.OnClosing(e);
		}

		private void copier_OnCopyStopped()
		{
			backButton.Enabled = nextButton.Enabled = true;
		}

		#endregion
	}

	#region Copier and Message Box Classes
	/// <summary>
	/// Summary description for Copier.
	/// </summary>
	public class Copier : UIBaseControl
	{
		protected Network.Group group;
		protected string destination;
		public AutoPlayImporter importer = null;
		protected GFileCopier copyThread;

		private TextRegion pathLabel;
		private GText destbox;
		private TextRegion textRegion1;
		private GText currentFileTextBox;
		private BriraRex.Controls.UI2.GProgress allProgress;
		private TextRegion allProgressLabel;
		private TextRegion finalLabel;

		private System.ComponentModel.Container components = null;

		public event GFileCopier.StopDelegate OnCopyStopped;

		protected bool initialized = false;

		public Copier()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Copying reports true from the moment copyThread is assigned, and stays true until
		/// OnCopierStop clears it.
		/// </summary>
		public void Init( System.Collections.ArrayList _sources, string _destination, string _basename )
		{
			destination = _destination;
			// Only the last segment of the destination path is shown.
			destbox.Text = Path.GetFileName( _destination );

			allProgress.Maximum = _sources.Count;
			allProgress.Value = 0;
			allProgress.Animate = true;

			allProgressLabel.Text = currentFileTextBox.Text = string.Empty;

			copyThread = new GFileCopier( 
				_sources, 
				_destination, 
				_basename,
				new GFileCopier.FeedBackDelegate( OnCopierFeedBack ),
				new GFileCopier.CopyCompleteDelegate( OnCopyComplete) ,
				new GFileCopier.OverWriteDelegate( OnOverWrite ),
				new GFileCopier.StopDelegate( OnCopierStop ) 
				);
		}

		protected GFileCopier.OverWriteResult OnOverWrite(string p)
		{
			if ( InvokeRequired )
			{
				// Invoke, not BeginInvoke, is used because the copy thread needs the user's
				// overwrite choice returned to it.
				return (GFileCopier.OverWriteResult) Invoke( new GFileCopier.OverWriteDelegate(OnOverWrite),  new object[] { p } );
			}

			using ( OverConfirmDialog cd = new OverConfirmDialog() )
			{
				cd.Run( p, this );
				return cd.Result;
			}
		}

		protected void OnCopierFeedBack(string file, int index)
		{
			if ( InvokeRequired )
			{
				// BeginInvoke lets the copy thread go on without waiting for the UI to repaint.
				BeginInvoke( new GFileCopier.FeedBackDelegate(OnCopierFeedBack) , new object[] { file, index } );
				return;
			}

			currentFileTextBox.Text = Path.GetFileName(file);
			// index counts from zero, so the first of 5 files shows value 1 and "Currently copying
			// file 1 of 5:".
			allProgress.Value = index + 1;
			allProgressLabel.Text = string.Format("Currently copying file {0} of {1}:", index + 1, allProgress.Maximum );
		}

		protected System.Collections.ArrayList copied = new System.Collections.ArrayList();

		protected void OnCopyComplete( string file )
		{
			if ( InvokeRequired )
			{
				BeginInvoke( new GFileCopier.CopyCompleteDelegate( OnCopyComplete ), new object[] { file } );
				return;
			}

			// Only files that exist after the copy are recorded, and this list is what ShareFinish
			// receives through CopiedFiles.
			if ( File.Exists( file ) == true )
			{
				copied.Add( file );
			}
		}

		public System.Collections.ArrayList CopiedFiles
		{
			get
			{
				return copied;
			}
		}

		protected void OnCopierStop()
		{
			if ( InvokeRequired )
			{
				BeginInvoke( new GFileCopier.StopDelegate( OnCopierStop ) );
				return;
			}

			// copyThread is cleared before OnNextClicked runs, so the Copying exit action sees
			// Copying as false and does not call StopCopy again.
			if ( copyThread != null )
			{
				if ( OnCopyStopped != null )
				{
					OnCopyStopped();
				}
				copyThread = null;
			}

			allProgress.Animate = false;

			// This moves the wizard to Sharing. OnCopyStopped has just enabled Back and Next, but
			// the Sharing setup disables both again.
			importer.OnNextClicked( this, EventArgs.Empty );
		}

		public bool Copying
		{
			get
			{
				return copyThread != null;
			}
		}

		protected bool wasStopped = false;

		public void StopCopy()
		{
			wasStopped = true;
			
			if ( copyThread != null )
			{
				try
				{
					// The stop flag gives the thread two seconds to finish on its own before it is
					// aborted, and any error from the abort is ignored.
					copyThread.stop = true;
					System.Threading.Thread.Sleep(2000);
					copyThread.thread.Abort();
				}
				catch
				{ }
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pathLabel = new Grouper.CustomControls.TextRegion();
			this.destbox = new Grouper.CustomControls.GText();
			this.currentFileTextBox = new Grouper.CustomControls.GText();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.allProgressLabel = new Grouper.CustomControls.TextRegion();
			this.allProgress = new BriraRex.Controls.UI2.GProgress();
			this.finalLabel = new Grouper.CustomControls.TextRegion();
			this.SuspendLayout();
			// 
			// pathLabel
			// 
			this.pathLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.pathLabel.BackColor = System.Drawing.Color.Transparent;
			this.pathLabel.Enabled = false;
			this.pathLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.pathLabel.HAlign = System.Drawing.StringAlignment.Near;
			this.pathLabel.HoverFont = null;
			this.pathLabel.ImageBorder = 2;
			this.pathLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.pathLabel.Location = new System.Drawing.Point(12, 13);
			this.pathLabel.Name = "pathLabel";
			this.pathLabel.Size = new System.Drawing.Size(71, 16);
			this.pathLabel.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.pathLabel.TabIndex = 5;
			this.pathLabel.Text = "Copying To:";
			this.pathLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.pathLabel.TextColorHover = System.Drawing.Color.White;
			this.pathLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// destbox
			// 
			this.destbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.destbox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.destbox.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.destbox.EmptyText = "";
			this.destbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.destbox.Location = new System.Drawing.Point(12, 30);
			this.destbox.Name = "destbox";
			this.destbox.ReadOnly = true;
			this.destbox.Size = new System.Drawing.Size(347, 22);
			this.destbox.TabIndex = 6;
			this.destbox.TabStop = false;
			this.destbox.Text = "";
			// 
			// currentFileTextBox
			// 
			this.currentFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.currentFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.currentFileTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.currentFileTextBox.EmptyText = "";
			this.currentFileTextBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.currentFileTextBox.Location = new System.Drawing.Point(12, 104);
			this.currentFileTextBox.Name = "currentFileTextBox";
			this.currentFileTextBox.ReadOnly = true;
			this.currentFileTextBox.Size = new System.Drawing.Size(347, 22);
			this.currentFileTextBox.TabIndex = 8;
			this.currentFileTextBox.TabStop = false;
			this.currentFileTextBox.Text = "";
			// 
			// textRegion1
			// 
			this.textRegion1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(12, 87);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.Size = new System.Drawing.Size(36, 16);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.textRegion1.TabIndex = 7;
			this.textRegion1.Text = "File:";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// allProgressLabel
			// 
			this.allProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.allProgressLabel.BackColor = System.Drawing.Color.Transparent;
			this.allProgressLabel.Enabled = false;
			this.allProgressLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.allProgressLabel.HAlign = System.Drawing.StringAlignment.Near;
			this.allProgressLabel.HoverFont = null;
			this.allProgressLabel.ImageBorder = 2;
			this.allProgressLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.allProgressLabel.Location = new System.Drawing.Point(12, 165);
			this.allProgressLabel.Name = "allProgressLabel";
			this.allProgressLabel.Size = new System.Drawing.Size(343, 16);
			this.allProgressLabel.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.allProgressLabel.TabIndex = 11;
			this.allProgressLabel.Text = "Currently copying 0 of 0:";
			this.allProgressLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.allProgressLabel.TextColorHover = System.Drawing.Color.White;
			this.allProgressLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// allProgress
			// 
			this.allProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.allProgress.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.allProgress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.allProgress.Location = new System.Drawing.Point(12, 183);
			this.allProgress.Name = "allProgress";
			this.allProgress.Size = new System.Drawing.Size(347, 22);
			this.allProgress.TabIndex = 13;
			this.allProgress.TabStop = false;
			this.allProgress.Text = "gProgress1";
			// 
			// finalLabel
			// 
			this.finalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.finalLabel.BackColor = System.Drawing.Color.Transparent;
			this.finalLabel.Enabled = false;
			this.finalLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.finalLabel.HAlign = System.Drawing.StringAlignment.Near;
			this.finalLabel.HoverFont = null;
			this.finalLabel.ImageBorder = 2;
			this.finalLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.finalLabel.Location = new System.Drawing.Point(12, 246);
			this.finalLabel.Name = "finalLabel";
			this.finalLabel.Size = new System.Drawing.Size(342, 16);
			this.finalLabel.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.finalLabel.TabIndex = 14;
			this.finalLabel.Text = "Sharing Imported Files ...";
			this.finalLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.finalLabel.TextColorHover = System.Drawing.Color.White;
			this.finalLabel.VAlign = System.Drawing.StringAlignment.Near;
			this.finalLabel.Visible = false;
			// 
			// Copier
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.finalLabel);
			this.Controls.Add(this.allProgress);
			this.Controls.Add(this.allProgressLabel);
			this.Controls.Add(this.currentFileTextBox);
			this.Controls.Add(this.textRegion1);
			this.Controls.Add(this.destbox);
			this.Controls.Add(this.pathLabel);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "Copier";
			this.Size = new System.Drawing.Size(373, 390);
			this.ResumeLayout(false);

		}
		#endregion
	}
	#endregion
}
