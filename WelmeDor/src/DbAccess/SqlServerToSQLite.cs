/*
 * Copies a SQL Server database into a new SQLite file in stages over one open SqlConnection.
 * ReadTable first reads each base table's columns, primary key, foreign keys and non-key indexes
 * from the catalog views into the schema classes. Every table and index is then created in SQLite
 * before any rows are copied. CopyRows streams each table through one parameterized insert inside
 * a per-table transaction, and the view definitions run last. The static cancelled flag links
 * CancelConversion to the copy loops and is cleared when each conversion starts.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;

namespace DbAccess
{
    public class ColumnSchema
    {
        public string ColumnName;
        /// <summary>The SQL Server type with its length, e.g. "nvarchar(50)"; SQLite keeps it as the declared type.</summary>
        public string ColumnType;
        /// <summary>
        /// False adds NOT NULL to the column's SQLite definition.
        /// </summary>
        public bool IsNullable;
        /// <summary>
        /// Matters only when this column is the table's single primary-key column.
        /// </summary>
        public bool IsIdentity;
    }

    public class ForeignKeySchema
    {
        public string ColumnName;
        public string ForeignTableName;
        public string ForeignColumnName;
        /// <summary>
        /// True only for the CASCADE delete rule; any other rule produces no ON DELETE clause.
        /// </summary>
        public bool CascadeOnDelete;
    }

    public class IndexSchema
    {
        public string IndexName;
        public bool IsUnique;
        /// <summary>
        /// Key columns in key order; included columns are filtered out by the reading query.
        /// </summary>
        public List<string> Columns = new List<string>();
    }

    public enum TriggerEvent { Delete, Update, Insert }

    public enum TriggerType { After, Before }

    /// <summary>
    /// Copies a SQL Server (LocalDB) database into a new SQLite file: its tables with their columns,
    /// primary and foreign keys, indexes and rows, then its views. It runs synchronously (the data
    /// maintenance panel calls it on a worker thread); CancelConversion stops it between rows.
    /// </summary>
    public static class SqlServerToSQLite
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Volatile because CancelConversion is called from a thread other than the one running the
        /// conversion.
        /// </summary>
        private static volatile bool cancelled;

        public static void CancelConversion() => cancelled = true;

        public static void ConvertSqlServerToSQLiteDatabase(string sqlServerConnString, string sqlitePath)
        {
            // Reset here, so a cancel left over from an earlier run does not stop this one.
            cancelled = false;
            var tables = new List<TableSchema>();
            var views = new List<ViewSchema>();
            using (var sql = new SqlConnection(sqlServerConnString))
            {
                sql.Open();
                // Query buffers its rows and closes its reader before returning, which is what
                // lets ReadTable issue further commands on the same connection inside this loop.
                foreach (var row in Query(sql, "SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME"))
                    tables.Add(ReadTable(sql, (string)row[0], (string)row[1]));
                foreach (var row in Query(sql, "SELECT TABLE_NAME, VIEW_DEFINITION FROM INFORMATION_SCHEMA.VIEWS"))
                    views.Add(new ViewSchema { ViewName = (string)row[0], ViewSQL = row[1] as string });

                SQLiteConnection.CreateFile(sqlitePath);
                using (var lite = new SQLiteConnection("Data Source=" + sqlitePath))
                {
                    lite.Open();
                    foreach (var table in tables)
                    {
                        Execute(lite, CreateTableSql(table));
                        // Table names prefix the index names because SQLite index names must be
                        // unique across the whole database.
                        foreach (var index in table.Indexes)
                            Execute(lite, $"CREATE {(index.IsUnique ? "UNIQUE " : "")}INDEX [{table.TableName}_{index.IndexName}] ON [{table.TableName}] ({string.Join(", ", index.Columns.Select(c => "[" + c + "]"))})");
                    }
                    foreach (var table in tables)
                    {
                        // A cancel between tables returns with every table created and only the
                        // earlier tables filled.
                        if (cancelled) return;
                        CopyRows(sql, lite, table);
                    }
                    foreach (var view in views.Where(v => v.ViewSQL != null))
                    {
                        // The view's text is SQL Server's; one SQLite cannot read is logged and left out.
                        try { Execute(lite, view.ViewSQL.Replace("[dbo].", "").Replace("dbo.", "")); }
                        catch (SQLiteException ex) { Log.Warn("View " + view.ViewName + " not converted: " + ex.Message); }
                    }
                }
            }
        }

        private static TableSchema ReadTable(SqlConnection sql, string schema, string name)
        {
            var table = new TableSchema { TableName = name, TableSchemaName = schema, Columns = new List<ColumnSchema>(), ForeignKeys = new List<ForeignKeySchema>(), Indexes = new List<IndexSchema>() };
            foreach (var r in Query(sql, "SELECT COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, IS_NULLABLE, COLUMNPROPERTY(OBJECT_ID(QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)), COLUMN_NAME, 'IsIdentity') FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = @s AND TABLE_NAME = @t ORDER BY ORDINAL_POSITION", schema, name))
            {
                // A length of -1 is SQL Server's "max": the type stays without a length.
                string type = (string)r[1];
                // For example, int has no length and stays "int", nvarchar of length 50 becomes
                // "nvarchar(50)", and nvarchar(max) stays "nvarchar".
                if (r[2] is int len && len > 0) type += "(" + len + ")";
                // COLUMNPROPERTY yields 1 for an identity column; 0 or null gives false.
                table.Columns.Add(new ColumnSchema { ColumnName = (string)r[0], ColumnType = type, IsNullable = (string)r[3] == "YES", IsIdentity = r[4] is int id && id == 1 });
            }
            table.PrimaryKey = Query(sql, "SELECT k.COLUMN_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS c JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE k ON k.CONSTRAINT_NAME = c.CONSTRAINT_NAME AND k.TABLE_SCHEMA = c.TABLE_SCHEMA WHERE c.CONSTRAINT_TYPE = 'PRIMARY KEY' AND c.TABLE_SCHEMA = @s AND c.TABLE_NAME = @t ORDER BY k.ORDINAL_POSITION", schema, name)
                .Select(r => (string)r[0]).ToList();
            // Multi-column keys are paired by ORDINAL_POSITION, and each column pair becomes its
            // own ForeignKeySchema.
            foreach (var r in Query(sql, "SELECT f.COLUMN_NAME, p.TABLE_NAME, p.COLUMN_NAME, rc.DELETE_RULE FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE f ON f.CONSTRAINT_NAME = rc.CONSTRAINT_NAME JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE p ON p.CONSTRAINT_NAME = rc.UNIQUE_CONSTRAINT_NAME AND p.ORDINAL_POSITION = f.ORDINAL_POSITION WHERE f.TABLE_SCHEMA = @s AND f.TABLE_NAME = @t", schema, name))
                table.ForeignKeys.Add(new ForeignKeySchema { ColumnName = (string)r[0], ForeignTableName = (string)r[1], ForeignColumnName = (string)r[2], CascadeOnDelete = (string)r[3] == "CASCADE" });
            // The primary-key index is skipped because CreateTableSql declares the key; type > 0
            // skips heaps, which have no key columns.
            foreach (var r in Query(sql, "SELECT i.name, i.is_unique, c.name FROM sys.indexes i JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id WHERE i.object_id = OBJECT_ID(QUOTENAME(@s) + '.' + QUOTENAME(@t)) AND i.is_primary_key = 0 AND i.type > 0 AND ic.is_included_column = 0 ORDER BY i.name, ic.key_ordinal", schema, name))
            {
                // The query returns one row per index column, so rows are grouped by index name
                // and columns appended in key_ordinal order.
                var index = table.Indexes.FirstOrDefault(i => i.IndexName == (string)r[0]);
                if (index == null) table.Indexes.Add(index = new IndexSchema { IndexName = (string)r[0], IsUnique = (bool)r[1] });
                index.Columns.Add((string)r[2]);
            }
            return table;
        }

        private static string CreateTableSql(TableSchema table)
        {
            // A single identity key column becomes SQLite's own row id ("INTEGER PRIMARY KEY").
            bool rowIdKey = table.PrimaryKey.Count == 1 && table.Columns.Any(c => c.IsIdentity && c.ColumnName == table.PrimaryKey[0]);
            // For example, a single identity key [Id] becomes "[Id] INTEGER PRIMARY KEY
            // AUTOINCREMENT", while a key over (A, B) is added as a table constraint below.
            var parts = table.Columns.Select(c => rowIdKey && c.ColumnName == table.PrimaryKey[0]
                ? $"[{c.ColumnName}] INTEGER PRIMARY KEY AUTOINCREMENT"
                : $"[{c.ColumnName}] {c.ColumnType}{(c.IsNullable ? "" : " NOT NULL")}").ToList();
            // Skipped for a row-id key, which its column definition already declares.
            if (!rowIdKey && table.PrimaryKey.Count > 0)
                parts.Add("PRIMARY KEY (" + string.Join(", ", table.PrimaryKey.Select(c => "[" + c + "]")) + ")");
            parts.AddRange(table.ForeignKeys.Select(f => $"FOREIGN KEY ([{f.ColumnName}]) REFERENCES [{f.ForeignTableName}]([{f.ForeignColumnName}]){(f.CascadeOnDelete ? " ON DELETE CASCADE" : "")}"));
            return $"CREATE TABLE [{table.TableName}] (\n  {string.Join(",\n  ", parts)}\n)";
        }

        private static void CopyRows(SqlConnection sql, SQLiteConnection lite, TableSchema table)
        {
            // Columns and parameters @p0, @p1 … line up by position with the SELECT in CopyRows,
            // so identity values are copied as they are.
            string insert = $"INSERT INTO [{table.TableName}] ({string.Join(", ", table.Columns.Select(c => "[" + c.ColumnName + "]"))}) VALUES ({string.Join(", ", table.Columns.Select((c, i) => "@p" + i))})";
            // One transaction per table. A cancel returns before Commit, and disposing the
            // uncommitted transaction rolls back that table's rows.
            using (var tx = lite.BeginTransaction())
            using (var ins = new SQLiteCommand(insert, lite, tx))
            using (var read = new SqlCommand($"SELECT {string.Join(", ", table.Columns.Select(c => "[" + c.ColumnName + "]"))} FROM [{table.TableSchemaName}].[{table.TableName}]", sql) { CommandTimeout = 0 })
            using (var reader = read.ExecuteReader())
            {
                // The parameters are created once; each row then only replaces their values.
                for (int i = 0; i < table.Columns.Count; i++) ins.Parameters.Add(new SQLiteParameter("@p" + i));
                while (reader.Read())
                {
                    if (cancelled) return;
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        object v = reader.GetValue(i);
                        // Guids are stored as their text; SQLite has no Guid type.
                        ins.Parameters[i].Value = v is Guid g ? g.ToString() : v;
                    }
                    ins.ExecuteNonQuery();
                }
                tx.Commit();
            }
        }

        /// <summary>
        /// Reads every row into memory and turns DBNull into null, so callers can test values with
        /// "is int" and "as string".
        /// </summary>
        private static List<object[]> Query(SqlConnection sql, string text, string schema = null, string table = null)
        {
            var rows = new List<object[]>();
            using (var cmd = new SqlCommand(text, sql))
            {
                // Only the per-table catalog queries pass @s and @t; the other queries get no
                // parameters.
                if (schema != null) cmd.Parameters.AddWithValue("@s", schema);
                if (table != null) cmd.Parameters.AddWithValue("@t", table);
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row.Select(v => v == DBNull.Value ? null : v).ToArray());
                    }
            }
            return rows;
        }

        private static void Execute(SQLiteConnection lite, string text)
        {
            using (var cmd = new SQLiteCommand(text, lite)) cmd.ExecuteNonQuery();
        }
    }
}
