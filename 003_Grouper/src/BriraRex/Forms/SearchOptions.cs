/*
 * Edits an AdvancedSearchOptions object through a dialog of checkboxes, two up-down boxes, a date
 * picker and a resolution combo. The constructor fills the combo and calls OnReset so every
 * control starts at its default. Initialize then copies the object's values into the controls, and
 * Apply writes the controls back into the same object. Each filter checkbox enables or disables
 * its paired input through a CheckedChanged handler. Initialize must run before Apply, because
 * Apply writes through the field that only Initialize sets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using IWshShortcut 	= IWshRuntimeLibrary.IWshShortcut_Class;
using IWshShell 	= IWshRuntimeLibrary.IWshShell_Class;

using Grouper;
using Grouper.CustomControls;
using BriraRex.Core;
using Grouper;

namespace BriraRex.Forms
{
	/// <summary>
	/// Summary description for SearchOptions.
	/// </summary>
	public class SearchOptions : Grouper.CustomControls.GenericForm
	{
		private Grouper.CustomControls.BitmapButton cancelButton;
		private Grouper.CustomControls.BitmapButton okButton;
		private Grouper.CustomControls.GrouperBox grouperBox1;
		private Grouper.CustomControls.GrouperBox grouperBox2;
		private System.Windows.Forms.CheckBox sysFolderCheckbox;
		private System.Windows.Forms.CheckBox hiddenFolderCheckbox;
		private System.Windows.Forms.CheckBox fileCountCheckbox;
		private System.Windows.Forms.NumericUpDown fileCountUpDown;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DateTimePicker datePicker;
		private System.Windows.Forms.ComboBox imageSizeCombo;
		private Grouper.CustomControls.BitmapButton resetButton;
		private System.Windows.Forms.CheckBox hiddenFileCheckbox;
		private System.Windows.Forms.CheckBox modifiedDateCheckbox;
		private System.Windows.Forms.CheckBox imageSizeCheckbox;
		private System.Windows.Forms.CheckBox systemFileCheckbox;
		private System.Windows.Forms.NumericUpDown kbRange;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox fileSizeCheckbox;

		/// <summary>
		/// The options object being edited. It is null until Initialize stores the caller's
		/// instance, and Apply writes into that same instance.
		/// </summary>
		protected AdvancedSearchOptions aso;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SearchOptions()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = App.AppInstance.Icon;

			Grouper.CustomControls.ModalTracker.Singleton.AddForm(this);
			// The combo must be filled before OnReset runs, since OnReset sets SelectedIndex to 0
			// and so needs at least one item.
			imageSizeCombo.Items.AddRange(VideoResolution.List);
			OnReset(this, EventArgs.Empty);
		}

		public void Initialize(AdvancedSearchOptions _aso)
		{
			this.aso = _aso;
			this.sysFolderCheckbox.Checked = aso.searchSystemFolders;
			this.hiddenFolderCheckbox.Checked = aso.searchHiddenFolders;

			this.fileCountCheckbox.Checked = aso.minimumFiles;
			this.fileCountUpDown.Enabled = aso.minimumFiles;
			// NumericUpDown throws when Value falls outside Minimum..Maximum, so the stored count
			// must be at least 1, the designer's minimum.
			this.fileCountUpDown.Value = (decimal)aso.NumberOfMinimumFiles;

			this.hiddenFileCheckbox.Checked = aso.includeHiddenFiles;
			this.systemFileCheckbox.Checked = aso.includeSystemFiles;
			this.modifiedDateCheckbox.Checked = aso.fileDateRange;
			this.datePicker.Enabled = aso.fileDateRange;

			// A date outside the picker's allowed range makes the setter throw. The empty catch
			// then leaves the picker on its previous date.
			try
			{
				this.datePicker.Value = aso.minFileDate;
			}
			catch
			{
			}

			this.imageSizeCheckbox.Checked = aso.imageSizeFile;
			this.imageSizeCombo.Enabled = aso.imageSizeFile;

			this.fileSizeCheckbox.Checked = aso.fileSize;
			this.kbRange.Enabled = aso.fileSize;
			// The stored size must fit the box's range, 0 to 1048576, or the setter throws.
			this.kbRange.Value = (decimal)aso.minFileSize;

			// Entries are matched by PixelCount rather than by reference, so a different instance
			// with the same count is still found. If several entries match, the last one stays
			// selected. If none match, the selection OnReset made (index 0) remains.
			foreach(VideoResolution res in imageSizeCombo.Items)
			{
				if(res.PixelCount == aso.imageSize.PixelCount)
				{
					imageSizeCombo.SelectedItem = res;
				}
			}
			return;
		}

		public void Apply()
		{
			aso.searchSystemFolders = sysFolderCheckbox.Checked;
			aso.searchHiddenFolders = hiddenFolderCheckbox.Checked;
			
			aso.minimumFiles = fileCountCheckbox.Checked;
			aso.NumberOfMinimumFiles = (int)fileCountUpDown.Value;

			aso.includeHiddenFiles = hiddenFileCheckbox.Checked;
			aso.includeSystemFiles = systemFileCheckbox.Checked;
			aso.fileDateRange = modifiedDateCheckbox.Checked;
			// The date is saved even when its checkbox is off, so a disabled filter keeps its
			// value for the next time it is enabled.
			aso.minFileDate = datePicker.Value;

			aso.imageSizeFile = imageSizeCheckbox.Checked;
			// The stored size is kept when nothing is selected in the combo.
			VideoResolution selectedSize = imageSizeCombo.SelectedItem as VideoResolution;
			if(selectedSize != null)
			{
				aso.imageSize = selectedSize;
			}

			aso.fileSize = fileSizeCheckbox.Checked;
			// The box's number is stored unchanged, so 200 in the KB box becomes 200.
			aso.minFileSize = (long)kbRange.Value;

			return;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelButton = new Grouper.CustomControls.BitmapButton();
			this.okButton = new Grouper.CustomControls.BitmapButton();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.label1 = new System.Windows.Forms.Label();
			this.fileCountUpDown = new System.Windows.Forms.NumericUpDown();
			this.fileCountCheckbox = new System.Windows.Forms.CheckBox();
			this.hiddenFolderCheckbox = new System.Windows.Forms.CheckBox();
			this.sysFolderCheckbox = new System.Windows.Forms.CheckBox();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.label2 = new System.Windows.Forms.Label();
			this.kbRange = new System.Windows.Forms.NumericUpDown();
			this.fileSizeCheckbox = new System.Windows.Forms.CheckBox();
			this.systemFileCheckbox = new System.Windows.Forms.CheckBox();
			this.imageSizeCombo = new System.Windows.Forms.ComboBox();
			this.imageSizeCheckbox = new System.Windows.Forms.CheckBox();
			this.datePicker = new System.Windows.Forms.DateTimePicker();
			this.modifiedDateCheckbox = new System.Windows.Forms.CheckBox();
			this.hiddenFileCheckbox = new System.Windows.Forms.CheckBox();
			this.resetButton = new Grouper.CustomControls.BitmapButton();
			this.buttonHolder.SuspendLayout();
			this.grouperBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fileCountUpDown)).BeginInit();
			this.grouperBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.kbRange)).BeginInit();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(476, 4);
			this.closeButton.Name = "closeButton";
			// 
			// buttonHolder
			// 
			this.buttonHolder.Controls.Add(this.cancelButton);
			this.buttonHolder.Controls.Add(this.okButton);
			this.buttonHolder.Location = new System.Drawing.Point(208, 391);
			this.buttonHolder.Name = "buttonHolder";
			// 
			// captionPanel
			// 
			this.captionPanel.Location = new System.Drawing.Point(280, 8);
			this.captionPanel.Name = "captionPanel";
			this.captionPanel.PictureID = "HdrSF.png";
			this.captionPanel.Size = new System.Drawing.Size(190, 32);
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.cancelButton.Location = new System.Drawing.Point(170, 3);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(82, 25);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.okButton.Location = new System.Drawing.Point(86, 3);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(82, 25);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "&OK";
			this.okButton.Text = "&OK";
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Top);
			this.grouperBox1.Controls.Add(this.label1);
			this.grouperBox1.Controls.Add(this.fileCountUpDown);
			this.grouperBox1.Controls.Add(this.fileCountCheckbox);
			this.grouperBox1.Controls.Add(this.hiddenFolderCheckbox);
			this.grouperBox1.Controls.Add(this.sysFolderCheckbox);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(32, 65);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this.grouperBox1.Radius = 6;
			this.grouperBox1.Size = new System.Drawing.Size(431, 114);
			this.grouperBox1.TabIndex = 258;
			this.grouperBox1.Text = "Folders Options";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(323, 83);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(99, 19);
			this.label1.TabIndex = 4;
			this.label1.Text = "matching file(s)";
			// 
			// fileCountUpDown
			// 
			this.fileCountUpDown.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.fileCountUpDown.ForeColor = System.Drawing.Color.Black;
			this.fileCountUpDown.Location = new System.Drawing.Point(268, 80);
			this.fileCountUpDown.Minimum = new System.Decimal(new int[] {
																			1,
																			0,
																			0,
																			0});
			this.fileCountUpDown.Name = "fileCountUpDown";
			this.fileCountUpDown.Size = new System.Drawing.Size(48, 21);
			this.fileCountUpDown.TabIndex = 3;
			this.fileCountUpDown.Value = new System.Decimal(new int[] {
																		  5,
																		  0,
																		  0,
																		  0});
			// 
			// fileCountCheckbox
			// 
			this.fileCountCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.fileCountCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.fileCountCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.fileCountCheckbox.Location = new System.Drawing.Point(20, 81);
			this.fileCountCheckbox.Name = "fileCountCheckbox";
			this.fileCountCheckbox.Size = new System.Drawing.Size(243, 19);
			this.fileCountCheckbox.TabIndex = 2;
			this.fileCountCheckbox.Text = "Only include folders containing at least";
			this.fileCountCheckbox.CheckedChanged += new System.EventHandler(this.OnFileCountCheckChanged);
			// 
			// hiddenFolderCheckbox
			// 
			this.hiddenFolderCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.hiddenFolderCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.hiddenFolderCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.hiddenFolderCheckbox.Location = new System.Drawing.Point(20, 25);
			this.hiddenFolderCheckbox.Name = "hiddenFolderCheckbox";
			this.hiddenFolderCheckbox.Size = new System.Drawing.Size(199, 19);
			this.hiddenFolderCheckbox.TabIndex = 1;
			this.hiddenFolderCheckbox.Text = "Include hidden folders";
			// 
			// sysFolderCheckbox
			// 
			this.sysFolderCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.sysFolderCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.sysFolderCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.sysFolderCheckbox.Location = new System.Drawing.Point(20, 53);
			this.sysFolderCheckbox.Name = "sysFolderCheckbox";
			this.sysFolderCheckbox.Size = new System.Drawing.Size(191, 19);
			this.sysFolderCheckbox.TabIndex = 0;
			this.sysFolderCheckbox.Text = "Include system folders";
			// 
			// grouperBox2
			// 
			this.grouperBox2.Anchor = ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Top);
			this.grouperBox2.Controls.Add(this.label2);
			this.grouperBox2.Controls.Add(this.kbRange);
			this.grouperBox2.Controls.Add(this.fileSizeCheckbox);
			this.grouperBox2.Controls.Add(this.systemFileCheckbox);
			this.grouperBox2.Controls.Add(this.imageSizeCombo);
			this.grouperBox2.Controls.Add(this.imageSizeCheckbox);
			this.grouperBox2.Controls.Add(this.datePicker);
			this.grouperBox2.Controls.Add(this.modifiedDateCheckbox);
			this.grouperBox2.Controls.Add(this.hiddenFileCheckbox);
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.Location = new System.Drawing.Point(32, 187);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this.grouperBox2.Radius = 6;
			this.grouperBox2.Size = new System.Drawing.Size(431, 184);
			this.grouperBox2.TabIndex = 259;
			this.grouperBox2.Text = "Files Options";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(294, 148);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(61, 20);
			this.label2.TabIndex = 9;
			this.label2.Text = "KB";
			// 
			// kbRange
			// 
			this.kbRange.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.kbRange.Increment = new System.Decimal(new int[] {
																	  10,
																	  0,
																	  0,
																	  0});
			this.kbRange.Location = new System.Drawing.Point(203, 146);
			this.kbRange.Maximum = new System.Decimal(new int[] {
																	1048576,
																	0,
																	0,
																	0});
			this.kbRange.Name = "kbRange";
			this.kbRange.Size = new System.Drawing.Size(91, 21);
			this.kbRange.TabIndex = 8;
			this.kbRange.ThousandsSeparator = true;
			this.kbRange.Value = new System.Decimal(new int[] {
																  1,
																  0,
																  0,
																  0});
			this.kbRange.Leave += new System.EventHandler(this.OnLeaveKbRange);
			// 
			// fileSizeCheckbox
			// 
			this.fileSizeCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.fileSizeCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.fileSizeCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.fileSizeCheckbox.Location = new System.Drawing.Point(20, 148);
			this.fileSizeCheckbox.Name = "fileSizeCheckbox";
			this.fileSizeCheckbox.Size = new System.Drawing.Size(175, 19);
			this.fileSizeCheckbox.TabIndex = 7;
			this.fileSizeCheckbox.Text = "Only files that are at least";
			this.fileSizeCheckbox.CheckedChanged += new System.EventHandler(this.OnFileSizeCheckChanged);
			// 
			// systemFileCheckbox
			// 
			this.systemFileCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.systemFileCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.systemFileCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.systemFileCheckbox.Location = new System.Drawing.Point(20, 61);
			this.systemFileCheckbox.Name = "systemFileCheckbox";
			this.systemFileCheckbox.Size = new System.Drawing.Size(145, 19);
			this.systemFileCheckbox.TabIndex = 6;
			this.systemFileCheckbox.Text = "Include system files";
			// 
			// imageSizeCombo
			// 
			this.imageSizeCombo.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.imageSizeCombo.ForeColor = System.Drawing.Color.Black;
			this.imageSizeCombo.Location = new System.Drawing.Point(203, 115);
			this.imageSizeCombo.Name = "imageSizeCombo";
			this.imageSizeCombo.Size = new System.Drawing.Size(212, 23);
			this.imageSizeCombo.TabIndex = 5;
			// 
			// imageSizeCheckbox
			// 
			this.imageSizeCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.imageSizeCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.imageSizeCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.imageSizeCheckbox.Location = new System.Drawing.Point(20, 119);
			this.imageSizeCheckbox.Name = "imageSizeCheckbox";
			this.imageSizeCheckbox.Size = new System.Drawing.Size(163, 19);
			this.imageSizeCheckbox.TabIndex = 4;
			this.imageSizeCheckbox.Text = "Picture size at least";
			this.imageSizeCheckbox.CheckedChanged += new System.EventHandler(this.OnImageSizeCheckChanged);
			// 
			// datePicker
			// 
			this.datePicker.CalendarFont = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.datePicker.CalendarForeColor = System.Drawing.Color.Black;
			this.datePicker.CalendarMonthBackground = System.Drawing.Color.White;
			this.datePicker.CalendarTitleBackColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.datePicker.CalendarTitleForeColor = System.Drawing.Color.White;
			this.datePicker.CalendarTrailingForeColor = System.Drawing.Color.DarkGray;
			this.datePicker.CustomFormat = "ddd,MMM dd yyyy";
			this.datePicker.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.datePicker.Location = new System.Drawing.Point(203, 85);
			this.datePicker.Name = "datePicker";
			this.datePicker.Size = new System.Drawing.Size(212, 21);
			this.datePicker.TabIndex = 3;
			// 
			// modifiedDateCheckbox
			// 
			this.modifiedDateCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.modifiedDateCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.modifiedDateCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.modifiedDateCheckbox.Location = new System.Drawing.Point(20, 90);
			this.modifiedDateCheckbox.Name = "modifiedDateCheckbox";
			this.modifiedDateCheckbox.Size = new System.Drawing.Size(145, 19);
			this.modifiedDateCheckbox.TabIndex = 2;
			this.modifiedDateCheckbox.Text = "Modified After";
			this.modifiedDateCheckbox.CheckedChanged += new System.EventHandler(this.OnModifiedDateCheckChanged);
			// 
			// hiddenFileCheckbox
			// 
			this.hiddenFileCheckbox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(248)), ((System.Byte)(248)));
			this.hiddenFileCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.hiddenFileCheckbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.hiddenFileCheckbox.Location = new System.Drawing.Point(20, 32);
			this.hiddenFileCheckbox.Name = "hiddenFileCheckbox";
			this.hiddenFileCheckbox.Size = new System.Drawing.Size(145, 19);
			this.hiddenFileCheckbox.TabIndex = 1;
			this.hiddenFileCheckbox.Text = "Include hidden files";
			// 
			// resetButton
			// 
			this.resetButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.resetButton.BackColor = System.Drawing.Color.Transparent;
			this.resetButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.resetButton.Location = new System.Drawing.Point(31, 379);
			this.resetButton.Name = "resetButton";
			this.resetButton.Size = new System.Drawing.Size(110, 25);
			this.resetButton.TabIndex = 260;
			this.resetButton.Text = "&Reset Options";
			this.resetButton.Text = "&Reset Options";
			this.resetButton.UserClicked += new System.EventHandler(this.OnReset);
			// 
			// SearchOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(497, 432);
			this.Controls.Add(this.resetButton);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.grouperBox2);
			this.Name = "SearchOptions";
			this.Controls.SetChildIndex(this.grouperBox2, 0);
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.captionPanel, 0);
			this.Controls.SetChildIndex(this.buttonHolder, 0);
			this.Controls.SetChildIndex(this.resetButton, 0);
			this.CancelButton = this.cancelButton;
			this.buttonHolder.ResumeLayout(false);
			this.grouperBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.fileCountUpDown)).EndInit();
			this.grouperBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.kbRange)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the controls to defaults: every checkbox cleared, a count of 5 and the first
		/// resolution. The Enabled flags are set directly because CheckedChanged does not fire when
		/// a box is already unchecked. The KB and date values are not changed.
		/// </summary>
		private void OnReset(object sender, System.EventArgs e)
		{
			this.sysFolderCheckbox.Checked = false;
			this.hiddenFolderCheckbox.Checked = false;
			this.fileCountCheckbox.Checked = false;
			this.fileCountUpDown.Enabled = false;
			this.fileCountUpDown.Value = 5;
			this.hiddenFolderCheckbox.Checked = false;
			this.modifiedDateCheckbox.Checked = false;
			this.datePicker.Enabled = false;
			this.imageSizeCheckbox.Checked = false;
			this.imageSizeCombo.Enabled = false;
			this.imageSizeCombo.SelectedIndex = 0;
			this.hiddenFileCheckbox.Checked = false;
			this.systemFileCheckbox.Checked = false;
			this.fileSizeCheckbox.Checked = false;
		}

		/// <summary>
		/// Each of these handlers keeps its paired input usable only while its checkbox is checked.
		/// </summary>
		private void OnFileCountCheckChanged(object sender, System.EventArgs e)
		{
			this.fileCountUpDown.Enabled = fileCountCheckbox.Checked;
		}

		private void OnModifiedDateCheckChanged(object sender, System.EventArgs e)
		{
			this.datePicker.Enabled = modifiedDateCheckbox.Checked;
		}

		private void OnImageSizeCheckChanged(object sender, System.EventArgs e)
		{
			this.imageSizeCombo.Enabled = imageSizeCheckbox.Checked;
		}

		private void OnFileSizeCheckChanged(object sender, System.EventArgs e)
		{
			this.kbRange.Enabled = fileSizeCheckbox.Checked;
		}

		private void OnLeaveKbRange(object sender, System.EventArgs e)
		{
			// Reading Value commits any text the user typed, so on leaving the box the typed size
			// is parsed and fitted to the range.
			this.kbRange.Value = kbRange.Value;
		}
	}
}
