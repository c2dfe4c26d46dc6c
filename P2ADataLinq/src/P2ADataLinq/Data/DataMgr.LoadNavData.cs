/*
 * Copies navigation data from two databases into shared static lists on DataMgr. Airspaces and
 * boundary points from the base database fill the Ctr lists, and those from the dynamic database
 * fill Airspaces and BoundaryPoints. LoadNavData then clears the ARTCC field and reads the
 * property again. FillAirways loads fixes, segments and airways only once, guarded by
 * AirwaysLoaded.
 */
using System.Linq;
using System.Threading.Tasks;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data
{
  static public partial class DataMgr
  {
    #region general
    static public async Task LoadNavData()
    {
      #region Static Data
      using (var P2ADataDB = new P2ADataDB(P2ABaseDBConnString))
      {
        DataMgr.CtrAirspaces = P2ADataDB.Airspaces.ToList();
        // The Count check skips airspaces without points, which also keeps the index Count - 1
        // valid.
        DataMgr.CtrAirspaces.ForEach(s => {
          // Zur besseren Darstellung werden vorhandene geschlossene Linien 
          // ganz leicht geöffnet (nur ein Zentimeter in Lattitude)
          if (s.BoundaryPoints.Count > 0 && s.BoundaryPoints[0] == s.BoundaryPoints[s.BoundaryPoints.Count - 1])
            s.LastBoundaryPoint.Latitude = s.LastBoundaryPoint.Latitude - 0.001;
        });
        DataMgr.CtrBoundaryPoints = P2ADataDB.BoundaryPoints.ToList();

        P2ADataDB.Close(); 
        P2ADataDB.Dispose();
      }

      using (var P2ADataDB = new P2ADataDB(P2ADynamicDBConnString))
      {
        DataMgr.Airspaces = P2ADataDB.Airspaces.ToList();
        DataMgr.BoundaryPoints = P2ADataDB.BoundaryPoints.ToList();

        P2ADataDB.Close();
        P2ADataDB.Dispose();
      }
      #endregion Static Data

      // Lese die ARTCCs für dynamische Aktualisierung auf der Karte
      _ARTCCAirspaces = null;
      // The value is unused; reading the property right after nulling its field makes its getter
      // run now.
      var airspaces = DataMgr.ARTCCAirspaces;
    }

    static private async Task FillAirways()
    {
      using (var P2ADataDB = new P2ADataDB(P2ADynamicDBConnString))
      {
        // Once the flag is set, later calls skip the queries but still open a connection.
        if (!DataMgr.AirwaysLoaded)
        {
          DataMgr.NavFixes        = P2ADataDB.NavFixes.ToList();
          DataMgr.AirwaySegments  = P2ADataDB.AirwaySegments.ToList();
          DataMgr.Airways         = P2ADataDB.Airways.Select(x => x).ToList();
          DataMgr.AirwaysLoaded   = true;
        }
        P2ADataDB.Close();
        P2ADataDB.Dispose();
      }
    }
    #endregion general
  }
}
