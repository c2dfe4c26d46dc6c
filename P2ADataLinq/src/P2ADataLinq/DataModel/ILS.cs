/*
 * Maps a row of the ILSs table through LinqToDB attributes and looks up its runway through DataMgr
 * by Runway_Id. It also caches a position that stays in step with the two coordinate columns as
 * long as it is written through Position.
 */
using LinqToDB.Mapping;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>One row of the ILSs table: a localizer (with its glide slope and DME when present) serving a runway.</summary>
    [Table("ILSs")]
    public class ILS
    {
        private GeoPoint pos;

        [Column, PrimaryKey, Identity]
        public long Id { get; set; }

        [Column, Nullable]
        public string Identifier { get; set; }

        [Column, Nullable]
        public string Name { get; set; }

        [Column("Position_Latitude"), Nullable]
        public double? PositionLatitude { get; set; }

        [Column("Position_Longitude"), Nullable]
        public double? PositionLongitude { get; set; }

        [Column, Nullable]
        public double? Frequency { get; set; }

        /// <summary>Magnetic course of the localizer.</summary>
        [Column, Nullable]
        public double? Heading { get; set; }

        [Column, Nullable]
        public double? MagVar { get; set; }

        [Column, Nullable]
        public double? Elevation { get; set; }

        [Column, Nullable]
        public double? Range { get; set; }

        [Column, Nullable]
        public string CountryCode { get; set; }

        [Column("Airport_ICAO"), Nullable]
        public string AirportIcao { get; set; }

        /// <summary>
        /// When this is null, Runway returns null without asking DataMgr.
        /// </summary>
        [Column("Runway_Id"), Nullable]
        public long? RunwayId { get; set; }

        [Column, Nullable]
        public bool? UserModified { get; set; }

        /// <summary>The runway the ILS serves.</summary>
        public Runway Runway => RunwayId == null ? null : DataMgr.GetRunwayById(RunwayId.Value, false);

        public GeoPoint Position
        {
            // The point is built on first read, with a null coordinate taken as 0, and reused
            // after that; writing PositionLatitude or PositionLongitude directly leaves it
            // unchanged.
            get => pos ?? (pos = new GeoPoint(PositionLatitude ?? 0, PositionLongitude ?? 0));
            set
            {
                // Setting null clears both columns and the cache, so the next read rebuilds the
                // point as 0,0.
                pos = value;
                PositionLatitude = value?.Latitude;
                PositionLongitude = value?.Longitude;
            }
        }
    }
}
