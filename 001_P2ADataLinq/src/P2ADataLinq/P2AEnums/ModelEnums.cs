namespace P2ADataLinq.P2AEnums
{
    /// <summary>Aircraft performance profile a runway is rated for (All: any aircraft).</summary>
    public enum ACFTPRF
    {
        All = 0,
    }

    /// <summary>Usability of a runway for the current wind.</summary>
    public enum RunwayState
    {
        Open,
        Limited,
        Closed,
    }

    /// <summary>What a runway distance is measured to: Air is the aircraft's position.</summary>
    public enum RunwayDestination
    {
        Air,
    }

    /// <summary>The designator letter of a runway end ("27L" is Left); None for a runway with no name.</summary>
    public enum RunwayDesignation
    {
        None,
        Normal,
        Left,
        Right,
        Center,
    }

    /// <summary>Surface of a taxi path; Runway has the TaxiPathType.Runway value, so both compare alike.</summary>
    public enum SurfaceType
    {
        Unknown = 0,
        Runway = 2,
        Ice = 20,
        PackedSnow = 21,
        Trees = 22,
    }

    /// <summary>The radio a controller is heard on.</summary>
    public enum ComType
    {
        COM1,
        COM2,
    }

    /// <summary>The radio the pilot asks for (same values as ComType).</summary>
    public enum COMS_TYPE
    {
        COM1,
        COM2,
    }

    /// <summary>How an approach transition starts: at a fix, or the normal (vectored) way.</summary>
    public enum TransitionType
    {
        NORMAL,
        FIX,
    }

    /// <summary>Procedure kinds named in flight-state triggers and approach lookups.</summary>
    public enum ProcType
    {
        APPR,
        ILS,
    }
}
