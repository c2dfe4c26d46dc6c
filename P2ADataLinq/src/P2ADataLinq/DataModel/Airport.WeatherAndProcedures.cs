using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>Airport: its current weather report and STARs.</summary>
    public partial class Airport
    {
        private METAR currentWeather;

        /// <summary>The latest weather report; setting it also sets the surface wind, and a new report clears the cached runway choices.</summary>
        public METAR CurrentWeather
        {
            get => currentWeather;
            set
            {
                if (value != null && value.FullString != currentWeather?.FullString)
                    ClearRunwaySelections();
                currentWeather = value;
                if (value == null) return;
                int.TryParse(value.WindDirStr, out int dir);
                WindDirection = dir;
                WindSpeedKts = (int)value.WindSpeedKts;
            }
        }

        public float CurrentAltimeter => (float)(currentWeather?.Altimeter ?? 29.92);

        public float CurrentQNH => (float)(currentWeather?.QNH ?? 1013);

        /// <summary>The airport's STARs, one for each STAR name.</summary>
        public bool SIDExists(string name) => !string.IsNullOrEmpty(name) && SIDSegments.Any(s => string.Equals(s.Name, name.Trim(), System.StringComparison.OrdinalIgnoreCase));

        public bool STARExists(string name) => !string.IsNullOrEmpty(name) && STARSegments.Any(s => string.Equals(s.Name, name.Trim(), System.StringComparison.OrdinalIgnoreCase));

        /// <summary>The SID of this name flown from a runway (by name) with an en-route transition; null when the airport has none of that name.</summary>
        public SID GetSID(string name, string runwayName, string transition) =>
            SIDExists(name) ? new SID(SIDSegments.First(s => string.Equals(s.Name, name.Trim(), System.StringComparison.OrdinalIgnoreCase)).Name, this, GetRunway(runwayName), transition) : null;

        public STAR GetSTAR(string name, string runwayName, string transition) =>
            STARExists(name) ? new STAR(STARSegments.First(s => string.Equals(s.Name, name.Trim(), System.StringComparison.OrdinalIgnoreCase)).Name, this, GetRunway(runwayName), transition) : null;

        /// <summary>A copy of the approach of this name (its procedure id or its name), with the transition active; null when there is none.</summary>
        public Approach GetApproach(string name, string transition)
        {
            var appr = Approaches.FirstOrDefault(a => string.Equals(a.ApprName, name, System.StringComparison.OrdinalIgnoreCase) || string.Equals(a.Name, name, System.StringComparison.OrdinalIgnoreCase));
            if (appr == null) return null;
            appr = appr.Clone();
            if (!string.IsNullOrEmpty(transition)) appr.ActiveTransitionName = transition;
            return appr;
        }

        /// <summary>The approach of this name and suffix letter ("Y", "Z"), with the transition active.</summary>
        public Approach GetApproach(string name, string suffix, string transition) =>
            GetApproach(name + (Approaches.Any(a => a.ApprName == name + suffix) ? suffix : ""), transition);

        public List<STAR> STARs => STARSegments.Select(s => s.Name).Distinct().Select(n => new STAR(n, this, null, null)).ToList();
    }
}
