namespace BriraRex.Core
{
	using System;

	/// <summary>
	/// One entry of the group directory's category list: a main category (ParentId 0) or a
	/// sub-category of one. Id is what GroupInfo.Category / SubCategory hold.
	/// </summary>
	public class GroupCategory
	{
		private short _id;
		private short _parentId;
		private string _name;

		public GroupCategory(short id, short parentId, string name)
		{
			_id = id;
			_parentId = parentId;
			_name = name;
		}

		public short Id
		{
			get { return _id; }
		}

		public short ParentId
		{
			get { return _parentId; }
		}

		public string Name
		{
			get { return _name; }
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
