// Stand-in for the content site's data layer, which is not in this repository: one data helper
// for every part, on the SQLite database App_Data/site.db through Mono.Data.Sqlite. It runs the
// parts' SQL as written, mapping only the few SQL Server/Access forms that they send.
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace VELVOZO.DAL {
	public class DBPicker {
		public static DbHelper GetDBHelper() {
			return new DbHelper(ConfigurationManager.ConnectionStrings["site"].ConnectionString);
		}
	}

	public class DbHelper {
		private readonly SqliteConnection conn;

		public DbHelper(string connectionString) {
			conn = new SqliteConnection(connectionString);
		}

		public void AdapterFill(DataTable dt, CommandType cmdType, string cmdText) {
			Adapter(cmdType, cmdText).Fill(dt);
		}

		public void AdapterFill(DataSet ds, CommandType cmdType, string cmdText) {
			Adapter(cmdType, cmdText).Fill(ds);
		}

		// The command builder writes the updates from the select, by the table's primary key.
		public void AdapterUpdate(DataSet ds, CommandType cmdType, string cmdText) {
			SqliteDataAdapter adapter = Adapter(cmdType, cmdText);
			new SqliteCommandBuilder(adapter);
			adapter.Update(ds);
		}

		public IDataReader ExecuteReader(CommandType cmdType, string cmdText) {
			return Open(Command(cmdType, cmdText, null)).ExecuteReader();
		}

		public int ExecuteNonQuery(CommandType cmdType, string cmdText) {
			return ExecuteNonQuery(cmdType, cmdText, null);
		}

		public int ExecuteNonQuery(CommandType cmdType, string cmdText, DbParameter[] cmdParms) {
			SqliteCommand cmd = Open(Command(cmdType, cmdText, cmdParms));
			// A statement that SQLite needs no counterpart of maps to nothing.
			return cmd.CommandText.Length == 0 ? 0 : cmd.ExecuteNonQuery();
		}

		// SQLite's integers come back as long, where SQL Server gives an int.
		public object ExecuteScalar(CommandType cmdType, string cmdText) {
			object value = Open(Command(cmdType, cmdText, null)).ExecuteScalar();
			return value is long ? (object)(int)(long)value : value;
		}

		public void CloseConnection() {
			conn.Close();
		}

		private SqliteDataAdapter Adapter(CommandType cmdType, string cmdText) {
			return new SqliteDataAdapter(Command(cmdType, cmdText, null));
		}

		// An adapter opens and closes the connection itself where it is closed; the other calls
		// leave it open for CloseConnection.
		private SqliteCommand Open(SqliteCommand cmd) {
			if (conn.State != ConnectionState.Open) {
				conn.Open();
			}
			return cmd;
		}

		private SqliteCommand Command(CommandType cmdType, string cmdText, DbParameter[] cmdParms) {
			SqliteCommand cmd = new SqliteCommand(ToSqlite(cmdText), conn);
			cmd.CommandType = cmdType;
			if (cmdParms != null) {
				foreach (DbParameter parm in cmdParms) {
					cmd.Parameters.AddWithValue(parm.ParameterName, parm.Value);
				}
			}
			return cmd;
		}

		// The SQL Server/Access forms that the parts send, in SQLite's words.
		private static string ToSqlite(string sql) {
			const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			// An SQLite column takes any type, so there is nothing to alter.
			if (Regex.IsMatch(sql, @"^alter table \w+ alter column ", options)) {
				return "";
			}
			sql = Regex.Replace(sql, @"default (now|getdate)\(\)", "default current_timestamp", options);
			sql = Regex.Replace(sql, @"^drop index (\w+) on \w+$", "drop index $1", options);
			// SQLite adds one column for each alter table.
			Match add = Regex.Match(sql, @"^(alter table \w+ add )(.+)$", options);
			if (add.Success) {
				return add.Groups[1].Value + string.Join("; " + add.Groups[1].Value, add.Groups[2].Value.Split(','));
			}
			// "top N" becomes "limit N" at the end of its own select, which ends at the string's end
			// or at the bracket that closes its sub-query.
			Match top = Regex.Match(sql, @"\btop (\d+) ", options);
			if (top.Success) {
				int end = top.Index, depth = 0;
				while (end < sql.Length && (depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0) >= 0) {
					end++;
				}
				int rest = top.Index + top.Length;
				sql = sql.Substring(0, top.Index) + sql.Substring(rest, end - rest) + " limit " + top.Groups[1].Value + sql.Substring(end);
			}
			return sql;
		}
	}
}
