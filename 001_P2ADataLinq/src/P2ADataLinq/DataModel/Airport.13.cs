using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>Airport: its current weather report and STARs.</summary>
    public partial class Airport
    {
        private METAR currentWeather;

        /// <summary>The latest weather report; setting it also sets the surface wind.</summary>
        public METAR CurrentWeather
        {
            get => currentWeather;
            set
            {
                currentWeather = value;
                if (value == null) return;
                int.TryParse(value.WindDirStr, out int dir);
                WindDirection = dir;
                WindSpeedKts = (int)value.WindSpeedKts;
            }
        }

        public double CurrentAltimeter => currentWeather?.Altimeter ?? 29.92;

        public double CurrentQNH => currentWeather?.QNH ?? 1013;

        /// <summary>The airport's STARs, one for each STAR name.</summary>
        public List<STAR> STARs => STARSegments.Select(s => s.Name).Distinct().Select(n => new STAR(n, this, null, null)).ToList();
    }
}
