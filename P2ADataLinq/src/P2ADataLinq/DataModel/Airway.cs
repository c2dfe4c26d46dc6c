/*
 * Maps an airway row in the Airways table to a LINQ to DB entity with an identity primary key. Its
 * segments can be read through the lazily loaded Segments list or through the mapped
 * airwaySegments association.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    [Table("Airways")]
    public partial class Airway
    {
        private List<AirwaySegment> _segments;

        public Airway()
        {
            
        }

        /// <summary>
        /// The first read filters DataMgr.AirwaySegments by this Id and caches the list. Changing
        /// Id later does not refresh it, and assigning null makes the next read query again.
        /// </summary>
        public List<AirwaySegment> Segments { get => _segments ?? (_segments = DataMgr.AirwaySegments.Where(s => s.AirwayId == Id).ToList()); set => _segments = value; }

        [PrimaryKey, Identity]
        public Int64 Id { get; set; }

        [Column, Nullable]
        public String Identifier { get; set; }

        [Column, Nullable]
        public Boolean? UserModified { get; set; }

        [Association(ThisKey = "Id", OtherKey = "AirwayId", CanBeNull = true)]
        public List<AirwaySegment> airwaySegments { get; set; } 
    }
}
