namespace P2ADataLinq
{
    /// <summary>What SimDetector found: the simulator's family, name, type tag ("FSX", "P4D", "MSFS") and version text.</summary>
    public class SimInfo
    {
        public SimFamily Family { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string VersionText { get; set; }
    }
}
