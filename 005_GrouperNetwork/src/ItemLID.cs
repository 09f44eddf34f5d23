using System;

namespace Grouper.Network
{
	/// <summary>
	/// This is basically a wrapper for the integer value of our ItemID, but allows us to have more control over how they're parsed.
	/// </summary>
	public struct ItemLID
	{
		public readonly ItemIDValue ID;
		public static readonly ItemLID Invalid = new ItemLID();

		public static implicit operator ItemIDValue(ItemLID my)
		{
			return my.ID;
		}
		
		public ItemLID(ItemIDValue id)
		{
			ID = id;
		}
		public ItemLID(int id) : this((ItemIDValue)id)
		{
		}

		#region equality methods
		public static bool operator ==(ItemLID o1, ItemLID o2)
		{
			return (o1.ID == o2.ID);
		}
		public static bool operator !=(ItemLID o1, ItemLID o2)
		{
			return (!(o1 == o2));
		}
		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			if (!(obj is ItemLID))
				return false;
			ItemLID o = (ItemLID)obj;
			return (this.ID == o.ID);
		}
		#endregion 

		public static ItemLID Parse(string str)
		{
			try
			{
				// Enum.Parse accepts a member name or a number, even a number with no matching
				// member; any failure surfaces as FormatException.
				ItemLID lid = new ItemLID((ItemIDValue)Enum.Parse(typeof(ItemIDValue), str));
				return lid;
			}
			catch (Exception)
			{ throw new FormatException(); }
		}
		public override string ToString()
		{
			// Writes the number rather than the member name, which Parse accepts back.
			return ((int)this.ID).ToString();
		}
		public bool IsValid
		{ get { return (this.ID != ItemIDValue.Invalid); } }
	}
}
