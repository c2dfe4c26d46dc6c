namespace P2ADataLinq.SIM.XPConnect
{
    /// <summary>
    /// One X-Plane dataref: its path (an array element is "path[i]"), units, description, the
    /// rate in Hz it is subscribed at, and its last value (float.MinValue until one arrives).
    /// </summary>
    public class DataRefElement
    {
        public string DataRef { get; set; }
        public string Units { get; set; }
        public string Description { get; set; }
        public int Frequency { get; set; }
        public float Value { get; set; } = float.MinValue;
    }
}
