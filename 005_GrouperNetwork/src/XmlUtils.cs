/*
 * Static helpers read typed values from XmlElement attributes and turn colors, fonts and nodes
 * into text. Each attribute reader first fetches the raw string through the base string overload,
 * then parses it and catches the parse exception, so callers get false plus a default (0, false,
 * DateTime.MinValue, Color.Empty, an Invalid ID or null) rather than an exception. ColorToString
 * and FontToString write the colon-separated formats that the Color and Font readers split apart
 * again. Dump renders any node as indented UTF-8 text.
 */
using System;
using System.Xml;
using System.Management;
using System.Drawing;
using Grouper.WebClientUtils;
using Grouper.Network.UsersService;

namespace Grouper.Network
{
	public class XmlUtils
	{
		/// <summary>
		/// Returns false with null when the element is null or lacks the attribute; a present but
		/// empty attribute still returns true with an empty string.
		/// </summary>
		public static bool Read(XmlElement elt, string strAttr, out string value)
		{
			value = null;
			if (elt == null)
				return false;

			XmlAttribute attr = elt.Attributes[strAttr];
			if (attr == null)
			{
				value = null;
				return false;
			}

			value = attr.Value;
			return true;
		}

		public static bool Read(XmlElement elt, string strAttr, out bool value)
		{
			// bool.Parse accepts only "True" or "False", ignoring case and surrounding whitespace,
			// so "1" fails here, unlike the flag reader further down.
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					value = bool.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = false;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out int value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					// Text outside the int range, such as "2147483648", throws OverflowException,
					// which is caught like a format error and gives 0 with false.
					value = int.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = 0;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out uint value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					// A negative text such as "-1" cannot parse as uint and yields 0 with false.
					value = uint.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = 0;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out long value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					value = long.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = 0;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out short value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					value = short.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = 0;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out byte value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					// Only 0 to 255 parse; "256" overflows and is reported as a failed read.
					value = byte.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = 0;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out ulong value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					value = ulong.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = 0;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out double value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					// Parses with the current culture, so the decimal separator expected depends
					// on the machine's settings.
					value = double.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = 0.0;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out DateTime value)
		{
			if (Read(elt, strAttr, out string valString))
			{
				try
				{
					value = DateTime.Parse(valString);
					return true;
				}
				catch
				{
				}
			}

			value = DateTime.MinValue;
			return false;
		}

		/// <summary>
		/// Reads "1" as true and otherwise falls back to bool.Parse; a missing attribute, "0" and
		/// any unparsable text all come back as false, so callers cannot tell absent from false.
		/// </summary>
		public static bool Read(XmlElement elt, string strAttr)
		{
			if (!Read(elt, strAttr, out string valString))
				return false;

			if (valString == "1")
				return true;

			try
			{
				return bool.Parse(valString);
			}
			catch (FormatException)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the element's inner text, not an attribute; a null element throws inside the try
		/// and is reported as 0 with false.
		/// </summary>
		public static bool Read(XmlElement elt, out int value)
		{
			try
			{
				value = int.Parse(elt.InnerText);
				return true;
			}
			catch
			{
				value = 0;
				return false;
			}
		}

		/// <summary>
		/// This reader and the GroupID, UserID, Guid and item ID readers below share one shape:
		/// construct or parse from the attribute text, and on any exception return false with that
		/// type's Invalid or Empty value.
		/// </summary>
		public static bool Read(XmlElement elt, string strAttr, out HostID value)
		{
			if (Read(elt, strAttr, out string idString))
			{
				try
				{
					value = new HostID(idString);
					return true;
				}
				catch
				{
				}
			}

			value = HostID.Invalid;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out GroupID value)
		{
			if (Read(elt, strAttr, out string idString))
			{
				try
				{
					value = new GroupID(idString);
					return true;
				}
				catch
				{
				}
			}

			value = GroupID.Invalid;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out UserID value)
		{
			if (Read(elt, strAttr, out string idString))
			{
				try
				{
					value = new UserID(idString);
					return true;
				}
				catch
				{
				}
			}

			value = UserID.Invalid;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out Guid value)
		{
			if (Read(elt, strAttr, out string guidString))
			{
				try
				{
					value = new Guid(guidString);
					return true;
				}
				catch
				{
				}
			}

			value = Guid.Empty;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out ItemLID value)
		{
			if (Read(elt, strAttr, out string idString))
			{
				try
				{
					value = ItemLID.Parse(idString);
					return true;
				}
				catch
				{
				}
			}

			value = ItemLID.Invalid;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out ItemLUID value)
		{
			if (Read(elt, strAttr, out string idString))
			{
				try
				{
					value = ItemLUID.Parse(idString);
					return true;
				}
				catch
				{
				}
			}

			value = ItemLUID.Invalid;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out ItemID value)
		{
			if (Read(elt, strAttr, out string idString))
			{
				try
				{
					value = ItemID.Parse(idString);
					return true;
				}
				catch
				{
				}
			}

			value = ItemID.Invalid;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out System.Drawing.Color value)
		{
			if (Read(elt, strAttr, out string colorString))
			{
				try
				{
					string[] split = colorString.Split(new char[] { ':' } );
					// Expects "R:G:B" in decimal as ColorToString writes it; "255:128:0" gives
					// R=255, G=128, B=0 with alpha 255. Fewer than three parts or a component
					// above 255 throws and is caught as a failed read.
					value = Color.FromArgb(Convert.ToInt32(split[0]),
											Convert.ToInt32(split[1]),
											Convert.ToInt32(split[2]));
					return true;
				}
				catch
				{
				}
			}

			value = Color.Empty;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out Hash value)
		{
			if (Read(elt, strAttr, out string hashString))
			{
				try
				{
					value = Hash.Parse(hashString);
					return true;
				}
				catch
				{
				}
			}

			// Unlike the ID readers, a failed Hash read leaves null, so callers must check the
			// return value before using the result.
			value = null;
			return false;
		}

		public static bool Read(XmlElement elt, string strAttr, out System.Drawing.Font value)
		{
			if (Read(elt, strAttr, out string fontString))
			{
				try
				{
					string[] split = fontString.Split(new char[] { ':' } );
					// Expects "Family:Size:Styles" as FontToString writes it; the style part is
					// searched for substrings, so "BoldItalic" sets both flags and an empty part
					// means regular. A string with fewer than three parts throws and counts as a
					// failure.
					FontStyle style = 0;
					if (split[2].IndexOf("Bold") != -1)
						style = style | FontStyle.Bold;
					if (split[2].IndexOf("Italic") != -1)
						style = style | FontStyle.Italic;

					// This constructor measures size in points, matching the SizeInPoints value
					// FontToString writes.
					value = new Font(new FontFamily(split[0]),
									(float)Convert.ToDouble(split[1]),
									style);
					return true;
				}
				catch
				{
				}
			}

			value = null;
			return false;
		}

		public static string ColorToString(System.Drawing.Color value)
		{
			// Only the red, green and blue bytes are written; alpha and any color name are lost,
			// so reading the text back gives an opaque color.
			return value.R.ToString()
					+ ":" + value.G.ToString()
					+ ":" + value.B.ToString();
		}

		public static string FontToString(System.Drawing.Font value)
		{
			// GetName(0) gives the family name in the neutral language; the style part becomes
			// "Bold", "Italic", "BoldItalic" or empty, and underline or strikeout are not kept.
			return value.FontFamily.GetName(0)
					+ ":" + value.SizeInPoints
					+ ":" + (value.Bold ? "Bold" : "")
					+ (value.Italic ? "Italic" : "");
		}

		public static string Dump(XmlNode node)
		{
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
			{
				XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.Indentation = 2;

				node.WriteTo(writer);
				// Flush pushes buffered output into the stream before ToArray copies its bytes for
				// decoding.
				writer.Flush();
				writer.Close();

				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}
	}
}
