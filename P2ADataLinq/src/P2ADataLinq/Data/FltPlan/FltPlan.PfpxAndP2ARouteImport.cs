/*
 * Builds the flight plan's route from two text formats. ImportPFPXFltPlan and
 * ImportP2ARouteFltPlan both clear the plan and take the airports from the first and last tokens.
 * They then walk the tokens in between, turning each one into a waypoint or holding it as the
 * airway for the next waypoint. Coordinate tokens become waypoints through GetACMIWpt and
 * GetNATWptFromFPDBLatLon, which reuse a known nav fix at that point when there is one. The P2A
 * import ends by calling UpdateRouteTrimming, which drops route waypoints lying toward the
 * destination beyond the first waypoint of the STAR or approach.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.VisualBasic;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
	public partial class FltPlan : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Reads a whole-degree position such as "50N030W". The digits before N or S are the
		/// latitude and the digits between it and the final letter are the longitude, with S or W
		/// making a value negative, so this gives 50 and -30. A number that fails to parse stays 0.
		/// If the text has neither N nor S, Substring throws, and ImportPFPXFltPlan catches that.
		/// </summary>
		private Wpt GetACMIWpt(string LatLon)
		{
			// An N before index 2 cannot follow a two-digit latitude, and -1 means there is no N,
			// so the S position is used instead.
			int hemiIndex = LatLon.IndexOf('N');
			if (hemiIndex < 2)
			{
				hemiIndex = LatLon.IndexOf('S');
			}
			int.TryParse(LatLon.Substring(0, hemiIndex), out int lat);
			if (LatLon[hemiIndex] == 'S')
			{
				lat *= -1;
			}
			string lonText = LatLon.Substring(hemiIndex + 1);
			lonText = lonText.Substring(0, lonText.Length - 1);
			int.TryParse(lonText, out int lon);
			if (LatLon.Last() == 'W')
			{
				lon *= -1;
			}
			// A nav fix at exactly that point is reused; otherwise a NAT waypoint is built from
			// the degrees.
			NavFix navFix = DataMgr.GetNavFix(new GeoPoint(lat, lon));
			Wpt wpt;
			if (navFix == null)
			{
				if ((decimal)lat != Math.Round((decimal)lat, 0) || (decimal)lon != Math.Round((decimal)lon, 0))
				{
					return null;
				}
				wpt = CreateNATWptFromLatLon(lat, lon);
			}
			else
			{
				wpt = new Wpt(navFix);
			}
			// The waypoint is marked as flown direct whichever way it was made.
			wpt.ViaType = RouteVia.viaDirect;
			return wpt;
		}

		/// <summary>
		/// Works like the whole-degree reader but accepts degrees-and-minutes text. It returns null
		/// instead of throwing when the hemisphere letter is missing or either number fails to
		/// parse.
		/// </summary>
		public Wpt GetNATWptFromFPDBLatLon(string LatLon)
		{
			int hemiIndex = LatLon.IndexOf('N');
			if (hemiIndex < 2)
			{
				hemiIndex = LatLon.IndexOf('S');
			}
			if (hemiIndex == -1)
			{
				return null;
			}
			if (!double.TryParse(LatLon.Substring(0, hemiIndex), out double lat))
			{
				return null;
			}
			// The latitude arrives as degrees and minutes run together, so it is split and the
			// minutes turned into a fraction of a degree. For example, "5230N" gives 52.30, then
			// 30 minutes, then 52.5. A two-digit latitude such as "50N" is whole degrees and is
			// not divided.
			if (hemiIndex >= 4)
			{
				lat = Math.Round(lat / 100.0, 2);
			}
			if (Math.Truncate(lat) < lat)
			{
				double latMinutes = Math.Round((lat - Math.Truncate(lat)) * 100.0, 0);
				lat = Math.Truncate(lat) + latMinutes / 60.0;
			}
			if (LatLon[hemiIndex] == 'S')
			{
				lat *= -1.0;
			}
			string lonText = LatLon.Substring(hemiIndex + 1);
			lonText = lonText.Substring(0, lonText.Length - 1);
			if (!double.TryParse(lonText, out double lon))
			{
				return null;
			}
			// Longitude is divided by 100 only when it has four or more digits, and its fractional
			// part is then converted from minutes, as for the latitude. For example, "02030W" gives
			// 20.30, then 30 minutes, then 20.5 and -20.5; "030W" gives 30 and then -30.
			if (lonText.Length >= 4)
			{
				lon = Math.Round(lon / 100.0, 2);
				double lonMinutes = Math.Round((lon - Math.Truncate(lon)) * 100.0, 0);
				lon = Math.Truncate(lon) + lonMinutes / 60.0;
			}
			if (LatLon.Last() == 'W')
			{
				lon *= -1.0;
			}
			// A point with fractional degrees is kept only when a nav fix sits exactly there.
			// Without one, 52.5 returns null, while whole degrees become a NAT waypoint.
			NavFix navFix = DataMgr.GetNavFix(new GeoPoint(lat, lon));
			Wpt wpt;
			if (navFix == null)
			{
				if (lat != Math.Round(lat, 0) || lon != Math.Round(lon, 0))
				{
					return null;
				}
				wpt = CreateNATWptFromLatLon(lat, lon);
			}
			else
			{
				wpt = new Wpt(navFix);
			}
			wpt.ViaType = RouteVia.viaDirect;
			return wpt;
		}

		/// <summary>
		/// Only the first line of Text is read, and dots become slashes, so a dotted procedure name
		/// splits into separate tokens. Any exception is logged and recorded in ImportErrorMsgs and
		/// the method returns false; waypoints added before the failure stay in the route.
		/// </summary>
		public bool ImportPFPXFltPlan(string Text)
		{
			Clear();
			try
			{
				StringReader stringReader = new StringReader(Text);
				string[] tokenArray = stringReader.ReadLine().Replace(".", "/").Split(new[]
				{
					'/'
				}, StringSplitOptions.RemoveEmptyEntries);
				List<string> tokens = tokenArray.ToList();
				_DepartureAirportICAO = tokens[0].ToUpper();
				DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);
				_DestinationAirportICAO = tokenArray.Last().ToUpper();
				DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
				// The SID is checked against the original array, and it can only sit at index 1
				// because the token list is unchanged at this point.
				if (DepartureAirport.SIDExists(tokenArray[1]))
				{
					tokens.RemoveAt(1);
				}
				// The second-to-last token is dropped as a STAR name only when no nav fix of that
				// name lies near the destination, so a fix sharing a STAR's name stays in the
				// route.
				if (DestinationAirport.STARExists(tokens[tokens.Count - 2]) && DataMgr.GetNearestNavFix(tokens[tokens.Count - 2].Trim().ToUpper(), DestinationAirport.Position) == null)
				{
					tokens.RemoveAt(tokens.Count - 2);
				}
				string viaIdent = null;
				// Tokens longer than seven characters and a DCT are stepped over, so the token
				// after them is handled in the same pass.
				for (int i = 1; i <= tokens.Count - 2; i++)
				{
					if (tokens[i].Length > 7)
					{
						i++;
					}
					if (tokens[i].Trim().ToUpper() == "DCT")
					{
						i++;
					}
					// Each fix is looked up nearest to the last waypoint added, or to the
					// departure airport while the route is empty.
					GeoPoint from = (Route.Count() <= 0) ? DepartureAirport.Position : Route.Last().Position;
					NavFix nearestNavFix = DataMgr.GetNearestNavFix(tokens[i], from);
					Wpt wpt = null;
					if (nearestNavFix != null)
					{
						// A fix is accepted when it is under 1000 from that point, when the
						// pending airway is a NAT track name, or when it is under 3000 with any
						// airway pending. A farther fix is dropped, and if its token also names an
						// airway it becomes the pending airway.
						if (from.DistanceTo(nearestNavFix.Position) < 1000.0 || new[] { "NATW", "NATX", "NATY", "NATZ" }.Contains(viaIdent) || (from.DistanceTo(nearestNavFix.Position) < 3000.0 && viaIdent != null))
						{
							wpt = new Wpt(nearestNavFix);
						}
						else
						{
							if (DataMgr.GetAirway(tokens[i].Trim().ToUpper()) != null)
							{
								viaIdent = tokens[i].Trim().ToUpper();
							}
							wpt = null;
						}
					}
					else
					{
						// A NAT track name followed by a seven-character token uses up both
						// tokens, and the second is read as the coordinate.
						if (new[]
						{
							"NATW",
							"NATX",
							"NATY",
							"NATZ"
						}.Contains(tokens[i]) && tokens[i + 1].Length == 7)
						{
							i++;
							wpt = GetNATWptFromLatLon(tokens[i]);
						}
						else if (tokens[i].Length >= 7)
						{
							wpt = GetACMIWpt(tokens[i]);
						}
						else
						{
							// Five-character tokens that are all digits once N, S, E and W are
							// removed are read as NAT identifiers. One that cannot be resolved is
							// skipped, and L is appended when no nav fix carries the new
							// identifier.
							if (tokens[i].Length == 5 && Information.IsNumeric(tokens[i].Replace("N", "").Replace("S", "").Replace("E", "")
								.Replace("W", "")))
							{
								string ident = tokens[i];
								GeoPoint geoPoint = CreatePositionFromNATIdentifier(ident);
								if (geoPoint == null)
								{
									continue;
								}
								wpt = CreateNATWptFromLatLon((int)geoPoint.Latitude, (int)geoPoint.Longitude);
								if (DataMgr.GetNavFix(wpt.Identifier) == null)
								{
									wpt.Identifier += "L";
								}
							}
							else
							{
								// Any other unresolved token is held as the airway for the next
								// waypoint.
								viaIdent = tokens[i];
							}
						}
					}
					if (wpt == null)
					{
						continue;
					}
					// The pending airway is looked up between the last route waypoint and this
					// one, and its segment is added. A lookup error is only logged so the import
					// goes on, and the airway is cleared once a waypoint has used it.
					if (viaIdent != null)
					{
						if (viaIdent == "DCT")
						{
							wpt.ViaType = RouteVia.viaDirect;
						}
						else if (Route.Count() > 0)
						{
							Wpt prevWpt = Route.Last();
							if (prevWpt != null)
							{
								try
								{
									Airway airway = DataMgr.GetAirway(viaIdent, prevWpt.Identifier, wpt.Identifier);
									if (airway != null)
									{
										AddAirway(prevWpt.Fix, wpt.Fix, airway);
									}
								}
								catch (Exception ex)
								{
									classLogger.Error("\nFILE:\tFltPlan.cs\nFUNCTION: ImportPFPXFltPlan\nMSG:" + ex);
								}
							}
						}
						viaIdent = null;
					}
					// A waypoint with the same identifier as the last one is not added; null
					// identifiers compare as empty.
					if (Route.Wpts.Count != 0)
					{
						if (Enumerable.Count(Route.Wpts) > 0)
						{
							var wptIdent = wpt.Identifier;
							if (wptIdent == null)
							{
								wptIdent = "";
							}
							var lastIdent = Route.Last().Identifier;
							if (lastIdent == null)
							{
								lastIdent = "";
							}
							if (wptIdent == lastIdent)
							{
								continue;
							}
						}
					}
					Route.Add(wpt);
				}
				return true;
			}
			catch (Exception ex2)
			{
				classLogger.Error("\nFILE:\tFltPlan.cs\nFUNCTION: ImportPFPXFltPlan\nMSG:" + ex2);
				ImportErrorMsgs.Add("\nImportPFPXFltPlan error!\n\nMessage:" + ex2);
				return false;
			}
		}

		/// <summary>
		/// The whole text is split on slashes. The first token may hold "ICAO.RWY:SID:TRANSITION",
		/// so "ABCD.25C:SID1:TRN" gives airport ABCD, runway RW25C, SID SID1 and transition TRN.
		/// The last token may hold "ICAO.TRANSITION:STAR:RWY".
		/// </summary>
		public bool ImportP2ARouteFltPlan(string Text)
		{
			Clear();
			StringReader stringReader = new StringReader(Text);
			string text = stringReader.ReadToEnd();
			try
			{
				List<string> tokens = text.Split(new string[]
				{
					"/"
				}, StringSplitOptions.RemoveEmptyEntries).ToList();
				// The reader has already been read to the end, so ReadLine returns null here and
				// the branch below runs.
				text = stringReader.ReadLine();
				if (text == null || string.IsNullOrEmpty(text.Trim()))
				{
					string depToken = tokens[0].Trim().ToUpper();
					string depRwy = "";
					string depSIDFull = "";
					string sidTransition = "";
					if (depToken.Contains("."))
					{
						_DepartureAirportICAO = depToken.Substring(0, depToken.IndexOf('.'));
						depToken = depToken.Substring(depToken.IndexOf('.') + 1);
					}
					if (depToken.Contains(":"))
					{
						string[] depParts = depToken.Split(':');
						depRwy = depParts[0];
						if (!string.IsNullOrEmpty(depRwy) && !depRwy.StartsWith("RW"))
						{
							depRwy = string.Concat("RW", depRwy);
						}
						if (depParts.Count() > 2)
						{
							depSIDFull = depParts[1];
							sidTransition = depParts[2];
						}
					}
					else if (!tokens[0].Contains("."))
					{
						_DepartureAirportICAO = depToken;
					}
					DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);
					string destToken = tokens.Last().Trim().ToUpper();
					string destRwy = "";
					string staFull = "";
					string starTransition = "";
					if (destToken.Contains("."))
					{
						_DestinationAirportICAO = destToken.Substring(0, destToken.IndexOf('.'));
						// The runway is the last colon part, cut at a dash and prefixed with RW.
						// "WXYZ.TRN:STAR1:07L-A" gives RW07L, STAR STAR1 and transition TRN; with
						// fewer than three parts only the runway is set.
						string[] destParts = destToken.Substring(destToken.IndexOf('.') + 1).Split(':');
						destRwy = destParts.Last();
						if (destRwy.Contains("-"))
						{
							destRwy = destRwy.Substring(0, destRwy.IndexOf('-'));
						}
						if (!string.IsNullOrEmpty(destRwy) && !destRwy.StartsWith("RW"))
						{
							destRwy = string.Concat("RW", destRwy);
						}
						if (destParts.Count() == 3)
						{
							staFull = destParts[1];
							starTransition = destParts[0];
						}
					}
					else
					{
						_DestinationAirportICAO = destToken;
					}
					DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
					// Runways are looked up even when none was given, but a SID or STAR is only
					// requested when a procedure name was parsed.
					Runway runway = DepartureAirport.GetRunway(depRwy);
					if (!string.IsNullOrEmpty(depSIDFull))
					{
						SID sid = runway.GetSID(depSIDFull);
						if (sid != null)
						{
							ActiveSID = sid;
							ActiveSID.Init(depRwy, sidTransition, false);
						}
					}
					Runway destRunway = DestinationAirport.GetRunway(destRwy);
					if (!string.IsNullOrEmpty(staFull))
					{
						STAR star = destRunway.GetSTAR(staFull);
						if (star != null)
						{
							ActiveSTAR = star;
							ActiveSTAR.Init(destRwy, starTransition);
						}
					}
					string viaIdent = null;
					// Any colon suffix on the first route token is cut off before the loop.
					if (tokens[1].Contains(":"))
					{
						tokens[1] = tokens[1].Substring(0, tokens[1].IndexOf(':'));
					}
					for (int i = 1; i <= tokens.Count - 2; i++)
					{
						Wpt wpt = null;
						// Single-character tokens give no waypoint, but they make the next token's
						// nearest fix acceptable at any distance.
						if (tokens[i].Length > 1)
						{
							if (tokens[i].Contains("."))
							{
								tokens[i] = tokens[i].Substring(0, tokens[i].IndexOf('.'));
							}
							GeoPoint from = (Route.Count() <= 0) ? DepartureAirport.Position : Route.Last().Position;
							NavFix nearestNavFix = DataMgr.GetNearestNavFix(tokens[i].Trim().ToUpper(), from);
							if (nearestNavFix != null)
							{
								// Acceptance widens with context. A fix under 1000 is always
								// taken. Under 2000 it needs a pending airway, and under 3000 it
								// needs a pending airway and a turn below 90 degrees from the last
								// leg. At any distance it is taken after a single-character token
								// or on a NAT track.
								if (from.DistanceTo(nearestNavFix.Position) < 1000.0 || tokens[i - 1].Length == 1 || (from.DistanceTo(nearestNavFix.Position) < 2000.0 && !string.IsNullOrEmpty(viaIdent)) || (from.DistanceTo(nearestNavFix.Position) < 3000.0 && viaIdent != null && Route.Count() > 1 && Geo.GetTurnToCourseDegrees(Geo.GetTrueCourseDegrees(Route.Wpts[Route.Count() - 2].Position, Route.Last().Position), Geo.GetTrueCourseDegrees(Route.Last().Position, nearestNavFix.Position)) < 90.0) || new[]
								{
									"NATW",
									"NATX",
									"NATY",
									"NATZ"
								}.Contains(viaIdent))
								{
									wpt = new Wpt(nearestNavFix);
								}
								else
								{
									if (DataMgr.GetAirway(tokens[i].Trim().ToUpper()) != null)
									{
										viaIdent = tokens[i].Trim().ToUpper();
									}
								}
							}
							else
							{
								// Unresolved tokens of seven or more characters that start with
								// two digits are read as degrees-and-minutes coordinates.
								if (tokens[i].Length >= 7 && Information.IsNumeric(tokens[i].Substring(0, 2)))
								{
									wpt = GetNATWptFromFPDBLatLon(tokens[i].Trim().ToUpper());
								}
								else
								{
									if (tokens[i].Length == 5 && Information.IsNumeric(tokens[i].Replace("N", "").Replace("S", "").Replace("E", "")
										.Replace("W", "")))
									{
										string ident = tokens[i];
										GeoPoint geoPoint = CreatePositionFromNATIdentifier(ident);
										if (geoPoint == null)
										{
											continue;
										}
										wpt = CreateNATWptFromLatLon((int)geoPoint.Latitude, (int)geoPoint.Longitude);
										if (DataMgr.GetNavFix(wpt.Identifier) == null)
										{
											wpt.Identifier += "L";
										}
									}
									else
									{
										if (tokens[i].Trim().ToUpper() != "DCT" && tokens[i].Trim().ToUpper() != "DIRECT")
										{
											viaIdent = tokens[i].Trim().ToUpper();
										}
									}
								}
							}
						}
						if (wpt == null)
						{
							continue;
						}
						// A waypoint already in the route is skipped before the pending airway is
						// used, so that airway stays pending for the next waypoint.
						if (Route.Wpts.Any((Wpt w) => w.Matches(wpt)))
						{
							continue;
						}
						if (viaIdent != null)
						{
							if (viaIdent == "DCT")
							{
								wpt.ViaType = RouteVia.viaDirect;
							}
							else if (Enumerable.Count(Route.Wpts) > 0)
							{
								Wpt prevWpt = Route.Last();
								try
								{
									Airway airway = DataMgr.GetAirway(viaIdent, prevWpt.Identifier, wpt.Identifier);
									if (airway != null)
									{
										AddAirway(prevWpt.Fix, wpt.Fix, airway);
									}
								}
								catch (Exception ex)
								{
									classLogger.Error("\nFILE:\tFltPlan.cs\nFUNCTION: ImportP2ARouteFltPlan\nMSG:" + ex);
								}
							}
							viaIdent = null;
						}
						// A repeated identifier anywhere in the route is skipped, not only one
						// matching the last waypoint.
						if (Route.Wpts.Any() && Enumerable.Count(Route.Wpts) > 0)
						{
							if (Route.Wpts.Any((Wpt w) => w.Identifier == wpt.Identifier))
							{
								continue;
							}
						}
						Route.Add(wpt);
					}
					// After the loop the route is trimmed against the first STAR waypoint, or the
					// first approach waypoint when there is no STAR.
					if (ActiveSTAR != null)
					{
						UpdateRouteTrimming(ActiveSTAR.FullWpts.First());
					}
					else if (ActiveApproach != null)
					{
						UpdateRouteTrimming(ActiveApproach.FullWpts.First());
					}
				}
				return true;
			}
			catch (Exception ex2)
			{
				classLogger.Error("\nFILE:\tFltPlan.cs\nFUNCTION: ImportP2ARouteFltPlan\nMSG:" + ex2);
				ImportErrorMsgs.Add("\nImportP2ARouteFltPlan error!\n\nMessage:" + ex2);
				return false;
			}
		}

		/// <summary>
		/// Walks the route from its end down to index 1 and removes waypoints while each one meets
		/// a condition. Either it is closer to the destination than TopWpt and its bearing to the
		/// destination is within 40 degrees of TopWpt's, or it matches the destination waypoint or
		/// sits inside a runway destination's identifier. With TopWpt 100 away on bearing 270, a
		/// last waypoint 60 away on 260 is removed. The walk stops at the first waypoint kept, and
		/// index 0 is never removed.
		/// </summary>
		private void UpdateRouteTrimming(Wpt TopWpt)
		{
			if (Route.Count() < 2)
			{
				return;
			}
			double topDistToDest = TopWpt.GetDistanceTo(DestinationAirport.Position);
			int bearing = TopWpt.Position.BearingToTrue(DestinationAirport.Position);
			bool removed = false;
			for (int i = Route.Wpts.Count() - 1; i > 0; i--)
			{
				if ((Route.Wpts[i].GetDistanceTo(DestinationAirport.Position) < topDistToDest && Math.Abs(Geo.TurnToBearingDegrees(Route.Wpts[i].Position.BearingToTrue(DestinationAirport.Position), bearing)) < 40.0) || Route.Wpts[i].Matches(DestinationWpt) || (DestinationWpt.Type == WptType.Runway && DestinationWpt.Identifier.Contains(Route.Wpts[i].Identifier)))
				{
					// Each removed waypoint is also taken out of DisplayRoute and FullRoute, and
					// display legs are rebuilt only if something was removed.
					DisplayRoute.Remove(Route.Wpts[i]);
					FullRoute.Remove(Route.Wpts[i]);
					Route.Wpts.RemoveAt(i);
					removed = true;
				}
				else
				{
					break;
				}
			}
			if (removed)
			{
				BuildDisplayLegs();
			}
		}
	}
}
