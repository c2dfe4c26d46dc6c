using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    /// <summary>
    /// Keeps the active (sequence) leg of a plan's display legs and tells how the aircraft is
    /// guided along it.
    /// </summary>
    public class LegSequencer
    {
        static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private List<FPLeg> legs;

        public LegSequencer(FltPlan plan) : this(plan?.DisplayLegs) { }

        private LegSequencer(List<FPLeg> legs)
        {
            this.legs = legs ?? new List<FPLeg>();
            ActiveSequenceLeg = this.legs.FirstOrDefault();
        }

        public FPLeg ActiveSequenceLeg { get; private set; }

        /// <summary>
        /// Off course when the aircraft is farther from the active leg than the allowed variance,
        /// intercepting while it closes on it, tracking once on it.
        /// </summary>
        public VectorGuidanceMode GuidanceMode
        {
            get
            {
                var pos = DataMgr.userAcft?.Position;
                if (ActiveSequenceLeg == null || pos == null || pos.IsEmpty) return VectorGuidanceMode.None;
                double xt = System.Math.Abs(LegHelper.CrossTrackDistanceNm(ActiveSequenceLeg, pos));
                if (xt > AppSettings.AllowedCourseVarianceNM) return VectorGuidanceMode.OffCourse;
                return xt > AppSettings.AllowedCourseVarianceNM / 2 ? VectorGuidanceMode.Intercepting : VectorGuidanceMode.LegTracking;
            }
        }

        /// <summary>Makes the leg (one of the plan's legs, or the one matching it) the active one.</summary>
        public bool SetActiveSequenceLeg(FPLeg leg, bool force = false, string caller = "", string reason = "", int code = 0)
        {
            var found = legs.Contains(leg) ? leg : legs.FirstOrDefault(l => l.Matches(leg));
            if (found == null && !force) return false;
            ActiveSequenceLeg = found ?? leg;
            log.Debug($"Active leg {ActiveSequenceLeg?.Identifier} ({caller} {reason})");
            return true;
        }

        /// <summary>The leg nearest the position.</summary>
        public FPLeg GetNearestLeg(GeoPoint pos) => pos == null || legs.Count == 0 ? null : LegHelper.GetNearestActiveLeg(legs, pos);

        public FPLeg SetActiveSequenceLegToNearest(GeoPoint pos, bool legMustBeInFlghtPlan = false)
        {
            var leg = GetNearestLeg(pos);
            if (leg != null || !legMustBeInFlghtPlan) ActiveSequenceLeg = leg ?? ActiveSequenceLeg;
            return leg;
        }

        /// <summary>Takes the new legs, keeping the active leg when one of them matches it.</summary>
        public void ReplaceLegsPreserveActive(List<FPLeg> newLegs)
        {
            var active = ActiveSequenceLeg;
            legs = newLegs ?? new List<FPLeg>();
            ActiveSequenceLeg = (active == null ? null : legs.FirstOrDefault(l => l.Matches(active))) ?? legs.FirstOrDefault();
        }

        public void Restart() => ActiveSequenceLeg = legs.FirstOrDefault();

        /// <summary>A sequencer over the given legs on the leg matching this one's active leg.</summary>
        public LegSequencer Clone(List<FPLeg> newLegs)
        {
            var clone = new LegSequencer(newLegs);
            clone.ReplaceLegsPreserveActive(newLegs);
            if (ActiveSequenceLeg != null)
                clone.ActiveSequenceLeg = clone.legs.FirstOrDefault(l => l.Matches(ActiveSequenceLeg)) ?? clone.ActiveSequenceLeg;
            return clone;
        }

        /// <summary>Binds the sequencer to another plan's legs, keeping the active leg.</summary>
        internal void BindToPlan(FltPlan plan) => ReplaceLegsPreserveActive(plan.DisplayLegs);
    }
}
