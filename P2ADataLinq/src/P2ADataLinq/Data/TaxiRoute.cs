/*
 * Holds a planned taxi route at one airport as an ordered list of taxi paths and works out the
 * runway hold points the route meets. Assigning Paths does this work: the setter resets
 * CurrentPathIndex, keeps only the paths that carry hold-short markers or touch runway paths, and
 * walks them in order. For each runway entry or crossing it adds a TaxiHoldPoint, using the
 * airport's runway data and the position of DataMgr.userAcft at the moment of assignment.
 * RestoreFromXMLString appends paths through the Paths getter, so it leaves HoldPoints as they
 * were. ToXMLString serializes the route object itself to an XML string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace P2ADataLinq.Data
{
    public class TaxiRoute
    {
        /// <summary>
        /// A path containing any of these point types goes through the hold-short branch of the
        /// Paths setter rather than the plain-runway branch.
        /// </summary>
        private static readonly TaxiPointType[] _holdShortTypes = { TaxiPointType.Hold_Short, TaxiPointType.Hold_Short_No_Draw, TaxiPointType.ILS_Hold_Short, TaxiPointType.ILS_Hold_Short_No_Draw };

        /// <summary>
        /// Set back to 0 by the Paths setter whenever a non-empty list is assigned; nothing else in
        /// this class moves it.
        /// </summary>
        private int _currentPathIndex;

        public int CurrentPathIndex
        {
            get => _currentPathIndex;
            set => _currentPathIndex = value;
        }

        /// <summary>
        /// The Paths setter looks up runways and runway taxi paths through this airport, so hold
        /// points can only be worked out for a route built with this constructor.
        /// </summary>
        public TaxiRoute(Airport Apt)
        {
            _airport = Apt;
        }

        /// <summary>
        /// Leaves the airport unset. XmlSerializer, which ToXMLString uses, needs a parameterless
        /// constructor on the type it serializes.
        /// </summary>
        public TaxiRoute()
        {
        }

        private Airport _airport;

        public Airport airport => _airport;

        private string _toLocationType;

        public string ToLocationType
        {
            get => _toLocationType;
            set => _toLocationType = value;
        }

        private object _toLocationObj;

        public object ToLocationObj
        {
            get => _toLocationObj;
            set => _toLocationObj = value;
        }

        /// <summary>
        /// Serializes the whole route with XmlSerializer into an in-memory UTF-8 stream and decodes
        /// the bytes back into a string. Any exception gives an empty string instead of
        /// propagating.
        /// </summary>
        public string ToXMLString()
        {
            try
            {
                var memoryStream = new MemoryStream();
                var xmlSerializer = new XmlSerializer(GetType());
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlSerializer.Serialize(xmlTextWriter, this);
                var utf8Encoding = new UTF8Encoding();
                // BaseStream is the same MemoryStream created above. GetBuffer returns its whole
                // internal array, which can be longer than the data written, so Length bounds the
                // decode.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                return utf8Encoding.GetString(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Deserializes a list of SerializableTaxiPath elements and appends a TaxiPath for each one
        /// through the Paths getter, so existing paths stay. Any failure, including an empty string
        /// failing at msg[0], ends in the catch and keeps whatever was already appended.
        /// </summary>
        public void RestoreFromXMLString(string msg)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(List<SerializableTaxiPath>));
                // A leading byte order mark character is dropped before parsing.
                if (Conversions.ToString(msg[0]) == "\ufeff")
                {
                    msg = msg.Substring(1);
                }

                msg = Helper.ScrubXMLString(msg);
                var input = new StringReader(msg);
                var xmlReaderSettings = new XmlReaderSettings();
                // Character checking is off, so characters outside the XML range that remain after
                // scrubbing do not stop the reader.
                xmlReaderSettings.CheckCharacters = false;
                var xml = XmlReader.Create(input, xmlReaderSettings);
                object deserialized = xmlSerializer.Deserialize(xml);
                input.Close();
                using (var enumerator = ((IEnumerable<SerializableTaxiPath>)deserialized).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var item = new TaxiPath(enumerator.Current);
                        Paths.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        private List<TaxiPath> _Paths = new List<TaxiPath>();

        /// <summary>
        /// Paths that produced a hold point during the last non-empty Paths assignment. It grows
        /// with every hold point added, and while it is empty the setter runs its already-passed
        /// check for markers near the aircraft.
        /// </summary>
        private List<TaxiPath> _LS_Runways = new List<TaxiPath>();

        public List<TaxiPath> Paths
        {
            get => _Paths;
            // Assigning a list rebuilds hold points by clearing the current HoldPoints list object
            // in place, so any caller holding that list sees the change. A null or empty list
            // leaves HoldPoints empty and CurrentPathIndex as it was.
            set
            {
                _Paths = value;
                HoldPoints.Clear();
                if (_Paths is object)
                {
                    if (_Paths.Count > 0)
                    {
                        CurrentPathIndex = 0;
                        // Only paths that carry a hold-short point or touch a runway path are
                        // scanned, in route order, so indexes into holdOrRunwayPaths below are positions in this
                        // filtered list and not in Paths.
                        var holdOrRunwayPaths = _Paths.Where(a => a.TaxiPoints.Any(ap1 => _holdShortTypes.Contains(ap1.PtType)) || a.TaxiPoints.Any(ap1 => ap1.TaxiPaths.Any(p => p.PathType == TaxiPathType.Runway))).ToList();
                        _LS_Runways.Clear();
                        // firstTP is where the route meets a runway or a hold-short marker. lastTP
                        // is the far point used to check that the route goes on along the runway.
                        // prevTP remembers the last point taken, so the same point is not taken
                        // twice in a row.
                        TaxiPoint firstTP = null;
                        TaxiPoint lastTP = null;
                        TaxiPoint prevTP = null;
                        foreach (var TP in holdOrRunwayPaths)
                        {
                            // A runway path with no hold-short marker means the route runs on the
                            // runway itself. The hold point is its point nearest the aircraft for
                            // the first hold point, or nearest the previous hold point after that.
                            // The farthest point is where the route leaves.
                            if (TP.PathType == TaxiPathType.Runway && !TP.TaxiPoints.Any(ap1 => _holdShortTypes.Contains(ap1.PtType)))
                            {
                                if (HoldPoints.Count == 0)
                                {
                                    {
                                        var withBlock = TP;
                                        if (DataMgr.userAcft is null)
                                        {
                                            // With no aircraft position the first runway entry
                                            // cannot be placed, so this path is skipped.
                                            continue;
                                        }

                                        firstTP = withBlock.TaxiPoints.OrderBy(ap => ap.Position.DistanceTo(DataMgr.userAcft.Position)).FirstOrDefault();
                                        lastTP = withBlock.TaxiPoints.OrderBy(ap => ap.Position.DistanceTo(DataMgr.userAcft.Position)).LastOrDefault();
                                    }
                                }
                                else
                                    {
                                    var withBlock1 = TP;
                                    firstTP = withBlock1.TaxiPoints.OrderBy(ap => ap.Position.DistanceTo(HoldPoints.Last().Position)).FirstOrDefault();
                                    lastTP = withBlock1.TaxiPoints.OrderBy(ap => ap.Position.DistanceTo(HoldPoints.Last().Position)).LastOrDefault();
                                }

                                // The runway is only taken when at least two more filtered paths
                                // follow it, so a runway among the last two entries of holdOrRunwayPaths adds no
                                // hold point here.
                                if (holdOrRunwayPaths.IndexOf(TP) < holdOrRunwayPaths.Count - 2)
                                {
                                    {
                                        // The next filtered path must share a point with lastTP,
                                        // which shows that the route leaves this runway at its far
                                        // point rather than only touching it.
                                        var tPath = holdOrRunwayPaths[holdOrRunwayPaths.IndexOf(TP) + 1];
                                        if (tPath.TaxiPoints.Any(ap => ap.Matches(lastTP)))
                                        {
                                            // Of the two ends, the one whose takeoff position is
                                            // nearer firstTP is kept, so the name follows the
                                            // direction of travel. For example, entering at the
                                            // takeoff position of 09 keeps 09, while entering near
                                            // that of 27 switches to 27.
                                            var tRwy = airport.GetRunway(TP.RwyName.Trim());
                                            if (tRwy is null)
                                            {
                                                continue;
                                            }
                                            if (firstTP.Position.DistanceTo(tRwy.TakeoffPosition) > firstTP.Position.DistanceTo(tRwy.OppositeRunway.TakeoffPosition))
                                            {
                                                tRwy = tRwy.OppositeRunway;
                                            }

                                            HoldPoints.Add(new TaxiHoldPoint() { TaxiPt = firstTP, Position = firstTP.Position, Runway = airport.GetRunway(tRwy.RwyName.Trim()) });
                                            // The path itself is relabelled with the chosen runway
                                            // end.
                                            TP.RwyName = tRwy.RwyName.Trim();
                                            _LS_Runways.Add(TP);
                                            prevTP = firstTP;
                                        }
                                    }
                                }
                            }
                            else
                                {
                                // Runway paths with markers and non-runway paths that touch a
                                // runway come here. A non-runway path with no hold-short marker
                                // leaves firstTP null, so it adds nothing.
                                firstTP = TP.TaxiPoints.Where(ap => _holdShortTypes.Contains(ap.PtType)).FirstOrDefault();
                                lastTP = TP.TaxiPoints.Where(ap => !_holdShortTypes.Contains(ap.PtType)).FirstOrDefault();
                                if (firstTP is object)
                                {
                                    // A marker already recorded at the same position is not added
                                    // again, but it still becomes prevTP.
                                    if (HoldPoints.Where(a => a.Position.Matches(firstTP.Position)).FirstOrDefault() is object)
                                    {
                                        prevTP = firstTP;
                                        continue;
                                    }
                                }

                                if (firstTP is object && firstTP != prevTP)
                                {
                                    if (DataMgr.userAcft is object)
                                    {
                                        if (_LS_Runways.Count == 0)
                                        {
                                            // Before any hold point is taken, a marker whose
                                            // TurnToPosition magnitude exceeds 90 and which lies
                                            // within 0.1 of the aircraft is treated as already
                                            // passed and skipped.
                                            if (Math.Abs(DataMgr.userAcft.TurnToPosition(firstTP.Position)) > 90d)
                                            {
                                                if (DataMgr.userAcft.Position.DistanceTo(firstTP.Position) < 0.1d)
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                    }

                                    // The marker counts only if it lies within 0.15 of the nearest
                                    // runway taxi path's edge; otherwise this path adds no hold
                                    // point and keeps its name.
                                    var r1 = airport.GetNearestRunwayTaxiPath(firstTP.Position);
                                    if (r1 is object)
                                    {
                                        if (Math.Abs(r1.DistanceFromEdge(firstTP.Position)) < 0.15d)
                                        {
                                            // Direct lookup by the path's runway name, switched to
                                            // the end whose takeoff position is nearer the marker.
                                            var rwy = airport.GetRunway(r1.RwyName.Trim());
                                            if (rwy is object)
                                            {
                                                if (firstTP.Position.DistanceTo(rwy.TakeoffPosition) > firstTP.Position.DistanceTo(rwy.OppositeRunway.TakeoffPosition))
                                                {
                                                    rwy = rwy.OppositeRunway;
                                                }
                                            }

                                            // Fallback when the name is not a known runway. For
                                            // example, "27L" gives hdg "L", hp "27" and iHdg 270,
                                            // and matches the first runway whose Name ends in L
                                            // and whose RwyHeading differs from 270 by less than
                                            // 21. Unlike the direct lookup, a match found here is
                                            // not switched to the nearer end.
                                            if (rwy is null && !string.IsNullOrEmpty(r1.RwyName))
                                            {
                                                string hdg;
                                                hdg = Information.IsNumeric(r1.RwyName) ? "" : r1.RwyName.Last() + "";
                                                var hp = r1.RwyName.ToUpper().Replace("L", "").Replace("R", "").Replace("C", "").Trim();
                                                string cleanNum;
                                                if (!Information.IsNumeric(hp))
                                                {
                                                    // remove runway suffixes
                                                    cleanNum = hp.Substring(0, hp.Length - 1);
                                                }
                                                else
                                                {
                                                    cleanNum = hp;
                                                }

                                                int iHdg = 0;
                                                if (int.TryParse(cleanNum, out iHdg))
                                                {
                                                    iHdg = iHdg * 10;
                                                    if ((hdg?.Length ?? 0) > 0)
                                                    {
                                                        rwy = airport._Runways.Where(Rwy1 => Rwy1.Name.EndsWith(hdg) && Math.Abs(Rwy1.RwyHeading - iHdg) < 21).FirstOrDefault();
                                                    }
                                                    else
                                                    {
                                                        rwy = airport._Runways.Where(Rwy1 => Math.Abs(Rwy1.RwyHeading - iHdg) < 21).FirstOrDefault();
                                                    }

                                                    if (rwy is object)
                                                    {
                                                        // The matched name is written back onto r1 itself.
                                                        r1.RwyName = rwy.RwyName;
                                                    }
                                                }
                                            }

                                            // Precedence makes this test (a different runway from
                                            // the last hold point, checking both its ends) OR
                                            // (more than 0.15 from the last hold point AND more
                                            // than 0.15 from the takeoff position of that runway's
                                            // other end). So a marker on a new runway is added,
                                            // while one on the same runway must be clear of both
                                            // the last hold point and the other end.
                                            if ((HoldPoints?.Count ?? 0) > 0)
                                            {
                                                if (rwy is object)
                                                {
                                                    var distance = firstTP.Position.DistanceTo(HoldPoints.Last().Position);
                                                    {
                                                        var withBlock2 = HoldPoints.Last();
                                                        {
                                                            var withBlock3 = withBlock2.Runway;
                                                            if (withBlock3 is object && (withBlock2.Runway.RwyName ?? "") != (rwy.RwyName ?? "") && (withBlock2.Runway.OppositeRunway.RwyName ?? "") != (rwy.RwyName ?? "") || distance > 0.15d && withBlock2.Runway.OppositeRunway.TakeoffPosition.DistanceTo(firstTP.Position) > 0.15d)
                                                            {
                                                                HoldPoints.Add(new TaxiHoldPoint() { TaxiPt = firstTP, Position = firstTP.Position, Runway = airport.GetRunway(rwy.RwyName.Trim()) });
                                                                _LS_Runways.Add(TP);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (rwy is object)
                                            {
                                                // The first hold point needs the aircraft position.
                                                // It is skipped only when the aircraft is at least
                                                // as close to the runway edge as the marker and
                                                // within 0.15 of it. Example: aircraft 0.05 from the
                                                // edge, marker 0.08 from the edge and 0.1 away, so
                                                // it is skipped; at 0.2 away it is added.
                                                if (DataMgr.userAcft is object)
                                                {
                                                    if (Math.Abs(rwy.DistanceFromRunwayEdgeNM(firstTP.Position)) < Math.Abs(rwy.DistanceFromRunwayEdgeNM(DataMgr.userAcft.Position)) || firstTP.Position.DistanceTo(DataMgr.userAcft.Position) > 0.15d)
                                                    {
                                                        HoldPoints.Add(new TaxiHoldPoint() { TaxiPt = firstTP, Position = firstTP.Position, Runway = airport.GetRunway(rwy.RwyName.Trim()) });
                                                        _LS_Runways.Add(TP);
                                                    }
                                                }
                                            }


                                            // The path gets the runway's name even when no hold
                                            // point was added for it.
                                            if (rwy is object)
                                            {
                                                TP.RwyName = rwy.RwyName;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hold points in the order the route meets them. The Paths setter clears and refills
        /// whichever list this field holds, including one assigned through the setter below.
        /// </summary>
        private List<TaxiHoldPoint> _holdPoints = new List<TaxiHoldPoint>();

        public List<TaxiHoldPoint> HoldPoints
        {
            get => _holdPoints;
            set => _holdPoints = value;
        }
    }
}
