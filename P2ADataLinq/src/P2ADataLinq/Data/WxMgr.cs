using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using FSUIPC;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Utilities;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// Weather for the controllers and ATIS: reads METARs from the weather source chosen (the cache
    /// files of ASN, FSGR, OPUS, REX, X-Plane's weather file, or the simulator) through
    /// WeatherTools, decodes them, and keeps the ATIS information letter. No source on the network
    /// is known, so NOAA gives no weather.
    /// </summary>
    public class WxMgr
    {
        private readonly WeatherTools tools;
        private readonly Dictionary<string, METAR> cache = new Dictionary<string, METAR>();

        public WxMgr()
        {
            tools = new WeatherTools(this);
        }

        public WeatherSource CurrentWeatherSource { get; set; } = WeatherSource.NOAA;
        public XmlDocument METARXMLDoc { get; set; }

        // Folders end with a separator: the cache file names are appended to them.
        public string ASNWeatherFolder { get => Folder(AppSettings.ASNWxFolder); set => AppSettings.ASNWxFolder = value; }
        public string FSGRWFolder { get => Folder(AppSettings.FSGWxFolder); set => AppSettings.FSGWxFolder = value; }
        public string OPUSWeatherFolder { get => Folder(AppSettings.OPUSWxFolder); set => AppSettings.OPUSWxFolder = value; }
        public string REXWeatherFolder { get => Folder(AppSettings.REXWxFolder); set => AppSettings.REXWxFolder = value; }
        public string XplaneRootWXFolder { get => Folder(AppSettings.XPWxFolder); set => AppSettings.XPWxFolder = value; }

        private static string Folder(string f) =>
            string.IsNullOrEmpty(f) || f.EndsWith("\\") || f.EndsWith("/") ? f ?? "" : f + System.IO.Path.DirectorySeparatorChar;

        public void Start()
        {
            cache.Clear();
        }

        /// <summary>The station's METAR from the current source, or null when it has none; a METAR the source gives becomes the airport's CurrentWeather.</summary>
        public Task<METAR> GetWeatherAsync(string icaoCode)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(icaoCode))
                    return null;
                METAR m = null;
                switch (CurrentWeatherSource)
                {
                    case WeatherSource.ASN: m = tools.GetMetarFromAsnCache(icaoCode); break;
                    case WeatherSource.FSGR: m = tools.GetMetarFromFSGRCache(icaoCode); break;
                    case WeatherSource.OPUS: m = tools.GetMetarFromOPUSCache(icaoCode); break;
                    case WeatherSource.REX: m = tools.GetMetarFromREXCache(icaoCode); break;
                    case WeatherSource.SIM:
                    case WeatherSource.XPHistory: m = tools.GetXWXWeather(icaoCode); break;
                }
                lock (cache)
                {
                    if (m != null)
                    {
                        cache[icaoCode] = m;
                        // The airport is held once from each database (its controllers' copy is the base one).
                        foreach (var apt in new[] { DataMgr.GetAirport(icaoCode), DataMgr.GetBaseAirport(icaoCode) })
                            if (apt != null) apt.CurrentWeather = m;
                    }
                    else
                        cache.TryGetValue(icaoCode, out m);
                }
                return m;
            });
        }

        /// <summary>No forecast source is known: the forecast is empty.</summary>
        public string GetTAF(string icaoCode) => "";

        /// <summary>The nearest station with weather in the current source, within RangeNM; "" when none.</summary>
        public static string GetNearestReportingWxStation(GeoPoint Pos, double RangeNM)
        {
            var stations = new HashSet<string>(DataMgr.WxMgr.tools.GetStations());
            return DataMgr.GetAirportsWithinRange(Pos, RangeNM)
                .Where(a => stations.Contains(a.IcaoCode))
                .OrderBy(a => a.Location.GetDistanceFrom(Pos))
                .Select(a => a.IcaoCode).FirstOrDefault() ?? "";
        }

        #region ATIS information letter
        private static readonly string[] letters = { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot", "Golf", "Hotel", "India",
            "Juliet", "Kilo", "Lima", "Mike", "November", "Oscar", "Papa", "Quebec", "Romeo", "Sierra", "Tango", "Uniform", "Victor",
            "Whiskey", "X-ray", "Yankee", "Zulu" };
        private static int letter;

        public static string ATISInfoName => letters[letter];

        /// <summary>Starts the information letter at a random one, as an ATIS joined at any time would be.</summary>
        public static void InitWXInformationName() => letter = new Random().Next(letters.Length);

        public static void IncrementWXInformationName() => letter = (letter + 1) % letters.Length;
        #endregion

        #region METAR decoding
        /// <summary>
        /// Time of an observation given as "ddhhmmZ" (day of month, hour, minute, UTC); day and hour
        /// given as numbers replace those read when they are above zero. The month is the current
        /// one, or the last one for a day still to come.
        /// </summary>
        public DateTime GenerateMETARDateTimeFromString(string timestamp, int observationDay = 0, int observationHour = 0)
        {
            var now = DateTime.UtcNow;
            var m = Regex.Match(timestamp ?? "", @"^(\d{2})(\d{2})(\d{2})Z?");
            if (!m.Success)
                return now;
            int day = observationDay > 0 ? observationDay : int.Parse(m.Groups[1].Value);
            int hour = observationHour > 0 ? observationHour : int.Parse(m.Groups[2].Value);
            var month = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            if (day > now.Day)
                month = month.AddMonths(-1);
            day = Math.Min(day, DateTime.DaysInMonth(month.Year, month.Month));
            return month.AddDays(day - 1).AddHours(hour % 24).AddMinutes(int.Parse(m.Groups[3].Value));
        }

        private static readonly Dictionary<string, string> precipitation = new Dictionary<string, string>
        {
            { "DZ", "drizzle" }, { "RA", "rain" }, { "SN", "snow" }, { "SG", "snow grains" }, { "IC", "ice crystals" },
            { "PL", "ice pellets" }, { "GR", "hail" }, { "GS", "small hail" }, { "UP", "unknown precipitation" }, { "TS", "thunderstorm" }
        };
        private static readonly Dictionary<string, string> obscuration = new Dictionary<string, string>
        {
            { "BR", "mist" }, { "FG", "fog" }, { "FU", "smoke" }, { "VA", "volcanic ash" }, { "DU", "dust" }, { "SA", "sand" },
            { "HZ", "haze" }, { "PY", "spray" }
        };

        /// <summary>
        /// Decodes a METAR ("KJFK 121851Z 27010G18KT 10SM -RA BR FEW050 BKN100 15/08 A2992 ...");
        /// timestamp ("ddhhmmZ") is used when the report itself has none. Groups it does not know
        /// are skipped; the decoding stops at the remarks.
        /// </summary>
        public METAR DecodeMETARString(string timestamp, string metarText)
        {
            if (string.IsNullOrWhiteSpace(metarText))
                return null;
            var metar = new METAR { FullString = metarText.Trim() };
            var tokens = metar.FullString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (tokens.Count > 0 && (tokens[0] == "METAR" || tokens[0] == "SPECI"))
                tokens.RemoveAt(0);
            if (tokens.Count == 0)
                return null;
            metar.IcaoCode = tokens[0];
            string time = tokens.FirstOrDefault(t => Regex.IsMatch(t, @"^\d{6}Z$")) ?? timestamp;
            metar.ObservationTime = GenerateMETARDateTimeFromString(time);
            var precip = new List<string>();
            var obsc = new List<string>();
            foreach (string t in tokens.Skip(1))
            {
                if (t == "RMK")
                    break;
                Match m;
                if ((m = Regex.Match(t, @"^(\d{3}|VRB)(\d{2,3})(G(\d{2,3}))?(KT|MPS)$")).Success)
                {
                    double f = m.Groups[5].Value == "MPS" ? 1.94384 : 1;
                    metar.WindDirStr = m.Groups[1].Value == "VRB" ? "VAR" : m.Groups[1].Value;
                    metar.WindDirection = m.Groups[1].Value == "VRB" ? 0 : int.Parse(m.Groups[1].Value);
                    metar.WindSpeedKts = (int)Math.Round(int.Parse(m.Groups[2].Value) * f);
                    metar.WindGustKts = m.Groups[4].Success ? (int)Math.Round(int.Parse(m.Groups[4].Value) * f) : 0;
                }
                else if ((m = Regex.Match(t, @"^(M)?(\d+)?\s?((\d)/(\d))?SM$")).Success)
                {
                    double v = (m.Groups[2].Success ? double.Parse(m.Groups[2].Value) : 0)
                        + (m.Groups[3].Success ? double.Parse(m.Groups[4].Value) / double.Parse(m.Groups[5].Value) : 0);
                    metar.VisibilitySM = (m.Groups[1].Success ? "M" : "") + v.ToString(CultureInfo.InvariantCulture);
                }
                else if (Regex.IsMatch(t, @"^\d{4}$"))
                {
                    int metres = int.Parse(t);
                    metar.VisibilitySM = metres >= 9999 ? "11" : Math.Round(metres / 1609.344, 2).ToString(CultureInfo.InvariantCulture);
                }
                else if (t == "CAVOK")
                {
                    metar.VisibilitySM = "CAVOK";
                    metar.SkyCondition = SkyCondition.CAVOK;
                }
                else if ((m = Regex.Match(t, @"^(FEW|SCT|BKN|OVC|VV)(\d{3})")).Success)
                {
                    var cover = m.Groups[1].Value == "VV" ? SkyCondition.OVC : (SkyCondition)Enum.Parse(typeof(SkyCondition), m.Groups[1].Value);
                    metar.CloudDecks.Add(new CloudDeck { BaseInFeet = int.Parse(m.Groups[2].Value) * 100, CloudCoverage = cover });
                    if (cover > metar.SkyCondition)
                        metar.SkyCondition = cover;
                }
                else if (t == "CLR" || t == "SKC" || t == "NSC" || t == "NCD")
                {
                    metar.SkyCondition = SkyCondition.CLR;
                }
                else if ((m = Regex.Match(t, @"^(M?\d{2})/(M?\d{2})?$")).Success)
                {
                    metar.Temperature = int.Parse(m.Groups[1].Value.Replace("M", "-"));
                    if (m.Groups[2].Success)
                        metar.DewPoint = int.Parse(m.Groups[2].Value.Replace("M", "-"));
                }
                else if ((m = Regex.Match(t, @"^A(\d{4})$")).Success)
                {
                    metar.Altimeter = int.Parse(m.Groups[1].Value) / 100f;
                    metar.QNH = (float)Math.Round(metar.Altimeter / 0.0295301, 0);
                }
                else if ((m = Regex.Match(t, @"^Q(\d{4})$")).Success)
                {
                    metar.QNH = int.Parse(m.Groups[1].Value);
                    metar.Altimeter = (float)Math.Round(metar.QNH * 0.0295301, 2);
                }
                else if ((m = Regex.Match(t, @"^([-+]|VC)?(MI|PR|BC|DR|BL|SH|TS|FZ)?((DZ|RA|SN|SG|IC|PL|GR|GS|UP|BR|FG|FU|VA|DU|SA|HZ|PY)+)$")).Success)
                {
                    string intensity = m.Groups[1].Value == "-" ? "light " : m.Groups[1].Value == "+" ? "heavy " : "";
                    for (int i = 0; i < m.Groups[3].Value.Length; i += 2)
                    {
                        string code = m.Groups[3].Value.Substring(i, 2);
                        if (precipitation.ContainsKey(code))
                            precip.Add(intensity + precipitation[code]);
                        else
                            obsc.Add(obscuration[code]);
                    }
                }
            }
            metar.Precipitation = string.Join(" and ", precip);
            metar.Obscuration = string.Join(" and ", obsc);
            return metar;
        }
        #endregion
    }

    /// <summary>A decoded weather report of one station.</summary>
    public class METAR
    {
        public string IcaoCode { get; set; }
        public string FullString { get; set; } = "";
        public string Description => FullString;
        public DateTime ObservationTime { get; set; }
        public string WindDirStr { get; set; } = "";
        public string WindDirectionStr => WindDirStr;
        public int WindDirection { get; set; }
        public int WindSpeedKts { get; set; }
        public int WindGustKts { get; set; }
        /// <summary>Statute miles as written ("10", "0.5", "M0.25"), or "CAVOK".</summary>
        public string VisibilitySM { get; set; } = "";
        public string Precipitation { get; set; } = "";
        public string Obscuration { get; set; } = "";
        public SkyCondition SkyCondition { get; set; }
        public List<CloudDeck> CloudDecks { get; set; } = new List<CloudDeck>();
        public int Temperature { get; set; }
        public int DewPoint { get; set; }
        /// <summary>Inches of mercury; QNH is in hectopascals.</summary>
        public float Altimeter { get; set; }
        public float QNH { get; set; }
        public string AltimeterStr => Altimeter.ToString("0.00");
        public string QNHStr => QNH.ToString("0");

        /// <summary>Weather the simulator gives holds nothing readable here: only the station and time are set.</summary>
        public void InitFromSimWX(FsWeather wx, string icaoCode)
        {
            IcaoCode = icaoCode;
            ObservationTime = DateTime.UtcNow;
        }
    }
}
