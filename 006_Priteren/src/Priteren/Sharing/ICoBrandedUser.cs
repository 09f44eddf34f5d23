using Priteren.Network.UsersService;

namespace Priteren.Sharing
{
	/// <summary>
	/// Interface for cobranded users
	/// </summary>
	public interface ICoBrandedUser
	{
    Contacts Contacts { get; }

		// Login the user with the CoBranded credentials
		LoginValidAccountResCode Login( string email, string passwordHash );
	}
}
