namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>Subscription rates (Hz) the catalogue entries are built with.</summary>
        public const int DefaultFrequency = 5;
        public const int Hz50 = 50;
    }
}
