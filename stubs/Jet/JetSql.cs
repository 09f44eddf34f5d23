// Jet stand-in (stubs/Jet): turns one Jet SQL command into the SQLite statements that do the same.
// The SQL written in the code stays as it is; only the dialect differences it uses are translated here:
// ? and @name parameters (bound by position), TOP n, @@IDENTITY, DELETE without FROM, SELECT ... INTO,
// IDENTITY(1,1) and WITH COMPRESSION in column definitions, text compared without regard to case (as
// Jet does), index names that are per table in Jet, foreign keys with ON DELETE CASCADE added by ALTER
// TABLE (made into delete triggers), UPDATE through joins and through views (Jet updates the tables
// beneath a view; the statement is split into one UPDATE per table), and the rows of a SELECT DISTINCT
// sorted, as Jet's DISTINCT gives them.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal sealed class JetStatement
	{
		public string Sql;
		public int[] ParamIndexes;
	}

	internal static class JetSql
	{
		private const RegexOptions Opts = RegexOptions.IgnoreCase | RegexOptions.Singleline;

		public static List<JetStatement> Translate(string strSql, SqliteConnection con)
		{
			string sql = NumberParameters(strSql.Trim().TrimEnd(';'));

			sql = Regex.Replace(sql, @"@@IDENTITY", "last_insert_rowid()", Opts);
			sql = Regex.Replace(sql, @"^DELETE\s+(?!FROM\b)", "DELETE FROM ", Opts);
			sql = SortDistinct(sql);
			sql = TranslateTop(sql);

			Match m;
			List<string> rgSql = new List<string>();

			if ((m = Regex.Match(sql, @"^SELECT\s+(?<cols>.+?)\s+INTO\s+(?<table>[\w\[\]]+)\s+(?<rest>FROM\b.*)$", Opts)).Success)
			{
				// SQLite's CREATE TABLE AS keeps only the column names and their type affinities.
				// The new table's text columns therefore lose COLLATE NOCASE and compare with
				// regard to case, unlike the same table made by Jet.
				rgSql.Add("CREATE TABLE " + m.Groups["table"].Value + " AS SELECT " + m.Groups["cols"].Value + " " + m.Groups["rest"].Value);
			}
			else if (Regex.IsMatch(sql, @"^(CREATE\s+TABLE|ALTER\s+TABLE\s+\S+\s+ADD\s+(COLUMN\b)?(?!\s*CONSTRAINT\b))", Opts))
			{
				rgSql.Add(TranslateColumns(sql));
			}
			else if ((m = Regex.Match(sql, @"^ALTER\s+TABLE\s+(?<table>\w+)\s+ADD\s+CONSTRAINT\s+(?<name>\w+)\s+FOREIGN\s+KEY\s*\((?<col>\w+)\)\s*REFERENCES\s+(?<ref>\w+)\s*\((?<refcol>\w+)\)(?<rest>.*)$", Opts)).Success)
			{
				// Only the cascading delete is made. Neither branch stops an insert or update
				// whose key is missing from the referenced table, which Jet's foreign key
				// constraint refuses.
				if (Regex.IsMatch(m.Groups["rest"].Value, @"ON\s+DELETE\s+CASCADE", Opts))
				{
					rgSql.Add("CREATE TRIGGER " + m.Groups["name"].Value + " AFTER DELETE ON " + m.Groups["ref"].Value +
						" BEGIN DELETE FROM " + m.Groups["table"].Value + " WHERE " + m.Groups["col"].Value + " = old." + m.Groups["refcol"].Value + "; END");
				}
				else
				{
					rgSql.Add("SELECT 0");
				}
			}
			else if ((m = Regex.Match(sql, @"^CREATE\s+(?<unique>UNIQUE\s+)?INDEX\s+(?<name>\w+)\s+ON\s+(?<table>\w+)(?<rest>.*)$", Opts)).Success)
			{
				rgSql.Add("CREATE " + m.Groups["unique"].Value + "INDEX " + m.Groups["table"].Value + "_" + m.Groups["name"].Value +
					" ON " + m.Groups["table"].Value + m.Groups["rest"].Value);
			}
			else if ((m = Regex.Match(sql, @"^DROP\s+INDEX\s+(?<name>\w+)\s+ON\s+(?<table>\w+)\s*$", Opts)).Success)
			{
				rgSql.Add("DROP INDEX " + m.Groups["table"].Value + "_" + m.Groups["name"].Value);
			}
			else if (Regex.IsMatch(sql, @"^UPDATE\b", Opts))
			{
				rgSql.AddRange(TranslateUpdate(sql, con));
			}
			else
			{
				rgSql.Add(sql);
			}

			List<JetStatement> rgStatements = new List<JetStatement>();

			foreach (string strStatement in rgSql)
			{
				List<int> rgIndexes = new List<int>();
				string strOut = Regex.Replace(strStatement, @"\?(\d+)", delegate(Match mp)
				{
					rgIndexes.Add(int.Parse(mp.Groups[1].Value));
					return "?";
				});

				JetStatement st = new JetStatement();
				st.Sql = strOut;
				st.ParamIndexes = rgIndexes.ToArray();
				rgStatements.Add(st);
			}

			return rgStatements;
		}

		/// <summary>
		/// Every ? and @name marker outside string literals becomes ?N, N its position from 0; the
		/// markers are bound by position, as Jet does.
		/// </summary>
		private static string NumberParameters(string sql)
		{
			StringBuilder sb = new StringBuilder();
			int iParam = 0;

			for (int i = 0; i < sql.Length; i++)
			{
				char ch = sql[i];

				if (ch == '\'')
				{
					int iEnd = i + 1;
					while (iEnd < sql.Length)
					{
						if (sql[iEnd] == '\'')
						{
							if (iEnd + 1 < sql.Length && sql[iEnd + 1] == '\'')
							{
								iEnd += 2;
								continue;
							}
							break;
						}
						iEnd++;
					}
					sb.Append(sql, i, Math.Min(iEnd, sql.Length - 1) - i + 1);
					i = iEnd;
					continue;
				}

				if (ch == '?')
				{
					sb.Append('?').Append(iParam++);
					continue;
				}

				if (ch == '@' && i + 1 < sql.Length && sql[i + 1] == '@')
				{
					int iEnd = i + 2;
					while (iEnd < sql.Length && (char.IsLetterOrDigit(sql[iEnd]) || sql[iEnd] == '_'))
						iEnd++;
					sb.Append(sql, i, iEnd - i);
					i = iEnd - 1;
					continue;
				}

				if (ch == '@' && i + 1 < sql.Length && (char.IsLetter(sql[i + 1]) || sql[i + 1] == '_'))
				{
					int iEnd = i + 1;
					while (iEnd < sql.Length && (char.IsLetterOrDigit(sql[iEnd]) || sql[iEnd] == '_'))
						iEnd++;
					sb.Append('?').Append(iParam++);
					i = iEnd - 1;
					continue;
				}

				sb.Append(ch);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Jet sorts the rows of a SELECT DISTINCT on its columns (the sort that drops the repeated
		/// rows); SQLite gives them in the order it meets them. A SELECT DISTINCT without ORDER BY gets
		/// one on its columns.
		/// </summary>
		private static string SortDistinct(string sql)
		{
			Match m = Regex.Match(sql, @"^SELECT\s+DISTINCT\s+(TOP\s+\d+\s+)?(?<cols>.+?)\s+FROM\b", Opts);
			if (!m.Success || Regex.IsMatch(sql, @"\bORDER\s+BY\b", Opts))
				return sql;

			return sql + " ORDER BY " + m.Groups["cols"].Value;
		}

		/// <summary>
		/// SELECT [DISTINCT] TOP n ... becomes SELECT [DISTINCT] ... LIMIT n, at the end of the same
		/// level of parentheses.
		/// </summary>
		private static string TranslateTop(string sql)
		{
			Regex re = new Regex(@"\bSELECT\s+(DISTINCT\s+)?TOP\s+(\d+)\s+", Opts);
			Match m;

			while ((m = re.Match(sql)).Success)
			{
				int iEnd = EndOfLevel(sql, m.Index);
				// Jet's TOP n also returns every row tied with the nth row on the ORDER BY
				// columns, so it can give more than n rows. LIMIT n stops at exactly n.
				string strLimit = " LIMIT " + m.Groups[2].Value;

				sql = sql.Substring(0, iEnd) + strLimit + sql.Substring(iEnd);
				sql = sql.Substring(0, m.Index) + "SELECT " + m.Groups[1].Value + sql.Substring(m.Index + m.Length);
			}

			return sql;
		}

		private static int EndOfLevel(string sql, int iStart)
		{
			int nDepth = 0;
			bool fQuote = false;

			for (int i = iStart; i < sql.Length; i++)
			{
				char ch = sql[i];

				if (ch == '\'')
					fQuote = !fQuote;
				else if (fQuote)
					continue;
				else if (ch == '(')
					nDepth++;
				else if (ch == ')')
				{
					if (nDepth == 0)
						return i;
					nDepth--;
				}
			}

			return sql.Length;
		}

		private static string TranslateColumns(string sql)
		{
			// The seed and step are dropped. IDENTITY(100,5) numbers rows 1, 2, 3 as AUTOINCREMENT
			// does, where Jet gives 100, 105, 110.
			sql = Regex.Replace(sql, @"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*PRIMARY\s+KEY", "PRIMARY KEY AUTOINCREMENT", Opts);
			sql = Regex.Replace(sql, @"\s+WITH\s+COMPRESSION\b", "", Opts);
			// SQLite's NOCASE folds only ASCII letters, so É and é still differ here while Jet
			// treats them as equal. The length in VARCHAR(50) is not enforced by SQLite, while Jet
			// rejects longer text.
			sql = Regex.Replace(sql, @"\b(N?VARCHAR|N?CHAR|TEXT|MEMO|LONGTEXT)\b(\s*\(\s*\d+\s*\))?", "$0 COLLATE NOCASE", Opts);
			return sql;
		}

		private static List<string> TranslateUpdate(string sql, SqliteConnection con)
		{
			List<string> rgOut = new List<string>();

			int iSet = IndexOfTopLevel(sql, "SET", 6);
			if (iSet < 0)
			{
				rgOut.Add(sql);
				return rgOut;
			}

			int iWhere = IndexOfTopLevel(sql, "WHERE", iSet);
			string strTarget = sql.Substring(6, iSet - 6).Trim();
			string strSet = iWhere < 0 ? sql.Substring(iSet + 3) : sql.Substring(iSet + 3, iWhere - iSet - 3);
			string strWhere = iWhere < 0 ? null : sql.Substring(iWhere + 5).Trim();

			// Sources of the target expression: alias (or name) to table.
			Dictionary<string, string> mapAlias = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string strFirstAlias = null;
			string strFlat = strTarget.Replace("(", " ").Replace(")", " ");

			foreach (string strSegment in Regex.Split(strFlat, @"\b(?:INNER|LEFT|RIGHT)?\s*JOIN\b", Opts))
			{
				string strSource = Regex.Split(strSegment, @"\bON\b", Opts)[0].Trim();
				Match ms = Regex.Match(strSource, @"^(?<table>\w+)(?:\s+(?:AS\s+)?(?<alias>\w+))?$", Opts);

				if (!ms.Success)
					continue;

				string strAlias = ms.Groups["alias"].Success ? ms.Groups["alias"].Value : ms.Groups["table"].Value;
				mapAlias[strAlias] = ms.Groups["table"].Value;
				if (strFirstAlias == null)
					strFirstAlias = strAlias;
			}

			bool fJoin = Regex.IsMatch(strTarget, @"\bJOIN\b", Opts);

			// Assignments: the target alias comes from the qualified left sides.
			List<string[]> rgAssign = new List<string[]>();
			string strTargetAlias = null;

			foreach (string strAssign in SplitTopLevel(strSet, ','))
			{
				int iEq = strAssign.IndexOf('=');
				string strLeft = strAssign.Substring(0, iEq).Trim();
				string strRight = strAssign.Substring(iEq + 1).Trim();
				int iDot = strLeft.LastIndexOf('.');

				if (iDot >= 0)
				{
					strTargetAlias = strLeft.Substring(0, iDot);
					strLeft = strLeft.Substring(iDot + 1);
				}

				rgAssign.Add(new string[] {strLeft, strRight});
			}

			if (strTargetAlias == null || !mapAlias.ContainsKey(strTargetAlias))
				strTargetAlias = strFirstAlias;

			if (strTargetAlias == null)
			{
				rgOut.Add(sql);
				return rgOut;
			}

			string strTable = mapAlias[strTargetAlias];
			bool fView = IsView(con, strTable);

			if (!fJoin && !fView)
			{
				// A plain update; only the qualifiers on the left sides go.
				StringBuilder sbPlain = new StringBuilder("UPDATE " + strTarget + " SET ");
				for (int i = 0; i < rgAssign.Count; i++)
				{
					if (i != 0)
						sbPlain.Append(", ");
					sbPlain.Append(rgAssign[i][0]).Append(" = ").Append(rgAssign[i][1]);
				}
				if (strWhere != null)
					sbPlain.Append(" WHERE ").Append(strWhere);
				rgOut.Add(sbPlain.ToString());
				return rgOut;
			}

			string strFrom = fJoin ? strTarget : (strTable + (strTargetAlias != strTable ? " " + strTargetAlias : ""));
			string strWhereAnd = strWhere == null ? "" : " AND (" + strWhere + ")";
			string strWhereOnly = strWhere == null ? "" : " WHERE " + strWhere;

			// Group the assignments by the table that holds each column.
			List<string> rgTables = new List<string>();
			Dictionary<string, List<string[]>> mapByTable = new Dictionary<string, List<string[]>>(StringComparer.OrdinalIgnoreCase);
			List<string> rgBase = fView ? BaseTables(con, strTable) : null;

			foreach (string[] rgPair in rgAssign)
			{
				string strHolder = fView ? TableWithColumn(con, rgBase, rgPair[0]) : strTable;
				if (strHolder == null)
					throw new OleDbException("No table beneath " + strTable + " holds the column " + rgPair[0] + ".", null);

				if (!mapByTable.ContainsKey(strHolder))
				{
					mapByTable[strHolder] = new List<string[]>();
					rgTables.Add(strHolder);
				}
				mapByTable[strHolder].Add(rgPair);
			}

			// A table is matched by rowid; a view by its id column.
			string strKey = fView ? "id" : "rowid";

			foreach (string strHolder in rgTables)
			{
				StringBuilder sb = new StringBuilder("UPDATE " + strHolder + " AS jet_upd SET ");
				List<string[]> rgPairs = mapByTable[strHolder];

				for (int i = 0; i < rgPairs.Count; i++)
				{
					if (i != 0)
						sb.Append(", ");
					sb.Append(rgPairs[i][0]).Append(" = (SELECT ").Append(rgPairs[i][1]).Append(" FROM ").Append(strFrom)
						.Append(" WHERE ").Append(strTargetAlias).Append('.').Append(strKey).Append(" = jet_upd.").Append(fView ? "id" : "rowid")
						.Append(strWhereAnd).Append(" LIMIT 1)");
				}

				// Through a view, rows are matched on a column named id in the view and in each
				// base table written. A view without such a column fails here, while Jet updates
				// through it.
				sb.Append(" WHERE ").Append(fView ? "id" : "rowid").Append(" IN (SELECT ").Append(strTargetAlias).Append('.').Append(strKey)
					.Append(" FROM ").Append(strFrom).Append(strWhereOnly).Append(')');

				rgOut.Add(sb.ToString());
			}

			return rgOut;
		}

		private static bool IsView(SqliteConnection con, string strName)
		{
			using (SqliteCommand cmd = con.CreateCommand())
			{
				cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'view' AND name = ? COLLATE NOCASE";
				cmd.Parameters.Add(new SqliteParameter(DbType.String, (object) strName));
				return Convert.ToInt64(cmd.ExecuteScalar()) != 0;
			}
		}

		/// <summary>
		/// The tables a view reads, through the views it reads, in the order they are named.
		/// </summary>
		private static List<string> BaseTables(SqliteConnection con, string strView)
		{
			Dictionary<string, string> mapObjects = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> mapSql = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			using (SqliteCommand cmd = con.CreateCommand())
			{
				cmd.CommandText = "SELECT name, type, sql FROM sqlite_master WHERE type IN ('table', 'view')";
				using (SqliteDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						mapObjects[reader.GetString(0)] = reader.GetString(1);
						mapSql[reader.GetString(0)] = reader.IsDBNull(2) ? "" : reader.GetString(2);
					}
				}
			}

			List<string> rgTables = new List<string>();
			Stack<string> stack = new Stack<string>();
			HashSet<string> setSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			stack.Push(strView);

			while (stack.Count != 0)
			{
				string strName = stack.Pop();
				if (!setSeen.Add(strName) || !mapObjects.ContainsKey(strName))
					continue;

				if (mapObjects[strName] == "table")
				{
					rgTables.Add(strName);
					continue;
				}

				string strBody = mapSql[strName];
				int iFrom = IndexOfTopLevel(strBody, "FROM", 0);
				List<string> rgNames = new List<string>();

				foreach (Match m in Regex.Matches(iFrom < 0 ? strBody : strBody.Substring(iFrom), @"\w+"))
				{
					if (mapObjects.ContainsKey(m.Value) && !rgNames.Contains(m.Value))
						rgNames.Add(m.Value);
				}

				for (int i = rgNames.Count - 1; i >= 0; i--)
					stack.Push(rgNames[i]);
			}

			return rgTables;
		}

		private static string TableWithColumn(SqliteConnection con, List<string> rgTables, string strColumn)
		{
			foreach (string strTable in rgTables)
			{
				using (SqliteCommand cmd = con.CreateCommand())
				{
					cmd.CommandText = "PRAGMA table_info(" + strTable + ")";
					using (SqliteDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							if (string.Compare(reader.GetString(1), strColumn, StringComparison.OrdinalIgnoreCase) == 0)
								return strTable;
						}
					}
				}
			}

			return null;
		}

		private static int IndexOfTopLevel(string sql, string strKeyword, int iStart)
		{
			int nDepth = 0;
			bool fQuote = false;

			for (int i = iStart; i < sql.Length; i++)
			{
				char ch = sql[i];

				if (ch == '\'')
					fQuote = !fQuote;
				else if (fQuote)
					continue;
				else if (ch == '(')
					nDepth++;
				else if (ch == ')')
					nDepth--;
				else if (nDepth == 0 && string.Compare(sql, i, strKeyword, 0, strKeyword.Length, StringComparison.OrdinalIgnoreCase) == 0
					&& (i == 0 || !IsWordChar(sql[i - 1]))
					&& (i + strKeyword.Length >= sql.Length || !IsWordChar(sql[i + strKeyword.Length])))
				{
					return i;
				}
			}

			return -1;
		}

		private static bool IsWordChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' || ch == '@';
		}

		private static List<string> SplitTopLevel(string s, char chSep)
		{
			List<string> rg = new List<string>();
			int nDepth = 0;
			bool fQuote = false;
			int iStart = 0;

			for (int i = 0; i < s.Length; i++)
			{
				char ch = s[i];

				if (ch == '\'')
					fQuote = !fQuote;
				else if (fQuote)
					continue;
				else if (ch == '(')
					nDepth++;
				else if (ch == ')')
					nDepth--;
				else if (ch == chSep && nDepth == 0)
				{
					rg.Add(s.Substring(iStart, i - iStart));
					iStart = i + 1;
				}
			}

			rg.Add(s.Substring(iStart));
			return rg;
		}
	}
}
