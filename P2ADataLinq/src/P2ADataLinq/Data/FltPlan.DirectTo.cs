using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Builds the direct-to plan on a clone, so this plan's own routes are only replaced at the
        /// end, by the clone's. Any early return leaves this plan untouched.
        /// </summary>
        public DirectToResult CreateDirectToFPL(GeoPoint CurPos, Wpt NextWpt, Wpt DirectToWpt, bool IgnoreTODPosition = false)
        {
            // The clone is made before the input checks, so it is also made for calls that return
            // InvalidInput.
            FltPlan bFPL = this.Clone(true);
            if (CurPos == null || DirectToWpt == null)
            {
                return DirectToResult.InvalidInput;
            }
            //Remove all waypoints with identifier "dct" and remove them from the list.
            int X = bFPL.FullRoute.RemoveAll(p => p.Identifier.ToLower() == "dct");
            int XX = bFPL.DisplayRoute.RemoveAll(p => p.Identifier.ToLower() == "dct");

            int Alt = 0;
            // The altitude is chosen from the live aircraft when possible. Airborne altitude is
            // rounded to the nearest 100 ft, so 12,345.6 ft becomes 12,300 and 12,350 ft becomes
            // 12,400.
            if (DataMgr.userAcft != null)
            {//always have something in the user aircraft object.. but in MSFS it will be null unless something is filled in
                if (DataMgr.userAcft.OnGround == false)
                {//if the user isn't on the ground, round to the nearest 100ft
                    Alt = Convert.ToInt32(Math.Round(DataMgr.userAcft.AltMSL / 100d, 0) * 100);
                }
                else
                {//if the user is on the ground, use their cruise alt planned

                    //if the fpl doesn't have a cruise alt then use the minimum enroute height above ground
                    if (bFPL.CruiseAltitude > 0)
                    {
                        Alt = bFPL.CruiseAltitude;
                    }
                    else
                    {
                        // On the ground with no cruise altitude, the aircraft is given a minimum
                        // enroute height above the field. For example, field 500 plus minimum
                        // 1,500 gives 2,000.
                        Alt = DataMgr.userAcft.GroundElevation + ATCMgr.MinEnrouteAGL;
                    }
                }
            }
            else
            {
                //if the fpl doesn't have a cruise alt then use the minimum enroute height above ground
                if (bFPL.CruiseAltitude > 0)
                {
                    Alt = bFPL.CruiseAltitude;
                }
                else
                {
                    // This branch runs when userAcft is null, so the ground-elevation fallback
                    // reads a member of a null object.
                    Alt = DataMgr.userAcft.GroundElevation + ATCMgr.MinEnrouteAGL;
                }
            }

            Wpt aWpt = new Wpt() { Position = CurPos };
            aWpt.Name = "AIRCRAFT";
            aWpt.Identifier = "AC";
            aWpt.TargetAltitude = Alt;
            aWpt.Type = WptType.Named;
            aWpt.OwnerType = WptOwnerType.Route;

            int TODIndex = bFPL.FullRoute.IndexOf(bFPL.TODWaypoint);

            if (NextWpt != null)
            {
                // A "DCT" placeholder is never a real target, so the waypoint after it is used for
                // the index checks.
                if (NextWpt.Identifier == "DCT")
                {
                    NextWpt = NextWpt.NextWaypoint;
                }
            }

            // The clone holds copies of this plan's waypoints: the next waypoint is looked up as its copy there.
            NextWpt = bFPL.FullRoute.Find(w => w.Matches(NextWpt)) ?? NextWpt;
            int NextWptIndex = bFPL.FullRoute.IndexOf(NextWpt);
            // Direct-to is refused once the top-of-descent waypoint lies before the next waypoint.
            // For example, TOD at index 5 and next waypoint at index 7 gives Disapproved. When
            // either index is -1 the check never refuses, so a plan without a TOD always passes
            // here.
            if (TODIndex > -1)
            {
                if (TODIndex < NextWptIndex)
                {
                    return DirectToResult.Disapproved;
                }
            }

            bFPL.DisplayRoute.FindLastIndex(p => p.Type == WptType.Runway);


            // Origin-owned waypoints are removed so that the departure airport cannot be matched
            // as the next waypoint or as the target.
            int X2 = bFPL.FullRoute.RemoveAll(p => p.OwnerType == WptOwnerType.Origin);
            int XX2 = bFPL.DisplayRoute.RemoveAll(p => p.OwnerType == WptOwnerType.Origin);


            // The target is matched by identifier, not by reference. The first waypoint with the
            // same identifier is used, and the approach waypoints are searched only when the route
            // has none.
            Wpt aWptReplacementWpt = bFPL.FullRoute.Find(p => p.Identifier == DirectToWpt.Identifier);
            if (aWptReplacementWpt == null)
            {
                if (bFPL.ActiveApproach != null)
                {
                    aWptReplacementWpt = bFPL.ActiveApproach.NamedWpts.Find(p => p.Identifier == DirectToWpt.Identifier);
                }
            }
            // Reached when the target is on neither the route nor the approach, or when the next
            // waypoint is not in FullRoute. Only an airport target goes on, becoming the new
            // destination with the nearest airport as departure. Anything else is InvalidInput.
            if (aWptReplacementWpt == null || NextWptIndex < 0)
            { //if we are direct to something not on the route and not in our next waypoint is -1 then we likely don't have a next waypoint so this has to be a direct to waypoint
                if (DirectToWpt.Type == WptType.Airport)
                {//make sure the direct to wpt isn't an airport... if so, we make it our destination and change the destination and departure airports for the route
                    bFPL.DepartureAirport = Data.DataMgr.userAcft.NearestAirport;
                    bFPL.DestinationWpt = DirectToWpt;
                    bFPL.DestinationAirport = Data.DataMgr.GetAirport(DirectToWpt.Identifier);
                }
                else
                {
                    return DirectToResult.InvalidInput;
                }
            }

            if (aWptReplacementWpt != null && aWptReplacementWpt.OwnerType == WptOwnerType.SID)
            { //if we are direct to in a SID wpt not in the current route, remove all wpts from nowtwpt to that wpt 
                if (bFPL.ActiveSID == null)
                { //this should never happen, but just in case
                    return DirectToResult.InvalidInput;
                }
                //if our selected waypoint and our next waypoint are in the same route type then copy them
                if (NextWpt.OwnerType == WptOwnerType.SID || NextWpt.Identifier == bFPL.DepartureAirportICAO)
                {
                    int NextWptIndex2 = bFPL.ActiveSID.FullWpts.IndexOf(NextWpt);
                    int WptIndex2 = bFPL.ActiveSID.FullWpts.IndexOf(aWptReplacementWpt);
                    // Drops the SID waypoints from the next waypoint through the target. For
                    // example, next at 2 and target at 4 removes 3 items (2, 3, 4). The target
                    // must not come before the next waypoint, or the count is negative and
                    // RemoveRange throws.
                    bFPL.ActiveSID.FullWpts.RemoveRange(NextWptIndex2, (WptIndex2 - NextWptIndex2) + 1);
                }
                else
                {
                    return DirectToResult.InvalidInput;
                }
            }
            else if (aWptReplacementWpt != null && aWptReplacementWpt.OwnerType == WptOwnerType.Route)
            { //if we are direct to in a route wpt not in the current route, remove all wpts from nowtwpt to that wpt 
                if (NextWpt.OwnerType == WptOwnerType.SID)
                {
                    if (bFPL.ActiveSID == null)
                    { //this should never happen, but just in case
                        return DirectToResult.InvalidInput;
                    }
                    int NextWptIndex2 = bFPL.ActiveSID.FullWpts.IndexOf(NextWpt);
                    // The rest of the SID is cut from the next waypoint to its end. The route is
                    // then cut up to and including the target, so flying resumes after it.
                    bFPL.ActiveSID.FullWpts.RemoveRange(NextWptIndex2, bFPL.ActiveSID.FullWpts.Count - NextWptIndex2);

                    int WptIndex2 = bFPL.route.Wpts.IndexOf(aWptReplacementWpt);
                    bFPL.route.Wpts.RemoveRange(0, WptIndex2 + 1);
                }
                else if (NextWpt.OwnerType == WptOwnerType.Route)
                {//both our selected waypoint and our next waypoint are in the route so just remove the waypoints as normal
                    int NextWptIndex2 = bFPL.route.Wpts.IndexOf(NextWpt);
                    int AIndex = bFPL.route.Wpts.IndexOf(aWptReplacementWpt);
                    bFPL.route.Wpts.RemoveRange(NextWptIndex2, AIndex - NextWptIndex2 + 1);
                }
                else
                {
                    return DirectToResult.InvalidInput;
                }
            }
            else if (aWptReplacementWpt != null && aWptReplacementWpt.OwnerType == WptOwnerType.STAR)
            { //if we are direct to in a STAR wpt not in the current route, remove all wpts from nowtwpt to that wpt 
                if (bFPL.ActiveSTAR == null)
                { //this should never happen, but just in case
                    return DirectToResult.InvalidInput;
                }
                //if our selected waypoint and our next waypoint are in the same route type then copy them
                if (NextWpt.OwnerType == WptOwnerType.STAR)
                {
                    int NextWptIndex2 = bFPL.ActiveSTAR.FullWpts.IndexOf(NextWpt);
                    int WptIndex2 = bFPL.ActiveSTAR.FullWpts.IndexOf(aWptReplacementWpt);
                    bFPL.ActiveSTAR.FullWpts.RemoveRange(NextWptIndex2, WptIndex2 - NextWptIndex2 + 1);
                }
                else if (NextWpt.OwnerType == WptOwnerType.Route)
                {
                    //if NextWpt is route, we are changing it to be a STAR
                    int NextWptIndex2 = bFPL.route.Wpts.IndexOf(NextWpt);
                    // Leaving the enroute route for a STAR: the route is cut from the next
                    // waypoint to its end, then the STAR is cut up to and including the target.
                    bFPL.route.Wpts.RemoveRange(NextWptIndex2, bFPL.route.Wpts.Count - NextWptIndex2);
                    int WptIndex2 = bFPL.ActiveSTAR.FullWpts.IndexOf(aWptReplacementWpt);
                    bFPL.ActiveSTAR.FullWpts.RemoveRange(0, WptIndex2 + 1);

                }
                else
                {
                    return DirectToResult.InvalidInput;
                }
            }
            else if (aWptReplacementWpt != null && aWptReplacementWpt.OwnerType == WptOwnerType.APPR)
            { //if we are direct to in an approach wpt not in the current route, remove all wpts from nowtwpt to that wpt 
                if (bFPL.ActiveApproach == null)
                { //this should never happen, but just in case
                    return DirectToResult.InvalidInput;
                }
                //if our selected waypoint and our next waypoint are in the same route type then copy them
                if (NextWpt.OwnerType == WptOwnerType.APPR)
                {
                    int NextWptIndex2 = bFPL.ActiveApproach.FullWpts.IndexOf(NextWpt);
                    int WptIndex2 = bFPL.ActiveApproach.FullWpts.IndexOf(aWptReplacementWpt);
                    bFPL.ActiveApproach.FullWpts.RemoveRange(NextWptIndex2, WptIndex2 - NextWptIndex2 + 1);
                }
                else if (NextWpt.OwnerType == WptOwnerType.STAR)
                {
                    int NextWptIndex2 = bFPL.ActiveSTAR.FullWpts.IndexOf(NextWpt);
                    // The count is taken from this plan's ActiveSTAR, while the indexes come from
                    // the clone's STAR. The two lists must be the same length for the range to
                    // stay in bounds.
                    bFPL.ActiveSTAR.FullWpts.RemoveRange(NextWptIndex2, ActiveSTAR.FullWpts.Count - NextWptIndex2);
                    int WptIndex2 = bFPL.ActiveApproach.FullWpts.IndexOf(aWptReplacementWpt);
                    bFPL.ActiveApproach.FullWpts.RemoveRange(0, WptIndex2 + 1);
                }
                else if (NextWpt.OwnerType == WptOwnerType.Route)
                {
                    //if NextWpt is route, we are changing it to be a APPR
                    bFPL.ActiveSTAR = null;
                    int NextWptIndex2 = bFPL.route.Wpts.IndexOf(NextWpt);
                    bFPL.route.Wpts.RemoveRange(NextWptIndex2, bFPL.route.Wpts.Count - NextWptIndex2);
                    int WptIndex2 = bFPL.ActiveApproach.FullWpts.IndexOf(aWptReplacementWpt);
                    bFPL.ActiveApproach.FullWpts.RemoveRange(0, WptIndex2 + 1);
                }
                else if (NextWpt.OwnerType == WptOwnerType.SID)
                {
                    //if NextWpt is SID, we are changing it to be a APPR
                    bFPL.ActiveSTAR = null;
                    bFPL.ActiveSID = null;
                    bFPL.route.Wpts.Clear();
                    int WptIndex2 = bFPL.ActiveApproach.FullWpts.IndexOf(aWptReplacementWpt);
                    // Trims NamedWpts, using an index found in FullWpts, and keeps the target
                    // itself, unlike the other branches, which remove the target as well.
                    bFPL.ActiveApproach.NamedWpts.RemoveRange(0, WptIndex2);

                }
                else
                {
                    return DirectToResult.InvalidInput;
                }
            }
            else
            { //this is a direct to for something not on the route and a next waypoint (which means its in the middle of the route and not on the origin or destination) - so create the new wpt
                //we are creating an active route wpt directly to the item selected
                aWptReplacementWpt = new Wpt(DataMgr.userAcft.Position, "DCT", null, DataMgr.userAcft.MagVar, null);

                bFPL.AddWpt(aWptReplacementWpt, AirwayType.Direct);
                bFPL.AddWpt(DirectToWpt, AirwayType.Direct);
                bFPL.FullRoute.Add(aWptReplacementWpt);
                bFPL.FullRoute.Add(DirectToWpt);
                bFPL.DisplayRoute.Add(aWptReplacementWpt);
                bFPL.DisplayRoute.Add(DirectToWpt);
                NextWpt = DirectToWpt;
            }

            // Removes the next waypoint through the replacement waypoint from the flat list. When
            // the replacement is absent, only the next waypoint is removed. The same trimming is
            // repeated on DisplayRoute below, because the two lists hold separate indexes.
            int FIndex = bFPL.FullRoute.IndexOf(aWptReplacementWpt); //.NextWpt only goes over 1 level, we need to travel to either a SID, STAR or the target
            int NextWptIndex22 = bFPL.FullRoute.IndexOf(NextWpt); //.NextWpt only goes over 1 level, we need to travel to either a SID, STAR or the target
            if (FIndex != -1 && NextWptIndex22 != -1)
            {
                bFPL.FullRoute.RemoveRange(NextWptIndex22, FIndex - NextWptIndex22 + 1);
            }
            else if (NextWptIndex22 != -1)
            {
                bFPL.FullRoute.RemoveAt(NextWptIndex22);
            }


            FIndex = bFPL.DisplayRoute.IndexOf(aWptReplacementWpt); //.NextWpt only goes over 1 level, we need to travel to either a SID, STAR or the target
            NextWptIndex22 = bFPL.DisplayRoute.IndexOf(NextWpt); //.NextWpt only goes over 1 level, we need to travel to either a SID, STAR or the target
            if (FIndex != -1 && NextWptIndex22 != -1)
            {
                bFPL.DisplayRoute.RemoveRange(NextWptIndex22, FIndex - NextWptIndex22 + 1);
            }
            else if (NextWptIndex22 != -1)
            {
                bFPL.DisplayRoute.RemoveAt(NextWptIndex22);
            }

            // The clone's routes are copied back into this plan whenever the clone holds a route.
            if (bFPL.FullRoute.Count > 0)
            {
                FullRoute = bFPL.FullRoute;
                DisplayRoute = bFPL.DisplayRoute;
                NextWpt = bFPL.NextWpt;
            }
            return DirectToResult.Approved;
        }

        private bool FindCruiseAltWpt(Wpt aWpt)
        {
            // Returns true for a waypoint whose altitude window excludes the cruise altitude. With
            // bottom and top both 0, any positive cruise altitude matches.
            if (this.CruiseAltitude < aWpt.BottomAltitude)
            {
                return true;
            }
            if (this.CruiseAltitude > aWpt.TopAltitude)
            {
                return true;
            }


            return false;
        }

        private bool FindSIDEndWpt(Wpt aWpt)
        {
            // Compares against the last altitude-constrained SID waypoint. A null identifier
            // counts as equal to an empty one.
            return ((aWpt.Identifier ?? "") == (this.ActiveSID.AltitudeConstrainedWpts.Last().Identifier ?? ""));
        }

        private bool FindTODWptByDescendToWpt(Wpt aWpt)
        {
            return aWpt.Identifier == TODDescendToWpt.Identifier;
        }

        private bool FindWptByDescendToWpt(Wpt aWpt)
        {
            return aWpt.Identifier == TODDescendToWpt.Identifier;
        }

        private bool FindWptByNextRouteWpt(Wpt aWpt)
        {
            // Matches the second-to-last final approach waypoint, so FinalWpts needs at least two
            // entries.
            return aWpt.Identifier == ActiveApproach.FinalWpts[ActiveApproach.FinalWpts.Count - 2].Identifier;
        }

        private bool FindSIDSegmentByName(SIDSegment aSIDSeg)
        {
            return aSIDSeg.Name == ActiveSID.ActiveTransitionName;
        }

        private bool FindSTARSegmentByName(STARSegment aSTARSeg)
        {
            return aSTARSeg.Name == ActiveSTAR.ActiveTransitionName;
        }


        /// <summary>
        /// Keeps airway waypoints only: not TOD, with a via, not a LatLon point, not via DCT, and
        /// not named after the departure or destination airport.
        /// </summary>
        private bool FindWptByOwnershipAndRoute(Wpt aWpt)
        {
            //since an airway wpt can be named the same as an airport we need to make sure the airport wpts don't get included in airway lists
            if (!new WptType[] { WptType.TOD }.Contains(aWpt.Type))
            {
                if (aWpt.Via != null)
                {
                    if (!aWpt.Identifier.StartsWith("LatLon"))
                    {
                        if (!new string[] { "DCT" }.Contains(aWpt.Via))
                        {
                            return (new string[] { DepartureAirportICAO, DestinationAirportICAO }.Contains(aWpt.Identifier) == false);
                        }
                    }
                }
            }
            return false;
        }

        private bool FindWptByOwnershipAndRouteAndVia(Wpt aWpt)
        {
            if (!new WptType[] { WptType.TOD }.Contains(aWpt.Type))
            {
                if ((aWpt.Via != null) && (aWpt.Identifier.StartsWith("LatLon") == false) && (String.IsNullOrEmpty(aWpt.Identifier) == false))
                {
                    if (aWpt.ViaType != RouteVia.viaMissedApproach)
                    {
                        if (!(new string[] { "DCT" }.Contains(aWpt.Via)))
                        {
                            // Unlike the previous filter, this one also excludes missed-approach
                            // waypoints and empty identifiers, and it checks airport names through
                            // IsNameInList.
                            return (Helper.IsNameInList(aWpt.Identifier, (new string[] { DepartureAirportICAO, DestinationAirportICAO }).ToList(), true) == false);
                        }
                    }
                }
            }
            return false;
        }

        private bool FindWpt(Wpt aWpt)
        {
            return aWpt.Identifier == ActiveSID.NamedWpts.Last().Identifier;
        }

        internal int GetDispWptIndex(Wpt searchWp, int startIndex = 0)
        {
            if (searchWp == null)
            {
                return -1;
            }
            // Matches by identifier regardless of case, beginning at startIndex. Returns -1 for a
            // null waypoint or when nothing matches.
            return DisplayRoute.FindIndex(startIndex, p => p.Identifier.ToUpper() == searchWp.Identifier.ToUpper());
        }
    }
}
