/*
 * Holds the airline and airport lookup data shared by the manager's static members. Airlines
 * round-trip through a pipe-delimited file under DataPath. Airports are loaded from two databases:
 * the dynamic one fills Airports and the base one fills BaseAirports. Most lookups search Airports
 * first and fall back to BaseAirports, marking base results with IsFromBaseDB. LoadAirports must
 * run before the position and id lookups, since only GetAirport(string) reloads an empty list
 * itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LinqToDB;
using NLog;
using Microsoft.VisualBasic.FileIO;
using Airport = P2ADataLinq.DataModel.Airport;
using NavFix = P2ADataLinq.DataModel.NavFix;
using P2ADataDB = P2ADataLinq.DataModel.P2ADataDB;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        /// <summary>
        /// Does nothing when the list is null or empty, so an empty list leaves the existing file
        /// in place. Otherwise it writes one ToCSV line per airline. The old file is deleted first
        /// because AppendAllText would otherwise add to its contents rather than replace them.
        /// </summary>
        public static void SaveAirlines()
        {
            if (Airlines != null)
            {
                if (Airlines.Count > 0)
                {
                    try
                    {

                        var AirlinesPath = DataPath + @"Airlines.csv";
                        StringBuilder sbAirlines = new StringBuilder();
                        foreach (var al in Airlines)
                        {
                            sbAirlines.AppendLine(al.ToCSV());
                        }

                        if (File.Exists(AirlinesPath))
                        {
                            File.Delete(AirlinesPath);
                        }

                        File.AppendAllText(AirlinesPath, sbAirlines.ToString());
                    }
                    catch (Exception ex)
                    {
                        classLogger.Error("Error Saving Airlines: " + ex.ToString());
                    }
                }
            }
        }

        static bool LoadAirlines()
        {
            // The list is reset before the file check, so a missing file leaves an empty list
            // rather than stale entries. The method returns true in every case that does not
            // throw.
            _Airlines = new List<Airline>();
            var AirlinesPath = DataPath + @"Airlines.csv";
            if (File.Exists(AirlinesPath))
            {
                using (TextFieldParser parser = new TextFieldParser(AirlinesPath))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.Delimiters = new string[] { "|" };
                    while (!parser.EndOfData)
                    {
                        //Processing row
                        string[] fields = parser.ReadFields();
                        // Rows with a blank first field are skipped. Every other row must have at
                        // least five fields, and the fifth must parse as a boolean, or ReadFields'
                        // result indexing or bool.Parse throws.
                        if (!string.IsNullOrEmpty(fields[0]))
                        {
                            Airline al = new Airline()
                            {
                                Code = fields[0],
                                Name = fields[1],
                                CallSign = fields[2],
                                Country = fields[3],
                                Favorite = bool.Parse(fields[4])
                            };
                            _Airlines.Add(al);
                        }

                    }
                    parser.Close();
                }
            }
            return true;

        }
        /// <summary>
        /// Both lists are replaced wholesale on each call. Any exception is caught here, so on
        /// failure one or both lists may still hold their previous value or null.
        /// </summary>
        public static void LoadAirports()
        {
            try
            {
                using (P2ADataDB Db = new P2ADataDB(P2ADynamicDBConnString))
                {

                    Airports = Db.Airports.ToList();

                    Db.Close();
                    Db.Dispose();
                }
                using (P2ADataDB Db = new P2ADataDB(P2ABaseDBConnString))
                {
                    BaseAirports = Db.Airports.ToList();
                    Db.Close();
                    Db.Dispose();
                }
                // Base entries flagged NonAIRAC are appended to Airports and marked as
                // base-sourced, so later dynamic lookups can return them. Matching NavFixes are
                // added only when NavFixes is already populated, so it must be loaded first for
                // these airports to appear there.
                if (AppSettings.DisplayNonAIRACAirports)
                {
                    var apts = (from Apt in BaseAirports where Apt.NonAIRAC == true select Apt).ToList();
                    apts.ForEach(apt => apt.IsFromBaseDB = true);
                    Airports.AddRange(apts);

                    if (NavFixes.Count > 0)
                    {
                        foreach (var apt in apts)
                        {
                            NavFixes.Add(new NavFix(apt));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Tries a case-insensitive match on AirportName, then an exact, case-sensitive match on
        /// FAA_Code. A call with a single string argument binds to the GetAirport(string) overload
        /// instead, because C# prefers the candidate that needs no omitted optional argument.
        /// </summary>
        public static Airport GetAirport(string AptName, double Range = 0)
        {
            if (string.IsNullOrEmpty(AptName))
                return null;
            Airport Apt = null;
            if (Range == 0)
            {
                Range = 500;
            }
            Apt = Airports.Where(c => c.AirportName.Equals(AptName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (Apt == null)
                Apt = Airports.Where(c => c.FAA_Code == AptName).FirstOrDefault();
            return Apt;
        }

        /// <summary>
        /// Gets the Airport by ICAO code with K+ Regional code
        /// </summary>
        /// <param name="IcaoCode"></param>
        /// <returns></returns>
        public static Airport GetAirport(string IcaoCode)
        {
            if (string.IsNullOrEmpty(IcaoCode))
                return null;
            // Input is normalised before matching. For example, "jfk" becomes "JFK" and then
            // "KJFK", which is compared with P2A_Code.
            IcaoCode = IcaoCode.ToUpper();
            Airport Apt = null;

            if (IcaoCode.Length == 3)//FAA - convert to full IcaoCode
            {
                IcaoCode = "K" + IcaoCode;
            }
            // This is the only lookup that loads airports on demand when the list is empty. Any
            // base-database hit is flagged IsFromBaseDB so callers can tell where it came from.
            if (Airports == null || Airports.Count() == 0)
                LoadAirports();
            if (Airports == null)
            {
                return null;
            }

            Apt = Airports.Where(c => c.P2A_Code == IcaoCode).FirstOrDefault();
            if (Apt == null)
            {
                Apt = BaseAirports.Where(c => c.P2A_Code == IcaoCode).FirstOrDefault();
                if (Apt != null)
                {
                    Apt.IsFromBaseDB = true;
                }
            }

            return Apt;
        }

        public static Airport GetAirport(string ICAOCode, string CntryCode)
        {
            if (string.IsNullOrEmpty(CntryCode))
                return Airports.Where(c => c.P2A_Code == ICAOCode).FirstOrDefault();
            else
                return Airports.Where(c => c.P2A_Code == ICAOCode).FirstOrDefault();

        }




        /// <summary>
        /// Returns the airport nearest to Pos among those strictly closer than range, in whatever
        /// units GetDistanceFrom uses. Every airport's distance is computed on each call.
        /// </summary>
        public static Airport GetNearbyBravoAirspaceAirport(GeoPoint Pos, double range)
        {
            return (from Apt in Airports where Apt.Location.GetDistanceFrom(Pos) < range orderby Apt.Location.GetDistanceFrom(Pos) select Apt).FirstOrDefault();
        }

        /// <summary>
        /// Among entries sharing the code, picks the one nearest Pos.
        /// </summary>
        public static Airport GetAirport(string IcaoCode, GeoPoint Pos)
        {
            Airport Apt = null;
            Apt = (from c in Airports where c.P2A_Code ==  IcaoCode  orderby c.Location.GetDistanceFrom(Pos) select c).FirstOrDefault();
            if (Apt == null)
            {
                Apt = (from c in Airports where c.P2A_Code == IcaoCode orderby c.Location.GetDistanceFrom(Pos) select c).FirstOrDefault();
            }

            // As a fallback for a four-character code starting with K, matches any entry whose
            // P2A_Code is a suffix of it. For example, "KSFO" can match an entry coded "SFO".
            if (Apt == null)
            {
                if (!string.IsNullOrEmpty(IcaoCode))
                {
                    if (IcaoCode.StartsWith("K"))
                    {
                        if (IcaoCode.Length == 4)
                        {
                            Apt = (from c in Airports where c.P2A_Code != null && IcaoCode.EndsWith(c.P2A_Code) orderby c.Location.GetDistanceFrom(Pos) select c).FirstOrDefault();
                        }
                    }
                }
            }
            // A three-character code is treated as FAA and matched against the end of FAA_Code,
            // again taking the entry nearest Pos.
            if(Apt == null)
            {
                if (!string.IsNullOrEmpty(IcaoCode))
                {
                    if (IcaoCode.Length == 3)//Must be FAA?
                    {
                        Apt = (from c in Airports where (c.FAA_Code != null && c.FAA_Code.EndsWith(IcaoCode)) orderby c.Location.GetDistanceFrom(Pos) select c).FirstOrDefault();
                    }

                }
            }

            return Apt;
        }

        public static Airport GetAirport(long aptId)
        {
            return Airports.Where(c => c.AptId == aptId).FirstOrDefault();
        }




        /// <summary>
        /// Exact, case-sensitive match against the dynamic list only, with no K prefixing and no
        /// base fallback.
        /// </summary>
        public static Airport GetDynamicAirport(string IcaoCode)
        {
            return (from Apt in Airports where Apt.P2A_Code == IcaoCode select Apt).FirstOrDefault();
        }

        /// <summary>
        /// Takes the first base airport in list order that is strictly within 25 distance units,
        /// which is not necessarily the nearest one.
        /// </summary>
        public static Airport GetBaseAirport(GeoPoint Pos)
        {
            Airport Apt = null;
            Apt = (from Apts in BaseAirports.ToList() where Apts.Location.GetDistanceFrom(Pos) < 25 select Apts).FirstOrDefault();
            if (Apt != null)
            {
                Apt.IsFromBaseDB = true;
            }
            return Apt;
        }
        /// <summary>
        /// Fallbacks run in order: exact code, then a K-prefixed four-character code matched by
        /// suffix, then a three-character code retried with a K prefix. For example, "LAX" first
        /// fails as an exact code and then recurses as "KLAX". The recursive input is four
        /// characters long, so it cannot prefix again and the recursion stops after one level.
        /// </summary>
        public static Airport GetBaseAirport(string IcaoCode)
        {
            if (string.IsNullOrEmpty(IcaoCode))
                return null;

            Airport Apt = null;
            Apt = (from Apts in BaseAirports where Apts.P2A_Code == IcaoCode select Apts).FirstOrDefault();
            if (Apt == null && !string.IsNullOrEmpty(IcaoCode))

            {
                if (IcaoCode.StartsWith("K"))
                {
                    if (IcaoCode.Length == 4)
                    {
                        Apt = (from c in BaseAirports where c.P2A_Code != null && IcaoCode.EndsWith(c.P2A_Code) select c).FirstOrDefault();
                    }
                }

            }
            if (Apt == null)
            {
                if (IcaoCode.Length == 3)
                {
                    Apt = GetBaseAirport("K" + IcaoCode);
                }
            }
            if (Apt != null)
            {
                Apt.IsFromBaseDB = true;
            }
            return Apt;
        }


        /// <summary>
        /// Removes every base entry with this id and appends the first one found back. Duplicates
        /// collapse to a single entry, which then sits at the end of BaseAirports. The return value
        /// is that same entry, or null when the id is absent.
        /// </summary>
        public static Airport RefreshBaseAirport(long aptId)
        {
            Airport Apt = null;
            Apt = (from Apts in BaseAirports where Apts.AptId == aptId select Apts).FirstOrDefault();
            if (Apt != null)
            {
                var house = BaseAirports.RemoveAll(apt => apt.AptId == aptId);
                BaseAirports.Add(Apt);
            }

            return (from Apts in BaseAirports where Apts.AptId == aptId select Apts).FirstOrDefault();
        }
        public static Airport GetBaseAirport(long aptId)
        {
            Airport Apt = null;
            Apt = (from Apts in BaseAirports where Apts.AptId == aptId select Apts).FirstOrDefault();
            if (Apt != null)
            {
                Apt.IsFromBaseDB = true;
            }
            return Apt;
        }


        /// <summary>
        /// Entries with a null P2A_Code are skipped. Without Pos, results keep the order of
        /// the dynamic list followed by the base list.
        /// </summary>
        public static List<Airport> GetAirportsStartingWith(string ICAO, GeoPoint Pos, int MaxApts)
        {
            // The prefix test is case-sensitive on P2A_Code. Dynamic matches come before base
            // matches, and base matches are flagged before merging.
            var Apts = (from Apt in Airports where Apt.P2A_Code != null && Apt.P2A_Code.StartsWith(ICAO) select Apt).ToList();

            var baseapts = (from Apt in BaseAirports where Apt.P2A_Code != null && Apt.P2A_Code.StartsWith(ICAO) select Apt).ToList();

            baseapts.ForEach(apt => apt.IsFromBaseDB = true);
            Apts.AddRange(baseapts);

            // With a position, the merged list is sorted nearest-first before MaxApts is applied,
            // so base airports can outrank dynamic ones.
            if (Pos != null)
            {
                return Apts.OrderBy(apt => apt.Location.GetDistanceFrom(Pos)).Take(MaxApts).ToList();
            }

            return Apts.Take(MaxApts).ToList();
        }

        /// <summary>
        /// Dynamic list only. Results keep list order and are not sorted by distance.
        /// </summary>
        public static List<Airport> GetAirportsWithinRange(GeoPoint Pos, double Range)
        {
            return (from Apt in Airports where Apt.Location.GetDistanceFrom(Pos) < Range select Apt).ToList();
        }

        public static Airport GetNearestAirport(GeoPoint Pos)
        {
            if (Pos == null || Pos.IsEmpty)
                return null;
            return (from c in Airports.ToList() orderby c.Location.GetDistanceFrom(Pos) select c).FirstOrDefault();
        }
        public static Airport GetNearestUSAirport(GeoPoint Pos)
        {
            if (Pos == null || Pos.IsEmpty)
                return null;
            // Two spellings of the United States country code are accepted.
            return (from c in Airports.ToList() where c.CountryCode == "USA" || c.CountryCode == "UNITED STATES" orderby c.Location.GetDistanceFrom(Pos) select c).FirstOrDefault();
        }
        public static Airport GetNearestLandAirport(GeoPoint Pos, long Range)
        {
            if (Pos == null || Pos.IsEmpty)
                return null;
            // A zero or negative range falls back to 25. Airports with TypeCode 7 are excluded
            // before choosing the nearest one within range.
            if (Range <= 0)
                Range = 25;
            return (from c in Airports where c.Location.GetDistanceFrom(Pos) < Range && c.TypeCode != 7 orderby c.Location.GetDistanceFrom(Pos) select c).FirstOrDefault();
        }
    }


}
