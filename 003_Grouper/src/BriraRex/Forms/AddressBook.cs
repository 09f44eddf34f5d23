/*
 * Shows a checkbox list of contacts that the user picks from to add people to an invite. Contacts
 * from a shared Contacts collection are turned into list rows, each tagged with its contact and
 * given an icon by kind, and the list follows later additions and removals through that
 * collection's events until the form is disposed. Closing with OK hands the checked contacts to
 * AddInvitees, or blocks the close if nothing is checked. Email entries alone can be removed, by
 * the Delete key or the context menu.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using BriraRex.Core;
using Grouper.Sharing;
using Grouper.Network;
using Grouper.CustomControls;

namespace BriraRex.Forms
{
	public class AddressBook : GButtonDialog
	{		
		public delegate void OnAddInvitees(ArrayList al);		
		public event OnAddInvitees AddInvitees;

		private ResourceImageProvider rip;

		private ProfileImageProvider pip;
		
		private Font nameFont;
		private GrouperBox grouperBox1;
		private GList addressList;

		private Contacts _contacts;
		private TextRegion textRegion1;
		private TextRegion checkMessage;
		private bool _showNonGrouperContacts = false;

		private void RemoveContact(IContact c)
		{
			addressList.RemoveTag(c);
		}

		/// <summary>
		/// Builds one row whose Tag is the contact itself, so the checked, selected and removed
		/// tags elsewhere are contacts. Kinds other than the three tested here get a row with no
		/// icon.
		/// </summary>
		private void AddContact(IContact c)
		{
			GItem contactItem = new GItem(c.DisplayText);
			contactItem.Tag = c;

			if(c is EmailContact)
			{
				// Email and contact icons use 0 with rip and user pictures use 1 with pip, the
				// order in which the constructor registers the two providers.
				contactItem.SubItems[0].DetailsModeImageIndexes.Add(new GImageIndex(0, rip.Add("envelope.png")));
				contactItem.SubItems[0].ThumbnailsModeImageIndexes.Add(new GImageIndex(0, rip.Add("envelope.png")));
			}
			else if(c is UserContact)
			{
				contactItem.SubItems[0].DetailsModeImageIndexes.Add(new GImageIndex(1, pip.AddUser((c as UserContact).User)));
				contactItem.SubItems[0].ThumbnailsModeImageIndexes.Add(new GImageIndex(1, pip.AddUser((c as UserContact).User)));				
			}
			else if(c is JalvetraContact)
			{
				contactItem.SubItems[0].DetailsModeImageIndexes.Add(new GImageIndex(0, rip.Add("JalvetraContact.png")));
				contactItem.SubItems[0].ThumbnailsModeImageIndexes.Add(new GImageIndex(0, rip.Add("JalvetraContact.png")));
			}

			addressList.Items.Add(contactItem);

			// Sorting is set again after every add, so rows stay in ascending name order however
			// they arrive.
			addressList.SortColumn = 0;
			addressList.SortDirection = GList.SortDirections.Up;
		}

		public void AddContacts(Contacts contacts)
		{
			// Batches all inserts in one update context rather than one per contact.
			using(IDisposable d = addressList.GetUpdateContext())
			{
				foreach(IContact c in contacts)
				{
					// Jalvetra contacts are listed only when the constructor was told to show
					// non-Grouper contacts; the other kinds always pass.
					if(_showNonGrouperContacts || !(c is JalvetraContact))
					{
						AddContact(c);
					}
				}
			}
		}

		public AddressBook()
		{
			App.FixFPU();
			InitializeComponent();
			EnableOK("&Add");
		}


		/// <summary>
		/// The parameterless constructor leaves rip and pip null, so rows can only be added through
		/// this one.
		/// </summary>
		public AddressBook(Contacts contacts, bool showNonGrouperContacts) : this()
		{
			addressList.Appearance.HeaderColor = Color.FromArgb(124, 136, 162);

			_showNonGrouperContacts = showNonGrouperContacts;

			// AddContact needs rip and pip, so both are created and registered before AddContacts
			// runs.
			rip = new ResourceImageProvider();
			pip = new ProfileImageProvider();
			pip.AutoSize = true;
			rip.AutoSize = true;
			pip.OnUserImageChanged += new ProfileImageProvider.UserImageChangedDelegate(pip_OnUserImageChanged);
			
			addressList.DetailsModeImageProviders.Add(rip);			
			addressList.ThumbnailModeImageProviders.Add(rip);
			addressList.DetailsModeImageProviders.Add(pip);
			addressList.ThumbnailModeImageProviders.Add(pip);

			addressList.Columns.Add(new GColumn("Name")); //doesn't really matter, not visible anyways.
						
			addressList.ItemHeight = 20;

			//Set spec Width
			addressList.Columns[0].Width = 390; 
			
			addressList.ToolTipEvent +=new GList.GList_ToolTipDelegate(addressList_ToolTipEvent);

			//Context Menu
			addressList.KeyUp += new KeyEventHandler(addressList_KeyUp);
			addressList.OnAddContextMenuItems += new GList.GList_AddContextMenuItems(addressList_OnAddContextMenuItems);
			addressList.AllowContextMenu = true;
			
			AddContacts(contacts);
			_contacts = contacts;
			// Subscribes after the first fill; Dispose removes these same handlers.
			_contacts.OnContactAdded +=new Contacts.OnContactAddedDelegate(OnContactAdded);
			_contacts.OnContactRemoved+=new Contacts.OnContactRemovedDelegate(OnContactRemoved);
			
			try
			{
				// If the bold pixel font cannot be made, the form's own font is used.
				nameFont = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel, 0);
			}
			catch
			{
				nameFont = Font;
			}

			addressList.Columns[0].Checkboxes = true;
				

		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && _contacts != null)
			{
				_contacts.OnContactAdded -= new Contacts.OnContactAddedDelegate(OnContactAdded);
				_contacts.OnContactRemoved -= new Contacts.OnContactRemovedDelegate(OnContactRemoved);
			}
			
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.addressList = new Grouper.CustomControls.GList();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.checkMessage = new Grouper.CustomControls.TextRegion();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.addressList);
			this.grouperBox1.Controls.Add(this.textRegion1);
			this.grouperBox1.Controls.Add(this.checkMessage);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(358, 318);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Address Book";
			// 
			// addressList
			// 
			this.addressList.AllowColumnReorder = false;
			this.addressList.AllowContextMenu = false;
			this.addressList.ComboSelect = false;
			this.addressList.CustomComparer = null;
			this.addressList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.addressList.DrawSubItemImageMoreDetails = false;
			this.addressList.EnableInsertCursor = false;
			this.addressList.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.addressList.GridStyle = Grouper.CustomControls.GList.GridStyles.None;
			this.addressList.HeaderHeight = 20;
			this.addressList.ImageSize = 75;
			this.addressList.InsertCursorId = -1;
			this.addressList.ItemHeight = 20;
			this.addressList.KeepOne = false;
			this.addressList.Location = new System.Drawing.Point(12, 58);
			this.addressList.MultiSelect = true;
			this.addressList.Name = "addressList";
			this.addressList.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.VerticalScroll;
			this.addressList.ShowColumnHeaders = false;
			this.addressList.ShowSelection = false;
			this.addressList.Size = new System.Drawing.Size(334, 229);
			this.addressList.SortColumn = -1;
			this.addressList.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
			this.addressList.SubItemRenderer = null;
			this.addressList.TabIndex = 1;
			this.addressList.Text = "addressList";
			this.addressList.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			this.addressList.CheckChanged += new Grouper.CustomControls.GList.GList_CheckChangedDelegate(this.OnCheckChange);
			this.addressList.ActivateItems += new Grouper.CustomControls.GList.GList_ActivationDelegate(this.OnActivateItems);
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Dock = System.Windows.Forms.DockStyle.Top;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(12, 22);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(334, 36);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 1;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "Select people by clicking their check box then append to your invite by clicking " +
				"the \'Add\' button.";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// checkMessage
			// 
			this.checkMessage.BackColor = System.Drawing.Color.Transparent;
			this.checkMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.checkMessage.Enabled = false;
			this.checkMessage.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.checkMessage.HAlign = System.Drawing.StringAlignment.Near;
			this.checkMessage.HoverFont = null;
			this.checkMessage.ImageBorder = 2;
			this.checkMessage.ImageSize = new System.Drawing.Size(0, 0);
			this.checkMessage.Location = new System.Drawing.Point(12, 287);
			this.checkMessage.Name = "checkMessage";
			this.checkMessage.RollOver = false;
			this.checkMessage.Size = new System.Drawing.Size(334, 19);
			this.checkMessage.StringTrimming = System.Drawing.StringTrimming.Character;
			this.checkMessage.TabIndex = 2;
			this.checkMessage.TabStop = false;
			this.checkMessage.Text = "No Selections";
			this.checkMessage.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.checkMessage.TextColorHover = System.Drawing.Color.White;
			this.checkMessage.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// AddressBook
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(382, 378);
			this.Controls.Add(this.grouperBox1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.ForeColor = System.Drawing.Color.Black;
			this.MinimumSize = new System.Drawing.Size(394, 410);
			this.Name = "AddressBook";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Grouper Address Book";
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region Events

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{			
			// Only the OK result is checked; Cancel closes with no check and no event.
			if(DialogResult == DialogResult.OK)
			{
				if(addressList.CheckedItems.Count == 0)
				{	
					EWM.MessageBox("Nothing to Add!\n\nUse the check boxes to select people and then click 'Add'. \n\nClick 'Cancel' to close this window at anytime.", 
						"Selection Error", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Warning);

					// Keeps the dialog open so the user can tick someone.
					e.Cancel = true;										
				}
				else if(AddInvitees != null)
				{
					// Passes the tags of checked rows, which are the contacts.
					AddInvitees(addressList.CheckedTags);
				}
			}			
		}

		#endregion

		#region other

		private void pip_OnUserImageChanged(User u)
		{
			// Repaints when a user's picture changes so the new image shows.
			addressList.InvokeInvalidate();
		}

		private ToolTipInfo addressList_ToolTipEvent(int itemId, int column)
		{
			try

			{
				IContact contact = (addressList.Items[itemId].Tag as IContact);

				ToolTipInfo tinfo = new ToolTipInfo();

				tinfo.Text = contact.DisplayText;
						
				if(contact is UserContact)
				{
					tinfo.Text += " Joined: " + (contact as UserContact).User.DateCreated;
				}				
			
				return tinfo;
			}
			catch(Exception)
			{
				// Any failure, such as a row whose Tag is not a contact, gives no tooltip.
				return null;
			}
		}

		#endregion



		protected override void OnDeactivate(EventArgs e)
		{
			// Losing focus sets the result to OK, so a close that follows goes through the checks
			// in OnClosing.
			DialogResult = DialogResult.OK;
		}

		private void OnContactAdded(IContact c)
		{
			using(addressList.GetUpdateContext())
			{
				AddContact(c);
			}
		}

		private void OnContactRemoved(IContact c)
		{
			using(addressList.GetUpdateContext())
			{
				RemoveContact(c);					
			}
		}

		private void OnCheckChange()
		{
			// Keeps the bottom count in step with the check boxes.
			if(addressList.CheckedItems.Count == 0)
			{
				checkMessage.Text = "No Selections";
			}
			else
			{
				checkMessage.Text = "You have selected " + addressList.CheckedItems.Count.ToString() + " recipient(s).";
			}
		}

		private void OnActivateItems()
		{
			// Activating rows ticks every selected one.
			foreach(GItem item in addressList.SelectedItems)
			{
				item.Checked = true;
			}
		}

		private void addressList_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				DeleteAddressBookEntries(null, EventArgs.Empty);
			}
		}

		private void DeleteAddressBookEntries(object sender, EventArgs e)
		{
			//saftey first
			foreach(object t in new ArrayList(addressList.SelectedTags))
			{
				if(t is EmailContact)
				{
					//can safetly remove
					addressList.RemoveTag(t);
				}
			}			
		}

		private void addressList_OnAddContextMenuItems(ContextMenu m)
		{
			// A single Delete entry appears when at least one selected row is an email contact.
			m.MenuItems.Clear();

			foreach(object t in addressList.SelectedTags)
			{
				if(t is EmailContact)
				{                
					m.MenuItems.Add(new GUIElement("Delete", new GUIElement.ClickDelegate(DeleteAddressBookEntries)).GetMenuItem());                    
					break;  //no more                  
				}
			}
		}
	}
}
