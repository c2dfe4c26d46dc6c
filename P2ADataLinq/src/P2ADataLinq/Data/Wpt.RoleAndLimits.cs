using System.Linq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>Wpt: the names the flight-plan code reads for its role, order and limits.</summary>
    public partial class Wpt
    {
        /// <summary>The lowest safe altitude at the point: the legal minimum, or the terrain clearance around it.</summary>
        public int MinSafeAltitude => System.Math.Max(LegalMinAltitude, (int)Geo.GetMinSafeAltitude(Position, Position, 1000));

        /// <summary>The published speed limit at the point (0 when none).</summary>
        public int SpeedRestriction => FirstSpeed;

        /// <summary>The program's image for this kind of waypoint (a file of its Resources folder).</summary>
        public string ImageName => Type == WptType.Airport ? "AirportVFRMultiRWPinkWhite.png" : Type == WptType.VOR ? "VORwithCompassRose64.png"
            : Type == WptType.NDB || Type == WptType.Terminal_NDB ? "NDBBlue32New.png" : "GoldPin64.png";

        /// <summary>Number the flight plan gives the point when it lays out vector and route points.</summary>
        public int SequenceNumber { get; set; }

        /// <summary>Place in the route it was imported with.</summary>
        public int Route_Index { get; set; }

        /// <summary>Place in the flight plan's display route.</summary>
        public int Index { get; set; }

        public int IndexOnFlightPlan { get => Index; set => Index = value; }

        public int Order => ParentOrIndex;

        public bool TargetAltitudeSetByUser { get; set; }

        /// <summary>The runway transition segment (SID or STAR) the point was built from.</summary>
        public object RunwayTransition { get; set; }

        /// <summary>A navigation fix (navaid, named or airway fix), not a computed or user point.</summary>
        public bool IsNevigationalFix => Type == WptType.NavFix || Type == WptType.VOR || Type == WptType.NDB || Type == WptType.Waypoint || Tag is NavFix;

        /// <summary>A published fix of the en-route structure (in the navigation fixes, not a terminal one).</summary>
        public bool IsEnrouteFix => DataMgr.NavFixes?.Any(f => f.Identifier == Identifier && f.Type != NavFixType.Terminal_Waypoint && f.Type != NavFixType.Terminal_NDB) == true;

        public bool isRouteWaypoint => IsRouteElement;

        /// <summary>A point of the published procedure (it has a named procedure leg).</summary>
        public bool PublishFix => Leg != null && !string.IsNullOrEmpty(Identifier);

        /// <summary>Not a user-defined point.</summary>
        public bool Standard => Type != WptType.UserDefined && !IsUserPosn;

        /// <summary>The aircraft's present position put into a route.</summary>
        public bool IsUserPosn => Identifier == "Present Posn";

        public bool IsDestinationWpt => Type == WptType.Airport || Tag is Airport;

        public bool LatLonSet => Position != null && !Position.IsEmpty;

        /// <summary>The point holds (its leg is a holding pattern).</summary>
        public bool IsHoldEntry => Leg != null && (Leg.Type == ARINC424LegType.HA_HoldAtFixAfterReachAnAltitude || Leg.Type == ARINC424LegType.HF_HoldAtFixAfterOneFullCircuit || Leg.Type == ARINC424LegType.HM_HoldATFixToManualTermination);

        public bool IsFAF() => IsFaf;

        public bool IsIAF() => IsIaf;

        public bool IAF => IsIaf;

        /// <summary>The first point of the chain of points this one follows.</summary>
        public Wpt FirstWaypoint
        {
            get
            {
                var w = this;
                while (w.PreviousWaypoint != null && w.PreviousWaypoint != this) w = w.PreviousWaypoint;
                return w;
            }
        }

        public Wpt NextDisplayWpt => NextWaypoint;

        /// <summary>Length of the leg into the point, NM.</summary>
        public double Distance => TrackDistance;

        /// <summary>The identifier as a GPS shows it.</summary>
        public string GPSIdent => Identifier ?? "";
    }
}
