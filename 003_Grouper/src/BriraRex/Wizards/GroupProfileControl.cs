/*
 * This wizard page edits a group's profile: whether it is listed, its category and subcategory,
 * the question put to people who want to join, and whether it is featured. The constructor loads
 * the group's current info and fills the category list. Each change handler compares its control
 * with that loaded info and sets a matching flag. On Next, optional validation runs, Persist sends
 * the update only if some flag is set, and the page is then replaced by the invite page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grouper.CustomControls;

using BriraRex.Core;

using Grouper.Network;
using Grouper.Network.UsersService;

namespace BriraRex.Wizards
{
    public class GroupProfileControl : WizardControl
    {
		private Grouper.CustomControls.BitmapPanel bitmapPanel1;
		private Grouper.CustomControls.GrouperBox grouperBox2;
		private Grouper.CustomControls.BitmapPanel bitmapPanel2;
		private Grouper.CustomControls.GroupImageSelector groupImageSelector;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private Grouper.CustomControls.BitmapPanel bitmapPanel3;
		private Grouper.CustomControls.BitmapPanel bitmapPanel5;
		private System.Windows.Forms.RadioButton listedButton;
		private System.Windows.Forms.RadioButton unlistedButton;
		private System.Windows.Forms.ComboBox cBoxCats;
		private Grouper.CustomControls.GrouperBox grouperBox1;
		private System.Windows.Forms.CheckBox featureCheck;
		private System.Windows.Forms.Label label5;
		private Grouper.CustomControls.TextRegion textRegion1;
		private Grouper.CustomControls.TextRegion textRegion3;
		private Grouper.CustomControls.TextRegion textRegion2;
		private Grouper.CustomControls.ListControlEmbellisher categoryEmbellisher;
		private System.Windows.Forms.ComboBox cBoxSubCats;
		private Grouper.CustomControls.ListControlEmbellisher subCategoryEmbellisher;
		private System.Windows.Forms.TextBox groupQuestion;
		/// <summary>
		/// Loaded once in the constructor. The change handlers compare against it, and Persist
		/// overwrites its fields before sending it.
		/// </summary>
		private GroupInfo gi;
		private Grouper.CustomControls.ValidatorGroupCategory validatorCategory;

		public override WizardWindow WizardWindow
		{
			set 
			{
				base.WizardWindow = value;

				WizardButtonConfig next = new WizardButtonConfig(
						/*visible*/ true,
						/*enable*/  true,
						/*dresult*/ DialogResult.None,
						/* text*/    "&Next",
						/*clicksuccessfocus*/ true,
						/*default*/ true,
						/*cancel*/  false);

				// Slot order matters: the first two buttons are hidden and disabled, and the third
				// is Next, which Wizard_ButtonClickEvent handles as B3.
				WizardButtonConfig[] configs = { new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false), new WizardButtonConfig(false, false, DialogResult.None, null, true, false, false), next };
				value.ConfigureWizardButtons(configs);
			}
		}

		/// <summary>
		/// Each flag is recomputed on every change, so editing a value back to its loaded state
		/// clears the flag again.
		/// </summary>
		private bool hasCategoryChanged		= false;
		private bool hasSubCategoryChanged	= false;
		private bool hasQuestionChanged		= false;
		private bool hasListednessChanged	= false;
		private bool hasFeatureChanged		= false;

		public GroupProfileControl(Group defGroup) : base(App.AppInstance, App.AppInstance.CurrentUser, defGroup)
		{
			App.FixFPU();
			InitializeComponent();

			// This must come before the unlistedButton line below, because checking that button
			// raises listedStateChanged, which reads gi.
			gi = Group.GetGroupInfo();

			this.CaptionID = "HdrLGP.png";
			this.Title = "Group Profile";
			this.Resizable = true;
			this.MaxSize = new Size(0,0);

			// This raises listedStateChanged, which disables the category, question and feature
			// controls until Listed is chosen.
			this.unlistedButton.Checked = true;

			foreach (GroupCategory cat in GroupCategories.Singleton.MainCats)
				cBoxCats.Items.Add(cat);

			// Stays hidden until categoryChanged finds subcategories for the chosen category.
			this.cBoxSubCats.Visible = false;
		}

		private void Persist()
		{
			// When nothing changed, no update is sent. Otherwise every field is rewritten from the
			// controls, not just the changed ones.
			if (!hasCategoryChanged && !hasSubCategoryChanged && !hasListednessChanged && !hasQuestionChanged && !hasFeatureChanged) 
				return;

			gi.Listed = this.listedButton.Checked;
			
			gi.RequestQuestion = this.groupQuestion.Text;

			// With no category selected, reading Id throws, so the category is stored as 0.
			try
			{
				gi.Category = ((GroupCategory) this.cBoxCats.SelectedItem).Id;
			}
			catch
			{
				gi.Category = 0;
			}

			try
			{
				// A hidden subcategory box has an empty list and no selection, so this branch
				// stores 0.
				gi.SubCategory = ((GroupCategory) this.cBoxSubCats.SelectedItem).Id;
			}
			catch
			{
				gi.SubCategory = 0;
			}

			gi.Featured = this.featureCheck.Checked;

			App.Commands.UpdateGroupProfile(Group, gi);
		}

        protected override void Wizard_ButtonClickEvent(Object sender, WizardWindow.ButtonClickEventArgs e)
        {
            WizardWindow.DialogButtons BtnClk = e.DialogButtons;
            switch (BtnClk)
            {
                case WizardWindow.DialogButtons.B3: // Next
				{
					// When validation is enabled, AllValid returning null means every check
					// passed. Any other result keeps the user on this page and skips Persist.
					bool valid = App.CreateGroupValidation ? ( Validator.AllValid(e.Control, true) == null ) : true;
					if ( valid )
					{
						// Persist runs before the page is swapped, while these controls still hold
						// the user's values.
						Persist();

						this.WizardWindow.PageControl = new InviteControl(Group, InviteControl.InviteFlow.FromGroupCreation);
					}
				}
				break;
            }
        }

        #region Methods for the Root UserControl Category -- OPTIONAL
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

		#region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.cBoxSubCats = new System.Windows.Forms.ComboBox();
			this.cBoxCats = new System.Windows.Forms.ComboBox();
			this.validatorCategory = new Grouper.CustomControls.ValidatorGroupCategory();
			this.unlistedButton = new System.Windows.Forms.RadioButton();
			this.listedButton = new System.Windows.Forms.RadioButton();
			this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.groupQuestion = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.bitmapPanel3 = new Grouper.CustomControls.BitmapPanel();
			this.bitmapPanel5 = new Grouper.CustomControls.BitmapPanel();
			this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.label5 = new System.Windows.Forms.Label();
			this.featureCheck = new System.Windows.Forms.CheckBox();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.textRegion3 = new Grouper.CustomControls.TextRegion();
			this.textRegion2 = new Grouper.CustomControls.TextRegion();
			this.categoryEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.subCategoryEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.grouperBox2.SuspendLayout();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel1.Location = new System.Drawing.Point(6, 6);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "DialogGLOGraphic.png";
			this.bitmapPanel1.Size = new System.Drawing.Size(150, 84);
			this.bitmapPanel1.TabIndex = 5;
			this.bitmapPanel1.TabStop = false;
			this.bitmapPanel1.Text = "";
			// 
			// grouperBox2
			// 
			this.grouperBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grouperBox2.Controls.Add(this.cBoxSubCats);
			this.grouperBox2.Controls.Add(this.cBoxCats);
			this.grouperBox2.Controls.Add(this.unlistedButton);
			this.grouperBox2.Controls.Add(this.listedButton);
			this.grouperBox2.Controls.Add(this.bitmapPanel2);
			this.grouperBox2.Controls.Add(this.label4);
			this.grouperBox2.Controls.Add(this.label3);
			this.grouperBox2.Controls.Add(this.groupQuestion);
			this.grouperBox2.Controls.Add(this.label1);
			this.grouperBox2.Controls.Add(this.bitmapPanel3);
			this.grouperBox2.Controls.Add(this.bitmapPanel5);
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grouperBox2.ForeColor = System.Drawing.Color.Black;
			this.grouperBox2.Location = new System.Drawing.Point(193, 0);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this.grouperBox2.OutlineWidth = 1F;
			this.grouperBox2.Radius = 6;
			this.grouperBox2.Size = new System.Drawing.Size(384, 247);
			this.grouperBox2.TabIndex = 0;
			this.grouperBox2.Text = "Making It Public";
			// 
			// cBoxSubCats
			// 
			this.cBoxSubCats.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.cBoxSubCats.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cBoxSubCats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cBoxSubCats.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cBoxSubCats.ForeColor = System.Drawing.Color.Black;
			this.cBoxSubCats.Location = new System.Drawing.Point(32, 117);
			this.cBoxSubCats.Name = "cBoxSubCats";
			this.cBoxSubCats.Size = new System.Drawing.Size(334, 22);
			this.cBoxSubCats.Sorted = true;
			this.cBoxSubCats.TabIndex = 7;
			this.cBoxSubCats.SelectedIndexChanged += new System.EventHandler(this.subCategoryChanged);
			// 
			// cBoxCats
			// 
			this.cBoxCats.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.cBoxCats.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cBoxCats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cBoxCats.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cBoxCats.ForeColor = System.Drawing.Color.Black;
			this.cBoxCats.Location = new System.Drawing.Point(32, 91);
			this.cBoxCats.Name = "cBoxCats";
			this.cBoxCats.Size = new System.Drawing.Size(334, 22);
			this.cBoxCats.Sorted = true;
			this.cBoxCats.TabIndex = 6;
			this.cBoxCats.Tag = this.validatorCategory;
			this.cBoxCats.SelectedIndexChanged += new System.EventHandler(this.categoryChanged);
			// 
			// validatorCategory
			// 
			this.validatorCategory.AcceptBlank = false;
			this.validatorCategory.Validatee = this.cBoxCats;
			// 
			// unlistedButton
			// 
			this.unlistedButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.unlistedButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.unlistedButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.unlistedButton.Location = new System.Drawing.Point(157, 42);
			this.unlistedButton.Name = "unlistedButton";
			this.unlistedButton.Size = new System.Drawing.Size(120, 24);
			this.unlistedButton.TabIndex = 3;
			this.unlistedButton.TabStop = true;
			this.unlistedButton.Text = "&Unlisted Group";
			this.unlistedButton.CheckedChanged += new System.EventHandler(this.listedStateChanged);
			// 
			// listedButton
			// 
			this.listedButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.listedButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.listedButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listedButton.Location = new System.Drawing.Point(39, 42);
			this.listedButton.Name = "listedButton";
			this.listedButton.Size = new System.Drawing.Size(120, 24);
			this.listedButton.TabIndex = 2;
			this.listedButton.TabStop = true;
			this.listedButton.Text = "&Listed Group";
			this.listedButton.CheckedChanged += new System.EventHandler(this.listedStateChanged);
			// 
			// bitmapPanel2
			// 
			this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel2.Location = new System.Drawing.Point(7, 19);
			this.bitmapPanel2.Name = "bitmapPanel2";
			this.bitmapPanel2.PictureID = "DialogNumSM1.png";
			this.bitmapPanel2.Size = new System.Drawing.Size(26, 26);
			this.bitmapPanel2.TabIndex = 0;
			this.bitmapPanel2.TabStop = false;
			this.bitmapPanel2.Text = "";
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.WhiteSmoke;
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.ForeColor = System.Drawing.Color.Black;
			this.label4.Location = new System.Drawing.Point(32, 144);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(344, 30);
			this.label4.TabIndex = 9;
			this.label4.Text = "Ask a &question that you would like potential group members to answer.  Be cleve" +
				"r!";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.WhiteSmoke;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(32, 67);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(205, 18);
			this.label3.TabIndex = 5;
			this.label3.Text = "Select a &Category for your Group:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupQuestion
			// 
			this.groupQuestion.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupQuestion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupQuestion.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupQuestion.ForeColor = System.Drawing.Color.Black;
			this.groupQuestion.HideSelection = false;
			this.groupQuestion.Location = new System.Drawing.Point(32, 180);
			this.groupQuestion.MaxLength = 300;
			this.groupQuestion.Multiline = true;
			this.groupQuestion.Name = "groupQuestion";
			this.groupQuestion.Size = new System.Drawing.Size(344, 58);
			this.groupQuestion.TabIndex = 10;
			this.groupQuestion.Text = "";
			this.groupQuestion.TextChanged += new System.EventHandler(this.questionChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(32, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 18);
			this.label1.TabIndex = 1;
			this.label1.Text = "Listed or Unlisted";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bitmapPanel3
			// 
			this.bitmapPanel3.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel3.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel3.Location = new System.Drawing.Point(7, 63);
			this.bitmapPanel3.Name = "bitmapPanel3";
			this.bitmapPanel3.PictureID = "DialogNumSM2.png";
			this.bitmapPanel3.Size = new System.Drawing.Size(26, 26);
			this.bitmapPanel3.TabIndex = 4;
			this.bitmapPanel3.TabStop = false;
			this.bitmapPanel3.Text = "";
			// 
			// bitmapPanel5
			// 
			this.bitmapPanel5.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel5.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel5.Location = new System.Drawing.Point(7, 144);
			this.bitmapPanel5.Name = "bitmapPanel5";
			this.bitmapPanel5.PictureID = "DialogNumSM3.png";
			this.bitmapPanel5.Size = new System.Drawing.Size(26, 26);
			this.bitmapPanel5.TabIndex = 8;
			this.bitmapPanel5.TabStop = false;
			this.bitmapPanel5.Text = "";
			// 
			// groupImageSelector
			// 
			this.groupImageSelector.AllowBrowse = true;
			this.groupImageSelector.AllowSelection = true;
			this.groupImageSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
			this.groupImageSelector.Location = new System.Drawing.Point(9, 9);
			this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
			this.groupImageSelector.Name = "groupImageSelector";
			this.groupImageSelector.SelectedIndex = -1;
			this.groupImageSelector.Size = new System.Drawing.Size(100, 51);
			this.groupImageSelector.TabIndex = 0;
			this.groupImageSelector.Text = "";
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grouperBox1.Controls.Add(this.label5);
			this.grouperBox1.Controls.Add(this.featureCheck);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(193, 251);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this.grouperBox1.OutlineWidth = 1F;
			this.grouperBox1.Radius = 6;
			this.grouperBox1.Size = new System.Drawing.Size(384, 74);
			this.grouperBox1.TabIndex = 1;
			this.grouperBox1.Text = "Feature this Group";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label5.BackColor = System.Drawing.Color.WhiteSmoke;
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(16, 22);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(352, 23);
			this.label5.TabIndex = 0;
			this.label5.Text = "Featured groups appear in a special place in the directory.";
			// 
			// featureCheck
			// 
			this.featureCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.featureCheck.BackColor = System.Drawing.Color.WhiteSmoke;
			this.featureCheck.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.featureCheck.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.featureCheck.Location = new System.Drawing.Point(17, 42);
			this.featureCheck.Name = "featureCheck";
			this.featureCheck.Size = new System.Drawing.Size(224, 24);
			this.featureCheck.TabIndex = 1;
			this.featureCheck.Text = "&Feature my Group";
			this.featureCheck.CheckedChanged += new System.EventHandler(this.featureChanged);
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.IsTextBitmapped = false;
			this.textRegion1.Location = new System.Drawing.Point(6, 119);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(157, 179);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 3;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "Listing your group will allow it to be seen by others on the Grouper Directory.  " +
				"People interested in joining will request an invitation.  Only you can allow th" +
				"em to enter and no one will be able to see inside your group without first being" +
				" invited.";
			this.textRegion1.TextColor = System.Drawing.Color.Black;
			this.textRegion1.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.textRegion1.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// textRegion3
			// 
			this.textRegion3.BackColor = System.Drawing.Color.Transparent;
			this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textRegion3.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion3.HoverFont = null;
			this.textRegion3.ImageBorder = 2;
			this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion3.IsTextBitmapped = false;
			this.textRegion3.Location = new System.Drawing.Point(6, 308);
			this.textRegion3.Name = "textRegion3";
			this.textRegion3.Size = new System.Drawing.Size(152, 20);
			this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion3.TabIndex = 2;
			this.textRegion3.TabStop = false;
			this.textRegion3.Text = "More Information";
			this.textRegion3.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.textRegion3.TextColorHover = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.textRegion3.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.textRegion3.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.textRegion3.VAlign = System.Drawing.StringAlignment.Near;
			this.textRegion3.Click += new System.EventHandler(this.informationClick);
			// 
			// textRegion2
			// 
			this.textRegion2.BackColor = System.Drawing.Color.Transparent;
			this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion2.HoverFont = null;
			this.textRegion2.ImageBorder = 2;
			this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion2.IsTextBitmapped = false;
			this.textRegion2.Location = new System.Drawing.Point(6, 95);
			this.textRegion2.Name = "textRegion2";
			this.textRegion2.RollOver = false;
			this.textRegion2.Size = new System.Drawing.Size(152, 20);
			this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion2.TabIndex = 4;
			this.textRegion2.TabStop = false;
			this.textRegion2.Text = "Why List Your Group?";
			this.textRegion2.TextColor = System.Drawing.Color.Black;
			this.textRegion2.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.textRegion2.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// categoryEmbellisher
			// 
			this.categoryEmbellisher.ItemSize = new System.Drawing.Size(23, 23);
			this.categoryEmbellisher.ListControl = this.cBoxCats;
			this.categoryEmbellisher.TextColor = System.Drawing.Color.Black;
			this.categoryEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.OnGetItemCategory);
			// 
			// subCategoryEmbellisher
			// 
			this.subCategoryEmbellisher.ItemSize = new System.Drawing.Size(23, 23);
			this.subCategoryEmbellisher.ListControl = this.cBoxSubCats;
			this.subCategoryEmbellisher.TextColor = System.Drawing.Color.Black;
			this.subCategoryEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.OnGetItemSubCategory);
			// 
			// GroupProfileControl
			// 
			this.Controls.Add(this.textRegion1);
			this.Controls.Add(this.grouperBox2);
			this.Controls.Add(this.bitmapPanel1);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.textRegion3);
			this.Controls.Add(this.textRegion2);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "GroupProfileControl";
			this.RequestedSize = new System.Drawing.Size(650, 450);
			this.Resizable = true;
			this.Size = new System.Drawing.Size(585, 334);
			this.grouperBox2.ResumeLayout(false);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region CategoryEmbellisher

		/// <summary>
		/// The combo box is owner-drawn, so this callback supplies the caption for the item at
		/// e.Index and leaves the image untouched.
		/// </summary>
		private void OnGetItemCategory(object sender, DrawItemEventArgs e, ref string s, ref System.Drawing.Image i)
		{
			s	= ((GroupCategory) this.cBoxCats.Items[e.Index]).Name;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Both radio buttons raise this handler, so it reads listedButton directly rather than the
		/// sender.
		/// </summary>
		private void listedStateChanged(object sender, EventArgs e)
		{
			this.cBoxCats.Enabled					= listedButton.Checked;
			this.groupQuestion.Enabled				= listedButton.Checked;
			this.grouperBox1.Enabled				= listedButton.Checked;

			this.label3.Enabled						= listedButton.Checked;
			this.label4.Enabled						= listedButton.Checked;
			this.bitmapPanel3.Enabled				= listedButton.Checked;
			this.bitmapPanel5.Enabled				= listedButton.Checked;

			this.hasListednessChanged				= gi.Listed != listedButton.Checked;
		}

		#region SubCategoryEmbellisher

		private void OnGetItemSubCategory(object sender, DrawItemEventArgs e, ref string s, ref System.Drawing.Image i)
		{
			s	= ((GroupCategory) this.cBoxSubCats.Items[e.Index]).Name;
		}

		#endregion SubCategoryEmbellisher

		/// <summary>
		/// The subcategory list is rebuilt on each category change. Example: a category with three
		/// subcategories shows the box and selects index 0 (the first in sorted order), which
		/// raises subCategoryChanged. A category with none hides the box and leaves it empty.
		/// </summary>
		private void categoryChanged(object sender, EventArgs e)
		{
			if ( cBoxCats.SelectedItem == null )
				return;

			this.hasCategoryChanged = (gi.Category != ((GroupCategory) this.cBoxCats.SelectedItem).Id);

			this.cBoxSubCats.Items.Clear();

			GroupCategory superCategory = (GroupCategory) this.cBoxCats.SelectedItem;
			foreach (GroupCategory cat in GroupCategories.Singleton.GetSubCats(superCategory))
			{
				this.cBoxSubCats.Items.Add(cat);
			}

			if (this.cBoxSubCats.Items.Count > 0)
			{
				this.cBoxSubCats.Visible = true;
				this.cBoxSubCats.SelectedIndex = 0;
			}
			else
				this.cBoxSubCats.Visible = false;
		}

		private void subCategoryChanged(object sender, EventArgs e)
		{
			// Skips notifications that arrive when nothing is selected.
			if ( cBoxSubCats.SelectedItem == null )
				return;

			this.hasSubCategoryChanged = (gi.SubCategory != ((GroupCategory) this.cBoxSubCats.SelectedItem).Id);
		}

		private void featureChanged(object sender, EventArgs e)
		{
			this.hasFeatureChanged = gi.Featured != this.featureCheck.Checked;
		}

		/// <summary>
		/// This runs on every keystroke, so typing and then deleting back to the saved question
		/// clears the flag.
		/// </summary>
		private void questionChanged(object sender, EventArgs e)
		{
			this.hasQuestionChanged = (gi.RequestQuestion != this.groupQuestion.Text);
		}

		private void informationClick(object sender, EventArgs e)
		{
			BriraRex.Core.App.AppInstance.Commands.BrowseSiteCommand("support/DirectoryLove.aspx");
		}

		#endregion
    }
}
