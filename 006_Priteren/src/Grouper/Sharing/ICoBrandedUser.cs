using Grouper.Network.UsersService;

namespace Grouper.Sharing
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
