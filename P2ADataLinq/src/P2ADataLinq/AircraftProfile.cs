using System;
using System.Collections.Generic;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>
    /// The user's aircraft as ATC sees it: call sign, type and category, and the speeds, rates
    /// and limits used to plan climbs, descents, vectors and runway choice. Saved with the other
    /// profiles in an XML file.
    /// </summary>
    [Serializable]
    public class AircraftProfile : NotifyPropertyChangedBase
    {
        public string Name { get; set; } = "New Profile";

        public AircraftType AcftType { get; set; } = AircraftType.GA_Single;

        public bool IsHeavy { get; set; }

        public string TailNumber { get; set; } = "";

        public string FlightNumber { get; set; } = "";

        public CallSignType callSignType { get; set; } = CallSignType.GA;

        public Airline airline { get; set; }

        public bool IsAirline => callSignType == CallSignType.Airline;

        /// <summary>Speeds in knots true air speed.</summary>
        public int ClimbTAS { get; set; } = 90;

        public int CruiseTAS { get; set; } = 120;

        public int DescentTAS { get; set; } = 130;

        public int ApprTAS { get; set; } = 90;

        /// <summary>Rates in feet a minute.</summary>
        public int ClimbRate { get; set; } = 700;

        public int DescentRate { get; set; } = 500;

        public int ApprDescentRate { get; set; } = 500;

        public int CruiseAltitude { get; set; } = 6500;

        /// <summary>Length (NM) of the legs of a vectored approach pattern.</summary>
        public double VectorLegDistance { get; set; } = 3;

        public double ExtFinalDistance { get; set; } = 5;

        /// <summary>Runway length (feet) the aircraft needs to take off.</summary>
        public int MinTakeoffRunwayLength { get; set; } = 2000;

        /// <summary>Crosswind and tailwind limits, knots.</summary>
        public int MaxCrossWind { get; set; } = 15;

        public int MaxTailWind { get; set; } = 5;

        /// <summary>Limits under the names the runway choice uses.</summary>
        public int MaxTailwind => MaxTailWind;

        public int MaxCrosswind => MaxCrossWind;

        public int MaxDescentRate { get; set; } = 1500;

        /// <summary>Waypoints after which ATC gives no vectors (the arrival is flown as published).</summary>
        public List<string> NoVectorWpts { get; set; } = new List<string>();

        public string ManufacturerName { get; set; } = "";

        public string Model { get; set; } = "";

        /// <summary>ICAO type code ("C172").</summary>
        public string TypeCode { get; set; } = "";

        public string GACallSign { get; set; } = "";

        public string MilitaryCallSign { get; set; } = "";

        /// <summary>The call sign for the profile's call-sign type.</summary>
        public string CallSign => callSignType == CallSignType.Airline ? (airline?.CallSign + " " + FlightNumber).Trim()
            : callSignType == CallSignType.Military ? (MilitaryCallSign + " " + FlightNumber).Trim()
            : !string.IsNullOrEmpty(GACallSign) ? (GACallSign + " " + TailNumber).Trim() : TailNumber;

        /// <summary>Radio spacing the aircraft has (8.33 or 25 kHz).</summary>
        public ComFreqType ComsType { get; set; } = ComFreqType.Civil25kHz;

        public bool GA25kHzComs => ComsType == ComFreqType.Civil25kHz;

        public bool GAComs => callSignType == CallSignType.GA;

        public bool MilitaryComs => callSignType == CallSignType.Military;

        public bool RNavCapable { get; set; } = true;

        /// <summary>Distance (NM) from the destination at which the approach controller takes over.</summary>
        public double ApproachRadiusNM { get; set; } = 30;

        /// <summary>Tower and departure airspace radii (NM) and tops (feet) for this aircraft.</summary>
        public double TowerRadiusNM { get; set; } = 5;

        public double DepartureRadiusNM { get; set; } = 30;

        public int TowerTopAltitude { get; set; } = 2500;

        public int ApprDepTopAltitude { get; set; } = 10000;

        /// <summary>Seconds the pilot gets to start an assigned altitude change.</summary>
        public int AltChangeLeadTimeSecs { get; set; } = 30;

        /// <summary>Mean speed (kt) over a descent from cruise to the approach altitude.</summary>
        public int BlendedApprSpeed(int cruiseAltitude, int approachAltitude) =>
            cruiseAltitude <= approachAltitude ? ApprTAS : (DescentTAS + ApprTAS) / 2;

        #region Map display

        public string AcftSymbolName { get; set; } = "";

        /// <summary>The image of the chosen symbol under Resources ("GA-Blue" is AcftGABlue.png); empty without a symbol.</summary>
        public string AcftSymbolFileName => string.IsNullOrEmpty(AcftSymbolName) ? "" : "Acft" + AcftSymbolName.Replace("-", "") + ".png";

        public decimal userAcftSymbolSize { get; set; } = 24;

        public bool DisplayTail { get; set; } = true;

        public bool DisplayCallsign { get; set; } = true;

        public string Ring1_Color { get; set; } = "Blue";

        public string Ring2_Color { get; set; } = "Blue";

        public double DistRing1_NM { get; set; } = 5;

        public double DistRing2_NM { get; set; } = 10;

        #endregion

        public AircraftProfile Copy() => (AircraftProfile)MemberwiseClone();

        /// <summary>Takes every settable property of the other profile (this instance stays the one others hold).</summary>
        public void Copy(AircraftProfile from)
        {
            foreach (var p in GetType().GetProperties())
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0) p.SetValue(this, p.GetValue(from));
        }

        public void NotifyProfileChanged() => NotifyPropertyChanged(nameof(AircraftProfile));
    }
}
