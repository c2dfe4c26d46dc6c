/*
 * Keeps a static airline cache, filled from DataMgr on first use, and serves it whole, filtered to
 * favorites, or filtered to an airport's gate codes. It can also write the cache back as CSV
 * lines. Each member refills the cache while it is empty, so call order doesn't matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using P2ADataLinq.Data;
using System.IO;
using P2ADataLinq.DataModel;
using NLog;

namespace P2ADataLinq
{
    public class AirlineMgr
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// If DataMgr yields an empty list, every access asks DataMgr again.
        /// </summary>
        private static List<Airline> _airlines = new List<Airline>();

        public static List<Airline> Airlines {
            get {
                if (_airlines.Count == 0) _airlines = DataMgr.Airlines;
                return _airlines;
            }
        }

        public static List<Airline> FavoriteAirlines {
            get
            {
                if (_airlines.Count == 0) _airlines = DataMgr.Airlines;
                // A new list, so callers who change it leave the cache intact.
                List<Airline> air = new List<Airline>();
                foreach (Airline f in _airlines.Where(_ => _.Favorite == true).ToList()) air.Add(f);
                return air;
            }
        }

        public static List<Airline> AssignedAirlines(Airport apt)
        {
            if (_airlines.Count == 0) _airlines = DataMgr.Airlines;
            // Merges the codes from all gates; the results keep the cache's order.
            var codes = apt._Gates.SelectMany(_ => _.AirlineCodes).ToList();
            return _airlines.Where(_ => codes.Contains(_.Code)).ToList();
        }
            
      

        public static object SaveAirlineCodes()
        {
            string filePath = DataMgr.DataPath + @"\" + Constants.AirlineCodes;
            // Nothing is written unless the file already exists.
            if (File.Exists(filePath))
            {

                StringBuilder sb = new StringBuilder();
                // Loads the cache from DataMgr when it is empty, then writes the cached list.
                if (_airlines.Count == 0) _airlines = DataMgr.Airlines;
                foreach (Airline air in _airlines)
                {
                    _=sb.AppendLine(air.ToCSV());
                }

                try
                {
                    // Deleting and then appending replaces the content; a failure is only logged.
                    File.Delete(filePath);
                    File.AppendAllText(filePath, sb.ToString());
                }
                catch (Exception ex)
                {
                    logger.Error(@"SaveCodes():" + ex.ToString());
                }
            }

            // Always null, whether or not the write ran.
            return null;
        }
    }
}
