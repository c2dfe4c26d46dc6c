/*
 * Maps a record keyed by the id column through LinqToDB.
 */
using LinqToDB.Mapping;

namespace P2ADataLinq.DataModel
{
    public class Transition
    {
        [Column("id")][PrimaryKey]
        public int Id { get; set; }
    }
}
