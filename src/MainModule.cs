/*
 * Database helpers for an Access file reached through OLE DB. Each query opens its own connection,
 * binds values to the positional ? marks in order, runs, and disposes the connection. On top of
 * this sit helpers that find an ID by column values, format literals for SQL text, turn entered
 * text into stored values, and check lap times against MIN_TIME to MAX_TIME.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace BESTTIME_MASTER_for_RINK
{
	static class MainModule
	{
		// 接続文字列：データベースはプログラムと同じフォルダ
		public static string Provider = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.Combine(Application.StartupPath, "BESTTIME.accdb");
		// 登録者ID
		public static string strUserID = Environment.UserName;

		// 記録・ラップタイムの入力範囲（秒）
		public const double MIN_TIME = 1;
		public const double MAX_TIME = 3600;

		// ? には values を順に渡す
		private static OleDbCommand CreateCommand(OleDbConnection cnn, string strSQL, object[] values)
		{
			OleDbCommand cmd = cnn.CreateCommand();
			cmd.CommandText = strSQL;
			foreach (object value in values) {
				// OLE DB matches parameters by position, not by name, so values must follow the
				// order of the ? marks.
				cmd.Parameters.AddWithValue("?", value);
			}
			// The connection is opened here, so callers only need to dispose it.
			cnn.Open();
			return cmd;
		}

		// SQL の結果を DataTable で返す
		public static DataTable GetTableFromSQL(string strSQL, params object[] values)
		{
			DataTable dt = new DataTable();
			using (OleDbConnection cnn = new OleDbConnection(Provider)) {
				new OleDbDataAdapter(CreateCommand(cnn, strSQL, values)).Fill(dt);
			}
			return dt;
		}

		// 更新系の SQL を実行する
		public static void ExecuteSQL(string strSQL, params object[] values)
		{
			using (OleDbConnection cnn = new OleDbConnection(Provider)) {
				CreateCommand(cnn, strSQL, values).ExecuteNonQuery();
			}
		}

		// 先頭行の先頭列の値：行がない場合は ""
		public static object GetValuefromSQL(string strSQL, params object[] values)
		{
			DataTable dt = GetTableFromSQL(strSQL, values);
			// Returning "" rather than null lets callers use Convert.ToString and compare with "".
			return dt.Rows.Count == 0 ? "" : dt.Rows[0][0];
		}

		// 列の値が全て一致する行の ID：ない場合は ""
		public static string GetIDfromName(string strTable, string[] strColumns, string[] strValues, Type[] types)
		{
			// The ID column comes from the table name without DB, マスタ or 情報; e.g. 大会情報 gives 大会ID.
			string strID = strTable.Replace("DB", "").Replace("マスタ", "").Replace("情報", "") + "ID";
			// Empty strings become DBNull; other strings are converted to the type at the same
			// index in types.
			object[] values = strValues.Select((v, i) => v == "" ? DBNull.Value : Convert.ChangeType(v, types[i])).ToArray();
			return Convert.ToString(GetValuefromSQL("SELECT " + strID + " FROM " + strTable + " WHERE " + string.Join(" AND ", strColumns.Select(c => c + " = ?")), values));
		}

		// SQL に埋め込む値の表記
		public static string GetDataString(string strValue, Type t)
		{
			if (t == typeof(string)) {
				// Single quotes are doubled so the text stays one SQL string literal; e.g. it's
				// becomes 'it''s'.
				return "'" + strValue.Replace("'", "''") + "'";
			} else if (t == typeof(DateTime)) {
				// Access date literals are wrapped in #.
				return "#" + Convert.ToDateTime(strValue).ToString("yyyy/MM/dd") + "#";
			}
			// Val reads the leading numeric part; e.g. "12.5s" gives 12.5.
			return Conversion.Val(strValue).ToString();
		}

		// 入力された文字列をデータベースの値にする：コンボボックス列は表示名から ID
		public static object GetDatabaseValue(object value, string strColumnName, bool isLap)
		{
			string strValue = Convert.ToString(value).Trim();
			// Empty input and lap values come back as the trimmed text.
			if (strValue.Equals("") || isLap) {
				return strValue;
			}
			switch (strColumnName) {
				case "レース":
				case "レーン":
					// レース and レーン names are turned into their master IDs; a name that is not found
					// gives "".
					return GetIDfromName(strColumnName + "マスタ", new string[] { strColumnName }, new string[] { strValue }, new Type[] { typeof(string) });
			}
			return strValue;
		}

		// 入力値の検証："" または エラーメッセージ
		public static string CheckError(string strColumnName, string strValue, bool isLap)
		{
			double d;
			// Non-lap columns and empty input always pass.
			if (!isLap || strValue.Equals("")) {
				return "";
			} else if (!double.TryParse(strValue, out d)) {
				return strColumnName + "m のラップタイムには数値を入力してください。";
			} else if (d < MIN_TIME || d > MAX_TIME) {
				return strColumnName + "m のラップタイムは " + MIN_TIME + " 秒から " + MAX_TIME + " 秒の間で入力してください。";
			}
			return "";
		}
	}
}
