/*
 * Maps one row of the ATCControllers table through LINQ to DB and builds derived ATC behaviour on
 * top of the raw columns. The nullable type column is read as an ATCCtlrType through _Type. That
 * value drives the role checks (IsEquivalentType, the Is* flags, Matches) and the display, short
 * and spoken names, several of which index the type-name arrays by the enum's integer value. The
 * Frequency column feeds Freq, FreqType, FrequencyStr and the short frequency strings. Airport and
 * Airspaces load lazily through DataMgr from the base or the user store, as IsFromBaseDB chooses,
 * and several names depend on live DataMgr state such as flight plans, flight state and the user
 * aircraft. Many derived values are cached in private fields on first read, so they reflect the
 * data and state at that moment.
 */
using LinqToDB.Mapping;
using P2ADataLinq.Speech;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace P2ADataLinq.DataModel
{
    [Table(Name = "ATCControllers")]
    public partial class ATCController : IATCController
    {
        #region *** properties ***
        /// <summary>
        /// Nullable name column. It is the text used for FSS, Center and radar controllers in
        /// DisplayName and IcaoCode, the fallback prefix of ShortName, and the base of FullName and
        /// hence SpokenName.
        /// </summary>
        [NullableAttribute]
        [Column()]
        public string Name { get; set; }

        /// <summary>
        /// Short type labels indexed by the integer value of _Type, so each entry's position must
        /// follow the ATCCtlrType numbering. displayName and TypeName read it, and ShortName reads
        /// it through TypeName. An "UNKNOWN" entry makes displayName and TypeName return an empty
        /// string, and an index past the end throws IndexOutOfRangeException.
        /// </summary>
        private string[] shortTypeNames = new string[] {"UNKNOWN", "ASOS", "Clearance Delivery Remote",
"Clearance Delivery/Pre-Taxi","Ground","GND","TWR","Tower/ClearanceDelivery/Ground","Approach","DEP","FIC","Center","AWOS","ATIS","DEL","DEL","Institute of Flight Service (InFoNet flight schedule)","Flight Service Container","Tower Radar Controller","APR/DEP","IS_ASOS",
"A UDIO O UTPUT S PEECH - with ICAO","A UDIO O UTPUT - with ICAO","A UDIO O UTPUT - with ICAO",
"Tower/FlightService Station Old Surbiton","INF" , "RIA","SIE","PMSV UVR","FSS", "Operations", "FSS Tower", "Istituto di Volo (Italy) ", "OOOO","SADIS" , "General Aviation Arrivals", "General Aviation Arrivals International" , "Delivery / Taxi Control", "Russian FoCC", "UNKNOWN"};

        /// <summary>
        /// Spoken type labels, also indexed by the integer value of _Type. SpokenTypeName uses it
        /// for types without their own case. FullTypeName uses it after checking the index against
        /// the array length, and an "UNKNOWN" entry gives an empty FullTypeName.
        /// </summary>
        public static string[] spokenTypeNames = new string[] {"UNKNOWN", "ASOS", "Clearance Delivery Remote",
"Clearance Delivery/Pre-Taxi","CTAF","Ground","Tower","Tower/ClearanceDelivery/Ground","Approach","Departure","Center","Center","AWOS","ATIS","Clearance Delivery","Tower/ClearanceDelivery/Ground","Ground","Tower","Tower Radar Controller","Departure/Approach",
"Tower","Radar Director","A UDIO O UTPUT - with ICAO","A UDIO O UTPUT - with ICAO",
"Tower/FlightService Station Old Surbiton","" , "RIA","SIE","PMSV UVR","Radar", "Operations", "FSS Tower", "Istituto di Volo (Italy) ", "Tower/Departure","SADIS" , "T-Mobile Control Tower", "Towerradio / FlyQFly" , "Delivery / Taxi Control", "Russian FoCC", "UNKNOWN"};

        /// <summary>
        /// Type labels in a fixed order that does not follow the ATCCtlrType numbering. Several
        /// labels appear twice and some entries are empty, so List.IndexOf on it returns the first
        /// matching position.
        /// </summary>
        public static List<string> orderedTypeNames = new string[] { "Istituto di Volo (Italy) ", "Tower/Departure", "SADIS", 
"Tower Radar Controller", "Clearance Delivery", "T-Mobile Control Tower", "Towerradio / FlyQFly", "Delivery / Taxi Control", "Radar Director", "Tower/FlightService Station Old Surbiton", "", "",
"Radar",  "Operations", "FSS Tower", "Departure/Approach", "A UDIO O UTPUT - with ICAO", "FMS/ACARS",
"UNKNOWN","ASOS", 
"Clearance Delivery Remote", "Clearance Delivery/Pre-Taxi",
"CTAF","Ground","Tower","Approach","Departure","Radio",
"Center","AWOS","ATIS","Flight Service Container","A UDIO O UTPUT - with ICAO","","RIA","SIE","PMSV UVR","Russian FoCC"}.ToList<string>();

        /// <summary>
        /// Static array of type labels that is not indexed by ATCCtlrType; its last entry is an
        /// empty string.
        /// </summary>
        public static string[] selectionTypeNames = new string[] {"ASOS", 
"Clearance Delivery/Pre-Taxi","Information / FIS","Tower/Ground","Ground","Tower","Tower/ClearanceDelivery/Ground",
"Approach","Departure","Center","Departure/Approach","Radar Director","" };

        /// <summary>
        /// Indicates whether this frequency data is from the application's sqlite data store file or is 
        /// from the user's simulator data store file
        /// </summary>
        public bool IsFromBaseDB { get; set; } = false; //default unless otherwise told

        /// <summary>
        /// Cache behind Airport, filled on first read from Airport_Id or directly by the setter.
        /// </summary>
        private Airport _airport = null;
        /// <summary>
        /// The airport that this ctlr belongs to if any
        /// </summary>
        public Airport Airport
        {
            get
            {
                if (_airport == null)
                {
                    // With no Airport_Id nothing is loaded and null is returned; because the cache
                    // stays null, the lookup is tried again on each read.
                    if (Airport_Id.HasValue)
                    {
                        // IsFromBaseDB chooses the store the airport comes from, so it must be set
                        // before the first read; changing it afterwards does not reload an airport
                        // already cached.
                        if (!IsFromBaseDB)
                        {
                            _airport = DataMgr.GetAirport(Airport_Id.Value);
                        }
                        else
                        {
                            _airport = DataMgr.GetBaseAirport(Airport_Id.Value);
                        }
                    }
                }
                return _airport;
            }
            set
            {
                // Assigning null clears only the cache. Airport_Id and IsFromBaseDB keep their
                // values, so the next read loads the same airport again if Airport_Id is set.
                if (value == null)
                {
                    _airport = null;
                    return;
                }
                _airport = value;
                // Copying the Id and the store flag keeps the foreign key column and later lazy
                // loads, such as Airspaces, consistent with the assigned airport.
                Airport_Id = value.Id;
                IsFromBaseDB = value.IsFromBaseDB;
            }
        }

        /// <summary>
        /// Airspace list loaded once, on first read, using Id and IsFromBaseDB as they are at that
        /// moment; later changes to either do not refresh it.
        /// </summary>
        private List<Airspace> _Airspaces = null;
        /// <summary>
        /// Gets a list of the airspaces that this controller's position lies within
        /// </summary>
        public List<Airspace> Airspaces
        {
            get
            {
                if (_Airspaces == null)
                {
                    _Airspaces = DataMgr.GetATCAirspaces(Id, IsFromBaseDB);
                }
                return _Airspaces;

            }
        }

        /// <summary>
        /// Parses with float.TryParse under the current culture, so text that does not parse there
        /// returns false rather than throwing.
        /// </summary>
        public bool isValidGA25kHzFrequency(string freqStr)
        {
            //good values are something like "120.450", "121.500", "120.475", "120.525", "120.550"
            if(!float.TryParse(freqStr, out float freq))
            {
                return false;
            }
            return isValidGA25kHzFrequency(freq);
        }

        /// <summary>
        /// First checks the civil air band, 118 to 137 inclusive, then whether the last decimals
        /// fall on a 25 kHz step.
        /// </summary>
        public bool isValidGA25kHzFrequency(float freq)
        {
            //good values are something like "120.450", "121.500", "120.475", "120.525", "120.550"
            if (freq < 118 || freq > 137)
            {
                return false;
            }
            // The "000.000" pattern rounds the float to three decimals and pads the integer part,
            // so 121.5 becomes "121.500". The '.' in the pattern renders as the culture's decimal
            // separator, and the checks below count characters only.
            var freqAsString = freq.ToString("000.000");
            if (freqAsString.Count() > 7)
            {
                return false; // to many digits: makes no sense
            }
            else if (freqAsString.Count() == 7)
            {
                // A 25 kHz channel ends in "00", "50", "25" or "75". Example: "120.450" ends in
                // "0", and Substring(5, 1) reads the second decimal, "5", so the result is true.
                // "120.455" and "120.490" are 8.33 kHz channels, so the result is false.
                if (freqAsString.EndsWith("0"))
                {
                    var lastChar = freqAsString.Substring(5, 1);
                    if (lastChar == "0" || lastChar == "5")
                    {
                        return true;
                    }
                    return false; // last char  is not 0 or 5
                }
                else if (freqAsString.EndsWith("25") || freqAsString.EndsWith("75"))
                {
                    // Endings "25" and "75" mark the quarter steps; for example "118.025" and
                    // "120.475" pass here.
                    return true;
                }
                // Any other ending, such as "120.415", is not a 25 kHz step.
                return false;
            }
            else
            {
                return true; //assume its good
            }
        }

        /// <summary>
        /// String overload with the same parsing rule as isValidGA25kHzFrequency(string).
        /// </summary>
        public bool isValidGAFrequency(string freqStr)
        {
            //good values are something like "120.455", "121.505", "120.490", "120.485", "120.550"
            if (!float.TryParse(freqStr, out float freq))
            {
                return false;
            }
            return isValidGAFrequency(freq);
        }
        /// <summary>
        /// Checks the range only: any value from 118 to 136.975 inclusive passes, whatever its
        /// channel spacing. The upper limit is lower than the 137 used by
        /// isValidGA25kHzFrequency(float).
        /// </summary>
        public bool isValidGAFrequency(float flFreq)
        {
            //good values are something like "120.455", "121.505", "120.490", "120.485", "120.550"
            if (flFreq < 118 || flFreq > 136.975)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Text that does not parse returns false; otherwise the float overload decides.
        /// </summary>
        public bool isValidMilitaryFrequency(string freqStr)
        {
            if (!float.TryParse(freqStr, out float freq))
            {
                return false;
            }
            return isValidMilitaryFrequency(freq);
        }

        /// <summary>
        /// Accepts 225 to 399.95 inclusive; the float is widened to double for the comparison with
        /// 399.95.
        /// </summary>
        public bool isValidMilitaryFrequency(float freq)
        {
            if (freq < 225 || freq > 399.95)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether this controller can be tuned on a radio of the given type. Civil accepts
        /// both civil spacings, and Military asks SIMHelpers about Freq. Any other value,
        /// Civil25kHz included, accepts only controllers whose FreqType is Civil25kHz. Example: a
        /// controller whose FreqType is Civil passes for Civil but not for Civil25kHz.
        /// </summary>
        public bool ValidForComType(ComFreqType comType)
        {
            switch (comType)
            {
                case ComFreqType.Civil:
                    if (FreqType == ComFreqType.Civil || FreqType == ComFreqType.Civil25kHz)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case ComFreqType.Military:
                    // This branch tests the numeric Freq rather than FreqType, so it does not
                    // depend on the cached classification.
                    return SIMHelpers.isValidMilitaryFrequency(Freq);
                default:
                    if (FreqType == ComFreqType.Civil25kHz)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
            }


        }
        /// <summary>
        /// Controller's frequency in string form
        /// Can be assigned to to set the value of Frequency
        /// </summary>
        public string FrequencyStr
        {
            get
            {
                // A null Frequency gives an empty string rather than a formatted zero.
                if (Frequency == null)
                {
                    return "";
                }
                else
                {
                    // The current aircraft profile is read on every call, so the same controller
                    // can format differently after a profile change. For a 25 kHz profile, or any
                    // value below 140, the value is expanded through FreqHelper.FullGA25kHzFreq
                    // before it is formatted with three decimals.
                    if (AircraftProfileMgr.CurrentAcftProfile.ComsType == ComFreqType.Civil25kHz || Freq < 140)
                    {
                        return String.Format("{0:0.000}", FreqHelper.FullGA25kHzFreq((double)Frequency));
                    }
                    else
                    {
                        // Values of 140 and up on a profile that is not Civil25kHz print as
                        // stored: 251.1 gives "251.100" under a culture that uses '.'.
                        return String.Format("{0:0.000}", Convert.ToDecimal(Frequency));
                    }
                }
            }
            set
            {
                // Text that does not parse as a double is ignored, and Frequency keeps its
                // previous value. Parsed values are rounded to three decimals, so "120.4751" is
                // stored as 120.475.
                if (double.TryParse(value, out double dblFreq))
                {
                    Frequency = Math.Round(dblFreq,3);
                }
            }
        }

        /// <summary>
        /// Cache behind FreqType; none means not yet classified.
        /// </summary>
        private ComFreqType _FreqType = ComFreqType.none;
        /// <summary>
        /// Return the frequency type of this ATC controller.
        /// </summary>
        public ComFreqType FreqType
        {
            get
            {
                // Classification runs once and is then kept. The exception is the nav-frequency
                // case below: there the result stays none, so the checks repeat on every read.
                if (_FreqType == ComFreqType.none)
                {
                    //  value  > 200 must be military
                    if (Freq > 200 && Freq < 500)
                    {
                        // Example: 251.1 lies between 200 and 500 exclusive, so it is Military
                        // with no further checks.
                        _FreqType = ComFreqType.Military;
                    }
                    else if (SIMHelpers.isValidNavFrequency((float)Freq))
                    {
                        //except when the controller frequency is really a nav frequency 
                        _FreqType = ComFreqType.none;
                    }
                    else
                    {
                        //get the decimal number that would be the third digit
                        int intThirdDecPlace = FreqHelper.GetDecimalPart((float)Freq, 3);
                        //valid values are 1) the entire dec part 0 (i.e. 120.000)
                        //              or 2) x % 25 == 0
                        if (intThirdDecPlace == 0 || intThirdDecPlace % 25 == 0)
                        {
                            //valid values, so it is 25khz frequency
                            _FreqType = ComFreqType.Civil25kHz;
                        }
                        else
                        {
                            // If GetDecimalPart yields 475, then 475 % 25 == 0 and the frequency
                            // is Civil25kHz; a value of 455 leaves remainder 5 and ends here as
                            // Civil.
                            _FreqType = ComFreqType.Civil;
                        }
                    }


                }
                // Frequencies in the nav band return none here.
                return _FreqType;
            }
        }
        /// <summary>
        /// Typed view of the raw type column. A null column reads as None, and assigning writes the
        /// enum's integer value back, so the column and _Type describe the same type.
        /// </summary>
        public ATCCtlrType _Type
        {
            get
            {
                if (type == null)
                {
                    return ATCCtlrType.None;
                }
                else
                {
                    return (ATCCtlrType)(Int64)type;
                }
            }
            set
            {
                type = (Int64)value;
            }
        }
        public string TypeStr
        {
            get
            {
                // Enum.GetName returns null for a stored numeric value that has no named
                // ATCCtlrType member.
                return Enum.GetName( typeof(ATCCtlrType),_Type);
            }
            set
            {
                //facilities definitions will set this during parsing
                if (string.IsNullOrEmpty(value))
                {
                    // An empty or null name sets All.
                    _Type = ATCCtlrType.All;
                }
                else
                {
                    // Enum.Parse here is case-sensitive and throws ArgumentException for a name
                    // that is not an ATCCtlrType member; a numeric string such as "5" is accepted
                    // as that value.
                    _Type = (ATCCtlrType)Enum.Parse(typeof(ATCCtlrType), value);
                }

            }
        }
        #region Is Equivalent functions
        /// <summary>
        /// Flag indicates if controller's type is tower or equiv
        /// </summary>
        public bool IsTower
        {
            get
            {
                // Delegates to IsEquivalentType, so combined positions such as Gnd_Twr, Twr_Apr or
                // Clr_Twr also count as a tower.
                return IsEquivalentType(ATCCtlrType.Tower);
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is approach or equiv
        /// </summary>
        public bool IsApproach
        {
            get
            {
                // Same set that IsEquivalentType(Approach) accepts; the list is rebuilt on each
                // read.
                return new List<ATCCtlrType> { ATCCtlrType.Approach, ATCCtlrType.App_Dep, ATCCtlrType.Twr_Apr, ATCCtlrType.RadarDirector, ATCCtlrType.AirportRadarControl }.Contains(this._Type);
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is departure or equiv
        /// </summary>
        public bool IsDeparture
        {
            get
            {
                // Same set that IsEquivalentType(Departure) accepts.
                return new List<ATCCtlrType> { ATCCtlrType.Departure, ATCCtlrType.App_Dep, ATCCtlrType.RadarDirector, ATCCtlrType.AirportRadarControl, ATCCtlrType.Twr_Dep }.Contains(this._Type);
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is clear del or equiv
        /// </summary>
        public bool IsClrDel
        {
            get
            {
                // IsEquivalentType has no case for ClearanceDelivery and compares exactly there,
                // so this flag is wider: it also includes the combined clearance positions.
                return new List<ATCCtlrType> { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr }.Contains(this._Type);
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is ground or equiv
        /// </summary>
        public bool IsGround
        {
            get
            {
                // Unlike IsEquivalentType(Ground), this set includes Operations.
                return new List<ATCCtlrType> { ATCCtlrType.Ground, ATCCtlrType.Operations, ATCCtlrType.Clr_Gnd, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr }.Contains(this._Type);
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is center or equiv
        /// </summary>
        public bool IsCenter
        {
            get
            {
                // RadarControl counts as center here, matching IsEquivalentType(Center);
                // AirportRadarControl does not.
                return _Type == ATCCtlrType.Center || _Type == ATCCtlrType.RadarControl;
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is info or equiv
        /// </summary>
        public bool IsInfo
        {
            get
            {
                // Information and Info_FIS only; the InfoActsAsTower option of IsEquivalentType
                // does not apply here.
                return new List<ATCCtlrType> { ATCCtlrType.Information, ATCCtlrType.Info_FIS }.Contains(this._Type);
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is FSS
        /// </summary>
        public bool IsFSS
        {
            get
            {
                return _Type == ATCCtlrType.FSS;
            }
        }
        /// <summary>
        /// Flag indicates if controller's type is ATIS, AWOS or ASOS
        /// </summary>
        public bool IsATIS
        {
            get
            {
                // ASOS and AWOS are grouped with ATIS, as IsEquivalentType does for a request for
                // any of the three.
                return new List<ATCCtlrType> { ATCCtlrType.ATIS, ATCCtlrType.ASOS, ATCCtlrType.AWOS }.Contains(_Type);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Cache behind Position, built from the latitude and longitude columns on first read or
        /// assigned directly.
        /// </summary>
        private GeoPoint _Position = null;
        /// <summary>
        /// Geographic Point of Controller derived from Latitude and Longitude properties 
        /// Can be assigned to set Latitude and Longitude
        /// </summary>
        public GeoPoint Position
        {
            get
            {
                if (_Position == null)
                {
                    // A null or zero latitude counts as no position, so null is returned and the
                    // check repeats on later reads. PositionLongitude is expected to have a value
                    // whenever the latitude does, since casting a null Nullable<double> throws
                    // InvalidOperationException.
                    if (PositionLatitude != null && PositionLatitude != (double)0)
                    {
                        _Position = new GeoPoint((Double)PositionLatitude, (Double)PositionLongitude);
                    }
                }
                return _Position;
            }
            set
            {
                // The point is cached even when it is empty, but only a non-empty point is copied
                // into the columns. Assigning null clears the cache, and the next read rebuilds it
                // from the unchanged columns.
                _Position = value;
                if (value != null)
                {
                    if (!value.IsEmpty)
                    {
                        PositionLatitude = value.Latitude;
                        PositionLongitude = value.Longitude;
                    }
                }
            }
        }
        /// <summary>
        /// Return this object formatted as csv
        /// </summary>
        /// <returns>A string containing a possible comma separated output of this object</returns>
        public string ToCSV()
        {
            // The fields are airport ICAO, Name, integer type, FrequencyStr, latitude and
            // longitude, and the line ends with a newline. Airport must be non-null. Values are
            // joined without quoting, and a null coordinate prints as an empty field.
            return this.Airport.IcaoCode + "," + this.Name + "," + ((Int32)this._Type).ToString() + "," + this.FrequencyStr + "," + this.PositionLatitude.ToString() + "," + this.PositionLongitude.ToString() + System.Environment.NewLine;
        }
        /// <summary>
        /// The assigned name of this facility. May be ICAO code, Call Sign, etc
        /// </summary>
        public string IcaoCode
        {
            get
            {
                // Reading Airport here may trigger the lazy airport load. Without an airport, only
                // Center, RadarControl, FSS and RadarDirector fall back to Name. Every other type
                // gives an empty string, which DisplayName, TypeName and FullTypeName treat as
                // having no identifier.
                if (this.Airport == null)
                {
                    if (!new List<ATCCtlrType> { ATCCtlrType.Center, ATCCtlrType.RadarControl, ATCCtlrType.FSS, ATCCtlrType.RadarDirector }.Contains(this._Type))
                    {
                        return "";
                    }
                    else
                    {
                        return Name;
                    }
                }
                else
                {
                    return this.Airport.IcaoCode;
                }
            }
        }

        public bool Matches(ATCController ctlr, bool ExactMatch = false)
        {
            // Both matching branches below also require equal Freq values. These are compared as
            // exact doubles, after the Freq getter's normalisation.
            if (ctlr == null)
            {
                return false;
            }
            // An exact match needs the identical ATCCtlrType, so an equivalent such as Gnd_Twr for
            // Tower is rejected.
            if (ExactMatch)
            {
                //include frequency value in match for exact match
                if (ctlr._Type == this._Type)
                {
                    return (Freq == ctlr.Freq);
                }
                else
                {
                    return false;
                }
            }

            // The equivalence is tested from this controller's side. IsEquivalentType is not
            // symmetric, so a.Matches(b) can differ from b.Matches(a). Example: Tower against
            // Twr_FSS.
            if (IsEquivalentType(ctlr._Type))
            {
                //check for equiv frequency (needed for non-exact match on frequency matching)
                return (Freq == ctlr.Freq);
            }
            return false; //not exact and not equivalent - not a match!
        }
        /// <summary>
        /// Identifies if the ATCCtlrType of this controller matches the given ATCCtlrTypes (or equivalent types)
        /// </summary>
        /// <param name="CtlrTypes"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool ContainsEquivalentType(List<ATCCtlrType> CtlrTypes, bool infoActsAsTower = false)
        {
            // True when this controller meets any of the requested types, and false for an empty
            // list. The InfoActsAsTower option is passed on for each element.
            return CtlrTypes.Any(c => this.IsEquivalentType(c, infoActsAsTower));

        }
        /// <summary>
        /// Identifies if the ATCCtlrType of this controller matches the given ATCCtlrType (or equivalent types)
        /// </summary>
        /// <param name="ATCType"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool IsEquivalentType(ATCCtlrType ATCType, bool InfoActsAsTower = false)
        {
            // ATCType is the requested role and _Type is this controller's own type; each case
            // lists the controller types that may serve the request. The relation is not
            // symmetric: a Center request accepts a RadarControl controller, but a RadarControl
            // request does not accept a Center controller.
            switch (ATCType)
            {
                case ATCCtlrType.ATIS:
                case ATCCtlrType.AWOS:
                case ATCCtlrType.ASOS:
                    // Any of the three automated weather types serves a request for any other.
                    return new List<ATCCtlrType> { ATCCtlrType.ASOS, ATCCtlrType.ATIS, ATCCtlrType.AWOS }.Contains(this._Type);
                case ATCCtlrType.App_Dep:
                    // An App_Dep request accepts separate Approach or Departure controllers as
                    // well as App_Dep itself.
                    return new List<ATCCtlrType> { ATCCtlrType.Approach, ATCCtlrType.Departure, ATCCtlrType.App_Dep }.Contains(this._Type);
                case ATCCtlrType.Ground:
                    return new List<ATCCtlrType> { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr }.Contains(this._Type);
                case ATCCtlrType.Tower:
                    // Example: a Gnd_Twr controller meets a request for Tower. Through the Gnd_Twr
                    // case below, a plain Tower controller also meets a Gnd_Twr request.
                    return new List<ATCCtlrType> { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Apr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Twr_FSS, ATCCtlrType.Twr_Uni, ATCCtlrType.Clr_Twr }.Contains(this._Type);
                case ATCCtlrType.Approach:
                    return new List<ATCCtlrType> { ATCCtlrType.Approach, ATCCtlrType.App_Dep, ATCCtlrType.Twr_Apr, ATCCtlrType.RadarDirector, ATCCtlrType.AirportRadarControl }.Contains(_Type);
                case ATCCtlrType.Departure:
                    return new List<ATCCtlrType> { ATCCtlrType.Departure, ATCCtlrType.App_Dep, ATCCtlrType.Twr_Dep, ATCCtlrType.RadarDirector, ATCCtlrType.AirportRadarControl }.Contains(_Type);
                case ATCCtlrType.Clr_Gnd:
                    {
                        // From here to the Operations case, a request for a combined type is met
                        // by a controller of any of the single roles listed in that case.
                        var tmpList = new List<ATCCtlrType>();
                        tmpList.Add(ATCCtlrType.ClearanceDelivery);
                        tmpList.Add(ATCCtlrType.Ground);
                        return tmpList.Contains(_Type);
                    }
                case ATCCtlrType.Clr_Gnd_Twr:
                    {
                        var tmpList2 = new List<ATCCtlrType>();
                        tmpList2.Add(ATCCtlrType.ClearanceDelivery);
                        tmpList2.Add(ATCCtlrType.Ground);
                        tmpList2.Add(ATCCtlrType.Tower);
                        return tmpList2.Contains(_Type);
                    }
                case ATCCtlrType.Info_Twr:
                    {
                        var tmpList3 = new List<ATCCtlrType>();
                        tmpList3.Add(ATCCtlrType.Information);
                        tmpList3.Add(ATCCtlrType.Info_FIS);
                        tmpList3.Add(ATCCtlrType.Tower);
                        return tmpList3.Contains(_Type);
                    }
                case ATCCtlrType.Clr_PreTaxi:
                    {
                        var tmpList4 = new List<ATCCtlrType>();
                        tmpList4.Add(ATCCtlrType.ClearanceDelivery);
                        return tmpList4.Contains(_Type);
                    }
                case ATCCtlrType.Clr_Twr:
                    {
                        var tmpList5 = new List<ATCCtlrType>();
                        tmpList5.Add(ATCCtlrType.ClearanceDelivery);
                        tmpList5.Add(ATCCtlrType.Tower);
                        return tmpList5.Contains(_Type);
                    }
                case ATCCtlrType.Gnd_Twr:
                    {
                        var tmpList6 = new List<ATCCtlrType>();
                        tmpList6.Add(ATCCtlrType.Ground);
                        tmpList6.Add(ATCCtlrType.Tower);
                        return tmpList6.Contains(_Type);
                    }
                case ATCCtlrType.Twr_Apr:
                    {
                        var tmpList7 = new List<ATCCtlrType>();
                        tmpList7.Add(ATCCtlrType.Approach);
                        tmpList7.Add(ATCCtlrType.Tower);
                        return tmpList7.Contains(_Type);
                    }
                case ATCCtlrType.Twr_Dep:
                    {
                        var tmpList8 = new List<ATCCtlrType>();
                        tmpList8.Add(ATCCtlrType.Departure);
                        tmpList8.Add(ATCCtlrType.Tower);
                        return tmpList8.Contains(_Type);
                    }
                case ATCCtlrType.Twr_Uni:
                    {
                        var tmpList9 = new List<ATCCtlrType>();
                        tmpList9.Add(ATCCtlrType.UNICOM);
                        tmpList9.Add(ATCCtlrType.Tower);
                        return tmpList9.Contains(_Type);
                    }
                // MULTICOM and UNICOM accept each other, while a CTAF controller is accepted only
                // when CTAF itself is requested.
                case ATCCtlrType.MULTICOM:
                    {
                        var tmpList10 = new List<ATCCtlrType>();
                        tmpList10.Add(ATCCtlrType.MULTICOM);
                        tmpList10.Add(ATCCtlrType.UNICOM);
                        return tmpList10.Contains(_Type);
                    }
                case ATCCtlrType.UNICOM:
                    {
                        var tmpList11 = new List<ATCCtlrType>();
                        tmpList11.Add(ATCCtlrType.MULTICOM);
                        tmpList11.Add(ATCCtlrType.UNICOM);
                        return tmpList11.Contains(_Type);
                    }
                case ATCCtlrType.Operations:
                    {
                        var tmpList12 = new List<ATCCtlrType>();
                        tmpList12.Add(ATCCtlrType.ClearanceDelivery);
                        tmpList12.Add(ATCCtlrType.Ground);
                        return tmpList12.Contains(_Type);
                    }
                case ATCCtlrType.CTAF:
                    {
                        var tmpList13 = new List<ATCCtlrType>();
                        tmpList13.Add(ATCCtlrType.CTAF);
                        tmpList13.Add(ATCCtlrType.MULTICOM);
                        tmpList13.Add(ATCCtlrType.UNICOM);
                        return tmpList13.Contains(_Type);
                    }
                case ATCCtlrType.Information:
                case ATCCtlrType.Info_FIS:
                    // With InfoActsAsTower set, a Tower controller may also stand in for an
                    // information request.
                    if (InfoActsAsTower)
                    {
                        return new List<ATCCtlrType> { ATCCtlrType.Info_FIS, ATCCtlrType.Information, ATCCtlrType.Tower }.Contains(_Type);
                    }
                    else
                    {
                        return new List<ATCCtlrType> { ATCCtlrType.Info_FIS, ATCCtlrType.Information }.Contains(_Type);
                    }
                case ATCCtlrType.Center:
                    return new List<ATCCtlrType> { ATCCtlrType.Center, ATCCtlrType.RadarControl }.Contains(_Type);

                case ATCCtlrType.RadarControl:
                case ATCCtlrType.AirportRadarControl:
                    // RadarControl and AirportRadarControl accept each other; Center is not
                    // included here.
                    return new List<ATCCtlrType> { ATCCtlrType.AirportRadarControl, ATCCtlrType.RadarControl }.Contains(_Type);

                default:
                    // Every other request, ClearanceDelivery among them, needs the identical type.
                    return (_Type == ATCType);
            }
        }
        public string DisplayICAO
        {
            get
            {
                // Same value as IcaoCode, including the lazy airport load.
                return IcaoCode;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName();
            }
        }

        private string displayName()
        {
            // Center, RadarControl and RadarDirector use Name rather than an airport code and join
            // it to the short label from shortTypeNames with a dot.
            if (_Type == ATCCtlrType.Center || _Type == ATCCtlrType.RadarControl || _Type == ATCCtlrType.RadarDirector)
            {
                return Name + "." + this.shortTypeNames[(int)_Type];
            }
            else if (_Type == ATCCtlrType.FSS)
            {
                return Name + " FSS";
            }
            else if (_Type == ATCCtlrType.App_Dep)
            {
                // App_Dep reads as Approach here. The ICAO code is used even when it is empty,
                // which gives " Approach".
                return IcaoCode + " Approach";
            }
            else if (IcaoCode == null || IcaoCode.Length == 0 || IcaoCode == "") //eg a DEL ctrl will have no icao
            {
                // For the remaining types, an empty IcaoCode, as for a controller with no airport,
                // gives an empty label.
                return "";
            }
            else if (this.shortTypeNames[(int)_Type] == "UNKNOWN")
            {
                return "";
            }
            else
            {
                return IcaoCode + "." + this.shortTypeNames[(int)_Type];
            }
        }

        /// <summary>
        /// Return a string representation of the type of controller
        /// </summary>
        public string SpokenTypeName
        {
            get
            {
                // Computed on every read, not cached, because several cases depend on the current
                // flight plans and user aircraft.
                string toReturn = "";
                switch (_Type)
                {
                    // App_Dep is resolved by trying, in order, the ATC plan's departure, the GPS
                    // plan's departure, the ATC plan's destination and the GPS plan's destination.
                    // Each break leaves the switch at the first hit. Example: if the ATC plan
                    // departs from this airport and the GPS plan arrives at it, the result is
                    // "Departure".
                    case ATCCtlrType.App_Dep:
                        if (DataMgr.ATCFltPlan != null)
                        {
                            if (DataMgr.ATCFltPlan.DepartureAirport != null)
                            {
                                if (DataMgr.ATCFltPlan.DepartureAirport.IcaoCode == this.IcaoCode)
                                {
                                    toReturn = "Departure";
                                    break;
                                }
                            }
                        }
                        if (DataMgr.GPSFltPlan != null)
                        {
                            if (DataMgr.GPSFltPlan.DepartureAirport != null)
                            {
                                if (DataMgr.GPSFltPlan.DepartureAirport.IcaoCode == this.IcaoCode)
                                {
                                    toReturn = "Departure";
                                    break;
                                }
                            }
                        }
                        if (DataMgr.ATCFltPlan != null)
                        {
                            if (DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                if (DataMgr.ATCFltPlan.DestinationAirport.IcaoCode == this.IcaoCode)
                                {
                                    toReturn = "Approach";
                                    break;
                                }
                            }
                        }
                        if (DataMgr.GPSFltPlan != null)
                        {
                            if (DataMgr.GPSFltPlan.DestinationAirport != null)
                            {
                                if (DataMgr.GPSFltPlan.DestinationAirport.IcaoCode == this.IcaoCode)
                                {
                                    toReturn = "Approach";
                                    break;
                                }
                            }
                        }
                        // Reached when no loaded plan names this airport, or when no plan is
                        // loaded.
                        toReturn = "Departure/Approach";
                        break;
                    case ATCCtlrType.FSS:
                        toReturn = "Flight Service";
                        break;
                    case ATCCtlrType.CTAF:
                        toReturn = "CTAF";
                        break;
                    case ATCCtlrType.Ground:
                    case ATCCtlrType.Clr_Gnd:
                    case ATCCtlrType.Operations:
                        toReturn = "Ground";
                        break;
                    case ATCCtlrType.Tower:
                    case ATCCtlrType.Clr_Gnd_Twr:
                    case ATCCtlrType.Gnd_Twr:
                    case ATCCtlrType.Twr_Uni:
                    case ATCCtlrType.Clr_Twr:
                    case ATCCtlrType.Info_Twr:
                    case ATCCtlrType.Twr_FSS:
                        toReturn = "Tower";
                        break;
                    case ATCCtlrType.Twr_Apr:
                        // Twr_Apr: on the ground the tower role is spoken. In the air, beyond
                        // TowerRadiusNM plus one from the airport, the approach role is spoken.
                        // Example with a setting of 5: at 7 the result is Approach, and at 6 it is
                        // Tower. Airport must be non-null for the airborne check.
                        if (DataMgr.userAcft != null)
                        {
                            if (DataMgr.userAcft.OnGround)
                            {
                                toReturn = "Tower";
                            }
                            else if (DataMgr.userAcft.DistanceTo(this.Airport.Position, true) > AppSettings.TowerRadiusNM + 1)
                            {
                                toReturn = "Approach";
                            }
                            else
                            {
                                toReturn = "Tower";
                            }
                        }
                        else
                        {
                            // Without a user aircraft, both roles are named.
                            toReturn = "Tower/Approach";
                        }
                        break;
                    // Same ground and distance rule as Twr_Apr, choosing Departure instead of
                    // Approach.
                    case ATCCtlrType.Twr_Dep:
                        if (DataMgr.userAcft != null)
                        {
                            if (DataMgr.userAcft.OnGround)
                            {
                                toReturn = "Tower";
                            }
                            else if (DataMgr.userAcft.DistanceTo(this.Airport.Position, true) > AppSettings.TowerRadiusNM + 1)
                            {
                                toReturn = "Departure";
                            }
                            else
                            {
                                toReturn = "Tower";
                            }
                        }
                        else
                        {
                            toReturn = "Tower/Departure";
                        }
                        break;
                    case ATCCtlrType.ClearanceDelivery:
                    case ATCCtlrType.Clr_PreTaxi:
                    case ATCCtlrType.Remote_ClrDel:
                        toReturn = "Clearance Delivery";
                        break;
                    case ATCCtlrType.RadarControl:
                    case ATCCtlrType.AirportRadarControl:
                        toReturn = "Radar";
                        break;
                    case ATCCtlrType.RadarDirector:
                        toReturn = "Radar Director";
                        break;
                    case ATCCtlrType.ASOS:
                        toReturn = "Automated Weather Observing Service";
                        break;
                    case ATCCtlrType.ATIS:
                        toReturn = "Automated Terminal Information Service";
                        break;
                    case ATCCtlrType.AWOS:
                        toReturn = "Automated Weather Observation Service";
                        break;
                    case ATCCtlrType.Approach:
                        toReturn = "Approach";
                        break;
                    case ATCCtlrType.Departure:
                        toReturn = "Departure";
                        break;
                    case ATCCtlrType.Center:
                        // A Center is called "Radio" when ChatterRegion is "North" or when Name is
                        // "Reykjavik Radio" in any case. ChatterRegion is evaluated first, so
                        // DataMgr.userAcft must be set.
                        if (new[] { "North" }.Contains(ChatterRegion) || Name.Equals("Reykjavik Radio", StringComparison.OrdinalIgnoreCase))
                        {
                            toReturn = "Radio";
                        }
                        else
                        {
                            toReturn = "Center";
                        }
                        break;
                    default:
                        // Remaining types take their label from spokenTypeNames by the enum's
                        // integer value.
                        toReturn = spokenTypeNames[(int)_Type];
                        break;
                }
                return toReturn;
            }
        }
        /// <summary>
        /// Property returns the full user friendly name of this type of controller
        /// </summary>
        /// <value>A string representation of the type of this controller</value>
        /// <remarks></remarks>
        public string FullTypeName
        {
            get
            {
                // Unlike SpokenTypeName, RadarControl and RadarDirector come straight from
                // spokenTypeNames here, and a Center that is not "Radio" is named "Radar".
                if (this._Type == ATCCtlrType.RadarControl || this._Type == ATCCtlrType.RadarDirector)
                {
                    return spokenTypeNames[(int)this._Type];
                }
                else if (this._Type == ATCCtlrType.Center)
                {
                    if (new[] { "North" }.Contains(ChatterRegion) || Name.Equals("Reykjavik Radio", StringComparison.OrdinalIgnoreCase))
                    {
                        return "Radio";
                    }
                    else
                    {
                        return "Radar";
                    }
                }
                else if (this.IcaoCode == null || this.IcaoCode.Length == 0 || (int)this._Type >= spokenTypeNames.Count())
                {
                    // Other types need a non-empty IcaoCode and an index within spokenTypeNames;
                    // otherwise the name is empty.
                    return "";
                }
                else if (spokenTypeNames[(int)this._Type] == "UNKNOWN")
                {
                    return "";
                }
                else
                {
                    return spokenTypeNames[(int)this._Type];
                }
            }
        }
        /// <summary>
        /// Returns a string representation of the region of chatter on this controllers frequency based on the 
        /// position of user's aircraft.
        /// </summary>
        public string ChatterRegion
        {
            get
            {
                // Derives a region label from the first letter of the country code of the airport
                // that DataMgr.GetNearestAirport returns for the user aircraft, called with 200.
                // Example: a code starting with "K" gives "Americas", and "E" falls through to an
                // empty string. DataMgr.userAcft must be set, and the country code must be
                // non-empty, since First() throws on an empty string.
                if (DataMgr.userAcft.Position != null)
                {
                    if (!DataMgr.userAcft.Position.IsEmpty)
                    {
                        string Region = "";
                        //we need to know the position of the plane to know the region
                        Airport ap = DataMgr.GetNearestAirport(DataMgr.userAcft.Position, 200);

                        if (ap != null)
                        {
                            Region = ap.CountryCode.First().ToString();
                        }
                        else
                        {
                            // No airport returned gives an empty region.
                            return "";
                        }
                        if (new string[] {"K", "P" }.Contains(Region.Substring(0,1)))
                        {
                            return "Americas";
                        }
                        else if (new string[] { "R", "W" }.Contains(Region.Substring(0, 1)))
                        {
                            return "Asia/Oceania";
                        }
                        else if (new string[] { "F", "U"}.Contains(Region.Substring(0, 1)))
                        {
                            return "Soviet";
                        }
                        else if (new string[] {"C" }.Contains(Region.Substring(0, 1)))
                        {
                            return "Arctic";
                        }
                        else if (new string[] { "I", "G", "L", "T" }.Contains(Region.Substring(0, 1)))
                        {
                            return "Europe";
                        }
                        else if (new string[] { "A", "V", "Y", "B" }.Contains(Region.Substring(0, 1)))
                        {
                            return "South Asia";
                        }
                        else if (new string[] { "M", "S", "H" }.Contains(Region.Substring(0, 1)))
                        {
                            return "North";
                        }
                        else if (new string[] { "O" }.Contains(Region.Substring(0, 1)))
                        {
                            return "Middle East";
                        }
                        else if (new string[] { "D" }.Contains(Region.Substring(0, 1)))
                        {
                            return "Subsaharan Africa";
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
                // A null or empty aircraft position also gives an empty region.
                return ""; //no data
            }
        }

        public string TypeName
        {
            get
            {
                // The stored label is reused only while it equals TypeStr, the enum member's name;
                // any other stored value is recomputed on the next read.
                if (_typeName == null || _typeName != TypeStr)
                {
                    if (this._Type == ATCCtlrType.Center || this._Type == ATCCtlrType.RadarControl || this._Type == ATCCtlrType.RadarDirector)
                    {
                        // The Name test sits outside the Center condition, so a RadarControl or
                        // RadarDirector named "Reykjavik Radio" also gets "RDO".
                        if ((this._Type == ATCCtlrType.Center && new[] { "North" }.Contains(ChatterRegion)) || Name.Equals("Reykjavik Radio", StringComparison.OrdinalIgnoreCase))
                        {
                            _typeName = "RDO";
                        }
                        else
                        {
                            _typeName = shortTypeNames[(int)_Type];
                        }
                    }
                    else if (this._Type == ATCCtlrType.App_Dep)
                    {
                        // App_Dep: if neither flight plan has both a departure and a destination
                        // airport, both roles are named. Otherwise the label is "Departure" when
                        // this airport is the departure airport of either plan, and "Approach" in
                        // every other case, including an airport that neither plan uses.
                        if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.DepartureAirport == null || DataMgr.ATCFltPlan.DestinationAirport == null)
                        {
                            if (DataMgr.GPSFltPlan == null || DataMgr.GPSFltPlan.DepartureAirport == null || DataMgr.GPSFltPlan.DestinationAirport == null)
                            {
                                _typeName = "Departure/Approach";
                            }
                            else
                            {
                                if ((this.Airport != null && DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DepartureAirport.IcaoCode == this.Airport.IcaoCode) ||
                                    (this.Airport != null && DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirport.IcaoCode == this.Airport.IcaoCode))
                                {
                                    _typeName = "Departure";
                                }
                                else
                                {
                                    _typeName = "Approach";
                                }
                            }
                        }
                        else
                        {
                            if ((this.Airport != null && DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DepartureAirport.IcaoCode == this.Airport.IcaoCode) ||
                                    (this.Airport != null && DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirport.IcaoCode == this.Airport.IcaoCode))
                            {
                                _typeName = "Departure";
                            }
                            else
                            {
                                _typeName = "Approach";
                            }
                        }
                    }
                    else if (this._Type == ATCCtlrType.FSS)
                    {
                        _typeName = "Flight Service";
                    }
                    else
                    {
                        _typeName = shortTypeNames[(int)_Type];
                    }
                    // These final checks override the label chosen above: an empty IcaoCode or an
                    // "UNKNOWN" short label gives an empty string, even for App_Dep or FSS.
                    if (this.IcaoCode == null || this.IcaoCode.Length == 0 || this.IcaoCode == "") //eg a DEL ctrl will have no icao
                    {
                        _typeName = "";
                    }
                    else if (this.shortTypeNames[(int)_Type] == "UNKNOWN")
                    {
                        _typeName = "";
                    }
                }
                return _typeName;


            }
        }

        private string _typeName = null;

        public string TypeCode
        {
            get
            {
                // Three-letter role code computed on every read. Types with no case, such as ATIS,
                // FSS, Clr_Twr or AirportRadarControl, give an empty string.
                string toReturn = "";
                switch (_Type)
                {
                    case ATCCtlrType.ClearanceDelivery:
                    case ATCCtlrType.Clr_PreTaxi:
                    case ATCCtlrType.Remote_ClrDel:
                        toReturn = "DEL";
                        break;
                    case ATCCtlrType.Ground:
                    case ATCCtlrType.Clr_Gnd:
                    case ATCCtlrType.Operations:
                        toReturn = "GND";
                        break;
                    case ATCCtlrType.Tower:
                    case ATCCtlrType.Clr_Gnd_Twr:
                    case ATCCtlrType.Gnd_Twr:
                    case ATCCtlrType.Twr_Uni:
                    case ATCCtlrType.Info_Twr:
                    case ATCCtlrType.Twr_FSS:
                        toReturn = "TWR";
                        break;
                    case ATCCtlrType.App_Dep:
                        toReturn = "APR/DEP";
                        break;
                    case ATCCtlrType.Approach:
                    case ATCCtlrType.Twr_Apr:
                        toReturn = "APR";
                        break;
                    case ATCCtlrType.Departure:
                    case ATCCtlrType.Twr_Dep:
                        toReturn = "DEP";
                        break;
                    case ATCCtlrType.Center:
                        // Same "Radio" rule as SpokenTypeName, giving "RDO"; any other Center is
                        // "FIC".
                        if (_Type == ATCCtlrType.Center && (new[] { "North" }.Contains(ChatterRegion) || Name.Equals("Reykjavik Radio", StringComparison.OrdinalIgnoreCase)))
                        {
                            toReturn = "RDO";
                        }
                        else
                        {
                            toReturn = "FIC";
                        }
                        break;
                    case ATCCtlrType.MULTICOM:
                    case ATCCtlrType.UNICOM:
                    case ATCCtlrType.CTAF:
                        toReturn = "UNI";
                        break;
                    case ATCCtlrType.Information:
                    case ATCCtlrType.Info_FIS:
                        toReturn = "INF";
                        break;
                    case ATCCtlrType.RadarControl:
                        toReturn = "RCT";
                        break;
                    case ATCCtlrType.RadarDirector:
                        toReturn = "RDR";
                        break;
                }
                return toReturn;
            }
        }

        private string _ShortName = null;
        public string ShortName
        {
            get
            {
                // The airport code comes first, or up to five characters of the scrubbed Name when
                // there is no airport or the type is Center, followed by a dot and TypeName. The
                // result is kept once it is non-empty, so later changes to TypeName's inputs, such
                // as the flight plan for App_Dep, do not alter it.
                if (string.IsNullOrEmpty(_ShortName))
                {
                    if (Name != null)
                    {
                        System.Text.StringBuilder returnText = new System.Text.StringBuilder();
                        if (this.Airport != null && _Type != ATCCtlrType.Center)
                        {
                            returnText.Append(this.Airport.IcaoCode);
                        }
                        else if (!string.IsNullOrEmpty(Name))
                        {
                            returnText.Append(Helper.ScrubString(Name).Substring(0, Math.Min(5, Name.Length)));
                        }
                        returnText.Append("." + TypeName);
                        _ShortName = returnText.ToString();
                    }
                    else
                    {
                        // A null Name stores an empty string. The IsNullOrEmpty test treats that
                        // as not yet computed, so the build is tried again on each read.
                        _ShortName = "";
                    }
                }
                return _ShortName;
            }
        }

        private string _ShortFrequency = null;
        public string ShortFrequency
        {
            get
            {
                // Takes the first six characters of FrequencyStr and drops the last decimal:
                // "120.450" becomes "120.45" and "251.100" becomes "251.10".
                if (string.IsNullOrEmpty(_ShortFrequency))
                {
                    // A missing or zero frequency gives an empty string, which is recomputed on
                    // each read for the same reason as in ShortName.
                    if (Frequency == null || Frequency == (double)0 )
                    {
                        _ShortFrequency = "";
                    }
                    else
                    {
                        _ShortFrequency = FrequencyStr.Substring(0, 6);
                    }
                }
                return _ShortFrequency;
            }
        }

        private string _ShortNameAndFreq = null;
        public string ShortNameAndFreq
        {
            get
            {
                if (string.IsNullOrEmpty(_ShortNameAndFreq))
                {
                    // The name is padded to 15 characters so the frequencies line up in a list; a
                    // longer name is not cut.
                    _ShortNameAndFreq = ShortName.PadRight(15) + " - " + ShortFrequency;
                }
                return _ShortNameAndFreq;
            }
        }

        private string _ShortFreqAndName = null;
        public string ShortFreqAndName
        {
            get
            {
                if (string.IsNullOrEmpty(_ShortFreqAndName))
                {
                    // Frequency-first form of ShortNameAndFreq, without padding.
                    _ShortFreqAndName = ShortFrequency + " - " + ShortName;
                }
                return _ShortFreqAndName;
            }
        }

        /// <summary>
        /// Zero means not computed, so a zero Freq is checked again on each read.
        /// </summary>
        private int _freqInt = 0;
        public int FreqInt
        {
            get
            {
                // Computed once from Freq. Example: 120.455 gives 120455.
                if (_freqInt == 0 && Freq != 0)
                {
                    // Uses the normalised Freq, not the raw Frequency column, so the integer
                    // follows whatever Helper.ShortGA25kHzFreq returned.
                    _freqInt = (int)(Math.Round(Freq, 3) * 1000);
                }
                return _freqInt;
            }
        }

        /// <summary>
        /// Cache for the normalised frequency.
        /// </summary>
        private double _Freq = 0;
        /// <summary>
        /// Returns a double value pointer to the value of this objects Frequency
        /// </summary>
        public double Freq
        {
            get
            {
                if (Frequency == null)
                {
                    // Reading Freq writes 0 into a null Frequency column. After any read of Freq
                    // the column is 0 rather than null, and FrequencyStr no longer returns an
                    // empty string for it.
                    Frequency = 0;
                }
                // Recomputed when the cache is 0 or differs from the column. A value assigned
                // through the setter therefore lasts only while it equals Frequency.
                if (_Freq == 0 || _Freq != Convert.ToDouble(Frequency))
                {
                    if (Frequency == 0)
                    {
                        // A zero column returns 0 without touching the cache.
                        return 0;
                    }
                    double Val = Math.Round((double)Frequency, 3);
                    // The length of the rounded value's text decides the path. 120.45 prints as
                    // "120.45", six characters, and goes through Helper.ShortGA25kHzFreq. 122.8
                    // prints as "122.8" and 121 as "121", and both are kept as they are.
                    if (Val.ToString().Length >= 6)
                    {
                        _Freq = Helper.ShortGA25kHzFreq(Val);
                    }
                    else
                    {
                        _Freq = Val;
                    }
                }
                return _Freq;
            }
            set
            {
                _Freq = value;
            }
        }
        #region Spoken Frequency and Name
        public string SpokenFrequency
        {
            get
            {
                // Phonetic text from SpeechGenerator for the normalised Freq; SpokenFreq below
                // returns the same.
                return SpeechGenerator.GenerateFrequecyPhonetic(Freq);
            }
        }
        public string SpokenFreq
        {
            get
            {
                return SpeechGenerator.GenerateFrequecyPhonetic(Freq);
            }
        }

        private string FullNameValue = null;
        public string FullName
        {
            get
            {
                string BaseName = "";
                // Built once and kept while non-empty. The scrubbed Name, or the airport name when
                // that is empty, is cleaned by DataMgr.FixName before role words are stripped.
                if (string.IsNullOrEmpty(FullNameValue))
                {
                    System.Text.StringBuilder returnVal = new System.Text.StringBuilder();
                    //cleanup member name
                    BaseName = Helper.ScrubString(Name);
                    if (string.IsNullOrEmpty(BaseName))
                    {
                        if (Airport != null)
                        {
                            BaseName = Airport.Name;
                        }
                    }
                    BaseName = DataMgr.FixName(BaseName);
                    // Role words are stripped so that the type name appended below is not
                    // repeated. The replacements are case-insensitive and take whole words only ("Katc" keeps its "atc").
                    BaseName = BaseName.StripWords(new List<string> { "Ground", "Tower", "ATC", "CTAF", "Radar", "Center", "Centre", "Delivery / " });
                    returnVal.Append(BaseName);
                    // FullTypeName is upper-cased before the check; whole words are matched, in
                    // any case.
                    if (!BaseName.ContainsWord(new List<string> { FullTypeName.ToUpper(), "Departure", "APT", "ATC", "CTAF", "UNICOM", "MULTICOM", "FSS", "Info" }, true))
                    {
                        // The dotted FullTypeName is appended only when the base name does not
                        // already carry a role word, so a name that already says Departure or
                        // UNICOM does not get a second role.
                        returnVal.Append("." + FullTypeName);
                    }
                    FullNameValue = returnVal.ToString();
                }
                return FullNameValue;
            }
        }
        public string SpokenNameAndFreq
        {
            get
            {
                // A null SpokenName concatenates as an empty string, which gives just the dot and
                // the frequency.
                return SpokenName + "." + FrequencyStr;
            }
        }

        private string _spokenName = null;
        public string SpokenName
        {
            get
            {
                // Recomputed on every read; _spokenName only holds the latest result.
                try
                {
                    var spokenName = FullName.ReplaceIgnoreCase("General Aviation Arrivals", "");
                    spokenName = spokenName.ReplaceIgnoreCase("General Aviation Arrivals International", "");

                    // For names containing Centre, UNICOM or MULTICOM, and for every App_Dep
                    // controller, approach and departure words are removed and the spoken type is
                    // appended. For App_Dep that type depends on the flight plans.
                    if (spokenName.ContainsOneOf(new List<string> { "Centre", "UNICOM", "MULTICOM" }, true) || _Type == ATCCtlrType.App_Dep)
                    {
                        spokenName = spokenName.ReplaceIgnoreCase("Approach", "").ReplaceIgnoreCase("Departure", "").ReplaceIgnoreCase("Departure-Approach", "");
                        spokenName = spokenName + "." + SpokenTypeName;
                    }
                    if (_Type == ATCCtlrType.FSS)
                    {
                        // An FSS controller is spoken by its raw Name, which replaces everything
                        // built so far.
                        spokenName = Name;
                    }
                    _spokenName = DataMgr.FixName(spokenName);
                    // The spoken type is added only when the name is not just the type itself and
                    // contains none of the listed role words, so the role is not said twice.
                    if (!_spokenName.Equals(SpokenTypeName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!_spokenName.ToUpper().ContainsOneOf(new List<string> { "ASOS", "ATIS", "AWOS", "ARRIVAL", "DEPARTURE", "Tower", "Ground", "Approach", "Departure", "APT", "ATC", "CTAF", "UNICOM", "MULTICOM", "FSS", "Info" }, true))
                        {
                            _spokenName = _spokenName + "." + SpokenTypeName;
                        }
                    }
                    return _spokenName;
                }
                catch (Exception)
                {
                }
                // Reached only when an exception was thrown above; the caller receives null
                // instead of the exception.
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Backing field for IsDestinationController, written by its setter and by
        /// SetDestination_Departure.
        /// </summary>
        private bool _isArrivalController = false;
        /// <summary>
        /// Identifies if this controller is one that should be used for arrival control.
        /// </summary>
        public bool IsDestinationController
        {
            get
            {
                return _isArrivalController;
            }
            set
            {
                _isArrivalController = value;
            }
        }
        /// <summary>
        /// Sets IsDestinationController for ground and tower type controllers from the flight plan destination
        /// and the current flight state.
        /// </summary>
        public void SetDestination_Departure()
        {
            // Only ground-like and tower-like types are handled; for every other type the flag
            // keeps its previous value.
            switch (_Type)
            {
                case ATCCtlrType.Ground:
                case ATCCtlrType.Clr_Gnd:
                case ATCCtlrType.Gnd_Twr:
                case ATCCtlrType.Clr_Gnd_Twr:
                case ATCCtlrType.Operations:
                    // A ground controller at the ATC plan's destination is an arrival controller,
                    // and break leaves the switch so the flight-state test is skipped.
                    // this.Airport must be non-null once the plan has a destination.
                    if (DataMgr.ATCFltPlan != null)
                    {
                        if (DataMgr.ATCFltPlan.DestinationAirport != null)
                        {
                            if ((this.Airport.IcaoCode ?? "") == (DataMgr.ATCFltPlan.DestinationAirport.IcaoCode ?? ""))
                            {
                                _isArrivalController = true;
                                break;
                            }
                        }
                    }
                    // Otherwise only TaxiIn and LandingRoll make a ground controller an arrival
                    // controller.
                    if (DataMgr.FltStateMgr.State == FlightState.TaxiIn || DataMgr.FltStateMgr.State == FlightState.LandingRoll)
                    {
                        _isArrivalController = true;
                    }
                    else
                    {
                        _isArrivalController = false;
                    }
                    break;
                case ATCCtlrType.Tower:
                case ATCCtlrType.Twr_Uni:
                case ATCCtlrType.Twr_Apr:
                case ATCCtlrType.Twr_Dep:
                case ATCCtlrType.Twr_FSS:
                case ATCCtlrType.Clr_Twr:
                    if (DataMgr.ATCFltPlan != null)
                    {
                        if (DataMgr.ATCFltPlan.DestinationAirport != null)
                        {
                            if ((this.Airport.IcaoCode ?? "") == (DataMgr.ATCFltPlan.DestinationAirport.IcaoCode ?? ""))
                            {
                                _isArrivalController = true;
                                break;
                            }
                        }
                    }
                    // When this is not the destination, a tower controller counts as departure
                    // only in the listed states; any state not listed counts as arrival.
                    if (new[] { FlightState.Initialized,
                                FlightState.NumberOneForDeparture,
                                FlightState.AtDepartureRunway,
                                FlightState.AtTakeoffPoint,
                                FlightState.ClearedToLineUpAndWait
                                , FlightState.DepartureVFRFlightFollowing
                                , FlightState.FlightPlanDelivered
                                , FlightState.FlightPlanFiled
                                , FlightState.FlightPlanReadbackCorrect
                                , FlightState.TakeoffIFR
                                , FlightState.TakeoffVFR
                                , FlightState.TaxiOut
                                , FlightState.DepartureIFR
                                , FlightState.DepartureVFR }.Contains(DataMgr.FltStateMgr.State))
                    {
                        _isArrivalController = false;
                    }
                    else
                    {
                        _isArrivalController = true;
                    }
                    break;
            }
        }

        private Voice _voice = null;
        /// <summary>
        /// Voice assigned from outside; this class only stores it.
        /// </summary>
        public Voice Voice { get => _voice; set => _voice = value; }

        private bool? _isLocalFreq = null;
        public bool isLocalFreq
        {
            get
            {
                // Computed once from the current type. It is true when IsATIS, IsClrDel, IsGround,
                // IsTower or IsInfo holds, so a plain Approach, Departure or Center controller
                // gives false, while Twr_Apr gives true through IsTower.
                if (_isLocalFreq == null)
                {
                    if (IsATIS || IsClrDel || IsGround || IsTower || IsInfo)
                    {
                        _isLocalFreq = true;
                    }
                    else
                    {
                        _isLocalFreq = false;
                    }
                }
                return (bool)_isLocalFreq;
            }
        }
        #region *** database columns ***
        /// <summary>
        /// Identity key assigned by the database; Airspaces uses it to look up this controller's
        /// airspaces.
        /// </summary>
        [PrimaryKey, Identity]
        [Column()]
        public long Id { get; set; }

        /// <summary>
        /// Raw integer type code; read and write it through _Type or TypeStr.
        /// </summary>
        [NullableAttribute]
        [Column()]
        public Nullable<Int64> type { get; set; }

        /// <summary>
        /// Raw frequency value. Freq, FreqType and FrequencyStr all derive from it, and reading
        /// Freq can set it to 0.
        /// </summary>
        [NullableAttribute]
        [Column()]
        public double? Frequency { get; set; }

        [NullableAttribute]
        [Column()]
        public Nullable<Int64> FrequencyUnit { get; set; }

        /// <summary>
        /// Position treats a null or zero value here as no position.
        /// </summary>
        [NullableAttribute]
        [Column("Position_Latitude")]
        public Nullable<double> PositionLatitude { get; set; }

        [NullableAttribute]
        [Column("Position_Longitude")]
        public Nullable<double> PositionLongitude { get; set; }

        [NullableAttribute]
        [Column()]
        public Nullable<bool> UserModified { get; set; }

        /// <summary>
        /// Foreign key to the airport row; the Airport property loads through DataMgr by this
        /// value.
        /// </summary>
        [NullableAttribute]
        [Column("Airport_Id")]
        public Nullable<Int64> Airport_Id { get; set; }
        #endregion
        #region *** associations ***
        /// <summary>
        /// LINQ to DB association on Airport_Id. It is separate from the Airport property, which
        /// neither reads nor fills it.
        /// </summary>
        [Association(ThisKey = "Airport_Id", OtherKey = "Id", CanBeNull = true)]
        public Airport airport { get; set; }
        #endregion
    }
}
