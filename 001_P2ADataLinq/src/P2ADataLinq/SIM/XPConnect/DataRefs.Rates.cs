namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>Subscription rates (Hz) the catalogue entries are built with.</summary>
        public const int c8f4c5766afd2a0791990b5cd2dd412cf = 5;
        public const int Frequency = c8f4c5766afd2a0791990b5cd2dd412cf;
        public const int FREQ = c8f4c5766afd2a0791990b5cd2dd412cf;
        public const int Hz50 = 50;
    }
}
