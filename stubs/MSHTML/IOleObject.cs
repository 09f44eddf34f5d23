// Stand-in for OLE's IOleObject (MSHTML stand-in, stubs/MSHTML): the embedded object the program's
// browser host gives its client site to.
namespace Grouper.CustomControls.GHTML
{
	public interface IOleObject
	{
		void SetClientSite(IOleClientSite pClientSite);
	}
}
