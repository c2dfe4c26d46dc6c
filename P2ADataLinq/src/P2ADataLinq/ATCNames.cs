using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    // The ATC code names the unit systems of AppSettings.UnitsOfMeasure under several names;
    // these give them their InternationalUnitValue (US: feet and inches of mercury).
    public static class Unit
    {
        public const InternationalUnitValue StandardEnglish = InternationalUnitValue.US;
    }

    public static class SimUnit
    {
        public const InternationalUnitValue Imperial = InternationalUnitValue.US;
    }

    public static class UoM
    {
        public const InternationalUnitValue Standard = InternationalUnitValue.US;
    }

    public static class UnitOfMeasure
    {
        public const InternationalUnitValue MillibarsAndFlightLevels = InternationalUnitValue.Metric;
    }

    public static class AppEnums
    {
        public static class Units
        {
            public const InternationalUnitValue Imperial = InternationalUnitValue.US;
        }
    }

    /// <summary>Folders of the program's files.</summary>
    public static class Directories
    {
        /// <summary>The recorded phrases (greetings and the like), under the sound folder.</summary>
        public static string phrasePath => Speech.SoundMgr.SoundDirectory + "Phrases\\";
    }
}
