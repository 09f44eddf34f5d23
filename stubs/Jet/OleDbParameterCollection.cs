// Jet stand-in (stubs/Jet): the parameters of a command, in the order of the ? markers.
using System.Collections;
using System.Collections.Generic;

namespace System.Data.OleDb
{
	public sealed class OleDbParameterCollection : IEnumerable
	{
		private readonly List<OleDbParameter> _rgParams = new List<OleDbParameter>();

		public int Count
		{
			get { return _rgParams.Count; }
		}

		public OleDbParameter this[int index]
		{
			get { return _rgParams[index]; }
			set { _rgParams[index] = value; }
		}

		public OleDbParameter this[string name]
		{
			get
			{
				foreach (OleDbParameter param in _rgParams)
				{
					if (string.Compare(param.ParameterName, name, StringComparison.OrdinalIgnoreCase) == 0)
						return param;
				}
				throw new IndexOutOfRangeException(name);
			}
		}

		public OleDbParameter Add(OleDbParameter value)
		{
			// A null parameter, or one already in another collection, is added here;
			// OleDbParameterCollection throws ArgumentNullException or ArgumentException instead.
			_rgParams.Add(value);
			return value;
		}

		public OleDbParameter Add(string name, object value)
		{
			return Add(new OleDbParameter(name, value));
		}

		public OleDbParameter Add(string name, OleDbType dataType)
		{
			return Add(new OleDbParameter(name, dataType));
		}

		public OleDbParameter Add(string name, OleDbType dataType, int size)
		{
			return Add(new OleDbParameter(name, dataType, size));
		}

		public OleDbParameter AddWithValue(string name, object value)
		{
			return Add(new OleDbParameter(name, value));
		}

		public void Clear()
		{
			_rgParams.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return _rgParams.GetEnumerator();
		}
	}
}
