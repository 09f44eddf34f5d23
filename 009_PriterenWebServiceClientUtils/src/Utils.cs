using System;
using System.Collections;

namespace Grouper.WebServiceClientUtils
{
	/// <summary>
	/// Summary description for Utils.
	/// </summary>
	public class Utils
	{
		public const string InviteRequestQuestion = "Do you like movies about gladiators?";

#pragma warning disable 0162

		public const string EmailRegex = "^[\\w\\.\\-]+@[a-zA-Z0-9\\-]+(\\.[a-zA-Z0-9\\-]{1,})*(\\.[a-zA-Z]{2,4}){1,2}$";

#pragma warning restore 0162

		/// <summary>
		/// Null or fewer than two items come back unchanged. Otherwise the items are shuffled into
		/// a new ArrayList.
		/// </summary>
		public static ICollection Randomize(ICollection col)
		{
			if (col == null || col.Count < 2)
				return col;

			// brute force the randomize, see page 135 of Art of Programming
			ArrayList rlist = new ArrayList (col);

			int count = rlist.Count;

			Random random = new Random ();

			for (int j = 0; j < count; j++)
			{
				// The upper bound is exclusive and r may equal j, so every ordering is equally
				// likely.
				int r = random.Next (j, count);

				Object temp = rlist[j];
				rlist[j] = rlist[r];
				rlist[r] = temp;
			}

			return rlist;
		}

		////////////////////////////////////////////////////////////
		// @mfunc returns an IP address for the given host name   //
		// @parm the host name to check                           //
		// @rdesc the first IPv4 address found or null            //
		///////////////////////////////////////////////////////////
        public static System.Net.IPAddress ResolveDns(string strHostName)
		{
			// Any lookup error yields null, the same as finding no IPv4 address.
			try
			{
				System.Net.IPHostEntry hostEntry = System.Net.Dns.Resolve (strHostName);

				// see if we can find an IP 4 address we can play with
				foreach (System.Net.IPAddress ip in hostEntry.AddressList)
				    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        return ip;
            }
            catch
            {
            }

		    return null;
		}

		/// <summary>
		/// The fallback is parsed only when the lookup gives null. Unparsable fallback text throws,
		/// and a null fallback returns null.
		/// </summary>
		public static System.Net.IPAddress ResolveDns(string strHostName, string strIPAddrFallback)
		{
            System.Net.IPAddress ip4 = ResolveDns (strHostName);

			if (ip4 != null)
				return ip4;

			// nothing found so convert the fallback
			if (strIPAddrFallback != null)
				ip4 = System.Net.IPAddress.Parse (strIPAddrFallback);

			return ip4;
		}
	}

	/// <summary>
	/// Each value is a single bit, so channels combine with bitwise OR.
	/// </summary>
	public enum ChannelFlags
	{
		None					= 0,
		Funny					= 0x00000001,
		Sexy					= 0x00000002,
		Embarrassing			= 0x00000004,
		Family_Friendly			= 0x00000008,
		Instructional_and_Hobbies= 0x00000010,
		Over_The_Top			= 0x00000020,
		Sports					= 0x00000040,
		Music					= 0x00000080,
		Travel					= 0x00000100,
		Current					= 0x00000200,
		Games					= 0x00000400,
		Pets_And_Animals		= 0x00000800,
		Shout_Outs_And_Personals= 0x00001000,
		Commercials				= 0x00002000,
		Mashups                 = 0x00004000,
		Short_Films_and_Animations= 0x00008000,
		Blogs_Podcasts_and_Reviews= 0x00010000,
		Wheels_and_Wings		= 0x00020000,
	};

	public enum EmailFlags
	{
		None							= 0,
		CanReceive						= 0x00000001,
		MemberReceiveLeaveJoin			= 0x00000002,
		OwnerReceiveLeaveJoin			= 0x00000004,
		PersonalText					= 0x00000008,
		GroupText						= 0x00000010,
		GroupAnnounce					= 0x00000020,
		Valid							= 0x00000040,
		DisallowWebInvite				= 0x00000080,
		/// <summary>
		/// 0xFD sets every flag except MemberReceiveLeaveJoin (0x02).
		/// </summary>
		Default							= 0x000000FD,
	};
}
