/*
 * Models one leg of a route between fixes, with its distance, an untyped owner, airway and
 * procedure classification, direction and a routing score. The main constructor stores the start
 * fix and then the end fix in Fixes. The first, last, other, nearest and furthest helpers all read
 * that list, so its order and contents decide their answers. A segment made with the parameterless
 * constructor starts with an empty list, and on that list those helpers return null.
 */
using P2ADataLinq.P2AEnums;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Data
{
    public class RouteSegment
    {
        string Identifier_backing;
        List<RouteFix> Fixes_backing = new List<RouteFix>();
        double Distance_backing;
        object Owner_backing;
        AirwaySegmentDirection Direction_backing;
        ProcSegmentType type_backing;
        private AirwayType awyType_backing;

        private double _RoutingScore;
        
        public RouteSegment() { }

        /// <summary>
        /// If not given, awyType and dir default to Both; startFix and endFix are added in that
        /// order even if either is null.
        /// </summary>
        public RouteSegment(string Ident, object owner, RouteFix startFix, RouteFix endFix, double distance, ProcSegmentType type, AirwayType awyType = AirwayType.Both, AirwaySegmentDirection dir = AirwaySegmentDirection.Both)
        {
            Identifier = Ident;
            Owner = owner;
            Fixes.Add(startFix);
            Fixes.Add(endFix);
            Distance = distance;
            this.type = type;
            AwyType = awyType;
            Direction = dir;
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

        public List<RouteFix> Fixes
        {
            get
            {
                return Fixes_backing;
            }
            set
            {
                Fixes_backing = value;
            }
        }

        public RouteFix LastFix
        {
            get
            {
                // The guard is needed because Last() throws on an empty list; after the main
                // constructor this returns the end fix.
                if (Fixes.Count > 0)
                {
                    return Fixes.Last();
                }
                else
                {
                    return null;
                }
            }
        }

        public RouteFix FirstFix
        {
            get
            {
                if (Fixes.Count > 0)
                {
                    return Fixes.First();
                }
                else
                {
                    return null;
                }
            }
        }

        public RouteFix OtherFix(RouteFix fix)
        {
            // Matches by Identifier, not by reference: for a segment A to B, passing A returns B.
            // If every fix shares fix's Identifier, or the list is empty, the result is null.
            return this.Fixes.Where(c => c.Identifier != fix.Identifier).FirstOrDefault();
        }

        public double Distance
        {
            get
            {
                return Distance_backing;
            }
            set
            {
                Distance_backing = value;
            }
        }

        public object Owner
        {
            get
            {
                return Owner_backing;
            }
            set
            {
                Owner_backing = value;
            }
        }

        /// <summary>
        /// Specifies whether this (airway) segment is 'one-directional' or not
        /// </summary>
        public AirwaySegmentDirection Direction
        {
            get
            {
                return Direction_backing;
            }
            set
            {
                Direction_backing = value;
            }
        }

        public ProcSegmentType type
        {
            get
            {
                return type_backing;
            }
            set
            {
                type_backing = value;
            }
        }

        public AirwayType AwyType
        {
            get
            {
                return awyType_backing;
            }
            set
            {
                awyType_backing = value;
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

        public RouteFix NearestFix(GeoPoint pos)
        {
            // OrderBy is a stable sort, so when both fixes are equally far from pos the earlier
            // one in Fixes wins, which is the start fix after the main constructor; an empty list
            // gives null.
            return this.Fixes.OrderBy(c => c.Position.DistanceTo(pos)).FirstOrDefault();
        }

        public RouteFix FurthestFix(GeoPoint pos)
        {
            // OrderByDescending is also stable, so on a distance tie it returns the same fix that
            // NearestFix would.
            return this.Fixes.OrderByDescending(c => c.Position.DistanceTo(pos)).FirstOrDefault();
        }
    }
}
