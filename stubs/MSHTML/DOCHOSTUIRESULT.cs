// Stand-in for the document host's result codes (MSHTML stand-in, stubs/MSHTML): what the
// IDocHostUIHandler methods of the program's browser host return.
namespace Grouper.CustomControls.GHTML
{
	public enum DOCHOSTUIRESULT : uint
	{
		S_OK = 0,
		S_FALSE = 1
	}
}
