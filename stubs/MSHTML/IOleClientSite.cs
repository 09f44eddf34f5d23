// Stand-in for OLE's IOleClientSite (MSHTML stand-in, stubs/MSHTML): the client site the program's
// browser host (GHtml) implements for the browser control.
namespace Grouper.CustomControls.GHTML
{
	public interface IOleClientSite
	{
		void SaveObject();

		object GetMoniker(OLEGETMONIKER dwAssign, OLEGETMONIKER dwWhichMoniker);

		object GetContainer();

		void ShowObject();

		void OnShowWindow(bool fShow);

		void RequestNewObjectLayout();
	}
}
