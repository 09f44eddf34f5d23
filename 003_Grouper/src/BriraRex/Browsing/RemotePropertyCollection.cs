/*
 * Stores properties parsed from a remote item's XML attributes. ReadAttributes visits each
 * property index, looks up its attribute name, converts the text to the type the property holds
 * and stores it, mostly through the base setter. SetProperty itself is routed to
 * InternalSetProperty.
 */
namespace BriraRex.Browsing
{
	using System;
	using System.Xml;
	using Grouper.Sharing;
	using Grouper.Network;
	
	public class RemotePropertyCollection : PropertyCollection
	{
		protected override bool SetProperty(ItemProperties prop, object value)
		{
			return InternalSetProperty(prop, value);
		}

		internal bool ReadAttributes(XmlTextReader xtr)
		{
			bool fChanges = false;
			
			// Indices 0 through 26 are visited. A property with no attribute, or one not listed in
			// the switch, is left untouched.
			for (int i = 0; i < 27; ++i)
			{
				ItemProperties prop = (ItemProperties)i;
				string strName = ItemProperty.Get(prop).XmlName;
				string strValue = xtr.GetAttribute(strName);

				if (strValue != null)
				{
					// A value that fails to parse, such as "abc" for Size, throws inside the try
					// and is dropped, so the remaining attributes are still read.
					try
					{
						switch (prop)
						{
							case ItemProperties.Name:
							case ItemProperties.Title:
							case ItemProperties.Dimensions:
							case ItemProperties.Live365Stream:
							case ItemProperties.Description:
							case ItemProperties.Genre:
							case ItemProperties.Live365Homepage:
							case ItemProperties.Album:
							case ItemProperties.Live365Title:
							case ItemProperties.Artist:
								fChanges |= base.SetProperty(prop, strValue);
								break;
							case ItemProperties.Size:
								fChanges |= base.SetProperty(prop, long.Parse(strValue));
								break;
							case ItemProperties.ReferenceTargetID:
								// ReferenceTargetID and GlogEntryDeleted go through the overridable SetProperty; the
								// other cases call the base setter directly.
								fChanges |= SetProperty(prop, ItemLUID.Parse(strValue));
								break;					
							case ItemProperties.BitRate:
							case ItemProperties.Favorite:
							case ItemProperties.Downloads:
							case ItemProperties.Track:
							case ItemProperties.GlogModCount:
							case ItemProperties.GlogEntryAuthor:
							case ItemProperties.Duration:
							case ItemProperties.ReferenceTargetOwnerID:
							case ItemProperties.ReferenceTargetGroupID:
							case ItemProperties.ReferenceOrder:
								fChanges |= base.SetProperty(prop, int.Parse(strValue));
								break;
							case ItemProperties.DateShared:
							case ItemProperties.DateCreated:
							case ItemProperties.DateModified:
								fChanges |= base.SetProperty(prop, DateTime.Parse(strValue));
								break;
							case ItemProperties.GlogEntryDeleted:
								fChanges |= SetProperty(prop, bool.Parse(strValue));
								break;
						}
					}
					catch (Exception)
					{
					}
				}
			}

			// True when any setter reported a change; false when nothing was found or nothing
			// changed.
			return fChanges;
		}
	}
}
