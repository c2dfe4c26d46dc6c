/*
 * Flattens a Gate into plain properties (ids, owning airport's ICAO code, name, position, parking
 * type), either through the Gate constructor or by calling Init after the empty constructor.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
namespace P2ADataLinq.Data
{
    public class SerializableGate
    {
        public SerializableGate()
        {
        }

        public SerializableGate(Gate Gte)
        {
            Init(Gte);
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public ParkingAreaType Type { get; set; }
        public int Airport_Id { get; set; }
        public string Airport_ICAO { get; set; }
        public GeoPoint Position { get; set; }

        public void Init(Gate Gte)
        {
            Id = (int)Gte.Id;
            Airport_Id = (int)Gte.AirportId;
            // Gte.OwnerAirport must be non-null here.
            Airport_ICAO = Gte.OwnerAirport.IcaoCode;
            // Type codes above 16 all become Ramp_GA, and lower codes are cast directly, so 17
            // maps to Ramp_GA while 16 keeps its own value.
            if (Gte.type > 16)
                Type = ParkingAreaType.Ramp_GA;
            else
                Type = (ParkingAreaType)Gte.type;

            Name = Gte.Name;
            Position = Gte.Position;
        }
    }
}
