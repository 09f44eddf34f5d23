using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using WMPLib;

namespace Grouper.CustomControls {
	public partial class ShareBrowser : PrimaryPanel, GICompare, GIDrawSubItems {
		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.browserModeButton = new Grouper.CustomControls.BitmapButton();
			this.btnUp = new Grouper.CustomControls.BitmapButton();
			this.sliderControl = new Grouper.CustomControls.SliderControl();
			this.pathPanel = new System.Windows.Forms.Panel();
			this.busyControl = new Grouper.CustomControls.BusyControl();
			this.lblPath = new Grouper.CustomControls.TextRegion();
			this.backButton = new Grouper.CustomControls.BitmapButton();
			this.forwardButton = new Grouper.CustomControls.BitmapButton();
			this.backListButton = new Grouper.CustomControls.BitmapButton();
			this.forwardListButton = new Grouper.CustomControls.BitmapButton();
			this.sep1 = new Grouper.CustomControls.BitmapPanel();
			this.selectNoneButton = new Grouper.CustomControls.BitmapButton();
			this.sep2 = new Grouper.CustomControls.BitmapPanel();
			this.selectAllButton = new Grouper.CustomControls.BitmapButton();
			this.contextMenuPanel = new Grouper.CustomControls.ScrollingCollapsingPanelContainer();
			this.guiOpen = new Grouper.CustomControls.GUIElement();
			this.guiUnshare = new Grouper.CustomControls.GUIElement();
			this.guiBrowse = new Grouper.CustomControls.GUIElement();
			this.guiBrowseTo = new Grouper.CustomControls.GUIElement();
			this.guiUpload = new Grouper.CustomControls.GUIElement();
			this.guiBrowseToFolder = new Grouper.CustomControls.GUIElement();
			this.guiWebSearch = new Grouper.CustomControls.GUIElement();
			this.guiOpenWith = new Grouper.CustomControls.GUIElement();
			this.guiPasteShortcut = new Grouper.CustomControls.GUIElement();
			this.pnlBrowse = new Grouper.CustomControls.CollapsingPanel();
			this.pnlFileTasks = new Grouper.CustomControls.CollapsingPanel();
			this.pnlGlog = new Grouper.CustomControls.CollapsingPanel();
			this.guiDownload = new Grouper.CustomControls.GUIElement();
			this.guiDownloadTo = new Grouper.CustomControls.GUIElement();
			this.guiPlay = new Grouper.CustomControls.GUIElement();
			this.guiFavorite = new Grouper.CustomControls.GUIElement();
			this.guiSearchFavorite = new Grouper.CustomControls.GUIElement();
			this.guiSearchDescription = new Grouper.CustomControls.GUIElement();
			this.guiGlogExplore = new Grouper.CustomControls.GUIElement();
			this.guiSlideShow = new Grouper.CustomControls.GUIElement();
			this.guiGlogThis = new Grouper.CustomControls.GUIElement();
			this.guiSendLink = new Grouper.CustomControls.GUIElement();
			this.guiMiniMailLink = new Grouper.CustomControls.GUIElement();
			this.guiGlogReply = new Grouper.CustomControls.GUIElement();
			this.guiGlogModify = new Grouper.CustomControls.GUIElement();
			this.guiGlogDelete = new Grouper.CustomControls.GUIElement();
			this.guiGlogNewEntry = new Grouper.CustomControls.GUIElement();
			this.pnlListen = new Grouper.CustomControls.CollapsingPanel();
			this.guiFavoriteMusic = new Grouper.CustomControls.GUIElement();
			this.guiRandomMusic = new Grouper.CustomControls.GUIElement();
			this.guiRecentMusic = new Grouper.CustomControls.GUIElement();
			this.guiPopularMusic = new Grouper.CustomControls.GUIElement();
			this.favoriteMenu = new System.Windows.Forms.ContextMenu();
			this.guiRecentShares = new Grouper.CustomControls.GUIElement();
			this.guiComment = new Grouper.CustomControls.GUIElement();
			this.guiReadComment = new Grouper.CustomControls.GUIElement();
			this.guiShare = new Grouper.CustomControls.GUIElement();
			this.guiPopular = new Grouper.CustomControls.GUIElement();
			this.searchControl = new Grouper.CustomControls.SearchControl();
			this.list = new Grouper.CustomControls.GList();
			this.guiElementDetails = new Grouper.CustomControls.GUIElement();
			this.webSearch = new Grouper.CustomControls.WebSearchControl();
			this.pathPanel.SuspendLayout();
			this.list.SuspendLayout();
			this.SuspendLayout();
			// 
			// browserModeButton
			// 
            this.browserModeButton.BackColor = System.Drawing.Color.Transparent;
			this.browserModeButton.ForceDown = false;
			this.browserModeButton.Location = new System.Drawing.Point(87, 3);
			this.browserModeButton.Name = "browserModeButton";
			this.browserModeButton.PictureID = "DbtnListview.png";
			this.browserModeButton.Size = new System.Drawing.Size(14, 14);
			this.browserModeButton.TabIndex = 17;
			this.browserModeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.browserModeButton.TooltipText = "";
			this.browserModeButton.Click += new System.EventHandler(this.OnBrowserModeClicked);
			// 
			// btnUp
			// 
            this.btnUp.BackColor = System.Drawing.Color.Transparent;
			this.btnUp.ForceDown = false;
			this.btnUp.Location = new System.Drawing.Point(69, 3);
			this.btnUp.Name = "btnUp";
			this.btnUp.PictureID = "DbtnUplevel.png";
			this.btnUp.Size = new System.Drawing.Size(14, 14);
			this.btnUp.TabIndex = kSMALL_SIZE;
			this.btnUp.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.btnUp.TooltipText = "Up one level";
			this.btnUp.UserClicked += new System.EventHandler(this.btnUp_UserClicked);
			// 
			// sliderControl
			// 
			this.sliderControl.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.sliderControl.BackColor = System.Drawing.Color.Transparent;
			this.sliderControl.Location = new System.Drawing.Point(581, 3);
			this.sliderControl.Name = "sliderControl";
			this.sliderControl.Size = new System.Drawing.Size(113, 13);
            this.sliderControl.SliderValue = 0.5F;
			this.sliderControl.SmallSlider = false;
			this.sliderControl.TabIndex = 20;
			this.sliderControl.TooltipText = "Slide to increase and decrease thumbnail size in share browser";
			this.sliderControl.ValueChanged += new Grouper.CustomControls.SliderControl.OnValueChanged(this.OnSliderMoved);
			// 
			// pathPanel
			// 
			this.pathPanel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.pathPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(226)))), ((int)(((byte)(246)))));
			this.pathPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pathPanel.Controls.Add(this.busyControl);
			this.pathPanel.Controls.Add(this.lblPath);
			this.pathPanel.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.pathPanel.Location = new System.Drawing.Point(0, kSMALL_SIZE);
			this.pathPanel.Name = "pathPanel";
			this.pathPanel.Size = new System.Drawing.Size(707, 19);
			this.pathPanel.TabIndex = 21;
			// 
			// busyControl
			// 
			this.busyControl.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.busyControl.Busy = false;
			this.busyControl.Location = new System.Drawing.Point(608, 3);
			this.busyControl.Name = "busyControl";
			this.busyControl.Size = new System.Drawing.Size(85, 12);
			this.busyControl.TabIndex = 1;
			// 
			// lblPath
			// 
			this.lblPath.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.lblPath.BackColor = System.Drawing.Color.Transparent;
			this.lblPath.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblPath.HAlign = System.Drawing.StringAlignment.Near;
			this.lblPath.HoverFont = null;
			this.lblPath.ImageBorder = 2;
			this.lblPath.ImageSize = new System.Drawing.Size(0, 0);
			this.lblPath.IsTextBitmapped = false;
			this.lblPath.Location = new System.Drawing.Point(0, 0);
			this.lblPath.Name = "lblPath";
			this.lblPath.RollOver = false;
			this.lblPath.Size = new System.Drawing.Size(574, 17);
			this.lblPath.StringTrimming = System.Drawing.StringTrimming.None;
			this.lblPath.TabIndex = 0;
			this.lblPath.TextColor = System.Drawing.Color.Black;
			this.lblPath.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
			this.lblPath.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
			// 
			// backButton
			// 
            this.backButton.BackColor = System.Drawing.Color.Transparent;
			this.backButton.ForceDown = false;
			this.backButton.Location = new System.Drawing.Point(8, 3);
			this.backButton.Name = "backButton";
			this.backButton.PictureID = "DbtnBack.png";
			this.backButton.Size = new System.Drawing.Size(13, 14);
			this.backButton.TabIndex = 22;
			this.backButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.backButton.TooltipText = "Back to previous location";
			this.backButton.UserClicked += new System.EventHandler(this.OnHistoryBack);
			// 
			// forwardButton
			// 
            this.forwardButton.BackColor = System.Drawing.Color.Transparent;
			this.forwardButton.ForceDown = false;
			this.forwardButton.Location = new System.Drawing.Point(46, 3);
			this.forwardButton.Name = "forwardButton";
			this.forwardButton.PictureID = "DbtnForward.png";
			this.forwardButton.Size = new System.Drawing.Size(13, 14);
			this.forwardButton.TabIndex = 23;
			this.forwardButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.forwardButton.TooltipText = "Forward to next Location";
			this.forwardButton.UserClicked += new System.EventHandler(this.OnHistoryForward);
			// 
			// backListButton
			// 
            this.backListButton.BackColor = System.Drawing.Color.Transparent;
			this.backListButton.ForceDown = false;
			this.backListButton.Location = new System.Drawing.Point(21, 3);
			this.backListButton.Name = "backListButton";
			this.backListButton.PictureID = "DbtnBackHistory.png";
			this.backListButton.Size = new System.Drawing.Size(__iColPath, 14);
			this.backListButton.TabIndex = 24;
			this.backListButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.backListButton.TooltipText = "Go Back to a Specific Location";
			this.backListButton.UserClicked += new System.EventHandler(this.OnBackListClicked);
			// 
			// forwardListButton
			// 
            this.forwardListButton.BackColor = System.Drawing.Color.Transparent;
			this.forwardListButton.ForceDown = false;
			this.forwardListButton.Location = new System.Drawing.Point(kLARGE_SIZE, 3);
			this.forwardListButton.Name = "forwardListButton";
			this.forwardListButton.PictureID = "DbtnForwardHistory.png";
			this.forwardListButton.Size = new System.Drawing.Size(__iColPath, 14);
			this.forwardListButton.TabIndex = 25;
			this.forwardListButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.forwardListButton.TooltipText = "Go Forward to a Specific Location";
			this.forwardListButton.UserClicked += new System.EventHandler(this.OnForwardListClicked);
			// 
			// sep1
			// 
            this.sep1.BackColor = System.Drawing.Color.Transparent;
			this.sep1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
			this.sep1.Location = new System.Drawing.Point(63, 4);
			this.sep1.Name = "sep1";
			this.sep1.PictureID = "DbtnTransDiv.png";
			this.sep1.Size = new System.Drawing.Size(2, 13);
			this.sep1.TabIndex = 26;
			// 
			// selectNoneButton
			// 
            this.selectNoneButton.BackColor = System.Drawing.Color.Transparent;
			this.selectNoneButton.ForceDown = false;
			this.selectNoneButton.Location = new System.Drawing.Point(129, 3);
			this.selectNoneButton.Name = "selectNoneButton";
			this.selectNoneButton.PictureID = "DbtnUnSelectAll.png";
			this.selectNoneButton.Size = new System.Drawing.Size(14, 14);
			this.selectNoneButton.TabIndex = 29;
			this.selectNoneButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.selectNoneButton.TooltipText = "Clear Selections";
			this.selectNoneButton.UserClicked += new System.EventHandler(this.OnSelectNone);
			// 
			// sep2
			// 
            this.sep2.BackColor = System.Drawing.Color.Transparent;
			this.sep2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
			this.sep2.Location = new System.Drawing.Point(105, 4);
			this.sep2.Name = "sep2";
			this.sep2.PictureID = "DbtnTransDiv.png";
			this.sep2.Size = new System.Drawing.Size(2, 13);
			this.sep2.TabIndex = 28;
			// 
			// selectAllButton
			// 
            this.selectAllButton.BackColor = System.Drawing.Color.Transparent;
			this.selectAllButton.ForceDown = false;
			this.selectAllButton.Location = new System.Drawing.Point(112, 3);
			this.selectAllButton.Name = "selectAllButton";
			this.selectAllButton.PictureID = "DbtnAll.png";
			this.selectAllButton.Size = new System.Drawing.Size(14, 14);
			this.selectAllButton.TabIndex = 27;
			this.selectAllButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
			this.selectAllButton.TooltipText = "Select All";
			this.selectAllButton.UserClicked += new System.EventHandler(this.OnSelectAll);
			// 
			// contextMenuPanel
			// 
			this.contextMenuPanel.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
            this.contextMenuPanel.BackColor = System.Drawing.Color.FromArgb(208, 217, 234);
			this.contextMenuPanel.Location = new System.Drawing.Point(0, 37);
			this.contextMenuPanel.Name = "contextMenuPanel";
			this.contextMenuPanel.Size = new System.Drawing.Size(127, 367);
			this.contextMenuPanel.TabIndex = 30;
			// 
			// guiOpen
			// 
			this.guiOpen.Description = null;
			this.guiOpen.DrawOnlyTextRegionIcon = false;
			this.guiOpen.ImageBorder = 4;
			this.guiOpen.IsTextBitmapped = false;
			this.guiOpen.Region = null;
			this.guiOpen.RollOver = false;
			this.guiOpen.Tag = null;
			this.guiOpen.Text = "Open";
			this.guiOpen.TextRegionPictureID = "LTBbullet.png";
			this.guiOpen.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiUnshare
			// 
			this.guiUnshare.Description = null;
			this.guiUnshare.DrawOnlyTextRegionIcon = false;
			this.guiUnshare.ImageBorder = 4;
			this.guiUnshare.IsTextBitmapped = false;
			this.guiUnshare.Region = null;
			this.guiUnshare.RollOver = false;
			this.guiUnshare.Tag = null;
			this.guiUnshare.Text = "Unshare";
			this.guiUnshare.TextRegionPictureID = "LTBbullet.png";
			this.guiUnshare.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiBrowse
			// 
			this.guiBrowse.Description = null;
			this.guiBrowse.DrawOnlyTextRegionIcon = false;
			this.guiBrowse.ImageBorder = 4;
			this.guiBrowse.IsTextBitmapped = false;
			this.guiBrowse.Region = null;
			this.guiBrowse.RollOver = false;
			this.guiBrowse.Tag = null;
			this.guiBrowse.Text = "Group Members";
			this.guiBrowse.TextRegionPictureID = "LTBbullet.png";
			this.guiBrowse.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiBrowseTo
			// 
			this.guiBrowseTo.Description = null;
			this.guiBrowseTo.DrawOnlyTextRegionIcon = false;
			this.guiBrowseTo.ImageBorder = 4;
			this.guiBrowseTo.IsTextBitmapped = false;
			this.guiBrowseTo.Region = null;
			this.guiBrowseTo.RollOver = false;
			this.guiBrowseTo.Tag = null;
			this.guiBrowseTo.Text = "Browse To Share";
			this.guiBrowseTo.TextRegionPictureID = "LTBbullet.png";
			this.guiBrowseTo.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiUpload
			// 
			this.guiUpload.Description = null;
			this.guiUpload.DrawOnlyTextRegionIcon = false;
			this.guiUpload.ImageBorder = 4;
			this.guiUpload.IsTextBitmapped = false;
			this.guiUpload.Region = null;
			this.guiUpload.RollOver = false;
			this.guiUpload.Tag = null;
			this.guiUpload.Text = "Upload";
			this.guiUpload.TextRegionPictureID = "LTBbullet.png";
			this.guiUpload.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiBrowseToFolder
			// 
			this.guiBrowseToFolder.Description = null;
			this.guiBrowseToFolder.DrawOnlyTextRegionIcon = false;
			this.guiBrowseToFolder.ImageBorder = 4;
			this.guiBrowseToFolder.IsTextBitmapped = false;
			this.guiBrowseToFolder.Region = null;
			this.guiBrowseToFolder.RollOver = false;
			this.guiBrowseToFolder.Tag = null;
			this.guiBrowseToFolder.Text = "Browse Folder";
			this.guiBrowseToFolder.TextRegionPictureID = "LTBbullet.png";
			this.guiBrowseToFolder.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiWebSearch
			// 
			this.guiWebSearch.Description = null;
			this.guiWebSearch.DrawOnlyTextRegionIcon = false;
			this.guiWebSearch.ImageBorder = 4;
			this.guiWebSearch.IsTextBitmapped = false;
			this.guiWebSearch.Region = null;
			this.guiWebSearch.RollOver = false;
			this.guiWebSearch.Tag = null;
			this.guiWebSearch.Text = "Search the Web";
			this.guiWebSearch.TextRegionPictureID = "LTBbullet.png";
			this.guiWebSearch.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiOpenWith
			// 
			this.guiOpenWith.Description = null;
			this.guiOpenWith.DrawOnlyTextRegionIcon = false;
			this.guiOpenWith.ImageBorder = 4;
			this.guiOpenWith.IsTextBitmapped = false;
			this.guiOpenWith.Region = null;
			this.guiOpenWith.RollOver = false;
			this.guiOpenWith.Tag = null;
			this.guiOpenWith.Text = "Open With";
			this.guiOpenWith.TextRegionPictureID = "LTBbullet.png";
			this.guiOpenWith.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiPasteShortcut
			// 
			this.guiPasteShortcut.Description = null;
			this.guiPasteShortcut.DrawOnlyTextRegionIcon = false;
			this.guiPasteShortcut.ImageBorder = 4;
			this.guiPasteShortcut.IsTextBitmapped = false;
			this.guiPasteShortcut.Region = null;
			this.guiPasteShortcut.RollOver = false;
			this.guiPasteShortcut.Tag = null;
			this.guiPasteShortcut.Text = "Paste Shortcut";
			this.guiPasteShortcut.TextRegionPictureID = "LTBbullet.png";
			this.guiPasteShortcut.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// pnlBrowse
			// 
            this.pnlBrowse.BackColor = System.Drawing.Color.Transparent;
			this.pnlBrowse.CaptionImageID = "UbtnBrowse.png";
			this.pnlBrowse.CaptionText = "Browse";
			this.pnlBrowse.Enabled = false;
			this.pnlBrowse.Location = new System.Drawing.Point(955, 17);
			this.pnlBrowse.PaneColor = System.Drawing.Color.FromArgb(249, 249, 249);
			this.pnlBrowse.Size = new System.Drawing.Size(150, -1);
			this.pnlBrowse.TabIndex = 0;
			this.pnlBrowse.Name = "PanelBrowse";
			// 
			// pnlFileTasks
			// 
            this.pnlFileTasks.BackColor = System.Drawing.Color.Transparent;
			this.pnlFileTasks.CaptionImageID = "UbtnTasks.png";
			this.pnlFileTasks.CaptionText = "File Tasks";
			this.pnlFileTasks.Enabled = false;
			this.pnlFileTasks.Location = new System.Drawing.Point(17, 54);
			this.pnlFileTasks.PaneColor = System.Drawing.Color.FromArgb(249, 249, 249);
			this.pnlFileTasks.Size = new System.Drawing.Size(150, -1);
			this.pnlFileTasks.TabIndex = 0;
			this.pnlFileTasks.Name = "PanelFileTasks";
			// 
			// pnlGlog
			// 
            this.pnlGlog.BackColor = System.Drawing.Color.Transparent;
			this.pnlGlog.CaptionImageID = "UbtnGlogThis.png";
			this.pnlGlog.CaptionText = "Glog";
			this.pnlGlog.Enabled = false;
			this.pnlGlog.Location = new System.Drawing.Point(152, 54);
			this.pnlGlog.PaneColor = System.Drawing.Color.FromArgb(249, 249, 249);
			this.pnlGlog.Size = new System.Drawing.Size(150, -1);
			this.pnlGlog.TabIndex = 0;
			this.pnlGlog.Name = "PanelGlog";
			// 
			// guiDownload
			// 
			this.guiDownload.Description = null;
			this.guiDownload.DrawOnlyTextRegionIcon = false;
			this.guiDownload.ImageBorder = 4;
			this.guiDownload.IsTextBitmapped = false;
			this.guiDownload.Region = null;
			this.guiDownload.RollOver = false;
			this.guiDownload.Tag = null;
			this.guiDownload.Text = "Download";
			this.guiDownload.TextRegionPictureID = "LTBbullet.png";
			this.guiDownload.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiDownloadTo
			// 
			this.guiDownloadTo.Description = null;
			this.guiDownloadTo.DrawOnlyTextRegionIcon = false;
			this.guiDownloadTo.ImageBorder = 4;
			this.guiDownloadTo.IsTextBitmapped = false;
			this.guiDownloadTo.Region = null;
			this.guiDownloadTo.RollOver = false;
			this.guiDownloadTo.Tag = null;
			this.guiDownloadTo.Text = "Download To...";
			this.guiDownloadTo.TextRegionPictureID = "LTBbullet.png";
			this.guiDownloadTo.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiPlay
			// 
			this.guiPlay.Description = null;
			this.guiPlay.DrawOnlyTextRegionIcon = false;
			this.guiPlay.ImageBorder = 4;
			this.guiPlay.IsTextBitmapped = false;
			this.guiPlay.Region = null;
			this.guiPlay.RollOver = false;
			this.guiPlay.Tag = null;
			this.guiPlay.Text = "Play";
			this.guiPlay.TextRegionPictureID = "LTBbullet.png";
			this.guiPlay.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiFavorite
			// 
			this.guiFavorite.Description = null;
			this.guiFavorite.DrawOnlyTextRegionIcon = false;
			this.guiFavorite.ImageBorder = 4;
			this.guiFavorite.IsTextBitmapped = false;
			this.guiFavorite.Region = null;
			this.guiFavorite.RollOver = false;
			this.guiFavorite.Tag = null;
			this.guiFavorite.Text = "Set Favorite...";
			this.guiFavorite.TextRegionPictureID = "LTBbullet.png";
			this.guiFavorite.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiSearchFavorite
			// 
			this.guiSearchFavorite.Description = null;
			this.guiSearchFavorite.DrawOnlyTextRegionIcon = false;
			this.guiSearchFavorite.ImageBorder = 4;
			this.guiSearchFavorite.IsTextBitmapped = false;
			this.guiSearchFavorite.Region = null;
			this.guiSearchFavorite.RollOver = false;
			this.guiSearchFavorite.Tag = null;
			this.guiSearchFavorite.Text = "Group Favorites";
			this.guiSearchFavorite.TextRegionPictureID = "LTBbullet.png";
			this.guiSearchFavorite.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiSearchDescription
			// 
			this.guiSearchDescription.Description = null;
			this.guiSearchDescription.DrawOnlyTextRegionIcon = false;
			this.guiSearchDescription.ImageBorder = 4;
			this.guiSearchDescription.IsTextBitmapped = false;
			this.guiSearchDescription.Region = null;
			this.guiSearchDescription.RollOver = false;
			this.guiSearchDescription.Tag = null;
			this.guiSearchDescription.Text = "Described Files";
			this.guiSearchDescription.TextRegionPictureID = "LTBbullet.png";
			this.guiSearchDescription.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiGlogExplore
			// 
			this.guiGlogExplore.Description = null;
			this.guiGlogExplore.DrawOnlyTextRegionIcon = false;
			this.guiGlogExplore.ImageBorder = 4;
			this.guiGlogExplore.IsTextBitmapped = false;
			this.guiGlogExplore.Region = null;
			this.guiGlogExplore.RollOver = false;
			this.guiGlogExplore.Tag = null;
			this.guiGlogExplore.Text = "Explore Glog";
			this.guiGlogExplore.TextRegionPictureID = "LTBbullet.png";
			this.guiGlogExplore.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiSlideShow
			// 
			this.guiSlideShow.Description = null;
			this.guiSlideShow.DrawOnlyTextRegionIcon = false;
			this.guiSlideShow.ImageBorder = 4;
			this.guiSlideShow.IsTextBitmapped = false;
			this.guiSlideShow.Region = null;
			this.guiSlideShow.RollOver = false;
			this.guiSlideShow.Tag = null;
			this.guiSlideShow.Text = "Start Slideshow";
			this.guiSlideShow.TextRegionPictureID = "LTBbullet.png";
			this.guiSlideShow.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiGlogThis
			// 
			this.guiGlogThis.Description = null;
			this.guiGlogThis.DrawOnlyTextRegionIcon = false;
			this.guiGlogThis.ImageBorder = 4;
			this.guiGlogThis.IsTextBitmapped = false;
			this.guiGlogThis.Region = null;
			this.guiGlogThis.RollOver = false;
			this.guiGlogThis.Tag = null;
			this.guiGlogThis.Text = "Glog This";
			this.guiGlogThis.TextRegionPictureID = "LTBbullet.png";
			this.guiGlogThis.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiSendLink
			// 
			this.guiSendLink.Description = null;
			this.guiSendLink.DrawOnlyTextRegionIcon = false;
			this.guiSendLink.ImageBorder = 4;
			this.guiSendLink.IsTextBitmapped = false;
			this.guiSendLink.Region = null;
			this.guiSendLink.RollOver = false;
			this.guiSendLink.Tag = null;
			this.guiSendLink.Text = "IM Link to User";
			this.guiSendLink.TextRegionPictureID = "LTBbullet.png";
			this.guiSendLink.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			this.guiSendLink.ElementClicked += new GUIElement.ClickDelegate(this.guiSendLink_ElementClicked);
			// 
			// guiMiniMailLink
			// 
			this.guiMiniMailLink.Description = null;
			this.guiMiniMailLink.DrawOnlyTextRegionIcon = false;
			this.guiMiniMailLink.ImageBorder = 4;
			this.guiMiniMailLink.IsTextBitmapped = false;
			this.guiMiniMailLink.Region = null;
			this.guiMiniMailLink.RollOver = false;
			this.guiMiniMailLink.Tag = null;
			this.guiMiniMailLink.Text = "Mini Mail Link";
			this.guiMiniMailLink.TextRegionPictureID = "LTBbullet.png";
			this.guiMiniMailLink.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			this.guiMiniMailLink.ElementClicked += new GUIElement.ClickDelegate(this.guiMiniMailLink_ElementClicked);
			// 
			// guiGlogReply
			// 
			this.guiGlogReply.Description = null;
			this.guiGlogReply.DrawOnlyTextRegionIcon = false;
			this.guiGlogReply.ImageBorder = 4;
			this.guiGlogReply.IsTextBitmapped = false;
			this.guiGlogReply.Region = null;
			this.guiGlogReply.RollOver = false;
			this.guiGlogReply.Tag = null;
			this.guiGlogReply.Text = "Reply";
			this.guiGlogReply.TextRegionPictureID = "LTBbullet.png";
			this.guiGlogReply.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiGlogModify
			// 
			this.guiGlogModify.Description = null;
			this.guiGlogModify.DrawOnlyTextRegionIcon = false;
			this.guiGlogModify.ImageBorder = 4;
			this.guiGlogModify.IsTextBitmapped = false;
			this.guiGlogModify.Region = null;
			this.guiGlogModify.RollOver = false;
			this.guiGlogModify.Tag = null;
			this.guiGlogModify.Text = "Modify";
			this.guiGlogModify.TextRegionPictureID = "LTBbullet.png";
			this.guiGlogModify.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiGlogDelete
			// 
			this.guiGlogDelete.Description = null;
			this.guiGlogDelete.DrawOnlyTextRegionIcon = false;
			this.guiGlogDelete.ImageBorder = 4;
			this.guiGlogDelete.IsTextBitmapped = false;
			this.guiGlogDelete.Region = null;
			this.guiGlogDelete.RollOver = false;
			this.guiGlogDelete.Tag = null;
			this.guiGlogDelete.Text = "Delete";
			this.guiGlogDelete.TextRegionPictureID = "LTBbullet.png";
			this.guiGlogDelete.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiGlogNewEntry
			// 
			this.guiGlogNewEntry.Description = null;
			this.guiGlogNewEntry.DrawOnlyTextRegionIcon = false;
			this.guiGlogNewEntry.ImageBorder = 4;
			this.guiGlogNewEntry.IsTextBitmapped = false;
			this.guiGlogNewEntry.Region = null;
			this.guiGlogNewEntry.RollOver = false;
			this.guiGlogNewEntry.Tag = null;
			this.guiGlogNewEntry.Text = "New Entry";
			this.guiGlogNewEntry.TextRegionPictureID = "LTBbullet.png";
			this.guiGlogNewEntry.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// pnlListen
			// 
            this.pnlListen.BackColor = System.Drawing.Color.Transparent;
			this.pnlListen.CaptionImageID = "UbtnListen.png";
			this.pnlListen.CaptionText = "Listen";
			this.pnlListen.Enabled = false;
			this.pnlListen.Location = new System.Drawing.Point(976, 91);
			this.pnlListen.PaneColor = System.Drawing.Color.FromArgb(249, 249, 249);
			this.pnlListen.Size = new System.Drawing.Size(150, -1);
			this.pnlListen.TabIndex = 0;
			this.pnlListen.Name = "PanelListen";
			// 
			// guiFavoriteMusic
			// 
			this.guiFavoriteMusic.Description = null;
			this.guiFavoriteMusic.DrawOnlyTextRegionIcon = false;
			this.guiFavoriteMusic.ImageBorder = 4;
			this.guiFavoriteMusic.IsTextBitmapped = false;
			this.guiFavoriteMusic.Region = null;
			this.guiFavoriteMusic.RollOver = false;
			this.guiFavoriteMusic.Tag = null;
			this.guiFavoriteMusic.Text = "Favorite Music";
			this.guiFavoriteMusic.TextRegionPictureID = "LTBbullet.png";
			this.guiFavoriteMusic.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiRandomMusic
			// 
			this.guiRandomMusic.Description = null;
			this.guiRandomMusic.DrawOnlyTextRegionIcon = false;
			this.guiRandomMusic.ImageBorder = 4;
			this.guiRandomMusic.IsTextBitmapped = false;
			this.guiRandomMusic.Region = null;
			this.guiRandomMusic.RollOver = false;
			this.guiRandomMusic.Tag = null;
			this.guiRandomMusic.Text = "Random Music";
			this.guiRandomMusic.TextRegionPictureID = "LTBbullet.png";
			this.guiRandomMusic.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiRecentMusic
			// 
			this.guiRecentMusic.Description = null;
			this.guiRecentMusic.DrawOnlyTextRegionIcon = false;
			this.guiRecentMusic.ImageBorder = 4;
			this.guiRecentMusic.IsTextBitmapped = false;
			this.guiRecentMusic.Region = null;
			this.guiRecentMusic.RollOver = false;
			this.guiRecentMusic.Tag = null;
			this.guiRecentMusic.Text = "Fresh Music";
			this.guiRecentMusic.TextRegionPictureID = "LTBbullet.png";
			this.guiRecentMusic.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiPopularMusic
			// 
			this.guiPopularMusic.Description = null;
			this.guiPopularMusic.DrawOnlyTextRegionIcon = false;
			this.guiPopularMusic.ImageBorder = 4;
			this.guiPopularMusic.IsTextBitmapped = false;
			this.guiPopularMusic.Region = null;
			this.guiPopularMusic.RollOver = false;
			this.guiPopularMusic.Tag = null;
			this.guiPopularMusic.Text = "Popular Music";
			this.guiPopularMusic.TextRegionPictureID = "LTBbullet.png";
			this.guiPopularMusic.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiRecentShares
			// 
			this.guiRecentShares.Description = null;
			this.guiRecentShares.DrawOnlyTextRegionIcon = false;
			this.guiRecentShares.ImageBorder = 4;
			this.guiRecentShares.IsTextBitmapped = false;
			this.guiRecentShares.Region = null;
			this.guiRecentShares.RollOver = false;
			this.guiRecentShares.Tag = null;
			this.guiRecentShares.Text = "Fresh Shares";
			this.guiRecentShares.TextRegionPictureID = "LTBbullet.png";
			this.guiRecentShares.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiComment
			// 
			this.guiComment.Description = null;
			this.guiComment.DrawOnlyTextRegionIcon = false;
			this.guiComment.ImageBorder = 4;
			this.guiComment.IsTextBitmapped = false;
			this.guiComment.Region = null;
			this.guiComment.RollOver = false;
			this.guiComment.Tag = null;
			this.guiComment.Text = "Describe This";
			this.guiComment.TextRegionPictureID = "LTBbullet.png";
			this.guiComment.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiReadComment
			// 
			this.guiReadComment.Description = null;
			this.guiReadComment.DrawOnlyTextRegionIcon = false;
			this.guiReadComment.ImageBorder = 4;
			this.guiReadComment.IsTextBitmapped = false;
			this.guiReadComment.Region = null;
			this.guiReadComment.RollOver = false;
			this.guiReadComment.Tag = null;
			this.guiReadComment.Text = "Description";
			this.guiReadComment.TextRegionPictureID = "LTBbullet.png";
			this.guiReadComment.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiShare
			// 
			this.guiShare.Description = null;
			this.guiShare.DrawOnlyTextRegionIcon = false;
			this.guiShare.ImageBorder = 4;
			this.guiShare.IsTextBitmapped = false;
			this.guiShare.Region = null;
			this.guiShare.RollOver = false;
			this.guiShare.Tag = null;
			this.guiShare.Text = "Share";
			this.guiShare.TextRegionPictureID = "LTBbullet.png";
			this.guiShare.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// guiPopular
			// 
			this.guiPopular.Description = null;
			this.guiPopular.DrawOnlyTextRegionIcon = false;
			this.guiPopular.ImageBorder = 4;
			this.guiPopular.IsTextBitmapped = false;
			this.guiPopular.Region = null;
			this.guiPopular.RollOver = false;
			this.guiPopular.Tag = null;
			this.guiPopular.Text = "Most Popular";
			this.guiPopular.TextRegionPictureID = "LTBbullet.png";
			this.guiPopular.TextRegionSize = new System.Drawing.Size(110, kSMALL_SIZE);
			// 
			// searchControl
			// 
			this.searchControl.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.searchControl.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
			this.searchControl.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.searchControl.Location = new System.Drawing.Point(129, 37);
			this.searchControl.Name = "searchControl";
			this.searchControl.Size = new System.Drawing.Size(577, 23);
			this.searchControl.TabIndex = 31;
			// 
			// list
			// 
			this.list.AllowColumnReorder = true;
			this.list.AllowDrop = true;
			this.list.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.list.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.list.CustomComparer = null;
			this.list.DrawSubItemImageMoreDetails = true;
			this.list.EnableInsertCursor = false;
			this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Both;
			this.list.HeaderHeight = 20;
			this.list.ImageSize = 75;
			this.list.InsertCursorId = -1;
			this.list.ItemHeight = 20;
			this.list.KeepOne = false;
			this.list.Location = new System.Drawing.Point(127, 60);
			this.list.MultiSelect = true;
			this.list.Name = "list";
			this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
			this.list.ShowColumnHeaders = true;
			this.list.ShowSelection = false;
			this.list.Size = new System.Drawing.Size(578, 337);
			this.list.SortColumn = -1;
			this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
			this.list.SubItemRenderer = null;
			this.list.TabIndex = 32;
			this.list.Text = "gList1";
			this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			this.list.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOverListView);
			this.list.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDropListView);
			// 
			// guiElementDetails
			// 
			this.guiElementDetails.Description = null;
			this.guiElementDetails.DrawOnlyTextRegionIcon = false;
			this.guiElementDetails.ImageBorder = 0;
			this.guiElementDetails.IsTextBitmapped = false;
			this.guiElementDetails.Region = null;
			this.guiElementDetails.RollOver = false;
			this.guiElementDetails.Tag = null;
			this.guiElementDetails.Text = null;
			this.guiElementDetails.TextRegionSize = new System.Drawing.Size(0, 0);
			this.guiElementDetails.ElementClicked += new GUIElement.ClickDelegate(this.OnDetailsLevelClicked);
			// 
			// webSearch
			// 
			this.webSearch.BackColor = System.Drawing.Color.White;
			this.webSearch.Location = new System.Drawing.Point(129, 60);
			this.webSearch.Size = new System.Drawing.Size(578, 58);
			this.webSearch.TabIndex = 33;
			this.webSearch.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right);
			this.webSearch.Name = "webSearch";
			// 
			// ShareBrowser
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.webSearch);
			this.Controls.Add(this.list);
			this.Controls.Add(this.searchControl);
			this.Controls.Add(this.selectNoneButton);
			this.Controls.Add(this.sep2);
			this.Controls.Add(this.selectAllButton);
			this.Controls.Add(this.sep1);
			this.Controls.Add(this.forwardListButton);
			this.Controls.Add(this.backListButton);
			this.Controls.Add(this.forwardButton);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.pathPanel);
			this.Controls.Add(this.sliderControl);
			this.Controls.Add(this.browserModeButton);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.contextMenuPanel);
			this.ForeColor = System.Drawing.Color.Black;
			this.Name = "ShareBrowser";
			this.RollOver = false;
			this.Size = new System.Drawing.Size(707, 404);
			this.TooltipText = "";
			this.pathPanel.ResumeLayout(false);
			this.list.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
