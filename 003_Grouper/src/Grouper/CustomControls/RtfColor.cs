namespace Grouper.CustomControls {
	/// <summary>
	/// colors available for rich text output
	/// </summary>
	public enum RtfColor {
		/// <summary>
		/// The values are indices, so their order must match the colour table the rich text is
		/// written with.
		/// </summary>
		Black = 0,
		Maroon = 1,
		Green = 2,
		Olive = 3,
		Navy = 4,
		Purple = 5,
		Teal = 6,
		Gray = 7,
		Silver = 8,
		Red = 9,
		Lime = 10,
		Yellow = 11,
		Blue = 12,
		Fuchsia = 13,
		Aqua = 14,
		White = 15,
		LightBlue = 16,
		Orange = 17
	}
}
