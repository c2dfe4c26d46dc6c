/*
 * Answers position-based searches for airports and airspaces. Airport searches filter the
 * in-memory Airports collection by distance, and most of the range variants narrow the result of
 * GetAirportsInRange, which can also append base airports. The hard-surface and airspace-boundary
 * lookups open a P2ADataDB on the dynamic or base connection string for each call and close it
 * before returning. Airspace lookups by ID use the in-memory Airspaces collection instead.
 */
using FuzzySharp;
using HtmlAgilityPack;
using LinqToDB;
using LinqToDB.Data;
using NAudio.Wave;
using NLog;
using P2ADataLinq;
using P2ADataLinq.DataModel;
using SharpDX.DirectInput;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net.Http;
using System.ServiceModel.Configuration;
using System.Speech.Synthesis;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;

namespace P2ADataLinq.Data
{
	public partial class DataMgr
	{
		#region Airports
		/// <summary>
		/// Returns the closest airport within Range of Pos, or null when Pos is null or empty or
		/// nothing lies in range.
		/// </summary>
		public static Airport GetNearestAirport(GeoPoint Pos, double Range)
		{
			if (Pos == null || Pos.IsEmpty)
			{
				return null;
			}
			// A zero or negative range falls back to 25, so a call with Range 0 searches within 25
			// units of DistanceTo.
			if (Range <= 0)
			{
				Range = 25;
			}
			// Distance is computed once to filter and again to sort; FirstOrDefault yields null on
			// an empty match.
			return Airports.Where(a => Pos.DistanceTo(a.Position) <= Range).OrderBy(a => Pos.DistanceTo(a.Position)).FirstOrDefault();
		}
		public static List<Airport> GetAirportsAlongPath(GeoPoint Pos1, GeoPoint Pos2, double DistanceOffCenterline, Boolean includeBaseApts = false)
		{
			// Keeps airports whose distance from the great-circle line between Pos1 and Pos2 is
			// within DistanceOffCenterline; only the Airports collection is searched.
			return Airports.Where(a => Pos1.distance_from_great_circle_to_line(a.Position, Pos2) <= DistanceOffCenterline).ToList();
		}
		public static Airport GetNearestAirportWithWeather(GeoPoint Pos, int RangeNM)
		{
			// The nearest reporting weather station within RangeNM is resolved back to its airport
			// through GetAirport.
			return GetAirport(WxMgr.GetNearestReportingWxStation(Pos, RangeNM));
		}
		public static List<Airport> GetAirportsWithAirspaceInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = false)
		{
			if (Pos == null)
			{
				return new List<Airport>();
			}
			// An airport qualifies if it has class B, C or D airspace.
			return GetAirportsInRange(Pos, RangeNM).Where(a => a.HasClassBAirspace || a.HasClassCAirspace || a.HasClassDAirspace).ToList();
		}
		public static List<Airport> GetAirportsWithClassBAirspaceInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = false)
		{
			if (Pos == null)
			{
				return new List<Airport>();
			}
			return GetAirportsInRange(Pos, RangeNM).Where(a => a.HasClassBAirspace).ToList();
		}
		public static List<Airport> GetAirportsWithClassCAirspaceInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = false)
		{
			if (Pos == null)
			{
				return new List<Airport>();
			}
			return GetAirportsInRange(Pos, RangeNM).Where(a => a.HasClassCAirspace).ToList();
		}
		public static List<Airport> GetAirportsWithClassDAirspaceInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = false)
		{
			if (Pos == null)
			{
				return new List<Airport>();
			}
			return GetAirportsInRange(Pos, RangeNM).Where(a => a.HasClassDAirspace).ToList();
		}
		public static List<Airport> GetAirportsInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = false)
		{
			if (Pos == null)
			{
				return new List<Airport>();
			}

			// Airports are compared against RangeNM using DistanceTo from Pos.
			var apts = Airports.Where(a => Pos.DistanceTo(a.Position) <= RangeNM).ToList();
			if (includeBaseApts)
			{
				var baseApts = BaseAirports.ToList().Where(a => Pos.DistanceTo(a.Position) <= RangeNM).ToList();
				// Each matched base airport is flagged with IsBaseApt so callers can tell it apart
				// from entries of Airports.
				baseApts.ForEach(a => a.IsBaseApt = true);
				apts.AddRange(baseApts);
			}
			return apts;
		}
		public static List<Airport> GetILSAirportsInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = true)
		{
			// Airports without AirportInfo are excluded rather than causing a null dereference.
			return GetAirportsInRange(Pos, RangeNM, includeBaseApts).Where(a => a.AirportInfo != null && a.AirportInfo.HasILS).ToList();
		}
		public static List<Airport> GetControlledAirportsInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = true)
		{
			// Distance is measured to each controller's position, and one airport is returned per
			// controller in range, without deduplication.
			return ATCControllers.Where(c => Pos.DistanceTo(c.Position) <= RangeNM).Select(c => c.Airport).ToList();
		}
		public static List<Airport> GetHardSurfaceAirportsInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = true)
		{
			using (var db = new P2ADataDB(P2ADynamicDBConnString))
			{
				// Runways are loaded in full before the range filter. Only hard-surface airports
				// are kept, and each airport appears once even with several runways in range.
				var apts = db.Runways.Include(a => a.Airport).ToList().Where(a => Pos.DistanceTo(a.Airport.Position) <= RangeNM && a.Airport.HasHardSurface).Select(a => a.Airport).Distinct().ToList();
				db.Close();
				db.Dispose();
				return apts;
			}
		}
		public static List<Airport> GetSoftSurfaceAirportsInRange(GeoPoint Pos, int RangeNM, Boolean includeBaseApts = true)
		{
			// Soft surface here means any airport in range whose HasHardSurface is false.
			return GetAirportsInRange(Pos, RangeNM, includeBaseApts).Where(a => !a.HasHardSurface).ToList();
		}
		#endregion

		private static async Task LoadCountriesFromDB()
		{
		}

		#region Airspaces	
		internal static Airspace GetAirspaceByID(long ID, Boolean isBaseDB)
		{
			// Returns null when no airspace has the given ID.
			return Airspaces.Where(a => a.ID == ID).FirstOrDefault();
		}

		internal static List<Airspace> GetNearbyAirspace(GeoPoint Pos, double RangeNM, P2AEnums.AirspaceType LimitByType)
		{
			// ARTCC boundaries are read from the base database; every other type uses the dynamic
			// database.
			if (LimitByType == P2AEnums.AirspaceType.ARTCC)
			{
				using (var db = new P2ADataDB(P2ABaseDBConnString))
				{
					// All boundary points are loaded before the distance filter, and Distinct
					// collapses the many points of one airspace into a single entry.
					var airspaces = db.BoundaryPoints.ToArray().Where(b => Pos.DistanceTo(b.Position) <= RangeNM && b.OwnerAirspace.Type == (int)LimitByType).Select(c => c.OwnerAirspace).Distinct().ToList();
					airspaces.ForEach(b => b.BoundaryPoints = b.OwnerAirspace.BoundaryPoints.ToList()); //get points without querying RT DB (which is slow)
					db.Close();
					db.Dispose();
					return airspaces;
				}
			}
			else
			{
				using (var db = new P2ADataDB(P2ADynamicDBConnString))
				{
					var airspaces = db.BoundaryPoints.Where(b => Pos.DistanceTo(b.Position) <= RangeNM && b.OwnerAirspace.Type == (int)LimitByType).Select(c => c.OwnerAirspace).Distinct().ToList();
					db.Close();
					db.Dispose();
					return airspaces;
				}
			}
		}

		internal static List<BoundaryPoint> GetAirspaceBoundaryPoints(long OwnerAirspaceID, Boolean isBaseDB)
		{
			// Defaults to the dynamic database unless isBaseDB selects the base one.
			string conn = P2ADynamicDBConnString;
			if (isBaseDB)
			{
				conn = P2ABaseDBConnString;
			}
			using (var db = new P2ADataDB(conn))
			{
				// Returns every boundary point owned by the airspace; an unknown ID gives an empty
				// list.
				var result = db.BoundaryPoints.Where(b => b.AirspaceId == OwnerAirspaceID).ToList();
				db.Close();
				db.Dispose();
				return result;
			}
		}
		#endregion
	}
}
