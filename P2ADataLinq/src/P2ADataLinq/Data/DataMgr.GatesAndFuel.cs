/*
 * Reads and deletes airspace, gate, controller and fuel records through a new P2ADataDB connection
 * for each call, against the base database or, for airspaces, optionally the dynamic one. Each
 * delete runs in a transaction. Any exception rolls it back and is rethrown, otherwise it is
 * committed. Deleting controllers also refreshes the cached CenterControllers list and rereads the
 * user-defined controllers. If any user controllers remain, it calls SetACtlrForGateDB0 and then
 * ReplaceATCCtlrsWithUserDefinedCtlrs to link them again. Fuel point lookups by airport first
 * resolve the airport through BaseAirports, so an unknown ICAO code returns an empty list without
 * opening a connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using LinqToDB;
using LinqToDB.Data;
using NLog;
using P2ADataLinq.DataModel;
using DataTable = System.Data.DataTable;
using static System.String;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        /// <summary>
        /// Returns the airspaces linked to ctlrId through the AirspaceATCControllers link table.
        /// With baseDBOnly false the dynamic database is read and IsBuiltIn keeps its loaded value;
        /// with true the base database is read and every result is marked IsBuiltIn.
        /// </summary>
        internal static List<Airspace> GetAirspacesForCtlr(long ctlrId, bool baseDBOnly)
        {
            string ConnString;
            if (baseDBOnly == false)
                ConnString = DataMgr.P2ADynamicDBConnString;
            else
                ConnString = P2ABaseDBConnString;

            using (P2ADataDB db = new P2ADataDB(ConnString))
            {
                // The two from clauses are joined by the AirspaceId match, so each link row yields
                // one airspace. Two link rows for the same pair would return that airspace twice.
                List<Airspace> retVal = (from airspaceCtlr in db.AirspaceATCControllers
                                         from a in db.Airspaces
                                         where airspaceCtlr.ATCControllerId == ctlrId
                                            && a.Id == airspaceCtlr.AirspaceId
                                         select a).ToList();

                if (baseDBOnly)
                    retVal.ForEach(a => a.IsBuiltIn = true);
                db.Close();
                db.Dispose();
                return retVal;
            }
        }





        /// <summary>
        /// Static, so a single selected gate is shared by every caller in the process.
        /// </summary>
        public static Gate SelectedGate { get; set; }

        #region Public Writes

        /// <summary>
        /// A null list deletes every row in the Gates table. A non-null list deletes only the rows
        /// whose Id it contains, so an empty list deletes nothing. The commit is reached only when
        /// the try block completes.
        /// </summary>
        public static void DeleteGatesFromBaseDB(List<Gate> Gates)
        {
            using (P2ADataDB db = new P2ADataDB(P2ABaseDBConnString))
            {
                DataConnectionTransaction transaction = db.BeginTransaction();
                try
                {
                    if (Gates == null)
                    {
#pragma warning disable CS0219 // Variable is assigned but its value is never used
                        int deletedCnt = db.Gates.Delete();
#pragma warning restore CS0219 // Variable is assigned but its value is never used
                    }
                    else
                    {
                        // The Ids are copied into a plain list so that LinqToDB can turn Contains
                        // into an IN filter in the generated SQL, rather than reading each Gate
                        // object.
                        List<long> Ids = Gates.Select(x => x.Id).ToList();
                        int deletedCnt = db.Gates.Where(x => Ids.Contains(x.Id)).Delete();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure rolls back the whole delete and is rethrown to the caller.
                    db.RollbackTransaction();
                    db.Close();
                    db.Dispose();
                    throw;
                }

                db.CommitTransaction();
                db.Close();
                db.Dispose();

            }
        }

        /// <summary>
        /// Deletes the one Gates row whose Id equals gate.Id, in its own transaction. If no row
        /// matches, nothing is deleted and the transaction still commits.
        /// </summary>
        public static void DeleteGateFromBaseDB(Gate gate)
            {
            P2ADataDB db = new P2ADataDB(P2ABaseDBConnString);
            try
                {
                DataConnectionTransaction transaction = db.BeginTransaction();
                try
                    {
                    int deletedCnt = db.Gates.Where(x => x.Id == gate.Id).Delete();
                    }
                catch (Exception ex)
                    {
                    db.RollbackTransaction();
                    db.Close();
                    db.Dispose();
                    throw;
                    }
                db.CommitTransaction();
                db.Close();
                db.Dispose();
                }

            finally
                {
                db.Dispose();
                }
            }

        public static void DeleteControllersFromBaseDB(List<ATCController> Ctlrs)
        {
            using (P2ADataDB db = new P2ADataDB(P2ABaseDBConnString))
            {
                DataConnectionTransaction transaction = db.BeginTransaction();
                try
                {
                    // Ctlrs must not be null; a null list throws here, which is caught, rolled
                    // back and rethrown to the caller like any other failure.
                    List<long> Ids = Ctlrs.Select(x => x.Id).ToList();
                    int deletedCnt = db.ATCControllers.Where(x => Ids.Contains(x.Id)).Delete();
                }
                catch (Exception ex)
                {
                    db.RollbackTransaction();

                    db.Close();
                    db.Dispose();
                    throw;

                }

                db.CommitTransaction();

                // Refreshed only after a successful commit; when the delete fails and rolls back,
                // the method throws and this cached list keeps its old contents.
                CenterControllers = db.ATCControllers.Where(x => x.type == (long)P2AEnums.ATCCtlrType.Center).ToList();

                db.Close();
                db.Dispose();
            }


            // Reached only after a successful commit, because a failed delete rethrows above. It
            // reloads UserDefinedCtlrs, which the Count check below reads.
            ReadUserCtlrs();

            // we may have delete ctlrs that were links for free flights, 
            // so if there are users ctlrs left, put them back where they belong
            if(UserDefinedCtlrs.Count > 0)
                {
                SetACtlrForGateDB0();
                ReplaceATCCtlrsWithUserDefinedCtlrs("");
                }
            }



        #endregion



        #region Public Reads


        
        /// <summary>
        /// Looks up the airport by an equality match on icao. If found, returns every fuel point
        /// whose AirportId equals that airport's Id, which may be an empty list.
        /// </summary>
        public static List<FuelPoint> GetFuelPoints(string AptIcao)
        {
            Airport apt = BaseAirports.Where(x => x.icao == AptIcao).FirstOrDefault();
            if (apt != null)
            {
                using (P2ADataDB db = new P2ADataDB(P2ABaseDBConnString))
                {
                    List<FuelPoint> retVal = db.FuelPoints.Where(x => x.AirportId == apt.Id).ToList();
                    db.Close();
                    db.Dispose();
                    return retVal;
                }
            }
            else
                return new List<FuelPoint>();
            
        }

        /// <summary>
        /// Returns null when no fuel point has this Id, since FirstOrDefault yields the default for
        /// an empty result.
        /// </summary>
        internal static FuelPoint GetFuelPoint(long Id)
        {
           P2ADataDB db = new P2ADataDB(P2ABaseDBConnString);
            try
            {
                FuelPoint retVal = db.FuelPoints.Where(x => x.Id == Id).FirstOrDefault();
                db.Close();
                db.Dispose();
                return retVal;
            }
            finally
            {
                db.Dispose();
            }
        }

        /// <summary>
        /// Id is a fuel point Id, not a Fuel Id. The result is every Fuel row attached to that
        /// point, or an empty list when there are none.
        /// </summary>
        internal static List<Fuel> GetFuel(long Id)
        {
            P2ADataDB db = new P2ADataDB(P2ABaseDBConnString);
            try
            {
                List<Fuel> retVal = db.Fuels.Where(x => x.FuelPointId == Id).ToList();
                db.Close();
                db.Dispose();
                return retVal;
            }
            finally
            {
                db.Dispose();
            }
        }

#endregion

        
    }
}
