using System;
using System.Collections.Generic;
using System.IO;
using P2ADataLinq.P2AEnums;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using P2ADataLinq.DataModel;

using Microsoft.VisualBasic;

namespace P2ADataLinq.Data.FltPlan {
	public partial class FltPlan : NotifyPropertyChangedBase {

		//method for importing according to www.FlightAware.com import format
		//Route only:   KSFO OAK J142 SAC
		//Full Format: KSFO OAK J142 SAC\r\n1025 410 3535 MD82/L\r\nDocument=40\r\nRoute=SFO OAK J142 SAC\r\nDepartureOffsetToUTC=-7\r\nRealWorldOrigin=KSFO\r\nRealWorldDestination=KSAC
		public bool ImportFlightAwareFltPlan(string Text) {
			// Starts from an empty plan; every failure below is caught, logged and returned as
			// false with a message in ImportErrorMsgs.
			Clear();
			try {
                StringReader reader = new(Text);
                var line = reader.ReadLine(); //first line is straight route
				// The route line is split on tabs only, so a space-separated route stays a single
				// element.
				var rte = line.Split(new[] {"\t"}, StringSplitOptions.RemoveEmptyEntries).ToList();

				// A non-empty second line means the full format, whose first line is the same
				// route, so the route is read from it all the same.
				_DepartureAirportICAO = rte[0].ToUpper();
				DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);
				Wpt departure = new(DepartureAirport);
				_DestinationAirportICAO = rte.Last().ToUpper();
				DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
				// Index 1 is dropped when it names a SID of the departure airport, so the loop
				// below never tries to resolve it as a fix.
				if (DepartureAirport.SIDExists(rte[1]))
					rte.RemoveAt(1);
				// A STAR name is dropped only when no fix of the same name lies near the
				// destination, so a STAR that shares its name with a fix is kept.
				if (DestinationAirport.STARExists(rte[rte.Count() - 2]))
					if (DataMgr.GetNearestNavFix(rte[rte.Count() - 2].Trim().ToUpper(), DestinationAirport.Position) == null)
						rte.RemoveAt(rte.Count() - 2);

				string viaType = null;
				//use the regular route as teh real string, but not the sid or star
				for (int RteIx = 1, loopTo = rte.Count() - 2; RteIx <= loopTo; RteIx++) {
					// Cleared each pass; a waypoint is added only when this is set again below.
					departure = null;

					GeoPoint lastPoint;
					if (Route.Count() > 0)
						lastPoint = Route.Last().Position;
					else
						lastPoint = DepartureAirport.Position;

					//see if we find a navFix with that ident
					NavFix fix = DataMgr.GetNearestNavFix(rte[RteIx], lastPoint);
					if (fix == null) {
						// An unknown token longer than six characters is tried as a lat/lon pair
						// written as two parts split by '/'.
						if (rte[RteIx].Length > 6) {
							// find the first 6 chars lat, first 6+1 chars natWayLat
							var isnat = true;
							var wp = rte[RteIx].Split('/');
							string lat = null;
							double lt = 0;
							double ln = 0;
							if (wp.Count()==2) {
								// 4817W/00817W
								lat = wp[0];
								var lon = wp[1];
								// Each part is divided by 100 and rounded, so a part reading 4817
								// gives 48 degrees (48.17 rounds down).
								lt = Math.Round(float.Parse(lat.TrimEnd('N', 'S')) / 100.0f, 0);
								ln = Math.Round(float.Parse(lon.TrimEnd('E', 'W')) / 100.0f, 0);
								if (lat.Last()=='S') { // can't handle North
									lt *= -1;
								}
								else {
									isnat = false;
								}
								if (lon.Last()=='W') {	// can't handle East
									ln *= -1;
								}
								else {
									isnat = false;
								}
							}
							else {
								isnat = false;
							}
							// Only S and W halves are accepted; any other hemisphere letter turns
							// the point down.
							if (isnat) {
								fix = DataMgr.GetNavFix(new GeoPoint(lt, ln));
								if (fix != null) 
									departure=new Wpt(fix) { ViaType=RouteVia.viaDirect };
							}
						}
					}
					if (fix != null) {
						// A fix is taken as the next point when it is under 1000 from the last
						// point, or under 3000 once a via token is pending; otherwise the token is
						// kept as the via for the next round.
						if (lastPoint.DistanceTo(fix.Position) < 1000.0 || (new[] { "SID", "STAR", "AIRWAY", "APCH" }.Contains(viaType)) || 
							(lastPoint.DistanceTo(fix.Position) < 3000.0 & viaType != null)) {
							//close enough, we must be there
							departure = new(fix);
						}
						else {
							//keep track of this for the next round, it's probably an airway
							viaType = rte[RteIx];
						}
					}
					else {
						//don't set the viatype for error waypoints 
						if (!rte[RteIx].Contains("/"))
							viaType = rte[RteIx];
					}

					if (departure != null) {
						if (viaType != null) {
							// DCT and DIRECT give a direct leg; any other via is looked up as an
							// airway between the last route point and this fix.
							if (viaType.ToUpper() == "DCT" | viaType.ToUpper() == "DIRECT") {
								departure.ViaType = RouteVia.viaDirect;
							}
							else if (Route.Count() > 0) {
								// we must have gotten the VIA_TYPE
								var from = Route.Last();
								if (from != null) {
									try {
										Airway awy = DataMgr.GetAirway(viaType, from.Identifier, departure.Identifier);
										if (awy != null) {
											AddAirway(from.Fix, departure.Fix, awy);
											departure.ViaType = RouteVia.viaAirway;
											departure.viaName = viaType;
										}
										else {
											// A missing airway still adds the fix, tagged .DP, and
											// logs a message; it may then be added once more just
											// below.
											departure.ViaType = RouteVia.viaAirway;
											departure.viaName = viaType + ".DP";
											Route.Add(departure);
											ImportErrorMsgs.Add("Airway: " + viaType + " not found (from " + from.Identifier + " to " + departure.Identifier + ")");
										}
									}
									catch (Exception exAwy) {
										classLogger.Error("ImportFlightAwareFltPlan.Error: " + exAwy.ToString());
									}
								}
							}
							// The via is used up by this fix, so the next token starts a new leg.
							viaType = null;
						}
						if (Route.Count() > 0) {
							// Skips a fix whose identifier equals the last one, such as the end
							// fix of an airway already added.
							if ((departure.Identifier ?? "") == (Route.Last().Identifier ?? ""))
								continue;
						}
						Route.Add(departure);
					}
				}
				// The destination is always appended after the loop, even when no route point was
				// resolved.
				departure = new(DestinationAirport);
				Route.Add(departure);


				return true;
			}
			catch (Exception ex) {
				classLogger.Error("ImportFlightAwareFltPlan.Error: " + ex.ToString());
				ImportErrorMsgs.Add("Import aborted - flightplan probably formatted badly: " + ex.ToString());
				return false;
			}
		}

		//method for importing flight plans formatted according to Real World Soft
		//LC17 KCSG MUGZI J155 ABI AKO MBL Y181 CMP VATUR8
		//LC17 KCSG MUGZI J155 ABI AKO MBL Y181 CMP VATUR8\r\n1200 400 1600 C25B/L GLS N\r\nDocument=121\r\nRoute=LC17/03 KCSG MUGZI J155 ABI AKO MBL Y181 CMP VATUR8\r\nDepartureOffsetToUTC=-6\r\nRealWorldOrigin=KCSG\r\nRealWorldDestination=KGLS
		public bool ImportRealWorldFltPlan(string Text) {
			// Same layout as the FlightAware import; in the full format too the route is read
			// from the first line.
			Clear();
			try {
                StringReader reader = new(Text);
                var line = reader.ReadLine();
                string[] rte = line.Split(new[] {"\t"}, StringSplitOptions.RemoveEmptyEntries);
                Route.Clear();
				_DepartureAirportICAO = rte[0];
				DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);
				_DestinationAirportICAO = rte.Last();
				DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
				//not really on the deparature airport, just purge the SID waypoint and let the user find it on their own. (causes bad save errors!)

				List<string> rte2= new List<string>();
				// Tokens longer than seven characters keep only the part before '/', as in a
				// runway suffix like LC17/03; longer ones without '/' are dropped.
				foreach (string r in rte) {
					if (r.Length>7) {
						if (r.Contains("/")) {
                            string t = r.Substring(0, r.IndexOf("/"));
							rte2.Add(t);
						}
					}
					else {
						rte2.Add(r);
					}
				}

				// SID and STAR removal follows the same rules as in the FlightAware import.
				if (DepartureAirport.SIDExists(rte2[1]))
					rte2.RemoveAt(1);
				if (DestinationAirport.STARExists(rte2[rte2.Count() - 2]))
					if (DataMgr.GetNearestNavFix(rte2[rte2.Count() - 2].Trim().ToUpper(), DestinationAirport.Position) == null)
						rte2.RemoveAt(rte2.Count() - 2);
				//use the regular route as teh real string, but not the sid or star
				for (int RteIx = 1, loopTo = rte2.Count() - 2; RteIx <= loopTo; RteIx++) {
					GeoPoint lastPoint = Route.Count() > 0 ? Route.Last().Position : null;
					// Every index starts as a direct leg from the last route point; the first point
					// starts from the departure airport, and a short token followed by another token
					// is taken as the via to that next token.
					string viaType = "DIRECT";
					if (Route.Count() == 0) {
						lastPoint = DepartureAirport.Position;
					}
					else if (rte2[RteIx].Length < 7) {
						if (RteIx < rte2.Count() - 2) {
							lastPoint = Route.Last().Position;
							viaType = rte2[RteIx];
							if (viaType == "DCT")
								viaType = "DIRECT";
							RteIx += 1;
						}
					}

					//see if we find a navFix with that ident
					NavFix fix = DataMgr.GetNearestNavFix(rte2[RteIx], lastPoint);
					// lastPoint is the last route point even when neither branch above sets it, so a
					// token of seven or more characters, or the one just before the destination, is
					// measured from there.
					if (fix != null && (lastPoint.DistanceTo(fix.Position) < 1000.0 || 
						lastPoint.DistanceTo(fix.Position) < 3000.0 & viaType != "DIRECT" || 
						(new[] { "SID", "STAR", "AIRWAY", "APCH" }.Contains(viaType)))) {
						//close enough, we must be there
						if (viaType != "DIRECT") {
							if (Route.Count() > 0) {
								var hi = Route.Last();
								if (hi != null) {
									try {
										Airway awy = DataMgr.GetAirway(viaType, hi.Identifier, fix.Identifier);
										if (awy != null)
											AddAirway(hi.Fix, fix, awy);
									}
									catch (Exception exAwy) {
										classLogger.Error("ermrwRouteerr!: " + exAwy.ToString());
									}
								}
							}
						}
						else {
							//just a vanilla wpt
							Route.Add(new Wpt(fix));
						}
					}
					else if (rte2[RteIx].Length == 7) {
						//handle NAT lat curves such as 47N049W 49N040W
						if (Information.IsNumeric(rte2[RteIx].First())) {
							Wpt wp = GetNATWptFromLatLon(rte2[RteIx]);
							Route.Add(wp);
						}
					}
					else if (rte2[RteIx].Length == 5) {
						//handle Share NAT lat curves such as 6020S 07454W (5 chars)
						if (Information.IsNumeric(rte2[RteIx].Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", ""))) {
							string str = rte2[RteIx];
							GeoPoint naxFix = CreatePositionFromNATIdentifier(str);
							if (naxFix != null) {
								Wpt wp = CreateNATWptFromLatLon((int)naxFix.Latitude, (int)naxFix.Longitude);
								// A point with no matching fix in the database is tagged .DP so
								// the user is asked to match it.
								if (DataMgr.GetNavFix(wp.Identifier) == null) {
									wp.Identifier += ".DP";
								}
								Route.Add(wp);
							}
						}
					}
				}

				return true;
			}
			catch (Exception ex) {
				classLogger.Error("ermrwRouteerr!: " + ex.ToString());
				ImportErrorMsgs.Add("Import aborted - flightplan probably formatted badly: " + ex.ToString());
				return false;
			}
		}

		public void ImportFromFS_P3D(string filePath) {
			Clear();
			// Only existing files ending in PLN are read; anything else only adds an error
			// message.
			if (!File.Exists(filePath) || !filePath.Substring(filePath.Length - 3).ToUpper().Equals("PLN")) {
				ImportErrorMsgs.Add("<< File " + filePath + " does not exist to be imported >>");
				return;
			}

			//get first line to check if it is P3D version
			string firstLine = File.ReadAllLines(filePath)[0];
			if (firstLine.StartsWith("<?xml version=")) {
				ImportFromP3DFile(filePath);
				return;
			}

			//the sectioned file that ExportToP3DFile writes
			if (firstLine == "[CoordinatFmt]") {
				ImportFromP3DSectionedFile(filePath);
				return;
			}

			//do FS9 otherwise
			ImportFromFS9File(filePath);
		}

		public void ImportFromFS9File(string filePath) {
			// Each line is split on '='; lines that do not give exactly two fields are ignored.
			TextFieldParser waypointReader = new(filePath);
			waypointReader.TextFieldType = FieldType.Delimited;
			waypointReader.Delimiters = new[] {"="};

			while (!waypointReader.EndOfData) {
				var cols = waypointReader.ReadFields();

				//always look for 2 attributs.
				if (cols.Count() == 2) {
					//get the first item and decide which property value to store!
					cols.Where(s => !string.IsNullOrEmpty(s));
					var item = cols[0];
					switch (item) {
						case "AppVersion":
							break;
						case "title":
							Name = cols[1];
							break;
						case "description":
							Description = cols[1];
							break;
						case "type":
							if (cols[1] == "VI")
								Type = FltPlanType.IFR;
							else
								Type = FltPlanType.VFR;
							break;
						case "cruising_alt":
							cruiseAltitude = int.Parse(cols[1]);
							break;
						case "departure_id":
							if (!string.IsNullOrEmpty(cols[1])) {
								var split = Strings.Split(cols[1], ",");
								DepartureAirport = DataMgr.GetAirport(split[0].Trim());
							}

							break;
						case "destination_id":
							if (!string.IsNullOrEmpty(cols[1])) {
								var split = Strings.Split(cols[1], ",");
								DestinationAirport = DataMgr.GetAirport(split[0].Trim());
							}

							break;
					}

					Wpt wp = null;
					//if we have a waypoint title
					if (cols[0].StartsWith("waypoint.")) {
						var wpCols = Strings.Split(cols[1], ",");
						var ident = wpCols[1].Trim();
						//also capture the departure and destination airport here.
						if (wpCols[4] == "Airport") {
							// The first waypoint sets the departure airport and, when the reader
							// has reached end of data, the last one sets the destination.
							if (cols[0].EndsWith(".0"))
								DepartureAirport = DataMgr.GetAirport(ident);
							if (waypointReader.EndOfData)
								DestinationAirport = DataMgr.GetAirport(ident);
						}

						var wpType = wpCols[4].Trim();
						switch (wpType) {
							case "Airport":
								break;
							case "NDB":
								var lat = Geo.DegLatToDecimal(wpCols[5].Trim());
								var lon = Geo.DegLonToDecimal(wpCols[6].Trim());
								var pt = new GeoPoint(lat, lon);
								var ndb = DataMgr.GetNearestNDB(ident, pt);
								if (ndb != null) {
									// A database navaid more than 10 from the file's position is
									// replaced by a .DP copy at the file's position, keeping its
									// frequency and magnetic variation.
									if (pt.DistanceTo(ndb.Position) > 10.0) {
										ndb = new() {
											Identifier = ident + ".DP",
											Name = ident,
											Frequency = ndb.Frequency,
											Position = pt,
											MagVar = ndb.MagVar
										};
									}
								}

								if (ndb == null) {
									//Don't show errors since there are some world-wide NDBs in the FLTPLAN.
									var elev = Conversion.Val(wpCols[7].Trim()); //elevation
									ndb = new NDB { Identifier = ident + ".DP", Name = ident, Frequency = 0.0, Position = pt, Elevation = (int)elev };
								}

								wp = new Wpt(ndb);
								break;
							case "VOR":
								var lat2 = Geo.DegLatToDecimal(wpCols[5].Trim());
								var lon2 = Geo.DegLonToDecimal(wpCols[6].Trim());
								var pt2 = new GeoPoint(lat2, lon2);
								var vor = DataMgr.GetNearestVOR(ident, pt2);
								if (vor != null) {
									if (pt2.DistanceTo(vor.Position) > 10.0) {
										vor = new() {
											Identifier = ident + ".DP",
											Name = ident,
											Frequency = vor.Frequency,
											Type = vor.Type,
											Position = pt2,
											MagVar = vor.MagVar
										};
									}
								}

								if (vor == null) {
									//don't show the error!
									var elev = Conversion.Val(wpCols[7].Trim()); //must be the orig elevation
									vor = new VOR { Identifier = ident + ".DP", Name = ident, Frequency = 0.0, Type = VORType.VOR_Low, Position = pt2, Elevation = (int)elev };
								}

								wp = new Wpt(vor);
								break;
							default:
								var lat3 = Geo.DegLatToDecimal(wpCols[5].Trim());
								var lon3 = Geo.DegLonToDecimal(wpCols[6].Trim());
								var point3 = new GeoPoint(lat3, lon3);
								// A seven-character ident is swapped for the oceanic name built
								// from the whole degrees of its position.
								if (ident.Length == 7)  // let's think this is a NAT
									ident = GetNatNumberFromCoord((int)lat3, (int)lon3); // maybe they wrote a latlon this time
								var fix = DataMgr.GetNearestNavFix(ident, point3);
								if (fix == null)
									fix = new NavFix { Identifier = ident + ".DP", Position = point3, Type = NavFixType.Waypoint };
								wp = new Wpt(fix);
								break;
						}

						//now route this wpt correctly and save it on the route.
						if (wp != null) {
							if (!string.IsNullOrEmpty(wpCols[8])) {
								var airway = wpCols[8].Trim();
								Airway awy;
								// Points already tagged .DP look up the airway by name alone;
								// others must be on it.
								if (wp.Identifier.EndsWith(".DP"))
									awy = DataMgr.GetAirway(airway);
								else
									awy = DataMgr.GetAirway(airway, wp.Identifier);
								wp.ViaType = RouteVia.viaAirway;
								if (awy == null)
									wp.Identifier += ".DP";
							}
							else {
								//force it to vector!
								wp.ViaType = RouteVia.viaDirect;
							}

							Route.Add(wp);
						}
					}
				}
			}

			// Any .DP waypoint left after reading triggers one warning box for the user.
			if (Route.Wpts.FindAll(fixWpt => fixWpt.Identifier.EndsWith(".DP")).Count() > 0) {
				Interaction.MsgBox("Flightplan contains waypoints not found in database. These typically are waypoints in other addons which you must associate with a fix before flying. You can associate a fix with one of these waypoints in the flightplan tab.", MsgBoxStyle.OkOnly, "Flightplan Import");
			}
		}
	}
}
