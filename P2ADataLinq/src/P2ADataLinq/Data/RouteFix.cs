/*
 * Represents a named route point with a geographic position and a settable routing score, and
 * numbers each new instance from a counter shared by all RouteFix objects.
 */
namespace P2ADataLinq.Data
{
    public class RouteFix
    {
        /// <summary>
        /// Shared by all instances and never reset, so the first fix built gets Id 1, the next gets
        /// 2, and so on.
        /// </summary>
        static uint routeFixIds = 0;
        uint Id_backing;
        string Identifier_backing;
        GeoPoint Position_backing;

        private double _RoutingScore;

        public RouteFix(string identifier, GeoPoint pos)
        {
            // The counter goes up before it is assigned, so Ids start at 1, not 0. Id keeps a
            // public setter, so a caller can still overwrite it after construction.
            routeFixIds++;
            this.Id = routeFixIds;
            this.Identifier = identifier;
            this.Position = pos;
        }

        public uint Id
        {
            get
            {
                return Id_backing;
            }
            set
            {
                Id_backing = value;
            }
        }

        public string Identifier
        {
            get
            {
                return Identifier_backing;
            }
            set
            {
                Identifier_backing = value;
            }
        }

        public GeoPoint Position
        {
            get
            {
                return Position_backing;
            }
            set
            {
                Position_backing = value;
            }
        }

        public double RoutingScore
        {
            get
            {
                return _RoutingScore;
            }
            set
            {
                _RoutingScore = value;
            }
        }

    }
}
