// Stand-in for SHDocVw's tagREADYSTATE (web browser stand-in, stubs/SHDocVw): how far the browser
// control has loaded its document.
namespace SHDocVw
{
	public enum tagREADYSTATE
	{
		READYSTATE_UNINITIALIZED = 0,
		READYSTATE_LOADING = 1,
		READYSTATE_LOADED = 2,
		READYSTATE_INTERACTIVE = 3,
		READYSTATE_COMPLETE = 4
	}
}
