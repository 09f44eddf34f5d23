/*
 * Stores up to 27 item properties in an object array indexed by the ItemProperties value, and
 * turns them into display strings and XML attributes and back. Subclasses implement the abstract
 * SetProperty(object). The typed overloads box their argument and route to it, while
 * InternalSetProperty writes the array directly and reports whether the value changed.
 * ReadAttributes parses attributes through InternalSetProperty, and SetAttributes and
 * WriteAttributes emit the same attribute names taken from ItemProperty.Get.
 * SharedPropertyCollection adds a scaled 0 to 6 view over the raw Favorite value.
 */
using System;
using System.Collections;
using System.Xml;
using Grouper.Network;

namespace Grouper.Sharing
{
	public abstract class PropertyCollection
	{
		/// <summary>
		/// ScaledFavorite maps raw Favorite values up to FAVORITE_MAX onto 0..FAVORITE_RANGE.
		/// </summary>
		protected const int FAVORITE_MAX   = 27719;
		protected const int FAVORITE_RANGE = 6;

		public const string DateFormat = "MMM d, HH:mm:ss";

		protected abstract bool SetProperty(ItemProperties prop, object value);

		/// <summary>
		/// An empty string is stored as null, so "" counts as no value.
		/// </summary>
		protected bool InternalSetProperty(ItemProperties prop, string value)
		{
			if (value == "")
			{
				value = null;
			}
			return InternalSetProperty(prop, (object)value);
		}

		protected bool InternalSetProperty(ItemProperties prop, object value)
		{
			// Returns false without writing when nothing would change: both values are null, or
			// the current value Equals the new one. A non-null current value with a null argument
			// clears the slot and returns true.
			object oCurrent = GetProperty(prop);
			if (oCurrent == null)
			{
				if (value == null)
				{
					return false;
				}
			}
			else if (oCurrent.Equals(value))
			{
				return false;
			}
			_rgValues[(int)prop] = value;
			return true;
		}

		protected bool InternalEnsureProperty(ItemProperties prop, object value)
		{
			// Only fills a missing property, going through the subclass's SetProperty; an existing
			// value is left alone and false is returned.
			return ((!HasProperty(prop)) && SetProperty(prop, value));
		}
		
		public virtual string Name
		{
			get {return (string)GetProperty(ItemProperties.First);}
		}

		protected bool SetProperty(ItemProperties prop, string value)
		{
			if (value == "")
			{
				value = null;
			}
			return SetProperty(prop, (object)value);
		}

		protected bool SetProperty(ItemProperties prop, int value)
		{
			return SetProperty(prop, (object)value);
		}

		protected bool SetProperty(ItemProperties prop, long value)
		{
			return SetProperty(prop, (object)value);
		}

		protected bool SetProperty(ItemProperties prop, DateTime value)
		{
			return SetProperty(prop, (object)value);
		}

		public bool HasProperty(ItemProperties prop)
		{
			return (_rgValues[(int)prop] != null);
		}

		public object GetProperty(ItemProperties prop)
		{
			return _rgValues[(int)prop];
		}

		public int CompareProperty(IBrowseItem other, ItemProperties prop)
		{
			object v1 = GetProperty(prop);
			object v2 = other.GetProperty(prop);
			return ItemProperty.Compare(prop, v1, v2);
		}

		public virtual string FormatProperty(ItemProperties prop)
		{
			object oProp = GetProperty(prop);
			if (oProp == null)
			{
				return "";
			}
			switch (prop)
			{
				case ItemProperties.Size:
				{
					// Rounds bytes up to whole kilobytes: 1025 gives 1024/1024+1 = 2, 1024 gives
					// 1, and 0 gives 1 because -1/1024 truncates to 0. The "N" format with __nfi
					// adds the culture's group separators and no decimals.
					return ((Convert.ToInt64(oProp) - 1) / (long)1024 + 1).ToString("N", __nfi) + " KB";
				}
				case ItemProperties.Duration:
				{
					// The value is in seconds: 3725 formats as 1:02:05 and 65 as 1:05, with hours
					// shown only when nonzero.
					TimeSpan ts = TimeSpan.FromSeconds((int)oProp);
					string strResult = "";
					if (ts.Hours > 0)
					{
						strResult = ts.Hours.ToString()+":";
						strResult += ts.Minutes.ToString("00")+":";
					}
					else
					{
						strResult += ts.Minutes.ToString()+":";
					}
					strResult += ts.Seconds.ToString("00");
					return strResult;
				}
				case ItemProperties.Favorite:
				{
					if((int)oProp<=0)
						return "false";
					else
						return "true";
				}
				case ItemProperties.BitRate:
				{
					return ((int)oProp).ToString() + " Kbps";
				}
				case ItemProperties.DateCreated:
				case ItemProperties.DateModified:
				case ItemProperties.DateShared:
				{
					// Dates are converted to local time for display, whereas the XML writers emit
					// the stored value in the sortable "s" format.
					DateTime dt = (DateTime)oProp;
					dt = dt.ToLocalTime();
					return dt.ToString(DateFormat);
				}
				default:
				{
					return oProp.ToString();
				}
			}
		}

		protected void SetAttributes(XmlElement elt)
		{
			// 27 matches the length of _rgValues; properties are visited by their ItemProperties
			// index.
			int cProps = 27;
			for (int i=0; i<cProps; i++)
			{
				ItemProperties prop = (ItemProperties)i;
				if (HasProperty(prop))
				{
					ItemProperty ip = ItemProperty.Get(prop);
					object oProp = GetProperty(prop);
					if (oProp != null)
					{
						string strValue = null;
						switch (prop)
						{
							case ItemProperties.Size:
							{
								strValue = Convert.ToInt64(oProp).ToString();
								break;
							}
							case ItemProperties.DateCreated:
							case ItemProperties.DateModified:
							case ItemProperties.DateShared:
							{
								strValue = ((DateTime)oProp).ToString("s");
								break;
							}
							default:
							{
								strValue = oProp.ToString();
								break;
							}
						}
						if (strValue != null)
						{
							elt.SetAttribute(ip.XmlName, strValue);
						}
					}
				}
			}
		}

		protected virtual void WriteAttributes(XmlTextWriter xtw)
		{
			WriteAttributes(xtw, null);
		}

		protected virtual void WriteAttributes(XmlTextWriter xtw, BitArray rgfChanges)
		{
			int cProps = 27;
			for (int i=0; i<cProps; i++)
			{
				// A null rgfChanges writes every set property, otherwise only indices whose bit is
				// set, so a non-null mask needs at least 27 bits.
				if ((rgfChanges == null) || (rgfChanges[i]))
				{
					ItemProperties prop = (ItemProperties)i;
					if (HasProperty(prop))
					{
						ItemProperty ip = ItemProperty.Get(prop);
						object oProp = GetProperty(prop);
						if (oProp != null)
						{
							string strValue = null;
							switch (prop)
							{
								case ItemProperties.Size:
								{
									strValue = Convert.ToInt64(oProp).ToString();
									break;
								}
								case ItemProperties.DateCreated:
								case ItemProperties.DateModified:
								case ItemProperties.DateShared:
								{
									strValue = ((DateTime)oProp).ToString("s");
									break;
								}
								default:
								{
									strValue = oProp.ToString();
									break;
								}
							}
							if (strValue != null)
							{
								xtw.WriteAttributeString(ip.XmlName, strValue);
							}
						}
					}
				}
			}
		}

		protected bool ReadAttributes(XmlElement elt)
		{
			bool fChanged = false;
			int cProps = 27;
			for (int i=0; i<cProps; i++)
			{
				ItemProperties prop = (ItemProperties)i;
				ItemProperty ip = ItemProperty.Get(prop);
				string strXmlName = ip.XmlName;
				if (!elt.HasAttribute(strXmlName))
				{
					// A missing attribute clears the slot directly, and this is not reflected in
					// the returned flag.
					_rgValues[i] = null;
				}
				else
				{
					string strValue = elt.GetAttribute(strXmlName);
					// A value that fails to parse is swallowed by the empty catch, keeping the
					// slot's previous value. Properties with no case below are left as they were.
					try
					{
						switch (prop)
						{
							case ItemProperties.First:
							case ItemProperties.Description:
							case ItemProperties.Title:
							case ItemProperties.Artist:
							case ItemProperties.Album:
							case ItemProperties.Genre:
							case ItemProperties.Dimensions:
							case ItemProperties.Live365Stream:
							case ItemProperties.Live365Homepage:
							case ItemProperties.Live365Title:
							{
								fChanged |= InternalSetProperty(prop, strValue);
								break;
							}
							case ItemProperties.Size:
							{
								fChanged |= InternalSetProperty(prop, long.Parse(strValue));
								break;
							}
							case ItemProperties.ReferenceTargetID:
							{
								fChanged |= InternalSetProperty(prop, ItemLUID.Parse(strValue));
								break;
							}
							case ItemProperties.Favorite:
							case ItemProperties.Duration:
							case ItemProperties.Downloads:
							case ItemProperties.BitRate:
							case ItemProperties.Track:
							case ItemProperties.GlogModCount:
							case ItemProperties.GlogEntryAuthor:
							case ItemProperties.ReferenceTargetOwnerID:
							case ItemProperties.ReferenceTargetGroupID:
							case ItemProperties.ReferenceOrder:
							{
								fChanged |= InternalSetProperty(prop, int.Parse(strValue));
								break;
							}
							case ItemProperties.DateShared:
							case ItemProperties.DateCreated:
							case ItemProperties.DateModified:
							{
								fChanged |= InternalSetProperty(prop, DateTime.Parse(strValue));
								break;
							}
							case ItemProperties.GlogEntryDeleted:
							{
								fChanged |= InternalSetProperty(prop, bool.Parse(strValue));
								break;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return fChanged;
		}

		private object[] _rgValues = new object [27];

		protected PropertyCollection()
		{
		}

		private static System.Globalization.NumberFormatInfo __nfi;

		static PropertyCollection()
		{
			// Copies the current culture's number format once, at type initialization, and zeroes
			// the decimals used by the Size format.
			__nfi = (System.Globalization.NumberFormatInfo)(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.Clone());
			__nfi.NumberDecimalDigits = 0;
		}
	}

	public abstract class SharedPropertyCollection : PropertyCollection
  {
    public int ScaledFavorite 
    { 
      get 
      { 
        // With no Favorite set, the scaled value is 0.
        if(!HasProperty(ItemProperties.Favorite))
          return 0;

        int iFavorite = (int)GetProperty(ItemProperties.Favorite);
        // Integer division maps the raw value onto 0..6: 27719 gives 6, and 13860 gives
        // 83160/27719 = 3.
        return iFavorite * FAVORITE_RANGE / FAVORITE_MAX; 
      } 

      set 
      { 
        // Storing value*4620 round-trips through the getter: 6 stores 27720, read back as
        // 166320/27719 = 6, and 3 stores 13860, read back as 3.
        int iValue = value * 4620;
        SetProperty(ItemProperties.Favorite, iValue); 
      } 
    }
  }
}
