/*
 * Holds one table's description: its names, columns, primary key column names, foreign keys and
 * indexes.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

#nullable disable

namespace DbAccess;


public class TableSchema
{
	public string TableName;
	public string TableSchemaName;

	public List<ColumnSchema> Columns;
	public List<string> PrimaryKey;
	public List<ForeignKeySchema> ForeignKeys;
	public List<IndexSchema> Indexes;
}
