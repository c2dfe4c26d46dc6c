using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.P2ASoaring
{
    /// <summary>The wind as the runway choice sees it.</summary>
    public static class P2ASoaring
    {
        /// <summary>The direction (true degrees) the wind blows from at the aircraft: its nearest airport's reported wind.</summary>
        public static double WindAtPosition() => DataMgr.userAcft?.NearestAirport?.WindDirection ?? 0;

        /// <summary>
        /// The runway's tailwind and crosswind are within the aircraft profile's limits (5 and 15 kt
        /// without a profile). The reference runway the choice is made from does not change the test.
        /// </summary>
        public static bool IsAWorkableWind(Runway rwy, Runway reference = null) => rwy != null && !rwy.IsTailwind && !rwy.IsCrosswind;
    }
}
