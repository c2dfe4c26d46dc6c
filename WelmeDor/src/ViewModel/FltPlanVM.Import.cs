/*
 * Imports a flight plan into the shared GPS flight plan, either by fetching the latest SimBrief
 * plan for a pilot id or by reading a plan file picked in the import panel, and then refreshes the
 * bound panels and map. The SimBrief path downloads XML, saves the import options, optionally
 * copies speed, altitude and a callsign, and splits the navigraph route into a SID, en-route
 * tokens and a STAR. It then hands the tokens to ParseSimBriefRoute, which rebuilds
 * DataMgr.GPSFltPlan.route. If that throws, it falls back to the plan's own ImportSimBriefFltPlan
 * with the plain route text. Both import paths finish with RefreshActiveProcedures and
 * RaiseNewFltPlanEvents. RefreshFlightPlan rebuilds the display route, redraws the overlay, raises
 * the same bindings and picks the next waypoint from the aircraft position.
 */
using Microsoft.VisualBasic;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using WelmeDor.Panels;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {
        #region methods

        /// <summary>
        /// Handles the SimBrief import button. A stored pilot id takes priority, and the text box
        /// is only read when none is stored. Every failure either shows a message box or is logged,
        /// then returns without rethrowing.
        /// </summary>
        private void onImportSIMBriefBtnClicked(object sender, RoutedEventArgs e)
        {
            // An empty stored id with an empty text box stops here, before the cursor changes, so
            // the finally block below is never involved.
            if (string.IsNullOrEmpty(SimBriefPilotId))
            {
                if (!string.IsNullOrEmpty(fltPlanImportPanel.txtSimBriefPilotId.Text))
                {
                    SimBriefPilotId = fltPlanImportPanel.txtSimBriefPilotId.Text;
                    AppSettings.SimBriefPilotId = SimBriefPilotId;
                }
                else
                {
                    MessageBox.Show("You must enter a valid SimBrief PilotId.  Find it on SimBrief MyAccount->SimBrief Data.");
                    return;
                }
            }

            // Set before the try so that the finally block resets it on every exit, including the
            // early returns inside the using block.
            fltPlanImportPanel.Cursor = Cursors.Wait;

            try
            {
                // The pilot id is appended to the query string as typed, with no encoding.
                string url = "https://www.simbrief.com/api/xml.fetcher.php?userid=" + SimBriefPilotId;
                // SecurityProtocol is a static setting, so this applies to every later
                // ServicePointManager connection in the process, not just this fetch.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // Ensure TLS12 is enabled for this form versus older .NET version requirement

                using (var wc = new WebClient())
                {
                    // DownloadString throws a WebException on an HTTP error status. That lands in
                    // the outer catch, which looks for "400" in the message.
                    string xmlData = wc.DownloadString(url);

                    // no values are returned on bad PilotId:  "<OFP><fetch><status>Error: No username supplied.</status></fetch></OFP>"
                    if (string.IsNullOrEmpty(xmlData))
                    {
                        MessageBox.Show("Unable to download flight plan.  Be sure your Internet connection is working, your PilotId is valid and you have a current Flight Plan on the SimBrief site.");
                        return;
                    }

                    XmlDocument simBriefFltPlanDoc = new XmlDocument();
                    // Malformed text makes LoadXml throw an XmlException. It goes to the outer
                    // catch and is only logged.
                    simBriefFltPlanDoc.LoadXml(xmlData);

                    if (simBriefFltPlanDoc == null || !simBriefFltPlanDoc.HasChildNodes)
                    {
                        MessageBox.Show("Unable to download flight plan.  Be sure your PilotId is valid and you have a current Flight Plan on the SimBrief site.");
                        return;
                    }

                    // Only the first status element is checked, compared case-insensitively
                    // through ToLower. An error document such as the one quoted above fails here
                    // and shows the message.
                    if (simBriefFltPlanDoc.GetElementsByTagName("status").Item(0).FirstChild.InnerText.ToLower() != "success")
                    {
                        MessageBox.Show("Unable to download flight plan.  Be sure your PilotId is valid and you have a current Flight Plan on the SimBrief site.");
                        return;
                    }

                    //Save SimBrief Flt Plan Settings
                    AppSettings.SimBriefPilotId = SimBriefPilotId;
                    // The options are saved right after a successful fetch, before any parsing, so
                    // they persist even if the route import below fails.
                    AppSettings.ImportSimBriefCallsign = ImportSimBriefCallsign;
                    AppSettings.ImportSimBriefProcedures = ImportSimBriefProcedures;
                    AppSettings.ImportSimBriefProfile = ImportSimBriefProfile;
                    AppSettings.SaveFltPlanSettings();

                    // Create new GPSFltPlan as we are replacing it here...
                    CreateNewGPSFltPlan();

                    #region Import profile settings
                    // cruise_tas goes into PlanGS. initial_altitude goes into the plan's
                    // CruiseAltitude and also the current aircraft profile's. Text that isn't an
                    // integer leaves the matching value as it was.
                    if (ImportSimBriefProfile == true)
                    {
                        // Import default profile settings from SimBrief plan 
                        int gs = 0;
                        if (int.TryParse(simBriefFltPlanDoc.GetElementsByTagName("cruise_tas").Item(0).FirstChild.InnerText, out gs))
                        {
                            DataMgr.GPSFltPlan.PlanGS = gs;
                        }
                        int alt = 0;
                        if (int.TryParse(simBriefFltPlanDoc.GetElementsByTagName("initial_altitude").Item(0).FirstChild.InnerText, out alt))
                        {
                            DataMgr.GPSFltPlan.CruiseAltitude = alt;
                            if (AircraftProfileMgr.CurrentAcftProfile != null)
                            {
                                AircraftProfileMgr.CurrentAcftProfile.CruiseAltitude = alt;
                            }
                        }
                    }
                    #endregion

                    #region Import SimBrief Callsign and add a callsign generator entry for it if needed
                    if (ImportSimBriefCallsign == true)
                    {
                        bool isHeavy = false;
                        // Heavy is detected only by the literal substring "[heavy]=1" inside the
                        // trimmed text of the first pilotedge element.
                        string pilotEdgeData = simBriefFltPlanDoc.GetElementsByTagName("pilotedge").Item(0).InnerText.Trim();
                        if (!string.IsNullOrEmpty(pilotEdgeData) && pilotEdgeData.Contains("[heavy]=1"))
                        {
                            isHeavy = true;
                        }
                        string fullCallSign = string.Empty;
                        string flightNum = simBriefFltPlanDoc.GetElementsByTagName("flight_number").Item(0).InnerText;
                        string airlineCode = simBriefFltPlanDoc.GetElementsByTagName("icao_airline").Item(0).InnerText;
                        string tailNum = simBriefFltPlanDoc.GetElementsByTagName("reg").Item(0).InnerText;

                        // CallSign Generation Example:  This will set the properties correctly-  A TailNumber callsign has no Flight or Callsign nums: 
                        //  " <callSign name="N080WN" flightNum = "" callsignNum="" airlineType="Unknown" type="TailNumber" trafficType="GA" isDefault="False" scratchPad="(VFR)" isMilitary="False" callsignID="99" packageVersion="1.2"/>"

                        // Sometimes the flight number has both the airline code and flight number all put together with no separator in the flight_number 
                        // element.  Some call signs include the airline code as the starting chartacters like "AAL562..."
                        // So we do our best below to handle mixed cases as well...
                        XmlNodeList callsigns = simBriefFltPlanDoc.GetElementsByTagName("callsign");
                        if (callsigns != null)
                        {
                            // Use the SimBrief callsign information before using the other callsign nodes (as those seem to not be maintained)
                            fullCallSign = callsigns.Item(0).InnerText;
                            // The callsign kind is chosen in order. For example, callsign "AAL562"
                            // with icao_airline "AAL" matches its first three characters and gives
                            // CommercialFlight("AAL", "562"). Callsign "N080WN" with airline "AAL"
                            // and flight_number "562" falls to the next test and gives
                            // CommercialFlight("AAL", "562"). A callsign shorter than four
                            // characters also skips this first test.
                            if (!string.IsNullOrEmpty(fullCallSign) && fullCallSign.Length > 3 && !string.IsNullOrEmpty(airlineCode) && airlineCode == fullCallSign.Substring(0, 3))
                            {
                                string callsignNum = fullCallSign.Substring(3);
                                CallSignMgr.InitCallSign(CallSignType.CommercialFlight, fullCallSign.Substring(0, 3), callsignNum, isHeavy);
                            }
                            else if (!string.IsNullOrEmpty(airlineCode) && !string.IsNullOrEmpty(flightNum) && flightNum != tailNum)
                            {
                                // Requires the flight number to differ from the registration, so a
                                // plan whose flight_number is just the tail number is not treated
                                // as an airline flight.
                                CallSignMgr.InitCallSign(CallSignType.CommercialFlight, airlineCode, flightNum, isHeavy);
                            }
                            else if (!string.IsNullOrEmpty(fullCallSign) && string.IsNullOrEmpty(airlineCode) && !string.IsNullOrEmpty(flightNum) && flightNum != tailNum)
                            {
                                // Sometimes on export the flight_number node does not contain the airlince code, so we try to get
                                // that whole code from the calllsign node here.
                                CallSignMgr.InitCallSign(CallSignType.GeneralAviation, fullCallSign, flightNum, isHeavy);
                            }
                            else
                            {
                                // Fallback for all remaining cases: the callsign text and the
                                // registration form a TailNumber entry, like the example above.
                                CallSignMgr.InitCallSign(CallSignType.TailNumber, fullCallSign, tailNum, isHeavy);
                            }
                        }
                        else if (!string.IsNullOrEmpty(airlineCode) && !string.IsNullOrEmpty(flightNum) && flightNum != tailNum)
                        {
                            CallSignMgr.InitCallSign(CallSignType.CommercialFlight, airlineCode, flightNum, isHeavy);
                        }
                        else if (flightNum != tailNum)
                        {
                            CallSignMgr.InitCallSign(CallSignType.TailNumber, flightNum, tailNum, isHeavy);
                        }

                        // Runs only inside the callsign branch. A profile cruise altitude changed
                        // above is therefore only saved here when callsigns are imported too.
                        AircraftProfileMgr.SaveProfiles();   // internally saves all CallSigns though it is called _Profiles_...
                    }
                    #endregion

                    if (AircraftProfileMgr.CurrentAcftProfile != null)
                    {
                        // The descent rate is copied from the current aircraft profile on every
                        // import, whatever the import options say.
                        DataMgr.GPSFltPlan.DescentRate = AircraftProfileMgr.CurrentAcftProfile.DescentRate;
                    }

                    #region Extract SimBrief Plan Details

                    // parse the SimBrief flightplan data down into our flight plan data structures
                    string fromFix = simBriefFltPlanDoc.GetElementsByTagName("origin").Item(0).FirstChild.InnerText;
                    // origin and destination take the text of their first child. plan_rwy is read
                    // by document order: the first occurrence is the departure runway and the
                    // second is the arrival runway.
                    string toFix = simBriefFltPlanDoc.GetElementsByTagName("destination").Item(0).FirstChild.InnerText;
                    string depRwy = simBriefFltPlanDoc.GetElementsByTagName("plan_rwy").Item(0).InnerText;
                    string arrRwy = simBriefFltPlanDoc.GetElementsByTagName("plan_rwy").Item(1).InnerText;
                    DataMgr.GPSFltPlan.Type = FltPlanType.IFR;
                    Airport depAirport = DataMgr.GetAirport(fromFix);
                    // The lookup results are assigned to the plan as returned. GetSID and GetSTAR
                    // below are called on these same objects.
                    Airport destAirport = DataMgr.GetAirport(toFix);

                    DataMgr.GPSFltPlan.DepartureAirport = depAirport;
                    DataMgr.GPSFltPlan.DestinationAirport = destAirport;

                    // route_navigraph drives the SID/STAR detection. The plain route element is
                    // only read by the fallback in the catch block below.
                    string simBriefRoute = simBriefFltPlanDoc.GetElementsByTagName("route_navigraph").Item(0).InnerText;

                    if (string.IsNullOrEmpty(simBriefRoute))
                    {
                        MessageBox.Show("Unable to download a flight plan.  The SimBrief route was empty");
                        return;
                    }
                    // Split on single spaces with empty entries dropped. For example, "A  B"
                    // yields the two tokens A and B.
                    List<string> routeLines = new List<string>(simBriefRoute.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    string SIDAbbName = "";
                    string SIDTransitionName = "";
                    string STARAbbName = "";
                    string STARTransitionName = "";
                    SID sid = null;
                    STAR star = null;

                    if (routeLines.Count > 0)
                    {
                        // The first token is a SID candidate. "ABC1A.XYZ" splits at the dot into
                        // the SID "ABC1A" and the transition "XYZ". A token without a dot takes
                        // the second token as its transition.
                        SIDAbbName = routeLines[0];
                        if (SIDAbbName == "DCT")
                        {
                            // A leading "DCT" means no SID lookup, and the token stays in
                            // routeLines for ParseSimBriefRoute.
                            SIDAbbName = "";
                            SIDTransitionName = "";
                        }
                        else
                        {
                            if (SIDAbbName.Contains("."))
                            {
                                SIDTransitionName = SIDAbbName.Substring(SIDAbbName.IndexOf(".") + 1);
                                SIDAbbName = SIDAbbName.Substring(0, SIDAbbName.IndexOf("."));
                            }
                            else if (routeLines.Count > 1)
                            {
                                // The transition token is not removed here. Even if the SID
                                // resolves, that token stays in routeLines and is parsed as an
                                // ordinary fix.
                                SIDTransitionName = routeLines[1];
                            }

                            // The runway passed in is the departure plan_rwy. Only a non-null
                            // result removes the token, so an unresolved name stays in the route
                            // and is parsed like any other token.
                            sid = depAirport.GetSID(SIDAbbName, depRwy, SIDTransitionName);
                            if (sid != null)
                            {
                                routeLines.RemoveAt(0);
                                if (simBriefRoute.Length > 1)
                                {
                                    // The first word is cut from the text too, so the logged
                                    // airwayRoute matches routeLines without the SID.
                                    simBriefRoute = simBriefRoute.Trim().Substring(simBriefRoute.IndexOf(" ") + 1);   // collapse simBriefRoute too...
                                }
                            }
                        }

                        // At least two tokens must remain after any SID removal, so a single
                        // leftover token is never taken as both SID and STAR.
                        if (routeLines.Count > 1)
                        {
                            // The last token is a STAR candidate. With tokens [XYZ, J80, DEF,
                            // KLM2.QRS] this gives the STAR "KLM2" and the transition "QRS".
                            // Without a dot, as in [.., DEF, KLM2], the transition becomes "DEF".
                            STARAbbName = routeLines[routeLines.Count - 1];
                            if (STARAbbName != "DCT")
                            {
                                if (STARAbbName.Contains("."))
                                {
                                    STARTransitionName = STARAbbName.Substring(STARAbbName.IndexOf(".") + 1);
                                    STARAbbName = STARAbbName.Substring(0, STARAbbName.IndexOf("."));
                                }

                                else if (routeLines.Count > 1)
                                {
                                    STARTransitionName = routeLines[routeLines.Count - 2];
                                }

                                // The runway passed in is the arrival plan_rwy. As with the SID,
                                // only a found STAR removes its token from the list.
                                star = destAirport.GetSTAR(STARAbbName, arrRwy, STARTransitionName);

                                if (star != null)
                                {
                                    routeLines.RemoveAt(routeLines.Count - 1);
                                    // The last word is dropped from the text route to match the
                                    // token removed from routeLines.
                                    simBriefRoute = simBriefRoute.Trim().Substring(0, simBriefRoute.LastIndexOf(" "));
                                }
                            }
                            else
                            {
                                STARAbbName = "";
                            }
                        }
                        else
                        {
                            STARAbbName = "";
                        }
                    }

                    // airwayRoute = route without any SID/STAR components
                    string airwayRoute = fromFix + " " + simBriefRoute + " " + toFix;

                    // Logs the route text with the resolved SID/STAR removed, bracketed by the
                    // origin and destination codes.
                    Log.Info("SimBrief FPln Importing: " + airwayRoute);
                    // Any exception from parsing or from the procedure assignments below switches
                    // to the fallback import. Values assigned before the throw stay set.
                    try
                    {
                        FltPlan FP = DataMgr.GPSFltPlan;
                        // ParseSimBriefRoute clears the plan's route and rebuilds it only from the
                        // remaining tokens. The SID and STAR are applied separately below.
                        ParseSimBriefRoute(ref FP, routeLines);
                        // With procedures on, a found SID or STAR always sets ATC's planned
                        // values. The plan's active procedures and the airport runways change only
                        // when AutoLoadRecommendedProcedures is on.
                        if (ImportSimBriefProcedures == true)
                        {
                            if (sid != null)
                            {
                                ATCMgr.AssignedDepartureRunway = sid.ActiveRunway;
                                ATCMgr.PlannedDepRunway = sid.ActiveRunway;
                                ATCMgr.PlannedSID = sid;
                                if (AppSettings.AutoLoadRecommendedProcedures)
                                {
                                    DataMgr.GPSFltPlan.DepartureAirport.SetIFRDepartureRunway(sid.ActiveRunway.Name);
                                    depAirport.SetIFRDepartureRunway(sid.ActiveRunwayName);
                                    depAirport.UserSelectedDepRwy = sid.ActiveRunway;
                                    DataMgr.GPSFltPlan.ActiveSID = sid;
                                }
                            }

                            // If no SID resolved but SimBrief named a runway, only that runway is
                            // planned. With auto-load on, any active SID is cleared.
                            if (!string.IsNullOrEmpty(depRwy) && sid == null)
                            {
                                ATCMgr.PlannedDepRunway = depAirport.GetRunway(depRwy);
                                if (AppSettings.AutoLoadRecommendedProcedures)
                                {
                                    DataMgr.GPSFltPlan.DepartureAirport.SetIFRDepartureRunway(depRwy);
                                    DataMgr.GPSFltPlan.ActiveSID = null;
                                }
                            }

                            if (star != null)
                            {
                                ATCMgr.PlannedArrivalRunway = star.ActiveRunway;
                                ATCMgr.PlannedSTAR = star;
                                if (AppSettings.AutoLoadRecommendedProcedures)
                                {
                                    DataMgr.GPSFltPlan.DestinationAirport.SetIFRArrivalRunway(star.ActiveRunway.Name);
                                    destAirport.SetIFRArrivalRunway(star.ActiveRunway.Name);
                                    destAirport.UserSelectedArrRwy = star.ActiveRunway;
                                    DataMgr.GPSFltPlan.ActiveSTAR = star;
                                }
                            }

                            // Same rule for arrivals: without a resolved STAR, the plan_rwy
                            // arrival runway is planned on its own.
                            if (!string.IsNullOrEmpty(arrRwy) && star == null)
                            {
                                ATCMgr.PlannedArrivalRunway = destAirport.GetRunway(arrRwy);
                                if (AppSettings.AutoLoadRecommendedProcedures)
                                {
                                    DataMgr.GPSFltPlan.DestinationAirport.SetIFRArrivalRunway(arrRwy);
                                    DataMgr.GPSFltPlan.ActiveSTAR = null;
                                }
                            }



                            if (AppSettings.ATCAssignsApproaches)
                            {
                                // Takes the preferred IFR approach of whichever arrival runway was
                                // planned above, either from the STAR or from plan_rwy.
                                ATCMgr.PlannedApproach = ATCMgr.PlannedArrivalRunway.PreferredIFRApproach;
                                if (AppSettings.AutoLoadRecommendedProcedures)
                                {
                                    DataMgr.GPSFltPlan.ActiveApproach = ATCMgr.PlannedApproach;
                                    ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                                }
                            }
                        }
                        else
                        {
                            // With procedures off, the plan_rwy runways are set directly as the
                            // user-selected and plan runways, and both SID and STAR are cleared.
                            // GenerateFltPlanProcedures below then fills in basic procedures.
                            if (!string.IsNullOrEmpty(depRwy))
                            {
                                ATCMgr.PlannedDepRunway = depAirport.GetRunway(depRwy);
                                DataMgr.GPSFltPlan.DepartureAirport.UserSelectedDepRwy = ATCMgr.PlannedDepRunway;
                                DataMgr.GPSFltPlan.DepartureAirport.SetIFRDepartureRunway(depRwy);
                                DataMgr.GPSFltPlan.DepartureRwy = ATCMgr.PlannedDepRunway;
                                DataMgr.GPSFltPlan.ActiveSID = null;
                            }

                            if (!string.IsNullOrEmpty(arrRwy))
                            {
                                ATCMgr.PlannedArrivalRunway = destAirport.GetRunway(arrRwy);
                                DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy = ATCMgr.PlannedArrivalRunway;
                                DataMgr.GPSFltPlan.DestinationAirport.SetIFRArrivalRunway(arrRwy);
                                DataMgr.GPSFltPlan.ArrivalRwy = ATCMgr.PlannedArrivalRunway;
                                DataMgr.GPSFltPlan.ActiveSTAR = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The fallback uses the plain route element with the origin and
                        // destination added. The first exception is logged at Info level with its
                        // full text.
                        simBriefRoute = simBriefFltPlanDoc.GetElementsByTagName("route").Item(0).InnerText;
                        airwayRoute = fromFix + " " + simBriefRoute + " " + toFix;
                        Log.Info("SimBrief FPln Importing: " + airwayRoute + "   " + ex.ToString());
                        try
                        {
                            DataMgr.GPSFltPlan.ImportSimBriefFltPlan(airwayRoute);
                        }
                        catch (Exception ex1)
                        {
                            // A failure here as well ends the import before the refresh and map
                            // events run.
                            System.Windows.MessageBox.Show("Unable to import Simbrief route.\n" + ex1.ToString());
                            return;
                        }
                    }

                    // Runs after both the parsed path and the fallback path whenever procedure
                    // import is off.
                    if (!ImportSimBriefProcedures)
                    {
                        // This attempts to load basic approaches and set the RWYs for them
                        GenerateFltPlanProcedures();
                    }
                    #endregion

                    // Pushes the new plan values to the bindings and selects the first display
                    // waypoint.
                    RefreshActiveProcedures();

                    // Update RouteMapOverlays and MainWindow route list.
                    RaiseNewFltPlanEvents(mainWindowVM.wxDisplayType == WxDisplayType.MAP, false, false);
                }
            }
            catch (Exception ex)
            {
                // invalid PilotId=> error message:  "<OFP><fetch><status>Error: Static OFP failed to generate</status></fetch></OFP>"
                if (ex.Message.Contains("400"))
                {
                    // Shown only when the exception message contains "400", as the message of an
                    // HTTP 400 response does. Every other error, such as bad XML or a missing
                    // element, is only logged.
                    MessageBox.Show("Possible invalid PilotId or your Flight Plan has not been Generated in SimBrief.  Check your SimBrief PilotID and flight plan, then try again.");
                }
                Log.Error("SimBrief Import Error: " + ex.ToString());
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns and the handled exception above.
                fltPlanImportPanel.Cursor = Cursors.Arrow;
            }
        }

        // This takes a SimBrief route extracted from XML with a bunch of lat/lon and airway NATx definitions, and creates a nice flight
        //  plan with Wpts, Airways, Procedures and NAT/PACOT track entries...
        private void ParseSimBriefRoute(ref FltPlan FP, List<string> tLines)
        {
            // AirwayName carries a pending airway token forward to the next waypoint added. Each
            // token becomes a waypoint, becomes the pending airway, or is ignored.
            string AirwayName = null;
            Wpt FP_Wpt = null;

            // The route is cleared first, so the result contains only waypoints parsed from
            // tLines.
            FP.route.Clear();
            // tLines entries are rewritten in place when a slash is cut off, so the caller's list
            // changes too.
            for (int index = 0, loopTo = tLines.Count - 1; index <= loopTo; index++)
            {
                FP_Wpt = null;
                // Single-character tokens are skipped, but the acceptance test below still looks
                // back at them through index - 1.
                if (tLines[index].Length > 1)
                {
                    // Clean up "/" version of lat/lon...
                    if (tLines[index].Contains("/"))
                    {
                        // Everything from the first "/" onward is dropped. For example, "XYZ/ABC"
                        // becomes "XYZ" before the lookup.
                        tLines[index] = tLines[index].Substring(0, tLines[index].IndexOf("/"));
                    }
                    // The start position is the last waypoint already added, or the departure
                    // airport for the first token. It is used to pick the nearest fix of a given
                    // name and for the distance tests.
                    GeoPoint startPosition = null;
                    if (FP.route.Count() > 0)
                    {
                        startPosition = FP.route.Wpts[FP.route.Count() - 1].Position;
                    }
                    else if (FP.DepartureAirport != null)
                    {
                        startPosition = FP.DepartureAirport.Position;
                    }

                    var navFix = DataMgr.GetNearestNavFix(tLines[index].Trim().ToUpper(), startPosition);
                    // Use any VOR, NAV aid or User Wpt Fix that is within 500 nm of our start position
                    if (navFix != null)
                    {
                        // Vias all turn out to be DCT using this, so we need more checks to keep the Airway data...
                        if (startPosition.DistanceTo(navFix.Position) < 500d
                            || tLines[index - 1].Length == 1
                            || !string.IsNullOrEmpty(AirwayName)
                            || (startPosition.DistanceTo(navFix.Position) < 3000d && AirwayName != null && FP.route.Count() > 1
                                && Geo.GetTurnToCourseDegrees(
                                    Geo.GetTrueCourseDegrees(FP.route.Wpts[FP.route.Count() - 2].Position, FP.route.Wpts[FP.route.Count() - 1].Position),
                                    Geo.GetTrueCourseDegrees(FP.route.Wpts[FP.route.Count() - 1].Position, navFix.Position)) < 90
                                || new List<string>(new string[] { "NATA", "NATB", "NATC", "NATD" }).Contains(AirwayName)))
                        {
                            // A found fix is added when it is under 500 from the start, when the
                            // previous token was one character long, or when an airway is pending.
                            // Since && binds tighter than ||, the
                            // 3000-distance-with-turn-under-90-degrees clause and the NAT track
                            // check are two separate alternatives.
                            FP_Wpt = new Wpt(navFix);
                        }
                        //If airway, set vianame and continue
                        else if (DataMgr.GetAirway(tLines[index].Trim().ToUpper()) != null)
                        {
                            // A found fix that fails the tests above is kept only as the pending
                            // airway name, and only if the token names a known airway. Otherwise
                            // the token is dropped.
                            AirwayName = tLines[index].Trim().ToUpper();
                        }
                    }
                    else if (tLines[index].Length >= 7 && Information.IsNumeric(tLines[index].Substring(0, 1)))
                    {
                        // add missing E/W W below...because this is how it makes a UserWpt...
                        FP_Wpt = FP.GetLatLonWptFromLatLon(tLines[index].Trim().ToUpper());
                    }
                    else if (tLines[index].Length == 5 && Information.IsNumeric(tLines[index].Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                    {
                        // Reached for 5-character tokens that are numeric once every N, S, E and W
                        // is removed. Tokens of 7 or more characters starting with a digit were
                        // already handled as lat/lon text by the branch above.
                        string NAT_LatLon = tLines[index];

                        GeoPoint P = FP.CreatePositionFromNATIdentifier(NAT_LatLon);
                        if (P != null)
                        {
                            // Math.Truncate rounds toward zero, so a position of 50.7, -30.5
                            // becomes 50, -30 before the NAT waypoint is created.
                            FP_Wpt = FP.CreateNATWptFromLatLon(Math.Truncate(P.Latitude), Math.Truncate(P.Longitude));
                            // Wasn't found in the DB...
                            if (DataMgr.GetNavFix(FP_Wpt.Identifier) == null)
                            {
                                // The "**" suffix marks a NAT waypoint that is not in the
                                // database. It also becomes part of the identifier used in the
                                // duplicate check and in the airway lookup below.
                                FP_Wpt.Identifier += "**";
                            }
                        }
                    }
                    //If airway, set vianame and continue
                    else if (tLines[index].Trim().ToUpper() != "SID" && tLines[index].Trim().ToUpper() != "STAR")
                    {
                        // Any other token except "SID" and "STAR" becomes the pending airway, even
                        // if no such airway exists. In that case the later GetAirway lookup simply
                        // finds nothing.
                        AirwayName = tLines[index].Trim().ToUpper();
                    }

                    if (FP_Wpt != null)
                    {
                        if (AirwayName != null)
                        {
                            // A waypoint whose Via is already "DCT" is marked DCT and not joined
                            // to the pending airway.
                            if (FP_Wpt.Via == "DCT")
                            {
                                FP_Wpt.ViaType = RouteVia.DCT;
                            }
                            else if (FP.route.Count() > 0)
                            {
                                Wpt prevWpt = FP.route.Wpts[FP.route.Count() - 1];
                                if (prevWpt != null)
                                {
                                    try
                                    {

                                        // The airway segment is looked up from the previous
                                        // waypoint to this one. Only a found segment sets the
                                        // ViaType to Airway and adds the segment to the plan.
                                        Airway airway = DataMgr.GetAirway(AirwayName, prevWpt.Identifier, FP_Wpt.Identifier);
                                        if (airway != null)
                                        {
                                            FP_Wpt.ViaType = RouteVia.Airway;
                                            FP.AddAirway(prevWpt.Fix, FP_Wpt.Fix, airway);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A lookup error is logged and skipped, so one bad segment
                                        // does not stop the rest of the route.
                                        Log.Error("Error in FltPlan ImportSIMBriefFltPlan: " + ex);
                                    }
                                }
                            }
                            // Cleared whether or not an airway matched, so an airway name applies
                            // to exactly one following waypoint.
                            AirwayName = null;
                        }

                        // one final check to ensure the wpt belongs in the route
                        if (FP.route.Count() == 0 || FP.route.Count() > 0 && (FP_Wpt.Identifier ?? "") != (FP.route.Wpts[FP.route.Count() - 1].Identifier ?? ""))
                        {
                            // Consecutive waypoints with the same identifier are merged, with null
                            // treated as empty. For example, "ABC DEF DEF" yields ABC and DEF.
                            FP.route.Add(FP_Wpt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only closes the import fly-in. No plan state changes.
        /// </summary>
        private void onImportPanelBackBtnClicked(object sender, RoutedEventArgs e)
        {
            fltPlanImportFlyIn.FlyOut();
        }

        // This replaced the old frmFlightPlanImport process and combines importing G1000, PMDG and UserCreated .fpl plans
        //  and Saitek/PilotToATC .pfpl and future alternatives...
        private void onImportPanelImportBtnClicked(object sender, RoutedEventArgs e)
        {
            // Imports the file named in the panel. The reader is chosen by extension, and the
            // global plan is replaced only if the reader does not throw.
            string FilePath = fltPlanImportPanel.txtImportFilePath.Text;
            if (File.Exists(FilePath))
            {
                try
                {
                    // .PLN uses one of two readers, chosen by the radio button, and .FMS has its
                    // own reader. Any other extension, including none, goes to
                    // ImportFromP2AvbfFile.
                    string ext = Path.GetExtension(FilePath).ToUpper();
                    FltPlan importedPlan = new FltPlan();

                    // Create a new plan with cached runways- don't suspend, it will create the DisplayRoute and NAT tracks...
                    if (ext == ".PLN")
                    {
                        if (fltPlanImportPanel.rbMSFS.IsChecked.Value)
                        {
                            importedPlan.ImportFromMSFSFile(FilePath);
                        }
                        else
                        {
                            importedPlan.ImportFromFS_P3D(FilePath);
                        }
                    }
                    else if (ext == ".FMS")
                    {
                        importedPlan.ImportFromXPlaneFMSFile(FilePath);
                    }
                    else
                    {
                        importedPlan.ImportFromP2AvbfFile(FilePath);
                    }

                    // The previous plan stays in place when any import step above throws, because
                    // this line is never reached.
                    DataMgr.SetGPSFltPlan(importedPlan);

                    // force a rebuild of APproaches, etc. when entering new FP in Ops Panel
                    DataMgr.GPSFltPlan.P2A_PropertyChanged += onFltPlan_PropertyChanged;

                    // Reset flags
                    IsValidated = false;
                    // Clears the validated state and the file-button toggle, so the new plan
                    // starts unvalidated.
                    FileBtnIsChecked = false;

                    fltPlanImportPanel.lblImportMessages.Foreground = System.Windows.Media.Brushes.Aqua;
                    fltPlanImportPanel.lblImportMessages.Text = "Flight plan imported successfully.";
                }
                catch (Exception ex)
                {
                    fltPlanImportPanel.lblImportMessages.Foreground = System.Windows.Media.Brushes.Red;
                    // The panel shows the full exception text, including the stack trace.
                    fltPlanImportPanel.lblImportMessages.Text = "Error importing plan.  " + ex.ToString();
                }
            }
            else
            {
                // An empty path sets no label text, but the check below still runs.
                if (!string.IsNullOrEmpty(FilePath))
                {
                    fltPlanImportPanel.lblImportMessages.Foreground = System.Windows.Media.Brushes.Red;
                    fltPlanImportPanel.lblImportMessages.Text = "Unable to find specified file.";
                }
            }

            // Runs whatever happened above. A failed import over an existing complete plan still
            // refreshes and zooms on that older plan. A new plan missing either airport shows this
            // box even after the success text.
            if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null)
            {
                RefreshActiveProcedures();

                RaiseNewFltPlanEvents(true, false, false);

                // center on flight plan... 
                mainWindowVM.overlayFltPlanRoute.ZoomAndCenterOnMarkers();
            }
            else
            {
                System.Windows.MessageBox.Show("Unable to import flight plan.", "Flight Plan Import Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Raises change notifications for the route and its summary, runway and procedure fields,
        /// then selects the first display waypoint. The route itself is not rebuilt.
        /// </summary>
        public void RefreshActiveProcedures()
        {
            RaisePropertyChanged("DisplayRoute");
            RaisePropertyChanged("CruiseAltStr");
            RaisePropertyChanged("PlanGSStr");
            RaisePropertyChanged("IFRisChecked");
            RaisePropertyChanged("VFRisChecked");
            RaisePropertyChanged("PlanDistStr");
            RaisePropertyChanged("PlanETEStr");
            RaisePropertyChanged("TODDistStr");
            RaisePropertyChanged("ClimbRateStr");
            RaisePropertyChanged("DescentRateStr");
            RaisePropertyChanged("AssignedDepRwyColor");
            RaisePropertyChanged("AssignedDepRwyStr");
            RaisePropertyChanged("AssignedSIDStr");
            RaisePropertyChanged("AssignedSIDColor");
            RaisePropertyChanged("AssignedSTARStr");
            RaisePropertyChanged("AssignedSTARColor");
            RaisePropertyChanged("AssignedArrRwyStr");
            RaisePropertyChanged("AssignedArrRwyColor");
            RaisePropertyChanged("AssignedApproachStr");
            RaisePropertyChanged("AssignedApproachColor");

            // An empty display route leaves the current selection unchanged.
            if (DisplayRoute.Count > 0)
            {
                SelectedWpt = DisplayRoute.First();
            }
        }

        public VMCommand RefreshFltPlanCommand
        {
            get
            {
                // Command property. The setter skips the notification when the same instance is
                // assigned again.
                return _RefreshFltPlanCommand;
            }
            set
            {
                if (Object.Equals(_RefreshFltPlanCommand, value))
                    return;

                _RefreshFltPlanCommand = value;
                RaisePropertyChanged("RefreshFltPlanCommand");
            }
        }
        internal void RefreshFltPlan()
        {
            // Positional arguments: ZoomAndCenter, SuppressTODCalc, SuppressRebuild and
            // SuppressMapDraw are false, and ClearAppr is true.
            RefreshFlightPlan(false, false, false, true, false);
        }

        // Returns the active route (GPSFltPlan) as a list for display purposes in Radar and Ops Panels...
        public void RefreshFlightPlan(bool ZoomAndCenter = false, bool SuppressTODCalc = false, bool SuppressRebuild = false, bool ClearAppr = true, bool SuppressMapDraw = false)
        {
            // Returns when there is no plan, before any rebuild or notification.
            FltPlan FP = DataMgr.GPSFltPlan;
            if (FP == null)
            {
                return;
            }
            // BuildAndDisplayRoute receives the zoom, TOD, rebuild and map-draw flags. ClearAppr
            // is not passed to it.
            BuildAndDisplayRoute(ZoomAndCenter, SuppressTODCalc, SuppressRebuild, SuppressMapDraw);

            // Force a redraw of the flight plan overlay in radar display
            mainWindowVM.FlightPlanChanged(true, false, SuppressMapDraw);

            // The same notification set as RefreshActiveProcedures, but the selected waypoint is
            // not changed here.
            RaisePropertyChanged("DisplayRoute");
            RaisePropertyChanged("CruiseAltStr");
            RaisePropertyChanged("PlanGSStr");
            RaisePropertyChanged("IFRisChecked");
            RaisePropertyChanged("VFRisChecked");
            RaisePropertyChanged("PlanDistStr");
            RaisePropertyChanged("PlanETEStr");
            RaisePropertyChanged("TODDistStr");
            RaisePropertyChanged("ClimbRateStr");
            RaisePropertyChanged("DescentRateStr");
            RaisePropertyChanged("AssignedDepRwyColor");
            RaisePropertyChanged("AssignedDepRwyStr");
            RaisePropertyChanged("AssignedSIDStr");
            RaisePropertyChanged("AssignedSIDColor");
            RaisePropertyChanged("AssignedSTARStr");
            RaisePropertyChanged("AssignedSTARColor");
            RaisePropertyChanged("AssignedArrRwyStr");
            RaisePropertyChanged("AssignedArrRwyColor");
            RaisePropertyChanged("AssignedApproachStr");
            RaisePropertyChanged("AssignedApproachColor");

            // Set NextWpt that will be updated in onPosition updates going forward...
            //  The active wpt should always be on the route...
            FP.SetNearestActiveWpt(DataMgr.userAcft?.Position);
            // userAcft may be null, in which case a null position is passed through the ?.
            // operator.
            RaisePropertyChanged("NextWpt");

            // When connected with an aircraft, a vectored approach takes the aircraft's next
            // vectored waypoint; otherwise the nearest active waypoint is recomputed and copied.
            // Without an aircraft, or when not connected, the second display-route entry is used
            // if there are at least two.
            if (P2ASIM.IsConnected && FP != null)
            {
                // set _NextWpt to the next Waypoint...
                if (DataMgr.userAcft != null)
                {
                    if (this.ApproachIsActivated && ATCMgr.ApproachIsVectored)
                    {
                        FP.NextWpt = DataMgr.userAcft.NextVectoredWpt;
                    }
                    else if (FP.NextWpt != null)
                    {
                        FP.SetNearestActiveWpt(DataMgr.userAcft?.Position);
                        _NextWpt = FP.NextWpt;
                    }
                }
                else
                {
                    if (FP.DisplayRoute.Count > 1)
                    {
                        _NextWpt = FP.DisplayRoute[1];
                    }
                }
            }
            else
            {
                if (FP != null && FP.DisplayRoute.Count > 1)
                {
                    _NextWpt = FP.DisplayRoute[1];
                }
            }

            // Scrolls only when a next waypoint has been chosen on some earlier or current path.
            if (_NextWpt != null)
            {
                RaisePropertyChanged("NextWpt");
                ScrollWptIntoView(_NextWpt);
            }
        }

        private bool CanRefreshFltPlan()
        {
            // True only when the plan exists and its display route has at least two entries.
            return DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DisplayRoute != null && DataMgr.GPSFltPlan.DisplayRoute.Count > 1;
        }

        public VMCommand EditProceduresCommand
        {
            get
            {
                // Same pattern as RefreshFltPlanCommand: assigning an equal value raises no
                // notification.
                return _EditProceduresCommand;
            }
            set
            {
                if (Object.Equals(_EditProceduresCommand, value))
                    return;

                _EditProceduresCommand = value;
                RaisePropertyChanged("EditProceduresCommand");
            }
        }

        #endregion
    }
}
