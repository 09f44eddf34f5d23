using System.Drawing;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Common display measures of the activity items.
	/// </summary>
	public class CMD
	{
		/// <summary>
		/// Size of the picture of an activity item.
		/// </summary>
		public static readonly Size kREGULAR_SIZE = new Size(40, 40);
	}
}
