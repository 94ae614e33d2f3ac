// Stand-in for the Access database engine's OLE DB provider, which cannot be had off Windows
// (Mono's own System.Data.OleDb throws at Open). It keeps the database in SQLite through
// Mono.Data.Sqlite, creates the file from db/schema.sql when it does not exist yet, and
// translates the Access SQL the program sends: #date# literals and TRANSFORM ... PIVOT ... IN (...).
// Only the members the program calls are here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType { Date }

	public class OleDbParameter
	{
		public object Value;
	}

	public class OleDbParameterCollection : List<OleDbParameter>
	{
		public OleDbParameter AddWithValue(string name, object value)
		{
			OleDbParameter p = new OleDbParameter { Value = value };
			Add(p);
			return p;
		}

		public OleDbParameter Add(string name, OleDbType type)
		{
			return AddWithValue(name, null);
		}
	}

	public class OleDbConnection : IDisposable
	{
		internal SqliteConnection Inner;

		public OleDbConnection(string connectionString)
		{
			string file = Regex.Match(connectionString, "Data Source=([^;]+)").Groups[1].Value;
			Inner = new SqliteConnection("Data Source=" + file);
			if (!File.Exists(file)) {
				Open();
				new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "schema.sql")), Inner).ExecuteNonQuery();
				Close();
			}
		}

		public void Open() { Inner.Open(); }
		public void Close() { Inner.Close(); }
		public void Dispose() { Inner.Dispose(); }
		public OleDbCommand CreateCommand() { return new OleDbCommand { Connection = this }; }
	}

	public class OleDbCommand : IDisposable
	{
		public OleDbConnection Connection;
		public string CommandText;
		public OleDbParameterCollection Parameters = new OleDbParameterCollection();
		internal string[] Pivots = new string[0];

		public int ExecuteNonQuery() { return ToSqlite().ExecuteNonQuery(); }
		public void Dispose() { }

		internal SqliteCommand ToSqlite()
		{
			SqliteCommand cmd = new SqliteCommand(Translate(CommandText), Connection.Inner);
			foreach (OleDbParameter p in Parameters) {
				cmd.Parameters.Add(new SqliteParameter { Value = p.Value });
			}
			return cmd;
		}

		// Access dialect -> SQLite
		internal string Translate(string sql)
		{
			sql = Regex.Replace(sql, "#([^#]*)#", m => "'" + DateTime.Parse(m.Groups[1].Value).ToString("yyyy-MM-dd HH:mm:ss") + "'");
			Match t = Regex.Match(sql, @"^\s*TRANSFORM\s+(\w+)\((.+?)\)\s+SELECT\s+(.+?)\s+FROM\s+(.+)\s+PIVOT\s+(.+?)\s+IN\s*\((.*)\)\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			if (!t.Success) {
				return sql;
			}
			string[] values = t.Groups[6].Value.Split(',').Select(v => v.Trim()).Where(v => v != "").ToArray();
			Pivots = values.Select(v => v.Trim('\'')).ToArray();
			IEnumerable<string> columns = values.Select(v => t.Groups[1].Value + "(CASE WHEN " + t.Groups[5].Value + " = " + v + " THEN " + t.Groups[2].Value + " END) AS \"" + v.Trim('\'') + "\"");
			return "SELECT " + string.Join(", ", new[] { t.Groups[3].Value }.Concat(columns)) + " FROM " + t.Groups[4].Value;
		}
	}

	public class OleDbDataAdapter
	{
		private OleDbCommand command;

		public OleDbDataAdapter(OleDbCommand selectCommand) { command = selectCommand; }

		public int Fill(DataTable dataTable)
		{
			int intCount = new SqliteDataAdapter(command.ToSqlite()).Fill(dataTable);
			// Access types a crosstab's value columns by the aggregated field; SQLite leaves them
			// untyped when the first row has no value, so they are made Double here.
			foreach (string name in command.Pivots.Where(n => dataTable.Columns[n].DataType != typeof(double))) {
				DataColumn col = dataTable.Columns[name];
				DataColumn typed = dataTable.Columns.Add(name + "_", typeof(double));
				foreach (DataRow row in dataTable.Rows) {
					row[typed] = row[col];
				}
				int intOrdinal = col.Ordinal;
				dataTable.Columns.Remove(col);
				typed.ColumnName = name;
				typed.SetOrdinal(intOrdinal);
			}
			dataTable.AcceptChanges();
			return intCount;
		}
	}
}
