// Stand-in for MSHTML's IHTMLElement (MSHTML stand-in, stubs/MSHTML): the base of the program's own
// element interfaces (IHTMLElement2, IHTMLElement3, IHTMLObjectElement in BriraRex.Mshtm); the program
// calls none of its members.
namespace BriraRex.Mshtm
{
	public interface IHTMLElement
	{
	}
}
