using System.Collections.Generic;
using System.IO;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

namespace P2ADataLinq
{
    /// <summary>
    /// What the IFR clearance read-out (ApprovedClrncReq) uses but the
    /// other parts declare nowhere: the items of the clearance shown to the pilot, the flight's
    /// flags and watches it resets, and the export of the cleared plan.
    /// </summary>
    public partial class Controller
    {
        private static Logger log => classLogger;

        /// <summary>The controller's airport when its station has none (e.g. a center): the filed departure.</summary>
        private Airport _airport;

        /// <summary>The flight's condition flags (radar contact, squawk...).</summary>
        private static List<string> ConditionFlags => DataMgr.FltStateMgr.ConditionFlags;

        /// <summary>What VFR flight following watches; an IFR clearance ends it.</summary>
        private readonly List<object> FlightFollowingWatchObjs = new List<object>();

        /// <summary>The items of the last clearance (destination, SID, altitude, frequency, squawk) for the pilot's notes.</summary>
        public List<string> ClearanceItems { get; } = new List<string>();

        /// <summary>Notes an item of the clearance; an empty value starts a new clearance.</summary>
        private void SetOtherControllerCom1(string title, string value)
        {
            if (string.IsNullOrEmpty(value))
                ClearanceItems.Clear();
            else
                ClearanceItems.Add(value);
        }

        /// <summary>Writes the cleared ATC plan into X-Plane's export folder, in the format the settings choose.</summary>
        private void ExportCurrentFlightPlan()
        {
            var fp = DataMgr.ATCFltPlan;
            if (fp == null || !Directory.Exists(AppSettings.XPExportFolder))
                return;
            string path = Path.Combine(AppSettings.XPExportFolder, fp.DepartureAirportICAO + "-" + fp.DestinationAirportICAO + ".fms");
            if (AppSettings.ExportToXPlane11Format)
                fp.ExportToXPlane11FMSFile(path);
            else
                fp.ExportToXPlaneFMSFile(path);
        }

        /// <summary>The items of a clearance as the ATC panels list them.</summary>
        private static class Requests
        {
            public static ATCInfo atcNextController(ATCController ctlr) => ctlr.ToATCInfo();
            public static ATCInfo atcClrCleared(string icao) => new ATCInfo("Cleared To", icao, ATCInfoType.Destination);
            public static ATCInfo atcClrViaSID(SID sid) => new ATCInfo("Via", sid.DisplayName, ATCInfoType.Procedure);
            public static ATCInfo atcFlyDirect(string fix) => new ATCInfo("Direct", fix, ATCInfoType.Waypoint);
            public static ATCInfo atcClrDepRwy(Runway rwy) => rwy.ToATCInfo();
            public static ATCInfo atcClrHoldAlt() => new ATCInfo("Altitude", ATCMgr.AssignedAltitude.ToString(), ATCInfoType.Altitude);
            public static ATCInfo atcClrClimbExpect(double? minutes, int altitude, string title, ATCInfoType type) =>
                new ATCInfo("Expect Higher", minutes?.ToString("0") + " min", type);
            public static ATCInfo atcClrDepFreq_Controller(ATCController ctlr) => ctlr.ToATCInfo();
            public static ATCInfo atcClrSquawkChange(string code) => new ATCInfo("Squawk", code, ATCInfoType.Squawkcode);
        }
    }
}
