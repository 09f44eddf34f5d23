namespace Grouper.Sharing
{
	/// <summary>
	/// Where downloads keep their files; the host's settings give it.
	/// </summary>
	public interface IDownloadSettings
	{
		/// <summary>
		/// The folder that holds the hash tree file of each download.
		/// </summary>
		string HashFilePath { get; }
	}
}
