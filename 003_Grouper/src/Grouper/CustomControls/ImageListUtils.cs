using System;

using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Grouper.CustomControls {
	/// <summary>
	/// Select the large or small system image list
	/// </summary>
	public enum SysImageListSize : int {
		/// <summary>
		/// Values 0 to 2 are passed as the native image list size, so their order matters.
		/// </summary>
		largeIcons,
		smallIcons,
		extraLargeIcons
	}

	[Flags]
		public enum ImageFlags {
			None = 0, LinkOverlay = 1
	}
	[Flags]
	public enum ImageListDrawStateConstants {
		/// <summary>
		/// Draw state flags combine bitwise; ILS_NORMAL is zero and means no effect at all.
		/// </summary>
		ILS_NORMAL = 0x0,
		ILS_GLOW = 0x1,
		ILS_SHADOW = 0x2,
		ILS_SATURATE = 0x4,
		ILS_ALPHA = 0x8
	}

	[Flags]
	public enum ImageListDrawItemConstants {
		/// <summary>
		/// ILD_NORMAL is zero, so it cannot be tested with a bitwise AND.
		/// </summary>
		ILD_NORMAL = 0x00000000, // Draw using background color
		ILD_TRANSPARENT = 0x00000001, // Draw with transparent background
		ILD_BLEND25 = 0x00000002,
		ILD_SELECTED = 0x00000004,
		ILD_MASK = 0x00000010, // Draw the icon's mask
		ILD_IMAGE = 0x00000020, // Draw the icon image
		ILD_ROP = 0x00000040, // Draw the icon using the ROP specified.
		ILD_PRESERVEALPHA = 0x00001000, // Preserve the alpha channel in dest
		ILD_SCALE = 0x00002000, // Scale the image:
		ILD_DPISCALE = 0x00004000, // Scale the image for DPI
	}

	[Flags]
	public enum SHAutoCompleteFlags : uint {
		SHACF_DEFAULT = (0x00000000),
		SHACF_FILESYSTEM = (0x00000001),
		SHACF_URLHISTORY = (0x00000002),
		SHACF_URLMRU = (0x00000004),
		SHACF_USETAB = (0x00000008),

		/// <summary>
		/// A convenience mask combining URL history and most-recently-used lists.
		/// </summary>
		SHACF_URLALL = (SHACF_URLHISTORY | SHACF_URLMRU),

		SHACF_FILESYS_ONLY = (0x00000010),
		SHACF_FILESYS_DIRS = (0x00000020),

		/// <summary>
		/// The FORCE_ON and FORCE_OFF pairs each override the user setting; setting both of a pair
		/// is contradictory.
		/// </summary>
		SHACF_AUTOSUGGEST_FORCE_ON = (0x10000000),
		SHACF_AUTOSUGGEST_FORCE_OFF = (0x20000000),
		SHACF_AUTOAPPEND_FORCE_ON = (0x40000000),
		/// <summary>
		/// This top-bit value needs the unsigned base type to fit.
		/// </summary>
		SHACF_AUTOAPPEND_FORCE_OFF = (0x80000000)
	}
}
