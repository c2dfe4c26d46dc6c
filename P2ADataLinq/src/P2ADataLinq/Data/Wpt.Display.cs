/*
 * Turns a waypoint's stored values into the text columns of a printed flight plan. Each is a
 * read-only property that is kept out of the XML, so none of them is saved. Zero speeds print as
 * blanks. The altitude column formats the constraint altitudes with the transition altitude and
 * adds a suffix for the kind of constraint.
 */
using System.Globalization;
using System.Xml.Serialization;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>Wpt: the column texts of the printed flight plan.</summary>
    public partial class Wpt
    {
        [XmlIgnore]
        public string ViaString => Via ?? "";

        /// <summary>
        /// The "000" format pads to three digits, so a track of 5 prints as "005".
        /// </summary>
        [XmlIgnore]
        public string TrackString => Track.ToString("000");

        [XmlIgnore]
        public string TrackDistanceString => TrackDistance.ToString("0.0", CultureInfo.InvariantCulture);

        [XmlIgnore]
        public string TargetSpeedString => TargetSpeed > 0 ? TargetSpeed.ToString() : "";

        /// <summary>
        /// This prints the hours component, so 1 h 5 min shows "01:05".
        /// </summary>
        [XmlIgnore]
        public string TrackETEString => TrackETE.ToString(@"hh\:mm");

        [XmlIgnore]
        public string SpeedConstraintString => FirstSpeed > 0 ? FirstSpeed + "K" : "";

        /// <summary>ARINC 424 style: "5,000" at, "5,000A" at or above, "5,000B" at or below, "8,000B 5,000A" between (first altitude the upper).</summary>
        [XmlIgnore]
        public string AltitudeConstraintString
        {
            get
            {
                // A null altitude fails the lifted "> 0" test, so .Value is only read when a value
                // is present.
                string first = FirstAltitude > 0 ? Helper.CreateAltitudeString(FirstAltitude.Value, TransitionAltitude) : "";
                string second = SecondAltitude > 0 ? Helper.CreateAltitudeString(SecondAltitude.Value, TransitionAltitude) : "";
                switch (AltitudeConstraint)
                {
                    case AltitudeConstraint.AtAltitude: case AltitudeConstraint.UserSet_AtAlt: case AltitudeConstraint.ATC_AtAltitude:
                        return first;
                    case AltitudeConstraint.AboveAltitude: case AltitudeConstraint.UserSet_AboveAlt: case AltitudeConstraint.ATC_AboveAltitude:
                        return first + "A";
                    case AltitudeConstraint.BelowAltitude: case AltitudeConstraint.UserSet_BelowAlt: case AltitudeConstraint.ATC_BelowAltitude:
                        return first + "B";
                    // The first altitude is the upper limit and the second is the lower.
                    case AltitudeConstraint.BetweenAlt1AndAlt2: case AltitudeConstraint.UserSet_BetweenAlt1AndAlt2: case AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                        return first + "B " + second + "A";
                    // NoRestriction and any unlisted value print blank.
                    default:
                        return "";
                }
            }
        }
    }
}
