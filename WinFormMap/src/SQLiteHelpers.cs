/*
 * Runs small schema and delete operations against SQLite, opening and disposing a fresh connection
 * for each call. Table and column names pass through QuoteIdentifier before they go into SQL text.
 * Row filters come either as a caller-written WHERE clause or as a set of numeric keys.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace WinFormMap
{
    public static class SQLiteHelpers
    {
        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any inner quotes, so my"tab becomes
            // "my""tab"; null gives an empty quoted name.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        public static List<string> GetColumnNames(string tableName, string connectionString)
        {
            var cols = new List<string>();
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                // table_info returns one row per column, and its name field holds the column name.
                using (var cmd = new SQLiteCommand($"PRAGMA table_info({QuoteIdentifier(tableName)});", conn))
                using (var rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read()) cols.Add(rdr["name"].ToString());
                }
            }
            return cols;
        }

        public static int DeleteRows(string tableName, string whereClause, string connectionString, Dictionary<string, object> parameters = null)
        {
            string sql;
            // A null, empty or whitespace clause drops the filter and deletes every row in the
            // table.
            if (string.IsNullOrWhiteSpace(whereClause))
            {
                sql = $"DELETE FROM {QuoteIdentifier(tableName)};";
            }
            else
            {
                // The clause is inserted verbatim, so any parameter names it uses must match keys
                // in the dictionary.
                sql = $"DELETE FROM {QuoteIdentifier(tableName)} WHERE {whereClause};";
            }

            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    if (parameters != null)
                        foreach (var kv in parameters)
                            cmd.Parameters.AddWithValue(kv.Key, kv.Value);

                    // Returns the number of rows deleted.
                    return cmd.ExecuteNonQuery();
                }
            }
        }
    
        public static int DeleteRows(string tableName, string keyColumnName, string connectionString, Dictionary<long, object> parameters = null)
        {
            string sql;
            if (string.IsNullOrWhiteSpace(keyColumnName))
            {
                sql = $"DELETE FROM {QuoteIdentifier(tableName)};";
            }
            else
            {
                // Keys such as 3 and 7 become the literal list 3,7, giving IN (3,7).
                string IDnumsList = String.Join(",", parameters.Keys);
                sql = $"DELETE FROM {QuoteIdentifier(tableName)} WHERE {QuoteIdentifier(keyColumnName)} IN ({IDnumsList});";
            }

            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    if (parameters != null)
                        foreach (var kv in parameters)
                            cmd.Parameters.AddWithValue(kv.Key.ToString(), kv.Value);

                    return cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
