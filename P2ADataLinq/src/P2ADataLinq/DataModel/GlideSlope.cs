/*
 * Maps a row of the GlideSlopes table through LinqToDB attributes and reads its two coordinate
 * columns as one position.
 */
using LinqToDB.Mapping;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>One row of the GlideSlopes table: the glide slope of an ILS.</summary>
    [Table("GlideSlopes")]
    public class GlideSlope
    {
        [Column, PrimaryKey, Identity]
        public long Id { get; set; }

        [Column("Position_Latitude"), Nullable]
        public double? PositionLatitude { get; set; }

        [Column("Position_Longitude"), Nullable]
        public double? PositionLongitude { get; set; }

        [Column, Nullable]
        public double? Elevation { get; set; }

        /// <summary>Glide path angle, degrees.</summary>
        [Column, Nullable]
        public double? Pitch { get; set; }

        [Column, Nullable]
        public double? Range { get; set; }

        [Column("Ils_Id"), Nullable]
        public long? IlsId { get; set; }

        /// <summary>
        /// A new GeoPoint is built on every read, so it always reflects the current columns; a null
        /// latitude or longitude is read as 0.
        /// </summary>
        public GeoPoint Position => new GeoPoint(PositionLatitude ?? 0, PositionLongitude ?? 0);
    }
}
