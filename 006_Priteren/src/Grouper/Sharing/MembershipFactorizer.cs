/*
 * Groups tags under each browse membership: Add appends the tag to that membership's list,
 * duplicates kept and null memberships ignored, and Memberships yields the distinct keys.
 */
namespace Grouper.Sharing {
	using System;
	using System.Collections;

	[Serializable]
	public class MembershipFactorizer {
		private Hashtable _mapMemberships = new Hashtable();

		public void Add(IBrowseMembership membership, object tag) {
			if (membership == null)
				return;
			ArrayList tags = (ArrayList)_mapMemberships[membership];
			if (tags == null)
				_mapMemberships[membership] = tags = new ArrayList();
			tags.Add(tag);
		}

		public ICollection Memberships {
			get {
				return _mapMemberships.Keys;
			}
		}

		/// <summary>
		/// Returns null for a membership that was never added.
		/// </summary>
		public ICollection GetTagsFor(IBrowseMembership membership) {
			return (ICollection)_mapMemberships[membership];
		}

		public void Clear() {
			_mapMemberships.Clear();
		}
	}
}
