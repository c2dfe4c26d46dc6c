using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    /// <summary>Airport: the list of its PDF charts (for the airport charts panel).</summary>
    public partial class Airport
    {
        private static readonly NLog.Logger ChartLog = NLog.LogManager.GetLogger("Airport.Charts");
        private static XDocument tppList;   // the d-TPP list read last (the panel asks again for each chart type)
        private static string tppListFile;

        /// <summary>
        /// The airport's charts, each with its Type ("APPR", "DGM", "SID", "STAR" or "INFO"). Local:
        /// the PDF files under the Local Charts Root Folder's ICAO folder (AppSettings.LocalChartsRootFolder,
        /// DataPath\Charts when none is set; a subfolder named after a type gives that type,
        /// files directly in the folder are INFO). Online: the FAA's d-TPP list of the current cycle
        /// (its metafile is kept under DataPath\Charts once downloaded). Empty when none are found.
        /// </summary>
        public List<GeoTagPDFInfo> LoadPDFInfoList(bool useLocalCharts)
        {
            var charts = new List<GeoTagPDFInfo>();
            try
            {
                if (useLocalCharts)
                {
                    string dir = Path.Combine(string.IsNullOrEmpty(AppSettings.LocalChartsRootFolder) ? Path.Combine(DataMgr.DataPath ?? "", "Charts") : AppSettings.LocalChartsRootFolder, IcaoCode);
                    if (Directory.Exists(dir))
                        foreach (string file in Directory.GetFiles(dir, "*.pdf", SearchOption.AllDirectories))
                        {
                            string sub = Path.GetFileName(Path.GetDirectoryName(file)).ToUpperInvariant();
                            charts.Add(new GeoTagPDFInfo { Name = Path.GetFileNameWithoutExtension(file), FileName = file, URL = file, Code = IcaoCode,
                                Type = new[] { "APPR", "DGM", "SID", "STAR" }.Contains(sub) ? sub : "INFO" });
                        }
                }
                else
                {
                    string cycle = CurrentAiracCycle(DateTime.UtcNow);
                    string meta = Path.Combine(DataMgr.DataPath ?? "", "Charts", "d-tpp_" + cycle + ".xml");
                    if (!File.Exists(meta))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(meta));
                        using (var web = new WebClient())
                            web.DownloadFile("https://aeronav.faa.gov/d-tpp/" + cycle + "/xml_data/d-tpp_Metafile.xml", meta);
                    }
                    if (tppListFile != meta) { tppList = XDocument.Load(meta); tppListFile = meta; }
                    var apt = tppList.Descendants("airport_name").FirstOrDefault(a => (string)a.Attribute("icao_ident") == IcaoCode);
                    if (apt != null)
                        foreach (var rec in apt.Elements("record"))
                        {
                            string code = (string)rec.Element("chart_code");
                            charts.Add(new GeoTagPDFInfo { Name = (string)rec.Element("chart_name"), FileName = (string)rec.Element("pdf_name"), Code = code,
                                URL = "https://aeronav.faa.gov/d-tpp/" + cycle + "/" + (string)rec.Element("pdf_name"),
                                Type = code == "IAP" ? "APPR" : code == "APD" ? "DGM" : code == "DP" ? "SID" : code == "STAR" ? "STAR" : "INFO" });
                        }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is WebException || ex is System.Xml.XmlException || ex is UnauthorizedAccessException)
            {
                ChartLog.Error("Charts of " + IcaoCode + " not loaded: " + ex.Message);
            }
            return charts;
        }

        /// <summary>The AIRAC cycle ("YYNN") in effect on the day: cycles last 28 days from 2 January 2020 (cycle 2001).</summary>
        public static string CurrentAiracCycle(DateTime day)
        {
            DateTime start = new DateTime(2020, 1, 2).AddDays(Math.Floor((day.Date - new DateTime(2020, 1, 2)).TotalDays / 28) * 28);
            return (start.Year % 100).ToString("00") + ((start.DayOfYear - 1) / 28 + 1).ToString("00");
        }
    }
}
