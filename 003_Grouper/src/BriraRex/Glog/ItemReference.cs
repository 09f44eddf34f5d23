/*
 * Pairs a shared browse item with its selection flag.
 */
namespace BriraRex.Glog
{
	public class ItemReference
	{
		public Grouper.Sharing.IBrowseItem item;
		public bool  selected = false;
	};
}
