/*
 * Holds one User together with one Group; the public fields and read-only getters expose the same
 * references.
 */
using Grouper.Network;

namespace BriraRex.Core
{
	class UserGroupPair
	{
		public User		_user;
		public Group	_group;

		public UserGroupPair(User user, Group group)
		{
			_user	= user;
			_group	= group;
		}

		public User User	{ get { return _user; } }
		public Group Group	{ get { return _group; } }

	}
}
