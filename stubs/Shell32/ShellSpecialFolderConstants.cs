// Stand-in for the Shell32 COM library's special folder numbers (Shell32 stand-in, stubs/Shell32).
namespace Shell32
{
	/// <summary>
	/// Shell32's enum has more members, such as ssfAPPDATA and ssfHISTORY.
	/// </summary>
	public enum ShellSpecialFolderConstants
	{
		ssfDESKTOP = 0,
		ssfPROGRAMS = 2,
		ssfCONTROLS = 3,
		ssfPRINTERS = 4,
		ssfPERSONAL = 5,
		ssfFAVORITES = 6,
		ssfSTARTUP = 7,
		ssfRECENT = 8,
		ssfSENDTO = 9,
		ssfBITBUCKET = 10,
		ssfSTARTMENU = 11,
		ssfDESKTOPDIRECTORY = 16,
		ssfDRIVES = 17,
		ssfNETWORK = 18,
		ssfNETHOOD = 19,
		ssfFONTS = 20,
		ssfTEMPLATES = 21,
		ssfCOMMONSTARTUP = 24,
		ssfCOMMONDESKTOPDIR = 25,
		ssfPRINTHOOD = 27,
		ssfWINDOWS = 36,
		ssfSYSTEM = 37,
		ssfPROGRAMFILES = 38,
		ssfMYPICTURES = 39,
		ssfPROFILE = 40,
		ssfSYSTEMx86 = 41
	}
}
