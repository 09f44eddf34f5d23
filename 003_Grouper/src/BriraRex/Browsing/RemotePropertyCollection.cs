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

		/// <summary>
		/// Returns true if any attribute changed a property.
		/// </summary>
		internal bool ReadAttributes(XmlTextReader xtr)
		{
			bool fChanges = false;
			
			// Visits each property index from 0 to 26, reading the attribute whose name is that
			// property's XML name; absent attributes leave the property unchanged.
			for (int i = 0; i < 27; ++i)
			{
				ItemProperties prop = (ItemProperties)i;
				string strName = ItemProperty.Get(prop).XmlName;
				string strValue = xtr.GetAttribute(strName);

				if (strValue != null)
				{
					// A value that fails to parse is ignored, leaving that property as it was, so
					// one bad attribute does not stop the rest.
					try
					{
						switch (prop)
						{
							case ItemProperties.Name:
							case ItemProperties.User:
							case ItemProperties.Group:
							case ItemProperties.Type:
							case ItemProperties.Description:
							case ItemProperties.Genre:
							case ItemProperties.Creator:
							case ItemProperties.Album:
							case ItemProperties.Lyrics:
							case ItemProperties.Artist:
								fChanges |= base.SetProperty(prop, strValue);
								break;
							case ItemProperties.Size:
								fChanges |= base.SetProperty(prop, long.Parse(strValue));
								break;
							case ItemProperties.LID:
								// LID and Downloadable go through the overridable SetProperty; the
								// other cases call the base setter directly.
								fChanges |= SetProperty(prop, ItemLUID.Parse(strValue));
								break;					
							case ItemProperties.BitRate:
							case ItemProperties.FileCount:
							case ItemProperties.FolderCount:
							case ItemProperties.Popularity:
							case ItemProperties.Frequency:
							case ItemProperties.Minimized:
							case ItemProperties.Duration:
							case ItemProperties.VideoHeight:
							case ItemProperties.VideoWidth:
							case ItemProperties.Year:
								fChanges |= base.SetProperty(prop, int.Parse(strValue));
								break;
							case ItemProperties.DateShared:
							case ItemProperties.DateCreated:
							case ItemProperties.DateModified:
								fChanges |= base.SetProperty(prop, DateTime.Parse(strValue));
								break;
							case ItemProperties.Downloadable:
								fChanges |= SetProperty(prop, bool.Parse(strValue));
								break;
						}
					}
					catch (Exception)
					{
					}
				}
			}

			return fChanges;
		}
	}
}
