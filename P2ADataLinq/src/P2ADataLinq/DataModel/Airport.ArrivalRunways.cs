/*
 * Chooses and caches the runways an aircraft is expected to land on at this airport. The
 * ArrivalRunways property builds its list through GetArrivalRunways and rebuilds it only when a
 * forced or pilot selection is missing from the cached list. GetArrivalRunways narrows the landing
 * runways to active ones of the current performance profile. It then tries, in turn, a pilot or
 * flight-plan selection, runways in the configured performance group, runways sorted by aircraft
 * fit and runway state, runways with arrival facilities, and finally a runway expanded to its
 * alternatives, flagging wind and length limits on the user aircraft. Other members filter takeoff
 * and arrival lists, switch the arrival runway on a flight plan and pick the VFR or IFR arrival
 * runway.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        #region Properties

        /// <summary>
        /// GetArrivalRunways may set this. When forcing is on, a value that is not in the cached
        /// ArrivalRunways list triggers a rebuild.
        /// </summary>
        public Runway UserSelectedArrRwy
        {
            get => _userSelectedArrRwy;
            set => _userSelectedArrRwy = value;
        }

        #endregion

        internal List<Runway> GetFilteredTakeoffRunways()
        {
            // Where keeps the sort order, so usable takeoff runways come back longest first.
            return (from Rwy in TakeoffRunways
                    orderby Rwy.Length descending
                    select Rwy).Where(IsUsableTakeoffRunway).ToList();
        }

        #region Arrival Runway assignment logic

        public List<Runway> ArrivalRunways
        {
            get
            {
                // The list is built on first read, or rebuilt when a forced or pilot runway is set
                // but absent from it so that a new selection is picked up. Otherwise the same list
                // instance is returned each time.
                if (_arrivalRunways == null || ((AppSettings.ForceArrRwy || AppSettings.ForcePilotRunwaySelection) && UserSelectedArrRwy != null && !_arrivalRunways.Contains(UserSelectedArrRwy)))
                {
                    _arrivalRunways = new List<Runway>();
                    _arrivalRunways.AddRange(GetArrivalRunways());
                }
                return _arrivalRunways;
            }
        }

        private List<Runway> GetArrivalRunways()
        {
            if (LandingRunways.Count == 0)
            {
                return new List<Runway>();
            }
            // Only active runways of the current performance profile are kept, longest first, and
            // every later step works from this list.
            List<Runway> FilteredRunways = (from Rwy in LandingRunways
                                                        orderby Rwy.Length descending
                                                        where Rwy.IsActive && Rwy.PrfProfile == AppSettings.PerfProfile
                                                        select Rwy).ToList();
            if (FilteredRunways.Count() == 0)
            {
                return new List<Runway>();
            }
            if (ATCMgr.ForceArrRwy || ATCMgr.ForcePilotRunwaySelect)
            {
                // A default is chosen only when the pilot's choice differs from the flight plan's
                // arrival runway and the plan ends here without an arrival runway.
                if (UserSelectedArrRwy == null || UserSelectedArrRwy != DataMgr.GPSFltPlan.ArrivalRwy)
                {
                    if (DataMgr.GPSFltPlan.DestinationAirportICAO == IcaoCode && DataMgr.GPSFltPlan.ArrivalRwy == null)
                    {
                        // Sorting by ranking descending and taking the last entry gives the lowest
                        // PerformanceRanking. The sort is stable over the longest-first list, so
                        // among equal rankings the shortest wins: runways of 3000 m (rank 1), 2500
                        // m (rank 1) and 2000 m (rank 2) yield the 2500 m runway.
                        UserSelectedArrRwy = (from R in (from Rwy in FilteredRunways
                                                         orderby Rwy.PerformanceRanking descending
                                                         select Rwy)
                                              select R).LastOrDefault();
                        // The same runway also becomes the departure selection.
                        UserSelectedDepRwy = UserSelectedArrRwy;
                    }
                }
                if (UserSelectedArrRwy != null)
                {
                    // A selection belonging to another airport is ignored, and selection continues
                    // below.
                    if (UserSelectedArrRwy._Airport.IcaoCode == IcaoCode)
                    {
                        return GetRunwaysByActiveDirection(UserSelectedArrRwy);
                    }
                }
            }

            // Runways in the configured performance group win outright and are returned longest
            // first.
            List<Runway> FrontRunways = FilteredRunways.Where(Rwy => Rwy.IsActive && Rwy.PerformanceGroup == AppSettings.RunwayPerformanceGroup).ToList();
            if (FrontRunways.Count > 0)
            {
                return FrontRunways;
            }

            List<Runway> SortedRunways = new List<Runway>();

            if (AircraftProfileMgr.CurrentAcftProfile != null)
            {
                // Each orderby clause re-sorts the whole list, and stable sorting keeps the
                // earlier keys as tie-breakers. The effective order is therefore length
                // descending, then rounded heading deviation, then ranking, then group.
                SortedRunways = (from AcftPerfSort in FilteredRunways
                                 where AcftPerfSort.IsActive
                                 orderby AcftPerfSort.PerformanceRanking, AcftPerfSort.PerformanceGroup
                                 orderby Math.Round(AcftHdgDeviation(AcftPerfSort), 0)
                                 orderby AcftPerfSort.Length descending
                                 select AcftPerfSort).ToList();
                if (SortedRunways.Count == 0)
                {
                    SortedRunways = (from AcftPerfSort in FilteredRunways
                                     where AcftPerfSort.IsActive && AcftPerfSort.PrfProfile == ACFTPRF.All
                                     orderby AcftPerfSort.PerformanceRanking, AcftPerfSort.PerformanceGroup
                                     orderby Math.Round(AcftHdgDeviation(AcftPerfSort), 0)
                                     orderby AcftPerfSort.Length descending
                                     select AcftPerfSort).ToList();
                }
            }
            else
            {
                // Without an aircraft profile, runways whose heading deviation exceeds the
                // configured maximum are dropped. The rest are ordered longest first, then by
                // performance group.
                SortedRunways = (from AcftPerfSort in FilteredRunways
                                 where AcftPerfSort.IsActive && AcftHdgDeviation(AcftPerfSort) <= AppSettings.AircraftHeadingMaxDeviation
                                 orderby AcftPerfSort.PerformanceGroup
                                 orderby AcftPerfSort.Length descending
                                 select AcftPerfSort).ToList();
            }

            Runway SelectedRwy;
            List<Runway> RetVal;

            if (SortedRunways.Count > 0)
            {
                // Open or Limited runways are preferred, Open (within the wind limits) first, then
                // the longest and then the nearest. If none qualify, the top sorted runway is used
                // even though its state is neither.
                SelectedRwy = ((from WindRetSorted in SortedRunways.Where(R => R.RwyState == RunwayState.Open || R.RwyState == RunwayState.Limited).ToList()
                                orderby Math.Round(DistFrom(RunwayDestination.Air, WindRetSorted), 0)
                                orderby WindRetSorted.Length descending
                                orderby WindRetSorted.RwyState
                                select WindRetSorted).FirstOrDefault()) ?? SortedRunways.First();
                // The helper receives the full sorted list together with the chosen runway, not
                // the chosen runway alone.
                RetVal = GetRunwaysByActiveDirection(SortedRunways, SelectedRwy);
                return RetVal;
            }

            //If we got here, then we need to get the best runway from the whole list of arrival runways.
            List<Runway> SortedRunways2 = new List<Runway>();
            // This point is reached only when nothing qualified above. Runways with arrival
            // facilities are ordered longest first, then by group and ranking, and only the best
            // one is returned.
            FrontRunways = (from HrwArr in FilteredRunways
                            where HrwArr.HasArrivalFacilities
                            orderby HrwArr.Length descending, HrwArr.PerformanceGroup, HrwArr.PerformanceRanking
                            select HrwArr).ToList();

            if (FrontRunways.Count == 0)
            {
                FrontRunways = (from HrwArr in FilteredRunways
                                where HrwArr.HasArrivalFacilities && HrwArr.PrfProfile == ACFTPRF.All
                                orderby HrwArr.Length descending, HrwArr.PerformanceGroup, HrwArr.PerformanceRanking
                                select HrwArr).ToList();
            }

            if (FrontRunways.Count > 0)
            {
                SortedRunways2.Add(FrontRunways.First());
                return SortedRunways2;
            }

            List<Runway> DegreeRunways = (from AcDev in FilteredRunways
                                          orderby AcDev.Length descending, AcDev.PerformanceRanking
                                          select AcDev).ToList();
            // The first runway in longest-first order whose expansion yields more than one runway
            // is returned. The user aircraft flags are only ever set to true here, never cleared.
            foreach (Runway RwyX in DegreeRunways)
            {
                List<Runway> ExpandedList = GetExpandedRunways(RwyX);

                if (ExpandedList.Count > 1)
                {
                    if (ExpandedList.Any(Rwy => Rwy.IsTailwind))
                    { DataMgr.userAcft.MaxTailwindExceeded = true; }

                    if (ExpandedList.Any(Rwy => Rwy.IsCrosswind))
                    { DataMgr.userAcft.MaxCrosswindExceeded = true; }

                    if (ExpandedList.Any(Rwy => Rwy.RwyState == RunwayState.Closed))
                    { DataMgr.userAcft.MinLandingRunwayLengthFailed = true; }

                    return ExpandedList;
                }
            }
            // FilteredRunways is non-empty at this point, so First does not throw. The expansion
            // of the longest runway is returned even if it holds one entry or none, after the same
            // flag checks.
            Runway RwyZ = DegreeRunways.First();
            var RwyN = GetExpandedRunways(RwyZ);

            if (RwyN.Any(Z=>Z.IsTailwind))
            { DataMgr.userAcft.MaxTailwindExceeded = true; }

            if (RwyN.Any(Z => Z.IsCrosswind))
            { DataMgr.userAcft.MaxCrosswindExceeded = true; }

            if (RwyN.Any(Z => Z.RwyState == RunwayState.Closed))
            { DataMgr.userAcft.MinLandingRunwayLengthFailed = true; }

            return RwyN;
        }

        private List<Runway> GetFilteredArrivalRunways()
        {
            // An empty cached list is returned as the same instance, not a copy.
            if (ArrivalRunways.Count == 0)
            {
                return ArrivalRunways;
            }
            // Two orderby clauses make PerformanceRanking the primary key, with length descending
            // breaking ties. Reading ArrivalRunways here may rebuild the cache first.
            return (from Rwy in ArrivalRunways
                    where Rwy.IsActive && Rwy.PrfProfile == AppSettings.PerfProfile
                    orderby Rwy.Length descending
                    orderby Rwy.PerformanceRanking
                    select Rwy).ToList();
        }

        public void ChangeArrivalRunway(FltPlan FP, string RwyName, bool UpdateFPL = false)
        {
            // The active approach type is carried over so that only the runway changes, and the
            // plan is validated after setup.
            var Approach = FP.ActiveApproach.TypeStr;
            SetUpForArrival(FP, UpdateFPL, RwyName, Approach);
            bool IsValidFP = FP.Validate();
        }

        /// <summary>
        /// Any plan type other than VFR gets the IFR arrival runway.
        /// </summary>
        public Runway ActiveArrivalRunway(FltPlanType FltPlnType) => FltPlnType == FltPlanType.VFR ? VFRArrivalRunway : IFRArrivalRunway;

        #endregion
    }

/* End of Class */
}
/* End of namespace */
