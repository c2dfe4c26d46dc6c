/*
 * Mutable result record holding a success flag, a type string and three unsigned version numbers,
 * none checked against each other.
 */
namespace P2ADataLinq {
    public class SimVersionResult
    {
        public bool Success { get; set; }
        public string   SimType     { get; set; }
        public uint     RawVersion  { get; set; }
        public uint     Major       { get; set; }
        public uint     Minor       { get; set; }
    }
}
