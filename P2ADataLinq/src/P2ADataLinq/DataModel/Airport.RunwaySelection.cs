/*
 * Chooses the runway this airport uses for IFR arrivals, VFR arrivals and departures, and caches
 * each choice in the partial class's private fields. IFRArrivalRunway is worked out lazily and
 * tries sources in order: a pilot-selected runway when settings allow it, then the runway the
 * simulator reports, then a pick from IFRArrivalRunways within the aircraft profile's wind limits,
 * then the longest arrival runway. SetIFRArrivalRunway and SetVFRArrivalRunway write the cached
 * fields directly and raise a change notice for ATCMgrDisplay. The runway lists are cached and
 * rebuilt only under the conditions their getters test.
 */
using LinqToDB.Mapping;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        /// <summary>
        /// Current assigned runway.
        /// *OR* What the ATC Likely Will Assign In The Future based on nav approaches,
        /// using airport active runway, and exiting heading when not deferring to ATC selection.
        /// 
        /// **NOTE** Save 'ArrivalRunway' for future use (logging).
        /// </summary>
        public Runway IFRArrivalRunway
        {
            get
            {
                // && binds tighter than ||, so this recomputes when nothing is cached, or when a
                // user selection exists and differs from the cached runway.
                if (this._ifrArrivalRunway == null || this.UserSelectedArrRwy != null && this.UserSelectedArrRwy != this._ifrArrivalRunway)
                {
                    // As a pilot, we can force this to be a specific runway.
                    if (this.UserSelectedArrRwy != null)
                        if (ATCMgr.ForceArrRwy || AppSettings.ForcePilotRunwaySelection || !AppSettings.ATCAssignsApproaches && !AppSettings.ATCAssignsSTARs)
                            if (this.UserSelectedArrRwy.Approaches.Count > 0)
                                if (this.UserSelectedArrRwy._Airport.IcaoCode == this.IcaoCode)
                                {
                                    // The user runway is taken only when a force setting is on or
                                    // ATC assigns neither approaches nor STARs. It must also have
                                    // at least one approach and belong to this airport by ICAO
                                    // code.
                                    this._ifrArrivalRunway = this.UserSelectedArrRwy;
                                    return this._ifrArrivalRunway;
                                }


                    // Preceive an MSFS ATC is assigning a runway
                    if (P2ASIM.IsConnected)
                        if (AppSettings.MatchSIMRwy)
                        {
                            // Only the first name the simulator reports is used.
                            var rwName = DataMgr.AITrafficMgr.SIMArrivalRunwayNames(IcaoCode).FirstOrDefault();

                            if (!string.IsNullOrEmpty(rwName))
                            {
                                // The name must match exactly. If no runway matches, the field
                                // becomes null and the guessing below runs.
                                this._ifrArrivalRunway = this._Runways.Where(c => c.Name == rwName).FirstOrDefault();
                            }
                        }


                    // We guess based on likely approaches.
                    if (this._ifrArrivalRunway == null)
                    {
                        if (DataMgr.userAcft != null)
                        {
                            // Without a profile both limits are 0, so the limit filters pass only
                            // runways whose factors are below zero.
                            var acftTw = AircraftProfileMgr.CurrentAcftProfile == null ? 0 : AircraftProfileMgr.CurrentAcftProfile.MaxTailwind;
                            var acftCw = AircraftProfileMgr.CurrentAcftProfile == null ? 0 : AircraftProfileMgr.CurrentAcftProfile.MaxCrosswind;

                            var selIfr = this.IFRArrivalRunways.ToList();

                            // Clearing the cache makes IFRArrivalRunways filter ArrivalRunways
                            // again on its next read.
                            _ifrArrivalRunways = null;

                            // Every branch that assigns also breaks. The loop repeats only when
                            // the list is empty or its single runway is outside the limits, and
                            // each pass reads the same cached list.
                            for (int i = 0; i < 10 && this._ifrArrivalRunway == null; i++)
                            {
                                // If airline/bizjet, try to find longest RW to accomodate.
                                if (this.IFRArrivalRunways.Count() > 1)
                                {
                                    // For these types, ILS runways skip the wind limits, but all
                                    // candidates need at least DESCENTtoLANDING_DIST of length.
                                    // LastOrDefault takes the longest, and among equal lengths the
                                    // smallest LeftCrosswindFactor. For example, two 9000 runways
                                    // with factors 3 and 5 give the one with 3.
                                    if (new AircraftType[] { AircraftType.Airliner, AircraftType.BizJet, AircraftType.Commuter }
                                       .Contains(DataMgr.userAcft.acftProfile.AcftType))
                                    {
                                        // Find longest runway, then most left crosswind factor
                                        this._ifrArrivalRunway = this.IFRArrivalRunways
                                            .Where(rw => ((rw.TailwindFactor < acftTw && rw.AbsCrosswindFactor < acftCw)
                                                        || rw.HasILS)
                                                        && rw.Length >= ATCMgr.DESCENTtoLANDING_DIST)
                                            .OrderBy(rw => rw.Length)
                                                    .ThenByDescending(rw => rw.LeftCrosswindFactor).LastOrDefault();
                                        break;
                                    }
                                    // Find runway within limits with least tailwind
                                    this._ifrArrivalRunway = this.IFRArrivalRunways
                                        .Where(rw => rw.TailwindFactor < acftTw && rw.AbsCrosswindFactor < acftCw)
                                        .OrderByDescending(rw => rw.AbsTailwindFactor).LastOrDefault();
                                    // For other types the descending sort plus LastOrDefault gives
                                    // the smallest absolute tailwind. For example, factors 4 and
                                    // -2 pick the -2 runway. A null result still breaks.
                                    break;
                                }

                                // A lone runway is accepted only if it is inside both profile
                                // limits.
                                if (this.IFRArrivalRunways.Count == 1)
                                {
                                    if (this.IFRArrivalRunways[0].TailwindFactor < acftTw)
                                        if (this.IFRArrivalRunways[0].AbsCrosswindFactor < acftCw)
                                        {
                                            this._ifrArrivalRunway = this.IFRArrivalRunways[0];
                                            break;
                                        }
                                }
                            }

                            // The fallback ignores wind and takes the longest runway of at least
                            // DESCENTtoLANDING_DIST. It stays null if none is that long.
                            if (this._ifrArrivalRunway == null)
                            {
                                var rws = this.ArrivalRunways.Where(rw => rw.Length >= ATCMgr.DESCENTtoLANDING_DIST).ToList();

                                this._ifrArrivalRunway = rws.OrderBy(c => c.Length).LastOrDefault();

                            }
                        }
                        else
                        {
                            // Default is last (longest) runway.
                            var rws = this.ArrivalRunways.Where(rw => rw.Length >= ATCMgr.DESCENTtoLANDING_DIST).ToList();

                            this._ifrArrivalRunway = rws.OrderBy(c => c.Length).LastOrDefault();

                        }
                    }

                }

                // The result may be null. Callers must handle that.
                return this._ifrArrivalRunway;
            }
        }

        /// <summary>
        /// Filtered list of landing runways
        /// </summary>
        public List<Runway> IFRArrivalRunways
        {
            get
            {
                // The fixed limit of 10 is used here, not the aircraft profile. The list is sorted
                // from shortest to longest and kept until the arrival getter clears it.
                if (this._ifrArrivalRunways == null)
                    this._ifrArrivalRunways = this.ArrivalRunways.Where(rw =>
                    rw.TailwindFactor < 10 && rw.AbsCrosswindFactor < 10).OrderBy(rw => rw.Length).ToList();


                return this._ifrArrivalRunways;
            }
        }

        /// <summary>
        /// A found name is kept as given. An empty name, or a name GetRunway cannot resolve, falls
        /// back to SetGoodILSRunway over the filtered list.
        /// </summary>
        public void SetIFRArrivalRunway(string RWName = "")
        {
            // ATC given RW assignment
            if (!string.IsNullOrEmpty(RWName))
                this._ifrArrivalRunway = this.GetRunway(RWName);

            if (this._ifrArrivalRunway == null || string.IsNullOrEmpty(RWName))
            {
                this._ifrArrivalRunway = this.SetGoodILSRunway(IFRArrivalRunways);
            }

            NotifyPropertyChanged(nameof(ATCMgrDisplay));

            return;
        }

        /// <summary>
        /// Make sure we BY PREFERENCE do not pick an Existing ILS runway.
        /// </summary>
        private Runway SetGoodILSRunway(List<Runway> rws)
        {
            // A single runway is returned even if it has ILS.
            if (rws.Count == 1)
                return rws[0];

            // Every pass computes the same list, so the loop either returns on its first pass or
            // ends with null.
            for (var i = 0; i < 11; i++)
            {
                var rl = rws.Where(rw => !rw.HasILS).ToList();

                if (rl.Count() > 1)
                {
                    // DataMgr.userAcft must be set whenever two or more non-ILS runways remain.
                    if (new AircraftType[] { AircraftType.Airliner, AircraftType.BizJet, AircraftType.Commuter }
                               .Contains(DataMgr.userAcft.acftProfile.AcftType))
                    {
                        // Picks the longest runway, and among equal lengths the one with the
                        // smallest AbsCrosswindFactor.
                        return rl.OrderBy(rw => rw.Length).ThenByDescending(rw => rw.AbsCrosswindFactor).LastOrDefault();
                    }

                    // Picks the runway with the smallest AbsTailwindFactor.
                    return rl.OrderByDescending(rw => rw.AbsTailwindFactor).LastOrDefault();
                }


                if (rl.Count == 1)
                    return rl[0];

            }

            // Reached for an empty list, or when every runway in a list of two or more has ILS.
            return null;
        }

        public void SetVFRArrivalRunway(string RWName)
        {
            // There is no fallback, so an unresolved name stores null.
            this._vfrArrivalRunway = this.GetRunway(RWName);
            NotifyPropertyChanged(nameof(this.ATCMgrDisplay));
        }

        public List<Runway> DepartureRunways
        {
            get
            {
                // Besides a null cache, a rebuild needs a force setting, a flight plan departing
                // from this airport, and a user runway missing from the list. A rebuild can
                // include that runway only if it is in _Runways.
                if (this._departureRunways == null ||
                    (AppSettings.ForcePilotRunwaySelection || AppSettings.ForceDepRwy) && (DataMgr.GPSFltPlan.DepartureAirportICAO == this.IcaoCode && this.UserSelectedDepRwy != null)
                    && !this._departureRunways.Contains(this.UserSelectedDepRwy))
                {
                    this._departureRunways = new List<Runway>();

                    // The departure list holds every runway of the airport, with no wind or length
                    // filtering.
                    this._departureRunways.AddRange(this._Runways);
                }



                return this._departureRunways;
            }
        }


    }
}
