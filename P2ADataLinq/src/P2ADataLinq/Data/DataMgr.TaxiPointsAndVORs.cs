/*
 * Part of DataMgr that edits taxi point and taxi path links and looks up VOR and DME navaids. Taxi
 * edits run against the base database inside a transaction, which is rolled back when an exception
 * is thrown. Navaid lookups use the dynamic database connection. Each method opens its own
 * P2ADataDB and returns the loaded entities after closing it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;
using System.Web;
using System.Net.Cache;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Linq;
using LinqToDB.Expressions;
using LinqToDB.Common;
using P2ADataLinq.DataModel;
using BeatlesBlog.SimConnect;

namespace P2ADataLinq.Data
{
	public partial class DataMgr
	{
		public static void RemoveTaxiPointFromPath(TaxiPath path, TaxiPoint pt)
		{
			if (path == null || pt == null)
				return;

			using (var db = new P2ADataDB(P2ABaseDBConnString))
			{
				var tran = db.BeginTransaction();
				try
				{
					// The join row is deleted in the database before both in-memory collections
					// are updated, so an exception in any of these steps rolls back the delete.
					db.TaxiPathTaxiPoints.Where(p => p.TaxiPathsId == path.Id && p.TaxiPointsId == pt.Id).Delete();
					path.TaxiPoints.Remove(pt);
					pt.TaxiPaths.Remove(path);
				}
				catch (Exception)
				{
					db.RollbackTransaction();
					return;
				}

				db.CommitTransaction();
				db.Close();
				db.Dispose();
			}
		}

		public static void DeleteTaxiPointFromDB(TaxiPoint point)
		{
			using (var db = new P2ADataDB(P2ABaseDBConnString))
			{
				var tran = db.BeginTransaction();
				try
				{
					// For every path that contains the point, all of that path's join rows and the
					// path itself are removed, not only the link to this point. A point on paths 3
					// and 7 deletes both paths entirely before the point row goes.
					foreach (var path in point.TaxiPaths)
					{
						db.TaxiPathTaxiPoints.Where(p => p.TaxiPathsId == path.Id).Delete();
						db.TaxiPaths.Where(p => p.Id == path.Id).Delete();
					}
					db.TaxiPoints.Where(p => p.Id == point.Id).Delete();
				}
				catch (Exception)
				{
					db.RollbackTransaction();
					db.Close();
					db.Dispose();
					return;
				}
				
				db.CommitTransaction();
				db.Close();
				db.Dispose();
			}
		}
		
		public static List<TaxiPoint> GetTaxiPoints(string AptIcao)
		{
			using (var db = new P2ADataDB(P2ABaseDBConnString))
			{
				// The airport is matched by exact ICAO in BaseAirports, and an unknown ICAO gives
				// an empty list rather than null.
				var Apt = BaseAirports.Where(a => a.ICAO == AptIcao).FirstOrDefault();
				List<TaxiPoint> points;
				if (Apt != null)
				{
					points = db.TaxiPoints.Where(tp => tp.AirportId == Apt.Id).ToList();
				}
				else
				{
					points = new List<TaxiPoint>();
				}

				db.Close();
				db.Dispose();
				return points;
			}
		}

		public static VOR GetVOR(string Ident, string CntryCode)
		{
			if (Ident == null)
				return null;
			using (var db = new P2ADataDB(P2ADynamicDBConnString))
			{
				VOR Vor = null;
				// Identifier and country are compared in upper case. If the country-filtered query
				// finds nothing, the code falls back to the first VOR with that identifier in any
				// country, so an unmatched country code still returns that VOR.
				if (string.IsNullOrEmpty(CntryCode))
				{
					Vor = db.VORs.Where(v => v.Identifier == Ident.ToUpper()).FirstOrDefault();
				}
				else
				{
					Vor = db.VORs.Where(v => v.Identifier == Ident.ToUpper() && v.CountryCode == CntryCode.ToUpper()).FirstOrDefault();
				}
				if(Vor == null)
					Vor = db.VORs.Where(v => v.Identifier == Ident.ToUpper()).FirstOrDefault();

				db.Close();
				db.Dispose();
				return Vor;
			}
		}

		public static VOR GetVOR(long Id)
		{
			using (var db = new P2ADataDB(P2ADynamicDBConnString))
			{
				var Vor = db.VORs.Where(v => v.Id == Id).FirstOrDefault();

				db.Close();
				db.Dispose();
				return Vor;
			}
		}
        internal static List<DME> GetDMEsForVor(long vorId)
        {
			using (var db = new P2ADataDB(P2ADynamicDBConnString))
			{
				List<DME> DmeList=new List<DME>();
				// vorId is cast to a nullable long to match VorId, and no matching rows gives an
				// empty list.
				DmeList = db.DMEs.Where(v => v.VorId == ((long?)vorId)).ToList();

				db.Close();
				db.Dispose();
				return DmeList;
			}
		}
        public static VOR GetVOR(GeoPoint Pos)
		{
			using (var db = new P2ADataDB(P2ADynamicDBConnString))
			{
				// The coordinates are compared for exact equality, so only a VOR stored with
				// identical latitude and longitude matches.
				var Vor = db.VORs.Where(v => v.PositionLatitude == ((double)Pos.Latitude) && v.PositionLongitude == ((double)Pos.Longitude)).FirstOrDefault();

				db.Close();
				db.Dispose();
				return Vor;
			}
		}
	}
}
