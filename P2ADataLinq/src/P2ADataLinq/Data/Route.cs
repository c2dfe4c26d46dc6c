/*
 * Keeps an ordered flight route as a list of waypoints that are also chained to each other through
 * NextWaypoint and PreviousWaypoint links, and derives legs, per-waypoint targets and route totals
 * from it. Add, AddRange, Insert, InsertRange and Remove edit the list and repair the links at the
 * edited boundaries, while Legs and LastClimbConstrainedWpt compute lazily and cache their
 * results. CalcSpeedsAltitudesAndTracks walks the list in order, writing target altitude, speed,
 * track, leg distance and leg time onto each waypoint and summing them into Distance and ETE. The
 * constraint filters select waypoints by the kind of altitude constraint they carry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public class Route
    {
        // Define private members
        private List<FPLeg> legs_;
        private TimeSpan ETE_;
        private double distance_ = 0;
        /// <summary>
        /// Cached result of LastClimbConstrainedWpt; only a found waypoint is stored, so a null
        /// result is worked out again on each read.
        /// </summary>
        private Wpt lastClimbConstrainedWpt_;

        /// <summary>
        /// Public and mutable, so code that adds or removes through the list directly skips the
        /// link upkeep that the methods below do.
        /// </summary>
        public List<Wpt> Wpts = new List<Wpt>();

        public Route()
        {
        }

        public void Add(Wpt wpt)
        {
            // Only the old tail and the new waypoint are linked; on an empty route wpt keeps
            // whatever links it already had.
            if (Wpts.Count > 0)
            {
                Wpts.Last().NextWaypoint = wpt;
                wpt.PreviousWaypoint = Wpts.Last();
            }
            Wpts.Add(wpt);
        }
        public List<FPLeg> Legs
        {
            get
            {
                if (Wpts != null)
                {
                    if (Wpts.Count > 0)
                    {
                        // The cache is rebuilt only when its count differs from Wpts.Count - 1
                        // (one leg per pair of neighbouring waypoints, so 5 waypoints give 4
                        // legs), so an edit that keeps the waypoint count gets the cached legs
                        // back.
                        if (legs_ == null || legs_.Count != (Wpts.Count - 1))
                        {
                            legs_ = LegHelper.BuildLegs(Wpts);
                        }
                        return legs_;
                    }
                }
                // A null or empty route yields a fresh empty list, which is not cached.
                return new List<FPLeg>();
            }
        }

        // remove TOD waypoint if there is one
        // The client code is expected to recalculate distance, speed and altitude
        // after this method is called
        public void RemoveTOD()
        {
            Wpt tod = GetTOD();
            if (tod != null)
            {
                Remove(tod);
            }
        }
        public Wpt GetTOD()
        {
            // Returns the first waypoint whose Identifier is exactly "T/D", or null if there is
            // none, so RemoveTOD removes at most one.
            return Wpts.Where(wpt => wpt.Identifier == "T/D").FirstOrDefault();
        }
        public void Remove(Wpt wpt)
        {
            if (wpt == null)
            {
                return;
            }

            // A waypoint that is not in this route is ignored and its links are left untouched.
            if (Wpts.Contains(wpt))
            {
                // link up wayponts next to the one to be deleted
                if (wpt.NextWaypoint != null)
                {
                    wpt.NextWaypoint.PreviousWaypoint = wpt.PreviousWaypoint;
                }
                if (wpt.PreviousWaypoint != null)
                {
                    wpt.PreviousWaypoint.NextWaypoint = wpt.NextWaypoint;
                }

                bool result = Wpts.Remove(wpt);
            }
        }

        /// <summary>
        /// Add range of Wpts to end of current route
        /// </summary>
        public void AddRange(IEnumerable<Wpt> newWpts)
        {
            // Only the seam between the current tail and the first new waypoint is linked; links
            // between the new waypoints themselves are used as given. newWpts is enumerated more
            // than once, so a lazy sequence is evaluated again each time.
            if (Wpts.Count > 0 && newWpts.Any())
            {
                Wpts.Last().NextWaypoint = newWpts.First();
                newWpts.First().PreviousWaypoint = Wpts.Last();
            }
            Wpts.AddRange(newWpts);
        }
        public void Insert(int index, Wpt wpt)
        {
            // An index past the end or a null waypoint is silently ignored, while an index equal
            // to Count appends.
            if (index > Wpts.Count || wpt == null)
            {
                return;
            }

            if (index == Wpts.Count)
            {
                wpt.NextWaypoint = null;
                wpt.PreviousWaypoint = Wpts.LastOrDefault();
                if (wpt.PreviousWaypoint != null)
                {
                    wpt.PreviousWaypoint.NextWaypoint = wpt;
                }
            }
            else
            {
                // wpt takes the slot before Wpts[index]: it links to that waypoint's old
                // predecessor, if any, and becomes its new predecessor.
                wpt.NextWaypoint = Wpts[index];
                if (Wpts[index].PreviousWaypoint != null)
                {
                    wpt.PreviousWaypoint = Wpts[index].PreviousWaypoint;
                    wpt.PreviousWaypoint.NextWaypoint = wpt;
                }
                Wpts[index].PreviousWaypoint = wpt;
            }

            Wpts.Insert(index, wpt);
        }
        public void InsertRange(int index, List<Wpt> range)
        {
            // Any index at or past the end appends. Only the seams around range are linked, not
            // the waypoints inside it, and an empty range throws from First or Last whenever the
            // route already has waypoints.
            if (index >= Wpts.Count)
            {
                if (Wpts.Count > 0)
                {
                    Wpts.Last().NextWaypoint = range.First();
                    range.First().PreviousWaypoint = Wpts.Last();
                }

                Wpts.AddRange(range);
                return;
            }

            if (index == 0)
            {
                if (Wpts.Count > 0)
                {
                    Wpts[0].PreviousWaypoint = range.Last();
                    range.Last().NextWaypoint = Wpts.First();
                }

                Wpts.InsertRange(index, range);
                return;
            }

            // Splices range between Wpts[index-1] and Wpts[index]: inserting [X,Y] at 1 into [A,B]
            // links A to X and Y to B, giving A,X,Y,B.
            range.Last().NextWaypoint = Wpts[index];
            range.First().PreviousWaypoint = Wpts[index - 1];
            Wpts[index - 1].NextWaypoint = range.First();
            Wpts[index].PreviousWaypoint = range.Last();
            Wpts.InsertRange(index, range);
        }
        public Route Clone()
        {
            // Legs are not copied; the clone's legs_ starts null and is rebuilt on its first read.
            Route clone = new Route {Distance=Distance};
            clone.ETE = ETE;
            clone.lastClimbConstrainedWpt_ = null;
            // Reading LastClimbConstrainedWpt here may also compute and cache the value on this
            // route.
            if (LastClimbConstrainedWpt != null)
            {
                clone.lastClimbConstrainedWpt_ = LastClimbConstrainedWpt.Clone();
            }

            if (Wpts != null)
            {
                clone.Wpts = new List<Wpt>(Wpts.Count);
                foreach (Wpt wpt in Wpts)
                {
                    // Add links each cloned waypoint to the one cloned before it.
                    clone.Add(wpt.Clone());
                }
            }

            return clone;
        }
        public void RestoreFromClone(Route clone)
        {
        }
        public void Clear()
        {
            // Clears only the list; the removed waypoints keep their links, and
            // lastClimbConstrainedWpt_ is not reset.
            Wpts.Clear();
        }
        public int Count()
        {
            return Wpts.Count;
        }
        public Wpt Last()
        {
            // Returns null instead of throwing on an empty route.
            if (Wpts.Count > 0)
            {
                return Wpts.Last();
            }
            return null;
        }
        public Wpt First()
        {
            if (Wpts.Count > 0)
            {
                return Wpts.First();
            }
            return null;
        }
        public TimeSpan ETE
        {
            get { return ETE_; }
            set { ETE_ = value; }
        }
        public double Distance
        {
            get { return distance_; }
            set { distance_ = value; }
        }

        public int CalcSpeedsAltitudesAndTracks(int CruiseAltitude, int PlanGrndSpeed, Wpt prevWpt)
        {
            // A zero cruise altitude or ground speed, or no preceding waypoint, returns 0 and
            // leaves the waypoints, Distance and ETE unchanged; the speed check also keeps the
            // leg-time division below from using zero.
            if (CruiseAltitude == 0 || PlanGrndSpeed == 0 || prevWpt == null)
            {
                return 0;
            }

            // Altitude carried from waypoint to waypoint: it starts at cruise and then takes each
            // waypoint's TargetAltitude in turn.
            int totalAltitudeGain = CruiseAltitude;
            List<Wpt> Wpts = this.Wpts;

            this.Distance = 0;
            this.ETE = new TimeSpan(0, 0, 0);
            int i = 0;
            while (i < Wpts.Count())
            {
                Wpts[i].TargetAltitudeCalculated = false;
                // Unconstrained waypoints, and those with no TopAltitude whose constraint sorts
                // below UserSet_AtAlt in the enum, inherit the carried altitude; constraint kinds
                // other than the two between kinds keep the TargetAltitude they already had.
                if (Wpts[i].AltitudeConstraint == AltitudeConstraint.None || (Wpts[i].TopAltitude == 0 && Wpts[i].AltitudeConstraint < AltitudeConstraint.UserSet_AtAlt))
                {
                    Wpts[i].TargetAltitude = totalAltitudeGain;
					Wpts[i].TargetAltitudeCalculated = false;
				}
				else if (Wpts[i].AltitudeConstraint == AltitudeConstraint.BetweenAlt1AndAlt2 ||
						 Wpts[i].AltitudeConstraint == AltitudeConstraint.ATC_BetweenAlt1AndAlt2)
				{
					// Cruise, not the carried altitude, is clamped into the band: cruise 35000
					// with bottom 10000 and top 24000 gives max 35000, then min 24000, so 24000.
					Wpts[i].TargetAltitude = Math.Max(CruiseAltitude, Wpts[i].BottomAltitude);
					Wpts[i].TargetAltitude = Math.Min(Wpts[i].TargetAltitude, Wpts[i].TopAltitude);
				}

				totalAltitudeGain = Wpts[i].TargetAltitude;

                // At or below 10000 the speed is capped at 250: a ground speed of 400 gives 250 at
                // 8000 and 400 at 12000.
                if (Wpts[i].TargetAltitude > 10000) Wpts[i].TargetSpeed = PlanGrndSpeed;
                else Wpts[i].TargetSpeed = Math.Min(PlanGrndSpeed, 250);

                if (i == 0)
                {
                    // if track is fixed, don't change it. We just recalc TrackDistance and ETE
                    if (!Wpts[i].IsTrackFixed)
                    {
                        // The first waypoint's track and distance are measured from prevWpt, which
                        // lies outside this route.
                        Wpts[i].Track = prevWpt.Position.BearingToMag(Wpts[i].Position, Wpts[i].MagVar);
                    }
                    Wpts[i].TrackDistance = prevWpt.Position.DistanceTo(Wpts[i].Position);
                }
                else
                {
                    // if track is fixed, don't change it. We just recalc TrackDistance and ETE
                    if (!Wpts[i].IsTrackFixed)
                    {
                        Wpts[i].Track = Wpts[i - 1].Position.BearingToMag(Wpts[i].Position, Wpts[i].MagVar);
                    }
                    Wpts[i].TrackDistance = Wpts[i - 1].Position.DistanceTo(Wpts[i].Position);
                }

                // In the following, we ignore wind and pretend that the track ETE is simply the 
                // ground distance to next waypoint divided by ground speed.
                Wpts[i].TrackETE = new TimeSpan((long)(6e8 * Wpts[i].TrackDistance / (float)Wpts[i].TargetSpeed * 60));

                // The leg time above is in ticks: distance over speed gives hours, times 60 gives
                // minutes, times 6e8 ticks per minute; 120 at 240 gives 0.5 × 60 × 6e8 = 1.8e10
                // ticks, or 30 minutes. Each leg's time and distance then add to the totals reset
                // before the loop.
                ETE = ETE.Add(Wpts[i].TrackETE);
                Distance += Wpts[i].TrackDistance;
                i++;
            }
            // Returns the highest TargetAltitude on the route, or 0 when the route is empty.
            return Wpts.Select(c => c.TargetAltitude).DefaultIfEmpty(0).Max();
        }
        public List<Wpt> AltitudeConstrainedWpts()
        {
            if (Wpts == null || Wpts.Count() == 0)
            {
                // An empty route returns the Wpts list itself rather than a copy; a non-empty one
                // gets a new filtered list.
                return Wpts;
            }

            return Wpts.Where(c => c.AltitudeConstraint != AltitudeConstraint.None).ToList();
        }
        public List<Wpt> AtOrAboveAltitudeConstrainedWpts()
        {
            // The AtAltitude kinds appear both here and in AtOrBelowAltitudeConstrainedWpts, so an
            // "at" waypoint is returned by both.
            return AltitudeConstrainedWpts().Where(c => new AltitudeConstraint[]
            {AltitudeConstraint.AtAltitude, AltitudeConstraint.AboveAltitude, AltitudeConstraint.ATC_AboveAltitude, AltitudeConstraint.ATC_AtAltitude,
             AltitudeConstraint.UserSet_AboveAlt, AltitudeConstraint.UserSet_AtAlt}.Contains(c.AltitudeConstraint)).ToList();
        }
        public List<Wpt> AtOrBelowAltitudeConstrainedWpts()
        {
            return AltitudeConstrainedWpts().Where(c => new AltitudeConstraint[]
            { AltitudeConstraint.AtAltitude, AltitudeConstraint.BelowAltitude, AltitudeConstraint.ATC_BelowAltitude, AltitudeConstraint.ATC_AtAltitude,
            AltitudeConstraint.UserSet_BelowAlt, AltitudeConstraint.UserSet_AtAlt}.Contains(c.AltitudeConstraint)).ToList();
        }
        public List<Wpt> BetweenAltitudeConstrainedWpts()
        {
            // Waypoints whose top or bottom altitude is not positive are left out even when their
            // constraint is a between kind.
            return AltitudeConstrainedWpts().Where(c => new AltitudeConstraint[]
            { AltitudeConstraint.BetweenAlt1AndAlt2, AltitudeConstraint.ATC_BetweenAlt1AndAlt2, AltitudeConstraint.UserSet_BetweenAlt1AndAlt2}.Contains(c.AltitudeConstraint)
                && c.TopAltitude > 0 && c.BottomAltitude > 0).ToList();

        }
        public Wpt LastClimbConstrainedWpt
        {
            get
            {
                // When AppSettings.IgnoreAirwayAltitudeRestrictions is true no search runs and
                // null is returned. Nothing in this class clears a found waypoint, so later edits
                // to Wpts do not change the result.
                if (lastClimbConstrainedWpt_ == null)
                {
                    if (Wpts == null || Wpts.Count() == 0)
                    {
                        return null;
                    }

                    int lastIndex = -1;
                    if (AppSettings.IgnoreAirwayAltitudeRestrictions == false)
                    {
                        lastIndex = Wpts.FindLastIndex(c => c.AltitudeConstraint != AltitudeConstraint.None);
                    }

                    if (lastIndex > -1)
                    {
                        lastClimbConstrainedWpt_ = Wpts[lastIndex];
                    }
                    else
                    {
                        // no altitude constraints
                        return null;
                    }
                }

                return lastClimbConstrainedWpt_;
            }
        }
    }
}
