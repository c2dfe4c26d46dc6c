namespace P2ADataLinq.Data
{
    /// <summary>FPLeg: the names the procedure code uses for its end fix and length.</summary>
    public partial class FPLeg
    {
        /// <summary>Name of the leg's end waypoint ("VC..." for a vector leg).</summary>
        public string Name => EndWpt?.Name ?? EndWpt?.Identifier ?? "";

        /// <summary>The waypoint the leg leads to.</summary>
        public Wpt Fix => EndWpt;

        /// <summary>Length of the leg, NM.</summary>
        public double Distance => StartPos == null || EndPos == null ? 0 : Geo.DistanceNM(StartPos, EndPos);

        /// <summary>The leg that starts at the entry start point of an approach.</summary>
        public bool IsESP { get; set; }
    }
}
