/*
 * Handles the arrival end of a flight plan and saving it to and loading it from a file.
 * GetWptsInDistance and GetPointBeforeWpt both start at a waypoint and walk back toward the start
 * of the route, measuring distance as they go. Once an approach exists, they drop 250-restricted
 * points, and for an activated approach CF placeholders, from a local copy of the route. The
 * destination airport, arrival runway, STAR and approach setters keep one another in step. Setting
 * one can replace the destination airport, which appends a new destination waypoint to FullRoute
 * and DisplayRoute, and a runway change swaps the STAR and approach for that runway's equivalents.
 * Save writes a SerializedFltPlan of names and positions with XmlSerializer, and Load passes the
 * file text to RestoreFromXMLString, then raises change notifications.
 */
using Microsoft.VisualBasic.Devices;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        #region Public Routines

        /// <summary>
        /// Walks backward from startWpt toward the first waypoint of DisplayRoute and collects
        /// waypoints until their TrackDistance values use up dist. The result is in route order and
        /// ends with startWpt.
        /// </summary>
        public List<Wpt> GetWptsInDistance(Wpt startWpt, double dist)
        {
            // Returns a list of waypoints to be encountered on or after the start wpt until the total distance has been covered
            var wpts = new List<Wpt>();


            // The routes are built on demand, so the caller does not need to have built them
            // first.
            if (DisplayRoute == null || DisplayRoute.Count == 0)
            {
                BuildFullAndDisplayRoutes();
            }

            // If the build still leaves no route, an empty list is returned rather than null.
            if (DisplayRoute == null || DisplayRoute.Count == 0)
            {
                return wpts;
            }

            var route = new List<Wpt>();

            route.AddRange(DisplayRoute);

            if (ActiveApproach != null)
            {
                // Only the local copy is filtered, so the approach's own waypoint lists keep
                // their 250-restricted points.
                route.RemoveAll(wpt => wpt.SpeedRestriction == 250);
            }

            // If startWpt is not on the filtered route, the result is an empty list.
            var index = route.FindIndex(w => w.Matches(startWpt));

            if (index < 0)
            {
                return wpts;
            }

            if (index <= route.Count - 1)
            {
                // Worked example: dist 20, startWpt has TrackDistance 10 and the waypoint before
                // it has 15. The first pass deducts 10, leaving 10. The second pass finds 15
                // greater than 10, inserts that waypoint and stops, giving [previous, start].
                for (int i = index; i >= 0; i--)
                {
                    if (route[i].TrackDistance > dist)
                    {
                        // The waypoint whose TrackDistance overshoots what is left is still
                        // included, so the list covers at least dist when the route is long
                        // enough.
                        wpts.Insert(0, route[i]);
                        break;
                    }
                    else
                    {
                        dist = dist - route[i].TrackDistance;
                        wpts.Insert(0, route[i]);
                    }
                }

                return wpts;
            }
            else
            {
                return wpts;
            }
        }

        /// <summary>
        /// Returns the point dist NM back along the route from startWpt. It follows each leg toward
        /// the start and then projects the distance still left from the last waypoint it reached.
        /// It returns null when there is no route, a projection fails, or startWpt cannot be
        /// placed.
        /// </summary>
        public GeoPoint GetPointBeforeWpt(Wpt startWpt, double dist, List<Wpt> route = null)
        {
            // This is the reciprocal of the waypoint's track, corrected by the destination's
            // MagVar. Example: Track 90 and MagVar 10 give 280. Track 270 and MagVar -5 give 445 %
            // 360 = 85.
            var magTrk = ((float)startWpt.Track + 180 + DestinationAirport.MagVar) % 360f; // backward from Waypoint
            List<Wpt> wpts = new List<Wpt>();
            // A supplied route is used only when it has more than one waypoint. Otherwise the
            // plan's own routes are used.
            if (route != null && route.Count > 1)
            {
                wpts.AddRange(route);
            }
            else
            {
                if (DisplayRoute == null || DisplayRoute.Count == 0)
                {
                    BuildFullAndDisplayRoutes();
                }

                // FullRoute is used when it already contains the destination, so the final routing
                // is measured. Otherwise DisplayRoute is used.
                if (FullRoute.Any(w => w.Identifier.Contains(DestinationAirportICAO)))
                {
                    // final routing
                    wpts.AddRange(FullRoute);
                }
                else
                {
                    wpts.AddRange(DisplayRoute);
                }
            }

            if (wpts == null || wpts.Count == 0)
            {
                return null;
            }

            GeoPoint trkPt = new GeoPoint(0d, 0d);
            var index = -1;

            // Once the approach is activated, 250-restricted points and CF leg placeholders are
            // stripped from the local list (not from the approach's own lists) so they are not
            // measured as route legs. An emptied list falls back to the departure airport as a
            // single point.
            if (ActiveApproach != null)
            {
                if (ActiveApproach.IsActivated)
                {
                    wpts.RemoveAll(wpt => wpt.SpeedRestriction == 250);
                    wpts.RemoveAll(wpt => wpt.Identifier == LegType.CF.ToString());

                    if (wpts.Count == 0)
                    {
                        wpts.Add(new Wpt(DepartureAirport));
                    }

                    // When the STAR's next-to-last named waypoint is the approach's first and the
                    // list has no destination point, the STAR is used as the arrival path. Points
                    // carrying the approach airport's ICAO are removed first, so that airport
                    // point does not sit in front of the STAR waypoints.
                    if (ActiveSTAR != null && 
                        ActiveSTAR.NamedWpts.NextToLast().Matches(ActiveApproach.NamedWpts.First()) &&
                        !wpts.Any(w => w.Identifier.Contains(DestinationAirportICAO)))
                    {
                        wpts.RemoveAll(wpt => wpt.Identifier.Contains(ActiveApproach.Airport.IcaoCode));
                        {
                            wpts.AddRange(ActiveSTAR.NamedWpts);
                        }
                    }

                    // The destination is appended so the last leg can be measured up to the
                    // airport.
                    if (wpts.Last().Identifier.Contains(DestinationAirportICAO) == false)
                    {
                        wpts.Add(DestinationWpt);
                    }
                }
            }

            // Matching goes through Wpt.Matches, so startWpt does not need to be the same object
            // as the list entry.
            index = wpts.FindIndex(w => w.Matches(startWpt));

            if (index < 0)
            {
                // Off-route case: the point is projected dist NM back from startWpt. It is then
                // dropped onto the line of the final leg by crossing a perpendicular from that
                // point with the final leg's track.
                if (wpts.Count > 1)
                {
                    // We are off route
                    var offRoutePt = Geo.GetLatLonOfRadialDistanceNM(startWpt.Position, magTrk, (float)dist);
                    if (offRoutePt == null || offRoutePt.IsEmpty)
                    {
                        return null;
                    }

                    if (trkPt == null || (trkPt.IsEmpty))
                    {
                        return offRoutePt;
                    }

                    // The sign of the magnetic bearing of the final leg picks which side the
                    // perpendicular is taken on: a bearing above 0 gives -90, and 0 gives +90.
                    int trkDir = wpts[wpts.Count - 2].Position.BearingToMag(wpts.Last().Position, wpts.Last().MagVar);
                    int radial = 90;
                    if (trkDir > 0)
                    {
                        radial = -90;
                    }

                    // The first radial is the final track turned by ±90° from the off-route point.
                    // The second runs from the second-to-last waypoint along the final track.
                    // Their crossing is the point on the leg.
                    trkPt = Geo.GetIntersectionOfRadialsDeg(offRoutePt, (wpts.Last().Track + (float)radial), wpts[wpts.Count - 2].Position, wpts.Last().Track);
                    if (trkPt == null || (trkPt.IsEmpty))
                    {
                        return null;
                    }
                    return trkPt;
                }
            }

            // distRm is the distance still to cover after whole legs have been used up. dist keeps
            // the original request.
            var distRm = dist;

            if (index <= wpts.Count - 1)
            {
                var i = index;
                // The loop stops at the waypoint from which the rest is projected. It stops when
                // nothing is left to cover, when the first waypoint is reached, or when the next
                // leg back is longer than what remains.
                for (; i >= 0; i--)
                {
                    if (distRm <= 0)
                    {
                        break;
                    }

                    if (i < 1)
                    {
                        break;
                    }

                    if (wpts[i].Position.DistanceTo(wpts[i - 1].Position) > distRm)
                    {
                        break;
                    }

                    // When the leg behind is a VECTORS point, the two TrackDistance values are
                    // compared with the original dist rather than distRm, and the walk stops there
                    // if they exceed it.
                    if (wpts[i].PreviousWaypoint != null)
                    {
                        if (wpts[i - 1].Identifier == "VECTORS")
                        {
                            if (wpts[i].TrackDistance + wpts[i - 1].TrackDistance > dist)
                            {
                                break;
                            }
                        }
                    }

                    if (i > 0)
                    {
                        // Worked example: dist 15, the legs back are 8 NM and then 12 NM. The
                        // first pass leaves 7 NM. The second pass finds 12 greater than 7 and
                        // stops, so 7 NM is projected from the waypoint reached.
                        distRm -= wpts[i].Position.DistanceTo(wpts[i - 1].Position);
                    }

                    continue;
                }

                // This happens when startWpt was not found in a list of one or no waypoints. In
                // that case i starts at -1 and the loop does not run.
                if (i < 0 || i > wpts.Count - 1)
                {
                    return null;
                }

                // When a previous waypoint exists, the projection follows the true bearing back
                // along that leg. At the first waypoint, the reciprocal magnetic track from
                // startWpt is kept.
                if (i > 0)
                {
                    magTrk = wpts[i].Position.BearingToTrue(wpts[i - 1].Position);
                }

                trkPt = Geo.GetLatLonOfRadialDistanceNM(wpts[i].Position, magTrk, (float)distRm);
            }
            else
            {
                trkPt = Geo.GetLatLonOfRadialDistanceNM(startWpt.Position, magTrk, (float)dist);
                if (ActiveApproach != null)
                {
                    GeoPoint aircraftPos = null;
                    var apprBrngMag = ActiveApproach.NamedWpts[0].Position.BearingToTrue(trkPt);
                    for (int i = wpts.Count - 2; i >= 0; i--)
                    {
                        if (aircraftPos != null)
                        {
                            if (Geo.PositionAbeamTrack(aircraftPos, wpts[i].Position, wpts[i + 1].Position, 0.0f))
                            {
                                break;
                            }
                        }

                        aircraftPos = Geo.GetIntersectionOfRadialsDeg(ActiveApproach.NamedWpts[0].Position, apprBrngMag, wpts[i].Position, (float)magTrk);

                    }
                    if (aircraftPos != null)
                    {
                        trkPt = aircraftPos;
                    }
                }
            }

            return trkPt;
        }
        #endregion

        #region Public Properties

        public Wpt DestinationWpt
        {

            get { return _DestinationWpt; }

            set { _DestinationWpt = value; }

        }

        /// <summary>
        /// Excluded from XML serialization. The setter also resets the ICAO string and rebuilds the
        /// destination waypoint at the end of both routes.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Airport DestinationAirport
        {
            get => destinationAirport;

            set
            {
                destinationAirport = value;
                if (value == null)
                {
                    _DestinationAirportICAO = "";
                    DestinationWpt = null;
                }
                else
                {
                    _DestinationAirportICAO = value.IcaoCode;
                    // TargetSpeed is capped at 250. PlanGS 180 gives 180, and PlanGS 320 gives
                    // 250.
                    DestinationWpt = new Wpt(destinationAirport) { TargetSpeed = Math.Min(250, PlanGS) };
                }

                if (DestinationWpt != null)
                {
                    if (DisplayRoute != null)
                    {
                        if (DisplayRoute.Count() > 0)
                        {
                            // When there is more than one entry, the last one is removed so the
                            // new destination takes its place. A route with a single entry keeps
                            // it, and the destination is added after it.
                            if (DisplayRoute.Count() > 1)
                            {
                                DisplayRoute.RemoveAt(DisplayRoute.Count - 1);

                            }

                            // The new destination is linked in both directions to the waypoint
                            // before it, so the routes keep a chain of previous and next
                            // waypoints.
                            DestinationWpt.PreviousWaypoint = DisplayRoute.Last();
                            DisplayRoute.Last().NextWaypoint = DestinationWpt;
                            DisplayRoute.Add(DestinationWpt);
                        }
                    }

                    if (FullRoute != null)
                    {
                        if (FullRoute.Count() > 0)
                        {
                            if (FullRoute.Count() > 1)
                            {
                                FullRoute.RemoveAt(FullRoute.Count - 1);

                            }

                            DestinationWpt.PreviousWaypoint = FullRoute.Last();
                            FullRoute.Last().NextWaypoint = DestinationWpt;
                            FullRoute.Add(DestinationWpt);
                        }
                    }
                }
                else
                {
                    // Clearing the airport removes the last entry of each route, but only when
                    // that route has more than one entry.
                    if (DisplayRoute != null)
                    {
                        if (DisplayRoute.Count() > 1)
                        {
                            DisplayRoute.RemoveAt(DisplayRoute.Count - 1);

                        }

                    }

                    if (FullRoute != null)
                    {
                        if (FullRoute.Count() > 1)
                        {
                            FullRoute.RemoveAt(FullRoute.Count - 1);

                        }
                    }
                }

                P2A_NotifyPropertyChanged(value);
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The getter fills the runway from the active approach the first time it is read and keeps
        /// that value afterward. The setter can set the destination airport and replaces the STAR
        /// and approach with the equivalents for the new runway.
        /// </summary>
        public Runway ArrivalRwy
        {
            get
            {
                if (destinationRwy == null)
                {
                    if (ActiveApproach != null)
                    {
                        destinationRwy = ActiveApproach.Runway;
                    }
                }

                return destinationRwy;
            }

            set
            {
                destinationRwy = value;

                // A runway set with no destination airport makes its own airport the destination,
                // which runs the DestinationAirport setter and its route rebuild.
                if (DestinationAirport == null)
                {
                    if (value != null && value.Airport != null)
                    {
                        DestinationAirport = value.Airport;
                    }
                }

                if (value != null)
                {
                    if (DestinationAirport != null)
                    {
                        // The runway is registered as the airport's IFR or VFR arrival runway
                        // according to the plan type.
                        if (Type == FltPlanType.IFR)
                        {
                            DestinationAirport.SetIFRArrivalRunway(value.Name);
                        }
                        else
                        {
                            DestinationAirport.SetVFRArrivalRunway(value.Name);
                        }

                        // Assigning through the ActiveSTAR and ActiveApproach setters reruns their
                        // airport checks and route trimming. With ATCMgr.ForceArrRwy set, ATCMgr's
                        // assigned procedures follow the same change.
                        if (ActiveSTAR != null)
                        {
                            ActiveSTAR = value.GetEquivalentSTAR(ActiveSTAR);
                            if (ATCMgr.ForceArrRwy)
                            {
                                ATCMgr.AssignedSTAR = ActiveSTAR;
                            }
                        }
                        if (ActiveApproach != null)
                        {
                            ActiveApproach = value.GetEquivalentApproach(ActiveApproach);
                            if (ATCMgr.ForceArrRwy)
                            {
                                ATCMgr.AssignedApproach = ActiveApproach;
                            }
                        }

                        P2A_NotifyPropertyChanged(ActiveSTAR, nameof(ActiveSTAR));
                        P2A_NotifyPropertyChanged(ActiveApproach, nameof(ActiveApproach));
                    }
                }

                P2A_NotifyPropertyChanged(value);
                NotifyPropertyChanged();
            }
        }

        public string DestinationAirportICAO
        {
            get
            {
                return _DestinationAirportICAO;
            }
            // The setter writes only the string. DestinationAirport and DestinationWpt are left as
            // they are.
            set => _DestinationAirportICAO = value;
        }

        public STAR ActiveSTAR
        {
            get { return activeSTAR; }

            set
            {
                // With no destination yet, the STAR's airport becomes the destination. Otherwise a
                // STAR is kept only if its AirportId matches, and anything else, including null,
                // clears it.
                if (DestinationAirport == null && value != null)
                {
                    DestinationAirport = DataMgr.GetAirport(value.AirportId);
                    activeSTAR = value;
                }
                else
                {
                    if (value != null && DestinationAirport.Id == value.AirportId)
                    {
                        activeSTAR = value;
                    }
                    else
                    {
                        activeSTAR = null;
                    }
                }

                if (activeSTAR != null)
                {
                    if (activeSTAR.FullWpts != null)
                    {
                        if (ActiveSTAR.FullWpts.Count > 0)
                        {
                            // Unless an approach is already activated, route waypoints numbered
                            // 610 to 699 are removed from both routes before the STAR start point
                            // is set.
                            if (ActiveApproach == null || !ActiveApproach.IsActivated)
                            {
                                if (DisplayRoute.Count > 0)
                                {
                                    // Get rid of any approach 
                                    var rc0 = DisplayRoute.RemoveAll(w => w.SequenceNumber >= 610 && w.SequenceNumber < 700);
                                }

                                if (FullRoute.Count > 0)
                                {
                                    // Get rid of any approach 
                                    var rc1 = FullRoute.RemoveAll(w => w.SequenceNumber >= 610 && w.SequenceNumber < 700);
                                }
                            }

                            // The route's start point moves to the STAR's first full waypoint.
                            SetStartPoint(ActiveSTAR.FullWpts.First());
                        }
                    }
                }

                // When the STAR and approach serve the same runway, that runway becomes the
                // airport's IFR arrival runway.
                if (activeSTAR != null & activeApproach != null)
                {
                    if (activeApproach.RunwayName == activeSTAR.ActiveRunway.Name)
                    {
                        DestinationAirport.SetIFRArrivalRunway(activeSTAR.ActiveRunway.Name);
                    }
                }

                P2A_NotifyPropertyChanged(value);
                NotifyPropertyChanged();
            }
        }

        public Approach ActiveApproach
        {
            get { return activeApproach; }

            set
            {
                if (value != null)
                {
                    // An approach at a different airport, judged by ICAO code, replaces the
                    // destination airport rather than being rejected.
                    if (DestinationAirport == null || DestinationAirportICAO != value.Airport.IcaoCode)
                    {
                        DestinationAirport = DataMgr.GetAirport(value.AirportId);
                        activeApproach = value;
                    }
                    else
                    {
                        // For the same airport, an approach is kept if either its Id or its ICAO
                        // code matches the destination. Otherwise, and for null, it is cleared.
                        if (DestinationAirport.Id == value.AirportId || DestinationAirport.IcaoCode == value.Airport.IcaoCode)
                        {
                            activeApproach = value;
                        }
                        else
                        {
                            activeApproach = null;
                        }
                    }
                }
                else
                {
                    activeApproach = null;
                }


                if (activeSTAR != null && activeApproach != null)
                {
                    if (activeApproach.RunwayName == activeSTAR.ActiveRunwayName)
                    {
                        DestinationAirport.SetIFRArrivalRunway(activeApproach.RunwayName);
                    }
                }

                P2A_NotifyPropertyChanged(value);
                NotifyPropertyChanged();
            }
        }
        #endregion

        public string ApproachTransName
        {
            // Returns the identifier of the STAR's last named waypoint. Without a STAR it uses the
            // last enroute waypoint, and it returns an empty string when there is neither.
            get
            {
                var tName = string.Empty;
                if (ActiveSTAR != null)
                {
                    tName = ActiveSTAR.NamedWpts.Last().Identifier;
                }
                else
                {
                    if (route.Wpts.Count > 0)
                    {
                        tName = route.Wpts.Last().Identifier;
                    }
                }
                return tName;
            }
        }

        /// <summary>
        /// Distance from Pos to the arrival start point, measured by way of the vector start
        /// waypoint if there is one, otherwise the approach start waypoint. Returns Double.MaxValue
        /// when the start point or both waypoints are missing.
        /// </summary>
        public double DistanceToArrivalStart(GeoPoint Pos)
        {

            // Distance Planned versus DistanceRemaining

            if (ArrivalStartPoint == null)
            {
                return Double.MaxValue;
            }

            Wpt startWpt = null;
            if (VectorStartWpt != null)
            {
                startWpt = VectorStartWpt;
            }
            else if (ApprStartWpt != null)
            {
                startWpt = ApprStartWpt;
            }

            if (startWpt == null)
            {
                return Double.MaxValue;
            }

            var rmDist = DistanceToWpt(Pos, startWpt, true, null, true);

            // If the aircraft is farther from the start waypoint than from ArrivalStartPoint, the
            // gap between them is subtracted; otherwise it is added. Example: route distance 30
            // and gap 5 give 25 or 35.
            if (DataMgr.userAcft.DistanceTo(startWpt.Position,true) > DataMgr.userAcft.DistanceTo(ArrivalStartPoint,true))
            {
                return rmDist - startWpt.Position.DistanceTo(ArrivalStartPoint);
            }
            return rmDist + startWpt.Position.DistanceTo(ArrivalStartPoint);
        }

        /// <summary>
        /// Public entry point that passes all three flags straight to ActivateApproach_Internal.
        /// </summary>
        public bool ActivateApproach(bool forceVectors = false, bool StartApproachNow = false, bool StartAtAcftPos = false)
            => ActivateApproach_Internal(forceVectors, StartApproachNow, StartAtAcftPos);

        public void Save(String FilePath)
        {
            // An unnamed or "New" plan takes its name from the file name. For example,
            // "route1.p2a" becomes "route1".
            if (String.IsNullOrEmpty(Name) || Name == "New")
            {
                Name = Path.GetFileName(FilePath).Replace(".p2a", "");
            }

            // The snapshot is built before the old file is deleted, but outside the try.
            // Exceptions from it are therefore not wrapped, and the old file remains when it
            // fails.
            var sFltPlan = SerializeFltPlan();

            // The file is deleted before writing because the stream below opens with CreateNew,
            // which fails if the file exists.
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }

            try
            {
                // CreateNew depends on the deletion above. The stream is closed through the
                // StreamWriter.
                var fs = new FileStream(FilePath, FileMode.CreateNew, FileAccess.ReadWrite);
                var tw = new StreamWriter(fs);

                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SerializedFltPlan));
                serializer.Serialize(tw, sFltPlan);
                tw.Close();
                tw.Dispose();
            }
            catch (Exception e)
            {
                // A failure while writing is wrapped in InvalidOperationException. By then the old
                // file has already been deleted.
                throw new InvalidOperationException("Error writing FlightPlan file.", e);
            }
        }

        /// <summary>
        /// Reads a plan saved by Save and restores it through RestoreFromXMLString. A missing file
        /// leaves the plan unchanged without any error.
        /// </summary>
        public void Load(String FilePath)
        {
            if (File.Exists(FilePath))
            {
                StreamReader sr = new StreamReader(new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                try
                {
                    RestoreFromXMLString(sr.ReadToEnd(),true);
                    // Notifications for the approach and destination are raised only after the
                    // whole restore has finished.
                    P2A_NotifyPropertyChanged("ActiveApproach", "Load");
                    P2A_NotifyPropertyChanged(nameof(DestinationAirport), "Load");

                }
                catch (Exception ex)
                {
                    // Load errors are logged and not rethrown, so the plan may be left partly
                    // restored.
                    classLogger.Error(ex, $"Error during Load from XML{ex.ToString()}");
                }
                finally
                {
                    sr.Close();
                    sr.Dispose();
                }

                // The aircraft profile falls back to the current one whether or not the restore
                // succeeded.
                if (acftProfile == null)
                {
                    acftProfile = AircraftProfileMgr.CurrentAcftProfile;
                }
            }
        }

        /// <summary>
        /// Builds the file form of the plan. SID, STAR and approach are stored by name and
        /// transition name, and the airports as ICAO code, position and runway name. acftProfile,
        /// DepartureAirport and DestinationAirport must not be null.
        /// </summary>
        private SerializedFltPlan SerializeFltPlan()
        {
            SerializedFltPlan sfp = new SerializedFltPlan();
            sfp.Name = Name;
            sfp.Description = Description;
            sfp.Type = Type;
            sfp.AcftProfileName = acftProfile.Name;
            sfp.DepICAO = DepartureAirportICAO;
            sfp.DepPos = DepartureAirport.Position;
            // The runway stored is the active departure runway for the plan type, matching the IFR
            // or VFR choice made by the ArrivalRwy setter.
            sfp.DepRwyName = DepartureAirport.ActiveDepartureRunway(Type).Name;

            if (ActiveSID != null)
            {
                sfp.SIDName = ActiveSID.Name;
                sfp.SIDRwyTransName = ActiveSID.ActiveRunwayName;
                sfp.SIDTransName = ActiveSID.ActiveTransitionName;
            }

            // RouteWpts is left unset when the enroute route is empty. When it has entries, its
            // waypoints are copied into a new list.
            if (route.Count() > 0)
            {
                sfp.RouteWpts = new List<Wpt>();
                sfp.RouteWpts.AddRange(route.Wpts);
            }

            // The arrival runway is read from the airport's active arrival runway for the plan
            // type, not from ArrivalRwy.
            sfp.DestRwyName = DestinationAirport.ActiveArrivalRunway(Type).Name;
            if (ActiveSTAR != null)
            {
                sfp.STARName = ActiveSTAR.Name;
                sfp.STAREnrouteTransName = ActiveSTAR.ActiveTransitionName;
                sfp.STARRwyTransName = ActiveSTAR.ActiveRunwayName;
            }

            if (ActiveApproach != null)
            {
                sfp.ApproachName = ActiveApproach.ApprName;
                sfp.ApproachTransName = ActiveApproach.ActiveTransitionName;
            }
            sfp.DestICAO = DestinationAirportICAO;
            sfp.DestPos = DestinationAirport.Position;
            sfp.CruiseAlt = CruiseAltitude;
            sfp.PlanGS = PlanGS;
            return sfp;
        }
    }

}
