// Stand-in for the users web service: its log, written to stdout (this is where the mails it would
// have sent appear, with their codes, so that a user can type them in).
using System;

namespace UsersServiceStub
{
	public static class Log
	{
		static readonly object _lock = new object();

		public static void Write(string strLine)
		{
			lock (_lock)
			{
				Console.Out.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + strLine);
				Console.Out.Flush();
			}
		}

		public static void Mail(string strTo, string strSubject, string strBody)
		{
			Write("MAIL to <" + strTo + "> subject \"" + strSubject + "\"\n    " + (strBody ?? "").Replace("\n", "\n    "));
		}
	}
}
