// Jet stand-in (stubs/Jet): the Jet SQL functions the code's SQL calls that SQLite lacks, registered with
// SQLite for every connection.
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal static class JetFunctions
	{
		public static void Register()
		{
			SqliteFunction.RegisterFunction(typeof(RndFunction));
			SqliteFunction.RegisterFunction(typeof(SinFunction));
			SqliteFunction.RegisterFunction(typeof(LenFunction));
		}

		[SqliteFunction(Name = "RND", Arguments = -1, FuncType = FunctionType.Scalar)]
		private class RndFunction : SqliteFunction
		{
			[ThreadStatic]
			private static Random _random;

			/// <summary>
			/// The argument is ignored, so RND(0) and RND(-n) give a fresh number each call. Jet
			/// repeats the last number or a seeded one in those cases.
			/// </summary>
			public override object Invoke(object[] args)
			{
				if (_random == null)
					_random = new Random();
				return _random.NextDouble();
			}
		}

		[SqliteFunction(Name = "SIN", Arguments = 1, FuncType = FunctionType.Scalar)]
		private class SinFunction : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				if (args[0] == null || args[0] is DBNull)
					return DBNull.Value;
				return Math.Sin(Convert.ToDouble(args[0]));
			}
		}

		[SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
		private class LenFunction : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				if (args[0] == null || args[0] is DBNull)
					return DBNull.Value;
				return Convert.ToString(args[0]).Length;
			}
		}
	}
}
