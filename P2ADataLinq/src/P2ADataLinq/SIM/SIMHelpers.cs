namespace P2ADataLinq
{
    public static class SIMHelpers
    {
        /// <summary>Degrees added to the aircraft's heading on a track-up map.</summary>
        public static int TrackUpMapOffset;

        /// <summary>Civil VHF COM band, 118.000 to 136.975 MHz.</summary>
        public static bool isValidGAFrequency(double mhz) => mhz >= 118 && mhz <= 136.975;

        /// <summary>Military UHF band, 225.000 to 399.950 MHz.</summary>
        public static bool isValidMilitaryFrequency(double mhz) => mhz >= 225 && mhz <= 399.95;

        /// <summary>VHF NAV band (VOR/localizer), 108.00 to 117.95 MHz.</summary>
        public static bool isValidNavFrequency(double mhz) => mhz >= 108 && mhz <= 117.95;
    }
}
