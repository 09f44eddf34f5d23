/*
 * Reads a header as a Guid; returns false, leaving idValue as Guid.Empty, when the header is
 * missing or unparseable.
 */
using System;

namespace Grouper.Network
{
	public abstract partial class PacketBase
	{
		public bool GetHeader(string strKey, out Guid idValue)
		{
			idValue = Guid.Empty;
			string strValue;
			if (!GetHeader(strKey, out strValue))
				return false;
			try
			{
				idValue = new Guid(strValue);
				return true;
			}
			catch
			{
			}
			return false;
		}
	}
}
