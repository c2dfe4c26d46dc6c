using System.Collections.Generic;
using System.Data.SQLite;
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq.DataModel;

namespace P2ADataLinq
{
    public static class Utils
    {
        /// <summary>Raw SQL and bulk inserts against the SQLite databases.</summary>
        public static class LiteDBUtils
        {
            /// <summary>Runs SQL (one statement or several) on an open connection; the rows changed.</summary>
            public static int Execute(SQLiteConnection conn, string sql)
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteNonQuery();
                }
            }

            /// <summary>Inserts the records, ids included, into the named table.</summary>
            public static void AddRecordsToLiteDB<T>(string connString, string tableName, List<T> records) where T : class
            {
                if (records == null || records.Count == 0) return;
                using (var db = new P2ADataDB(connString))
                    DataExtensions.GetTable<T>(db).TableName(tableName).BulkCopy(new BulkCopyOptions { KeepIdentity = true }, records);
            }
        }
    }
}
