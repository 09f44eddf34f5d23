/*
 * When constructed, fetches the categories XML from the public site into the given data path and
 * records in FileExist whether it was found. The constructor blocks for up to 10 seconds, and any
 * exception counts as not found.
 */
namespace BriraRex.Core
{
    using System;
	using Grouper.Network;

	public class CategoryUpdater
	{
		private string __strPath = null;
		private bool __fileExist = false;
		public bool FileExist
		{
			get { return __fileExist; }
			set { __fileExist = value; }
		}
		public string strXmlUrl  = "settings/categories.xml";
		public CategoryUpdater(string strDataPath)
		{
			__strPath = strDataPath;
			__fileExist = PerformWebUpdate();
		}
		public bool PerformWebUpdate() 
		{
			try 
			{
				CachedWebFileAsyncResult ar = new CachedWebFileAsyncResult(App.AppInstance.PublicSiteURL + strXmlUrl, __strPath, TimeSpan.Zero, null, null);
				ar.AsyncWaitHandle.WaitOne(10000, false);
				return ar.Found;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
