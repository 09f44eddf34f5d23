// Stand-in for the Windows Script Host's IWshShortcut (IWshRuntimeLibrary stand-in, stubs/IWshRuntimeLibrary):
// the properties of a shortcut the program sets, and Save.
namespace IWshRuntimeLibrary
{
	public interface IWshShortcut
	{
		string TargetPath { get; set; }

		string Description { get; set; }

		string IconLocation { get; set; }

		void Save();
	}
}
