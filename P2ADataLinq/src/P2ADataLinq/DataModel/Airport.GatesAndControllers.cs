/*
 * Resolves parking spots from spoken or typed names, picks fallback parking near the airport,
 * chooses airline gates, recommends a STAR for the arrival runway, and filters this airport's
 * controllers by service. Every gate lookup reads the shared _Gates list: FindGate works out the
 * form of the name, then tries numbered split ramps before exact names. Controllers is built once
 * on first read and cached in _thisAirportsControllers. The ATIS, CTAF, FSS and Unicom properties
 * each filter that cached list and take the first entry's frequency. GetRecommendedSTAR can
 * overwrite _ifrArrivalRunway when a runway name is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using LinqToDB;
using LinqToDB.Common;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using Point = System.Windows.Point;

namespace P2ADataLinq.DataModel {
    public partial class Airport {
        /// <summary>
        /// Checks four name forms in this order: a case-sensitive "Gate" prefix, text containing
        /// "RAMP ", text containing "GATE ", then any other non-empty name. An empty name returns
        /// null, and a null name throws at StartsWith.
        /// </summary>
        public Gate FindGate(string GateName) {
            if (GateName.StartsWith("Gate")) {
                // "Gate" is stripped case-insensitively but "Belt" only in that exact case, before
                // the rest goes through SpokenGateToGateName.
                GateName = SpeechGenerator.SpokenGateToGateName(GateName.Replace("Gate", "", StringComparison.OrdinalIgnoreCase).Replace("Belt", ""));
                // Three matches run from strictest to loosest: exact name, then the
                // "BAGGAGE_CLAIM_" prefix, then any name ending with the converted text.
                var beltGate = _Gates.Where(g => g.Name == GateName).FirstOrDefault();
                if (beltGate == null) { beltGate = _Gates.Where(g => g.Name == "BAGGAGE_CLAIM_" + GateName).FirstOrDefault(); }
                // In list order, the first gate whose name ends with the text wins. If the
                // converted text is empty, EndsWith("") is true, so this returns the first gate in
                // _Gates.
                if (beltGate == null) { beltGate = _Gates.Where(g => g.Name.EndsWith(GateName)).FirstOrDefault(); }
                return beltGate;
            }
            if (GateName.Contains("RAMP ")) {
                // Keeps what follows the first "RAMP ", trimmed, so "PARKING RAMP 12" becomes
                // "12".
                GateName = GateName.Substring(GateName.IndexOf("RAMP ") + "RAMP ".Length).Trim();
                var genericGateName = SpeechGenerator.SpokenGateToGateName(GateName);
                var ramp = SpeechGenerator.SpokenNumberToInteger(GateName.Trim());
                // An empty remainder goes to FindGARampParking with an empty name. With
                // chooseDefault true, that usually falls back to the Ramp_GA spot nearest the
                // airport.
                if (string.IsNullOrEmpty(GateName)) { return FindGARampParking(GateName, true); }

                // Split ramp number -1 is excluded, so a parsed value of -1 never matches a gate
                // that has no split number. Only plain Ramp_GA gates qualify, not the sized GA
                // ramps.
                var rampGate = _Gates.Where(g => g.Type == ParkingAreaType.Ramp_GA && g.SplitRampNumber != -1 && g.SplitRampNumber == ramp).FirstOrDefault();
                if (rampGate == null) {
                    if (!string.IsNullOrEmpty(genericGateName)) {
                        rampGate = _Gates.Where(g => g.Name == genericGateName).FirstOrDefault();
                    }
                }
                return rampGate;
            }
            if (GateName.Contains("GATE ")) {
                // Unlike the RAMP branch, this remainder is compared raw in the name fallback and
                // is not passed through SpokenGateToGateName.
                var genericGateName = GateName.Substring(GateName.IndexOf("GATE ") + "GATE ".Length).Trim();
                var ramp = SpeechGenerator.SpokenNumberToInteger(genericGateName.Trim());

                // Only the three Gate_* types are searched by split number. The name fallback
                // below matches a gate of any type.
                var rampGate = _Gates.Where(g => (g.Type == ParkingAreaType.Gate_Heavy || g.Type == ParkingAreaType.Gate_Medium || g.Type == ParkingAreaType.Gate_Small) && g.SplitRampNumber != -1 && g.SplitRampNumber == ramp).FirstOrDefault();
                if (rampGate == null) {
                    rampGate = _Gates.Where(g => g.Name == genericGateName).FirstOrDefault();
                }

                return rampGate;
            }
            //not sure how to reconcile "RAMP_GA" gates (usually suffixed with a number) with what we get from the ATC. 
            else if (!string.IsNullOrEmpty(GateName)) {
                //return gate type "RAMP_GA" with that name
                string genericGateName = SpeechGenerator.SpokenGateToGateName(GateName);
                var ramp = SpeechGenerator.SpokenNumberToInteger(GateName.Trim());

                Gate gate;
                // As in the RAMP branch, a numeric match on a split Ramp_GA spot is preferred over
                // an exact name match.
                gate = _Gates.Where(g => g.Type == ParkingAreaType.Ramp_GA && g.SplitRampNumber != -1 && g.SplitRampNumber == ramp).FirstOrDefault();
                if (gate == null) {
                    gate = _Gates.Where(g => g.Name == genericGateName).FirstOrDefault();
                }
                return gate;
            }
            return null;
        }

        /// <param name="GateName"></param>
        /// <param name="chooseDefault">If cannot find a named gate, pick a random one or not. Should not be true for .FltPlan loading.</param>
        public Gate FindGARampParking(string GateName, bool chooseDefault = true) {
            // An exact name match wins. Otherwise, when chooseDefault is true or the name is
            // literally "RAMP_GA", this takes the Ramp_GA gate nearest the airport's Position by
            // flat lat/lon distance. So "RAMP_GA" gets a spot even with chooseDefault false.
            var rampGate = _Gates.Where(g => g.Name == GateName).FirstOrDefault();
            if (rampGate == null) {
                if (chooseDefault || GateName == "RAMP_GA") {
                    // Sized GA ramp types are not included here. If the airport has no plain
                    // Ramp_GA gate, the result is null.
                    rampGate = _Gates
                        .Where(g => g.Type == ParkingAreaType.Ramp_GA)
                        .OrderBy(g => Math.Sqrt(Math.Pow(g.Position.Lat - Position.Lat, 2) + Math.Pow(g.Position.Lon - Position.Lon, 2))).FirstOrDefault();
                }
            }
            return rampGate;
        }
        /// <param name="GateName"></param>
        /// <param name="chooseDefault">If cannot find a named gate, pick a random one or not. Should not be true for .FltPlan loading.</param>
        public Gate FindCargoRampParking(string GateName, bool chooseDefault = true) {
            var rampGate = _Gates.Where(g => g.Name == GateName).FirstOrDefault();
            // No special name forces a fallback here. With chooseDefault false, a missing name
            // returns null.
            if (rampGate == null && chooseDefault) {
                rampGate = _Gates.Where(g => g.Type == ParkingAreaType.Ramp_Cargo)
                    .OrderBy(g => Math.Sqrt(Math.Pow(g.Position.Lat - Position.Lat, 2) + Math.Pow(g.Position.Lon - Position.Lon, 2))).FirstOrDefault();
            }
            return rampGate;
        }

        public Gate FindMilitaryRampParking(string GateName, bool chooseDefault = true) {
            var rampGate = _Gates.Where(g => g.Name == GateName).FirstOrDefault();
            if (rampGate == null && chooseDefault) {
                // Both military ramp types compete, and the nearer one to the airport reference
                // point wins.
                rampGate = _Gates.Where(g => g.Type == ParkingAreaType.Ramp_Mil_Cargo || g.Type == ParkingAreaType.Ramp_Mil_Combat)
                    .OrderBy(g => Math.Sqrt(Math.Pow(g.Position.Lat - Position.Lat, 2) + Math.Pow(g.Position.Lon - Position.Lon, 2))).FirstOrDefault();
            }
            return rampGate;
        }

        public Gate GetAirlineGate(string AirlineCode) {
            Gate gt = null;

            // GetAirlineGates always returns a list, so the Count check decides whether the
            // airline has gates.
            var gates = GetAirlineGates(AirlineCode);
            if (gates != null) {
                if (gates.Count > 0) {
                    // Next's upper bound is exclusive, so i falls in 0..Count-1. A new Random is
                    // created on each call.
                    int i = new Random().Next(0, gates.Count);
                    gt = gates[i];
                    return gt;
                }
            }
            // If there are no gates of the Gate_* types, this falls back to any gate whose name
            // contains "Gate" (case-sensitive).
            gates = GetGatesOfType("Gate");
            if (gates.Count == 0) {
                gates = _Gates.Where(g => g.Name.Contains("Gate")).ToList();
            }
            // Sorting runs before filtering, so this is the least-loaded non-cargo gate. Ties keep
            // list order.
            gt = gates
                .OrderBy(g => g.Load)
                .Where(g => !g.Name.Contains("Cargo")).FirstOrDefault();
            // Reached when every candidate's name contains "Cargo" or there are no candidates. The
            // result stays null if the list is empty.
            if (gt == null) {
                gt = gates.OrderBy(g => g.Load).FirstOrDefault();
            }
            return gt;
        }
        public List<Gate> GetAirlineGates(string AirlineCode) {
            return _Gates.Where(g => g.AirlineCodes != null && g.AirlineCodes.Contains(AirlineCode)).ToList();
        }
        public List<Gate> GetAirlineGatesOfType(string AirlineCode, string GateType) {
            // GateType takes the same strings that GetGatesOfType accepts.
            return GetGatesOfType(GateType).Where(g => g.AirlineCodes != null && g.AirlineCodes.Contains(AirlineCode)).ToList();
        }
        /// <summary>
        /// Renames the gate in place and adds nothing to _Gates. Replace hits every occurrence of
        /// "RAMP_", not just the prefix. For example, a Ramp_Cargo gate "RAMP_12" becomes
        /// "RAMP_CARGO_12". The rename is not idempotent: "RAMP_GA_12" still starts with "RAMP_",
        /// so a second call gives "RAMP_GA_GA_12".
        /// </summary>
        public void AddGateName(Gate gate) {
            if (gate.Name.StartsWith("RAMP_")) {
                if (gate.Type == ParkingAreaType.Ramp_GA || gate.Type == ParkingAreaType.Ramp_GA_Small || gate.Type == ParkingAreaType.Ramp_GA_Medium || gate.Type == ParkingAreaType.Ramp_GA_Large) {
                    gate.Name = gate.Name.Replace("RAMP_", "RAMP_GA_", StringComparison.OrdinalIgnoreCase);
                }
                else if (gate.Type == ParkingAreaType.Ramp_Cargo) {
                    gate.Name = gate.Name.Replace("RAMP_", "RAMP_CARGO_", StringComparison.OrdinalIgnoreCase);
                }
                else if (gate.Type == ParkingAreaType.Ramp_Mil_Cargo || gate.Type == ParkingAreaType.Ramp_Mil_Combat) {
                    gate.Name = gate.Name.Replace("RAMP_", "RAMP_MIL_", StringComparison.OrdinalIgnoreCase);
                }
                else if (gate.Type == ParkingAreaType.Dock_GA) {
                    gate.Name = gate.Name.Replace("RAMP_", "DOCK_GA_", StringComparison.OrdinalIgnoreCase);
                }
                else {
                    // Any other type is also tagged as GA, but here the replace is case-sensitive.
                    gate.Name = gate.Name.Replace("RAMP_", "RAMP_GA_");
                }
            }
        }
        public List<Gate> GetGatesOfType(string TypeStr) {
            var pTypes = new List<ParkingAreaType>();
            // Null counts as empty. Any string not listed, including a case variant, leaves pTypes
            // empty, so the result is an empty list.
            switch (TypeStr ?? "") {
                case ("Gate"):
                    pTypes.AddRange(new[] { ParkingAreaType.Gate_Heavy, ParkingAreaType.Gate_Medium, ParkingAreaType.Gate_Small });
                    break;
                case ("RAMP_GA"):
                    pTypes.AddRange(new[] { ParkingAreaType.Ramp_GA, ParkingAreaType.Ramp_GA_Large, ParkingAreaType.Ramp_GA_Medium, ParkingAreaType.Ramp_GA_Small });
                    break;
                case ("RAMP_CARGO"):
                    pTypes.Add(ParkingAreaType.Ramp_Cargo);
                    break;
                case ("RAMP_MIL"):
                    pTypes.AddRange(new[] { ParkingAreaType.Ramp_Mil_Cargo, ParkingAreaType.Ramp_Mil_Combat });
                    break;
                case ("DOCK_GA"):
                    pTypes.AddRange(new[] { ParkingAreaType.Dock_GA });
                    break;
            }
            // A null _Gates list yields a new empty list rather than throwing.
            if (this._Gates != null) {
                return this._Gates.Where(g => pTypes.Contains(g.Type)).ToList();
            }
            return new List<Gate>();
        }
        public STAR GetRecommendedSTAR(FltPlan FP, string RWName = "", Approach appr = null) {
            // With no plan given, falls back to the ATC plan, then the GPS plan. If neither
            // exists, returns null.
            if (FP == null) {
                FP = DataMgr.ATCFltPlan;
            }
            if (FP == null) {
                FP = DataMgr.GPSFltPlan;
            }
            if (FP == null) {
                return null;
            }
            if (IFRArrivalRunway == null) {
                return null;
            }
            Runway rw;
            if (string.IsNullOrEmpty(RWName)) {
                rw = IFRArrivalRunway;
            }
            else {
                // A runway name that resolves is stored into _ifrArrivalRunway, so it stays in
                // effect after this call. An unknown name leaves the current arrival runway as it
                // is.
                rw = GetRunway(RWName);
                if (rw != null) {
                    this._ifrArrivalRunway = rw;
                }
                else {
                    rw = IFRArrivalRunway;
                }
            }
            Logger.Info("Arrival Runway is " + IFRArrivalRunway.Name);

            var lastWpt = FP.LastRouteWpt;
            if (lastWpt == null) {
                return null;
            }

            var rec_star = IFRArrivalRunway.PreferredSTAR(FP, appr);

            if (rec_star != null) {
                // The baseline is the straight distance from the route's last waypoint to the
                // destination airport.
                var origDist = lastWpt.Position.DistanceTo(FP.DestinationAirport.Position);
                FltPlan clonedFP = FP.Clone();
                clonedFP.ActiveSTAR = rec_star;
                clonedFP.BuildFullAndDisplayRoutes(false);

                double starDist = rec_star.Distance;
                // MaxProcedureBloat is a percentage. At 20 the limit is 1.2, so a 65 nm STAR
                // against a 50 nm baseline (ratio 1.3) is rejected. A zero baseline gives an
                // infinite ratio, which is rejected, unless the STAR distance is also zero: the
                // NaN compare is false, so the STAR is accepted.
                if ((starDist / origDist) > (1.0 + (AppSettings.MaxProcedureBloat * 0.01))) {
                    Logger.Info("Found STAR, but rejecting as too long");
                    return null;
                }
                Logger.Info("Found STAR for runway: " + rec_star.Name);
                return rec_star;
            }
            else {
                // Reached when the runway yields no preferred STAR for this plan.
                Logger.Info("Found STAR, but rejecting as too long");
                return null;
            }
        }
        public List<ATCController> Controllers {
            get {
                if (_thisAirportsControllers == null) {
                    // Takes the first three ARTCC entries found within 50 of the airport, then
                    // appends the airport's own controllers. The list is cached and the shown code
                    // never rebuilds it.
                    _thisAirportsControllers = DataMgr.GetARTCCControllersInRange(this.Position, 50).Take(3).ToList();
                    var localControllers = DataMgr.GetValidAirportControllers(this.Id, this.IsFromBaseDB);
                    _thisAirportsControllers.AddRange(localControllers);
                }
                return _thisAirportsControllers;
            }
        }
        public List<ATCController> ATISControllers {
            get {
                if (Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null) {
                    return new List<ATCController>();
                }
                int AcftRadio = (int)AircraftProfileMgr.CurrentAcftProfile.ComsType;

                // Returns the ATIS entries if the airport has any. Otherwise approach, departure
                // and tower controllers stand in.
                if (Controllers.Any(ctlr => ctlr.ATCType == P2AEnums.ATCType.ATIS)) {
                    return Controllers.Where(ctlr => ctlr.ATCType == P2AEnums.ATCType.ATIS).ToList();
                }
                else {
                    return (Controllers.Where(ctlr => ctlr.ATCType == P2AEnums.ATCType.APP || ctlr.ATCType == P2AEnums.ATCType.DEP || ctlr.ATCType == P2AEnums.ATCType.TWR)).ToList();
                }
            }
        }
        public double ATISFrequency {
            get {
                if (ATISControllers.Count > 0) {
                    // Each read rebuilds the filtered list. Frequency.Value throws if the first
                    // entry has no frequency, and 0.0 means no controller.
                    return ATISControllers[0].Frequency.Value;
                }
                return 0.0;
            }
        }
        public List<ATCController> CTAFControllers {
            get {
                if (this.Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null) {
                    return new List<ATCController>();
                }
                int AcftRadio = (int)AircraftProfileMgr.CurrentAcftProfile.ComsType;
                // Same guard as ATIS, but with no fallback: an airport without CTAF entries gives
                // an empty list.
                return this.Controllers.Where(ctlr => ctlr.ATCType == P2AEnums.ATCType.CTAF).ToList();
            }
        }
        public double CTAFFrequency {
            get {
                if (CTAFControllers.Count > 0) {
                    // Reports the first CTAF entry's frequency, or 0.0 when there is none.
                    return CTAFControllers[0].Frequency.Value;
                }
                return 0.0;
            }
        }

        public List<ATCController> FSSControllers {
            get {
                if (this.Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null) {
                    return new List<ATCController>();
                }
                int AcftRadio = (int)AircraftProfileMgr.CurrentAcftProfile.ComsType;
                // Filters the cached controllers for FSS entries only.
                return this.Controllers.Where(ctlr => ctlr.ATCType == P2AEnums.ATCType.FSS).ToList();
            }
        }
        public double FSSFrequency {
            get {
                if (FSSControllers.Count > 0) {
                    // Returns 0.0 when no FSS controller exists. Otherwise it returns the first
                    // entry's value.
                    return FSSControllers[0].Frequency.Value;
                }
                return 0.0;
            }
        }

        public List<ATCController> UnicomControllers {
            get {
                if (this.Controllers == null || AircraftProfileMgr.CurrentAcftProfile == null) {
                    return new List<ATCController>();
                }
                int AcftRadio = (int)AircraftProfileMgr.CurrentAcftProfile.ComsType;
                // Filters the cached controllers for UNICOM entries only.
                return this.Controllers.Where(ctlr => ctlr.ATCType == P2AEnums.ATCType.UNICOM).ToList();
            }
        }
        public double UnicomFrequency {
            get {
                if (UnicomControllers.Count > 0) {
                    // As with the other frequencies, 0.0 means no UNICOM controller, and only the
                    // first entry is used.
                    return UnicomControllers[0].Frequency.Value;
                }
                return 0.0;
            }
        }
    }
}
