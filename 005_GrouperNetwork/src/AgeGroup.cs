using System;

namespace Grouper.Network
{
	/// <summary>
	/// Age range of a user. The profile's age byte is the range's index (0 means not given), the
	/// same order as the profile form's list.
	/// </summary>
	public struct AgeGroup
	{
		private static readonly string[] _rgNames = { "", "13-17", "18-24", "25-29", "30-39", "40-49", "50-59", "60+" };

		public static readonly AgeGroup UnSpecified = new AgeGroup(0);

		private readonly byte _nIndex;

		private AgeGroup(byte nIndex)
		{
			_nIndex = nIndex;
		}

		public static AgeGroup GetAgeGroup(byte nAge)
		{
			if (nAge >= _rgNames.Length)
				return UnSpecified;
			return new AgeGroup(nAge);
		}

		public byte Index
		{
			get { return _nIndex; }
		}

		public static bool operator ==(AgeGroup a, AgeGroup b)
		{
			return a._nIndex == b._nIndex;
		}

		public static bool operator !=(AgeGroup a, AgeGroup b)
		{
			return a._nIndex != b._nIndex;
		}

		public override bool Equals(object obj)
		{
			return obj is AgeGroup && ((AgeGroup)obj)._nIndex == _nIndex;
		}

		public override int GetHashCode()
		{
			return _nIndex;
		}

		public override string ToString()
		{
			return _rgNames[_nIndex];
		}
	}
}
