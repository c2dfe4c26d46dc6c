/*
 * Maps rows of the Approaches table through LinqToDB, keyed by the id column.
 */
using LinqToDB.Mapping;
using System.Windows;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    [Table("Approaches")]
    public class Approach
    {
        [Column("id")][PrimaryKey]
        public int Id { get; set; }
    }
}
