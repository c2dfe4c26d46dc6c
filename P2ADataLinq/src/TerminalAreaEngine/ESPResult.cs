using P2ADataLinq;
using P2ADataLinq.Data;
using P2AEnums = P2ADataLinq.P2AEnums;
using System.Collections.Generic;
using System.Linq;


namespace TerminalAreaEngine
{
    /// <summary>
    /// Describes the result of an ESP calculation, which is the best estimate of where the
    /// aircraft is most likely to be positioned if it were on an intercept course towards
    /// a selected approach.
    /// </summary>
    public class ESPResult
    {
        /// <summary>
        /// Holds the pattern and intercept data for one ESP result; all fields start at their
        /// defaults except the two pattern lists, which start empty rather than null.
        /// </summary>
        private Wpt espWpt;
        private FPLeg espLeg;
        private P2AEnums.ApprTransitionMode mode;
        private bool approachRequiresRadarVectors;
        private bool isDownwind;
        private bool isManualTermination;
        private double interceptAngle;
        private List<Wpt> patternWpts = new List<Wpt>();
        private List<FPLeg> patternLegs = new List<FPLeg>();

        public ESPResult()
        {
           
        }

        /// <summary>
        /// The best estimated position where an aircraft should be when on an intercept course
        /// towards a selected approach event.
        /// </summary>
        public Wpt EspWpt
        {
            get { return espWpt; }
            set { espWpt = value; }
        }

        public FPLeg EspLeg
        {
            get { return espLeg; }
            set { espLeg = value; }
        }

        public P2AEnums.ApprTransitionMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public List<Wpt> PatternWpts
        {
            get { return patternWpts; }
            set { patternWpts = value; }
        }

        /// <summary>
        /// The legs joining consecutive pattern waypoints, rebuilt when their count no longer
        /// matches the pattern waypoints.
        /// </summary>
        public List<FPLeg> PatternLegs
        {
            get
            {
                if (PatternWpts.Count > 1)
                {
                    // Legs are rebuilt whenever the count differs from waypoints minus one, so a
                    // pattern of N waypoints always yields N-1 legs; for 4 waypoints that is 3
                    // legs. Edits that keep the waypoint count but replace waypoints are not
                    // picked up.
                    if (patternLegs.Count == 0 || patternLegs.Count != PatternWpts.Count - 1)
                    {
                        patternLegs = new List<FPLeg>();
                        for (int i = 1; i < PatternWpts.Count; i++)
                            patternLegs.Add(new FPLeg(PatternWpts[i - 1], PatternWpts[i]));
                    }
                }
                // With zero or one pattern waypoint the cached list is returned as it stands,
                // which may still hold legs from an earlier, longer pattern.
                return patternLegs;
            }
        }

        /// <summary>
        /// True, if the approach to be flown requires radar monitored vectors during the
        /// approach phase.
        /// </summary>
        public bool ApproachRequiresRadarVectors
        {
            get { return approachRequiresRadarVectors; }
            internal set { approachRequiresRadarVectors = value; }
        }

        public bool IsDownwind
        {
            get { return isDownwind; }
            internal set { isDownwind = value; }
        }

        public bool IsManualTermination
        {
            get { return isManualTermination; }
            internal set { isManualTermination = value; }
        }

        /// <summary>
        /// The best intercept angle from the transition wpt to the final approach segment.
        /// </summary>
        public double InterceptAngle
        {
            get { return interceptAngle; }
            internal set { interceptAngle = value; }
        }


        /// <summary>
        /// Returns a copy with cloned waypoints and legs, so changing the copy leaves this result
        /// as it is.
        /// </summary>
        public ESPResult Clone()
        {
            var result = new ESPResult();

            result.EspWpt = espWpt != null ? espWpt.Clone() : null;
            result.EspLeg = espLeg != null ? espLeg.Clone() : null;
            result.Mode = mode;
            result.IsDownwind = isDownwind;
            result.IsManualTermination = isManualTermination;
            result.InterceptAngle = interceptAngle;
            result.ApproachRequiresRadarVectors = approachRequiresRadarVectors;
            // PatternLegs is not copied; the copy's getter rebuilds the legs from the cloned
            // waypoints on first access.
            result.PatternWpts = patternWpts != null ? patternWpts.Select(i => i.Clone()).ToList<Wpt>() : null;
            return result;
        }
    }
}
