namespace P2ADataLinq
{
    // Named strings the FS9 export looks up; like the numbered hidden strings (A/HiddenStrings.cs)
    // their text is not in this repository. They are declared so the export compiles: no data,
    // every one is empty.
    internal static class ObfuscatorString
    {
        public static readonly string Exporter_FS_FileHeder_1 = string.Empty;
        public static readonly string Exporter_FS_FileHeder_2 = string.Empty;
        public static readonly string Exporter_FS_FileHeder_Title = string.Empty;
        public static readonly string Exporter_FS_FileHeder_Descr = string.Empty;
        public static readonly string Exporter_FS_FileHeder_Type = string.Empty;
        public static readonly string Exporter_FS_FileHeder_Traffic_Blank = string.Empty;
        public static readonly string Exporter_FS_FileHeder_Cruise = string.Empty;
        public static readonly string Exporter_FS_FileHeder_Departure = string.Empty;
        public static readonly string Exporter_FS_FileHeder_DepartureRwy = string.Empty;
        public static readonly string Exporter_FS_FileHeder_Destination = string.Empty;
    }
}
