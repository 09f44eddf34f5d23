using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Core;
using BriraRex.Browsing;
namespace Grouper.CustomControls
{
	// custom sorter for displayname of useritems
	internal class UserDisplayNameSorter : IComparer 
	{	
		// regular comparison function
		public int Compare( Object x, Object y) 
		{
			User a = x as User;
			User b = y as User;

			// Covers both null and the same instance, so two nulls compare equal.
			if (a == b)
				return 0;
			
			// A null user sorts before any user, and after it the comparison stays symmetric.
			if (a == null)
				return -1;
			
			if (b == null)
				return 1;
			
			// The comparison ignores case, so "bob" and "Bob" compare equal.
			return String.Compare(a.DisplayName, b.DisplayName, true);
		}
	} // UserDisplayNameSorter


	/// <summary>
	/// A GItem control. This is the derived from the GItem control to
	/// add stuff for peer to peer browser.
	/// </summary>
	public class GItemBrowser: GItem
	{
		// constants for folder/shortcut/instance
		protected int fFolder;

		// member data related to the model
		private ConnectionTypes _typeConnection;
		/// <summary>
		/// Owner checks on this item assume it is set before CanHaveFavorite or CanHaveDescription
		/// are read.
		/// </summary>
		protected IBrowseItem grouperItem;

		/// <summary>
		/// Public access to the fFolder constant.
		/// </summary>
		public int IsFolder
		{
			get {return fFolder;}
			set {fFolder = value;}
		}

		public bool CanHaveFavorite
		{
			// Reference comparison with the signed-in user; throws if no browse item has been set.
			get { return grouperItem.Owner == App.AppInstance.CurrentUser; }
		}

		public bool CanHaveDescription
		{
			get { return grouperItem.Owner == App.AppInstance.CurrentUser; }
		}

		// transfer over the LAN (its progress is drawn in the LAN colour)
		protected bool isLAN = false;
		public bool IsLAN
		{
			get {return isLAN;}
			set {isLAN = value;}
		}

		// progress value
		protected int progressValue = 0;
		public int ProgressValue
		{
			get {return progressValue;}
			set {progressValue = value;}
		}

		public ConnectionTypes ConnectionType
		{
			get {return _typeConnection;}
			set {_typeConnection = value;}
		}

		public IBrowseItem GrouperItem
		{
			get {return grouperItem;}
			set {grouperItem = value;}
		}
	} // GItemBrowser
} // CustomControls
