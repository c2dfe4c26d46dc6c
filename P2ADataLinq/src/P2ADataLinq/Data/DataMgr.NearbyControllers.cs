/*
 * Builds lists of ATC controllers near a position or at an airport from the in-memory controller
 * collections, with one lookup that joins center controllers against database airspace links. The
 * general nearby search finds controllers in range, sorted by distance, and then widens the result
 * to every controller of the airports those controllers belong to. The frequency overloads filter
 * these results. Results are always new lists; none of the methods returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using NLog;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using LinqToDB;
using static P2ADataLinq.Data.DataMgr;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        public static List<ATCController> GetNearbyCenterControllers(double Freq, GeoPoint Pos, int Range)
        {
            using (P2ADataDB P2ADB = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                // This is a deferred query, so the boundary test for Pos runs again each time
                // Contains evaluates it below.
                IEnumerable<long?> BPIds = CtrBoundaryPoints.Where(bp => BoundaryMgr.IsPointInBoundary(bp.BoundaryId, Pos)).Select(bp => (long?)bp.BoundaryId);
                // Keeps center controllers on Freq that are linked to any airspace whose boundary
                // contains Pos; Distinct removes repeats when several matching boundaries link the
                // same controller.
                return (from ac in P2ADB.AirspaceATCControllers
                        from ctr in CenterControllers
                        where BPIds.Contains(ac.AirspaceId) && ac.ATCControllerId == ctr.Id &&
                                ctr.Freq == Freq
                        select ctr
                    ).Distinct().ToList();
            }
        }

        public static List<ATCController> GetNearbyControllers(GeoPoint Pos, int Range)
        {
            List<ATCController> NearbyAllCtrs = null;
            if (userAcft.acftProfile != null)
            {
                // With an aircraft profile, the range test uses the aircraft's connect-range
                // rules; without one, it uses a plain distance check.
                NearbyAllCtrs = ATCControllers.Where(ctr => ctr.InConnectRange(userAcft.acftProfile, userAcft.AcftData, Pos, Range, SimName, out int _)).OrderBy(ctr => ctr.Pos.DistanceFrom(Pos)).ToList();
            }
            else
            {
                NearbyAllCtrs = ATCControllers.Where(ctr => ctr.IsInRange(Pos, Range)).OrderBy(ctr => ctr.Pos.DistanceFrom(Pos)).ToList();
            }
            // Because the list is sorted by distance and DistinctBy keeps first occurrences,
            // airports come out nearest first. For example, controllers X at 5, Y at 8 and X at 10
            // give airports X then Y. Controllers without an airport are dropped.
            List<Airport> nearbyAirports = NearbyAllCtrs.Where(ctr => ctr.Airport != null).Select(ctr => ctr.Airport).DistinctBy(ap => ap.ICAOCode).ToList();
            NearbyAllCtrs.Clear();
            // Each airport's full controller list is appended, including controllers that were out
            // of range.
            nearbyAirports.ForEach(apt => NearbyAllCtrs = NearbyAllCtrs.Concat<ATCController>(apt.Controllers).ToList());
            return NearbyAllCtrs;
        }

        /// <summary>
        /// A call with exactly three arguments binds to the overload below, not this one, because
        /// C# prefers the overload that needs no default parameter.
        /// </summary>
        public static List<ATCController> GetNearbyControllers(double Freq, GeoPoint Pos, int Range, bool includeCenterCtlrs=true)
        {
            List<ATCController> nearbyCtrs = ATCControllers.Where(ctr => ctr.Freq == Freq && ctr.InConnectRange(userAcft.acftProfile, userAcft.AcftData, Pos, Range, SimName, out int _)).OrderBy(ctr => ctr.Pos.DistanceFrom(Pos)).ToList();
            if (includeCenterCtlrs)
            {
                List<ATCController> NearbyCenterControllers = GetNearbyCenterControllers(Freq, Pos, Range);
                // Center controllers are appended after the distance-sorted list, without sorting.
                nearbyCtrs.AddRange(NearbyCenterControllers);
            }

            return nearbyCtrs;
        }

        public static List<ATCController> GetNearbyControllers(double Freq, GeoPoint Pos, int Range)
        {
            // Filters the airport-expanded result, so tower controllers on Freq can match even
            // when they are out of range themselves.
            return GetNearbyControllers(Pos, Range).Where(ctr => ctr.Freq == Freq).ToList();
        }

        public static List<ATCController> GetAirportControllers(string ICAOCode)
        {
            if(string.IsNullOrEmpty(ICAOCode)) { return new List<ATCController>(); }
            return ATCControllers.Where(ctr => ctr.AirportICAO == ICAOCode).ToList();
        }

        public static List<ATCController> GetValidAirportControllers(string ICAOCode)
        {
            if (string.IsNullOrEmpty(ICAOCode)) { return new List<ATCController>(); }
            return ATCControllers.Where(ctr => ctr.AirportICAO == ICAOCode).ToList();
        }

        public static List<ATCController> GetValidAirportControllers(long airportId, bool IsFromBase)
        {
            ComFreqType FreqType = ComFreqType.Civil25kHz; //in sim, either is fine, standard ATIS can play on both National and Military UHF frequencies
            if (userAcft.acftProfile != null) { FreqType = userAcft.acftProfile.ComsType; } //in cockpit we want to abide by current AC limitation
            List<ATCController> possibleTowerCtrls = ATCControllers.Where(ctr => ctr.AirportId == airportId).ToList();
            if (possibleTowerCtrls.Count > 1)
            {
                // Only run when there are at least two candidates, since a single controller
                // cannot have a duplicate frequency.
                possibleTowerCtrls = ATCMgr.ResolveDuplicateControllerFreqs(possibleTowerCtrls);
            }
            if (possibleTowerCtrls.Count > 0) { return possibleTowerCtrls; }
            return new List<ATCController>();
        }
    }
}
