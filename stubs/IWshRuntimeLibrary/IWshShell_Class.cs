// Stand-in for the Windows Script Host's IWshShell_Class (IWshRuntimeLibrary stand-in, stubs/IWshRuntimeLibrary):
// the class name of the shell object, the same as WshShell.
namespace IWshRuntimeLibrary
{
	public class IWshShell_Class : WshShell
	{
	}
}
