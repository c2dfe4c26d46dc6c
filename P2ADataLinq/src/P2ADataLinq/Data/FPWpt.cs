/*
 * Holds one flight plan waypoint or navaid as read from the aircraft's MCDU, marked serializable
 * so it can be copied or stored as a plain data object. The basic attributes describe identity,
 * route leg and position. The expanded attributes are nullable, so a missing value can be told
 * apart from zero or false. Each constraint or target value sits next to a flag that tells whether
 * it was calculated. This class holds data only and applies no checks of its own.
 */
using P2ADataLinq.P2AEnums;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// Flightplan Waypoint or Navaid class (with information obtained from the aircraft's MCDU)
    /// </summary>
    [Serializable]
    public class FPWpt
    {

        #region Basic Attributes:
        public WptType Type { get; set; }

        public WptOwnerType OwnerType { get; set; }

        public String Identifier { get; set; }

        public String Name { get; set; }

        public String Via { get; set; }

        public GeoPoint Position { get; set; }

        /// <summary>
        /// Null means the passed state was not given, which is separate from false.
        /// </summary>
        public bool? Passed { get; set; }

        #endregion

        #region Expanded Content:

        /// <summary>
        /// The constraint kind that goes with FirstAltitude and SecondAltitude.
        /// </summary>
        public AltitudeConstraint? AltitudeConstraint { get; set; }

        public float? Freq { get; set; }

        public int? FirstAltitude { get; set; }

        public int? SecondAltitude { get; set; }

        public int? TargetAltitude { get; set; }

        /// <summary>
        /// Tells whether TargetAltitude was calculated rather than read.
        /// </summary>
        public bool? TargetAltitudeCalculated { get; set; }

        public bool? IsOverflyWaypoint { get; set; }

        public bool? ManualTermination { get; set; }

        public SpeedConstraint? SpeedConstraint { get; set; }

        public int? FirstSpeed { get; set; }

        public int? SecondSpeed { get; set; }

        public int? TargetSpeed { get; set; }

        public bool? TargetSpeedCalculated { get; set; }

        public int? Track { get; set; }

        public bool? TrackCalculated { get; set; }

        public bool? TrackDistanceCalculated { get; set; }

        public float? TrackDistance { get; set; }

        public TimeSpan? TrackETE { get; set; }

        public double? MagVar { get; set; }

        #endregion

        #region Serialization Fields:

        /// <summary>
        /// These two members sit in the region that carries tag information for serialization.
        /// </summary>
        public string TagType { get; set; }

        public int? TagId { get; set; }

        #endregion

    }
}
