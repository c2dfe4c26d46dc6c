using System.CodeDom;

namespace P2ADataLinq.P2AEnums
{
    /// <summary>Enumerated type for runway surfaces</summary>
    public enum surfaceType
    {
        /// <summary>Concrete</summary>
        Concrete = 0,
        /// <summary>Grass</summary>
        Grass = 1,
        /// <summary>Water</summary>
        Water = 2,
        /// <summary>Asphalt</summary>
        Asphalt = 4,
        /// <summary>Clay</summary>
        Clay = 7,
        /// <summary>Snow</summary>
        Snow = 8,
        /// <summary>Ice</summary>
        Ice = 9,
        /// <summary>Dirt</summary>
        Dirt = 12,
        /// <summary>Coral</summary>
        Coral = 13,
        /// <summary>Gravel</summary>
        Gravel = 14,
        /// <summary>Oil Treated</summary>
        Oil_Treated = 15,
        /// <summary>Steel Mat</summary>
        Steel_Mat = 16,
        /// <summary>Bituminous</summary>
        Bituminous = 17,
        /// <summary>Brick</summary>
        Brick = 18,
        /// <summary>Macadam</summary>
        Macadam = 29,
        /// <summary>Planks</summary>
        Planks = 20,
        /// <summary>Sand</summary>
        Sand = 21,
        /// <summary>Shale</summary>
        Shale = 22,
        /// <summary>Tarmac</summary>
        Tarmac = 23,
        PackedSnow = 24,
        Trees = 25,
        /// <summary>Unknown</summary>
        Unknown = 254
    }

    /// <summary>
    /// Transponder mode - int values are FSX-specific
    /// </summary>
    public enum XPDRMode
    {
        /// <summary>
        /// Numeric values follow the FSX encoding and differ from XPDRModeValue, where Test is 2
        /// and Active is 3, so convert by member name rather than by casting the integer.
        /// </summary>
        Off = 0,
        Standby = 1,
        Active = 2,
        Alt = 3,
        Test = 4,
        Ground = 5,
        OFF = Off,
        STBY = Standby,
        ON = Active,
        ALT = Alt,
        TEST = Test,
        GND = Ground,
    }

    /// <summary>
    /// Transponder mode - int values are P3D-specific (P2ACore)
    /// </summary>
    public enum XPDRModeValueX
    {
        /// <summary>
        /// Implicit numbering makes Standby 1, Active 2 and Alt 3; there is no Test or Ground
        /// member, so an incoming value above 3 has no name here.
        /// </summary>
        Off = 0,
        Standby,
        Active,
        Alt
    }

    /// <summary>
    /// Transponder mode - int values are SimConnect-specific 
    /// </summary>
    public enum XPDRModeValue
    {
        /// <summary>
        /// Implicit numbering makes Standby 1, Test 2, Active 3, Alt 4 and Ground 5; inserting or
        /// reordering a member shifts every later value.
        /// </summary>
        Off = 0,
        Standby,
        Test,
        Active,
        Alt,
        Ground,
    }

    /// <summary>WX display source</summary>
    public enum WxDisplaySource
    {
        /// <summary>None</summary>
        None = 0,
        /// <summary>Radar</summary>
        Radar = 1,
        /// <summary>Satellite</summary>
        Satellite,
        Nexrad,
        NOWRAD,
        NowCast,
    }

    /// <summary>WX display type</summary>
    public enum WxDisplayType 
    {
        /// <summary>None</summary>
        None = 0,
        /// <summary>Static</summary>
        Static = 1,
        /// <summary>Sequence</summary>
        Sequence,
        Chart,
        MAP,
        Visual,
        SatelliteVis,
        Dynamic,
    }

}
