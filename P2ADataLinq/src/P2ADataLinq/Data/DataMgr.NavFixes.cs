/*
 * Provides lookup and storage helpers for airport gates, helipads, ILS components and navigation
 * fixes as one part of the partial DataMgr class. Gate and helipad reads first resolve an ICAO
 * code to an airport in the in-memory BaseAirports list, then query the base database by that
 * airport's Id. ILS, DME and glide-slope reads query the dynamic database by Id. Navigation-fix
 * lookups run only over the in-memory NavFixes collection, and GetWaypoint upgrades a matched fix
 * to a fuller record. Each database method opens its own connection, and the using block disposes
 * it before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        #region Gates
        public static List<Gate> GetGates(string AptIcao)
        {
            List<Gate> cps;
            using(P2ADataDB coll = new P2ADataDB(P2ABaseDBConnString))
            {
                // An ICAO code with no matching airport gives an empty list rather than null, so
                // callers can iterate the result without a null check.
                Airport apt = BaseAirports.Where(a => a.ICAO == AptIcao).FirstOrDefault();
                if(apt != null)
                {
                    cps = coll.Gates.Where(c => c.AirportId == apt.Id).ToList();
                }
                else
                {
                    cps = new List<Gate>();
                }
                coll.Close();
                coll.Dispose();
            }
            return cps;
        }
        public static bool AddAptGatesToDB(Airport apt)
        {
            // Rejects a null airport or one with no taxi paths or taxi points; the gate list
            // itself is not checked, so an empty _Gates commits an empty transaction and returns
            // true.
            if(apt == null || apt._TaxiPaths.Count == 0 || apt.TaxiPts.Count == 0)
            {
                return false;
            }
            using(P2ADataDB coll = new P2ADataDB(P2ABaseDBConnString))
            {
                DataConnectionTransaction t = coll.BeginTransaction();
                try
                {
                    foreach(Gate gate in apt._Gates)
                    {
                        // Each insert returns the identity the database assigned, and it is
                        // written back so the in-memory Gate objects carry their stored Id.
                        long cpId = coll.InsertWithInt64Identity(gate);
                        gate.Id = cpId;
                    }
                }
                catch(Exception e)
                {
                    // Any failed insert rolls back every gate already inserted in this call, so
                    // the database keeps either all of this airport's gates or none of them.
                    coll.RollbackTransaction();
                    coll.Close();
                    coll.Dispose();
                    return false;
                }
                coll.CommitTransaction();
                coll.Close();
                coll.Dispose();
                return true;
            }
        }
        public static bool RemoveAptGatesFromDB(long aptId)
        {
            try
            {
                using(P2ADataDB coll = new P2ADataDB(P2ABaseDBConnString))
                {
                    // Removes every gate row for the airport in one statement; it returns true
                    // even when no rows match, and false only when an exception is thrown, such as
                    // a connection failure.
                    coll.Gates.Delete(p => p.AirportId == aptId);
                    coll.Close();
                    coll.Dispose();
                    return true;
                }
            }
            catch(Exception e)
            {
                return false;
            }
        }
        #endregion
        #region Helipads
        public static List<Helipad> GetHelipads(string AptIcao)
        {
            List<Helipad> hps;
            using(P2ADataDB coll = new P2ADataDB(P2ABaseDBConnString))
            {
                Airport apt = BaseAirports.Where(a => a.ICAO == AptIcao).FirstOrDefault();
                if(apt != null)
                {
                    hps = coll.Helipads.Where(h => h.AirportId == apt.Id).ToList();
                }
                else
                {
                    hps = new List<Helipad>();
                }
                // ApplyNumandSide runs on each loaded helipad before the list is handed back,
                // including when the list is empty.
                hps.ForEach(h => h.ApplyNumandSide());
                coll.Close();
                coll.Dispose();
            }
            return hps;
        }
        #endregion
        #region ILS
        internal static ILS GetILS(long ilsId)
        {
            using(P2ADataDB coll = new P2ADataDB(P2ADynamicDBConnString))
            {
                // Returns null when no ILS has this Id.
                ILS i = coll.ILSs.Where(l => l.Id == ilsId).FirstOrDefault();
                coll.Close();
                coll.Dispose();
                return i;
            }
        }
        internal static List<ILS> GetILSs(long rwId)
        {
            List<ILS> ilss;
            using(P2ADataDB coll = new P2ADataDB(P2ADynamicDBConnString))
            {
                ilss = coll.ILSs.Where(i => i.RunwayId == rwId).ToList();
                coll.Close();
                coll.Dispose();
            }
            return ilss;          
        }
        internal static List<DME> GetDMEs(long ilsId)
        {
            List<DME> dmes;
            using(P2ADataDB coll = new P2ADataDB(P2ADynamicDBConnString))
            {
                // DME and glide-slope rows link to an ILS through IlsId, while ILS rows link to a
                // runway through RunwayId, so a runway's full set takes GetILSs followed by these
                // per-ILS calls.
                dmes = coll.DMEs.Where(e => e.IlsId == ilsId).ToList();
                coll.Close();
                coll.Dispose();
            }
            return dmes;
        }
        internal static List<GlideSlope> GetGlideSlopes(long ilsId)
        {
            List<GlideSlope> gss;
            using(P2ADataDB coll = new P2ADataDB(P2ADynamicDBConnString))
            {
                gss = coll.GlideSlopes.Where(g => g.IlsId == ilsId).ToList();
                coll.Close();
                coll.Dispose();
            }
            return gss;          
        }
        #endregion
        #region NavData
        public static Wpt GetWaypoint(string Ident, string CntryCode)
        {
            // The fix is matched on ident and country only to learn its Type. Airports, VORs and
            // NDBs are then fetched again so that the Wpt wraps the fuller record. An unmatched
            // pair returns null.
            NavFix fix = NavFixes.Where(n => n.Ident == Ident && n.Country == CntryCode).FirstOrDefault();
            if(fix == null) return null;
            switch(fix.Type)
            {
                case NavFixType.Airport:
                    Airport apt = GetAirport(Ident, CntryCode);
                    return new Wpt(apt);
                case NavFixType.VOR:
                    VOR vor = GetVOR(Ident, CntryCode);
                    return new Wpt(vor);
                case NavFixType.NDB:
                // Both NDB kinds share one branch, and any other fix type wraps the NavFix itself.
                case NavFixType.ConsolidatedNDB:
                    NDB ndb = GetNDB(Ident, CntryCode);
                    return new Wpt(ndb);
                default:
                    return new Wpt(fix);
            }
        }
        public static NavFix GetNavFix(string Ident, string CntryCode)
        {
            if(Ident == null) return null;
            // A null or empty country code falls back to the first fix with that ident, which can
            // come from any country when an ident repeats.
            if(String.IsNullOrEmpty(CntryCode))
            {
                return NavFixes.Where(n => n.Ident == Ident).FirstOrDefault();
            }
            else
            {
                return NavFixes.Where(n => n.Ident == Ident && n.Country == CntryCode).FirstOrDefault();
            }
        }
        public static NavFix GetNavFix(long fixId)
        {
            return NavFixes.Where(n => n.Id == fixId).FirstOrDefault();
        }
        public static NavFix GetNavFix(string Identifier)
        {
            return NavFixes.Where(n => n.Ident == Identifier).FirstOrDefault();
        }
        public static NavFix GetNavFix(GeoPoint Pos)
        {
            return NavFixes.Where(n => n.Pos == Pos).FirstOrDefault();
        }
        public static NavFix GetNavFix(string ident, GeoPoint Pos)
        {
            if(String.IsNullOrEmpty(ident) || Pos == null || Pos.IsEmpty) return null;
            // When several fixes share an ident, the one closest to Pos is returned; with matches
            // at distances 40 and 900, the one at 40 wins.
            return NavFixes.Where(n => n.Ident == ident).OrderBy(n => Pos.distanceFrom(n.Pos)).FirstOrDefault();
        }
        public static NavFix GetNearestNavFix(string Identifier, GeoPoint Pos)
        {
            if(String.IsNullOrEmpty(Identifier) || Pos == null || Pos.IsEmpty) return null;
            // Identifier is used as a regular-expression pattern rather than an exact ident.
            // Unless it is anchored, it can match anywhere in an ident, so "AB" matches "XABY".
            // The nearest match is returned.
            return NavFixes.Where(n => Regex.IsMatch(n.Ident, Identifier)).OrderBy(n => Pos.distanceFrom(n.Pos)).FirstOrDefault();
        }
        public static List<NavFix> GetNavFixesInRange(GeoPoint pos, int range)
        {
            return NavFixes.Where(f => pos.isWithin(f.Pos, range)).ToList();
        }
        public static List<NavFix> GetNavFixesAlongPath(GeoPoint Pos1, GeoPoint Pos2, double DistanceOffCenterline)
        {
            // The final true is passed through to onPath, and Distinct drops entries that NavFix's
            // equality treats as duplicates.
            return NavFixes.Where(f => f.onPath(Pos1, Pos2, DistanceOffCenterline, true)).Distinct().ToList();
        }
        #endregion
    }
}
