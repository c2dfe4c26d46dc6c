/*
 * Field-only records that describe database tables, triggers and views. Their lists start null
 * because no constructor creates them.
 */
using System.Collections.Generic;

namespace DbAccess
{
  public class TableSchema
  {
    public string TableName;
    public string TableSchemaName;
    public List<ColumnSchema> Columns;
    public List<string> PrimaryKey;
    public List<ForeignKeySchema> ForeignKeys;
    public List<IndexSchema> Indexes;
  }


  public class TriggerSchema
  {
    public string Name;
    public TriggerEvent Event;
    public TriggerType Type;
    public string Body;
    
    public string Table;
  }

  public class ViewSchema
  {
    public string ViewName;
    public string ViewSQL;
  }
}
