// Stand-in for the entry points of the Windows Media Format runtime (WMVCore.dll) that 004's
// WMSDK class declares (stubs/WindowsMedia, compiled into 004 in place of
// 004_Interop/src/WMFSDK/WMSDK.Functions.cs): they make the stand-in's profile manager, reader
// and writer, which encode nothing.
using System;

namespace Interop.WMFSDK
{
	public static class WMSDK
	{
		public static int CreateProfileManager(out IWMProfileManager ppProfileManager)
		{
			ppProfileManager = new WMProfileManager();
			return 0;
		}

		public static int CreateReader(object pUnkCert, uint dwRights, out IWMReader ppReader)
		{
			ppReader = new WMReader();
			return 0;
		}

		public static int CreateWriter(object pUnkCert, out IWMWriter ppWriter)
		{
			ppWriter = new WMWriter();
			return 0;
		}
	}
}
