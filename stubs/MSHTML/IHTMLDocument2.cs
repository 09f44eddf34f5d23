// Stand-in for MSHTML's IHTMLDocument2 (MSHTML stand-in, stubs/MSHTML): the page document the browser
// control hands out, with the members the program's browser host calls.
namespace BriraRex.Mshtm
{
	public interface IHTMLDocument2
	{
		string GetURL();

		bool QueryCommandEnabled(string cmdID);

		bool ExecCommand(string cmdID, bool showUI, object value);
	}
}
