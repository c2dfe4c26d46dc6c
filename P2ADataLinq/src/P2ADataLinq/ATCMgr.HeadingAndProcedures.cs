/*
 * Works out the ATC-assigned altitude and keeps the assigned heading, planned and assigned
 * procedures, and runway as static state shared by the whole manager. SetAssignedAltitude reads
 * the flight state and the ATC flight plan and writes its choice to NewAssignedAltitude. The
 * assigned approach, STAR and SID setters act only on a real change: they store the value, raise a
 * display-update event and log the new name. SetRunway resolves AssignedRunway for an airport from
 * the ATC flight plan, falling back to the GPS flight plan.
 */
using System;
using System.Linq;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class ATCMgr : NotifyPropertyChangedBase
    {
        //	***********************************************************************
        //	PUBLIC METHODS
        //	***********************************************************************
        #region Public Methods
        public static void SetAssignedAltitude()
        {
            // Arrival phases (IFR or VFR vectored arrival, cleared for approach) are handled here
            // in full, and this branch always returns. The en-route logic below is never reached
            // in these phases.
            if (new[] { FlightState.IFRVectoredArrival, FlightState.ClearedForApproach, FlightState.VFRVectoredArrival }.Contains(DataMgr.FltStateMgr.State))
            {
                if (AssignedApproach != null)
                {
                    if (DataMgr.ATCFltPlan.NextWpt != null)
                    {
                        // Until the aircraft is heading for the approach's final base waypoint, it
                        // is held at that waypoint's target altitude. Once it is heading for the
                        // final one, control falls through to the pattern altitude at the
                        // destination.
                        if (DataMgr.ATCFltPlan.NextWpt != AssignedApproach.BaseWpts.Last())
                        {
                            NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                            return;
                        }
                    }
                }
                //Get Dest
                Airport arr;
                if (DataMgr.ATCFltPlan != null)
                {
                    arr = DataMgr.ATCFltPlan.DestinationAirport;
                    if (DataMgr.ATCFltPlan.Type == P2ADataLinq.P2AEnums.FltPlanType.IFR)
                    {
                        // Pattern altitude is field elevation plus the pattern height, rounded to
                        // the nearest hundred. For example, 2249 becomes 22.49, rounds to 22, and
                        // gives 2200. Math.Round uses banker's rounding by default, so 2250 also
                        // gives 2200.
                        NewAssignedAltitude = (int)System.Math.Round(((Conversions.ToSingle((arr.Elevation + IFRPatternAGL)) / 100.0)), 0) * 100;
                    }
                    else
                    {
                        NewAssignedAltitude = (int)System.Math.Round(((Conversions.ToSingle((arr.Elevation + VFRPatternAGL)) / 100.0)), 0) * 100;
                    }
                }
                else
                {
                    // With no ATC flight plan there is no destination to use, so the nearest
                    // airport to the aircraft is used instead. VFR pattern height is always
                    // applied in that case.
                    arr = DataMgr.GetNearestAirport(DataMgr.userAcft.Position, 50);
                    NewAssignedAltitude = (int)System.Math.Round(((Conversions.ToSingle((arr.Elevation + VFRPatternAGL)) / 100.0)), 0) * 100;
                }

                return;
            }
            // Outside the arrival phases, the altitude changes only while a flight plan with a
            // next waypoint exists.
            if (DataMgr.ATCFltPlan != null)
            {
                if (DataMgr.ATCFltPlan.NextWpt != null)
                {
                    // Applies only before top of descent, or when no top-of-descent distance is
                    // set (0). Beyond that point this block leaves NewAssignedAltitude unchanged.
                    if ((DataMgr.ATCFltPlan.TODDist == 0) || (DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position) > DataMgr.ATCFltPlan.TODDist))
                    {
                        // The order of preference is: the waypoint's own target altitude (unless
                        // the waypoint is an airport), then the plan's cruise altitude, then the
                        // higher of the waypoint's minimum safe and target altitudes.
                        if ((DataMgr.ATCFltPlan.NextWpt.TargetAltitude > 0) && (DataMgr.ATCFltPlan.NextWpt.Type != WptType.Airport))
                        {
                            NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                        }
                        else if (DataMgr.ATCFltPlan.CruiseAltitude > 0)
                        {
                            NewAssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                        }
                        else
                        {
                            if (DataMgr.ATCFltPlan.NextWpt != null)
                            {
                                NewAssignedAltitude = System.Math.Max(DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude,
                                                                      DataMgr.ATCFltPlan.NextWpt.TargetAltitude);
                            }
                            else
                            {
                                // Terrain fallback: the highest elevation between the aircraft and
                                // the destination, plus the minimum en-route height above ground.
                                NewAssignedAltitude = Geo.GetMaxElevation(
                                                        DataMgr.userAcft.Position, 
                                                        DataMgr.ATCFltPlan.DestinationAirport.Position, 
                                                        1, 
                                                        100, 
                                                        1) + MinEnrouteAGL;
                            }
                        }
                    }
                }
            }

            // If nothing has been assigned yet and a next waypoint exists, the altitude is seeded
            // from it, whatever the phase branch above decided.
            if ((AssignedAltitude == 0) && (DataMgr.ATCFltPlan?.NextWpt != null))
            {
                NewAssignedAltitude = System.Math.Max(DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude,
                                                      DataMgr.ATCFltPlan.NextWpt.TargetAltitude);
            }
        }

        public static int CruiseAltitude { get => _CruiseAltitude; set => _CruiseAltitude = value; }
        public static int AssignedHeading { get => _AssignedHeading; set => _AssignedHeading = value; }
        public static int NewAssignedHeading { get => _NewAssignedHeading; set => _NewAssignedHeading = value; }

        /// <summary>
        /// Reading this property has a side effect: a heading of 0 is rewritten to 360 in
        /// AssignedHeading itself. The value is zero-padded to three digits, so 5 gives "005" and 0
        /// gives "360".
        /// </summary>
        public static string AssignedHeadingStr
        {
            get
            {
                if (AssignedHeading == 0)
                {
                    AssignedHeading = 360;
                }
                return string.Format("{0:000}", AssignedHeading);
            }
        }
        /// <summary>
        /// The phonetic form is built straight from AssignedHeading and does not apply the 0-to-360
        /// rewrite itself. It sees 360 only if AssignedHeadingStr was read first.
        /// </summary>
        public static string SpokenAssignedHeading
        {
            get
            {
                return SpeechGenerator.GenerateHeadingPhonetic(AssignedHeading);
            }
        }
        public static P2ADataLinq.P2AEnums.ApproachType AssignedApproachType { get => _AssignedApproachType; set => _AssignedApproachType = value; }
        public static P2ADataLinq.P2AEnums.VFRDepartureType VFRDepartureType { get => _VFRDepartureType; set => _VFRDepartureType = value; }
        public static DataModel.Approach PlannedApproach
        {
            get
            {
                return _PlannedApproach;
            }
            set
            {
                _PlannedApproach = value;
            }
        }
        public static STAR PlannedSTAR
        {
            get
            {
                return _PlannedSTAR;
            }
            set
            {
                _PlannedSTAR = value;
            }
        }
        public static SID PlannedSID
        {
            get
            {
                return _PlannedSID;
            }
            set
            {
                _PlannedSID = value;
            }
        }
        public static Runway PlannedDepRunway
        {
            get
            {
                return _PlannedDepRunway;
            }
            set
            {
                _PlannedDepRunway = value;
            }
        }
        public static Runway PlannedArrivalRunway
        {
            get
            {
                return _PlannedArrivalRunway;
            }
            set
            {
                _PlannedArrivalRunway = value;
            }
        }

        /// <summary>
        /// Assigning the same instance again does nothing, so no event or log entry is produced. A
        /// non-null approach also sets AssignedApproachType from the approach's own type. Setting
        /// null still raises the change event, but nothing is logged.
        /// </summary>
        public static DataModel.Approach AssignedApproach
        {
            get
            {
                return _AssignedApproach;
            }
            set
            {
                if (value != _AssignedApproach)
                {
                    _AssignedApproach = value;
                    if (value != null)
                    {
                        string NewValue = _AssignedApproach.Name;
                        AssignedApproachType = _AssignedApproach.Type;
                    }

                    // raise an event to subscribers that AssignedApproach was changed
                    ev_UpdateDisplaysEventHandler?.Invoke(ATCEventType.AssignedApproachChanged, value);
                    if (value != null)
                    {
                        ev_logger.Info("Approach Assigned - " + value.Name + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same change-only pattern as AssignedApproach: store the value, raise
        /// AssignedSTARChanged even for null, and log only non-null values.
        /// </summary>
        public static STAR AssignedSTAR
        {
            get
            {
                return _AssignedSTAR;
            }
            set
            {
                if (value != _AssignedSTAR)
                {
                    _AssignedSTAR = value;
                    if (value != null)
                    {
                        string NewValue = _AssignedSTAR.Name;
                    }

                    // raise an event to subscribers that AssignedSTAR was changed
                    ev_UpdateDisplaysEventHandler?.Invoke(ATCEventType.AssignedSTARChanged, value);
                    if (value != null)
                    {
                        ev_logger.Info("STAR Assigned - " + value.Name + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as AssignedSTAR, but raises AssignedSIDChanged.
        /// </summary>
        public static SID AssignedSID
        {
            get
            {
                return _AssignedSID;
            }
            set
            {
                if (value != _AssignedSID)
                {
                    _AssignedSID = value;
                    if (value != null)
                    {
                        string NewValue = _AssignedSID.Name;
                    }

                    // raise an event to subscribers that AssignedSID was changed
                    ev_UpdateDisplaysEventHandler?.Invoke(ATCEventType.AssignedSIDChanged, value);
                    if (value != null)
                    {
                        ev_logger.Info("SID Assigned - " + value.Name + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Sets AssignedRunway for the given airport and returns whether a runway was found. arpt
        /// is dereferenced without a check, so it must not be null.
        /// </summary>
        static internal bool SetRunway(Airport arpt)
        {
            FltPlan fltPlan = DataMgr.ATCFltPlan;

            // If the ATC plan is missing or has no destination, the GPS plan is used instead. Only
            // when neither plan exists does the method return false without touching
            // AssignedRunway.
            if ((fltPlan == null) || (fltPlan.DestinationAirport == null) || (fltPlan.DestinationAirport == null))
                fltPlan = DataMgr.GPSFltPlan;

            if (fltPlan == null)
                return false;

            // Airports are matched by ICAO code. The departure check comes first, so a plan that
            // departs from and returns to the same airport gets the departure runway.
            if (fltPlan.DepartureAirportICAO == arpt.IcaoCode)
            {
                AssignedRunway = fltPlan.DepartureRwy;
            }
            else if (fltPlan.DestinationAirportICAO == arpt.IcaoCode)
            {
                // The runway of an active approach takes precedence over the arrival runway stored
                // in the plan.
                if (fltPlan.ActiveApproach != null)
                {
                    AssignedRunway = fltPlan.ActiveApproach._Runway;
                }
                else
                {
                    AssignedRunway = fltPlan.ArrivalRwy;
                }
            }
            else
            {
                // An airport that is neither departure nor destination clears any earlier
                // assignment.
                AssignedRunway = null;
            }
            // Returns false both when the airport is not in the plan and when the matching plan
            // field holds no runway.
            return AssignedRunway != null;
        }
        #endregion
    }
}
