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

    /// <summary>The taxi-path kind the runway clean-up matches (the TaxiPathType.Runway value).</summary>
    public enum SurfaceType
    {
        Unknown = 0,
        Runway = 2,
    }

    /// <summary>The radio a controller can be heard on: any, or only a 25 kHz civil one (COM1).</summary>
    public enum ComType
    {
        Any,
        COM1,
    }

    /// <summary>The aircraft radio (AircraftProfile.ComsType) a controller list is filtered for.</summary>
    public static class COMS_TYPE
    {
        public const ComFreqType COM1 = ComFreqType.Civil25kHz;
    }

    /// <summary>Controller kinds as the airport's ATIS lists name them.</summary>
    public enum ATCType
    {
        None,
        ATIS,
        APP,
        DEP,
        TWR,
        CTAF,
        FSS,
        UNICOM,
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
