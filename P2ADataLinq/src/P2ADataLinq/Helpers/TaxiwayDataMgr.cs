using LinqToDB;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;

using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Helpers
{
    public partial class TaxiwayDataMgr
    {
        private static bool isRunning;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public static int taxiwaysDone = 0;

        private static long CountAptPaths = 0;

        private static long CountAptPoints = 0;

        private static long CountAptPaths_PortablePublishedTaxiway = 0;

        private static long CountAptPoints_PortablePublishedTaxiway = 0;

        private static List<TaxiPath> TaxiPaths = new List<TaxiPath>();

        private static List<TaxiPoint> TaxiPoints = new List<TaxiPoint>();

        private static List<TaxiPathTaxiPoint> TaxiPathPoints = new List<TaxiPathTaxiPoint>();

        private static List<TaxiPoint> TaxiParkings = new List<TaxiPoint>();

        private static List<Gate> GatePoints = new List<Gate>();

        private static Dictionary<string, List<string>> TaxiPathCache = new Dictionary<string, List<string>>();

        /// <summary>
        /// Delete all taxipaths and taxipoints
        /// </summary>
        /// <returns></returns>
        public static bool ClearAllTaxiways()
        {
            int count = 0;
            using (P2ADataDB db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                count += db.TaxiPathTaxiPoints.Delete();
                count += db.TaxiPoints.Delete();
            }
            string updateString = "DELETE FROM taxipath";
            count += DataMgr.ExecuteNonQuery(updateString, true);
            updateString = "DELETE FROM taxipath_modifydate";
            count += DataMgr.ExecuteNonQuery(updateString, true);
            updateString = "DELETE FROM taxipoint_modifydate";
            count += DataMgr.ExecuteNonQuery(updateString, true);
            // True if any of the statements removed at least one row; already empty tables
            // give false.
            return (count > 0);
        }//ClearAllTaxiways

        /// <summary>
        /// Delete all taxipaths and taxipoints by ICAO
        /// </summary>
        /// <param name="ICAO"></param>
        /// <returns></returns>
        public static bool ClearAptTaxiways(string ICAO)
        {
            // A null or empty ICAO returns false without touching the database.
            if (string.IsNullOrEmpty(ICAO)) return false;
            long AptId = DataMgr.GetBaseAirport(ICAO).Id;

            using (P2ADataDB db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                //delete taxipaths
                var taxiPathIDs = db.TaxiPaths
                    .Where(tp => tp.AirportId == AptId)
                    .Select(tp => tp.Id)
                    .ToList();

                // Point ids are read from the link rows before those rows are deleted, because the
                // link table is the only place that ties a point to a path.
                var taxiPointIDs = db.TaxiPathTaxiPoints
                    .Where(tpp => taxiPathIDs.Contains(tpp.TaxiPathsId))
                    .Select(tpp => tpp.TaxiPointsId)
                    .ToList();

                int count = 0;
                // Link rows go first, then paths, then points, so no remaining link row points at
                // a removed path or point.
                count += db.TaxiPathTaxiPoints.Where(tpp => taxiPathIDs.Contains(tpp.TaxiPathsId)).Delete();

                // Every path of the airport is removed here, with its link rows and points above.
                count += db.TaxiPaths.Where(tp => tp.AirportId == AptId).Delete();

                count += db.TaxiPoints.Where(tp => taxiPointIDs.Contains(tp.Id)).Delete();

                db.Close();
                db.Dispose();

                // The count adds up the rows removed from all three tables, so false means nothing
                // matched anywhere.
                return (count > 0);
            }
        }

        /// <summary>
        /// Delete all taxipaths and taxipoints not modified by the user
        /// </summary>
        /// <returns></returns>
        public static bool ClearUnmodifiedTaxiways()
        {
            using (P2ADataDB db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                int count = 0;
                //delete taxipath-taxipoint that don't in modified taxipath
                var ModTaxiPathIds = db.TaxiPaths
                    .Where(tp => (tp.UserModified == true))
                    .Select(tpp => tpp.Id)
                    .ToList();

                // These are the points linked to paths the user has not modified, and these points
                // are the ones deleted below, unless a modified path still uses them.
                var validTaxiPointIds = db.TaxiPathTaxiPoints
                    .Where(tpp => ModTaxiPathIds.Contains(tpp.TaxiPathsId) == false)
                    .Select(tpp => tpp.TaxiPointsId)
                    .ToList();

                //delete invalid taxipath-taxipoint
                count += db.TaxiPathTaxiPoints
                    .Where(tpp => ModTaxiPathIds.Contains(tpp.TaxiPathsId) == false)
                    .Delete();

                //delete invalid taxipath
                count += db.TaxiPaths
                    .Where(tp => ModTaxiPathIds.Contains(tp.Id) == false)
                    .Delete();

                //delete invalid taxipoint
                count += db.TaxiPoints
                    .Where(tp => validTaxiPointIds.Contains(tp.Id)
                        && !db.TaxiPathTaxiPoints.Any(tpp => tpp.TaxiPointsId == tp.Id))
                    .Delete();

                db.Close();
                db.Dispose();

                return (count > 0);
            }
        }
    }
}
