/*
 * Holds one trigger's name, event, type, SQL body and table name.
 */
using System;
using System.Data.SqlClient;

#nullable disable

namespace DbAccess;


public class TriggerSchema
{
	public string Name;
	public TriggerEvent Event;
	public TriggerType Type;
	public string Body;
	public string Table;
}
