// Stand-in for OLE's OLEGETMONIKER (MSHTML stand-in, stubs/MSHTML): how IOleClientSite.GetMoniker is asked.
namespace Grouper.CustomControls.GHTML
{
	public enum OLEGETMONIKER
	{
		ONLYIFTHERE = 1,
		FORCEASSIGN = 2,
		UNASSIGN = 3,
		TEMPFORUSER = 4
	}
}
