/*
 * Reads an XML file of Artcc entries into new airspace, boundary point, controller and link
 * records, deletes the earlier rows of those kinds from the SQLite base database and inserts the
 * new ones, and answers position-based controller and airspace queries. The import builds all four
 * lists in memory before the database is touched. Airspaces and boundary points are numbered from
 * 1 on each run, while controller ids continue after the highest id in the in-memory
 * ATCControllers list. The queries combine ATCControllers, CenterControllers and the
 * ARTCCAirspaces cache, which is filled from the database on first read. LoadCommFreqList fills
 * CTAFCOMFreq with a sorted list of frequencies.
 */
using GMap.NET;
using HtmlAgilityPack;
using Microsoft.VisualBasic;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using P2ADataLinq;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        /// <summary>
        /// A missing file does nothing at all, and any parse or database failure is logged and
        /// swallowed, so callers get no signal either way.
        /// </summary>
        public static void ImportARTCCControllers(String bglFilePath)
        {
            if (File.Exists(bglFilePath))
            {
                try
                {
                    var newAirspaces = new List<Airspace>();
                    var newBoundaryPoints = new List<BoundaryPoint>();
                    var newAirspaceControllers = new List<AirspaceATCController>();
                    int curATCId = 0; //Next ControllerId to add (convenience)
                    int curBndryPntId = 0;// Next BoundaryPointId to Add (convenience)
                    int curAirspaceId = 0;// Next AirspaceId to Add (convenience)

                    // Controllers whose UserModified is null are dropped from the in-memory list
                    // first, so their ids do not count when the next id is picked below; those
                    // marked true or false stay.
                    ATCControllers.RemoveAll(x => x.UserModified == null);
                    var customAPs = ATCControllers.Where(x => x.UserModified == true).ToList();
                    // New controller ids continue after the highest remaining id: if that is 250,
                    // the first Center read gets 251 and the next 252.
                    ATCController lastCtlr = ATCControllers.OrderBy(x => x.Id).ToList().LastOrDefault();
                    if (lastCtlr != null)
                        curATCId = (int)lastCtlr.Id;

                    //Controllers not found in the internal DB that we're going to try to add
                    List<ATCController> addControllers = new List<ATCController>();

                    XmlDocument bglDoc = new XmlDocument();
                    bglDoc.Load(bglFilePath);
                    if (bglDoc != null)
                    {
                        //Get controller elements
                        var msgXML = bglDoc.GetElementsByTagName("ArtccList")[0];
                        // Only direct Artcc children of the first ArtccList element are read;
                        // other sibling elements are ignored.
                        var msgList = msgXML.ChildNodes.Cast<XmlNode>().Where(x => x.Name == "Artcc").ToList();
                        int i = 0;
                        foreach (var ctlr in msgList)
                        {

                            // Airspace ids restart at 1 on each import; the type 13 airspaces they
                            // replace are deleted before the insert below.
                            curAirspaceId += 1;
                            var newAirspace = new Airspace()
                            {
                                Id = curAirspaceId,
                                Type = 13,
                                Name = ctlr.Attributes["ICAO"].Value
                            };
                            newAirspaces.Add(newAirspace);
                            List<BoundaryPoint> airspaceBndryPnts = new List<BoundaryPoint>();
                            foreach (XmlNode node in ctlr.ChildNodes)
                            {
                                // Child elements other than Pilot, Center and Bndry fall through
                                // the switch untouched. An Artcc may hold several Bndry points,
                                // and each one is tied to the current airspace through
                                // curAirspaceId.
                                switch (node.Name ?? "")
                                {
                                    case "Pilot":

                                        var lat = node.Attributes["Lat"].Value;
                                        var lon = node.Attributes["Long"].Value;
                                        // Coordinates that are plain numbers are read with Val,
                                        // and any other text goes through the Geo degree
                                        // converters. Both values pass through single precision
                                        // before GeoPoint gets them.
                                        if (Microsoft.VisualBasic.Information.IsNumeric(lat))
                                        {
                                            newAirspace.CenterPoint = new GeoPoint(System.Convert.ToSingle(Microsoft.VisualBasic.Conversion.Val(lat)), System.Convert.ToDouble(System.Convert.ToSingle(Microsoft.VisualBasic.Conversion.Val(lon))));
                                        }
                                        else
                                        {
                                            newAirspace.CenterPoint = new GeoPoint(System.Convert.ToSingle(Geo.DegLatToDec(lat)), System.Convert.ToDouble(System.Convert.ToSingle(Geo.DegLonToDec(lon))));
                                        }
                                        break;
                                    // Center attributes are read by position, not by name: the
                                    // first is the frequency and the third the name, so reordering
                                    // attributes in the XML changes what is stored.
                                    case "Center":
                                        curATCId += 1;
                                        var attributes = node.Attributes;
                                        var newATC = new ATCController()
                                        {
                                            Id = curATCId,
                                            Frequency = System.Convert.ToSingle(Microsoft.VisualBasic.Conversion.Val(attributes.Item(0).Value)),
                                            _Type = ATCCtlrType.Center,
                                            Name = attributes.Item(2).Value,
                                            UserModified = false
                                        };
                                        // Each Center gets a link row to the airspace being read,
                                        // and that link may be repointed once the whole Artcc has
                                        // been read.
                                        addControllers.Add(newATC);

                                        //AirspaceATCController
                                        var newAirspaceCtlr = new AirspaceATCController()
                                        {
                                            AirspaceId = curAirspaceId,
                                            ATCControllerId = newATC.Id
                                        };
                                        newAirspaceControllers.Add(newAirspaceCtlr);
                                        break;
                                    case "Bndry":
                                        //Boundarys
                                        var latitude = node.Attributes["Lat"].Value;
                                        var longitude = node.Attributes["Long"].Value;
                                        double dLat, dLon;
                                        if (Microsoft.VisualBasic.Information.IsNumeric(latitude))
                                        {
                                            dLat = Microsoft.VisualBasic.Conversion.Val(latitude);
                                            dLon = Microsoft.VisualBasic.Conversion.Val(longitude);
                                        }
                                        else
                                        {
                                            dLat = Geo.DegLatToDec(latitude);
                                            dLon = Geo.DegLonToDec(longitude);
                                        }
                                        curBndryPntId += 1;
                                        // Boundary points are numbered across the whole file, not
                                        // per airspace, starting at 1.
                                        var newBp = new BoundaryPoint() { Id = curBndryPntId, PositionLatitude = System.Convert.ToSingle(dLat), PositionLongitude = System.Convert.ToSingle(dLon), AirspaceId = curAirspaceId };
                                        newBoundaryPoints.Add(newBp);
                                        airspaceBndryPnts.Add(newBp);
                                        break;
                                };
                            }
                            i += 1;
                            // addControllers holds every Center from every Artcc so far. Last() is
                            // this Artcc's Center only while the last link row points at this
                            // airspace; an Artcc with no Center leaves the earlier ones as they are.
                            if (addControllers.Count > 0 && newAirspaceControllers.Last().AirspaceId == curAirspaceId)
                            {
                                // Only the last Center of this Artcc is given the airspace
                                // CenterPoint as its Position; earlier Centers in the same Artcc
                                // are not given one here. The Pilot element sets that point
                                // wherever it sits among the children, because this step runs
                                // after all of them.
                                var pos = newAirspace.CenterPoint;
                                addControllers.Last().Position = pos;
                                
                                // An earlier airspace whose centre holds the position receives the
                                // controller link, and the current airspace (a repeat of it) is
                                // dropped from the insert list.
                                var defAirspaces = newAirspaces.Where(x => x != newAirspace && x.CenterPoint.Contains(pos)).ToList();
                                // defAirspaces[0] is the earliest matching airspace in file order,
                                // since newAirspaces keeps insertion order.
                                if (defAirspaces.Count > 0)
                                {
                                    newAirspaceControllers.Last().AirspaceId = defAirspaces[0].Id;
                                    newAirspaces.Remove(newAirspace);
                                   
                                }
                                else
                                {
                                    newAirspace.CenterPoint = pos;
                                }
                            }
                        }
                        try
                        {
                            using (SQLiteConnection sLiteconn = CreateDBConnection(true))
                            {
                                if (sLiteconn.State != System.Data.ConnectionState.Open)
                                    sLiteconn.Open();
                                // Link rows go first because their subquery needs the controller
                                // rows still present. After that, all boundary points and every
                                // type 13 airspace are cleared, while user-modified controllers
                                // and their links remain.
                                Utils.LiteDBUtils.Execute(sLiteconn, @"DELETE FROM AirspaceATCController WHERE ATCController_Id IN (SELECT Id FROM ATCController WHERE Type=10 AND UserModified=0)");
                                int recsInserted = Utils.LiteDBUtils.Execute(sLiteconn, @"DELETE FROM ATCController WHERE Type=10 AND UserModified=0");
                                Utils.LiteDBUtils.Execute(sLiteconn, @"DELETE FROM BoundaryPoint");
                                recsInserted = Utils.LiteDBUtils.Execute(sLiteconn, @"DELETE FROM Airspace where AirspaceTypeId=13");
                                sLiteconn.Close();
                                sLiteconn.Dispose();
                            }

                            // Controllers and airspaces are written before the link rows that
                            // refer to them. These writes go through P2ABaseDBConnString, not the
                            // connection used for the deletes.
                            Utils.LiteDBUtils.AddRecordsToLiteDB<ATCController>(P2ABaseDBConnString, "ATCController", addControllers);
                            Utils.LiteDBUtils.AddRecordsToLiteDB<Airspace>(P2ABaseDBConnString, "Airspace", newAirspaces);
                            Utils.LiteDBUtils.AddRecordsToLiteDB<BoundaryPoint>(P2ABaseDBConnString, "BoundaryPoint", newBoundaryPoints);
                            Utils.LiteDBUtils.AddRecordsToLiteDB<AirspaceATCController>(P2ABaseDBConnString, "AirspaceATCController", newAirspaceControllers);
                        }
                        catch (Exception ex)
                        {
                            // An insert failure is only logged at info level; the deletes above
                            // have already run by then and are not undone.
                            Log.Info("Error inserting records: " + ex.ToString());
                        }
                    }
                    else
                    {
                        var msgStyle = MsgBoxStyle.MsgBoxSetForeground | (MsgBoxStyle)0x40000;
                        Log.Info("No Controllers where loaded", msgStyle, "Airspace");
                        Microsoft.VisualBasic.Interaction.MsgBox("No Controllers where loaded", msgStyle, "Airspace");
                    }

                }
                catch (Exception ex)
                {
                    Log.Error("Error loading controllers: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Returns null when no controller of the type covers Pos. For non-Center types, the
        /// controller whose CenterPoint is closest wins among those whose Coverage contains Pos;
        /// Center lookups go to GetARTCCController instead.
        /// </summary>
        public static ATCController GetNearestController(ATCCtlrType type, GeoPoint Pos)
        {
            ATCController ctlr;
            if (type != ATCCtlrType.Center)
                ctlr = ATCControllers.Where(x => x.Type == type).ToList().Where(x => x.Coverage.Contains(Pos)).ToList().OrderBy(x => x.CenterPoint.Distance(Pos)).FirstOrDefault();
            else
                ctlr = GetARTCCController(Pos);
            return ctlr;
        }
        /// <summary>
        /// Returns every controller in range of the Lat/Lon position within range.
        /// </summary>
        /// <param name="Position"> The GeoPosition of the Controller</param>
        /// <param name="Range">Max Miles from the Lat/Lon position</param>
        /// <returns></returns>
        public static List<ATCController> GetAllControllersInRange(GeoPoint Position, int Range)
        {
            // ARTCC controllers are bounded by AppSettings.MaxATCFreqDistance, not Range; Range
            // only limits the nearby controllers appended after them.
            var controllers = GetARTCCControllersInRange(Position, AppSettings.MaxATCFreqDistance).ToList();
            List<ATCController> nearbyCtlrs = GetNearbyControllers(Position, Range);
            // Nearby controllers without a frequency are left out of the result.
            int numRemoved = nearbyCtlrs.RemoveAll(x => x.Frequency == null);
            controllers.AddRange(nearbyCtlrs);
            return controllers;
        }
        /// <summary>
        /// Result order is the ARTCC controller for Position first, then up to MaxARTCCCtlrs
        /// in-range ARTCC controllers, then nearby controllers that have a frequency.
        /// </summary>
        public static List<ATCController> GetControllersInRange(GeoPoint Position, int Range, int MaxARTCCCtlrs = 3)
        {
            if (Position == null || Position.IsEmpty)
                return new List<ATCController>();

            // With the default of 3, the list can reach 4 ARTCC entries when the covering one is
            // not among the first three and is inserted at the front.
            var controllers = GetARTCCControllersInRange(Position, AppSettings.MaxATCFreqDistance).Take(MaxARTCCCtlrs).ToList();
            var artcc = GetARTCCController(Position);
            if (!controllers.Contains(artcc))
                controllers.Insert(0, artcc);

            // When the covering controller is already in the list but not first, Remove takes it
            // out of its place and it goes back at index 0, so [A, B, artcc] becomes [artcc, A,
            // B].
            if (!controllers.First().Matches(artcc, false))
            {
                controllers.Remove(artcc);
                controllers.Insert(0, artcc);
            }
            List<ATCController> nearbyCtlrs = GetNearbyControllers(Position, Range);
            int numRemoved = nearbyCtlrs.RemoveAll(x => x.Frequency == null);
            controllers.AddRange(nearbyCtlrs);

            return controllers;
        }
        public static List<ATCController> GetControllersAlongPath(GeoPoint Pos1, GeoPoint Pos2, double DistanceOffCenterline)
        {
            var allControllers = ATCControllers.ToList();
            var decCtlrsAlongPath = allControllers.Where(x => x.IsAlongPath(Pos1, Pos2, DistanceOffCenterline)).ToList();
            // Center controllers covering the destination are appended without a duplicate check,
            // so one already found along the path appears twice.
            var destCtlr = CenterControllers.Where(x => x.Coverage.Contains(Pos2));
            decCtlrsAlongPath.AddRange(destCtlr);
            return decCtlrsAlongPath;
        }
        /// <summary>
        /// The ref list itself is never reassigned; only the Controllers collections of its
        /// airspaces change.
        /// </summary>
        public static void LoadAirspaceCtlrs(ref List<Airspace> Airspaces)
        {
            if (Airspaces == null)
                return;
            using (P2ADataDB db = new P2ADataDB(P2ABaseDBConnString))
            {
                foreach (var airspace in Airspaces)
                {
                    // Airspaces that already have controllers are skipped. For the others only the
                    // first linked controller id is used, so an airspace with several link rows
                    // gets one controller.
                    if (airspace.Controllers.Count == 0)
                    {
                        var asCtlrs = db.AirspaceATCControllers.Where(x => x.AirspaceId == airspace.Id).Select(x => x.ATCControllerId);
                        var curCtlrId = asCtlrs.FirstOrDefault();
                        var curAsCtlr = db.ATCControllers.Where(x => x.Id == curCtlrId).FirstOrDefault();
                        airspace.Controllers.Add(curAsCtlr);
                    }
                }
                db.Close();
                db.Dispose();
            }
        }
        /// <summary>
        /// Once filled, the cache is returned as is on every later read, and an import does not
        /// refresh it here.
        /// </summary>
        public static List<Airspace> ARTCCAirspaces
        {
            get
            {
                if (_ARTCCAirspaces == null)
                {
                    using (P2ADataDB db = new P2ADataDB(P2ABaseDBConnString))
                    {
                        var lightAirspaces = db.Airspaces.Select(x => x).ToList();
                        lightAirspaces.ForEach(x => { x.IsFromBaseDB = true; x.Controllers.Clear(); });   // their points are in the base database too
                        // Controllers were cleared just above, so every airspace starts with none
                        // before its controllers are loaded in parallel. Controllers are loaded
                        // for all airspaces, though only type 13 ones are kept below.
                        Parallel.ForEach(lightAirspaces, x => LoadAirspaceCtlrs(ref x));
                        _ARTCCAirspaces = lightAirspaces.Where(x => x.Type == 13).ToList();   // the type ImportARTCCControllers gives them
                        db.Close();
                        db.Dispose();
                    }
                }
                return _ARTCCAirspaces;
            }
            
        }

        public static List<Airspace> GetARTCCAirspacesInRange(GeoPoint Pos,int Range)
        {
            var lightAirspaces = ARTCCAirspaces;
            // Airspaces without a controllers list or a center point are left out. The distance
            // test is strict, so one exactly Range away is excluded; units are those of
            // GeoPoint.Distance.
            return lightAirspaces.Where(x => x.Controllers != null && x.CenterPoint != null && x.CenterPoint.Distance(Pos) < Range).ToList();
           
        }
        /// <summary>
        /// Fills CTAFCOMFreq and assumes it starts empty, because the RemoveRange index below
        /// counts from the first value generated here.
        /// </summary>
        private static void LoadCommFreqList()
        {
            // Steps of 0.025 from 118 accumulate in a float, so each value is rounded to 3
            // decimals to undo drift. With exact steps this yields 760 values, 118.000 to 136.975.
            for (float i = 118f; i <= 136.975f; i += 0.025f)
            {
                CTAFCOMFreq.Add((float)Math.Round((double)i, 3));
            }
            List<float> WorkingFreqList = new List<float>();
            // With exact steps, index 137 is 118 + 137 × 0.025 = 121.425, so the seven values
            // 121.425 through 121.575 are removed.
            CTAFCOMFreq.RemoveRange(137, 7);
            WorkingFreqList.AddRange(CTAFCOMFreq);

            foreach (var f in CTAFCOMFreq)
            {
                // Values whose text runs past six characters, such as 118.025 or 118.075, are cut
                // to 118.02 and 118.07, while shorter ones like 118.05 are kept. Edits go to
                // WorkingFreqList so that CTAFCOMFreq is not modified while the loop iterates over
                // it.
                if (f.ToString().Length > 6)
                {
                    float newFreq;
                    if (float.TryParse(f.ToString().Substring(0, 6), out newFreq))
                    {
                        WorkingFreqList.Remove(f);
                        WorkingFreqList.Add(newFreq);
                    }
                }
            }

            // Removals push the truncated values to the end of the working list, so the sort
            // restores ascending order.
            CTAFCOMFreq.Clear();
            CTAFCOMFreq.AddRange(WorkingFreqList);
            CTAFCOMFreq.Sort();
        }
    }
}
