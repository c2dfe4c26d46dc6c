/*
 * Holds the static ATC assignment state for runways, controllers, procedures and the squawk code,
 * and the rules for filling it in. A flight plan callback copies its active departure and arrival
 * procedures into the assignments. Squawk selection either keeps a VFR code, copies the simulator
 * transponder, or generates a random code, and it records a condition flag when a code is issued.
 * Controller assignment walks fallback chains over an airport's controller lists. Setting a runway
 * or controller raises an ATC event, and Clear wipes all assignments together with the ATC flight
 * plan and accepted cues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using static P2ADataLinq.Data.DataMgr;
using P2ADataLinq.P2AEnums;
using NLog;
using static P2ADataLinq.Data.SpeechGenerator;

namespace P2ADataLinq {
    /// <summary>
    /// Manages the global ATC state, including the assigned controller,
    /// runways, squawk code, and more.
    /// </summary>
    public partial class ATCMgr : NotifyPropertyChangedBase
    {
        private static void Init()
        {
            OptionsMgr.Init("");
        }

        /// <summary>
        /// Adds one ControllerInteractionSubject per subject, all with the same controller and
        /// interaction type. Entries are not checked against ControllerInteractionSubjects first,
        /// so running this twice with the same input stores duplicates.
        /// </summary>
        private static void SetupControllerInteractionSubjects(ATCCtlrType ctlrType, SpeechInteractionType interactionType, IEnumerable<string> subjects)
        {
            foreach (string subject in subjects)
            {
                ControllerInteractionSubject controllerInteractionSubject = new ControllerInteractionSubject();
                controllerInteractionSubject.CtlrType = ctlrType;
                controllerInteractionSubject.InteractionType = interactionType;
                controllerInteractionSubject.Subject = subject;
                ControllerInteractionSubjects.Add(controllerInteractionSubject);
            }
        }

        /// <summary>
        /// Registers each given flight state under the controller type, one ControllerFlightState
        /// per item. As with the subject setup, existing entries are not checked, so repeated calls
        /// add duplicates.
        /// </summary>
        private static void SetupControllerFlightStates(ATCCtlrType ctlrType, IEnumerable<FlightState> flightStates)
        {
            foreach (FlightState item in flightStates)
            {
                ControllerFlightState controllerFlightState = new ControllerFlightState
                {
                    CtlrType = ctlrType,
                    FltState = item
                };
                ControllerFlightStates.Add(controllerFlightState);
            }
        }

        /// <summary>
        /// Copies the plan's active SID and STAR into the assignments. A part that is null leaves
        /// the current assignment untouched, so a plan with no STAR keeps any STAR already
        /// assigned.
        /// </summary>
        private static void OnFlightPlan(P2ADataLinq.Data.FltPlan.FltPlan fltPlan)
        {
            if (fltPlan != null)
            {
                if (fltPlan.ActiveSID != null)
                {
                    AssignedSID = fltPlan.ActiveSID;
                    // The event is raised before the global notification for the name property, so
                    // event handlers run ahead of bound listeners.
                    InvokeATCEvent(ATCEventType.AssignedSIDChanged, AssignedSID);
                    NotifyPropertyChangedBase.NotifyGlobalPropertyChanged("AssignedSIDName");
                }
                if (fltPlan.ActiveSTAR != null)
                {
                    AssignedSTAR = fltPlan.ActiveSTAR;
                    InvokeATCEvent(ATCEventType.AssignedSTARChanged, AssignedSTAR);
                    NotifyPropertyChangedBase.NotifyGlobalPropertyChanged("AssignedSTARName");
                }
            }
        }

        public static string SpokenAssignedSquawkCode => GeneratePhonetic(AssignedSquawkCode);

        /// <summary>
        /// Either mirrors the simulator transponder or builds a four-digit code. The first digit is
        /// drawn from 3 to 6 and the other three from 0 to 6, because Random.Next excludes its
        /// upper bound.
        /// </summary>
        private static void GenerateAssignedSquawkCode()
        {
            // The transponder is copied only when ATC is set not to assign codes and a radio stack
            // exists. Without a radio stack, a random code is generated even when that setting is
            // off.
            if (!AppSettings.ATCAssignsSquawkCodes && P2ASIM.radioStack != null)
            {
                AssignedSquawkCode = P2ASIM.radioStack.XPDRCodeStr;
                return;
            }
            StringBuilder stringBuilder = new StringBuilder();
            Random random = new Random();
            int digit = random.Next(3, 7);
            stringBuilder.Append(digit.ToString());
            for (int i = 0; i <= 2; i++)
            {
                digit = random.Next(0, 7);
                stringBuilder.Append(digit.ToString());
            }
            AssignedSquawkCode = stringBuilder.ToString();
            // A code ending in "00" has its last digit replaced by a value from 1 to 6. For
            // example, "4200" becomes "420" plus a digit such as 3, giving "4203".
            if (AssignedSquawkCode.EndsWith("00"))
            {
                AssignedSquawkCode = AssignedSquawkCode.Remove(3, 1) + random.Next(1, 7);
            }
        }

        /// <summary>
        /// Returns the code now in effect. Unless ForceNew is set, a non-VFR code that has already
        /// been assigned is kept unchanged.
        /// </summary>
        public static string SetAssignedSquawkCode(bool ForceNew = false)
        {
            // The VFR code is chosen only when all of these hold: it is not forced; there is no
            // usable IFR plan (no plan, a VFR plan, a "No takeoff" intention, or a plan with
            // neither airport); flight following is off; and the flight state name contains
            // neither "departure" nor "arrival". The null check on ATCFltPlan comes first, so the
            // later members of the OR are not read when there is no plan.
            if (!ForceNew && (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR || ComChannelMgr.ActiveChannel.controller.TakeoffIntention == "No takeoff" || (DataMgr.ATCFltPlan.DestinationAirport == null && DataMgr.ATCFltPlan.DepartureAirport == null)) && !DataMgr.userAcft.VFRFlightFollowingActivated && !Enum.GetName(typeof(FlightState), DataMgr.FltStateMgr.State).ToLower().Contains("departure") && !Enum.GetName(typeof(FlightState), DataMgr.FltStateMgr.State).ToLower().Contains("arrival"))
            {
                AssignedSquawkCode = VFRSquawkCode;
            }
            else if (string.IsNullOrEmpty(AssignedSquawkCode) || AssignedSquawkCode == VFRSquawkCode || ForceNew)
            {
                GenerateAssignedSquawkCode();
                // The flag is added only once, so later regenerations do not stack duplicate
                // entries.
                if (!DataMgr.FltStateMgr.ConditionFlags.Contains("assigned_squawk_code"))
                {
                    DataMgr.FltStateMgr.ConditionFlags.Add("assigned_squawk_code");
                }
            }
            return AssignedSquawkCode;
        }

        public static int LastReportedAltitude
        {
            get
            {
                return _LastReportedAltitude;
            }
            set
            {
                _LastReportedAltitude = value;
            }
        }

        public static int LastReportedHeading
        {
            get
            {
                return _LastReportedHeading;
            }
            set
            {
                _LastReportedHeading = value;
            }
        }

        /// <summary>
        /// Resets the state of this ATC Manager
        /// </summary>
        public static void Clear()
        {
            AssignedApproach = null;
            AssignedSTAR = null;
            AssignedSID = null;
            _AssignedAltitude = 0;
            NewAssignedAltitude = 0;
            AssignedController = null;
            AssignedRunway = null;
            AssignedArrivalRunway = null;
            AssignedDepartureRunway = null;
            AssignedHeading = 0;
            AssignedSquawkCode = "";
            PlannedApproach = null;
            PlannedArrivalRunway = null;
            PlannedSTAR = null;
            // Clearing the ATC flight plan here ties the plan's lifetime to this reset, and the
            // same happens on Disconnect.
            DataMgr.fltPlanMgr.SetATCFltPlan(null);
            DataMgr.FltStateMgr.AcceptedCues.Clear();
        }

        /// <summary>
        /// Called when the aircraft is disconnected
        /// </summary>
        public static void Disconnect()
        {
            Clear();
        }

        public static bool IFRArrivalSetupComplete
        {
            get
            {
                return _IFRArrivalSetupComplete;
            }
            set
            {
                _IFRArrivalSetupComplete = value;
            }
        }

        public static string ApprovedDepartureDirection
        {
            get
            {
                return _ApprovedDepartureDirection;
            }
            set
            {
                _ApprovedDepartureDirection = value;
            }
        }

        public static string ApprovedTurnoutDirection
        {
            get
            {
                return _ApprovedTurnoutDirection;
            }
            set
            {
                _ApprovedTurnoutDirection = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static Runway AssignedDepartureRunway
        {
            get
            {
                return _AssignedDepartureRunway;
            }
            set
            {
                _AssignedDepartureRunway = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static Runway AssignedArrivalRunway
        {
            get
            {
                return _AssignedArrivalRunway;
            }
            set
            {
                _AssignedArrivalRunway = value;
            }
        }

        /// <summary>
        /// Formats the runway as airport ICAO code, a dot, then runway name, for example "ABCD.09".
        /// It returns an empty string when no runway is assigned.
        /// </summary>
        public static string AssignedAptRunwayName
        {
            get
            {
                if (AssignedRunway != null)
                {
                    return AssignedRunway._Airport.IcaoCode + "." + AssignedRunway.Name;
                }
                return "";
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static Runway AssignedRunway
        {
            get
            {
                return _AssignedRunway;
            }
            // The changed event fires even when the runway is set to null. Only a non-null runway
            // is logged.
            set
            {
                _AssignedRunway = value;
                _ATCEvent?.Invoke(ATCEventType.AssignedRunwayChanged, value);
                if (value != null)
                {
                    classLogger.Info("Assigned runway changed to " + value.Name + " ");
                }
            }
        }

        /// <summary>
        /// Falls back to the runway of the assigned approach when no runway is set. It returns an
        /// empty string when neither a runway nor an approach is assigned.
        /// </summary>
        public static string SpokenAssignedRunway
        {
            get
            {
                if (AssignedRunway != null)
                {
                    return AssignedRunway.SpokenName;
                }
                if (AssignedApproach != null)
                {
                    return AssignedApproach._Runway.SpokenName;
                }
                return "";
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute]
        public static Runway RequestedRunway
        {
            get
            {
                return _RequestedRunway;
            }
            set
            {
                _RequestedRunway = value;
                _ATCEvent?.Invoke(ATCEventType.RequestedRunwayChanged, value);
            }
        }

        public static string SpokenRequestedRunway
        {
            get
            {
                if (RequestedRunway != null)
                {
                    return RequestedRunway.SpokenName;
                }
                return "";
            }
        }

        public static string CrossRunwayName
        {
            get
            {
                return _CrossRunwayName;
            }
            set
            {
                _CrossRunwayName = value;
            }
        }

        public static ATCController AssignedController
        {
            get
            {
                return _AssignedController;
            }
            // AssignFreqTime is stamped on every set, including a set to the same controller or to
            // null. Callers that want to keep the timestamp should go through AssignController.
            set
            {
                AssignFreqTime = DateTime.Now;
                _AssignedController = value;
                P2A_NotifyGlobalPropertyChanged("AssignedController", "AssignedController");
                _ATCEvent?.Invoke(ATCEventType.AssignedControllerChanged, value);
                classLogger.Info("Assigned controller changed to " + ((value == null) ? "(NONE)" : (value.Name + " " + value.FrequencyStr)));
            }
        }

        public static ATCController TunedController
        {
            get
            {
                return _TunedController;
            }
            set
            {
                _TunedController = value;
            }
        }

        /// <summary>
        /// Picks a controller for a purpose through fixed fallback chains. Clearance tries
        /// delivery, then ground, then tower. Takeoff tries ground, then tower. Control tries
        /// approach, then tower, then center. An unknown purpose, a null airport or an empty
        /// purpose returns false without changing anything.
        /// </summary>
        public static bool AssignControllerFor(Airport Apt, string Purpose, ATCController ATC = null)
        {
            if (Apt == null || string.IsNullOrEmpty(Purpose))
            {
                return false;
            }
            if (Purpose == "Clearance")
            {
                if (Apt.ClearanceDeliveryControllers.Count > 0)
                {
                    return AssignClearanceDeliveryController(Apt);
                }
                if (Apt.GroundControllers.Count > 0)
                {
                    return AssignGroundController(Apt);
                }
                if (Apt.TowerControllers.Count > 0)
                {
                    return AssignTowerController(Apt);
                }
                return false;
            }
            if (Purpose == "Takeoff")
            {
                if (Apt.GroundControllers.Count > 0)
                {
                    return AssignGroundController(Apt);
                }
                if (Apt.TowerControllers.Count > 0)
                {
                    return AssignTowerController(Apt);
                }
                return false;
            }
            if (Purpose == "Control")
            {
                // A supplied controller is accepted only if it is center, approach or tower. A
                // ground or delivery controller passed here is ignored and the normal chain runs
                // instead.
                if (ATC != null && (ATC.IsCenter || ATC.IsApproach || ATC.IsTower))
                {
                    AssignedController = ATC;
                    return true;
                }
                // An existing tower, approach or center assignment is kept as is, so calling
                // Control again does not move the aircraft to another facility.
                if (AssignedController != null && (AssignedController.IsTower || AssignedController.IsApproach || AssignedController.IsCenter))
                {
                    return true;
                }
                if (Apt.ApproachControllers.Count > 0)
                {
                    return AssignApproachController(Apt);
                }
                if (Apt.TowerControllers.Count > 0)
                {
                    return AssignTowerController(Apt);
                }
                // Center is the last resort, and its result is returned whether or not an approach
                // or tower list existed.
                return AssignCenterController(Apt);
            }
            return false;
        }

        /// <summary>
        /// Treats the request as already satisfied when the same controller, or one of the same
        /// type at an equal airport, is assigned. In that case the setter is skipped, so no event
        /// fires and AssignFreqTime is unchanged. The method returns true on every path that
        /// completes.
        /// </summary>
        public static bool AssignController(ATCController ctlr)
        {
            if (AssignedController == ctlr || (AssignedController != null && AssignedController._Type == ctlr._Type && AssignedController.Airport != null && AssignedController.Airport.Equals(ctlr.Airport)))
            {
                return true;
            }
            AssignedController = ctlr;
            return true;
        }

        /// <summary>
        /// A Civil profile accepts both Civil and Civil25kHz controllers. A Military profile defers
        /// to the military frequency check. Any other profile type accepts only Civil25kHz
        /// controllers.
        /// </summary>
        public static bool FreqValidForAcftProfile(ATCController ctlr, ComFreqType acftFreqType)
        {
            switch (acftFreqType)
            {
                case ComFreqType.Civil:
                    if (ctlr.FreqType == ComFreqType.Civil || ctlr.FreqType == ComFreqType.Civil25kHz)
                    {
                        return true;
                    }
                    return false;
                case ComFreqType.Military:
                    return SIMHelpers.isValidMilitaryFrequency(ctlr.Freq);
                default:
                    if (ctlr.FreqType == ComFreqType.Civil25kHz)
                    {
                        return true;
                    }
                    return false;
            }
        }
    }
}
