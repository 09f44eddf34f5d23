/*
 * Builds packet objects by type name and gives them typed access to their HTTP headers. Create
 * joins a fixed namespace prefix with the caller's sub-namespace and name. GetConstructor then
 * finds that type's public parameterless constructor and caches it in a shared table behind a
 * reader-writer lock. The GetHeader overloads all build on the string lookup, where an empty value
 * counts as absent, and return false with a default instead of throwing.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Threading;
using Grouper.Network.UsersService;

namespace Grouper.Network
{
    public abstract partial class PacketBase
    {
		/// <summary>
		/// Lookups take a reader lock, and only a miss upgrades to the writer lock. The table is
		/// checked again because the upgrade can let another thread add the entry first.
		/// Type.GetType covers the calling assembly and mscorlib, so other loaded assemblies are
		/// scanned next. Only PacketBase subclasses with a public parameterless constructor are
		/// cached; a miss is not, so an unknown name is searched again each time.
		/// </summary>
		private static ConstructorInfo GetConstructor(string strFullType)
		{
			ConstructorInfo ci;
            _lockPacketConstructors.AcquireReaderLock(Timeout.Infinite);
			try
			{
                ci = (ConstructorInfo)_mapPacketConstructors[strFullType];
				if (ci == null)
				{
                    LockCookie lc = _lockPacketConstructors.UpgradeToWriterLock(Timeout.Infinite);
					try
					{
                        ci = (ConstructorInfo)_mapPacketConstructors[strFullType];
						if (ci == null)
						{
							Type type = Type.GetType(strFullType);
							if (type == null)
							{
								Assembly[] rga = AppDomain.CurrentDomain.GetAssemblies();
								foreach (Assembly a in rga)
								{
									type = a.GetType(strFullType);
									if (type != null)
										break;
								}
							}
                            if (type != null && type.IsSubclassOf(typeof(PacketBase)))
							{
								ci = type.GetConstructor(_rgTypesConstructor);
								if (ci != null)
								{
									_mapPacketConstructors[strFullType] = ci;
								}
							}
						}
					}
					finally
					{
						_lockPacketConstructors.DowngradeFromWriterLock(ref lc);
					}
				}
			}
			finally
			{
				_lockPacketConstructors.ReleaseReaderLock();
			}
			return ci;
		}

        public static PacketBase Create(string strNamespace, string strType)
        {
			// E.g. ("IncomingCommands", "Ping") gives Grouper.Network.IncomingCommands.Ping.
			string strFullType = "Grouper.Network." + strNamespace + "." + strType;
			ConstructorInfo ci = GetConstructor(strFullType);
			if (ci == null)
				return null;
            return (PacketBase)ci.Invoke(null);
        }

        public bool GetHeader(string strKey, out string strValue)
        {
            strValue = _headers.GetHeader(strKey);
            return (strValue != null && strValue != "");
        }

        /// <summary>
        /// A missing, empty or non-numeric value returns false with 0; e.g. "12x" gives 0.
        /// </summary>
        public bool GetHeader(string strKey, out int iValue)
        {
            string strValue;
            bool fRet = GetHeader(strKey, out strValue);
            if (fRet)
                try
                {
                    iValue = int.Parse(strValue);
                    return true;
                }
                catch
                {
                }
            iValue = 0;
            return false;
        }
        public bool GetHeader(string strKey, out long lValue)
        {
            string strValue;
            bool fRet = GetHeader(strKey, out strValue);
            if (fRet)
                try
                {
                    lValue = long.Parse(strValue);
                    return true;
                }
                catch
                {
                }
            lValue = 0;
            return false;
        }

        /// <summary>
        /// bool.Parse accepts only True or False, in any case; anything else gives false.
        /// </summary>
        public bool GetHeader(string strKey, out bool fValue)
        {
            string strValue;
            bool fRet = GetHeader(strKey, out strValue);
            if (fRet)
                try
                {
                    fValue = bool.Parse(strValue);
                    return true;
                }
                catch
                {
                }
            fValue = false;
            return false;
        }

        /// <summary>
        /// The ID is Invalid whenever the integer header is missing or unparsable.
        /// </summary>
        public bool GetHeader(string strKey, out HostID idValue)
        {
            idValue = HostID.Invalid;
            int i;
            if (!GetHeader(strKey, out i))
                return false;
            idValue = new HostID(i);
            return true;
        }

        public bool GetHeader(string strKey, out UserID idValue)
        {
            idValue = UserID.Invalid;
            int i;
            if (!GetHeader(strKey, out i))
                return false;
            idValue = new UserID(i);
            return true;
        }
        
        /// <summary>
        /// Returns true for any non-empty value, whatever ItemLID.Parse makes of it.
        /// </summary>
        public bool GetHeader(string strKey, out ItemLID idValue)
        {			
			idValue = ItemLID.Invalid;
			string strID;
            if (!GetHeader(strKey, out strID))
                return false;
			idValue = ItemLID.Parse(strID);
            return true;
        }

		public bool GetHeader(string strKey, out ItemLUID idValue)
		{			
			idValue = ItemLUID.Invalid;
			string strID;
			if (!GetHeader(strKey, out strID))
				return false;
			idValue = ItemLUID.Parse(strID);
			return true;
		}

        public bool GetHeader(string strKey, out GroupID idValue)
        {			
            idValue = GroupID.Invalid;
            int i;
            if (!GetHeader(strKey, out i))
                return false;
            idValue = new GroupID(i);
            return true;
        }

        public bool GetHeader(string strKey, out System.Net.IPAddress addrValue)
        {
            String strAddr;
            if (GetHeader(strKey, out strAddr))
                try
                {
                    addrValue = System.Net.IPAddress.Parse(strAddr);
                    return true;
                }
                catch
                {
                }
            addrValue = null;
            return false;
        }

        /// <summary>
        /// Parses with IncomingPacket.ParseEndPoint, so the format is address:port split at the
        /// last colon.
        /// </summary>
        public bool GetHeader(String strKey, out System.Net.IPEndPoint ep)
        {
            ep = IncomingPacket.ParseEndPoint(GetHeader(strKey));
            return (ep != null);
        }

        public string GetHeader(string strKey)
        {
            return _headers.GetHeader(strKey);
        }

        public string Command { get { return _headers.Command; } }

        public HttpHeaders Headers { get { return _headers; } }
        internal HttpHeaders _headers;

        /// <summary>
        /// IncomingPacket overrides this with the keep-alive decided from its headers.
        /// </summary>
        public virtual bool KeepAlive { get { return true; } }

        private static Hashtable _mapPacketConstructors = new Hashtable();
        private static ReaderWriterLock _lockPacketConstructors = new ReaderWriterLock();
        /// <summary>
        /// An empty type list makes GetConstructor find the parameterless constructor, which Create
        /// invokes with no arguments.
        /// </summary>
        private static Type[] _rgTypesConstructor = new Type[0];

	}

}
