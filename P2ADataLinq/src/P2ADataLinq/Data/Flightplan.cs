/*
 * Enums for a flight-plan leg's type code and its state.
 */
namespace P2ADataLinq.Data
{
    public enum LegType
    {
        IF,
        TF,
        CF,
        DF,
        RF,
        AF,
        FA,
        CA,
        HA,
        HM,
        VM,
        VI,
        PI
    }

    public enum LegState
    {
        /// <summary>
        /// First member, so it is zero and the default.
        /// </summary>
        Idle,
        Armed,
        Active,
        Anticipate,
        Terminate,
        NextLeg,
    }
}
