/*
 * Maps a row of the Helipads table through LinqToDB attributes. It adds a naming step that puts H
 * in front of names, and a cached position that setting Position keeps in step with the coordinate
 * columns.
 */
using LinqToDB.Mapping;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>One row of the Helipads table.</summary>
    [Table("Helipads")]
    public class Helipad
    {
        private GeoPoint pos;

        [Column, PrimaryKey, Identity]
        public long Id { get; set; }

        [Column, Nullable]
        public string Name { get; set; }

        [Column("Airport_Id"), NotNull]
        public long AirportId { get; set; }

        [Column("Position_Latitude"), Nullable]
        public double? PositionLatitude { get; set; }

        [Column("Position_Longitude"), Nullable]
        public double? PositionLongitude { get; set; }

        [Column, Nullable]
        public double? Heading { get; set; }

        [Column, Nullable]
        public double? Length { get; set; }

        [Column, Nullable]
        public double? Width { get; set; }

        [Column, Nullable]
        public long? surface { get; set; }

        [Column, Nullable]
        public bool? IsClosed { get; set; }

        /// <summary>Names an unnamed pad after its number ("H1") and marks it as a helipad.</summary>
        public void ApplyNumandSide()
        {
            // A blank name becomes H plus the Id (Id 7 gives H7). Any other name gets H in front
            // unless it already starts with h or H, so 2 becomes H2 and a second call changes
            // nothing.
            if (string.IsNullOrWhiteSpace(Name)) Name = "H" + Id;
            else if (!Name.StartsWith("H", System.StringComparison.OrdinalIgnoreCase)) Name = "H" + Name;
        }

        public GeoPoint Position
        {
            // The point is built once from the columns, with a null coordinate taken as 0; later
            // direct writes to the columns don't reach the cached point.
            get => pos ?? (pos = new GeoPoint(PositionLatitude ?? 0, PositionLongitude ?? 0));
            set
            {
                pos = value;
                PositionLatitude = value?.Latitude;
                PositionLongitude = value?.Longitude;
            }
        }
    }
}
