using FSUIPC;
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Builds the save form of the active plan. The departure and destination airports and
        /// their active runways must be set, because they are dereferenced with no null check.
        /// </summary>
        private SerializedFltPlan GetSerializedFPLan()
        {
            SerializedFltPlan sfltPlan = new SerializedFltPlan();

            sfltPlan.Name = this.Name;
            sfltPlan.Description = this.Description;
            sfltPlan.Type = this.Type;

            sfltPlan.AcftProfileName = this.acftProfile.Name;

            sfltPlan.DepICAO = DepartureAirportICAO;
            sfltPlan.DepPos = DepartureAirport.Position;
            sfltPlan.DepRwyName = DepartureAirport.ActiveDepartureRunway(Type).Name;
            if (ActiveSID != null)
            {
                sfltPlan.SIDName = ActiveSID.Name;
                sfltPlan.SIDRwyTransName = ActiveSID.ActiveRunwayName;
                sfltPlan.SIDTransName = ActiveSID.ActiveTransitionName;
            }

            // RouteWpts stays null for an empty route rather than becoming an empty list.
            if (Route.Count() > 0)
            {
                sfltPlan.RouteWpts = new List<Wpt>();
                sfltPlan.RouteWpts.AddRange(Route.Wpts);
            }
            sfltPlan.DestRwyName = DestinationAirport.ActiveArrivalRunway(Type).Name;
            if (ActiveSTAR != null)
            {
                sfltPlan.STARName = ActiveSTAR.Name;
                sfltPlan.STAREnrouteTransName = ActiveSTAR.ActiveTransitionName;
                sfltPlan.STARRwyTransName = ActiveSTAR.ActiveRunwayName;
            }
            if (ActiveApproach != null)
            {
                sfltPlan.ApproachName = ActiveApproach.ApprName;
                sfltPlan.ApproachTransName = ActiveApproach.ActiveTransitionName;
                sfltPlan.ApproachStartPosition = ApproachStartPosition;                
            }

            sfltPlan.DestICAO = DestinationAirportICAO;
            sfltPlan.DestPos = DestinationAirport.Position;
            sfltPlan.CruiseAlt = CruiseAltitude;
            sfltPlan.PlanGS = PlanGS;
            sfltPlan.PlanDist = PlanDist;
            sfltPlan.TODDist = TODDist;

            return sfltPlan;
        }

        /// <summary>
        /// Restores the decorated XML format into this plan. An empty string does nothing, while a
        /// null string throws on Length.
        /// </summary>
        public void RestoreFromP2Av2XMLString(string msg)
        {
            // flight plan comes from the Ground Marshall or the ADS file, in the decorated XML notation.
            if (msg.Length == 0) return;

            XmlSerializer ser = new XmlSerializer(typeof(SerializableFltPlan));

            // IVAO strings start off with an octothorpe
            if (msg[0].ToString() == "#") msg = msg.Substring(1);

            // Clean up the XML string as it has annoying ASCII codes for some notations
            msg = Helper.ScrubXMLString(msg);

            // Import the string containing the XML document into a string buffer
            StringReader sw = new StringReader(msg);

            // Import the problematic XML into an XmlReader object
            XmlReaderSettings settings = new XmlReaderSettings();
            // Character checking is turned off so that characters left after scrubbing do not make
            // the reader reject the document.
            settings.CheckCharacters = false;
            XmlReader xrdr = XmlReader.Create(sw, settings);

            // Extract the flight plan from the XML buffer into our object
            var sFltPlan = (SerializableFltPlan)ser.Deserialize(xrdr);
            // Only the StringReader is closed here; the XmlReader wrapping it is not disposed.
            sw.Close();

            Name = sFltPlan.Name;
            Description = sFltPlan.Description;
            Type = sFltPlan.Type;
            // Every restored plan starts out as New, whatever state it was saved in.
            State = P2AEnums.FltPlanState.New;

            // Aircraft Profile
            if (AircraftProfileMgr.CurrentAcftProfile == null)
            {
                acftProfile = AircraftProfileMgr.GetFirstProfile();
            }
            else
            {
                acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            }

            // Assigned through the backing field, so zero is kept as "unset" for the profile and
            // bearing fallbacks.
            cruiseAltitude = sFltPlan.CruiseAltitude;
            if (CruiseAltitude == 0 && acftProfile != null && !CloningFlightPlan) CruiseAltitude = acftProfile.CruiseAltitude;

            PlanGS = (int)sFltPlan.PlanGS;
            if (PlanGS == 0 && acftProfile != null) PlanGS = acftProfile.CruiseTAS;

            _DepartureAirportICAO = sFltPlan.DepartureAirportICAOCode;
            DepartureAirport = DataMgr.GetAirport(DepartureAirportICAO); // this invokes the location of the airport
            if (DepartureAirport == null)
            {
                MessageBox.Show(
                    "Cannot find " + DepartureAirportICAO + " in the airport catalog. " +
                    "Ensure your in sim scenery is adequate, or select a different departure airport.",
                    "File Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            _DestinationAirportICAO = sFltPlan.DestinationAirportICAOCode;
            DestinationAirport = DataMgr.GetAirport(DestinationAirportICAO); // this invokes the location of the airport

            // Download active waypoints into the route
            foreach (FPWpt wpt1 in sFltPlan.ActiveRouteWpts)
            {
                // The match ignores case, so "darp" in any casing is dropped.
                if (wpt1.Identifier.ToUpper() != "DARP")    // we won't support a special marker from the IVAO Virtual ATC tool
                                                            // that marks a departure runway in the route.
                                                            // (Mostly because we already know the departure runway.)
                {
                    // Nullable numeric fields default to 0 and constraints to NoRestriction.
                    // TrackETE defaults to zero and the two calculated flags to false.
                    Route.Wpts.Add(new Wpt()
                    {
                        Identifier = wpt1.Identifier,
                        Name = wpt1.Name,
                        Passed = false,
                        Position = wpt1.Position,
                        AltitudeConstraint = wpt1.AltitudeConstraint ?? P2AEnums.AltitudeConstraint.NoRestriction,
                        BottomAltitude = (int)(wpt1.FirstAltitude ?? 0),
                        TopAltitude = (int)(wpt1.SecondAltitude ?? 0),
                        FirstSpeed = (int)(wpt1.FirstSpeed ?? 0),
                        SecondSpeed = (int)(wpt1.SecondSpeed ?? 0),
                        SpeedConstraint = wpt1.SpeedConstraint ?? P2AEnums.SpeedConstraint.NoRestriction,
                        TargetAltitude = (int)(wpt1.TargetAltitude ?? 0),
                        Track = (int)(wpt1.Track ?? 0),
                        TrackDistance = (double)(wpt1.TrackDistance ?? 0.0),
                        TrackETE = wpt1.TrackETE ?? TimeSpan.Zero,
                        TargetAltitudeCalculated = wpt1.TargetAltitudeCalculated ?? false,
                        OwnerType = wpt1.OwnerType,
                        Type = wpt1.Type,
                        viaName = wpt1.Via,
                        Freq = (decimal)(wpt1.Freq ?? 0.0f),
                        MagVar = (float)(wpt1.MagVar ?? 0.0f),
                        TargetSpeedCalculated = wpt1.TargetSpeedCalculated ?? false,
                    });
                }
            }

            // If there is no altitude record, we calculate it
            if (CruiseAltitude == 0) CruiseAltitude = Helper.CalculateBearingBasedAltitude(
                25000, RouteBearing, Type == P2AEnums.FltPlanType.VFR, true
                );
            // Last-resort ground speed, used when neither the plan nor the profile supplied one.
            if (PlanGS == 0) PlanGS = (int)250;

            // Download the SID/STAR/TAA before we alter the route

            // Flight Plans should be defaulted to the runways that are 
            // "into the wind", but we can force the direction if need be, in the user settings
            // Note that we do not perform this operations for instantanous flight plan adjustments,
            // such as would occur when the Ground Marshall recalculates mid-flight after we have
            // accepted a wind-preferred runway assignment.
            String startingDepRunway = "";
            // The runway names from the SID and STAR blocks steer the runway setup, and the same
            // names are then passed to the procedure lookups.
            if ( sFltPlan.SerializedSIDPlan != null)
                startingDepRunway = sFltPlan.SerializedSIDPlan.RunwayName;   // this is a credence to the Euroscope tool
            bool success = DepartureAirport.SetUpForDeparture(this, false, startingDepRunway, false );

            String startingArrRunway = "";
            if (sFltPlan.SerializedSTARPlan != null)
                startingArrRunway = sFltPlan.SerializedSTARPlan.RunwayName;   // this is a credence to the Euroscope tool
            // The arrival runway is forced only when AppSettings.ForceArrRwy is set; the departure
            // call always passes false.
            success = DestinationAirport.SetUpForArrival(this, false, startingArrRunway, AppSettings.ForceArrRwy);

            // Actually assign the enroute SID/STAR/Approach procedure to the route
            if (sFltPlan.SerializedSIDPlan != null)
                ActiveSID = DepartureAirport.GetSID(
                    sFltPlan.SerializedSIDPlan.Name,
                    startingDepRunway,
                    sFltPlan.SerializedSIDPlan.EnrouteTransitionName
                    );

            if (sFltPlan.SerializedSTARPlan != null)
                ActiveSTAR = DestinationAirport.GetSTAR(
                    sFltPlan.SerializedSTARPlan.Name,
                    startingArrRunway,
                    sFltPlan.SerializedSTARPlan.EnrouteTransitionName
                    );

            if (sFltPlan.SerializedAPPRPlan != null)
                ActiveApproach = DestinationAirport.GetApproach(
                    sFltPlan.SerializedAPPRPlan.Name,
                    sFltPlan.SerializedAPPRPlan.ApproachTransitionName
                    );
        }

        /// <summary>
        /// Restores the plan format written by GetSerializedFPLan. The load stops early if the
        /// departure or destination airport cannot be found.
        /// </summary>
        public void RestoreFromXMLString(string msg, bool ClearPassedValue)
        {
            if (msg.Length == 0) return;

            XmlSerializer ser = new XmlSerializer(typeof(SerializedFltPlan));

            // IVAO strings start off with an octothorpe
            if (msg[0].ToString() == "#") msg = msg.Substring(1);

            // Clean up the XML string as it has annoying ASCII codes for some notations
            msg = Helper.ScrubXMLString(msg);

            // Import the string containing the XML document into a string buffer
            StringReader sw = new StringReader(msg);

            // Import the problematic XML into an XmlReader object
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;
            XmlReader xrdr = XmlReader.Create(sw, settings);

            // Extract the flight plan from the XML buffer into our object
            var sFltPlan = (SerializedFltPlan)ser.Deserialize(xrdr);
            sw.Close();

            Name = sFltPlan.Name;
            // Only this format carries an Identifier; the other restore path leaves it unchanged.
            Identifier = sFltPlan.Identifier;
            Description = sFltPlan.Description;
            Type = sFltPlan.Type;
            State = P2AEnums.FltPlanState.New;

            // Aircraft Profile
            if (AircraftProfileMgr.CurrentAcftProfile == null)
            {
                if (!String.IsNullOrEmpty(sFltPlan.AcftProfileName))
                {
                    acftProfile = AircraftProfileMgr.GetProfile(sFltPlan.AcftProfileName);
                }
                // The first profile is used when no name was saved or the named profile cannot be
                // found or has no name.
                if (acftProfile == null || String.IsNullOrEmpty(acftProfile.Name) || String.IsNullOrEmpty(sFltPlan.AcftProfileName))
                {
                    acftProfile = AircraftProfileMgr.GetFirstProfile();
                }
            }
            else
            {
                acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            }

            // The backing field is written directly, so no CruiseAltitude setter logic runs until
            // the profile fallback on the next line.
            cruiseAltitude = sFltPlan.CruiseAlt;
            // When cloning, a zero altitude is left for the bearing-based calculation below and is
            // not replaced by the profile altitude.
            if (CruiseAltitude == 0 && acftProfile != null && !CloningFlightPlan) CruiseAltitude = acftProfile.CruiseAltitude;

            // Speed order: a positive saved value wins; with no saved value the profile's cruise
            // TAS fills a zero PlanGS; failing both, 250 is used further down.
            if ( (sFltPlan.PlanGS == 0) && ( PlanGS == 0 && acftProfile != null)) 
                PlanGS = acftProfile.CruiseTAS;
            else if ( sFltPlan.PlanGS > 0 )
                PlanGS = sFltPlan.PlanGS;

            _DepartureAirportICAO = sFltPlan.DepICAO;
            if (!String.IsNullOrEmpty(_DepartureAirportICAO))
            {
                // if the serialized depPos is not null, create / retrieve the airport using the ICAO and position.  Otherwise obtain the pos from the DataMgr's airport catalog
                if (sFltPlan.DepPos != null)
                {
                    // this may fail if there is no airport at this position in our cache
                    DepartureAirport = DataMgr.GetAirport(DepartureAirportICAO, sFltPlan.DepPos);
                    // The position lookup returns null when no cached airport matches both ICAO
                    // and position, so the lookup retries by ICAO alone.
                    if (DepartureAirport == null)
                        DepartureAirport = DataMgr.GetAirport(DepartureAirportICAO); // this invokes the location of the airport
                }
                else DepartureAirport = DataMgr.GetAirport(DepartureAirportICAO); // this invokes the location of the airport
            }

            if (DepartureAirport != null)
            {
                // departure runways are either defined by the recorded runway name (to be deprecated because SIDs can have been changed by the end-user),
                // or the name of the runway active transition.
                if (!String.IsNullOrEmpty(sFltPlan.UserSelDepRwyName))      // match the one the user chose, if we were enforcing runway choices when we saved the flt plan
                    DepartureAirport.UserSelectedDepRwy = DepartureAirport.GetRunway(sFltPlan.UserSelDepRwyName);
                else if (!String.IsNullOrEmpty(sFltPlan.DepRwyName))
                    DepartureAirport.UserSelectedDepRwy = DepartureAirport.GetRunway(sFltPlan.DepRwyName);
                else if (!String.IsNullOrEmpty(sFltPlan.SIDRwyTransName))
                    DepartureAirport.UserSelectedDepRwy = DepartureAirport.GetRunway(sFltPlan.SIDRwyTransName);
            }
            else {
                    // The load stops here and the route is never filled, yet the name, type,
                    // profile, cruise altitude and speed set above stay applied.
                    var result = MessageBox.Show(
                        "Cannot find " + DepartureAirportICAO + " in the airport catalog. " +
                        "Ensure your in sim scenery is adequate, or select a different departure airport.",
                        "File Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

            // Repeat for destination
            _DestinationAirportICAO = sFltPlan.DestICAO;
            if (!String.IsNullOrEmpty(_DestinationAirportICAO))
            {
                if (sFltPlan.DestPos != null)
                {
                    // this may fail if there is no airport at this position in our cache
                    DestinationAirport = DataMgr.GetAirport(DestinationAirportICAO, sFltPlan.DestPos);
                    if (DestinationAirport == null)
                        DestinationAirport = DataMgr.GetAirport(DestinationAirportICAO); // this invokes the location of the airport
                }
                else
                    DestinationAirport = DataMgr.GetAirport(DestinationAirportICAO); // this invokes the location of the airport
            }
            if (DestinationAirport != null)
            {
                // arrival runways are either defined by the user-selected runway name,
                // or the name of the STAR runway transition.
                if (!String.IsNullOrEmpty(sFltPlan.UserSelArrRwyName))            // selected end runway
                    DestinationAirport.UserSelectedArrRwy = DestinationAirport.GetRunway(sFltPlan.UserSelArrRwyName);
                else if (!String.IsNullOrEmpty(sFltPlan.STARRwyTransName))
                    DestinationAirport.UserSelectedArrRwy = DestinationAirport.GetRunway(sFltPlan.STARRwyTransName);
            }
            else
            {
                // Same early stop for the destination, reached only after the departure airport
                // was already resolved and its runway chosen.
                var result = MessageBox.Show(
                    "Cannot find " + DestinationAirportICAO + " in the airport catalog. " +
                    "Ensure your in sim scenery is adequate, or select a different departure airport.",
                    "File Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Use the serialized waypoints to build our flight plan
            this.Route.Wpts.AddRange(sFltPlan.RouteWpts);
            // Every restored waypoint starts as not yet flown, whatever the saved file recorded,
            // and the ClearPassedValue argument does not change this.
            foreach (var w  in this.Route.Wpts)
            {
                w.Passed = false;
            }

            // If there is no altitude record, we calculate it
            if (CruiseAltitude == 0) CruiseAltitude = Helper.CalculateBearingBasedAltitude(
                25000, RouteBearing, Type == P2AEnums.FltPlanType.VFR, true
                );
            if (PlanGS == 0) PlanGS = (int)250;

            // Download the SID/STAR/TAA before we alter the route

            // Depending on whether we a cloning or adapting (eg. automatic flight plan adjustments) the flight
            // or re-importing (pilot directed), we will force different runway selections.

            String startingDepRunway = "";
            // A user-selected departure runway set above from the saved runway names becomes the
            // preferred runway for the SID lookup.
            if (DepartureAirport.UserSelectedDepRwy!=null)
                startingDepRunway = DepartureAirport.UserSelectedDepRwy.Name;       // Prefer User-Selected Departure Runway
            bool success ;
            // SetUpForDeparture runs when no runway name is known, or when the plan has no SID and
            // neither cloning nor forced pilot runway selection applies. Otherwise the recorded
            // SID is used and the runway comes from that SID.
            if ( (String.IsNullOrEmpty(startingDepRunway)) ||
                 (String.IsNullOrEmpty(sFltPlan.SIDName) && !CloningFlightPlan && !AppSettings.ForcePilotRunwaySelection))
                success = DepartureAirport.SetUpForDeparture(
                    this, 
                    false, 
                    startingDepRunway, // Prefer Starting Departure Runway
                    false
                    );
            else if (!String.IsNullOrEmpty(sFltPlan.SIDName))
            {
                // Attempt to use the SID & transition recorded in the flight plan
                // Actually assign the enroute SID (and runway) procedure 
                // to the route from either the recorded flight plan, or the recently adapted flight plan
                ActiveSID = DepartureAirport.GetSID(
                    sFltPlan.SIDName,
                    startingDepRunway,
                    sFltPlan.SIDTransName
                    );

                // The departure runway follows the SID's active runway, which can differ from
                // startingDepRunway if the SID lookup chose another runway.
                if (ActiveSID != null)
                    DepartureAirport.SetIFRDepartureRunway(ActiveSID.ActiveRunwayName);
            }


            String startingArrRunway = "";
            // The STAR runway transition has priority over the recorded destination runway name as
            // the arrival runway hint.
            if (!String.IsNullOrEmpty(sFltPlan.STARRwyTransName))
                startingArrRunway = sFltPlan.STARRwyTransName;
            else
                startingArrRunway = sFltPlan.DestRwyName;

            // Attempt to use the STAR & transition recorded in the flight plan
            if ( !String.IsNullOrEmpty(sFltPlan.STARName) ) 
                ActiveSTAR = DestinationAirport.GetSTAR(
                    sFltPlan.STARName,
                    startingArrRunway,  // Prefer Starting Arrival Runway
                    sFltPlan.STAREnrouteTransName
                    );

            if (!String.IsNullOrEmpty(sFltPlan.ApproachName))
            {
                ActiveApproach = DestinationAirport.GetApproach(
                    sFltPlan.ApproachName,
                    sFltPlan.ApproachTransName
                    );

                // This should rarely be used as the approach selection should be made
                // at a prior stage.
                if (ActiveApproach == null)
                {
                    Runway rwy = DestinationAirport.GetRunway(startingArrRunway);
                    if (rwy != null)
                        ActiveApproach = rwy.GetDefaultApproach();
                }

                if (ActiveApproach != null)
                {
                    // The approach is built synchronously here, because its RunwayName is read on
                    // the next line and only holds a value once the build finishes.
                    ActiveApproach.Build(true).GetAwaiter().GetResult();
                    // The arrival runway is taken from the approach even when a STAR runway
                    // transition or DestRwyName was recorded, so the approach always wins.
                    startingArrRunway = ActiveApproach.RunwayName; // approaches are built upon runways
                    DestinationAirport.SetIFRArrivalRunway(startingArrRunway);
                    this.ApproachStartPosition = sFltPlan.ApproachStartPosition;
                }
            }
            else
                ActiveApproach = null;
        }
    }
}
