namespace WelmeDor.UIControls
{
    /// <summary>
    /// Colours of the ATC information buttons by kind, indexed by the value of ATCInfoType
    /// (None, Airport, Altitude, Controller, Heading, Pattern, Procedure, Runway, Squawkcode,
    /// Taxiway, Waypoint, Weather, CallSign, Altimeter, Squawk, Navaid, ATC, Destination).
    /// An ATCInfo that names its own colours keeps them.
    /// </summary>
    internal static class ATCInfoColors
    {
        internal static readonly string[] Background =
        {
            "#FF303030", "#FF1F4E79", "#FF385723", "#FF2F5597", "#FF7F6000", "#FF595959",
            "#FF7030A0", "#FF404040", "#FF843C0C", "#FF525252", "#FF00607A", "#FF1F3864",
            "#FF3A3A3A", "#FF255E3B", "#FF843C0C", "#FF00607A", "#FF2F5597", "#FF1F4E79"
        };

        internal static readonly string[] Foreground =
        {
            "White", "White", "White", "White", "Yellow", "White",
            "White", "Yellow", "White", "Yellow", "White", "White",
            "Aqua", "White", "White", "White", "White", "White"
        };
    }
}
