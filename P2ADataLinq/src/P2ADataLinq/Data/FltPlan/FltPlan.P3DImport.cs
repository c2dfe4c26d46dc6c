/*
 * Reads an XML flight plan file and fills this plan's fields: cruise altitude, name, flight rules,
 * departure and destination airports, the active SID, STAR and approach with their transitions,
 * and the route waypoints. The steps run in a fixed order. The ATCAirway names are collected
 * first, and procedure matching then records the chosen SID and STAR names in listSTARSel. The
 * waypoint loop later uses that list to keep those procedure legs out of the route. Each section
 * has its own try block that logs and carries on, so a failure leaves earlier fields set and later
 * sections still run. Waypoints are resolved against DataMgr navdata, and a fix is built from the
 * file's own position when navdata has no close match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using P2ADataLinq.DataModel;
using P2ADataLinq.Helpers;
using DistanceUnits = P2ADataLinq.P2AEnums.DistanceUnits;
using Newtonsoft.Json;

namespace P2ADataLinq.Data.FltPlan
{
    /// <summary>
    ///  Representation of a flight plan
    /// </summary>
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Adds waypoints to the existing Route and never clears it, so calling this on a plan that
        /// already has waypoints appends to them. Properties such as ActiveSTAR are only assigned
        /// when a match is found, so otherwise they keep the values they already had.
        /// </summary>
        public void ImportFromP3DFile(string filePath)
        {
            // Holds the names of the chosen SID and STAR. Waypoints whose ATCAirway text equals
            // one of these names get no airway via and are not added to the route.
            var listSTARSel = new List<string>();
            var xmlDoc = new XmlDocument();
            // Set from the matched SID enroute segment and copied onto ActiveSID; it stays null
            // when no segment matches.
            string TransitionName = null;
            // Set from the matched STAR enroute segment and copied onto ActiveSTAR.
            string TransitionToName = null;
            XmlNodeList SIDEnrouteList;
            // Stays empty when the file has no DepartureRunwayNumber, and in that case the SID
            // search below is skipped.
            string DepartureRwyName = "";
            string ApproachName = "";

            try
            {
                // If the file cannot be loaded, xmlDoc stays empty and every later tag lookup
                // returns an empty list.
                xmlDoc.Load(filePath);
            }
            catch (Exception ex)
            {
                // The method continues after the message box. On an empty list the XmlNodeList
                // indexer returns null, and the ?. lookups below depend on that to give null
                // instead of throwing.
                Log.Error("Error: P3DFltPlan:populate()  " + ex.ToString());
                MsgBoxResult eError = Interaction.MsgBox("Error while reading the P3D flight plan: " + ex.Message, MsgBoxStyle.MsgBoxSetForeground);
            }

            var strPlanSID = default(string);
            var strPlanSTAR = default(string);
            string SIDFixName = "";
            // waypoints, FixWPTName and STARFixCollection are read by the same index WPnum in the
            // loop. The n-th ATCWaypointType and n-th WorldPosition in the document are taken to
            // belong to the n-th ATCWaypoint, so a waypoint that lacks one of these elements
            // shifts every later pairing.
            var waypoints = xmlDoc.GetElementsByTagName("ATCWaypoint");
            var AircraftType = xmlDoc.GetElementsByTagName("AircraftType");
            // Holds every WorldPosition element in the document, not only those of STAR fixes.
            var STARFixCollection = xmlDoc.GetElementsByTagName("WorldPosition");
            var FixWPTName = xmlDoc.GetElementsByTagName("ATCWaypointType");
            // Every ATCAirway element in the document. The procedure code reads their SeqNr,
            // Airway and AtcId attributes, while the waypoint loop reads each waypoint's ATCAirway
            // child by its text.
            SIDEnrouteList = xmlDoc.GetElementsByTagName("ATCAirway");
            // Distinct ATCAirway names whose SeqNr has no '.', in document order. SID, STAR and
            // approach names are all looked up in this one list, and the first match wins. An
            // ATCAirway without a SeqNr or Airway attribute is skipped.
            var STARList = SIDEnrouteList.Cast<XmlNode>().Where(n => n.Attributes.GetNamedItem("SeqNr")?.Value is string seqNr && !seqNr.Contains(".")).Select(n => n.Attributes.GetNamedItem("Airway")?.Value).Where(n => n is not null).Distinct().ToList();

            try
            {
                // The text is parsed as a double and truncated toward zero, so "12500.9" gives
                // 12500. Text that does not parse throws, the error is logged and CruiseAlt keeps
                // its previous value.
                string cruiseAltText = xmlDoc.GetElementsByTagName("CruisingAltitude")[0]?.InnerText;
                if (cruiseAltText is not null)
                {
                    CruiseAlt = (int)double.Parse(cruiseAltText);
                }
                else
                {
                    // A file with no CruisingAltitude element sets the altitude to 0.
                    CruiseAlt = 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error: P3DFltPlan:populate()  " + ex.ToString());
            }

            try
            {
                var Departure = xmlDoc.GetElementsByTagName("DepartureTime")[0];
                if (Departure is not null)
                {
                    string DepartTime = Departure.InnerText;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error: P3DFltPlan:populate()  " + ex.ToString());
            }

            try
            {
                // Name becomes null when the file has no Title element.
                Name = xmlDoc.GetElementsByTagName("Title")[0]?.InnerText;
            }
            catch (Exception ex)
            {
                Log.Error("Error: P3DFltPlan:populate()  " + ex.ToString());
            }

            try
            {
                // The comparison is exact and case-sensitive. "ifr", an empty value or a missing
                // element all give VFR.
                if (xmlDoc.GetElementsByTagName("FlightRules")[0]?.InnerText == "IFR")
                {
                    Type = P2AEnums.FltPlanType.IFR;
                }
                else
                {
                    Type = P2AEnums.FltPlanType.VFR;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error: P3DFltPlan:populate()  " + ex.ToString());
            }

            try
            {
                {
                    // The text of the first DepartureRunwayNumber is used as is as the runway name
                    // passed to GetRunway.
                    XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName("DepartureRunwayNumber");
                    if (xmlNodeList.Count > 0)
                    {
                        DepartureRwyName = xmlNodeList[0]?.InnerText;
                    }
                }
                string DepartureID = xmlDoc.GetElementsByTagName("DepartureID")[0]?.InnerText;
                if (!string.IsNullOrEmpty(DepartureID))
                {
                    // A three-character identifier gets a "K" prefix, so "SEA" becomes "KSEA".
                    // Identifiers of any other length are looked up unchanged. The destination
                    // gets the same rule below.
                    if (DepartureID.Length == 3)
                    {
                        DepartureID = "K" + DepartureID;
                    }

                    // GetAirport may return null. That case is checked before the runway lookup,
                    // and it leaves DepartureAirport null for the via checks in the waypoint loop.
                    DepartureAirport = DataMgr.GetAirport(DepartureID);

                    if (!string.IsNullOrEmpty(DepartureRwyName))
                    {
                        if (DepartureAirport is not null)
                        {
                            var DepRunway = DepartureAirport.GetRunway(DepartureRwyName);
                            if (DepRunway is not null)
                            {
                                // Takes the first name in STARList, in document order, that
                                // matches a SID on this runway. For example, with STARList
                                // ["ABC1", "V23", "DEF2"] and a runway whose SIDs include DEF2,
                                // strPlanSID is "DEF2".
                                strPlanSID = STARList.Where(n => DepRunway.SIDs.Any(x => x.Name == n)).FirstOrDefault();
                                if (!string.IsNullOrEmpty(strPlanSID))
                                {
                                    // Looks the SID object up again by the matched name. Because
                                    // the name came from DepRunway.SIDs, a match is found here.
                                    ActiveSID = DepRunway.SIDs.Where(n => n.Name == strPlanSID).FirstOrDefault();
                                    if (ActiveSID is not null)
                                        listSTARSel.Add(ActiveSID.Name);
                                    // Takes the last ATCAirway whose SeqNr contains ".00" and uses
                                    // it as the fix that ends the SID. Here SeqNr is read without
                                    // a null check, so an ATCAirway with no SeqNr throws, and the
                                    // catch then skips everything left in this block, destination
                                    // included.
                                    XmlNode xmlSIDFirstFix = SIDEnrouteList.Cast<XmlNode>().Where(n => n.Attributes.GetNamedItem("SeqNr").Value.Contains(".00")).Select(n => n).LastOrDefault();
                                    if (xmlSIDFirstFix is object)
                                    {
                                        // The AtcId of that entry is compared with SegName of the
                                        // SID's enroute segments to find which transition the plan
                                        // flies.
                                        SIDFixName = xmlSIDFirstFix.Attributes.GetNamedItem("AtcId").Value;
                                        SIDSegment SIDEnrSeg = ActiveSID.EnrouteSegs.Where(n => n.SegName == SIDFixName).FirstOrDefault();
                                        if (SIDEnrSeg is object)
                                        {
                                            TransitionName = SIDEnrSeg.TransitionName;
                                            // Records the transition on the SID object itself, so
                                            // the transition choice stays with ActiveSID.
                                            ActiveSID.ActiveTransitionName = TransitionName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Destination handling runs even when the departure part found nothing. An
                // exception in the departure part still skips it, because both parts share one try
                // block.
                string DestinationID = xmlDoc.GetElementsByTagName("DestinationID")[0]?.InnerText;
                if (!string.IsNullOrEmpty(DestinationID))
                {
                    string ArrivalRwyName = "";
                    Runway DestinationRunway = null;
                    if (DestinationID.Length == 3)
                    {
                        DestinationID = "K" + DestinationID;
                    }

                    DestinationAirport = DataMgr.GetAirport(DestinationID);
                    // Uses the last waypoint that has an AtcId attribute as the arrival runway
                    // name. Nothing checks that this entry is a runway. DestinationAirport is not
                    // null-checked here or at 184 and 195, so an unknown destination throws into
                    // the catch block.
                    XmlNode xmlDestinationLastFix = waypoints.Cast<XmlNode>().Where(n => n.Attributes["AtcId"] is not null).LastOrDefault();
                    if (xmlDestinationLastFix is object)
                    {
                        ArrivalRwyName = xmlDestinationLastFix.Attributes["AtcId"]?.Value;
                        // GetRunway may return null for a name that is not a runway. That null
                        // sends the STAR search to the airport-wide list below, and it also turns
                        // off the approach search.
                        DestinationRunway = DestinationAirport.GetRunway(ArrivalRwyName);
                        // Called with the waypoint's name whether or not GetRunway recognised it
                        // as a runway.
                        DestinationAirport.SetIFRArrivalRunway(ArrivalRwyName);
                    }

                    // STARs tied to the arrival runway are preferred. Without a runway, any STAR
                    // the airport knows by that name is accepted.
                    if (DestinationRunway is not null)
                    {
                        strPlanSTAR = STARList.Where(n => DestinationRunway.STARs.Any(x => x.Name == n)).FirstOrDefault();
                    }
                    else
                    {
                        strPlanSTAR = STARList.Where(n => DestinationAirport.STARExists(n)).FirstOrDefault();
                    }

                    if (!string.IsNullOrEmpty(strPlanSTAR))
                    {
                        if (DestinationRunway is not null)
                        {
                            ActiveSTAR = DestinationRunway.STARs.Where(n => n.Name == strPlanSTAR).FirstOrDefault();
                        }
                        else
                        {
                            ActiveSTAR = DestinationAirport.STARs.Where(n => n.Name == strPlanSTAR).FirstOrDefault();
                        }
                    }

                    // ActiveSTAR is only assigned above when a name matched. Otherwise it keeps
                    // whatever it held before.
                    if (ActiveSTAR is not null)
                        listSTARSel.Add(ActiveSTAR.Name);
                    // Unlike the SID search, this takes the first ATCAirway whose SeqNr contains
                    // ".99". ActiveSTAR is used here without a null check, so a ".99" entry with
                    // no matched STAR throws into the catch before the approach is looked for.
                    XmlNode xmlSTARLastFix = SIDEnrouteList.Cast<XmlNode>().Where(n => n.Attributes.GetNamedItem("SeqNr").Value.Contains(".99")).Select(n => n).FirstOrDefault();
                    if (xmlSTARLastFix is object)
                    {
                        // This AtcId is compared with SegName of the STAR's enroute segments, the
                        // same way the SID transition is found.
                        string STARFixName = xmlSTARLastFix.Attributes.GetNamedItem("AtcId").Value;
                        STARSegment STAREnrSeg = ActiveSTAR.EnrouteSegs.Where(n => n.SegName == STARFixName).FirstOrDefault();
                        if (STAREnrSeg is object)
                        {
                            TransitionToName = STAREnrSeg.TransitionName;
                            ActiveSTAR.ActiveTransitionName = TransitionToName;
                        }
                    }

                    // Reset so that an approach name found on an earlier path is not reused when
                    // the runway conditions below fail.
                    ApproachName = "";
                    if (!string.IsNullOrEmpty(ArrivalRwyName) && DestinationRunway is not null)
                    {
                        // Approaches are only looked for when a runway name was read and
                        // GetRunway found that name.
                        ApproachName = STARList.Where(n => DestinationRunway.Approaches.Any(x => x.Name == n)).FirstOrDefault();
                    }

                    if (!string.IsNullOrEmpty(ApproachName))
                    {
                        // ActiveApproach is taken from the runway's own approach list.
                        // DestinationRunway is non-null here, because ApproachName can only be
                        // filled when it is.
                        ActiveApproach = DestinationRunway.Approaches.Where(n => n.Name == ApproachName).FirstOrDefault();
                        // Repeats the ".99" lookup. This time the AtcId is compared with the
                        // approach's transition names instead of the STAR's enroute segments.
                        xmlSTARLastFix = SIDEnrouteList.Cast<XmlNode>().Where(n => n.Attributes.GetNamedItem("SeqNr").Value.Contains(".99")).Select(n => n).FirstOrDefault();
                        if (xmlSTARLastFix is object)
                        {
                            string STARFixName = xmlSTARLastFix.Attributes.GetNamedItem("AtcId").Value;
                            ApproachTransition STAREnrSeg = ActiveApproach.Transitions.Where(n => n.Name == STARFixName).FirstOrDefault();
                            if (STAREnrSeg is object)
                            {
                                string activeTransitionName = STAREnrSeg.Name;
                                ActiveSTAR.ActiveTransitionName = TransitionToName;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error: P3DFltPlan:populate()  " + ex.ToString());
            }

            try
            {
                // Visits every ATCWaypoint in document order. Any exception leaves the loop
                // through the outer catch, and the waypoints not yet reached are never added.
                for (int WPnum = 0, loopTo = waypoints.Count - 1; WPnum <= loopTo; WPnum++)
                {
                    var currentWaypoint = waypoints[WPnum];
                    var FixACarrierCode = "";
                    if (currentWaypoint is object)
                    {
                        // Reads the region code from the waypoint's Waypoint/ICAO/ICAORegion
                        // child. When that child is missing, FixACarrierCode stays empty, and the
                        // country checks below then accept any country.
                        var nodeLookup = currentWaypoint["Waypoint"];
                        if (nodeLookup is object)
                        {
                            XmlNode nicao = nodeLookup?.SelectSingleNode("ICAO/ICAORegion");
                            if (nicao is object)
                            {
                                FixACarrierCode = nicao.InnerText;
                            }
                        }
                    }

                    // Null when the waypoint has no AtcId attribute. A null identifier that
                    // reaches the Length checks in the fix branch throws and ends the loop.
                    var FixWPTIdent = currentWaypoint.Attributes["AtcId"]?.Value;
                    Wpt fnAirwayAssignToWpt = null;
                    // When there are fewer ATCWaypointType elements than waypoints, the indexer
                    // gives null and the switch falls to the default case.
                    string FixWPTType = FixWPTName[WPnum]?.InnerText;
                    switch (FixWPTType ?? "")
                    {
                        case "Airport":
                            {
                                // Only airports between the first and last waypoint are added.
                                // These are added to Route directly and skip the via checks below,
                                // because fnAirwayAssignToWpt stays null.
                                if (WPnum > 0 && WPnum < waypoints.Count - 1)
                                {
                                    P2ADataLinq.DataModel.Airport wptAirport = DataMgr.GetAirport(FixWPTIdent);
                                    if (wptAirport is not null)
                                    {
                                        Route.Add(new Wpt(wptAirport));
                                    }
                                }

                                break;
                            }

                        case "VOR":
                            {
                                // The WorldPosition text is split on commas. The first field is
                                // latitude, the second is longitude, and the third is read as
                                // magnetic variation when a VOR has to be built. Text with fewer
                                // fields throws on the missing index and ends the loop.
                                var posSplit = STARFixCollection[WPnum]?.InnerText.Split(',');
                                if (posSplit is object)
                                {
                                    var fixLat = Geo.DegLatToDecimal(posSplit[0]);
                                    var fixLon = Geo.DegLonToDecimal(posSplit[1]);
                                    var fixPosition = new GeoPoint(fixLat, fixLon);
                                    // Asks navdata for the VOR with this identifier that is
                                    // nearest to the file's position.
                                    VOR vorFixFailSafe = DataMgr.GetNearestVOR(FixWPTIdent, fixPosition);
                                    if (vorFixFailSafe is not null)
                                    {
                                        // A match more than 10 distance units away, or one whose
                                        // country code differs from a non-empty region, is
                                        // replaced. For example, a same-named VOR 14 units away
                                        // becomes a new VOR at the file's position. The new VOR
                                        // keeps the matched frequency, type and magnetic
                                        // variation.
                                        if (fixPosition.DistanceTo(vorFixFailSafe.Position) > 10d || (string.IsNullOrEmpty(FixACarrierCode) == false && vorFixFailSafe.CountryCode != FixACarrierCode))
                                        {
                                            vorFixFailSafe = new VOR()
                                            {
                                                Identifier = FixWPTIdent,
                                                Name = FixWPTIdent,
                                                Frequency = vorFixFailSafe.Frequency,
                                                Type = vorFixFailSafe.Type,
                                                Position = fixPosition,
                                                CountryCode = FixACarrierCode,
                                                MagVar = vorFixFailSafe.MagVar
                                            };
                                        }
                                    }

                                    // When navdata has no VOR of this name at all, one is built
                                    // with frequency 0, type VOR_Low, and magnetic variation from
                                    // the third field. Conversion.Val reads the leading number of
                                    // the text and gives 0 when there is none.
                                    if (vorFixFailSafe is null)
                                    {
                                        double fixMagVar = Conversion.Val(posSplit[2]);
                                        vorFixFailSafe = new VOR()
                                        {
                                            Identifier = FixWPTIdent,
                                            Name = FixWPTIdent,
                                            Frequency = 0d,
                                            Type = P2AEnums.VORType.VOR_Low,
                                            Position = fixPosition,
                                            CountryCode = FixACarrierCode,
                                            MagVar = (float)fixMagVar
                                        };
                                    }

                                    fnAirwayAssignToWpt = new Wpt(vorFixFailSafe);
                                }
                                else
                                {
                                    // Reached only when no WorldPosition exists at this index. The
                                    // VOR is then looked up by identifier and region alone, and
                                    // the waypoint is dropped if none is found.
                                    var vor = DataMgr.GetVOR(FixWPTIdent, FixACarrierCode);
                                    if (vor is object)
                                    {
                                        fnAirwayAssignToWpt = new Wpt(vor);
                                    }
                                }

                                var WPtAtcVia = currentWaypoint["ATCAirway"];
                                // Legs that belong to the chosen SID or STAR are not marked as
                                // airway legs. The ViaType set here lasts, while viaName is set
                                // again from the same element in the common block below.
                                if (fnAirwayAssignToWpt is object && WPtAtcVia is object && listSTARSel.Contains(WPtAtcVia.InnerText) == false)
                                {
                                    Airway aet = DataMgr.GetAirway(WPtAtcVia.InnerText, fnAirwayAssignToWpt.Fix.Identifier);
                                    fnAirwayAssignToWpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                    fnAirwayAssignToWpt.viaName = WPtAtcVia.InnerText;
                                }

                                break;
                            }

                        case "NDB":
                            {
                                var posSplit = STARFixCollection[WPnum]?.InnerText.Split(',');
                                if (posSplit is object)
                                {
                                    var fixLat = Geo.DegLatToDecimal(posSplit[0]);
                                    var fixLon = Geo.DegLonToDecimal(posSplit[1]);
                                    var fixPosition = new GeoPoint(fixLat, fixLon);
                                    // Works like the VOR case, but the built NDB carries no type.
                                    NDB ndbFixFailSafe = DataMgr.GetNearestNDB(FixWPTIdent, fixPosition);
                                    if (ndbFixFailSafe is not null)
                                    {
                                        if (fixPosition.DistanceTo(ndbFixFailSafe.Position) > 10d || (string.IsNullOrEmpty(FixACarrierCode) == false && ndbFixFailSafe.CountryCode != FixACarrierCode))
                                        {
                                            ndbFixFailSafe = new NDB()
                                            {
                                                Identifier = FixWPTIdent,
                                                Name = FixWPTIdent,
                                                Frequency = ndbFixFailSafe.Frequency,
                                                Position = fixPosition,
                                                CountryCode = FixACarrierCode,
                                                MagVar = ndbFixFailSafe.MagVar
                                            };
                                        }
                                    }

                                    if (ndbFixFailSafe is null)
                                    {
                                        double fixMagVar = Conversion.Val(posSplit[2]);
                                        ndbFixFailSafe = new NDB()
                                        {
                                            Identifier = FixWPTIdent,
                                            Name = FixWPTIdent,
                                            Frequency = 0d,
                                            Position = fixPosition,
                                            CountryCode = FixACarrierCode,
                                            MagVar = (float)fixMagVar
                                        };
                                    }

                                    fnAirwayAssignToWpt = new Wpt(ndbFixFailSafe);
                                }
                                else
                                {
                                    // Without a position, the NDB is found by identifier and
                                    // region, and the waypoint is dropped if none matches.
                                    var ndbFix = DataMgr.GetNDB(FixWPTIdent, FixACarrierCode);
                                    if (ndbFix is object)
                                    {
                                        fnAirwayAssignToWpt = new Wpt(ndbFix);
                                    }
                                }

                                var WPtAtcVia = currentWaypoint["ATCAirway"];
                                // Same rule as for VORs: a leg that is part of the selected SID or
                                // STAR keeps its default via type.
                                if (fnAirwayAssignToWpt is object && WPtAtcVia is object && listSTARSel.Contains(WPtAtcVia.InnerText) == false)
                                {
                                    fnAirwayAssignToWpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                    Airway aet = DataMgr.GetAirway(WPtAtcVia.InnerText, fnAirwayAssignToWpt.Fix.Identifier);
                                    fnAirwayAssignToWpt.viaName = WPtAtcVia.InnerText;
                                }

                                break;
                            }

                        case "User":
                        case "USR":
                            {
                                var posSplit = STARFixCollection[WPnum]?.InnerText.Split(',');
                                if (posSplit is null)
                                {
                                    break;
                                }

                                var fixLat = Geo.DegLatToDecimal(posSplit[0]);
                                var fixLon = Geo.DegLonToDecimal(posSplit[1]);
                                var fixPosition = new GeoPoint(fixLat, fixLon);
                                // User waypoints are never looked up in navdata. They are built
                                // straight from the file's position, with magnetic variation 0 and
                                // type UserDefined.
                                var fix = new NavFix() { Identifier = FixWPTIdent, Position = fixPosition, CountryCode = FixACarrierCode, Type = P2AEnums.NavFixType.UserDefined, MagVar = 0d };
                                fnAirwayAssignToWpt = new Wpt(fix);
                                break;
                            }

                        case "Intersection":
                        case "Waypoint":
                        case "Terminal_Waypoint":
                            {
                                var posSplit = STARFixCollection[WPnum]?.InnerText.Split(',');
                                if (posSplit is object)
                                {
                                    var fixLat = Geo.DegLatToDecimal(posSplit[0]);
                                    var fixLon = Geo.DegLonToDecimal(posSplit[1]);
                                    var fixPosition = new GeoPoint(fixLat, fixLon);
                                    // A seven-character identifier is replaced by GetLatLonIdent
                                    // of the whole degrees. The int cast truncates toward zero, so
                                    // 47.8 and -122.3 give 47 and -122.
                                    if (FixWPTIdent.Length == 7)
                                    {
                                        FixWPTIdent = GetLatLonIdent((int)fixLat, (int)fixLon);
                                    }
                                    else if (FixWPTIdent.Length == 5)
                                    {
                                        // Might be a lat / lon waypoint
                                        if (Information.IsNumeric(Strings.Replace(Strings.Replace(Strings.Replace(Strings.Replace(FixWPTIdent, ".", ""), "-", ""), "N", ""), "E", "")))
                                        {
                                            // Reached when the five-character identifier is
                                            // numeric after removing '.', '-', 'N' and 'E'. For
                                            // example, "4712N" becomes "4712", which passes the
                                            // numeric test.
                                            FixWPTIdent = GetLatLonIdent((int)fixLat, (int)fixLon);
                                        }
                                    }

                                    // Looks up the named fix of this identifier nearest to the
                                    // file's position.
                                    NavFix fix = DataMgr.GetNearestNavFix(FixWPTIdent, fixPosition);

                                    // When no fix is found, or its country differs from a
                                    // non-empty region, a fix is built at the file's position. Its
                                    // identifier gets an "F" suffix, so "ABCDE" becomes "ABCDEF",
                                    // and its type comes from the waypoint type.
                                    if (fix is null || (string.IsNullOrEmpty(FixACarrierCode) == false && (fix.CountryCode ?? "") != (FixACarrierCode ?? "")))
                                    {
                                        var fixMagVar = Conversion.Val(posSplit[2]);
                                        fix = new NavFix() { Identifier = FixWPTIdent + "F", Position = fixPosition, CountryCode = FixACarrierCode, MagVar = (float)fixMagVar };
                                        switch (FixWPTName[WPnum]?.InnerText ?? "")
                                        {
                                            case "Intersection":
                                                {
                                                    fix.Type = P2AEnums.NavFixType.Named;
                                                    break;
                                                }

                                            case "Waypoint":
                                                {
                                                    fix.Type = P2AEnums.NavFixType.Waypoint;
                                                    break;
                                                }

                                            case "Terminal_Waypoint":
                                                {
                                                    fix.Type = P2AEnums.NavFixType.Terminal_Waypoint;
                                                    break;
                                                }
                                        }
                                    }

                                    fnAirwayAssignToWpt = new Wpt(fix);
                                }
                                else
                                {
                                    // Without a position, the fix is found by identifier and
                                    // region only.
                                    var fix = DataMgr.GetNavFix(FixWPTIdent, FixACarrierCode);
                                    if (fix is object)
                                    {
                                        fnAirwayAssignToWpt = new Wpt(fix);
                                    }
                                }

                                var WPtAtcVia = currentWaypoint["ATCAirway"];
                                if (fnAirwayAssignToWpt is object && WPtAtcVia is object && listSTARSel.Contains(WPtAtcVia.InnerText) == false)
                                {
                                    fnAirwayAssignToWpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                    DataMgr.GetAirway(WPtAtcVia.InnerText, fnAirwayAssignToWpt.Fix.Identifier);
                                    fnAirwayAssignToWpt.viaName = WPtAtcVia.InnerText;
                                }

                                break;
                            }

                        // Any other waypoint type leaves fnAirwayAssignToWpt null, so the waypoint
                        // is not added.
                        default:
                            {
                                string asdf = FixWPTName[WPnum]?.InnerText;
                                break;
                            }
                    }

                    // Common checks applied to every VOR, NDB, user or fix waypoint built above,
                    // before it is added to the route.
                    if (fnAirwayAssignToWpt is object)
                    {
                        var WPtAtcVia = currentWaypoint["ATCAirway"];
                        if (WPtAtcVia is object)
                        {
                            var clean_via = WPtAtcVia.InnerText;
                            // viaName is overwritten with the element's text, even when that text
                            // is empty.
                            fnAirwayAssignToWpt.viaName = clean_via;
                            if (string.IsNullOrEmpty(clean_via) == false)
                            {
                                // A via name that is not an airway through this fix is checked
                                // further. If it is a SID or STAR at the airports, or an approach
                                // at the destination, the waypoint is dropped. A missing airport
                                // is not checked against.
                                if (DataMgr.GetAirway(WPtAtcVia.InnerText, fnAirwayAssignToWpt.Fix.Identifier) is null)
                                {
                                    if (DepartureAirport?.SIDExists(clean_via) == true)
                                        fnAirwayAssignToWpt = null;
                                    if (DestinationAirport?.STARExists(clean_via) == true)
                                        fnAirwayAssignToWpt = null;
                                    if (DestinationAirport?.GetApproach(clean_via, "") is not null)
                                        fnAirwayAssignToWpt = null;
                                    if (fnAirwayAssignToWpt is object)
                                    {
                                        // When the route is still empty, a waypoint whose via is
                                        // not an airway through its fix is dropped. A waypoint 250
                                        // or more units from the last route point is dropped too.
                                        // This includes distance to an airport added directly to
                                        // the route.
                                        if (Route.Count() > 0)
                                        {
                                            if (Route.Last().Position.DistanceTo(fnAirwayAssignToWpt.Position) >= 250d)
                                            {
                                                fnAirwayAssignToWpt = null;
                                            }
                                            else if (DataMgr.GetAirway(WPtAtcVia.InnerText) is not null || listSTARSel.Contains(WPtAtcVia.InnerText))
                                            {
                                            }
                                            else
                                            {
                                                // The via is neither a known airway nor the selected
                                                // SID or STAR, so the waypoint is kept with an "F"
                                                // added to its identifier.
                                                fnAirwayAssignToWpt.Identifier += "F";
                                            }
                                        }
                                        else
                                        {
                                            fnAirwayAssignToWpt = null;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (fnAirwayAssignToWpt is object)
                    {
                        // Waypoints flown as part of the chosen SID or STAR are left out. The
                        // procedure is kept as ActiveSID or ActiveSTAR instead.
                        if (listSTARSel.Contains(fnAirwayAssignToWpt.viaName) == false)
                        {
                            Route.Add(fnAirwayAssignToWpt);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Error("Error: P3DFltPlan:populate()  " + ex.ToString());
            }

            // Counts every VOR and NDB in Route, including waypoints that were there before this
            // call. The message box only informs the user and changes nothing.
            if (Route.Wpts.FindAll(n => n.Type == P2AEnums.WptType.VOR || n.Type == P2AEnums.WptType.NDB).Count() > 0)
            {
                MsgBoxResult CheckFPDetails = Interaction.MsgBox("The route contains NAVAIDs that have been used by normal routing. Check the flightplan to ensure the correct SID/STAR/Airway is being referenced. P2A will load this file by referencing local navdata before SimBrief and FlightAware.", MsgBoxStyle.OkOnly, "Check Flight Plan Route");
            }
        }
    }
}
