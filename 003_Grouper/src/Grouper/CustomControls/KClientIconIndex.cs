namespace Grouper.CustomControls
{
	/// <summary>
	/// Fixed positions in the computer browser's image list: the folder icon first, then the
	/// generic file icon; icons of file types are added after them.
	/// </summary>
	public enum KClientIconIndex
	{
		Folder = 0,
		GenericImage = 1
	}
}
