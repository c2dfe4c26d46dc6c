/*
 * Holds one flight plan's settings, route and procedure choices, and keeps derived values such as
 * cruise altitude, route type and descent rate consistent as they are set. Several setters feed
 * each other: a new aircraft profile pushes its altitude, speed and rates into the plan, and a
 * ground speed change re-runs CalcSpeedsAndTracks. SerializeToMS stores procedures, runways and
 * airports by name or ICAO code. DeserializeFromMS restores the plan from that text and then
 * rebuilds the full and display routes. Clone makes an independent copy that keeps the same
 * CloneID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.DataModel;
using System.IO;
using System.Xml.Serialization;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #region Properties
        public bool CloningFlightPlan { get; set; } = false;
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public P2AEnums.FltPlanType Type { get; set; }
        /// <summary>
        /// Picks low or high altitude routing by comparing the cruise altitude with a boundary that
        /// depends on the departure airport. The boundary is 18000 ft when that airport's
        /// transition altitude is exactly 18000, and 24500 ft otherwise. With no departure airport
        /// the null check fails, so 24500 is used. Example: a cruise altitude of 20000 gives
        /// HighAlt when the transition altitude is 18000, but LowAlt when it is 5000.
        /// </summary>
        public P2AEnums.FltPlanRouteType RouteType
        {
            get
            {
                if (DepartureAirport?.TransitionAltitude == 18000)
                {
                    if (CruiseAltitude < 18000)
                        return P2AEnums.FltPlanRouteType.LowAlt;
                    else
                        return P2AEnums.FltPlanRouteType.HighAlt;
                }
                else
                {
                    if (CruiseAltitude < 24500)
                        return P2AEnums.FltPlanRouteType.LowAlt;
                    else
                        return P2AEnums.FltPlanRouteType.HighAlt;
                }
            }
        }
        public P2AEnums.FltPlanState State { get; set; }
        public int ClimbRate { get; set; }
        /// <summary>
        /// Values below 100 are taken as hundreds of feet per minute, so 15 is stored as 1500. A
        /// value of 100 or more is stored as given. Zero stays zero.
        /// </summary>
        public int DescentRate
        {
            get { return _DescentRate; }
            set
            {
                if (value < 100) _DescentRate = value * 100;
                else _DescentRate = value;
            }
        }
        public bool isVectoredApproach { get; set; }
        /// <summary>
        /// Only requires both airports to be set; the route and procedures are not checked.
        /// </summary>
        public bool isValid
        {
            get { return this.DepartureAirport != null && this.DestinationAirport != null; }
        }
        /// <summary>
        /// 1: The flightplan was orginally loaded from a source like Little NavMap and includes all routes
        /// 2: The Dep- Arr- and Approach Procedures had been added before the flight plan activation
        /// 3: Procedures, RwyExits and Responses were added when the user activates the flightplan
        /// </summary>
        public bool IsActivated
        {
            // Like IsDelivered and IsFiled, this is false whenever either airport is missing,
            // whatever State says.
            get { return this.DepartureAirport != null && this.DestinationAirport != null && State == P2AEnums.FltPlanState.Activated; }
        }
        /// <summary>
        /// False when no approach is selected.
        /// </summary>
        public bool IsApproachActivated { get { if (ActiveApproach != null) return ActiveApproach.IsActivated; else return false; } }
        public bool IsDelivered
        {
            get { return this.DepartureAirport != null && this.DestinationAirport != null && State == P2AEnums.FltPlanState.Delivered; }
        }
        public bool IsFiled
        {
            get { return this.DepartureAirport != null && this.DestinationAirport != null && State == P2AEnums.FltPlanState.Filed; }
        }
        /// <summary>
        /// The getter falls back to the first profile from AircraftProfileMgr the first time it is
        /// read while none is set, so serialization can read a profile name without setting one
        /// first.
        /// </summary>
        public AircraftProfile acftProfile
        {
            get
            {
                if (_acftProfile == null)
                    _acftProfile = AircraftProfileMgr.GetFirstProfile();
                return _acftProfile;
            }
            set
            {
                if (value != null)
                {
                    // Assigning the profile already in use does nothing, so its values are not
                    // pushed into the plan a second time.
                    if (!value.Equals(_acftProfile))
                    {
                        // When this setting is off, the new profile is not stored either, and the
                        // getter keeps returning the previous one.
                        if (AppSettings.ProfilePopulatesFltPlanValues == true)
                        {
                            _acftProfile = value;
                            // A filed plan keeps its cruise altitude, and so does a plan being
                            // cloned. Speed and climb and descent rates are still taken from the
                            // profile.
                            if (State != P2AEnums.FltPlanState.Filed)
                            {
                                if (!CloningFlightPlan)
                                    this.CruiseAltitude = _acftProfile.CruiseAltitude;     //do not set the cruise alt if already filed by ATC
                            }
                            this.PlanGS = _acftProfile.CruiseTAS;
                            this.ClimbRate = _acftProfile.ClimbRate;
                            this.DescentRate = _acftProfile.DescentRate;
                        }
                    }
                }
                else
                {
                    _acftProfile = null;
                    this.CruiseAltitude = 0;
                    this.PlanGS = 0;
                    this.ClimbRate = 0;
                    this.DescentRate = 0;
                }
            }
        }
        public int FirstClimbAltitude { get; set; }
        public int StepClimbIncrement { get; set; }
        public double PlanDist
        {
            get { return _PlanDist; }
            // Notifies on every assignment, even when the value is unchanged.
            set
            {
                _PlanDist = value;
                Data_NotifyPropertyChanged(value);
                NotifyPropertyChanged(nameof(PlanDist));
            }
        }
        public double TODDist
        {
            get { return _TODDist; }
            set
            {
                _TODDist = value;
                Data_NotifyPropertyChanged(value);
                NotifyPropertyChanged(nameof(TODDist));
            }
        }
        public int TODTargetAltitude => _TODTargetAltitude;
        public int PlanGS
        {
            get { return _PlanGS; }
            set
            {
                // The change check keeps CalcSpeedsAndTracks and the notifications from running on
                // repeated equal assignments. PlanETE is notified along with the speed because it
                // is refreshed when speed changes.
                if (value != _PlanGS)
                {
                    _PlanGS = value;
                    CalcSpeedsAndTracks();
                    Data_NotifyPropertyChanged(value);
                    Data_NotifyPropertyChanged(PlanETE, nameof(PlanETE));
                    Data_NotifyPropertyChanged(PlanGS);
                    NotifyPropertyChanged(nameof(PlanGS));
                }
            }
        }
        public TimeSpan PlanETE
        {
            get { return _PlanETE; }
            set
            {
                _PlanETE = value;
                Data_NotifyPropertyChanged(value);
                NotifyPropertyChanged(nameof(PlanETE));
            }
        }
        public int CruiseAltitude
        {
            get { return _CruiseAltitude; }
            set
            {
                // Values up to 600 are treated as flight levels: 350 becomes 35000. The equality
                // check that follows compares this scaled value with the stored one, before any
                // bearing adjustment.
                if (value <= 600) value *= 100;
                if (value != _CruiseAltitude)
                {
                    // Once both airports are known, the altitude may be adjusted to suit the route
                    // bearing, with VFR plans handled separately, unless the settings tell ATC to
                    // ignore bearing-based altitudes. The stored value can therefore differ from
                    // the value assigned.
                    if (!AppSettings.ATCIgnoresBearingBasedAltitudes &&
                            this.DepartureAirport != null && this.DestinationAirport != null)
                        _CruiseAltitude = Helper.CalculateBearingBasedAltitude(value, this.RouteBearing, Type == P2AEnums.FltPlanType.VFR, true);
                    else
                        _CruiseAltitude = value;
                    Data_NotifyPropertyChanged(_CruiseAltitude);
                    NotifyPropertyChanged(nameof(CruiseAltitude));
                }
            }
        }
        public Wpt TODDescendToWpt;
        public Wpt TODWaypoint;
        public string ValidityMessage { get { return _ValidityMessage; } set { _ValidityMessage = value; } }
        public Wpt LastSIDAltContstrainedWpt;
        public Wpt TOCWaypoint;

        public List<string> ImportErrorMsgs = new List<string>();
        private List<string> formatsToTest { get; set; } = new List<string>()
        {
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68185),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110924),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(649547),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(23051),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(651782),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(23065),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(23127),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(23072),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(23086),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(23093),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(679821),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(679828),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(7724),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(667066),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(667075),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(667084),
            A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(667093),
        };
        public List<Wpt> DisplayRoute = new List<Wpt>();    //Waypoints only, no runways!
        internal List<FPLeg> _DisplayLegs = new List<FPLeg>();
        public List<Wpt> FullRoute = new List<Wpt>(); //Waypoints only, no runways!
        public List<FPLeg> FullLegs = new List<FPLeg>();
        /// <summary>
        /// The raw user entered string from the UI
        /// </summary>
        private string _RouteStr { get; set; } = "";
        /// <summary>
        /// Unique ID of this flight plan to be shared by all its clones throughout the program flow.
        /// Is used to finally make sure only the latest activation is applied.
        /// </summary>
        public Guid CloneID = Guid.NewGuid();

        #endregion Properties

        private int _DescentRate;
        internal string _SourceText;
        private AircraftProfile _acftProfile;
        private double _PlanDist;
        private double _TODDist;
        private int _TODTargetAltitude;
        private int _PlanGS;
        private TimeSpan _PlanETE;
        private int _CruiseAltitude;
        private string _ValidityMessage;
        private int _TOCAltitude;
        private Wpt _ActiveWpt;
        private FPLeg _ActiveLeg;
        private Wpt _NextWpt;
        private double _DistToActiveWpt;
        private LegSequencer _LegSequencer;
        private int _ActiveLegIndex;
        private int _ActiveWptIndex;
        private List<Wpt> _SIDWpts;
        private List<Wpt> _EnrouteWpts;
        private List<Wpt> _STARWpts;
        private List<Wpt> _ApproachWpts;
        private List<Wpt> _MissedApproachWpts;
        private List<Wpt> _TransitionWpts;
        private bool _RouteBuilt;
        private Wpt _FirstEnrouteWpt;
        private Airport _DepartureAirport;
        private Runway _DepartureRwy;
        private SID _ActiveSID;
        private Wpt _SIDExitWpt;
        private int _SIDStartIndex;
        private int _SIDEndIndex;
        private int _STARStartIndex;
        private int _STAREndIndex;
        private GeoPoint _ApproachStartPosition;
        private bool _IsESPCalculated;
        private Wpt _STAREntryWpt;
        private Airport _DestinationAirport;
        private Runway _DestinationRwy;
        private STAR _ActiveSTAR;
        private Approach _ActiveApproach;

        // Parameters for ESP calculation                                                                                         
        internal int MainSectorDistNM = 1000;
        private string _NOTAMType = "";
        private Route _Route = new Route();
        private global::TerminalAreaEngine.ArrivalContext ctx;
        internal global::TerminalAreaEngine.ESPResult espRes;
        private bool _IsBackup;

        /// <summary>
        /// Drops the airports, the procedures, the route and the display lists along with the
        /// import errors. Cruise altitude, speeds, the aircraft profile and CloneID are left as
        /// they were.
        /// </summary>
        public void Clear()
        {
            ImportErrorMsgs.Clear();
            _DepartureAirport = null;
            _ActiveSID = null;
            this.Route.Clear();
            _ActiveSTAR = null;
            _ActiveApproach = null;
            _DestinationAirport = null;
            DisplayRoute.Clear();
            // Display legs are cleared through ClearDisplayLegs rather than directly on the list.
            ClearDisplayLegs();
            FullRoute.Clear();
        }

        /// <summary>
        /// Builds a SerializedFltPlan that stores procedures, runways and airports by name or ICAO
        /// code, so that RestoreFromXMLString can look them up again. It then writes that snapshot
        /// as XML into a new MemoryStream. On failure the error is logged and null is returned, so
        /// callers must check the result.
        /// </summary>
        public MemoryStream SerializeToMS()
        {
            SerializedFltPlan sfp = new SerializedFltPlan();
            // The departure runway name comes from the active SID when there is one. Otherwise it
            // is the airport's active departure runway for this plan type.
            if (ActiveSID != null)
            {
                sfp.SIDName = ActiveSID.Name;
                sfp.SIDRwyTransName = ActiveSID.ActiveRunwayName;
                sfp.SIDTransName = ActiveSID.ActiveTransitionName;
                sfp.DepRwyName = ActiveSID.ActiveRunway.Name;
            }
            else if (DepartureAirport != null)
                sfp.DepRwyName = DepartureAirport.ActiveDepartureRunway(Type).Name;

            if (ActiveSTAR != null)
            {
                sfp.STARName = ActiveSTAR.Name;
                sfp.STARRwyTransName = ActiveSTAR.ActiveRunwayName;
                sfp.STAREnrouteTransName = ActiveSTAR.ActiveTransitionName;
                sfp.DestRwyName = ActiveSTAR.ActiveRunway.Name;
            }
            else if (DestinationAirport != null)
            {
                // Without an IFR arrival runway no destination runway name is stored, and
                // DestRwyName keeps its default.
                if (DestinationAirport.IFRArrivalRunway != null)
                    sfp.DestRwyName = DestinationAirport.ActiveArrivalRunway(Type).Name;
            }

            if (ActiveApproach != null)
            {
                sfp.ApproachName = ActiveApproach.ApprName;
                sfp.ApproachTransName = ActiveApproach.ActiveTransitionName;
                sfp.ApproachStartPosition = ApproachStartPosition;
            }

            if (DepartureAirport != null)
            {
                sfp.DepICAO = DepartureAirport.IcaoCode;
                if (DepartureAirport.UserSelectedDepRwy != null)
                    sfp.UserSelDepRwyName = DepartureAirport.UserSelectedDepRwy.Name;
                else
                    sfp.UserSelDepRwyName = string.Empty;
            }

            if (DestinationAirport != null)
            {
                sfp.DestICAO = DestinationAirport.IcaoCode;
                if (DestinationAirport.UserSelectedArrRwy != null)
                    sfp.UserSelArrRwyName = DestinationAirport.UserSelectedArrRwy.Name;
                else
                    sfp.UserSelArrRwyName = string.Empty;
            }

            // Plan values are written through their getters, so the cruise altitude saved is the
            // stored value, after any flight-level scaling or bearing adjustment.
            sfp.CruiseAlt = CruiseAltitude;
            sfp.AcftProfileName = acftProfile.Name;
            sfp.TODDist = TODDist;
            sfp.PlanGS = PlanGS;
            sfp.PlanDist = PlanDist;
            sfp.Name = Name;
            sfp.Identifier = Identifier;
            sfp.Description = Description;
            sfp.Type = Type;
            sfp.RouteWpts = this.Route.Wpts.ToList();
            // The list is a copy of Route.Wpts, so RemoveAll here strips the excluded waypoints
            // only from the saved copy, not from this plan's own route.
            sfp.RouteWpts.RemoveAll(ExcludeFromSerialization);

            try
            {
                MemoryStream ms = new MemoryStream();
                StreamWriter writer = new StreamWriter(ms);
                XmlSerializer serializer = new XmlSerializer(typeof(SerializedFltPlan));
                serializer.Serialize(writer, sfp);
                return ms;
            }
            catch (Exception e)
            {
                log.Error(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(665879) + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// The stream is rewound first because a stream just written by SerializeToMS is left at
        /// its end. Restoring only sets the plan's data, so the full and display routes are rebuilt
        /// straight afterwards. Any exception is logged and reported as false, and the plan may
        /// then be only partly restored.
        /// </summary>
        public bool DeserializeFromMS(MemoryStream MS)
        {
            try
            {
                MS.Position = 0;
                StreamReader reader = new StreamReader(MS);
                RestoreFromXMLString(reader.ReadToEnd(), false);
                BuildFullAndDisplayRoutes(false);
                return true;
            }
            catch (Exception e)
            {
                log.Error(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(665948) + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Builds a separate FltPlan that shares the CloneID. Procedures and waypoints are cloned
        /// and their references looked up again, and the legs and sequencer are rebuilt against the
        /// copy's own lists.
        /// </summary>
        public FltPlan Clone()
        {
            FltPlan clone = new FltPlan();
            clone.ClimbRate = ClimbRate;
            clone.CloneID = CloneID;
            clone.DepartureRwy = DepartureRwy;
            clone.DepartureAirportICAO = DepartureAirportICAO;
            clone.DestinationAirportICAO = DestinationAirportICAO;
            clone.Description = Description;
            clone.FirstClimbAltitude = FirstClimbAltitude;
            clone.Identifier = Identifier;
            clone.Name = Name;
            clone.PlanDist = PlanDist;
            clone.PlanETE = PlanETE;
            clone.PlanGS = PlanGS;
            clone.State = State;
            clone.StepClimbIncrement = StepClimbIncrement;
            clone.Type = Type;
            clone.isVectoredApproach = isVectoredApproach;
            // Setting the profile can push its cruise altitude, speed and rates into the clone.
            // The lines that follow copy cruise altitude, speed and descent rate from this plan
            // again, so the clone keeps this plan's values for those.
            clone.acftProfile = acftProfile;
            clone.CruiseAltitude = CruiseAltitude;
            clone.PlanGS = PlanGS;
            clone.DescentRate = DescentRate;
            // The airports are fetched from DataMgr by ICAO code and written to the backing
            // fields, which skips any logic in the public setters.
            clone._DepartureAirport = DataMgr.GetAirport(DepartureAirportICAO);
            clone._DestinationAirport = DataMgr.GetAirport(DestinationAirportICAO);
            clone._ActiveSID = ActiveSID?.Clone();
            clone._ActiveSTAR = ActiveSTAR?.Clone();
            clone._ActiveApproach = ActiveApproach?.Clone();

            // The cloned SID's runway and segments are looked up again by name and id, so they
            // come from the clone's airport and from DataMgr. Only ids above zero are looked up,
            // so unset ids leave the existing references alone. A runway name here needs the
            // departure airport to have resolved, because it is read without a null check.
            if (clone.ActiveSID != null)
            {
                if (!string.IsNullOrEmpty(clone.ActiveSID.ActiveRunwayName))
                    clone.ActiveSID.ActiveRunway = clone.DepartureAirport.GetRunway(clone.ActiveSID.ActiveRunwayName);
                if (clone.ActiveSID.ActiveTransitionSegId > 0)
                    clone.ActiveSID.ActiveTransition = DataMgr.GetSIDSegment(clone.ActiveSID.ActiveTransitionSegId);
                if (clone.ActiveSID.CommonSegId > 0)
                    clone.ActiveSID.CommonRouteSeg = DataMgr.GetSIDSegment(clone.ActiveSID.CommonSegId);
                if (clone.ActiveSID.RunwayTransitionSegId > 0)
                    clone.ActiveSID.ActiveRunwayTransition = DataMgr.GetSIDSegment(clone.ActiveSID.RunwayTransitionSegId);
            }

            // Same lookup as for the SID. Here the destination airport is read with a null check,
            // so a missing airport leaves the STAR's runway null.
            if (clone.ActiveSTAR != null)
            {
                if (!string.IsNullOrEmpty(clone.ActiveSTAR.ActiveRunwayName))
                    clone.ActiveSTAR.ActiveRunway = clone.DestinationAirport?.GetRunway(clone.ActiveSTAR.ActiveRunwayName);
                if (clone.ActiveSTAR.ActiveTransitionSegId > 0)
                    clone.ActiveSTAR.ActiveTransition = DataMgr.GetSTARSegment(clone.ActiveSTAR.ActiveTransitionSegId);
                if (clone.ActiveSTAR.CommonSegId > 0)
                    clone.ActiveSTAR.CommonRouteSeg = DataMgr.GetSTARSegment(clone.ActiveSTAR.CommonSegId);
                if (clone.ActiveSTAR.RunwayTransitionSegId > 0)
                    clone.ActiveSTAR.ActiveRunwayTransition = DataMgr.GetSTARSegment(clone.ActiveSTAR.RunwayTransitionSegId);
            }

            if (clone.ActiveApproach != null)
            {
                if (!string.IsNullOrEmpty(clone.ActiveApproach.RunwayName))
                    clone.ActiveApproach._Runway = clone.DestinationAirport?.GetRunway(clone.ActiveApproach.RunwayName);
            }

            // Each waypoint is cloned, so changes to the copy's route do not reach this plan's
            // waypoints.
            clone.Route = new Route();
            foreach (Wpt wpt in this.Route.Wpts)
                clone.Route.Wpts.Add(wpt.Clone());

            clone.DisplayRoute = new List<Wpt>(DisplayRoute.Count);
            foreach (Wpt wpt in DisplayRoute)
                clone.DisplayRoute.Add(wpt.Clone());

            clone.FullRoute = new List<Wpt>(FullRoute.Count);
            foreach (Wpt wpt in FullRoute)
                clone.FullRoute.Add(wpt.Clone());

            // Legs are rebuilt from the cloned routes before the sequencer is copied, because the
            // sequencer is cloned against the new DisplayLegs. Doing it in the other order would
            // bind the sequencer to legs that are about to be replaced.
            clone.BuildFullAndDisplayRoutes(false);
            clone._LegSequencer = this.LegSequencer?.Clone(clone.DisplayLegs);
            return clone;
        }
    }
}
