// Stand-in for OLE's IOleDocumentSite (MSHTML stand-in, stubs/MSHTML): the document site the program's
// browser host (GHtml) implements.
namespace Grouper.CustomControls.GHTML
{
	public interface IOleDocumentSite
	{
		void ActivateMe(ref object pViewToActivate);
	}
}
