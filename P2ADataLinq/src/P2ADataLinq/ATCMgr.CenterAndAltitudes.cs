/*
 * Part of the static ATC manager. It maps controller types to the combined positions that can
 * stand in for them and merges controllers that share a frequency into one combined controller. It
 * also picks center controllers and frequencies, and holds the altitudes given to the user's
 * aircraft. ResolveDuplicateControllerFreqs groups controllers by frequency and calls
 * ReconcileDuplicateCtlrFreqs for each group, which retypes the group's first controller in place.
 * SetATCCenter and NextCenterFreq read and update shared static state, and the altitude setters
 * round values to the nearest hundred feet.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace P2ADataLinq
{
    public partial class ATCMgr : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns the requested type plus the combined types that include its duties, so callers
        /// can match any of them. For ATIS, the list is the three weather broadcast types. The
        /// airport is used only for Departure. Any type without a case gets an empty list.
        /// </summary>
        public static List<ATCCtlrType> GetControllerEquivalentTypes(ATCCtlrType CtlrType, Airport apt = null)
        {
            List<ATCCtlrType> tTypes = new List<ATCCtlrType>();

            switch (CtlrType)
            {
                case ATCCtlrType.ClearanceDelivery:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Remote_ClrDel });
                    break;
                case ATCCtlrType.Ground:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Gnd_Twr });
                    break;
                case ATCCtlrType.Tower:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Info_Twr });
                    break;
                case ATCCtlrType.Information:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Information, ATCCtlrType.Info_FIS, ATCCtlrType.Info_Twr });
                    break;
                case ATCCtlrType.Departure:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.App_Dep, ATCCtlrType.Twr_Dep, ATCCtlrType.RadarDirector, ATCCtlrType.RadarControl });
                    // Approach counts as a departure equivalent only when the airport has a
                    // departure controller with a positive frequency. With no airport given it is
                    // never added.
                    if (apt != null) if (apt.DepartureControllers.Any(x => x.Freq > 0.0)) tTypes.Add(ATCCtlrType.Approach);
                    break;
                case ATCCtlrType.Approach:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.App_Dep, ATCCtlrType.RadarDirector, ATCCtlrType.Twr_Apr });
                    break;
                case ATCCtlrType.Center:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.RadarControl });
                    break;
                case ATCCtlrType.CTAF:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.CTAF, ATCCtlrType.Information, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM });
                    break;
                case ATCCtlrType.FSS:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS });
                    break;
                case ATCCtlrType.UNICOM:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM });
                    break;
                case ATCCtlrType.ATIS:
                    tTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.ASOS, ATCCtlrType.ATIS, ATCCtlrType.AWOS });
                    break;
                // MULTICOM gets an empty list, not a list containing itself.
                case ATCCtlrType.MULTICOM:
                    break;
            }

            return tTypes;
        }

        /// <summary>
        /// Returns true only when a center controller is found for the aircraft's position and its
        /// frequency differs from the assigned controller's. With no assigned controller, that
        /// frequency counts as 0. On equal frequencies nothing is stored, even if the controller
        /// object differs.
        /// </summary>
        public static bool SetATCCenter()
        {
            double tFrequency = 0;
            if (AssignedController != null) tFrequency = AssignedController.Freq;

            // Example: no controller assigned, center found on 127.5. Since 127.5 differs from 0,
            // the center is assigned, the position is recorded, and the method returns true.
            ATCController tController = DataMgr.GetCenterController(DataMgr.userAcft.Position);
            if (tController != null)
            {
                if (tController.Freq != tFrequency)
                {
                    AssignedController = tController;
                    PositionWhenAssignedLastATCCenter = DataMgr.userAcft.Position;
                    if (AssignedController.Freq != tFrequency) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A single-element list comes back as the same instance; otherwise a copy is built and
        /// returned, and an empty list gives an empty copy. Frequencies are grouped by exact double
        /// equality. Each merged controller is appended at the end, so list order can change.
        /// </summary>
        public static List<ATCController> ResolveDuplicateControllerFreqs(List<ATCController> controllers)
        {
            if (controllers.Count == 1) return controllers;

            List<ATCController> tNewList = new List<ATCController>();
            tNewList.AddRange(controllers);

            var tDuplicates = tNewList.GroupBy(x => x.Freq).Where(g => g.Count() > 1).ToList();
            foreach (var tGroup in tDuplicates)
            {
                // The returned controller is a reference to the group's first element. Its
                // retyping is therefore also seen through the caller's original list.
                ATCController tCtlr = ReconcileDuplicateCtlrFreqs(tGroup.ToList()); // returns first
                // This removes every controller on the frequency, including the kept one, before
                // adding that one back, so exactly one remains per frequency.
                int count = tNewList.RemoveAll(x => x.Freq == tCtlr.Freq);
                tNewList.Add(tCtlr);
            }

            return tNewList;
        }

        /// <summary>
        /// Expects a non-empty list; ResolveDuplicateControllerFreqs passes only groups of two or
        /// more. Types present are tested in a fixed priority: ClearanceDelivery, Ground, Tower,
        /// Departure, Information, UNICOM. The first element is returned whether or not it was
        /// retyped. Example: ClearanceDelivery, Ground and Tower sharing 118.3 gives Clr_Gnd_Twr.
        /// ClearanceDelivery and Ground in a group of three without Tower keep the first type. On
        /// the App_Dep line, &amp;&amp; binds tighter than ||, so the test is Approach and
        /// Departure both present, or App_Dep present.
        /// </summary>
        public static ATCController ReconcileDuplicateCtlrFreqs(List<ATCController> Ctlrs)
        {
            if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.ClearanceDelivery) != null)
            {
                if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Ground) != null)
                {
                    // two controllers
                    if (Ctlrs.Count() == 2) Ctlrs[0]._Type = ATCCtlrType.Clr_Gnd;
                    // three controllers
                    else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Tower) != null) Ctlrs[0]._Type = ATCCtlrType.Clr_Gnd_Twr;
                }
                else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Tower) != null) Ctlrs[0]._Type = ATCCtlrType.Clr_Twr;
                else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Approach) != null && Ctlrs.Find(gc => gc.Type == ATCCtlrType.Departure) != null || Ctlrs.Find(gc => gc.Type == ATCCtlrType.App_Dep) != null) Ctlrs[0]._Type = ATCCtlrType.App_Dep;
            }
            else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Ground) != null)
            {
                // Ground without Tower keeps the first controller's existing type.
                if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Tower) != null) Ctlrs[0]._Type = ATCCtlrType.Gnd_Twr;
            }
            else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Tower) != null)
            {
                // The Tower branch always sets a type. Information wins over Approach, which wins
                // over Departure, then UNICOM or CTAF; otherwise the type is plain Tower.
                if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Information) != null) Ctlrs[0]._Type = ATCCtlrType.Info_Twr;
                else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Approach) != null) Ctlrs[0]._Type = ATCCtlrType.Twr_Apr;
                else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Departure) != null) Ctlrs[0]._Type = ATCCtlrType.Twr_Dep;
                else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.UNICOM) != null || Ctlrs.Find(gc => gc.Type == ATCCtlrType.CTAF) != null) Ctlrs[0]._Type = ATCCtlrType.Twr_Uni;
                else Ctlrs[0]._Type = ATCCtlrType.Tower;
            }
            else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Departure) != null)
            {
                // Departure without Approach leaves the type unchanged.
                if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Approach) != null) Ctlrs[0]._Type = ATCCtlrType.App_Dep;
            }
            else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.Information) != null)
            {
                // Information paired with FSS becomes Info_FIS.
                if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.FSS) != null) Ctlrs[0]._Type = ATCCtlrType.Info_FIS;
            }
            else if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.UNICOM) != null)
            {
                // UNICOM paired with ATIS is typed as ATIS.
                if (Ctlrs.Find(gc => gc.Type == ATCCtlrType.ATIS) != null) Ctlrs[0]._Type = ATCCtlrType.ATIS;
            }

            return Ctlrs[0];
        }

        /// <summary>
        /// A null plan, position or direct-to waypoint gives InvalidInput without calling the plan.
        /// NextWpt may be null and is passed on as given.
        /// </summary>
        public static DirectToResult CreateDirectToFPL(Data.FltPlan.FltPlan CurFPL, GeoPoint CurPos, Wpt NextWpt, Wpt DirectToWpt, bool IgnoreTODPosition = false)
        {
            if (CurFPL == null || CurPos == null || DirectToWpt == null)
            {
                DirectToWpt = null;
                return DirectToResult.InvalidInput;
            }

            return CurFPL.CreateDirectToFPL(CurPos, NextWpt, DirectToWpt, IgnoreTODPosition);
        }

        // returns a frequency we have not recently assigned
        public static double NextCenterFreq()
        {
            // Frequencies already handed out are excluded, and each one returned is recorded, so
            // it is not chosen again. At least one unused frequency must remain for the index
            // below to be valid.
            List<double> tRemainingFrequencies = DataMgr.AllCenterFrequencies.Except(_assignedCenterFrequencies).ToList();
            Random rnd = new Random();
            // The upper bound of Next is exclusive, so i ranges from 0 to Count - 1.
            int i = rnd.Next(0, tRemainingFrequencies.Count);
            _assignedCenterFrequencies.Add(tRemainingFrequencies[i]);
            return tRemainingFrequencies[i];
        }

        /// <summary>
        /// Stored as given, without the hundred-foot rounding some other altitude setters apply.
        /// </summary>
        public static int InitialAltitude
        {
            get
            {
                return _InitialAltitude;
            }
            set
            {
                _InitialAltitude = value;
            }
        }

        public static int EnrouteDescentAltitude
        { 
            get
            {
                return _EnrouteDescentAltitude;
            }
            set
            {
                // Math.Round rounds midpoints to even. So 12345 becomes 12300, 12350 becomes 12400
                // (123.5 to 124), and 12250 becomes 12200 (122.5 to 122).
                _EnrouteDescentAltitude = (int)(Math.Round(value / 100.0, 0) * 100.0);
            }
        }

        public static int AssignedAltitude
        {
            get
            {
                return _AssignedAltitude;
            }
            set
            {
                // Zero or negative values are ignored, keeping both the previous assignment and
                // the descent altitude. A positive assignment clears the enroute descent altitude,
                // so SpokenAssignedAltitude then speaks only the assigned altitude.
                if (value > 0)
                {
                    _AssignedAltitude = (int)(Math.Round(value / 100.0, 0) * 100.0);
                    // This writes the field directly, bypassing the EnrouteDescentAltitude setter.
                    _EnrouteDescentAltitude = 0;
                }
            }
        }

        static public string AssignedAltitudeStr
        {
            get
            {
                // The text depends on the aircraft's current transition altitude, so it can change
                // while AssignedAltitude stays fixed.
                return Helper.CreateAltitudeString(AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true);
            }
        }

        /// <summary>
        /// Climbs only, never lowers: the waypoint's target is returned only when it is above the
        /// current assignment. Example: assigned 5000 with target 8000 gives 8000; with target 3000
        /// it gives 5000. A null waypoint returns AssignedAltitude. Nothing is stored.
        /// </summary>
        public static int CalcNextAltitudeAssignment(Wpt NextWaypoint)
        {
            if (NextWaypoint != null)
            {
                if (AssignedAltitude < NextWaypoint.TargetAltitude)
                    return NextWaypoint.TargetAltitude;
            }
            {
                return AssignedAltitude;
            }
        }

        public static string SpokenAssignedAltitude(int tTransAlt)
        {
            // The assigned altitude takes precedence over the enroute descent altitude; the callers
            // word the phrase around it. When neither is set, no altitude is spoken.
            if (AssignedAltitude > 0) return SpeechGenerator.GenerateAltitudePhonetic(AssignedAltitude, tTransAlt, limitRA: false);
            else if (EnrouteDescentAltitude > 0) return SpeechGenerator.GenerateAltitudePhonetic(EnrouteDescentAltitude, tTransAlt, limitRA: false);
            else return "";
        }

        /// <summary>  the user's target alt for vectored altitude assignment </summary>
        public static int VectoredTargetAltitude
        {
            get
            {
                return _VectoredTargetAltitude;
            }
            set
            {
                _VectoredTargetAltitude = value;
            }
        }

        // caches the next altitude assignment
        public static int NextAssignedAltitude
        {
            get
            {
                return _NextAssignedAltitude;
            }
            set
            {
                _NextAssignedAltitude = value;
            }
        }
        /// <summary>
        /// Stored as given, with no rounding.
        /// </summary>
        public static int TargetAltitude
        {
            get
            {
                return _TargetAltitude;
            }
            set
            {
                _TargetAltitude = value;
            }
        }
        public static int NewAssignedAltitude {
            get
            {
                return _NewAssignedAltitude;
            }
            set 
            { 
                // Rounds like AssignedAltitude, but accepts zero or negative values and leaves the
                // enroute descent altitude alone.
                _NewAssignedAltitude = (int)(Math.Round(value / 100.0, 0) * 100.0);
            }
        }
    }
}
