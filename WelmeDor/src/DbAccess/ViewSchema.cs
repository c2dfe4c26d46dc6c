/*
 * Holds one view's name and the SQL text that defines it.
 */
using System.Data.SqlClient;

#nullable disable

namespace DbAccess;


public class ViewSchema
{
	public string ViewName;
	public string ViewSQL;
}
