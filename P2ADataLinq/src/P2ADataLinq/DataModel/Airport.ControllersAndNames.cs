/*
 * Works out this airport's radio controllers, spoken and displayed names, and map data from shared
 * state. Most controller lists start from Controllers and need a current aircraft profile. They
 * keep COM1-typed controllers only when that profile's coms type is COM1, and several fall back to
 * looser filters or other controller types when the first pass finds nothing. InitRunways and
 * InitCtlrs overlay user-defined runway and controller data. SpokenName builds and caches the name
 * read aloud, which StrippedSpokenName then reuses, while airspace routes, terrain status and the
 * nearest center controller are cached in fields on first use.
 */
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        #region Public Variables

        /// <summary>
        /// Multicom controllers that pass the COM filter. The list is rebuilt on every read, and
        /// callers that index it should check Count first.
        /// </summary>
        public List<ATCController> MulticomControllers
        {
            get
            {
                // With no controller data or no active aircraft profile there is nothing to filter
                // against, so an empty list is returned instead of null.
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;

                // The COM clause keeps any controller whose ComType is not COM1. It keeps a COM1
                // controller only when the profile's coms type is also COM1, so a non-COM1 profile
                // never sees COM1-only stations.
                return Controllers.Where(c => c._Type == ATCCtlrType.Multicom && ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)).ToList();
            }
        }

        public double MulticomFrequency
        {
            get
            {
                // MulticomControllers is evaluated twice here, once for the count and once for the
                // element, each time running the full filter.
                if (MulticomControllers.Count > 0)
                {
                    return (double)MulticomControllers[0].Frequency;
                }

                // Zero stands for "no multicom frequency" and is not a real frequency.
                return 0;
            }
        }

        public ATCController NearestCenterController
        {
            get
            {
                // The lookup runs only while the cached field is null. If GetCenterController
                // returns null, it is tried again on each read.
                if (_nearestCenterController == null)
                {
                    _nearestCenterController = DataMgr.GetCenterController(Position);
                }
                return _nearestCenterController;
            }
        }

        public List<ATCController> TowerControllers
        {
            get
            {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;

                // First choice is Tower or Multicom controllers that pass the COM filter. Later
                // steps drop that filter and widen the accepted types.
                var ctlrs = Controllers.Where(c => (c._Type == ATCCtlrType.Tower || c._Type == ATCCtlrType.Multicom) &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)).ToList();

                if (ctlrs.Count > 0) { return ctlrs; }

                // Second pass takes Tower or FSSAndTower controllers regardless of COM type.
                ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.Tower || c._Type == ATCCtlrType.FSSAndTower).ToList();

                if (ctlrs.Count > 0) { return ctlrs; }

                // If InfoActsAsTower is off, ctlrs stays the empty list from the previous step,
                // and the count check below falls through.
                if (AppSettings.InfoActsAsTower)
                {
                    ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.Info_Twr).ToList();
                }

                if (ctlrs.Count > 0) { return ctlrs; }

                // Last resort is plain FSS controllers, and only when FSSActsAsTower is set.
                if (AppSettings.FSSActsAsTower)
                {
                    ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.FSS).ToList();
                }

                if (ctlrs.Count > 0) { return ctlrs; }

                return new List<ATCController>();
            }
        }

        public List<ATCController> ApproachControllers
        {
            get
            {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;

                // Departure controllers are tried first, under the COM filter.
                var ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.Departure &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)).ToList();

                if (ctlrs.Count == 0)
                {
                    // Once grouped, the middle clause is covered by the last one. This fallback
                    // therefore takes every Departure or Approach controller, whatever its COM
                    // type.
                    ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.Departure ||
                                   (c._Type == ATCCtlrType.Approach &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)) || c._Type == ATCCtlrType.Approach).ToList();
                }

                return ctlrs;
            }
        }

        public List<ATCController> RadarDirectors
        {
            get
            {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;

                // Only the Radar type is matched; combined radar types are handled by
                // RadarControllers.
                return Controllers.Where(c => c._Type == ATCCtlrType.Radar &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)).ToList();
            }
        }

        public List<ATCController> RadarControllers
        {
            get
            {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;

                // Matches the combined RadarAndApproach and RadarAndDeparture types, under the
                // same COM filter as the other lists.
                return Controllers.Where(c => ((c._Type == ATCCtlrType.RadarAndApproach || c._Type == ATCCtlrType.RadarAndDeparture) &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1))).ToList();
            }
        }

        public List<ATCController> DepartureControllers
        {
            get
            {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;

                return Controllers.Where(c => c._Type == ATCCtlrType.Departure &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)).ToList();
            }
        }

        public double DepartureFreq
        {
            get
            {
                // The first departure controller wins. Failing that, the first entry of
                // ApproachControllers is used, which can itself be a departure or approach
                // controller. Zero means neither list had an entry.
                if (DepartureControllers.Count > 0)
                {
                    return DepartureControllers[0].Freq;
                }
                else if (ApproachControllers.Count > 0)
                {
                    return ApproachControllers[0].Freq;
                }

                return 0;
            }
        }

        public List<ATCController> GroundControllers
        {
            get
            {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;

                // Ground controllers under the COM filter come first. If none pass, all Ground
                // controllers are taken so a ground station is not lost to the COM setting.
                var ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.Ground &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)).ToList();

                if (ctlrs.Count == 0)
                {
                    ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.Ground).ToList();
                }

                return ctlrs;
            }
        }

        public ATCController GroundCtlrEquivalent
        {
            get
            {
                // With no ground controller, the first tower-equivalent (see TowerControllers)
                // acts as ground. Null is returned only when both lists are empty.
                if (GroundControllers.Count > 0) { return GroundControllers[0]; }

                if (TowerControllers.Count > 0) { return TowerControllers[0]; }

                return null;
            }
        }

        public List<ATCController> ClearanceDeliveryControllers
        {
            get
            {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null)
                {
                    return new List<ATCController>();
                }
                var type = AircraftProfileMgr.CurrentAcftProfile.ComsType;
                // Combined controllers count as clearance delivery here, and the same unfiltered
                // fallback as GroundControllers follows.
                var ctlrs = Controllers.Where(c => (c._Type == ATCCtlrType.ClearanceDelivery || c._Type == ATCCtlrType.Combined) &&
                    ((type == COMS_TYPE.COM1 && c.ComType == ComType.COM1) || c.ComType != ComType.COM1)).ToList();

                if (ctlrs.Count == 0)
                {
                    ctlrs = Controllers.Where(c => c._Type == ATCCtlrType.ClearanceDelivery ||
                                           c._Type == ATCCtlrType.Combined).ToList();
                }
                return ctlrs;
            }
        }

        public List<string> CommFrequencies
        {
            get
            {
                // Unlike the other lists, this needs no aircraft profile and applies no COM
                // filter, so it lists every controller.
                if (Controllers == null)
                {
                    return new List<string>();
                }

                var freqs = new List<string>();

                foreach (var ctlr in Controllers)
                {
                    // Each entry reads "Name - Frequency", using the default ToString of
                    // Frequency.
                    freqs.Add(ctlr.Name + " - " + ctlr.Frequency.ToString());
                }
                return freqs;
            }
        }

        #endregion

        #region Public Methods

        public void InitRunways()
        {
            // User runways are re-read before the overlay so that edits made since the last call
            // are applied.
            DataMgr.ReadUserRunways();

            foreach (var userRunway in DataMgr.UserDefinedRunways.Where(r => r.AirportIcao == IcaoCode).ToList())
            {
                // Runways are matched by airport ICAO and runway name. A user runway with no match
                // is ignored, and if several runways match, only the first is updated.
                var rwy = AllRunways.Where(r => r.AirportIcao == userRunway.AirportIcao && r.Name == userRunway.Name).FirstOrDefault();
                if (rwy != null)
                {
                    // Ten fields are copied over the stored runway, so user values replace the
                    // database ones rather than being merged with them.
                    rwy.PatternAltitude = userRunway.PatternAltitude;
                    rwy.PatternDir = userRunway.PatternDir;
                    rwy.PreferredNoWind = userRunway.PreferredNoWind;
                    rwy.Takeoff = userRunway.Takeoff;
                    rwy.Landing = userRunway.Landing;
                    rwy.Elevation = userRunway.Elevation;
                    // The user record's surfaceType is cast to P2AEnums.surfaceType, which relies
                    // on the two enumerations sharing underlying values.
                    rwy.RwySurfaceType = (P2AEnums.surfaceType)userRunway.surfaceType;
                    rwy.Heading = userRunway.Heading;
                    rwy.PositionLatitude = userRunway.PositionLatitude;
                    rwy.PositionLongitude = userRunway.PositionLongitude;
                }
            }
        }

        public void InitCtlrs()
        {
            var userCtlrs = DataMgr.GetUserControllersForAirport(IcaoCode);

            // User-defined controllers take priority over the airport's database controllers, and
            // Distinct drops repeated entries.
            if (userCtlrs.Count() > 0)
            {
                _initCtlrsControllers = userCtlrs.Distinct().ToList();
            }
            else
            {
                _initCtlrsControllers = DataMgr.GetAirportControllers(IcaoCode).ToList();
            }

            // The branch is chosen by the count in Controllers. With more than one entry, ATCMgr
            // resolves controllers that share a frequency.
            if (Controllers.Count() > 1)
            {
                _initCtlrsControllers = ATCMgr.ResolveDuplicateControllerFreqs(_initCtlrsControllers);
            }
            else if (Controllers.Count() == 1)
            {
                // A lone Information controller is retyped Info_Twr. TowerControllers can then
                // pick it up when InfoActsAsTower is set.
                if (Controllers.First()._Type == ATCCtlrType.Information)
                {
                    Controllers.First()._Type = ATCCtlrType.Info_Twr;
                }
            }
        }

        public string SpokenAltimeter
        {
            get
            {
                // US units read inches from CurrentAltimeter, and all other units read CurrentQNH.
                // The prefix word changes to match.
                if (AppSettings.UnitsOfMeasure == InternationalUnitValue.US)
                {
                    return "Altimeter " + SpeechGenerator.GenerateAltimeterPhonetic(CurrentAltimeter);
                }

                return "QNH " + SpeechGenerator.GenerateAltimeterPhonetic(CurrentQNH);
            }
        }

        public string DisplayAltimeter
        {
            get
            {
                if (AppSettings.UnitsOfMeasure == InternationalUnitValue.US)
                {
                    return "Altimeter " + CurrentAltimeter.ToString();
                }

                return "QNH " + CurrentQNH.ToString();
            }
        }

        public string SpokenName
        {
            get
            {
                try
                {
                    // The cached name is reused unless it contains a comma. A name with a comma is
                    // rebuilt on every read.
                    if (_spokenName != null && !_spokenName.Contains(","))
                    {
                        return _spokenName;
                    }

                    // Hyphens and opening parentheses become spaces before the name is tidied by
                    // FixName.
                    var nameArray = StringExtensions.Replace(Name.Replace("-", " "), "(", " ", StringComparison.OrdinalIgnoreCase).ToCharArray();

                    var sb = new StringBuilder();
                    sb.Append(nameArray.ToArray());
                    var name = sb.ToString();

                    name = DataMgr.FixName(name);

                    var pieces = name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // A name of several words, or one word longer than three letters, is read
                    // word by word. For example, "San Diego" gives "San Diego". An empty name makes
                    // pieces[0] throw, and the catch below turns that into null.
                    if (pieces.Count() > 1 || pieces[0].Length > 3)
                    {
                        var lst = pieces.ToList();
                        name = string.Join(" ", lst);
                    }

                    if (name.Contains("("))
                    {
                        // Anything from the first "(" onward is cut off.
                        name = name.Substring(0, name.IndexOf("("));
                    }

                    name = DataMgr.FixName(name);

                    if (name.Contains("International"))
                    {
                        // The replacement text starts with a space, so "X International" becomes
                        // "X  Intl" with two spaces between the words.
                        name = name.Replace("International", " Intl");
                    }
                    // The leading space lets the word check below look at the name from its first
                    // word. Trim removes the space afterwards.
                    _spokenName = " " + name;

                    // " Airport" is appended unless one of the listed facility words is found in
                    // the lowercased name. For example, if FixName yields "Palomar", the result is
                    // "Palomar Airport".
                    if (!StringExtensions.ContainsWord(_spokenName.ToLower(), new List<string>() { "ar", "heli", "seaplane", "glideport", "ultralight", "balloonport", "gliderport", "stolport" }, true))
                    {
                        _spokenName += " Airport";
                    }

                    _spokenName = _spokenName.Trim();

                    return _spokenName;
                }
                catch (Exception)
                {
                }

                // Any exception during the build gives null. _spokenName keeps whatever value it
                // had before the failure.
                return null;
            }
        }

        public string StrippedSpokenName
        {
            get
            {
                // Only the cached _spokenName is read, so this stays empty until SpokenName has
                // been read successfully at least once.
                if (!String.IsNullOrEmpty(_spokenName))
                {
                    // The suffix and facility words are stripped, leaving the bare place name.
                    return StringExtensions.StripWords(_spokenName, new List<string>() { "Airport", "ar", "heli", "seaplane", "glideport", "ultralight", "balloonport", "gliderport", "stolport" }).Trim();
                }

                return String.Empty;
            }
        }

        public string SpokenIcaoCode
        {
            get { return SpeechGenerator.GeneratePhonetic(IcaoCode); }
        }

        public List<GMapRoute> AirspaceRoutes
        {
            get
            {
                // The list is built once. Even an empty result is kept and never rebuilt, so
                // airspaces added later will not appear.
                if (_airspaceRoutes == null)
                {
                    _airspaceRoutes = new List<GMapRoute>();

                    if (Airspaces != null && Airspaces.Count() > 0)
                    {
                        for (int i = 0; i < Airspaces.Count(); i++)
                        {
                            var route = GetAirspaceRoute(Airspaces[i]);
                            // A route needs at least two points to draw a line, so routes with one
                            // point are skipped.
                            if (route != null && route.Points.Count > 1)
                            {
                                _airspaceRoutes.Add(route);
                            }
                        }
                    }
                }

                return _airspaceRoutes;
            }
        }

        public bool IsMountainous
        {
            get
            {
                if (!_isMountainous.HasValue)
                {
                    // The result of the terrain check is stored in the nullable field, so it runs
                    // at most once per airport object.
                    _isMountainous = P2ADataLinq.Data.Geo.LocationIsMountainous(Position, 30, 2000);

                }

                return _isMountainous.Value;
            }
        }

        public List<Approach> PrecisionApproaches()
        {
            // Approaches are grouped by TypeName. The output then follows the order of
            // DataMgr.PrecisionApproachTypes, keeping the original order within each type.
            var groups = Approaches.GroupBy(a => a.TypeName);
            var approaches = new List<Approach>();

            foreach (var type in DataMgr.PrecisionApproachTypes)
            {
                // For example, with types [X, Y] and approaches Y1, X1, X2, the result is X1, X2,
                // Y1. Types not in the list are left out, and a type listed twice adds its
                // approaches twice.
                approaches.AddRange(from g in groups
                                    from a in g
                                    where g.Key == type
                                    select a);
            }

            return approaches;
        }

        #endregion

        #region Private Methods

        private GMapRoute GetAirspaceRoute(Airspace airspace)
        {
            // Null is returned when there is no airspace or it has no bounding points.
            // AirspaceRoutes skips the null.
            if (airspace == null || airspace.BoundingPoints == null || airspace.BoundingPoints.Count == 0)
            {
                return null;
            }

            // The route is drawn from DisplayBoundary, not from the BoundingPoints that were
            // checked above.
            return new GMapRoute(airspace.DisplayBoundary);
        }

        #endregion

    }
}
