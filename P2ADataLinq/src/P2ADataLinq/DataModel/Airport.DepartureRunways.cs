/*
 * Picks the runways an aircraft should depart from at this airport. ComputeTakeoffRunways ranks
 * the landplane runways by the aircraft profile limits and wind, loosening the filters step by
 * step, and flags the user aircraft when the last fallback breaks those limits. The
 * IFRDepartureRunway getter caches its pick in _ifrDepartureRunway and rebuilds it in a fixed
 * order: pilot selection, then the simulator's active runway, then the runway under the aircraft,
 * then the computed lists. ChangeDepartureRunway writes UserSelectedDepRwy, which both the getter
 * and ComputeTakeoffRunways check first.
 */
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        /// <summary>
        /// Returns a list rather than one runway so that same-direction runways stay grouped
        /// together, and the best choice comes first because callers use First or FirstOrDefault.
        /// </summary>
        private List<Runway> ComputeTakeoffRunways()
        {
            // A new empty list is returned, never null, so callers can count it or take
            // FirstOrDefault.
            if (TakeoffRunways.Count == 0)
            {
                return new List<Runway>();
            }


            //sort the list by length.
            List<Runway> OrderedRunways = TakeoffRunways.OrderByDescending(x => x.DistAvailTO).Where(x => x.IsLandplaneRunway).ToList();

            // OrderedRunways holds only landplane runways, longest first, so an airport with only
            // water runways gives an empty result here.
            if (OrderedRunways.Count() == 0)
            {
                return new List<Runway>();
            }


            // When the runway is forced or left to the pilot, the user's choice beats the
            // wind-based ranking.
            if ((ATCMgr.ForceDepRwy) || (ATCMgr.ForcePilotRunwaySelect))
            {
                // The flight plan's departure runway replaces the selection if none is set, or if
                // this is the plan's departure airport and the selection is not one of its usable
                // runways; the arrival runway is set to the same value.
                if ((UserSelectedDepRwy == null) || ((!OrderedRunways.Contains(UserSelectedDepRwy)) && (DataMgr.GPSFltPlan.DepartureAirportICAO == IcaoCode)))
                    
                {
                    UserSelectedDepRwy = DataMgr.GPSFltPlan.DepartureRwy;
                    UserSelectedArrRwy = UserSelectedDepRwy;
                }



                if (UserSelectedDepRwy != null)
                {
                    // A selection from another airport is ignored, and the normal ranking below
                    // runs.
                    if (UserSelectedDepRwy._Airport.IcaoCode == IcaoCode)
                    {
                        return SameDirectionRunways(UserSelectedDepRwy);
                    }
                }
            }

            // This wind-sorted copy is used only to spot a single usable runway, which is then
            // returned without any length or wind checks.
            var OrderedRunwayList = OrderedRunways.OrderBy(x => x.MaxWind).Where(x => x.IsLandplaneRunway).ToList();
            if (OrderedRunwayList.Count == 1)
            {
                return OrderedRunwayList;
            }

            List<Runway> RunwayList = null;
            // Three passes loosen the filter until one matches. The first accepts runways within
            // 1000 of the profile minimum (a minimum of 5000 accepts 4500), needs MaxWind above 10
            // for VFR or 25 for IFR, and for IFR needs crosswind under the profile limit. Each
            // pass ranks by least tailwind, then least crosswind, then greatest length.
            if (AircraftProfileMgr.CurrentAcftProfile != null)
            {
                RunwayList = OrderedRunways
                .Where(x => x.DistAvailTO + 1000 > AircraftProfileMgr.CurrentAcftProfile.MinTakeoffRunwayLength &&
                            x.MaxWind > (ATCMgr.IsVFR ? 10 : 25) &&
                            ((ATCMgr.IsVFR) || (x.Crosswind(null) < AircraftProfileMgr.CurrentAcftProfile.MaxCrossWind)) &&
                            x.IsLandplaneRunway)
                .OrderBy(x => x.MaxTailwind)
                .ThenBy(x => x.Crosswind(null))
                .ThenByDescending(x => x.DistAvailTO).ToList();


                // The second pass needs the full minimum length and uses MaxTailwind above zero in
                // place of the MaxWind threshold.
                if (RunwayList.Count == 0)
                {
                    RunwayList = OrderedRunways
                    .Where(x => x.DistAvailTO > AircraftProfileMgr.CurrentAcftProfile.MinTakeoffRunwayLength &&
                                x.MaxTailwind > 0 &&
                                ((ATCMgr.IsVFR) || x.Crosswind(null) < AircraftProfileMgr.CurrentAcftProfile.MaxCrossWind) &&
                                x.IsLandplaneRunway)
                    .OrderBy(x => x.MaxTailwind)
                    .ThenBy(x => x.Crosswind(null))
                    .ThenByDescending(x => x.DistAvailTO).ToList();
                }


                // The third pass keeps only runways whose tailwind is under the profile's maximum.
                if (RunwayList.Count == 0)
                {
                    RunwayList = OrderedRunways
                    .Where(x => x.DistAvailTO > AircraftProfileMgr.CurrentAcftProfile.MinTakeoffRunwayLength &&
                                x.MaxTailwind < AircraftProfileMgr.CurrentAcftProfile.MaxTailWind &&
                                ((ATCMgr.IsVFR) || x.Crosswind(null) < AircraftProfileMgr.CurrentAcftProfile.MaxCrossWind) &&
                                x.IsLandplaneRunway)
                    .OrderBy(x => x.MaxTailwind)
                    .ThenBy(x => x.Crosswind(null))
                    .ThenByDescending(x => x.DistAvailTO).ToList();
                }
            }
            else
            {
                // With no aircraft profile, fixed limits apply: tailwind under 8 and more than
                // 1000 available.
                RunwayList = OrderedRunways
                .Where(x => x.MaxTailwind < 8 && x.DistAvailTO > 1000 &&
                            x.IsLandplaneRunway)
                .OrderBy(x => x.MaxTailwind)
                .ThenBy(x => x.Crosswind(null))
                .ThenByDescending(x => x.DistAvailTO).ToList();
            }

            if (RunwayList.Count > 0)
            {
                Runway BestRunway = RunwayList.First();
                // Gives the top-ranked runway together with its same-direction partners from the
                // filtered list.
                return SameDirectionRunways(RunwayList, BestRunway);
            }
            else
            {
                List<Runway> ReturnRunway = new List<Runway>();

                // No runway passed the filters, so the best-ranked runway over 4000 is taken
                // alone, with no wind limits.
                RunwayList = OrderedRunways
                        .Where(x => x.DistAvailTO > 4000 &&
                                    x.IsLandplaneRunway)
                        .OrderBy(x => x.MaxTailwind)
                        .ThenBy(x => x.Crosswind(null))
                        .ThenByDescending(x => x.DistAvailTO).ToList();

                if (RunwayList.Count > 0)
                {
                    ReturnRunway.Add(RunwayList.First());
                    return ReturnRunway;
                }


                // As a last resort the runways are ranked longest first, and the first candidate
                // with a same-direction partner (group count above one) is returned.
                RunwayList = OrderedRunways
                        .OrderByDescending(x => x.DistAvailTO)
                        .ThenBy(x => x.MaxTailwind)
                        .ThenBy(x => x.Crosswind(null)).ToList();

                foreach (Runway CandidateRunway in RunwayList)
                {
                    List<Runway> CandidateRunways = SameDirectionRunways(OrderedRunways, CandidateRunway);
                    if (CandidateRunways.Count > 1)
                    {
                        // These flags record which profile limit the returned group breaks. They
                        // are set to true here and never cleared.
                        if (DataMgr.userAcft != null)
                        {
                            if (CandidateRunways.Any(x => x.MaxTailwind > DataMgr.userAcft.acftProfile.MaxTailWind))
                            {
                                DataMgr.userAcft.MaxTailwindExceeded = true;
                            }
                            if (CandidateRunways.Any(x => x.Crosswind(null) > DataMgr.userAcft.acftProfile.MaxCrossWind))
                            {
                                DataMgr.userAcft.MaxCrosswindExceeded = true;
                            }
                            if (CandidateRunways.Any(x => x.DistAvailTO < DataMgr.userAcft.acftProfile.MinTakeoffRunwayLength))
                            {
                                DataMgr.userAcft.MinTakeoffRunwayLenghtFailed = true;
                            }
                        }
                        return CandidateRunways;
                    }
                }

                // No candidate had a partner, so the longest runway's group is used. RunwayList
                // holds every entry of the non-empty OrderedRunways, so First cannot throw.
                Runway BestRunway = RunwayList.First();
                List<Runway> BestRunways = SameDirectionRunways(OrderedRunways, BestRunway);
                if (DataMgr.userAcft != null)
                {

                    if (BestRunways.Any(x => x.MaxTailwind > DataMgr.userAcft.acftProfile.MaxTailWind))
                    {
                        DataMgr.userAcft.MaxTailwindExceeded = true;
                    }
                    if (BestRunways.Any(x => x.Crosswind(null) > DataMgr.userAcft.acftProfile.MaxCrossWind))
                    {
                        DataMgr.userAcft.MaxCrosswindExceeded = true;
                    }
                    if (BestRunways.Any(x => x.DistAvailTO < DataMgr.userAcft.acftProfile.MinTakeoffRunwayLength))
                    {
                        DataMgr.userAcft.MinTakeoffRunwayLenghtFailed = true;
                    }
                }
                return BestRunways;
            }
        }
        
        /// <summary>
        /// Prefers landplane runways but falls back to all departure runways if none are landplane.
        /// The final OrderBy is the primary key and LINQ ordering is stable, so tailwind ties keep
        /// the longest-first order: tailwinds 2, 0 and 0 on 9000, 7000 and 8000 give 8000, 7000,
        /// 9000.
        /// </summary>
        private List<Runway> ComputeDepartureRunways()
        {
            // An empty input returns the same list instance, not a copy.
            if (DepartureRunways.Count == 0)
            {
                return DepartureRunways;
            }

            if (DepartureRunways.Any(x => x.IsLandplaneRunway))
            {
                return DepartureRunways.
                Where(x => x.IsLandplaneRunway).
                OrderByDescending(x => x.DistAvailTO).
                OrderBy(x => x.MaxTailwind).ToList();
            }
            else
            {
                return DepartureRunways.
                 OrderByDescending(x => x.DistAvailTO).
                 OrderBy(x => x.MaxTailwind).ToList();

            }
        }

        /// <summary>
        /// An empty name, or one GetRunway cannot resolve, changes nothing. Otherwise the runway
        /// becomes the user selection, departure is set up again with that name, and the plan is
        /// validated.
        /// </summary>
        public void ChangeDepartureRunway(FltPlan FP, string RwyName, bool UpdateFPL = false)
        {
            if (string.IsNullOrEmpty(RwyName))
            {
                return;
            }

            Runway NewDepRunway = GetRunway(RwyName);
            if (NewDepRunway == null)
            {
                return;
            }
            UserSelectedDepRwy = NewDepRunway;
            SetUpForDeparture(FP, UpdateFPL, UserSelectedDepRwy.Name, true);
            FP.Validate();
        }

        
        public Runway ActiveDepartureRunway(P2AEnums.FltPlanType FltPlnType)
        {
            // Any plan type other than VFR maps to the IFR runway.
            return FltPlnType == P2AEnums.FltPlanType.VFR ? VFRDepartureRunway : IFRDepartureRunway;
        }

        
        /// <summary>
        /// An unknown name stores null. The IFR getter may still replace the stored runway on its
        /// next read if it differs from the user selection.
        /// </summary>
        public void SetIFRDepartureRunway(string RWName)
        {
            _ifrDepartureRunway = GetRunway(RWName);
            NotifyPropertyChanged(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(678933));
        }

        public Runway IFRDepartureRunway
        {
            get
            {
                if (_ifrDepartureRunway != null)
                {
                    // A cached runway from another airport is dropped before the rebuild check.
                    if (_ifrDepartureRunway._Airport.IcaoCode != IcaoCode)
                    {
                        _ifrDepartureRunway = null;
                    }
                }
                // The pick is rebuilt when the cache is empty or when a user selection exists that
                // differs from it, so a new selection takes effect on the next read.
                if (_ifrDepartureRunway == null || _ifrDepartureRunway._Airport.IcaoCode != IcaoCode || (UserSelectedDepRwy != null && UserSelectedDepRwy != _ifrDepartureRunway))
                {
                    _ifrDepartureRunway = null;
                    // The user's runway is used only when it belongs to this airport and either
                    // the runway is forced, selection is left to the pilot, or ATC does not assign
                    // SIDs.
                    if (UserSelectedDepRwy != null && UserSelectedDepRwy._Airport.IcaoCode == IcaoCode && (AppSettings.ForceDepRwy || AppSettings.ForcePilotRunwaySelection || !AppSettings.ATCAssignsSIDs))
                    {
                        _ifrDepartureRunway = UserSelectedDepRwy;
                    }
                    else if (P2ASIM.IsConnected && AppSettings.MatchSIMRwy && DataMgr.userAcft != null && DataMgr.userAcft.NearestAirport != null && DataMgr.userAcft.NearestAirport.Equals(this))
                    {
                        // Only the first runway name the simulator reports is used. If it matches
                        // no runway, the pick stays null and the computed path below runs.
                        string simRunwayName = DataMgr.AITrafficMgr.SIMDepartureRunwayNames(IcaoCode).FirstOrDefault();
                        if (!string.IsNullOrEmpty(simRunwayName))
                        {
                            _ifrDepartureRunway = _Runways.Where(x => x.Name == simRunwayName).FirstOrDefault();
                        }
                    }
                    else if (DataMgr.userAcft != null && DataMgr.userAcft.NearestAirport != null && DataMgr.userAcft.NearestAirport.Equals(this) && DataMgr.userAcft.NearestRunway(null) != null && DataMgr.userAcft.NearestRunway(null).PositionOverRunway(DataMgr.userAcft.Position))
                    {
                        _ifrDepartureRunway = DataMgr.userAcft.NearestRunway(null);
                    }
                    if (_ifrDepartureRunway == null)
                    {
                        Runway runway = null;
                        if (DataMgr.userAcft != null && DataMgr.userAcft.acftProfile != null && !DataMgr.userAcft.Position.IsEmpty)
                        {
                            double MinRunwayLenght = DataMgr.userAcft.acftProfile.MinTakeoffRunwayLength;
                            // Departure runways are preferred, with takeoff runways used only when
                            // the departure list is empty.
                            List<Runway> Rwys = ComputeDepartureRunways();
                            if (Rwys == null || Rwys.Count == 0)
                            {
                                Rwys = ComputeTakeoffRunways();
                            }

                            // Nearest qualifying runway to the aircraft, those within the wind
                            // limits (Open) first; null if none is longer than the profile minimum.
                            runway = Rwys.Where(r => r.DistAvailTO > MinRunwayLenght).OrderBy(x => x.RwyState).ThenBy(x => x.Position.DistanceTo(DataMgr.userAcft.Position)).FirstOrDefault();
                        }
                        else
                        {
                            // With no profile or no known position, the longest takeoff runway is
                            // chosen.
                            runway = ComputeTakeoffRunways().OrderBy(x => x.DistAvailTO).LastOrDefault();
                        }
                        if (runway == null)
                        {
                            // If no runway beat the profile minimum, the top-ranked takeoff runway
                            // is used. This stays null when the airport has no takeoff runways.
                            runway = ComputeTakeoffRunways().FirstOrDefault();
                        }
                        _ifrDepartureRunway = runway;
                    }
                }
                return _ifrDepartureRunway;
            }
        }
        
        public List<Runway> IFRDepartureRunways
        {
            get
            {
                if (_ifrDepartureRunways == null)
                {
                    // Built on first read and then reused: landplane departure runways, shortest
                    // first.
                    _ifrDepartureRunways = DepartureRunways.Where(x => x.IsLandplaneRunway).OrderBy(x => x.DistAvailTO).ToList();
                }
                return _ifrDepartureRunways;
            }
        }

        public void SetVFRDepartureRunway(string RWName)
        {
            // An unknown name stores null. The same change notification is raised as in
            // SetIFRDepartureRunway.
            _vfrDepartureRunway = GetRunway(RWName);
            NotifyPropertyChanged(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(678933));
        }
    }
}
